using System.Windows;

namespace Podosat7
{
    /// <summary>The main window: the parts' main controls, one tab each.</summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = PodosatControls.Tools.ProductName;
            tabFreeStepSynch.Content = new PodosatSynch.FreeStepSynchroniser(PodosatControls.Tools.CurrentPrat);
        }

        private void ucHome_AgendaClicked(object sender)
        {
            if (FindName("tabAgenda") is System.Windows.Controls.TabItem agenda) agenda.IsSelected = true;
        }
    }
}

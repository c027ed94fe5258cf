using System.Windows;

namespace Podosat7
{
    /// <summary>The main window: the parts' main controls, one tab each; as the patients' main window (PatientsMain) it holds the patients screen.</summary>
    public partial class MainWindow : NorbeTro.PatientsMain
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = PodosatControls.Tools.ProductName;
            tabPatients.Content = PatientsScreen;
            tabFreeStepSynch.Content = new PodosatSynch.FreeStepSynchroniser(PodosatControls.Tools.CurrentPrat);
        }

        private void ucHome_AgendaClicked(object sender)
        {
            if (FindName("tabAgenda") is System.Windows.Controls.TabItem agenda) agenda.IsSelected = true;
        }

        private void ucAgenda_HomeClicked(object sender)
        {
            tabModules.SelectedIndex = 0;
        }

        /// <summary>The account saved: the practitioner at work is read again (name, language, RPPS).</summary>
        private void MyAccount_Saved(object sender)
        {
            App.SetCurrentPrat(PodosatControls.Tools.CurrentPrat.Prac_ID);
        }

        /// <summary>
        /// The consultation's tab opens a new consultation tray for the appointment at work (none: it stays empty);
        /// the statistics' tab a new StatisticsMain.
        /// </summary>
        private void tabModules_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == tabModules && tabModules.SelectedItem == tabConsultation)
                tabConsultation.Content = PodosatControls.Tools.CurrentAppointment == null ? null : new PodosatConsultations.ConsultationTray();
            if (e.OriginalSource == tabModules && tabModules.SelectedItem == tabStatistics)
                tabStatistics.Content = new IxneTo.StatisticsMain();
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PodosatControls.SecondaryControls.CadelioReportControls
{
    /// <summary>
    /// A report template in the list of templates: its name and the module it is linked to. A click selects or
    /// deselects it (Active) and raises Click.
    /// </summary>
    public class ReportButton : Border
    {
        public delegate void ClickHandler(object sender);

        public event ClickHandler Click;

        private bool active;

        public ReportButton(string reportID, string display, bool systemReport, string modul)
        {
            ReportID = reportID;
            SystemReport = systemReport;
            Cursor = Cursors.Hand;
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(4);
            Padding = new Thickness(6);
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = display, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = modul, FontStyle = FontStyles.Italic, TextWrapping = TextWrapping.Wrap });
            Child = panel;
            Active = false;
        }

        public string ReportID { get; }

        /// <summary>A template of the program (a default one), not of the practice.</summary>
        public bool SystemReport { get; }

        public string ModulCode { get; set; }

        public bool Active
        {
            get => active;
            set
            {
                active = value;
                Background = value ? new SolidColorBrush(Color.FromArgb(255, 203, 205, 255)) : Brushes.White;
                BorderBrush = value ? Brushes.DodgerBlue : Brushes.LightGray;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Active = !Active;
            Click?.Invoke(this);
        }
    }
}

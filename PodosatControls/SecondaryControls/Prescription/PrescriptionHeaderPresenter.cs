/*
 * Shows a prescription heading as a framed, clickable label outlined in the given colour, and
 * collapses it when the current practitioner's profile turns it off. A left click sets Active,
 * which fills the frame with the outline colour, and then raises Click with the presenter as
 * sender. Active is set back to false only through its public setter, so clearing the other
 * headings is up to the code that handles Click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Prescription
{
    /// <summary>A prescription heading in its colour; a click opens it (Active: shown filled).</summary>
    public class PrescriptionHeaderPresenter : UserControl
    {
        private readonly Border border;
        private bool active;

        public event Action<object> Click;

        public PrescriptionHeader CurrentHeader { get; }
        public string ColorCode { get; }

        public PrescriptionHeaderPresenter(string headerID, string colorCode)
        {
            CurrentHeader = PodosatDataProvider.GetPrescriptionHeaderByID(headerID);
            ColorCode = colorCode;
            // The colour string goes through BrushConverter, so it must be a form WPF can read,
            // such as a named colour or "#RRGGBB". Any other string makes the conversion throw,
            // and the constructor fails.
            border = new Border
            {
                BorderBrush = (Brush)new BrushConverter().ConvertFromString(colorCode),
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(4),
                Margin = new Thickness(5),
                Padding = new Thickness(10, 6, 10, 6),
                Background = Brushes.Transparent,
                Cursor = Cursors.Hand,
                Child = new TextBlock { Text = CurrentHeader?.Prhe_Display, FontSize = 16 }
            };
            Content = border;
            HorizontalAlignment = HorizontalAlignment.Left;
            // The settings page hides a heading from a profile with the parameter named by its ID set to False.
            Parameter shown = PodosatDataProvider.GetParameterByProfil(Tools.CurrentPrat?.Prac_ProfilID, headerID);
            // Only an explicit "False", in any letter case, hides the heading; a missing parameter
            // or any other value leaves it shown.
            if (shown != null && string.Equals(shown.Param_Value, "false", StringComparison.OrdinalIgnoreCase))
                Visibility = Visibility.Collapsed;
            MouseLeftButtonUp += (s, e) =>
            {
                // Active is set before Click fires, so the handler sees this heading already
                // filled.
                Active = true;
                Click?.Invoke(this);
            };
        }

        public bool Active
        {
            get => active;
            set
            {
                active = value;
                // The fill uses the border's own brush, so an active heading takes exactly its
                // outline colour.
                border.Background = value ? border.BorderBrush : Brushes.Transparent;
            }
        }
    }
}

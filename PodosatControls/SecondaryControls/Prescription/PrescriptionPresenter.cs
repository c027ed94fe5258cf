/*
 * Shows one stored prescription: its heading's display text in bold above its wrapped text, with a
 * thin grey line beneath to separate it from the next one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Prescription
{
    /// <summary>A prescription of an appointment: its heading and its text.</summary>
    public class PrescriptionPresenter : UserControl
    {
        public PrescriptionPresenter(P7DataCenter.Prescription prescription)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(10, 5, 10, 5) };
            // An unknown heading ID gives an empty bold line rather than an error.
            panel.Children.Add(new TextBlock { Text = PodosatDataProvider.GetPrescriptionHeaderByID(prescription.Prsc_HeaderID)?.Prhe_Display, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = prescription.Prsc_Text, TextWrapping = TextWrapping.Wrap });
            Content = new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 0, 1), Child = panel };
        }
    }
}

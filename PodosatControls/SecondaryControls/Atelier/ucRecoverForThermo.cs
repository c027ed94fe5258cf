/*
 * Edits the finishing of a thermoformed orthosis and its ARC text. It keeps no state of its own;
 * each event carries the new value. The finishing list is filled from the "recover-type" captions,
 * with the given ID as the selected code.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>The finishing of a thermoformed orthosis (captions "recover-type") and its ARC; each change raises its event.</summary>
    public class ucRecoverForThermo : UserControl
    {
        public delegate void FinishingChangedHandler(int? finishingID);
        public delegate void ArcChangedHandler(string arc);

        public event FinishingChangedHandler FinishingChanged;
        public event ArcChangedHandler ArcChanged;

        public ucRecoverForThermo(int? finitionID, string arc)
        {
            ComboBox cmbFinishing = new ComboBox { DisplayMemberPath = "Display", Width = 200 };
            // A null finitionID passes a null code, so no starting code is given.
            MultiLanguageHelper.FillCombobox(cmbFinishing, "recover-type", finitionID?.ToString(), true);
            cmbFinishing.SelectionChanged += (s, e) =>
                FinishingChanged?.Invoke(int.TryParse((cmbFinishing.SelectedItem as CaptionVM)?.Code, out int id) ? id : (int?)null);
            TextBox txtArc = new TextBox { Text = arc, Width = 150, Margin = new Thickness(10, 0, 0, 0) };
            // Sent on every focus loss, whether or not the text changed.
            txtArc.LostFocus += (s, e) => ArcChanged?.Invoke(txtArc.Text);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(cmbFinishing);
            panel.Children.Add(txtArc);
            Content = panel;
        }
    }
}

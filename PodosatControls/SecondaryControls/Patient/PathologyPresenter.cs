/*
 * Label for one pathology, whose On flag switches the border between the active and inactive
 * brushes from Tools.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;

namespace PodosatControls.SecondaryControls.Patient
{
    /// <summary>A pathology shown as a label; On marks it as one the patient has.</summary>
    public class PathologyPresenter : UserControl
    {
        private readonly Border brdLabel = new Border { BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(3), Padding = new Thickness(5, 2, 5, 2) };
        private bool on;

        public Pathology Pathology { get; }

        public bool On
        {
            get => on;
            set { on = value; brdLabel.BorderBrush = on ? Tools.BorderActiveBrush : Tools.BorderInactiveBrush; }
        }

        public PathologyPresenter(Pathology pathology, bool readOnly)
        {
            Pathology = pathology;
            // A read-only presenter is disabled as a whole, which in WPF also disables the border
            // and text it contains.
            IsEnabled = !readOnly;
            brdLabel.Child = new TextBlock { Text = pathology.Path_Name };
            Content = brdLabel;
            // Going through the setter gives the border its inactive brush from the start.
            On = false;
        }
    }
}

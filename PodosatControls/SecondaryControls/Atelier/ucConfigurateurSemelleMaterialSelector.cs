/*
 * Lets the user pick the material and thickness of one thermoformed piece. Both lists come from
 * the web service through a single client created here and captured by the handlers. The thickness
 * list either holds only the fixed thickness passed in, and is then disabled, or is reloaded from
 * the service each time the material changes. OK copies both selections into the public properties
 * and raises Validated only when a material is chosen. Cancel raises Cancelled and copies nothing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// Picks the material of a thermoformed piece among those it can be made of, and its thickness (the piece's own
    /// when it has one only); OK raises Validated, Cancel Cancelled.
    /// </summary>
    public class ucConfigurateurSemelleMaterialSelector : UserControl
    {
        public delegate void SelectorHandler(object sender);

        public event SelectorHandler Validated;
        public event SelectorHandler Cancelled;

        public WorkshopProject_ThermoPieces CurrentPiece { get; }
        public MaterialCompatibilityVM SelectedMaterial { get; private set; }
        public decimal? SelectedThickness { get; private set; }

        /// <summary>
        /// A fixedThickness of 0 means the user chooses from the service's list. Any other value,
        /// for example 3.5, becomes the only item, as the decimal 3.5.
        /// </summary>
        public ucConfigurateurSemelleMaterialSelector(WorkshopProject_ThermoPieces piece, double fixedThickness)
        {
            CurrentPiece = piece;
            ServiceClient sc = Tools.GenerateServiceReference();
            ComboBox cmbMaterial = new ComboBox { DisplayMemberPath = "Name", ItemsSource = sc.GetMaterialsOfThermoPiece(piece.Thpi_PieceType) };
            ComboBox cmbThickness = new ComboBox { IsEnabled = fixedThickness == 0 };
            if (fixedThickness != 0)
                cmbThickness.ItemsSource = new[] { (decimal)fixedThickness };
            cmbMaterial.SelectionChanged += (s, e) =>
            {
                // With a fixed thickness the list is never replaced, so changing the material
                // keeps the single value.
                if (fixedThickness == 0 && cmbMaterial.SelectedItem is MaterialCompatibilityVM m)
                    cmbThickness.ItemsSource = sc.GetThicknesssesOfPieceFromCS(piece.Thpi_PieceType, m.Ref);
            };
            // With a fixed thickness this selects its only item. Nothing here selects an item in a
            // list loaded later, after a material change.
            cmbThickness.SelectedIndex = 0;
            Button btnOK = new Button { Content = "OK" };
            btnOK.Click += (s, e) =>
            {
                // Both properties are assigned before the check. A click with no material
                // therefore overwrites them with null, yet raises nothing.
                SelectedMaterial = cmbMaterial.SelectedItem as MaterialCompatibilityVM;
                SelectedThickness = cmbThickness.SelectedItem as decimal?;
                // Only the material is checked, so Validated can fire with SelectedThickness null.
                if (SelectedMaterial != null) Validated?.Invoke(this);
            };
            Button btnCancel = new Button { Content = "Annuler" };
            btnCancel.Click += (s, e) => Cancelled?.Invoke(this);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = piece.Thpi_PieceDisplay, FontWeight = FontWeights.Bold }, cmbMaterial, cmbThickness, btnOK, btnCancel })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

/*
 * Lets the user pick a material from the web service and then one of that material's thicknesses,
 * and copies the choice into its Selected properties only when OK is pressed. The host reads those
 * properties in its Validated handler; until then they stay null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// Picks the material and thickness of the base (ForBase, among the template's materials) or of the recover;
    /// OK raises Validated, Cancel Cancelled.
    /// </summary>
    public class MaterialSelector : UserControl
    {
        public delegate void ValidatedEventHandler(object sender);
        public delegate void CanceldEventHandler(object sender);

        public event ValidatedEventHandler Validated;
        public event CanceldEventHandler Cancelled;

        public bool ForBase { get; }
        public int? SelectedMaterialID { get; private set; }
        public decimal? SelectedThickness { get; private set; }
        public string SelectedMaterialRef { get; private set; }
        public string SelectedMaterialName { get; private set; }

        public MaterialSelector(bool forBase, int templateID)
        {
            ForBase = forBase;
            ServiceClient sc = Tools.GenerateServiceReference();
            // The base list depends on the template ID; the recover list is fetched without any
            // template.
            ComboBox cmbMaterial = new ComboBox { DisplayMemberPath = "MaterialName", ItemsSource = forBase ? sc.GetMaterialsForBases(templateID) : sc.GetMaterialsForRecover(false) };
            ComboBox cmbThickness = new ComboBox();
            // Each material change replaces the thickness list and drops any earlier thickness;
            // clearing the material empties the list.
            cmbMaterial.SelectionChanged += (s, e) => cmbThickness.ItemsSource = (cmbMaterial.SelectedItem as MaterialResult)?.Thicknesses.ToList();
            Button btnOK = new Button { Content = "OK" };
            btnOK.Click += (s, e) =>
            {
                // OK without a material does nothing; with a material but no thickness,
                // SelectedThickness ends up null.
                if (!(cmbMaterial.SelectedItem is MaterialResult m)) return;
                SelectedMaterialID = m.MaterialID;
                SelectedThickness = cmbThickness.SelectedItem as decimal?;
                SelectedMaterialRef = m.MaterialRef;
                SelectedMaterialName = m.MaterialName;
                Validated?.Invoke(this);
            };
            Button btnCancel = new Button { Content = "Annuler" };
            btnCancel.Click += (s, e) => Cancelled?.Invoke(this);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { cmbMaterial, cmbThickness, btnOK, btnCancel })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

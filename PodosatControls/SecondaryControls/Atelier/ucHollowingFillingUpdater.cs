/*
 * Edits the filling of an existing hollowing on a copy. The constructor copies five fields of the
 * given record into CurrentHollowing and preselects its material and thickness. OK writes all four
 * inputs back into the copy before raising HollowingUpdated. The record passed in is not changed
 * by this class.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>Sets the filling of a hollowing: material, thickness, description and comment; OK raises HollowingUpdated.</summary>
    public class ucHollowingFillingUpdater : UserControl
    {
        public delegate void HollowingUpdatedHandler(object sender);

        public event HollowingUpdatedHandler HollowingUpdated;

        /// <summary>The hollowing with the filling set (a copy; the project's own is updated by the caller).</summary>
        public WorkhshopProject_HollowingFilling CurrentHollowing { get; }

        public ucHollowingFillingUpdater(WorkhshopProject_HollowingFilling hollowing)
        {
            // Only the ID, material, thickness, description and comment are copied. Any other
            // field of the copy keeps its default, so the caller should take these fields and not
            // the whole object.
            CurrentHollowing = new WorkhshopProject_HollowingFilling { PrHf_ID = hollowing.PrHf_ID, PrHf_MaterialID = hollowing.PrHf_MaterialID, PrHf_Thickness = hollowing.PrHf_Thickness, PrHf_MaterialDescription = hollowing.PrHf_MaterialDescription, PrHf_Comment = hollowing.PrHf_Comment };
            ComboBox cmbMaterial = new ComboBox { DisplayMemberPath = "MaterialName", MinWidth = 200 };
            ComboBox cmbThickness = new ComboBox { MinWidth = 70 };
            TextBox txtDescription = new TextBox { Text = hollowing.PrHf_MaterialDescription };
            TextBox txtComment = new TextBox { Text = hollowing.PrHf_Comment };
            MaterialResult[] materials = Tools.GenerateServiceReference().GetMaterialsForRecover(false);
            cmbMaterial.ItemsSource = materials;
            cmbMaterial.SelectionChanged += (s, e) => cmbThickness.ItemsSource = (cmbMaterial.SelectedItem as MaterialResult)?.Thicknesses.ToList();
            // Selecting the material fires the handler just above, which fills the thickness list.
            // That is why the handler is attached first and the thickness is set after. If no
            // material matches the saved ID, nothing is selected and the thickness list stays
            // empty.
            cmbMaterial.SelectedItem = materials.FirstOrDefault(ro => ro.MaterialID == hollowing.PrHf_MaterialID);
            // Selects something only if the loaded list holds a value equal to the saved
            // thickness. A null or unlisted thickness leaves nothing selected.
            cmbThickness.SelectedItem = hollowing.PrHf_Thickness;
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(0, 5, 0, 0) };
            btnOK.Click += (s, e) =>
            {
                // With no material selected this stores null, so the copy's material is cleared,
                // not kept.
                CurrentHollowing.PrHf_MaterialID = (cmbMaterial.SelectedItem as MaterialResult)?.MaterialID;
                CurrentHollowing.PrHf_Thickness = cmbThickness.SelectedItem as decimal?;
                CurrentHollowing.PrHf_MaterialDescription = txtDescription.Text;
                CurrentHollowing.PrHf_Comment = txtComment.Text;
                HollowingUpdated?.Invoke(this);
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { cmbMaterial, cmbThickness, txtDescription, txtComment, btnOK })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

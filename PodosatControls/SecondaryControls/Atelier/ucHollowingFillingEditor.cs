/*
 * A form for a new hollowing. The constructor asks the web service once for the hollowing price
 * and for the materials list. Each material carries its thicknesses, which fill the second list
 * when it is selected. Nothing is saved here: OK raises HollowingSaved with this editor. The
 * handler reads Foot, Comment, the material, the thickness and the description through properties
 * that read the controls at that moment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// Sets up a new hollowing: the foot, a comment and, if wanted, a filling material with its thickness and
    /// description; OK raises HollowingSaved. Its price is the workshop's price of a hollowing.
    /// </summary>
    public class ucHollowingFillingEditor : UserControl
    {
        public delegate void HollowingSavedHandler(ucHollowingFillingEditor sender);

        public event HollowingSavedHandler HollowingSaved;

        /// <summary>
        /// Checked by default, so Foot is "left" unless "D" is chosen. The two radio buttons share
        /// a parent panel, so WPF makes checking one uncheck the other.
        /// </summary>
        private readonly RadioButton rbLeft = new RadioButton { Content = "G", IsChecked = true, Margin = new Thickness(0, 0, 10, 0) };
        private readonly ComboBox cmbMaterial = new ComboBox { DisplayMemberPath = "MaterialName", MinWidth = 200 };
        private readonly ComboBox cmbThickness = new ComboBox { MinWidth = 70 };
        private readonly TextBox txtDescription = new TextBox();
        private readonly TextBox txtComment = new TextBox();

        public int HollowingID { get; }
        public string HollowingType { get; }
        public decimal? Price { get; }
        /// <summary>
        /// Any state other than checked for the left button, including null, gives "right".
        /// </summary>
        public string Foot => rbLeft.IsChecked == true ? "left" : "right";
        public string Comment => txtComment.Text;
        public string MaterialDecription => txtDescription.Text;
        /// <summary>
        /// Gives 0 when no material is selected.
        /// </summary>
        public int SelectedMaterialID => (cmbMaterial.SelectedItem as MaterialResult)?.MaterialID ?? 0;
        public decimal? SelectedThickness => cmbThickness.SelectedItem as decimal?;

        public ucHollowingFillingEditor(int hollowingID, string hollowingType)
        {
            HollowingID = hollowingID;
            HollowingType = hollowingType;
            ServiceClient sc = Tools.GenerateServiceReference();
            Price = sc.GetPriceByType("hollowing");
            cmbMaterial.ItemsSource = sc.GetMaterialsForRecover(false);
            // The selected material's thicknesses are copied into a list. With no material the
            // source becomes null, which empties the thickness list and drops any thickness chosen
            // before.
            cmbMaterial.SelectionChanged += (s, e) => cmbThickness.ItemsSource = (cmbMaterial.SelectedItem as MaterialResult)?.Thicknesses.ToList();
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(0, 5, 0, 0) };
            // No input is checked. The event can fire with material 0 and a null thickness.
            btnOK.Click += (s, e) => HollowingSaved?.Invoke(this);
            StackPanel feet = new StackPanel { Orientation = Orientation.Horizontal };
            feet.Children.Add(rbLeft);
            feet.Children.Add(new RadioButton { Content = "D" });
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = hollowingType, FontWeight = FontWeights.Bold }, feet, cmbMaterial, cmbThickness, txtDescription, txtComment, btnOK })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

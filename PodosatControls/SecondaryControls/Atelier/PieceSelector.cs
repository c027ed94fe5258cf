/*
 * Edits a catalogue piece in place through a form whose lists come from the web service: first the
 * piece's materials, then the thicknesses of the chosen material for the given gender and shoe
 * size. OK and Cancel both raise Validated with the same piece; a cancel can be recognised because
 * SelectedFoot is None and UniqueID is cleared.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;
using PodosatControls.Podosat7WebService;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// Sets up a correction piece: the foot (left, right or both), its material and a thickness that the workshop
    /// makes for that material, the patient's gender and shoe size, its place over the template and a comment.
    /// OK raises Validated with the piece.
    /// </summary>
    public class PieceSelector : UserControl
    {
        public delegate void ValidatedEventHandler(PieceVM sender);

        public event ValidatedEventHandler Validated;

        /// <summary>Whether the piece is made in the practice (its materials are those of internal production).</summary>
        public bool Intern { get; set; }

        public PieceSelector(PieceVM piece, int shoeSize, string gender, PieceVM.WhichFoot foot)
        {
            ServiceClient sc = Tools.GenerateServiceReference();
            // A piece with no foot yet (None) defaults to both feet.
            ComboBox cmbFoot = new ComboBox { ItemsSource = new[] { PieceVM.WhichFoot.left, PieceVM.WhichFoot.right, PieceVM.WhichFoot.both }, SelectedItem = foot == PieceVM.WhichFoot.None ? PieceVM.WhichFoot.both : foot };
            ComboBox cmbMaterial = new ComboBox { DisplayMemberPath = "MaterialName" };
            ComboBox cmbThickness = new ComboBox();
            CheckBox chkOver = new CheckBox { Content = "Au-dessus du gabarit", IsChecked = piece.PositionOver, IsEnabled = piece.CanLayOver };
            TextBox txtComment = new TextBox { Text = piece.Comment };
            cmbMaterial.SelectionChanged += (s, e) =>
            {
                if (cmbMaterial.SelectedItem is MaterialResult m)
                    cmbThickness.ItemsSource = sc.GetThicknessesOfPieceAndMaterial(piece.PieceID, m.MaterialID, gender, shoeSize);
            };
            Loaded += (s, e) =>
            {
                // Loading on Loaded instead of in the constructor lets Intern, set after
                // construction, decide which materials are offered.
                MaterialResult[] materials = sc.GetMaterialsOfPiece(piece.PieceID, Intern);
                cmbMaterial.ItemsSource = materials;
                // Selecting the stored material raises SelectionChanged, which fills the thickness
                // list so the next line can restore the stored thickness; a material not in the
                // list leaves both empty.
                cmbMaterial.SelectedItem = materials.FirstOrDefault(ro => ro.MaterialID == piece.SelectedMaterialID);
                cmbThickness.SelectedItem = piece.SelectedThickness;
            };
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(0, 5, 0, 0) };
            btnOK.Click += (s, e) =>
            {
                piece.SelectedFoot = (PieceVM.WhichFoot)cmbFoot.SelectedItem;
                // No material is stored as 0, and no thickness as null.
                piece.SelectedMaterialID = (cmbMaterial.SelectedItem as MaterialResult)?.MaterialID ?? 0;
                piece.SelectedThickness = cmbThickness.SelectedItem as decimal?;
                piece.PositionOver = chkOver.IsChecked == true;
                piece.Comment = txtComment.Text;
                piece.DesiredSize = shoeSize;
                Validated?.Invoke(piece);
            };
            Button btnCancel = new Button { Content = "Annuler" };
            btnCancel.Click += (s, e) => { piece.SelectedFoot = PieceVM.WhichFoot.None; piece.UniqueID = null; Validated?.Invoke(piece); };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = piece.Display, FontWeight = FontWeights.Bold }, cmbFoot, cmbMaterial, cmbThickness, chkOver, txtComment, btnOK, btnCancel })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// Sets up a correction piece of a milled insole: the foot (left, right or both), its hardness and a comment,
    /// for the patient's shoe size. OK raises Validated with the piece; Cancel raises it with the foot Undefined.
    /// </summary>
    public class MillingPieceSelector : UserControl
    {
        public delegate void ValidatedEventHandler(PieceVM sender);

        public event ValidatedEventHandler Validated;

        public MillingPieceSelector(PieceVM piece, int shoeSize, string gender, PieceVM.WhichFoot foot)
        {
            ComboBox cmbFoot = new ComboBox { ItemsSource = new[] { PieceVM.WhichFoot.Left, PieceVM.WhichFoot.Right, PieceVM.WhichFoot.Both }, SelectedItem = foot == PieceVM.WhichFoot.Undefined ? PieceVM.WhichFoot.Both : foot };
            TextBox txtHardness = new TextBox { Text = piece.Hardness };
            TextBox txtComment = new TextBox { Text = piece.Comment };
            Button btnOK = new Button { Content = "OK", Margin = new Thickness(0, 5, 0, 0) };
            btnOK.Click += (s, e) =>
            {
                piece.SelectedFoot = (PieceVM.WhichFoot)cmbFoot.SelectedItem;
                piece.Hardness = txtHardness.Text;
                piece.Comment = txtComment.Text;
                piece.DesiredSize = shoeSize;
                Validated?.Invoke(piece);
            };
            Button btnCancel = new Button { Content = "Annuler" };
            btnCancel.Click += (s, e) => { piece.SelectedFoot = PieceVM.WhichFoot.Undefined; Validated?.Invoke(piece); };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement element in new UIElement[] { new TextBlock { Text = piece.Display, FontWeight = FontWeights.Bold }, cmbFoot, new TextBlock { Text = "Dureté" }, txtHardness, txtComment, btnOK, btnCancel })
                panel.Children.Add(element);
            Content = panel;
        }
    }
}

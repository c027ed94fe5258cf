/*
 * One row for a glued piece: order, name, material button, thickness list, "above template" box,
 * optional comment, price, clone and delete. The row keeps the PieceVM and MaterialVM it was built
 * with and writes to neither. Each change only raises an event with the row as sender, and
 * handlers read the new values through NewThickness, AboveTemplate and Comment. The order is
 * worked out from the row's place in its parent Panel, so ShowOrder must be called again after
 * rows are moved, added or removed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A glued piece of the project in the summary: its order, name, material (a click: MaterialClicked),
    /// thickness, place over the template, comment and price, with Clone (to the other foot) and Delete.
    /// It can be dragged to another order in its foot's list.
    /// </summary>
    public class ucPieceLine : UserControl
    {
        public delegate void ThicknessChangedEventHandler(object sender);
        public delegate void CommentChangedEventHandler(object sender);
        public delegate void MaterialClickChangedEventHandler(object sender);
        public delegate void DeleteEventHandler(object sender);
        public delegate void CloneEventHandler(object sender);
        public delegate void PositionChangedEventHandler(object sender);

        public event ThicknessChangedEventHandler ThicknessChanged;
        public event CommentChangedEventHandler CommentChanged;
        public event MaterialClickChangedEventHandler MaterialClicked;
        public event DeleteEventHandler OnDelete;
        public event CloneEventHandler OnClone;
        public event PositionChangedEventHandler PositionChanged;

        private readonly TextBlock tbOrder = new TextBlock { Width = 20 };
        private readonly ComboBox cmbThickness = new ComboBox { Width = 70 };
        /// <summary>
        /// Hidden until PieceCommentVisiiblity is set, though its text is filled and readable
        /// either way.
        /// </summary>
        private readonly TextBox txtComment = new TextBox { Width = 150, Visibility = Visibility.Collapsed };
        private readonly CheckBox chkAbove = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
        private readonly Button btnClone = new Button { Content = "⇄" };

        public PieceVM CurrentPiece { get; }
        public MaterialVM CurrentMaterial { get; }
        public string Comment => txtComment.Text;
        public bool? AboveTemplate => chkAbove.IsChecked;
        public decimal? NewThickness => cmbThickness.SelectedItem as decimal?;
        /// <summary>
        /// Any Foot other than "left", including null, counts as the right foot.
        /// </summary>
        public PieceVM.WhichFoot WhichFoot => CurrentPiece.Foot == "left" ? PieceVM.WhichFoot.left : PieceVM.WhichFoot.right;
        public Visibility PieceCommentVisiiblity { get => txtComment.Visibility; set => txtComment.Visibility = value; }
        /// <summary>
        /// The setter switches both the thickness list and the above box. The getter reports only
        /// the thickness list's state.
        /// </summary>
        public bool Editable { get => cmbThickness.IsEnabled; set => cmbThickness.IsEnabled = chkAbove.IsEnabled = value; }
        public bool CanClone { get => btnClone.IsEnabled; set => btnClone.IsEnabled = value; }

        /// <summary>The place of the line in its list, from 1.</summary>
        public int Order => Parent is Panel list ? list.Children.IndexOf(this) + 1 : 0;

        public ucPieceLine(PieceVM piece, MaterialVM material)
        {
            CurrentPiece = piece;
            CurrentMaterial = material;
            cmbThickness.ItemsSource = material.Thicknesses;
            // Looks the value up in the list so the selected item is one of its own entries. If
            // SelectedThickness is not in the list, nothing is selected and NewThickness is null.
            cmbThickness.SelectedItem = material.Thicknesses.FirstOrDefault(ro => ro == material.SelectedThickness);
            // Attached after the initial selection, so building the row raises no
            // ThicknessChanged.
            cmbThickness.SelectionChanged += (s, e) => ThicknessChanged?.Invoke(this);
            chkAbove.IsChecked = piece.PositionOver;
            chkAbove.IsEnabled = piece.CanLayOver;
            // Uses Click, not Checked, so setting IsChecked from the piece above raises nothing.
            // Only the user's toggles do.
            chkAbove.Click += (s, e) => PositionChanged?.Invoke(this);
            txtComment.Text = piece.Comment;
            txtComment.LostFocus += (s, e) => CommentChanged?.Invoke(this);
            // A null material name shows "…" so the button still has content to click.
            Button btnMaterial = new Button { Content = material.Name ?? "…", MinWidth = 100 };
            btnMaterial.Click += (s, e) => MaterialClicked?.Invoke(this);
            btnClone.Click += (s, e) => OnClone?.Invoke(this);
            Button btnDelete = new Button { Content = "X" };
            btnDelete.Click += (s, e) => OnDelete?.Invoke(this);
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            // The price is shown with two decimals in the current culture. A null price leaves the
            // cell empty.
            foreach (UIElement element in new UIElement[] { tbOrder, new TextBlock { Text = piece.Display, Width = 120 }, btnMaterial, cmbThickness, chkAbove, txtComment, new TextBlock { Text = piece.Price?.ToString("N2"), Width = 60 }, btnClone, btnDelete })
                panel.Children.Add(element);
            Content = panel;
        }

        /// <summary>Shows the line's place in its list.</summary>
        public void ShowOrder()
        {
            // The number stays blank until this is called. At construction the row has no parent
            // yet, so Order would be 0 then.
            tbOrder.Text = Order.ToString();
        }
    }
}

/*
 * Presents one catalogue piece as a small card whose three buttons only report the user's choice
 * (left foot, set up, right foot) through events. The host decides what placing the piece means
 * and feeds the result back through AddedToLeft and AddedToRight.
 */
using System.Windows;
using System.Windows.Controls;
using P7DataCenter.Models;

namespace PodosatControls.SecondaryControls.Atelier
{
    /// <summary>
    /// A correction piece of the catalogue: its number and type, with buttons to place it on the left (G) or right
    /// (D) foot or to set it up (+); marks show where it is placed already. A disabled piece doesn't fit the size.
    /// </summary>
    public class PiecePresenter : UserControl
    {
        public delegate void LeftClickedEventHandler(object sender);
        public delegate void RightClickedEventHandler(object sender);
        public delegate void AddPieceClickedEventHandler(object sender);

        public event LeftClickedEventHandler LeftClicked;
        public event RightClickedEventHandler RightClicked;
        public event AddPieceClickedEventHandler AddPieceClicked;

        private readonly Button btnLeft = new Button { Content = "G", Margin = new Thickness(1) };
        private readonly Button btnRight = new Button { Content = "D", Margin = new Thickness(1) };

        public PieceVM CurrentPiece { get; }

        /// <summary>
        /// Disabling turns off the whole card, so none of its three buttons can raise an event.
        /// </summary>
        public bool Disabled { get => !IsEnabled; set => IsEnabled = !value; }
        /// <summary>
        /// The placement marks have no field of their own: bold text on the G or D button is both
        /// what the user sees and the value the getters read back.
        /// </summary>
        public bool AddedToLeft { get => btnLeft.FontWeight == FontWeights.Bold; set => btnLeft.FontWeight = value ? FontWeights.Bold : FontWeights.Normal; }
        public bool AddedToRight { get => btnRight.FontWeight == FontWeights.Bold; set => btnRight.FontWeight = value ? FontWeights.Bold : FontWeights.Normal; }

        public PiecePresenter(PieceVM piece, bool addedToLeft, bool addedToRight)
        {
            CurrentPiece = piece;
            Button btnAdd = new Button { Content = "+", Margin = new Thickness(1) };
            btnLeft.Click += (s, e) => LeftClicked?.Invoke(this);
            btnRight.Click += (s, e) => RightClicked?.Invoke(this);
            btnAdd.Click += (s, e) => AddPieceClicked?.Invoke(this);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(btnLeft);
            // The set-up button sits between G and D, matching the order of left and right foot.
            buttons.Children.Add(btnAdd);
            buttons.Children.Add(btnRight);
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = piece.Display, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
            panel.Children.Add(new TextBlock { Text = piece.PieceType, HorizontalAlignment = HorizontalAlignment.Center });
            panel.Children.Add(buttons);
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = Tools.BorderInactiveBrush, Child = panel };
            // Applied once the buttons exist, giving an initial bold mark to each foot that
            // already holds the piece.
            AddedToLeft = addedToLeft;
            AddedToRight = addedToRight;
        }
    }
}

/*
 * Shows one correction piece as a card with its image, name, position and an optional comment box.
 * It raises events for delete, clone and comment edits, leaving the actual removal or copying to
 * subscribers. The shown number comes from the card's place in its parent panel, so it only
 * changes when ShowOrder is called again.
 */
using PodosatControls;
using PodosatControls.Podosat7WebService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using P7DataCenter.Models;

namespace PrideVik.LIB.Controls
{
    public partial class TreeDPiecePresenter : UserControl
    {
        public delegate void DeleteEventHandler(object sender);
        public delegate void CloneEventHandler(object sender);
        public delegate void PositionChangedEventHandler(object sender);
        public delegate void PieceCommentChangedEventHandler(PieceVM piece);

        public event DeleteEventHandler OnDelete;
        public event CloneEventHandler OnClone;
        public event PositionChangedEventHandler PositionChanged;
        public event PieceCommentChangedEventHandler PieceCommentChanged;
        private bool _canClone;
        public int Order { get; set; }
        public PieceVM CurrentPiece { get; set; }
        public PieceVM.WhichFoot WhichFoot { get; set; }
        public bool CanClone
        {
            get { return _canClone; }
            // Setting false hides the copy icon; setting true leaves the icon's visibility as it
            // is.
            set { _canClone = value; if (!_canClone) imgCopy.Visibility = Visibility.Hidden; }
        }

        public TreeDPiecePresenter(PieceVM currentPiece, bool intern)
        {
            InitializeComponent();
            CurrentPiece = currentPiece;
            // The comment box is filled before the TextChanged handler is attached, so the initial
            // text does not raise PieceCommentChanged.
            if (intern)
            {
                brdComment.Visibility = Visibility.Visible;
                txtComment.Text = currentPiece.Comment;
                txtComment.TextChanged += TxtComment_TextChanged;
            }
        }

        private void TxtComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit writes the text back into the piece at once and passes the piece to
            // subscribers.
            CurrentPiece.Comment = txtComment.Text;
            if(PieceCommentChanged!=null)
                PieceCommentChanged(CurrentPiece);
        }

        private void ucsercontrol_Loaded(object sender, RoutedEventArgs e)
        {
            // The path uses only the file name of ImagePath, placed under a folder named after the
            // piece type. For example, PieceType "Heel" with ImagePath "a\\b\\h.png" gives
            // CorrectionImagesRoot + "Heel\\h.png". BypassCache makes a replaced file be read
            // again.
            imgPiece.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Tools.CorrectionImagesRoot +  CurrentPiece.PieceType + "\\" + System.IO.Path.GetFileName(CurrentPiece.ImagePath)), new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache));
            tbName.Text = CurrentPiece.Display;
            // Right-foot pieces are mirrored horizontally about the image centre; other pieces
            // show the image as stored.
            if (CurrentPiece.SelectedFoot == P7DataCenter.Models.PieceVM.WhichFoot.RIGHT)
            {
                imgPiece.RenderTransformOrigin = new Point(.5, .5);
                imgPiece.RenderTransform = new ScaleTransform() { ScaleX=-1, ScaleY=1};
            }

            ShowOrder();
        }
        public void ShowOrder()
        {
            // The parent must be a Panel, because a null result from the cast would throw here.
            // The number is 1-based, so the third child shows "3".
            Order = (this.Parent as Panel).Children.IndexOf(this) + 1;
            tbOrder.Text = Order.ToString();
        }
        /// <summary>
        /// Both delete and clone pass the presenter itself, so subscribers can take it from its
        /// panel.
        /// </summary>
        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OnDelete != null)
            {
                OnDelete(this);
            }
        }

        private void imgCopy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OnClone != null) OnClone(this);
        }

        private void brdImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }


    }
}

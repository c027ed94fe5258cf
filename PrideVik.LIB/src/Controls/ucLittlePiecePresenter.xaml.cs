using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for ucLittlePiecePresenter.xaml
    /// </summary>
    public partial class ucLittlePiecePresenter : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_imagePath"></param>
        public ucLittlePiecePresenter(string _imagePath)
        {
            InitializeComponent();
            this.ImagePath = _imagePath;
        }

        /// <summary>
        /// Path of the image displayed.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Backing field for Active. Only the background colour depends on it.
        /// </summary>
        private bool _active = false;
        /// <summary>
        /// Boolean value : True if the current piece is activated, else False.
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                if (this.Active)
                {
                    // Alpha 200 of 255 gives a semi-transparent highlight.
                    this.Layoutroot.Background = new SolidColorBrush(Color.FromArgb(200, 111, 93, 245));
                }
                else
                {
                    this.Layoutroot.Background = new SolidColorBrush(Colors.White);
                }
            }
        }

        private double _pieceThickness;
        /// <summary>
        /// Thickness of the current piece.
        /// </summary>
        public double PieceThickness
        {
            get
            {
                return _pieceThickness;
            }
            set
            {
                _pieceThickness = value;
                // The thickness is shown with one decimal, so 3.14 displays as "3.1".
                this.tbThickness.Text = string.Format("{0:N1}", value);
            }
        }

        /// <summary>
        /// Boolean value : True if the current piece is a left piece, else False.
        /// </summary>
        public bool Left { get; set; }

        /// <summary>
        /// Code of the template from which it comes.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Door to sent the piece elsewhere. (DragAndDrop)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag starts whenever the mouse moves with the left button held. The drop target
            // must read the "Object" key to get this control back. DoDragDrop does not return
            // until the drag ends.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var data = new DataObject();
                data.SetData("Object", this);
                DragDrop.DoDragDrop(this, data, DragDropEffects.Link);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A PNG with the same name as the STL must exist beside it. The path must be absolute
            // or the Uri constructor throws.
            imgPiece.Source = new BitmapImage(new Uri(this.ImagePath.Replace(".stl", ".png"), UriKind.Absolute));

            // "-L" and "-R" are removed anywhere in the name, so "arch-L" shows as "arch".
            tbName.Text = Path.GetFileNameWithoutExtension(this.ImagePath).Replace("-L","").Replace("-R","");
        }

        /// <summary>
        /// Delegate event method in order to know if it must be removed.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void PieceRemoved(object sender);

        /// <summary>
        /// Delegate event method in order to know if it is selected.
        /// </summary>
        /// <param name="sender"></param>
        public delegate void PieceSelected(object sender);

        /// <summary>
        /// Event OnPieceRemoved
        /// </summary>
        public event PieceRemoved OnPieceRemoved;

        /// <summary>
        /// Event OnPieceSelected
        /// </summary>
        public event PieceSelected OnPieceSelected;

        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OnPieceRemoved != null)
                OnPieceRemoved(this);
        }

        private void btnCheck_Click(object sender, RoutedEventArgs e)
        {
            if (OnPieceSelected != null)
            {
                // All siblings are deactivated first. The parent must be a Panel containing only
                // ucLittlePiecePresenter items. Nothing happens at all if there is no subscriber.
                foreach (ucLittlePiecePresenter item in ((this.Parent as Panel).Children))
                {
                    item.Active = false;
                }

                OnPieceSelected(this);
                // The highlight is applied after the subscriber has been notified.
                this.Active = true;
            }
        }
    } //cls
} //ns

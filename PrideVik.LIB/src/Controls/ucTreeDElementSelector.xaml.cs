/*
 * Shows correction pieces from a web service as tiles in a wrap panel, keeping only those whose
 * piece type matches the active tab of a tabular menu. Loading the control, or clicking a tab
 * (which also stores that tab's piece type), calls GetPieces. GetPieces picks the service call
 * from the parent project's type and caches each piece image on disk. It marks tiles already added
 * to each foot, and for classic-milled or thermo insoles it appends two hollowing tiles. Clicking
 * a tile's left or right side raises LeftPieceAdded or RightPieceAdded and marks that tile as
 * added to that foot.
 */
using devDept.Eyeshot.Translators;
using MoreLinq;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using SecondaryControls = PodosatControls.SecondaryControls;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for ucTreeDElementSelector.xaml
    /// </summary>
    public partial class ucTreeDElementSelector : UserControl
    {
        #region Constructors

        /// <summary>
        /// GetPieces reads the current project, the insole type and the hollowing checks from this
        /// parent, so it must be set before the control loads.
        /// </summary>
        public ucIntegration MyParent { get; set; }
        /// <summary>
        /// Tab piece type that GetPieces compares, ignoring case, against each result's PieceType;
        /// it is set here and on every tab click.
        /// </summary>
        string pieceType;
        /// <summary>
        /// Activates the first menu item whose PieceType equals _pieceType exactly, with case
        /// counted. If no item matches, no tab is activated, but the type is still stored for
        /// GetPieces.
        /// </summary>
        public ucTreeDElementSelector(ucIntegration myParent , string _pieceType)
        {
            InitializeComponent();
            // One service client per control, reused by every GetPieces call.
            sc = Tools.GenerateServiceReference();
            MyParent = myParent;
            foreach (PodosatTabularMenuItem item in ptmMenu.MenuItems)
            {
                if (item.PieceType== _pieceType)
                {
                    item.Active = true;
                    break;
                }
            }
            pieceType = _pieceType;
        }

        #endregion

        #region Public Event

        /// <summary>
        /// LeftPieceAdded and RightPieceAdded carry the tile's PieceVM, which is one of the
        /// hollowing pieces with a negative ID when a hollowing tile is clicked.
        /// </summary>
        public event LeftPieceAddedEventHandler LeftPieceAdded;
        public delegate void LeftPieceAddedEventHandler(PieceVM sender);
        public event RightPieceAddedEventHandler RightPieceAdded;
        public delegate void RightPieceAddedEventHandler(PieceVM sender);
        public event AddPieceClickedEventHandler AddPieceClicked;
        public delegate void AddPieceClickedEventHandler(PieceVM sender);
        public event AddHollowingClickedEventHandler AddHollowingClicked;
        public delegate void AddHollowingClickedEventHandler(int hollowingID , string hollowingType);

        #endregion

        #region Private Methodes

        /// <summary>
        /// A null sender is ignored; otherwise the tile panel is rebuilt for the clicked tab's
        /// piece type.
        /// </summary>
        private void PodosatTabularMenuItem_Clicked(object sender)
        {
            if (sender == null) return;
            wpPieces.Children.Clear();
            pieceType = (sender as PodosatTabularMenuItem).PieceType;
            GetPieces();
        }

        private void UserControl_Loaded(object sender , RoutedEventArgs e)
        {
            GetPieces();
        }

        /// <summary>
        /// Rebuilds the tile panel from scratch, and builds nothing when the project has no MAC
        /// template ID. Any exception is logged, and the tiles added before it stay in the panel.
        /// </summary>
        private void GetPieces()
        {
            try
            {
                wpPieces.Children.Clear();
                if (MyParent.CurrentProject.Proj_MACTemplateID != null)
                {
                    SecondaryControls.Atelier.PiecePresenter ph;
                    PieceVM p;
                    PieceResult[] result = null;
                    // Project types are compared in lower case: the two mono-block types share one
                    // call, the two classique types share another, and thermo-custom-shape uses a
                    // third.
                    if (MyParent.CurrentProject.Proj_Type.ToLower()== "mono-block-milled" || MyParent.CurrentProject.Proj_Type.ToLower() == "mono-block-printed")
                        result = sc.GetPiecesMonoblockMilled();
                    else if (MyParent.CurrentProject.Proj_Type.ToLower() == "classique-milled" || MyParent.CurrentProject.Proj_Type.ToLower() == "classique-printed")
                        result = sc.GetPiecesClassicMilled();
                    else if (MyParent.CurrentProject.Proj_Type.ToLower() == "thermo-custom-shape")
                        result = sc.GetPiecesPositifMilled();
                    foreach (PieceResult item in result)
                    {
                        // Both sides are upper-cased, so a result typed "left" matches a tab typed
                        // "Left".
                        if (item.PieceType.ToUpper() != this.pieceType.ToUpper())//Left or Right
                            continue;


                        // Local cache path is the root plus the piece type folder plus the URL's
                        // file name, for example root + "Left\heel.png" for an ImagePath ending in
                        // "/heel.png". The type folder is created when it is missing.
                        string filePath = Tools.CorrectionImagesRoot + item.PieceType + "\\" + System.IO.Path.GetFileName(item.ImagePath);
                        if (!System.IO.Directory.Exists(Tools.CorrectionImagesRoot + item.PieceType))
                            System.IO.Directory.CreateDirectory(Tools.CorrectionImagesRoot + item.PieceType);
                        // The file is downloaded only when it is not already cached. A failed
                        // download is swallowed so the tile is still built, and the PieceVM below
                        // still receives the remote ImagePath rather than filePath.
                        try
                        {
                            if (!System.IO.File.Exists(filePath))
                            {
                                using (WebClient webClient = new WebClient())
                                {
                                    webClient.DownloadFile(new Uri(item.ImagePath), filePath);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        p = new PieceVM();
                        p.PieceID = item.PieceID;
                        p.ImagePath = item.ImagePath;
                        p.PieceType = item.PieceType;
                        p.Display = item.PieceNo;
                        p.Price = item.Price;
                        p.CanLayOver = item.CanLayOver;
                        p.BySize = item.BySize;
                        ph = new SecondaryControls.Atelier.PiecePresenter(p, true, false);
                        ph.Width = 85.4;
                        ph.Height = 85.4;
                        ph.Margin = new Thickness(4);
                        ph.LeftClicked += Pp_LeftClicked;
                        ph.RightClicked += Pp_RightClicked;
                        // A tile starts as added to a foot when the project already holds a piece
                        // row for that foot, matched on the exact lower-case "left" or "right",
                        // with the same PieceID.
                        ph.AddedToLeft = MyParent.CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "left" && ro.Prpi_PieceID == item.PieceID);
                        ph.AddedToRight = MyParent.CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "right" && ro.Prpi_PieceID == item.PieceID);
                        wpPieces.Children.Add(ph);
                    }
                    // Hollowing tiles are appended after the service pieces, whichever tab is
                    // active, but only for ClassicMilled or Thermo insoles.
                    if (MyParent.CurrentInsoleType == ucIntegration.InsoleType.ClassicMilled || MyParent.CurrentInsoleType == ucIntegration.InsoleType.Thermo)
                    {
                        p = new PieceVM();
                        // IDs -1 and -2 keep the two hollowing tiles apart from service pieces and
                        // from each other. Both show the same text, and -1 is checked against the
                        // smoothed hollowing name while -2 is checked against the no_smoothing
                        // one.
                        p.PieceID = -1;
                        p.ImagePath = "/Resources/PinPoint.png";
                        p.PieceType = "Hollowing";
                        p.Display = "Evidemment" ;
                        p.Price = 0;
                        p.CanLayOver = false;
                        ph = new SecondaryControls.Atelier.PiecePresenter(p, true, true);
                        ph.Width = 85.4;
                        ph.Height = 85.4;
                        ph.Margin = new Thickness(4);
                        ph.LeftClicked += Pp_LeftClicked;
                        ph.RightClicked += Pp_RightClicked;
                        ph.AddedToLeft = MyParent.HasHollowing(true, "MillingCorrection_Hollowing");
                        ph.AddedToRight = MyParent.HasHollowing(false, "MillingCorrection_Hollowing");
                        wpPieces.Children.Add(ph);

                        p = new PieceVM();
                        p.PieceID = -2;
                        p.ImagePath = "/Resources/PinPoint.png";
                        p.PieceType = "Hollowing";
                        p.Display = "Evidemment";
                        p.Price = 0;
                        p.CanLayOver = false;
                        ph = new SecondaryControls.Atelier.PiecePresenter(p, true, true);
                        ph.Width = 85.4;
                        ph.Height = 85.4;
                        ph.Margin = new Thickness(4);
                        ph.LeftClicked += Pp_LeftClicked;
                        ph.RightClicked += Pp_RightClicked;
                        ph.AddedToLeft = MyParent.HasHollowing(true, "MillingCorrection_Hollowing_no_smoothing");
                        ph.AddedToRight = MyParent.HasHollowing(false, "MillingCorrection_Hollowing_no_smoothing");
                        wpPieces.Children.Add(ph);
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Logged under "GetMACPieces".
                LogManager.ParseError(ex, "GetMACPieces", false);
            }
        }

        /// <summary>
        /// Forwards the hollowing ID and name to AddHollowingClicked when it has subscribers.
        /// </summary>
        private void Ph_PlusClicked(int ID, string name)
        {
            if (AddHollowingClicked != null)
                AddHollowingClicked(ID ,name);
        }

        /// <summary>
        /// Raises AddPieceClicked with the piece of the presenter that sent the click.
        /// </summary>
        private void Pp_AddPieceClicked(object sender)
        {
            PieceVM p = (sender as SecondaryControls.Atelier.PiecePresenter).CurrentPiece;
            if (AddPieceClicked != null)
                AddPieceClicked(p);
        }

        /// <summary>
        /// The tile is marked as added to the right foot after the event, whether or not anyone
        /// handled it.
        /// </summary>
        private void Pp_RightClicked(object sender)
        {
            PieceVM p = (sender as SecondaryControls.Atelier.PiecePresenter).CurrentPiece;
            if (RightPieceAdded != null)
                RightPieceAdded(p);
            (sender as SecondaryControls.Atelier.PiecePresenter).AddedToRight = true;
        }

        /// <summary>
        /// Same as Pp_RightClicked, but for the left foot.
        /// </summary>
        private void Pp_LeftClicked(object sender)
        {
            PieceVM p = (sender as SecondaryControls.Atelier.PiecePresenter).CurrentPiece;
            if (LeftPieceAdded != null)
                LeftPieceAdded(p);
            (sender as SecondaryControls.Atelier.PiecePresenter).AddedToLeft = true;
        }

        #endregion

        /// <summary>
        /// Clears every tab's Active flag, then activates the first tab whose PieceType matches
        /// exactly. It neither changes pieceType nor rebuilds the tiles.
        /// </summary>
        public void Reload(string _pieceType)
        {
            foreach (PodosatTabularMenuItem item in ptmMenu.MenuItems)
            {
                item.Active = false;
            }
            foreach (PodosatTabularMenuItem item in ptmMenu.MenuItems)
            {
                if (item.PieceType == _pieceType)
                {
                    item.Active = true;
                    break;
                }
            }
        }
        #region Variables

        PodosatControls.Podosat7WebService.ServiceClient sc;

        #endregion
    }
}

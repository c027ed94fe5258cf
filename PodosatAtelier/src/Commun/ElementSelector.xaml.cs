/*
 * Shows a palette of shoe-sole pieces for the parent conceptor's current project, fetched from the
 * web service one piece type at a time as tabs of the tabular menu are chosen. The constructor
 * stores the parent and loads every piece size once. The Loaded handler picks the starting tab
 * from the project type; menu clicks and Reload clear the wrap panel and refill it through
 * GetPieces. Each piece becomes a PiecePresenter, disabled when none of its sizes fits the shoe
 * number, and its clicks are passed on as LeftPieceAdded, RightPieceAdded or AddPieceClicked. The
 * hollowing tab shows a ucPossibleHollowings instead, whose plus clicks are passed on as
 * AddHollowingClicked.
 */
using P7DataCenter;
using P7DataCenter.Models;

using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ServiceClient = PodosatControls.Podosat7WebService.ServiceClient;

namespace PodosatAtelier.Commun
{
    /// <summary>
    /// Interaction logic for ElementSelector.xaml
    /// </summary>
    public partial class ElementSelector : UserControl
    {

        #region Delegates und Events

        /// <summary>
        /// Demande d'ajout d'un élément de chaussure
        /// </summary>
        /// <param name="sender">Selected piece.</param>
        public delegate void LeftPieceAddedEventHandler(PieceVM sender);

        /// <summary>
        /// Occurs when left piece added.
        /// </summary>
        public event LeftPieceAddedEventHandler LeftPieceAdded;
        /// <summary>
        /// Demande d'ajout d'un élément de chaussure
        /// </summary>
        /// <param name="sender">Selected piece.</param>
        public delegate void RightPieceAddedEventHandler(PieceVM sender);

        /// <summary>
        /// Occurs when right piece added.
        /// </summary>
        public event RightPieceAddedEventHandler RightPieceAdded;
        /// <summary>
        /// Demande d'ajout d'un élément de chaussure
        /// </summary>
        /// <param name="sender">Selected piece.</param>
        public delegate void AddPieceClickedEventHandler(PieceVM sender);

        /// <summary>
        /// Occurs when add piece clicked.
        /// </summary>
        public event AddPieceClickedEventHandler AddPieceClicked;

        /// <summary>
        /// Raised by Ph_PlusClicked with the ID and name that the hollowings list reports for the
        /// chosen hollowing.
        /// </summary>
        public delegate void AddHollowingClickedEventHandler(int hollowingID, string hollowingType);

        public event AddHollowingClickedEventHandler AddHollowingClicked;
        #endregion


        #region Variables

        /// <summary>
        /// Every known piece size, loaded once in the constructor and filtered by piece code in
        /// GetPieces; Reload does not refresh it.
        /// </summary>
        PieceSize[] AllSizes;
        /// <summary>
        /// Service client created in the constructor and reused for all piece queries.
        /// </summary>
        ServiceClient sc;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets my parent.
        /// </summary>
        /// <value>My parent.</value>
        public ClassicSoleConceptor MyParent { get; set; }
        #endregion


        /// <summary>
        /// Makes two service calls while the control is built, so sizes are ready before any tab
        /// loads pieces.
        /// </summary>
        public ElementSelector(ClassicSoleConceptor parent)
        {
            this.InitializeComponent();
            MyParent = parent;
            sc = Tools.GenerateServiceReference();
            AllSizes = sc.GetPieceSizes();

            // The "Other" tab starts collapsed and is shown for every manufacturing type except
            // TORRAVEX.
            if (parent.CurrentProject.Proj_ManifacturingType != "TORRAVEX")
            {
                foreach (PodosatTabularMenuItem menu in ptmMenu.MenuItems)
                {
                    if (menu.MenuName == "tbOther")
                    {
                        menu.Visibility = Visibility.Visible;
                        // Ends the search at the first item named "tbOther"; the constructor has
                        // no further work after the loop.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the panel before working out the type, so an unknown PieceType leaves it empty; a
        /// null sender, as Reload passes when no item is active, changes nothing.
        /// </summary>
        private void PodosatTabularMenuItem_Clicked(object sender)
        {
            if (sender == null)
                return;
            wpPieces.Children.Clear();

            ServicePieceType PType;
            switch ((sender as PodosatTabularMenuItem).PieceType)
            {
                // Unmatched strings fall to None; hyphenated menu values such as "POST-TAL" map to
                // the underscore enum names.
                default: PType = ServicePieceType.None; break;
                case "ANTERIEUR": PType = ServicePieceType.ANTERIEUR; break;
                case "MEDIANS": PType = ServicePieceType.MEDIANS; break;
                case "POST-TAL": PType = ServicePieceType.POST_TAL; break;
                case "MONO": PType = ServicePieceType.MONO; break;
                case "HOLLOWING": PType = ServicePieceType.HOLLOWING; break;
                case "CORRECTION-SHAPED": PType = ServicePieceType.CORRECTION_SHAPED; break;
                case "CORRECTION-MOLDED": PType = ServicePieceType.CORRECTION_MOLDED; break;
                case "Other": PType = ServicePieceType.Other; break;
            }
            if (PType != ServicePieceType.None)
                GetPieces(PType);
        }

        /// <summary>
        /// Handles the UserControl loaded.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // THERMO-NATURAL projects show only items tagged "thermo" or "all" and open on shaped
            // corrections; other projects activate the first item and open on anterior pieces.
            if (MyParent.CurrentProject.Proj_Type == "THERMO-NATURAL")
            {
                foreach (PodosatTabularMenuItem child in ptmMenu.MenuItems)
                {
                    if (child.Tag.ToString() == "thermo"
                        || child.Tag.ToString() == "all")
                        child.Visibility = Visibility.Visible;
                    else
                        child.Visibility = Visibility.Collapsed;
                }
                this.GetPieces(ServicePieceType.CORRECTION_SHAPED);
            }
            else
            {
                this.GetPieces(ServicePieceType.ANTERIEUR);
                ptmMenu.MenuItems[0].Active = true;
            }
        }

        #region MAC
        /// <summary>
        /// Adds one tile per piece of the given type for the project's MAC template, or the
        /// hollowings list for HOLLOWING. Does nothing when the project has no MAC template ID. Any
        /// exception is logged and ends the loop, so tiles added before it remain.
        /// </summary>
        private void GetPieces(ServicePieceType pieceType)
        {
            try
            {
                if (MyParent.CurrentProject.Proj_MACTemplateID != null)
                {
                    if (pieceType != ServicePieceType.HOLLOWING)
                    {

                        #region Pieces recuperation 
                        PieceResult[] pieces = sc.GetPiecesByType(pieceType, MyParent.CurrentProject.Proj_Type,
                                                                  (int)MyParent.CurrentProject.Proj_MACTemplateID);


                        foreach (PieceResult item in pieces)
                        {
                            bool failed = false;
                            // A piece with no size entries is never disabled; sizes are matched to
                            // a piece by its piece number.
                            List<PieceSize> applicableSizes = AllSizes.Where(ro => ro.Size_PieceCode == item.PieceNo).ToList();
                            if (applicableSizes.Count > 0)
                            {
                                // By-size pieces accept the shoe number or the next one, so shoe
                                // 38 matches sizes 38 or 39; other pieces need the exact size that
                                // GetPieceSizeFromShoeSize derives from the shoe number.
                                if (item.BySize)
                                {
                                    if (!applicableSizes.Any(ro => ro.Size_Size == MyParent.CurrentProject.Proj_ShoeNumber ||
                                                                  ro.Size_Size == (MyParent.CurrentProject.Proj_ShoeNumber + 1)))
                                        failed = true;
                                }
                                else
                                {
                                    int size = PodosatControls.Helpers.ApplicationHelper.GetPieceSizeFromShoeSize((int)MyParent.CurrentProject.Proj_ShoeNumber);
                                    if (!applicableSizes.Any(ro => ro.Size_Size == size))
                                        failed = true;

                                }
                            }


                            // Images are cached locally under a folder named after the piece type,
                            // using the file name of the remote URL. The folder is created on
                            // demand, and a file already present is never downloaded again.
                            string sPath = Tools.CorrectionImagesRoot + item.PieceType + "\\" + System.IO.Path.GetFileName(item.ImagePath);
                            if (!System.IO.Directory.Exists(Tools.CorrectionImagesRoot + item.PieceType))
                                System.IO.Directory.CreateDirectory(Tools.CorrectionImagesRoot + item.PieceType);

                            if (!System.IO.File.Exists(sPath))
                            {
                                using (WebClient client = new WebClient())
                                {
                                    // Runs synchronously on the calling thread; a failed download
                                    // throws into the catch and stops the remaining pieces.
                                    client.DownloadFile(new Uri(item.ImagePath), sPath);
                                }
                            }

                            // The view model keeps the remote ImagePath rather than the cached
                            // local path, and shows the piece number as its label.
                            var CurrPiece = new PieceVM()
                            {
                                PieceID = item.PieceID,
                                ImagePath = item.ImagePath,
                                PieceType = item.PieceType,
                                Display = item.PieceNo,
                                Price = item.Price,
                                CanLayOver = item.CanLayOver,
                                BySize = item.BySize
                            };
                            // Tiles get a fixed size of about 82 by 82 with a margin of 4.
                            PiecePresenter pp = new PiecePresenter(CurrPiece, false, false);
                            pp.Disabled = failed;


                            pp.Width = 82.3;
                            pp.Height = 82;
                            pp.Margin = new Thickness(4);

                            pp.LeftClicked += new PiecePresenter.LeftClickedEventHandler(Pp_LeftClicked);
                            pp.RightClicked += new PiecePresenter.RightClickedEventHandler(Pp_RightClicked);

                            // For pieces that are not "Other", the left and right marks come from
                            // the project's existing piece records with the same piece ID and foot
                            // value "left" or "right".
                            if (CurrPiece.PieceType != "Other")
                            {
                                pp.AddedToLeft = MyParent.CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "left" &&
                                                                                                    ro.Prpi_PieceID == item.PieceID);

                                pp.AddedToRight = MyParent.CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "right" &&
                                                                                                     ro.Prpi_PieceID == item.PieceID);
                            }
                            pp.AddPieceClicked += new PiecePresenter.AddPieceClickedEventHandler(Pp_AddPieceClicked);

                            wpPieces.Children.Add(pp);
                        }
                        #endregion
                    }
                    else
                    {
                        // Hollowings are not read from the piece service; the dedicated list
                        // control supplies them.
                        ucPossibleHollowings PossibleHollowings = new ucPossibleHollowings();
                        PossibleHollowings.PlusClicked += new ucPossibleHollowings.PlusClickedEventHandler(Ph_PlusClicked);
                        wpPieces.Children.Add(PossibleHollowings);
                    }

                }
            }
            catch (Exception omg)
            {
                PodosatLogManager.LogManager.ParseError(omg, "GetMACPieces", false);
            }
        }


        /// <summary>
        /// Passes the hollowing ID and name straight on; nothing is raised if no handler is
        /// attached.
        /// </summary>
        void Ph_PlusClicked(int ID, string name)
        {
            if (AddHollowingClicked != null)
                AddHollowingClicked(ID, name);
        }
        /// <summary>
        /// Reads the piece from the presenter that raised the click and forwards it to listeners,
        /// if there are any.
        /// </summary>
        void Pp_AddPieceClicked(object sender)
        {
            var CurrPiece = (sender as PiecePresenter).CurrentPiece;
            if (AddPieceClicked != null)
            {
                AddPieceClicked(CurrPiece);
            }
        }

        /// <summary>
        /// Same relay as the add click, for a request to place the piece on the right foot.
        /// </summary>
        void Pp_RightClicked(object sender)
        {
            var CurrPiece = (sender as PiecePresenter).CurrentPiece;
            if (RightPieceAdded != null)
            {
                RightPieceAdded(CurrPiece);
            }
        }

        /// <summary>
        /// Same relay, for a request to place the piece on the left foot.
        /// </summary>
        void Pp_LeftClicked(object sender)
        {
            var CurrPiece = (sender as PiecePresenter).CurrentPiece;
            if (LeftPieceAdded != null)
            {
                LeftPieceAdded(CurrPiece);
            }
        }

        /// <summary>
        /// Rebuilds the panel for the currently active tab by calling the menu click handler again,
        /// which clears the tiles and asks the service for the pieces anew.
        /// </summary>
        public void Reload()
        {
            PodosatTabularMenuItem_Clicked(ptmMenu.ActiveMenuItem);
        }
        #endregion
    }
}

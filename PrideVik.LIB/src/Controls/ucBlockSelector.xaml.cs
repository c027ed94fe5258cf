/*
 * Lists the milling blocks from the web service that are thick enough for the project, and records
 * the block the user picks on the parent's current project. On load it derives the required
 * thickness from the parent's highest insole and fills the list through LoadBlocks. It then
 * reselects the saved block, or clears the saved block when it is no longer listed. LoadBlocks
 * returns true, false or null so the loader can tell a usable list from an empty one and from a
 * failed load. Picking a card in Bp_Selected shows a copy of it as the active block and saves the
 * block's ID, image file name and name to the project at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PodosatControls;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// UserControl host du template d'informations et d'actions pour les blocs.
    /// </summary>
    public partial class ucBlockSelector : UserControl
    {
        #region Propriétés

        /// <summary>
        /// Page parent principale.
        /// </summary>
        public ucIntegration MyParent { get; set; }

        /// <summary>
        /// Minimum block thickness, set in the Loaded handler from the parent's maximum insole
        /// height. Until then it is 0, so any block that has a thickness passes the filter in
        /// LoadBlocks.
        /// </summary>
        private decimal necessaeryHeight = 0;

        #endregion

        #region Init

        /// <summary>
        /// Constructeur de l'UC ucBlockSelector. Définit la page principale (Override).
        /// </summary>
        /// <param name="myParent"></param>
        public ucBlockSelector(ucIntegration myParent)
        {
            InitializeComponent();
            MyParent = myParent;
        }

        #endregion

        #region Evenements

        /// <summary>
        /// Codage de l'événement Click du bouton BtnOpenClose. Ouvre et ferme le popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenClose_Click(object sender, RoutedEventArgs e)
        {
            // Opening the popup reloads the list from the web service each time. Closing it
            // empties the list, so no cards are kept while the popup is hidden.
            if (brdComboPopup.Visibility == Visibility.Collapsed)
            {
                brdComboPopup.Visibility = Visibility.Visible;
                LoadBlocks();
            }
            else
            {
                spBlocks.Children.Clear();
                brdComboPopup.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Epaisseur minimum du bloc
            necessaeryHeight = Convert.ToDecimal(MyParent.GetMaxInsoleHeight());
            // N0 rounds to a whole number with group separators, so 12.6 becomes "13 ". The
            // trailing space separates the number from the unit caption appended in the label
            // below.
            string height = string.Format("{0:N0} ", necessaeryHeight);

            bool? blocksLoaded = LoadBlocks();

            // A saved block must be matched against the freshly loaded list. A null load result
            // skips both branches, so the saved block is kept.
            if (MyParent.CurrentProject.Proj_MillingBlockID != null)
            {
                if (blocksLoaded == true)
                {
                    bool blockFound = false;
                    // Matching is by ID. Calling Bp_Selected on the match shows it as active and
                    // saves the project again.
                    foreach (ucBlockPresenter item in spBlocks.Children)
                    {
                        if (item.CurrentBlock.ID == MyParent.CurrentProject.Proj_MillingBlockID)
                        {
                            Bp_Selected(item);
                            blockFound = true;
                            break;
                        }
                    }

                    // The saved ID is not among the listed cards, either because the service did
                    // not return it or because it is thinner than required. The user is told, the
                    // ID is cleared and the project is saved.
                    if (!blockFound)
                    {
                        string msg = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "milling-block-reset-message");
                        PodosatLogManager.LogManager.TorravexMessageBox(msg, PodosatControls.Tools.ProductName, false);

                        MyParent.CurrentProject.Proj_MillingBlockID = null;
                        MyParent.SaveProject(true, true);
                    }
                }
                else if (blocksLoaded == false)
                {
                    // The saved block is no longer offered, because nothing is thick enough. The
                    // user is told, the project's block is cleared, and the project is saved. A
                    // failed load (null) keeps the saved block.
                    string msg = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "milling-block-reset-message");
                    PodosatLogManager.LogManager.TorravexMessageBox(msg, PodosatControls.Tools.ProductName, false);

                    ShowThicknessExceededMessage();

                    MyParent.CurrentProject.Proj_MillingBlockID = null;
                    MyParent.SaveProject(true, true);
                }
            }
            else
            {
                LoadBlocks();
                // With no saved block, the active-block area stays hidden until the user picks
                // one.
                brdSelectedBlock.Visibility = Visibility.Collapsed;
            }


            // The label is built from the localized caption, the rounded height and the localized
            // unit, all inside parentheses.
            tbMinBlockHeight.Text = "( " + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "display", "max-insole-height") + height + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "mm") + " )";
        }

        /// <summary>
        /// Load all blocks from the web service. False when no block is thick enough, null when
        /// loading failed.
        /// </summary>
        private bool? LoadBlocks()
        {
            try
            {
                // The list is cleared first, so repeated loads from Loaded and from opening the
                // popup never duplicate cards.
                spBlocks.Children.Clear();

                // The service client is disposed once the block list has been read and the cards
                // have been built.
                using (var objWebService = PodosatControls.Tools.GenerateServiceReference())
                {
                    var blockListWebservice = objWebService.GetMillingBlocks().ToList();

                    // The block named "Other" is dropped for TORRAVEX manufacturing. Otherwise it
                    // is moved to the top of the list.
                    var otherBlock = blockListWebservice.FirstOrDefault(ro => ro.Block_Name == "Other");

                    if (otherBlock != null)
                    {
                        if (MyParent.CurrentProject.Proj_ManifacturingType == "TORRAVEX")
                            blockListWebservice.Remove(otherBlock);
                        else
                        {
                            blockListWebservice.Remove(otherBlock);
                            blockListWebservice.Insert(0, otherBlock);
                        }
                    }

                    foreach (var block in blockListWebservice)
                    {
                        // The test is inclusive, so a block exactly as thick as needed is
                        // accepted. A block with no thickness is not listed.
                        if (block.Block_Thickness >= necessaeryHeight)
                        {
                            // The helper returns a local image path for the block ID; the card
                            // later shows the image only if that file exists.
                            string imgPath = PodosatControls.Helpers.FileHelper.DownloadBlockIfNotExists(block.Block_ID);

                            // Value is only read for blocks that passed the inclusive test above,
                            // which a null thickness never does.
                            var bloc = new Classes.BlockVM(Convert.ToDouble(block.Block_Thickness.Value));
                            bloc.ID = block.Block_ID;
                            bloc.ImagePath = imgPath;
                            bloc.Name = block.Block_Name;
                            bloc.Description = block.Block_Description;

                            // Cards in the list show neither status options nor a comment box, and
                            // each one reports clicks through Selected to Bp_Selected.
                            var b = new ucBlockPresenter(bloc, false, string.Empty, false, string.Empty);
                            b.Selected += Bp_Selected;
                            spBlocks.Children.Add(b);
                        }
                    }
                }

                // When no card was added, an explanatory message replaces the cards, and false
                // tells the caller that no block fits.
                if (spBlocks.Children.Count == 0)
                {
                    ShowThicknessExceededMessage();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as null, so the saved block is kept.
                PodosatLogManager.LogManager.ParseError(ex, "BlockSelectorLoaded", false);
                return null;
            }
        }

        private void ShowThicknessExceededMessage()
        {
            // The message copies the foreground and font of the tbBlocs heading so it matches the
            // popup's other text.
            var tb = new TextBlock()
            {
                Text = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "max-block-thickness"),
                Margin = new Thickness(5),
                Foreground = tbBlocs.Foreground,
                FontFamily = tbBlocs.FontFamily,
                FontSize = tbBlocs.FontSize,
                TextWrapping = TextWrapping.Wrap,
            };

            spBlocks.Children.Add(tb);
        }

        /// <summary>
        /// Handles both user clicks on listed cards and the automatic reselection of the saved
        /// block during loading.
        /// </summary>
        private void Bp_Selected(object sender)
        {
            brdSelectedBlock.Visibility = Visibility.Visible;
            grdActiveBlock.Children.Clear();

            // A new view model and presenter are built for the active area because a WPF element
            // can have only one parent and the listed card stays in spBlocks. The copy carries no
            // ID, which the display does not use.
            var bloc = new Classes.BlockVM((sender as ucBlockPresenter).CurrentBlock.Thickness);
            var blockBis = (sender as ucBlockPresenter).CurrentBlock;
            bloc.ImagePath = blockBis.ImagePath;
            bloc.Name = blockBis.Name;
            bloc.Description = blockBis.Description;

            // Every listed card is marked inactive and its margin is reset, so no card in the list
            // shows the check mark.
            foreach (ucBlockPresenter item in spBlocks.Children)
            {
                item.Active = false;
                item.Margin = new Thickness(0, 0, 0, 0);
            }

            ucBlockPresenter pU;
            pU = new ucBlockPresenter(bloc, false, string.Empty, false, string.Empty);
            pU.Active = true;

            grdActiveBlock.Children.Add(pU);
            
            // The project stores the block's ID, its image file name without the folder, and its
            // name. Saving happens on every selection, including the automatic one during loading.
            MyParent.CurrentProject.Proj_MillingBlockID = blockBis.ID;
            MyParent.CurrentProject.Proj_MillingBlockImageName = System.IO.Path.GetFileName(blockBis.ImagePath);
            MyParent.CurrentProject.Proj_MillingBlockName = blockBis.Name;
            MyParent.SaveProject(true, true);
        }

        private void btnReOpen_Click(object sender, RoutedEventArgs e)
        {
        }
    } //cls
} //ns

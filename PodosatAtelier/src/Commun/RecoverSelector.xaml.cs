/*
 * Builds a picker for the project's recover material and its finishing mode, then writes the
 * choices back into the parent's CurrentProject. On load it fetches materials from the web
 * service, moves "Other" to the front, and adds one MaterialPresenter per material. It then
 * restores the stored finishing tab and material. Presenter events and tab clicks update the
 * project fields and call SaveProject. Saving only happens once the loadCompleted flag is set, so
 * restoring stored state during load never triggers a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PodosatControls;
using P7DataCenter.Models;
using PodosatLogManager;
using PodosatControls.SecondaryControls.Atelier;

namespace PodosatAtelier.Commun
{
    public partial class RecoverSelector : UserControl
    {
        #region Willcalls
        /// <summary>
        /// Service client created once in the constructor and used only by UserControl_Loaded to
        /// fetch the material list.
        /// </summary>
        private PodosatControls.Podosat7WebService.ServiceClient sc;
        /// <summary>
        /// Owner whose CurrentProject is read and changed by every handler here, and whose
        /// SaveProject persists those changes.
        /// </summary>
        private ClassicSoleConceptor MyParent;
        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of Presenter_Selected with the chosen presenter, including when a
        /// stored material is restored during load.
        /// </summary>
        public event RecoverMaterialSelectedEventHandler RecoverMaterialSelected;
        public delegate void RecoverMaterialSelectedEventHandler(MaterialPresenter sender);
        #endregion

        #region Constructor
        public RecoverSelector(ClassicSoleConceptor parent)
        {
            // Required to initialize variables
            InitializeComponent();

            sc = Tools.GenerateServiceReference();
            MyParent = parent;
        }
        #endregion

        #region UserControl
        /// <summary>
        /// Stays false until the end of UserControl_Loaded, so the handlers called while restoring
        /// state skip SaveProject.
        /// </summary>
        private bool loadCompleted;

        /// <summary>
        /// Everything except localization and setting loadCompleted depends on Proj_MACTemplateID
        /// being set; without it the panel stays empty.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Bases
                if (MyParent.CurrentProject.Proj_MACTemplateID != null)
                {
                    // Cleared first so that a repeated Loaded event does not add a second set of
                    // presenters.
                    spBases.Children.Clear();

                    // Bases
                    var readyMaterials = sc.GetMaterialsForRecover(MyParent.CurrentProject.Proj_ManifacturingType == "CAPRON").ToList();
                    // The first material whose reference is "Other" is moved to the front: for
                    // example [A, Other, B] becomes [Other, A, B].
                    var materialOther = readyMaterials.FirstOrDefault(ro => ro.MaterialRef == "Other");

                    if (materialOther != null)
                    {
                        readyMaterials.Remove(materialOther);
                        readyMaterials.Insert(0, materialOther);
                    }

                    foreach (var item in readyMaterials)
                    {
                        MaterialVM localMatCat = new MaterialVM();
                        localMatCat.Hardness = item.Hardness;
                        localMatCat.ImagePath = item.ImagePath;
                        localMatCat.Name = item.MaterialName;
                        // Copies the thickness list into the view model.
                        localMatCat.Thicknesses = item.Thicknesses.ToList();
                        localMatCat.MaterialRef = item.MaterialRef;
                        localMatCat.ID = item.MaterialID;

                        // Presenters start with no thickness; a stored thickness is applied later,
                        // only to the restored material.
                        decimal? thick = null;
                        // Every presenter gets the same project comment, and any presenter editing
                        // it overwrites Proj_RecoverComment.
                        MaterialPresenter presenter = new MaterialPresenter(localMatCat, thick, true, String.Empty, MyParent.CurrentProject.Proj_RecoverComment, true);
                        presenter.CommentChanged += Presenter_CommentChanged;
                        presenter.Margin = new Thickness(5);
                        presenter.Selected += Presenter_Selected;
                        presenter.ThicknessChanged += Presenter_ThicknessChanged;
                        presenter.OpenClicked += Presenter_OpenClicked;
                        spBases.Children.Add(presenter);
                    }

                    // Deactivates item 0, then runs the tab handler for item 2. Because
                    // loadCompleted is still false, the handler re-sets Proj_Recover and
                    // FinitionID without saving.
                    if (MyParent.CurrentProject.Proj_FinitionID == 1)
                    {
                        RecoverMenu.MenuItems[0].Active = false;
                        PodosatTabularMenuItem_Clicked(RecoverMenu.MenuItems[2]);
                        RecoverMenu.MenuItems[2].Active = true;
                    }
                    else if (MyParent.CurrentProject.Proj_FinitionID == 2)
                    {
                        RecoverMenu.MenuItems[0].Active = false; 
                        PodosatTabularMenuItem_Clicked(RecoverMenu.MenuItems[1]);
                        RecoverMenu.MenuItems[1].Active = true;
                    }
                    else
                    {
                        // Any other FinitionID, null included, hides the recover grid and leaves
                        // item 0 active.
                        grdRecover.Visibility = Visibility.Hidden;
                    }

                    // Restores the first presenter whose ID matches. Presenter_Selected then
                    // writes the same values back and hides the other presenters.
                    if (MyParent.CurrentProject.Proj_RecoverMaterialID != null)
                    {
                        foreach (MaterialPresenter item in spBases.Children)
                        {
                            if (item.CurrentMaterial.ID == MyParent.CurrentProject.Proj_RecoverMaterialID)
                            {
                                item.Active = true;
                                brdBases.Visibility = Visibility.Visible;

                                // With no stored thickness, the presenter's own SelectedThickness
                                // is kept and copied into the project by Presenter_Selected.
                                if (MyParent.CurrentProject.Proj_RecoverMaterialThickness != null)
                                {
                                    item.SelectedThickness = MyParent.CurrentProject.Proj_RecoverMaterialThickness;
                                }

                                Presenter_Selected(item);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // The error is logged, not rethrown, so localization and loadCompleted still run
                // with whatever presenters were built.
                LogManager.ParseError(exe, "BaseSelectorLoaded", false);
            }

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "BaseSelector");

            loadCompleted = true;
        }
        #endregion

        #region Materials
        /// <summary>
        /// The recover flag is ignored; the comment is stored but not saved until the next
        /// SaveProject.
        /// </summary>
        private void Presenter_CommentChanged(string comment, bool recover)
        {
            MyParent.CurrentProject.Proj_RecoverComment = comment;
        }

        /// <summary>
        /// Switches to choosing mode: the list border gets a top margin and a 1-pixel frame, the
        /// search border appears, and all presenters are shown.
        /// </summary>
        private void Presenter_OpenClicked(object sender)
        {
            brdBases.Margin = new Thickness(10, 35, 10, 10);
            brdBases.BorderThickness = new Thickness(1);
            brdSearch.Visibility = Visibility.Visible;

            (sender as MaterialPresenter).SelectionMode = true;
            ShowAllPresenters();
        }

        /// <summary>
        /// Undoes the layout from Presenter_OpenClicked, copies ID, thickness, reference and name
        /// into the project, then hides every presenter whose Active flag is false.
        /// </summary>
        private void Presenter_Selected(object sender)
        {
            brdSearch.Visibility = Visibility.Hidden;
            brdBases.Margin = new Thickness(10, 0, 10, 10);
            brdBases.BorderThickness = new Thickness(0);

            MyParent.CurrentProject.Proj_RecoverMaterialID = (sender as MaterialPresenter).CurrentMaterial.ID;
            MyParent.CurrentProject.Proj_RecoverMaterialThickness = (sender as MaterialPresenter).SelectedThickness;
            MyParent.CurrentProject.Proj_RecoverMaterialRef = (sender as MaterialPresenter).CurrentMaterial.MaterialRef;
            MyParent.CurrentProject.Proj_RecoverMaterialName = (sender as MaterialPresenter).CurrentMaterial.Name;

            HideInactifPresenters();

            (sender as MaterialPresenter).SelectionMode = false;

            // Saves only after loading, so a restored selection is not written back.
            if (loadCompleted)
            {
                MyParent.SaveProject(true, true, true);
            }

            if (RecoverMaterialSelected != null)
            {
                RecoverMaterialSelected(sender as MaterialPresenter);
            }
        }

        /// <summary>
        /// Updates the project thickness without saving; it is persisted by the next SaveProject.
        /// </summary>
        private void Presenter_ThicknessChanged(object sender)
        {
            MyParent.CurrentProject.Proj_RecoverMaterialThickness = (sender as MaterialPresenter).SelectedThickness;
        }
        #endregion

        #region MaterialsUI
        /// <summary>
        /// The Hidden state still reserves layout space, so inactive presenters keep their 5-unit
        /// margin. The active one is shown with no margin.
        /// </summary>
        private void HideInactifPresenters()
        {
            foreach (MaterialPresenter item in spBases.Children)
            {
                if (!item.Active)
                {
                    item.Visibility = Visibility.Hidden;
                    item.Margin = new Thickness(5);
                }
                else
                {
                    item.Visibility = Visibility.Visible;
                    item.Margin = new Thickness(0);
                }
            }
        }

        /// <summary>
        /// Used when opening for a choice; it undoes HideInactifPresenters.
        /// </summary>
        private void ShowAllPresenters()
        {
            foreach (MaterialPresenter item in spBases.Children)
            {
                item.Visibility = Visibility.Visible;
                item.Margin = new Thickness(5);
            }
        }

        /// <summary>
        /// Toggles on brdBases visibility. Closing also clears the search text, and TextChanged
        /// then makes every presenter visible again.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Switch look to opened / closed
            if (brdBases.Visibility == Visibility.Visible)
            {
                brdBases.Visibility = Visibility.Hidden;

                // In WPF, a NaN width lets the button size itself to stretch across the row.
                btnSearch.Width = System.Double.NaN;
                btnSearch.Margin = new Thickness(0);
                btnSearch.HorizontalAlignment = HorizontalAlignment.Stretch;
                txtSearch.Visibility = Visibility.Hidden;
                txtSearch.Text = string.Empty;
            }
            else
            {
                brdBases.Visibility = Visibility.Visible;
                btnSearch.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                btnSearch.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                btnSearch.Width = 50;
                txtSearch.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region
        /// <summary>
        /// "tbNon" clears the material ID, Proj_Recover and FinitionID, but leaves thickness,
        /// reference, name and comment as they were.
        /// </summary>
        private void PodosatTabularMenuItem_Clicked(object sender)
        {
            if ((sender as PodosatTabularMenuItem).MenuName == "tbNon")
            {
                grdRecover.Visibility = Visibility.Hidden;
                MyParent.CurrentProject.Proj_RecoverMaterialID = null;
                MyParent.CurrentProject.Proj_Recover = null;
                MyParent.CurrentProject.Proj_FinitionID = null;
            }
            else if ((sender as PodosatTabularMenuItem).MenuName == "tbAdhesived")
            {
                grdRecover.Visibility = Visibility.Visible;
                MyParent.CurrentProject.Proj_Recover = true;
                MyParent.CurrentProject.Proj_FinitionID = 2;
            }
            else if ((sender as PodosatTabularMenuItem).MenuName == "tbColled")
            {
                grdRecover.Visibility = Visibility.Visible;
                MyParent.CurrentProject.Proj_Recover = true;
                MyParent.CurrentProject.Proj_FinitionID = 1;
            }

            // Any click after load saves, even for a menu name that matched none of the cases
            // above.
            if (loadCompleted)
            {
                MyParent.SaveProject(true, true, true);
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null brush leaves the empty box transparent; typing gives it a white background.
            if (txtSearch.Text.Length == 0)
            {
                txtSearch.Background = null;
            }
            else
            {
                txtSearch.Background = new SolidColorBrush(Colors.White);
            }
            FilterMaterials();
        }


        /// <summary>
        /// Case-insensitive substring match on hardness, reference or name. For example, "SO"
        /// matches the hardness "soft". Visibility is reset on every presenter, including ones
        /// hidden by HideInactifPresenters.
        /// </summary>
        private void FilterMaterials()
        {
            if (txtSearch.Text.Length == 0)
            {
                // Empty text shows every presenter, whether or not it is active.
                foreach (var item in spBases.Children)
                {
                    (item as MaterialPresenter).Visibility = Visibility.Visible;
                }
            }
            else
            {
                foreach (var item in spBases.Children)
                {
                    if ((item as MaterialPresenter).CurrentMaterial.Hardness.ToLower().Contains(txtSearch.Text.ToLower()) ||
                        (item as MaterialPresenter).CurrentMaterial.MaterialRef.ToLower().Contains(txtSearch.Text.ToLower()) ||
                        (item as MaterialPresenter).CurrentMaterial.Name.ToLower().Contains(txtSearch.Text.ToLower()))
                    {
                        (item as MaterialPresenter).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        (item as MaterialPresenter).Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        #endregion
    }
}

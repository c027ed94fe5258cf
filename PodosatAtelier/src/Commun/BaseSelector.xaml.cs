/*
 * Lets the user choose the base material for the parent conceptor's current project and keeps that
 * choice in the project. When loaded, it asks the service for the materials that fit the project's
 * template, builds one MaterialPresenter per material and, if the project already names a
 * material, replays that selection. Opening a presenter expands the list to every material and
 * shows the search box. Selecting one writes its ID and thickness into the project, collapses the
 * list back to the active presenter, saves the project and raises BaseMaterialSelected. Typing in
 * the search box hides presenters whose hardness, reference and name all lack the text.
 */
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;
using MaterialVM = P7DataCenter.Models.MaterialVM;

namespace PodosatAtelier.Commun
{
    public partial class BaseSelector : UserControl
    {
        #region Fields (2) 

        /// <summary>
        /// Service client created once in the constructor and used only by UserControl_Loaded to
        /// fetch the material list.
        /// </summary>
        private ServiceClient sc;
        /// <summary>
        /// Owner whose CurrentProject every handler reads or writes, and whose SaveProject persists
        /// a selection.
        /// </summary>
        private ClassicSoleConceptor MyParent;

        #endregion Fields 

        #region Constructors (1) 

        public BaseSelector(ClassicSoleConceptor parent)
        {
            this.InitializeComponent();
            this.sc = Tools.GenerateServiceReference();
            this.MyParent = parent;
        }

        #endregion Constructors 

        #region Events (1) 

        /// <summary>
        /// Raised at the very end of Presenter_Selected, after the project has been saved, with the
        /// chosen presenter as sender.
        /// </summary>
        public event BaseMaterialSelectedEventHandler BaseMaterialSelected;

        #endregion AddedEvents 

        #region EventDelegate (1) 

        public delegate void BaseMaterialSelectedEventHandler(MaterialPresenter sender);

        #endregion EventDelegate 

        #region Methods (8) 

        // Private Methods (8) 

        private void FilterMaterials()
        {
            // An empty search makes every presenter visible, whatever its Active flag.
            if (txtSearch.Text.Length == 0)
            {
                foreach (MaterialPresenter mp in this.spBases.Children)
                {
                    mp.Visibility = Visibility.Visible;
                }
            }
            else
            {
                foreach (MaterialPresenter mp in this.spBases.Children)
                {


                    // Case-insensitive substring match on any one of hardness, reference or name.
                    // Typing "ref" keeps a presenter whose reference is "REF-12" even if its
                    // hardness and name don't match.
                    if (mp.CurrentMaterial.Hardness.ToLower().Contains(txtSearch.Text.ToLower()) || mp.CurrentMaterial.MaterialRef.ToLower().Contains(txtSearch.Text.ToLower()) || mp.CurrentMaterial.Name.ToLower().Contains(txtSearch.Text.ToLower()))
                    {
                        mp.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        mp.Visibility = Visibility.Collapsed;

                    }
                }
            }
        }

        /// <summary>
        /// Leaves only presenters flagged Active visible; Presenter_Selected uses it to shrink the
        /// list down to the chosen material.
        /// </summary>
        private void HideInactifPresenters()
        {
            foreach (MaterialPresenter materialPresenter in this.spBases.Children)
            {
                if (materialPresenter.Active == false)
                {
                    materialPresenter.Visibility = Visibility.Collapsed;
                }
                else
                {
                    materialPresenter.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Only the comment is kept, in the project field in memory; nothing is saved here.
        /// </summary>
        private void Presenter_CommentChanged(string comment, bool recover)
        {
            this.MyParent.CurrentProject.Proj_TemplateComment = comment;
        }

        private void Presenter_OpenClicked(object sender)
        {
            // The top margin grows from the 45 used by Presenter_Selected to 85 while the search
            // border is visible.
            this.brdBases.Margin = new Thickness(10, 85, 10, 60);
            this.brdBases.BorderThickness = new Thickness(1);
            this.brdSearch.Visibility = Visibility.Visible;

            ((MaterialPresenter)sender).SelectionMode = true;
            // This clears Active on every presenter, so the earlier choice stops counting as
            // active until a new selection is made.
            this.ShowAllPresenters();

        }

        /// <summary>
        /// Runs both for a user's pick and for the replay in UserControl_Loaded.
        /// </summary>
        private void Presenter_Selected(object sender)
        {
            this.brdSearch.Visibility = Visibility.Collapsed;
            this.brdBases.Margin = new Thickness(10, 45, 10, 60);
            // The material ID and thickness go into the project before SaveProject, so the saved
            // project holds the new choice.
            this.MyParent.CurrentProject.Proj_TemplateMaterialID = ((MaterialPresenter)sender).CurrentMaterial.ID;
            this.MyParent.CurrentProject.Proj_TemplateThickness = ((MaterialPresenter)sender).SelectedThickness;

            this.brdBases.BorderThickness = new Thickness(0);
            ((MaterialPresenter)sender).Margin = new Thickness(0);
            // Relies on the sender's Active flag; the load path sets it explicitly before calling
            // this method.
            this.HideInactifPresenters();

            // Saving comes before the event, so subscribers see a project already persisted with
            // this material.
            this.MyParent.SaveProject(true, true, true);
            ((MaterialPresenter)sender).SelectionMode = false;

            // With no subscriber, the selection still ends after the save and nothing is raised.
            if (BaseMaterialSelected != null)
            {
                BaseMaterialSelected((MaterialPresenter)sender);
            }
        }

        /// <summary>
        /// Updates the thickness in memory only; it reaches storage with the next SaveProject.
        /// </summary>
        private void Presenter_ThicknessChanged(object sender)
        {
            this.MyParent.CurrentProject.Proj_TemplateThickness = ((MaterialPresenter)sender).SelectedThickness;
        }

        /// <summary>
        /// Restores the open layout: each presenter is shown, its margin set back to 5 and its
        /// Active flag cleared.
        /// </summary>
        private void ShowAllPresenters()
        {
            foreach (MaterialPresenter materialPresenter in this.spBases.Children)
            {
                materialPresenter.Visibility = Visibility.Visible;
                materialPresenter.Margin = new Thickness(5);
                materialPresenter.Active = false;
            }
        }


        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the material list and the search box. Collapsing the list also hides
            // and empties the search text.
            if (brdBases.Visibility == Visibility.Visible)
            {
                brdBases.Visibility = Visibility.Collapsed;
                // A NaN width lets WPF size the button automatically.
                btnSearch.Width = Double.NaN;
                btnSearch.Margin = new Thickness(0);
                btnSearch.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                txtSearch.Visibility = Visibility.Collapsed;
                // If the text was not empty, clearing it raises TextChanged, and FilterMaterials
                // then shows every presenter again.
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

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(txtSearch.Text.Length == 0)
            {
                // An empty box gets no background; any text gives it a white one.
                txtSearch.Background = null;
            }
            else
            {
                txtSearch.Background = new SolidColorBrush(Colors.White);
            }

            this.FilterMaterials();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no template ID the list is left as it is, and only the translation step
                // below runs.
                if (this.MyParent.CurrentProject.Proj_MACTemplateID.HasValue)
                {
                    // Clearing first keeps a repeated Loaded event from adding a second set of
                    // presenters.
                    this.spBases.Children.Clear();
                    List<MaterialResult> materials;
                    // Only the exact, case-sensitive "TORRAVEX" type uses this query. Every other
                    // value uses the internal-production one.
                    if (this.MyParent.CurrentProject.Proj_ManifacturingType == "TORRAVEX")

                    {
                        materials = this.sc.GetMaterialsForBases(this.MyParent.CurrentProject.Proj_MACTemplateID.Value).ToList
                           ();
                    }
                    else
                    {
                        materials = this.sc.GetMaterialsForBasesInternalProduction(this.MyParent.CurrentProject.Proj_MACTemplateID.Value).ToList
                            ();
                    }

                    // Moves the first material whose reference is exactly "Other" to the front.
                    // For example, [A, Other, B] becomes [Other, A, B].
                    MaterialResult other = materials.FirstOrDefault(ro => ro.MaterialRef == "Other");
                    if (other != null)
                    {
                        materials.Remove(other);
                        materials.Insert(0, other);
                    }


                    foreach (MaterialResult material in materials)
                    {
                        MaterialVM vm = new MaterialVM
                        {
                            Hardness = material.Hardness,
                            ImagePath = material.ImagePath,
                            Name = material.MaterialName,
                            Thicknesses = material.Thicknesses.ToList(),
                            MaterialRef = material.MaterialRef,
                            ID = material.MaterialID
                        };

                        // Each presenter starts with the project's current template comment, and
                        // all four of its events are wired to this control.
                        MaterialPresenter mp = new MaterialPresenter(vm, null, false, this.MyParent.CurrentProject.Proj_TemplateComment, string.Empty, true);
                        mp.CommentChanged += this.Presenter_CommentChanged;
                        mp.Margin = new Thickness(5);
                        mp.Selected += this.Presenter_Selected;
                        mp.ThicknessChanged += this.Presenter_ThicknessChanged;
                        mp.OpenClicked += this.Presenter_OpenClicked;
                        this.spBases.Children.Add(mp);
                    }

                    // Restores a saved choice: only the first presenter whose ID matches is used,
                    // and the saved thickness is applied only when it is not null.
                    if (this.MyParent.CurrentProject.Proj_TemplateMaterialID.HasValue)
                    {
                        foreach (MaterialPresenter presenter in this.spBases.Children)
                        {
                            if (presenter.CurrentMaterial.ID == this.MyParent.CurrentProject.Proj_TemplateMaterialID)
                            {
                                presenter.Active = true;
                                this.brdBases.Visibility = Visibility.Visible;
                                if (this.MyParent.CurrentProject.Proj_TemplateThickness != null)
                                {
                                    presenter.SelectedThickness = this.MyParent.CurrentProject.Proj_TemplateThickness;
                                }
                                // Replaying the selection also saves the project and raises
                                // BaseMaterialSelected while the control is loading.
                                this.Presenter_Selected(presenter);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Load failures are logged under "BaseSelectorLoaded" and not rethrown, so the
                // control still shows whatever was built.
                PodosatLogManager.LogManager.ParseError(Ex, "BaseSelectorLoaded", false);
            }
            // Runs whether loading succeeded or failed.
            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "BaseSelector");
        }


        #endregion Methods 
    }
}

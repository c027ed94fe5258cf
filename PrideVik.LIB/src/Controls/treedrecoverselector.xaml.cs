/*
 * Lets the user pick the finishing type and the recover material for the parent ucIntegration's
 * current project. On load it fetches materials from the web service, builds a MaterialPresenter
 * for each and restores the saved finishing and material. Every choice is written straight into
 * MyParent.CurrentProject rather than kept here. A search box filters the presenters by hardness,
 * reference or name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using P7DataCenter.Models;
using PodosatControls.SecondaryControls.Atelier;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using PodosatControls.Helpers;

namespace PrideVik.LIB.Controls
{
    public partial class TreeDRecoverSelector : UserControl
    {
        /// <summary>
        /// Created once in the constructor and reused for every service call.
        /// </summary>
        PodosatControls.Podosat7WebService.ServiceClient sc;

        ucIntegration MyParent;
        public event RecoverMaterialSelectedEventHandler RecoverMaterialSelected;
        public delegate void RecoverMaterialSelectedEventHandler(MaterialPresenter sender);


        public TreeDRecoverSelector(ucIntegration myParent)
        {
            this.InitializeComponent();
            sc = Tools.GenerateServiceReference();
            MyParent = myParent;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // The material list and the finishing restore run only when the project has a
                // template ID; otherwise the panel stays empty, though localisation below still
                // runs.
                if (MyParent.CurrentProject.Proj_MACTemplateID != null)
                {
                    spBases.Children.Clear();
                    // The boolean asks the service for the TORRAVEX material set when the project's
                    // manufacturing type is exactly "TORRAVEX".
                    List<MaterialResult> lmat = sc.GetMaterialsForRecover(MyParent.CurrentProject.Proj_ManifacturingType=="TORRAVEX").ToList();
                    // Only the first material with reference "Other" is moved to the front of the
                    // list; the rest keep the service's order.
                    MaterialResult md = lmat.FirstOrDefault(ro => ro.MaterialRef == "Other");
                    if (md != null)
                    {
                        lmat.Remove(md);
                        lmat.Insert(0, md);
                    }

                    foreach (MaterialResult m in lmat)
                    {
                        // The service result is copied into a MaterialVM, with Thicknesses turned
                        // into a list, so each presenter works on view-model data.
                        MaterialVM mvm = new MaterialVM() { Hardness = m.Hardness, ImagePath = m.ImagePath, Name = m.MaterialName, Thicknesses = m.Thicknesses.ToList(), MaterialRef = m.MaterialRef, ID = m.MaterialID };
                        MaterialPresenter mp = new MaterialPresenter(mvm, null, true, MyParent.CurrentProject.Proj_TemplateComment, MyParent.CurrentProject.Proj_RecoverComment, true);
                        mp.Margin = new Thickness(5);
                        mp.Selected += Presenter_Selected;
                        mp.ThicknessChanged += Presenter_ThicknessChanged;
                        mp.OpenClicked += Presenter_OpenClicked;
                        spBases.Children.Add(mp);
                    }

                    // A finition of 1 opens the third menu tab and 2 opens the second. Each goes
                    // through the same click handler a user click runs, which also writes Recover
                    // and FinitionID back to the project. Any other value, including null, hides
                    // the recover grid.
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
                        grdRecover.Visibility = Visibility.Hidden;

                    // Only the first presenter whose ID matches the saved ID is restored. The
                    // saved thickness is set before Presenter_Selected so that handler copies it
                    // back unchanged.
                    if (MyParent.CurrentProject.Proj_RecoverMaterialID != null)
                    {
                        foreach (MaterialPresenter mpp in spBases.Children)
                        {
                            if (mpp.CurrentMaterial.ID== MyParent.CurrentProject.Proj_RecoverMaterialID)
                            {
                                mpp.Active = true;
                                brdBases.Visibility = Visibility.Visible;
                                if (MyParent.CurrentProject.Proj_RecoverMaterialThickness!= null)
                                {
                                    mpp.SelectedThickness = MyParent.CurrentProject.Proj_RecoverMaterialThickness.Value;
                                }

                                // Running the selection handler while loading also downloads the
                                // material file when it is missing and raises
                                // RecoverMaterialSelected, as a user click would.
                                Presenter_Selected(mpp);



                                break;
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so localisation below still runs on a partly
                // built panel.
                LogManager.ParseError(ex, "RecoverBaseSelectorLoaded", false);
            }

            MultiLanguageHelper.InitialiseUserInterface(Layoutroot, "3DRecoverBaseSelector");

        }

        /// <summary>
        /// Reopens the list after a choice: it restores the border and margin, shows the search bar
        /// and makes every presenter visible again.
        /// </summary>
        private void Presenter_OpenClicked(object sender)
        {
            brdBases.Margin = new Thickness(10, 35, 10, 10);
            brdBases.BorderThickness = new Thickness(1);

            brdSearch.Visibility = Visibility.Visible;
            ShowAllPresenters();
        }
        /// <summary>
        /// The sender is taken to be a MaterialPresenter. Its ID, thickness, reference and name are
        /// stored on the project, then the other presenters are hidden and the material file is
        /// fetched before subscribers are told.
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

            FileHelper.DownloadMaterialIfNotExists((sender as MaterialPresenter).CurrentMaterial.ID);
            if (RecoverMaterialSelected != null)
                RecoverMaterialSelected(sender as MaterialPresenter);
        }
        private void Presenter_ThicknessChanged(object sender)
        {
            // A thickness change updates the project without selecting the material again.
            MyParent.CurrentProject.Proj_RecoverMaterialThickness = (sender as MaterialPresenter).SelectedThickness;
        }
        /// <summary>
        /// Inactive presenters are Hidden, not Collapsed, so they still take up layout space. The
        /// active one gets zero margin.
        /// </summary>
        private void HideInactifPresenters()
        {
            foreach (MaterialPresenter mp in spBases.Children)
            {
                if (!mp.Active)
                {
                    mp.Visibility = Visibility.Hidden;
                    mp.Margin = new Thickness(5);
                }
                else
                {
                    mp.Visibility = Visibility.Visible;
                    mp.Margin = new Thickness(0);
                }
            }

        }
        private void ShowAllPresenters()
        {
            foreach (MaterialPresenter mp in spBases.Children)
            {
                mp.Visibility = Visibility.Visible;
                mp.Margin = new Thickness(5);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // When the list is visible, it is hidden, the button stretches to full width and the
            // search text is cleared. Clearing raises TextChanged, so FilterMaterials shows every
            // presenter again. Otherwise the list and the text box are shown, with a 50-wide
            // button at the right.
            if (brdBases.Visibility == Visibility.Visible)
            {
                brdBases.Visibility = Visibility.Hidden;
                btnSearch.Width = Double.NaN;
                btnSearch.Margin = new Thickness(0);
                btnSearch.HorizontalAlignment = HorizontalAlignment.Stretch;
                txtSearch.Visibility = Visibility.Hidden;
                txtSearch.Text = string.Empty;
            }
            else
            {
                brdBases.Visibility = Visibility.Visible;
                btnSearch.HorizontalAlignment = HorizontalAlignment.Stretch;
                btnSearch.HorizontalAlignment = HorizontalAlignment.Right;
                btnSearch.Width = 50;
                txtSearch.Visibility = Visibility.Visible;
            }
        }
        private void PodosatTabularMenuItem_Clicked(object sender)
        {
            // Choosing none hides the grid and sets the material ID, Recover and FinitionID on the
            // project to null.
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
                // Only the glued choice also sets the milling block delivery status to "shaped";
                // the adhesive choice leaves it untouched.
                MyParent.CurrentProject.Proj_MillingBlockDeliveryStatus = "shaped";
            }
        }
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text clears the box's background; any text gives it a white one.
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
        private void FilterMaterials()
        {

            if (txtSearch.Text.Length == 0)
            {
                foreach (MaterialPresenter m in spBases.Children)
                {
                    m.Visibility = Visibility.Visible;
                }
            }
            else
            {
                foreach (MaterialPresenter m in spBases.Children)
                {
                    // The match is a case-insensitive substring test on hardness, reference or
                    // name, so "sh" matches a hardness of "Shore 40". It ignores Active, so it can
                    // show presenters that HideInactifPresenters had hidden.
                    if (m.CurrentMaterial.Hardness.ToLower().Contains(txtSearch.Text.ToLower()) || m.CurrentMaterial.MaterialRef.ToLower().Contains(txtSearch.Text.ToLower()) || m.CurrentMaterial.Name.ToLower().Contains(txtSearch.Text.ToLower()))
                        m.Visibility = Visibility.Visible;
                    else
                        m.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}

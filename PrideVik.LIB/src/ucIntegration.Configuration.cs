/*
 * Handles the configuration-side events of the integration control, working on the shared
 * CurrentProject, CurrentScan and the two Eyeshot scenes, sceneLeft and sceneRight. Material and
 * piece choices open a selector in the shared popup (grdPieceConceptor inside brdPiecePopup), and
 * its Validated callback writes the result back to the project. Adding a piece runs in a fixed
 * order: load the STL into the foot's scene, take the scene's last entity as the new mesh, resize
 * it, record a Correction, shift the foot's piece orders, add the project piece row, arrange the
 * pieces, then save to disk. Other handlers toggle the recover simulation, torsion spheres and
 * price display, apply the base form to one or both feet, and keep the hollowing depth below the
 * base thickness.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Podosat3DCore.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using PodosatControls;
using P7DataCenter;
using PrideVik.LIB.Classes;
using PodosatControls.Podosat7WebService;
using MoreLinq;
using P7DataCenter.Models;
using System.Data;
using PodosatControls.Helpers;
using PodosatLogManager;
using Point = System.Windows.Point;
using PrideVik.LIB.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace PrideVik.LIB
{
    /// <summary>
    /// Logique d'interaction pour ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Scene entities are found by their EntityData string, so the first entity tagged
        /// "recover-simulation" in each scene is shown or hidden to match the toggle's On state.
        /// </summary>
        private void OnOffRecover_Clicked(object sender)
        {
            var l = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation");
            var r = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "recover-simulation");

            if ((sender as AnatoolToggleButton).On)
            {
                l.Visible = true;
                r.Visible = true;
            }
            else
            {
                l.Visible = false;
                r.Visible = false;
            }

            // Both scenes are regenerated and redrawn because an entity in each of them changed
            // visibility.
            sceneLeft.Entities.Regen();
            sceneLeft.Invalidate();

            sceneRight.Entities.Regen();
            sceneRight.Invalidate();
        }



        /// <summary>
        /// The popup grid is cleared first so that the material selector is its only child.
        /// Validated and Cancelled both close the popup again.
        /// </summary>
        private void RecoverLine_MaterialClicked(object sender)
        {
            var ms = new PodosatControls.SecondaryControls.Atelier.MaterialSelector(false, 0);
            ms.Validated += Ms_Validated;
            ms.Cancelled += Ms_Cancelled;

            grdPieceConceptor.Children.Clear();
            grdPieceConceptor.Children.Add(ms);
            brdPiecePopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the selector's ID, thickness, reference and name into the project's
        /// recover-material fields. The material file is then fetched if missing, before
        /// InitVisualisation rebuilds the view from the updated project.
        /// </summary>
        private void Ms_Validated(object sender)
        {
            CurrentProject.Proj_RecoverMaterialID = (sender as PodosatControls.SecondaryControls.Atelier.MaterialSelector).SelectedMaterialID;
            CurrentProject.Proj_RecoverMaterialThickness = (sender as PodosatControls.SecondaryControls.Atelier.MaterialSelector).SelectedThickness;
            CurrentProject.Proj_RecoverMaterialRef = (sender as PodosatControls.SecondaryControls.Atelier.MaterialSelector).SelectedMaterialRef;
            CurrentProject.Proj_RecoverMaterialName = (sender as PodosatControls.SecondaryControls.Atelier.MaterialSelector).SelectedMaterialName;

            FileHelper.DownloadMaterialIfNotExists((sender as PodosatControls.SecondaryControls.Atelier.MaterialSelector).SelectedMaterialID);

            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;
            InitVisualisation();
        }

        /// <summary>
        /// Closes the popup and leaves the project's recover material unchanged.
        /// </summary>
        private void Ms_Cancelled(object sender)
        {
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// The edited thickness goes straight onto the project, and the visualisation is rebuilt so
        /// that the new value shows.
        /// </summary>
        private void Line_ThicknessChanged1(object sender)
        {
            decimal newThickness = (sender as PodosatControls.SecondaryControls.Atelier.ucRecoverMaterialLine).NewThickness;
            CurrentProject.Proj_RecoverMaterialThickness = newThickness;
            InitVisualisation();
        }

        /// <summary>
        /// Does nothing unless the project has a shoe number, because the selector and the later
        /// resizing both cast Proj_ShoeNumber to int. The foot is preselected from existing project
        /// pieces with the same PieceID. If the piece is already on the left it is Left, otherwise
        /// if it is on the right it is Right, otherwise Undefined. A piece present on both feet
        /// therefore preselects Left.
        /// </summary>
        private void Es_AddPieceClicked(PieceVM sender)
        {
            if (CurrentProject.Proj_ShoeNumber.HasValue)
            {
                brdPiecePopup.Visibility = Visibility.Visible;
                grdPieceConceptor.Children.Clear();
                var whichFoot = PieceVM.WhichFoot.Undefined;
                if (CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "left" && ro.Prpi_PieceID == sender.PieceID))
                    whichFoot = PieceVM.WhichFoot.Left;
                else if (CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "right" && ro.Prpi_PieceID == sender.PieceID))
                    whichFoot = PieceVM.WhichFoot.Right;
                else
                    whichFoot = PieceVM.WhichFoot.Undefined;
                // The int cast cannot fail here because HasValue was checked above. The current
                // patient's gender is passed to the selector.
                var ps = new PodosatControls.SecondaryControls.Atelier.MillingPieceSelector(sender, (int)CurrentProject.Proj_ShoeNumber, PodosatControls.Tools.CurrentPatient.Gender, whichFoot);
                ps.Validated += Ps_Validated;
                grdPieceConceptor.Children.Add(ps);
            }
        }

        /// <summary>
        /// Both calls AddPieceToProject once per foot, and each call creates its own Guid, so the
        /// two feet get separate project rows and corrections. Undefined adds nothing.
        /// </summary>
        private void Ps_Validated(PieceVM sender)
        {
            switch (sender.SelectedFoot)
            {
                case PieceVM.WhichFoot.Left:
                    AddPieceToProject(sender, "left");
                    break;
                case PieceVM.WhichFoot.Right:
                    AddPieceToProject(sender, "right");
                    break;
                case PieceVM.WhichFoot.Both:
                    AddPieceToProject(sender, "left");
                    AddPieceToProject(sender, "right");
                    break;
                case PieceVM.WhichFoot.Undefined:
                    grdPieceConceptor.Children.Clear();
                    brdPiecePopup.Visibility = Visibility.Hidden;
                    break;
            }

            // The popup is closed for every choice. The first child of grdElements must be a
            // ucTreeDElementSelector, which is reloaded for the chosen piece type.
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;

            ((grdElements.Children[0]) as PrideVik.LIB.Controls.ucTreeDElementSelector).Reload(sender.PieceType);

        }

        /// <summary>
        /// Sets SelectedScene to the foot first so that scene-dependent members follow it. Both
        /// feet's correction lists are created if null, even though only one is used.
        /// </summary>
        private void AddPieceToProject(PieceVM sender, string foot)
        {
            SelectedScene = foot;
            if (CurrentScan.LeftFoot.Corrections == null)
                CurrentScan.LeftFoot.Corrections = new List<Correction>();
            if (CurrentScan.RightFoot.Corrections == null)
                CurrentScan.RightFoot.Corrections = new List<Correction>();
            // The same id becomes both Correction.PieceID and Prpi_ID, which links the scene
            // correction to its project piece row.
            string id = Guid.NewGuid().ToString();
            string gender = "";

            // Patient gender is passed to the download only for this one Display code; for every
            // other piece it stays empty.
            if (sender.Display == "2050")
            {
                gender = PodosatControls.Tools.CurrentPatient.Gender;
            }

            string correctionFilename = "";
            // The file name is Display plus "-G.STL" for the left foot and "-D.STL" otherwise, so
            // Display "A12" on the left gives "A12-G.STL". Classic types use the classic download;
            // monoblock types and any other type use the monoblock one.
            if (CurrentInsoleType == InsoleType.MonoblockMilled || CurrentInsoleType == InsoleType.MonoblockPrinted)
            {
                correctionFilename = FileHelper.DownloadMonoblockMilledSTLIfNotExists(PodosatControls.Tools.TreeDRoot, sender.Display + "-" + (foot == "left" ? "G" : "D") + ".STL", gender);
            }
            else if (CurrentInsoleType == InsoleType.ClassicMilled || CurrentInsoleType == InsoleType.ClassiquePrinted)
            {
                correctionFilename = FileHelper.DownloadClassicMilledSTLIfNotExists(PodosatControls.Tools.TreeDRoot, sender.Display + "-" + (foot == "left" ? "G" : "D") + ".STL", gender);
            }
            else
            {
                correctionFilename = FileHelper.DownloadMonoblockMilledSTLIfNotExists(PodosatControls.Tools.TreeDRoot, sender.Display + "-" + (foot == "left" ? "G" : "D") + ".STL", gender);

            }


            // Keeps only the size rows whose Size_PieceCode equals Display. Resizing below is
            // skipped when no row matches.
            List<PodosatControls.Podosat7WebService.PieceSize> ssApp = sc.GetPieceSizes().ToList();
            List<PodosatControls.Podosat7WebService.PieceSize> ss = ssApp.Where(ro => ro.Size_PieceCode == sender.Display).ToList();

            if (foot == "left")
            {

                // The new mesh is taken as the scene's last entity. This depends on
                // AddCorrectionToTheScene appending exactly one entity, and on nothing else being
                // added in between.
                AddCorrectionToTheScene(correctionFilename, "MillingCorrection_" + sender.Display, sceneLeft);
                var lastCorrection = sceneLeft.Entities.ToList()[sceneLeft.Entities.Count - 1] as Mesh;
                if (ss.Count > 0)
                    Podosat3DCore.Core.TDHelper.RedimensionPiece(lastCorrection, (int)CurrentProject.Proj_ShoeNumber, ss, sender.BySize, true);
                sceneLeft.Entities.Regen();
                sceneLeft.Invalidate();


                // Each added piece gets its own correction built from the new mesh and tagged
                // with the new piece id.
                Correction lc = new Correction(lastCorrection);
                lc.WorkshopProjectID = CurrentProject.Proj_ID;
                lc.PieceID = id;
                CurrentScan.LeftFoot.Corrections.Add(lc);

            }
            else
            {

                // Mirrors the left branch for the right scene and the right foot's correction
                // list.
                AddCorrectionToTheScene(correctionFilename, "MillingCorrection_" + sender.Display, sceneRight);
                var lastCorrection = sceneRight.Entities.ToList()[sceneRight.Entities.Count - 1] as Mesh;
                if (ss.Count > 0)
                    Podosat3DCore.Core.TDHelper.RedimensionPiece(lastCorrection, (int)CurrentProject.Proj_ShoeNumber, ss, sender.BySize, true);
                sceneRight.Entities.Regen();
                sceneRight.Invalidate();


                Correction lc = new Correction(lastCorrection);
                lc.WorkshopProjectID = CurrentProject.Proj_ID;
                lc.PieceID = id;
                CurrentScan.RightFoot.Corrections.Add(lc);
            }

            // Existing pieces on this foot move down one place and the new piece takes order 1, so
            // the newest piece comes first. For example, orders 1 and 2 become 2 and 3.
            foreach (var o in CurrentProject.WorkshopProject_Piece.Where(ro => ro.Prpi_Foot == foot))
            {
                o.Prpi_Order = o.Prpi_Order + 1;
            }

            // Prpi_StlPath is built relative to the 3D folder. Display "A12", shoe 42 and the left
            // foot give 3DFiles\CorrectionsFor3D\A12\42\A12-G.STL. Only the file name of the image
            // path is stored.
            CurrentProject.WorkshopProject_Piece.Add(new WorkshopProject_Piece
            {
                Prpi_ID = id,
                Prpi_Date = DateTime.Now,
                Prpi_Foot = foot,
                Prpi_PieceID = sender.PieceID,
                Prpi_Order = 1,
                Prpi_ProjectID = CurrentProject.Proj_ID,
                Prpi_StlPath = @"3DFiles\CorrectionsFor3D\" + sender.Display + @"\" + CurrentProject.Proj_ShoeNumber.ToString() + @"\" + sender.Display + "-" + (foot == "left" ? "G" : "D") + ".STL",
                Prpi_Hardness = sender.Hardness,
                Prpi_PieceType = sender.PieceType,
                Prpi_ImagePath = Path.GetFileName(sender.ImagePath),
                Prpi_PieceDisplay = sender.Display,
                Prpi_MaterialID = sender.SelectedMaterialID,
                Prpi_Thickness = sender.SelectedThickness,
                Prpi_Price = sender.Price,
                Prpi_CanPlaceAbove = sender.CanLayOver,
                Prpi_AboveTemplate = sender.PositionOver,
                Prpi_PieceCode = sender.Display,
                Prpi_PieceBySize = sender.BySize

            });



            // Classic types skip arranging and the template-order bump. Every type is still saved
            // to disk after this.
            if (CurrentInsoleType != InsoleType.ClassicMilled && !(CurrentInsoleType == InsoleType.ClassiquePrinted))
            {
                if (foot == "left")
                {
                    Podosat3DCore.Core.TDHelper.ArrangePieces(sceneLeft, CurrentScan.LeftFoot.Corrections, false);
                    CurrentProject.Proj_LeftTemplateOrder = CurrentProject.Proj_LeftTemplateOrder + 1;
                }
                else
                {
                    Podosat3DCore.Core.TDHelper.ArrangePieces(sceneRight, CurrentScan.RightFoot.Corrections, false);
                    CurrentProject.Proj_RightTemplateOrder = CurrentProject.Proj_RightTemplateOrder + 1;
                }
            }
            SaveProjectToDisk(true);
        }

        private void btnForm_Click(object sender, RoutedEventArgs e)
        {
            ShowForm();
        }





        /// <summary>
        /// Flips the price display based on its current visibility.
        /// </summary>
        private void btnHidePrice_Click(object sender, RoutedEventArgs e)
        {

            if (PriceVisibility == Visibility.Visible)
            {
                HidePrice();

            }
            else
            {
                ShowPrice();

            }

        }

        /// <summary>
        /// Shows prices and hides the barring overlay. It stores "hide-prices" = "0" for the
        /// current practitioner with their profile and agency, then updates the global HidePrices
        /// flag. Each call builds the parameter with a fresh Guid.
        /// </summary>
        private void ShowPrice()
        {
            PriceVisibility = Visibility.Visible;
            BarringVisibility = Visibility.Collapsed;
            P7DataCenter.PodosatDataProvider.InsertOrUpdateParameter(
              new P7DataCenter.Parameter()
              {
                  Param_CreatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID,
                  Param_CreatedDate = DateTime.Now,
                  Param_ID = Guid.NewGuid().ToString(),
                  Param_Name = "hide-prices",
                  Param_Value = "0",
                  Param_ProfilID = PodosatControls.Tools.CurrentPrat.Prac_ProfilID,
                  Param_AgencyID = PodosatControls.Tools.CurrentPrat.Prac_AgencyID

              }, PodosatControls.Tools.CurrentPrat.Prac_ID);


            PodosatControls.Tools.HidePrices = false;
        }

        /// <summary>
        /// Mirror of ShowPrice: collapses prices, shows the barring overlay, stores "hide-prices" =
        /// "1" and sets the global flag to true.
        /// </summary>
        private void HidePrice()
        {
            PriceVisibility = Visibility.Collapsed;
            BarringVisibility = Visibility.Visible;

            P7DataCenter.PodosatDataProvider.InsertOrUpdateParameter(
              new P7DataCenter.Parameter()
              {
                  Param_CreatedBy = PodosatControls.Tools.CurrentPrat.Prac_ID,
                  Param_CreatedDate = DateTime.Now,
                  Param_ID = Guid.NewGuid().ToString(),
                  Param_Name = "hide-prices",
                  Param_Value = "1",
                  Param_ProfilID = PodosatControls.Tools.CurrentPrat.Prac_ProfilID,
                  Param_AgencyID = PodosatControls.Tools.CurrentPrat.Prac_AgencyID

              }, PodosatControls.Tools.CurrentPrat.Prac_ID);

            PodosatControls.Tools.HidePrices = true;
        }

        /// <summary>
        /// Each lookup uses FirstOrDefault, so at most one entity per group is removed. If both a
        /// "base" and a "warped-base" exist, only the first one found goes. The foot scan is made
        /// visible again. This method does not regenerate or redraw the scene itself.
        /// </summary>
        private void ClearBases(Model scene)
        {
            var entity = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "base" || ro.EntityData.ToString() == "warped-base"));
            if (entity != null)
                scene.Entities.Remove(entity);

            var arc = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "ARC" || ro.EntityData.ToString() == "BRC"));
            if (arc != null)
                scene.Entities.Remove(arc);

            var arch = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "ARCH");
            if (arch != null)
                scene.Entities.Remove(arch);

            var z = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan");
            if (z != null)
                z.Visible = true;

        }

        /// <summary>
        /// Sets wrapTwoFeet to true before calling wrapLeftForm; otherwise it matches the left-only
        /// handler, except that it also hides the per-foot buttons. Afterwards the footprint toggle
        /// shows as on, and the base is marked validated and the control dirty.
        /// </summary>
        private void btnApplyForm_Click(object sender, RoutedEventArgs e)
        {
            wrapTwoFeet = true;
            wrapLeftForm();

            imgHideFeetprint.Uid = "on";
            imgHideFeetprint.Source = imgHideFeetprint.ActiveSource;


            btnApplyForm.Visibility = Visibility.Hidden;
            btnApplyFormLeft.Visibility = btnApplyFormRight.Visibility = Visibility.Hidden;


            BaseValidated = true;
            isDirty = true;
        }

        /// <summary>
        /// Applies the form to the left foot only, with wrapTwoFeet false. The right-foot button
        /// stays visible so that foot can still be applied on its own.
        /// </summary>
        private void btnApplyFormLeft_Click(object sender, RoutedEventArgs e)
        {
            wrapTwoFeet = false;
            wrapLeftForm();

            imgHideFeetprint.Uid = "on";
            imgHideFeetprint.Source = imgHideFeetprint.ActiveSource;

            btnApplyFormLeft.Visibility = Visibility.Hidden;
            btnApplyForm.Visibility = Visibility.Hidden;




            BaseValidated = true;
            isDirty = true;
        }

        /// <summary>
        /// Right-foot counterpart: the left-foot button stays visible.
        /// </summary>
        private void btnApplyFormRight_Click(object sender, RoutedEventArgs e)
        {
            wrapTwoFeet = false;
            wrapRightForm();
            imgHideFeetprint.Uid = "on";
            imgHideFeetprint.Source = imgHideFeetprint.ActiveSource;

            btnApplyFormRight.Visibility = Visibility.Hidden;
            btnApplyForm.Visibility = Visibility.Hidden;


            BaseValidated = true;
            isDirty = true;
        }

        /// <summary>
        /// Any SelectedScene value other than "left" is routed to the right-foot handler. Null
        /// event args are passed because neither handler reads them.
        /// </summary>
        private void btnApplyForm2_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedScene == "left")
                btnApplyFormLeft_Click(btnApplyFormLeft, null);
            else
                btnApplyFormRight_Click(btnApplyFormRight, null);
        }



        /// <summary>
        /// Goes back without saving; btnSaveConfig_Click saves first and then raises the same
        /// OnBack.
        /// </summary>
        private void btnBackToProjectList_Click(object sender, RoutedEventArgs e)
        {
            if (OnBack != null)
                OnBack(this);
        }
        private void btnSaveConfig_Click(object sender, RoutedEventArgs e)
        {
            SaveWorkshopProject();
            if (OnBack != null)
                OnBack(this);
        }

        /// <summary>
        /// Stamps the current practitioner on the project before saving it through the data
        /// provider.
        /// </summary>
        private void SaveWorkshopProject()
        {
            CurrentProject.Proj_PractitionerID = PodosatControls.Tools.CurrentPrat.Prac_ID;
            P7DataCenter.PodosatDataProvider.SaveWorkshopProject(CurrentProject);
        }

        /// <summary>
        /// The button Tag gives the scene to work on. If torsion spheres already exist, they are
        /// cleared and the torsion type reset to None. Otherwise spheres are added on the
        /// "warped-base" entity, the sliders reset, the bottom view shown and manipulation entities
        /// cleared. Heel-effect points and lines are then hidden, heel zones activated and the
        /// apply panel shown.
        /// </summary>
        private void btnHeelEffectLeft_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedScene = (sender as Button).Tag.ToString();
            if (TorsionHelper.HasTorsionSpheres(ActiveScene))
            {
                ModelCleaner.ClearTorsionEntitites(ActiveScene);
                brdApplyTorsion.Visibility = Visibility.Collapsed;
                ActiveScene.ActiveTorsionType = TorsionHelper.TorsionType.None;
                brdApplyTorsion.Visibility = Visibility.Collapsed;
                HideDeleteImages("left");
            }

            else
            {
                TorsionHelper.AddTorsionSpheres(ActiveScene, Podosat3DCore.Core.TDHelper.GetEntityByData(ActiveScene,"warped-base"));
                ResetSliders();
                imgBottomDisplay_MouseLeftButtonUp(imgBottomDisplay, null);
                ClearManipulationEntities();
                TorsionHelper.HidePointsAndLines(ActiveScene, "heeleffect");
                TorsionHelper.ActivateHeelZones(ActiveScene);
                brdApplyTorsion.Visibility = Visibility.Visible;
                HideDeleteImages("right");

            }

        }

        /// <summary>
        /// Same toggle as the heel-effect button, but without the heel-specific steps and without
        /// showing the apply panel. Edge display is turned on for both scenes in either case.
        /// </summary>
        private void btnTorsionsLeftRight_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedScene = (sender as Button).Tag.ToString();
            if (TorsionHelper.HasTorsionSpheres(ActiveScene))
            {
                ModelCleaner.ClearTorsionEntitites(ActiveScene);
                brdApplyTorsion.Visibility = Visibility.Collapsed;
                ActiveScene.ActiveTorsionType = TorsionHelper.TorsionType.None;
                brdApplyTorsion.Visibility = Visibility.Collapsed;
                HideDeleteImages("left");
            }

            else
            {
                TorsionHelper.AddTorsionSpheres(ActiveScene, Podosat3DCore.Core.TDHelper.GetEntityByData(ActiveScene, "warped-base"));
                ResetSliders();
                imgBottomDisplay_MouseLeftButtonUp(imgBottomDisplay, null);
                ClearManipulationEntities();

            }
            sceneLeft.Rendered.ShowEdges = true;
            sceneRight.Rendered.ShowEdges = true;

        }





        /// <summary>
        /// Ends a drag only if a drag source exists: it resets both drag flags and releases mouse
        /// capture.
        /// </summary>
        private void spRightPieces_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource != null)
            {
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Holding Left Alt and Left Shift while clicking exports both scenes to the desktop as
        /// Left.stl and Right.stl. Each export overwrites files with the same names.
        /// </summary>
        private void tbConfiguration_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\";
                SaveScene(path + @"Left.stl", sceneLeft);
                SaveScene(path + @"Right.stl", sceneRight);
            }
        }


        /// <summary>
        /// Keeps the hollowing depth above 0 and below the base thickness. Non-numeric text, values
        /// of 0 or less, and any exception all reset the text to "1".
        /// </summary>
        private void txtHollowingDeepness_TextChanged(object sender,
            TextChangedEventArgs e)
        {
            try
            {

                // TextChanged can fire before the named controls are assigned, so the handler
                // returns until both exist.
                if (nuBaseThickness == null || txtHollowingDepth == null)
                {
                    return;
                }

                double value;
                // Both ',' and '.' are replaced by the current culture's decimal separator, so
                // either form parses. With a ',' culture, "2.5" becomes "2,5", which reads as 2.5.
                if (double.TryParse(
                    txtHollowingDepth.Text.Replace(",",
                            System.Threading.Thread.CurrentThread
                                .CurrentCulture
                                .NumberFormat.NumberDecimalSeparator)
                        .Replace(".",
                            System.Threading.Thread.CurrentThread
                                .CurrentCulture
                                .NumberFormat.NumberDecimalSeparator),
                    out value))
                {
                    if (value <= 0)
                    {
                        txtHollowingDepth.Text = "1";
                    }
                    else if (value >= nuBaseThickness.Value.Value)
                    {
                        // Writing the text raises TextChanged again. With a base thickness of 4,
                        // an entry of 5 becomes 3.9, which is below 4, so the second pass accepts
                        // it. The user is then shown the localized maximum-depth message.
                        txtHollowingDepth.Text =
                            (nuBaseThickness.Value - 0.1).ToString();

                        string returnMsg = P7DataCenter.PodosatDataProvider
                            .GetCaptionByFamilyAndCode(
                                PodosatControls.Tools.CurrentLanguage,
                                "messages",
                                "max-hollowing-depth");

                        LogManager.TorravexMessageBox(returnMsg, PodosatControls.Tools.ProductName, false);
                    }

                }
                else
                {
                    txtHollowingDepth.Text = "1";
                }
            }
            catch (Exception)
            {
                txtHollowingDepth.Text = "1";
            }
        }
    }
}

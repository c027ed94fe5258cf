/*
 * Adds correction pieces to a sole project and edits the hollowings already in it, keeping the two
 * 3D scenes, the scan's correction lists and the project's piece and hollowing lists in step.
 * Es_AddPieceClicked opens a PieceSelector in the shared popup. Its Validated event reaches
 * Ps_Validated, which either updates an existing piece or calls AddPieceToProject once per chosen
 * foot. InitVisualisation rebuilds the side panels from CurrentProject. LoadHollowings gives each
 * hollowing its own ucHollowing, whose events copy edits back into the project and save it.
 */
using PrideVik.LIB.Classes;
using Tools = PodosatControls.Tools;
using P7DataCenter;
using P7DataCenter.Models;
using PodosatAtelier.Commun;
using Podosat3DCore.Core;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PodosatAtelier
{
    public partial class ClassicSoleConceptor : UserControl, INotifyPropertyChanged
    {
        #region Pieces
        /// <summary>
        /// Loads the piece mesh into the scene for the given foot, resizes it and registers it as a
        /// scan correction and as a project piece placed first in order, then saves and refreshes
        /// both scenes. The foot argument is compared with "left" only, so any other value is
        /// treated as the right foot.
        /// </summary>
        void AddPieceToProject(P7DataCenter.Models.PieceVM sender, string foot)
        {
            //Vider pour ne pas avoir les propriétés du mesh précédent
            sceneLeft.Entities.ForEach(ro => ro.Selected = false);
            sceneRight.Entities.ForEach(ro => ro.Selected = false);

            // The ID is this prefix plus the first 14 characters of a hyphenated Guid, i.e. 8 hex
            // digits, a hyphen, 4 hex digits and a hyphen. The same ID names the scene entity and
            // the project piece, which lets ApplyMaterial find the mesh later.
            var uniquId = "CorrectionPiece_";

            string UniqueID = uniquId + Guid.NewGuid().ToString().Substring(0, 14);

            // Size letter used only for code 2050. Templates 1 to 3 give "F", or "H" once the shoe
            // number is above 41. Every other template gives "H". For example, template 2 with
            // size 40 gives "F" and size 42 gives "H". A null shoe number compares false here, so
            // it keeps "F".
            string type = "";
            if (CurrentProject.Proj_MACTemplateID == 1 || CurrentProject.Proj_MACTemplateID == 2 || CurrentProject.Proj_MACTemplateID == 3)
            {
                type = "F";

                if (CurrentProject.Proj_ShoeNumber > 41)
                    type = "H";
            }
            else
                type = "H";

            // A left foot maps to "D" and a right foot to "G". Code 2050 adds the size letter, so
            // the downloaded file is for example "2050-D-H.STL", while other codes give names such
            // as "<code>-G.STL".
            string bis = foot == "left" ? "D" : "G";

            if (sender.Display == "2050")
                bis = (foot == "left" ? "D-" : "G-") + type;

            string path = PodosatControls.Helpers.FileHelper.DownloadSTLIfNotExists(Tools.TreeDRoot, sender.Display + "-" + bis + ".STL", "");

            // Keeps only the size rows whose piece code matches this piece. If none match, the
            // mesh is left at its file size.
            List<PieceSize> listept = sc.GetPieceSizes().ToList().Where(ro => ro.Size_PieceCode == sender.Display).ToList();

            if (foot == "left")
            {
                // The next lines take the scene's last entity to be the mesh just added, so
                // nothing may be inserted into the scene between these calls.
                TDHelper.AddSTLToScene(sceneLeft, path, UniqueID, true);

                if (listept.Count > 0)
                    TDHelper.RedimensionPiece(sceneLeft.Entities[sceneLeft.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh, sender.DesiredSize, listept, sender.BySize, false);

                // Wraps the mesh's entity object in a Correction and appends it to the left foot's
                // corrections.
                Correction correction = new Correction(new Correction((sceneLeft.Entities[sceneLeft.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh)).EntityObject);
                CurrentScan.LeftFoot.Corrections.Add(correction);

                // The template correction's Order is raised by one each time a piece is added, so
                // its position moves along with the new correction.
                var temp = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                if (temp != null)
                    temp.Order++;
            }
            else
            {
                TDHelper.AddSTLToScene(sceneRight, path, UniqueID, true);

                if (listept.Count > 0)
                    TDHelper.RedimensionPiece(sceneRight.Entities[sceneRight.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh, sender.DesiredSize, listept, sender.BySize, false);


                Correction correction = new Correction(new Correction((sceneRight.Entities[sceneRight.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh)).EntityObject);
                CurrentScan.RightFoot.Corrections.Add(correction);

                var temp = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                if (temp != null)
                    temp.Order++;
                
            }

            // The material is registered in both scenes, but it is applied only to the new mesh,
            // and only when traced mode is off.
            if (!string.IsNullOrEmpty(PodosatControls.Helpers.FileHelper.DownloadMaterialIfNotExists(sender.SelectedMaterialID)))
            {
                TDHelper.AddMaterialToScene(sceneLeft, sender.SelectedMaterialID.ToString(), false);
                TDHelper.AddMaterialToScene(sceneRight, sender.SelectedMaterialID.ToString(), false);
            }

            if (!btnTracedMode1.On)
            {
                if (foot == "left")
                    TDHelper.ApplyMaterial(sceneLeft, UniqueID, sender.SelectedMaterialID.ToString());
                else
                    TDHelper.ApplyMaterial(sceneRight, UniqueID, sender.SelectedMaterialID.ToString());
            }

            // Every existing piece on this foot moves down one place so that the new piece can
            // take Order 1. The foot's template order below rises by one as well.
            foreach (WorkshopProject_Piece item in CurrentProject.WorkshopProject_Piece.Where(ro => ro.Prpi_Foot == foot))
            {
                item.Prpi_Order = item.Prpi_Order + 1;
            }

            // The stored path adds the shoe number as a folder, for example
            // "3DFiles\CorrectionsFor2D\2050\42\2050-D-H.STL". Its file name also becomes
            // Prpi_PieceDisplay.
            string stId = "3DFiles\\CorrectionsFor2D\\" + sender.Display + "\\" + CurrentProject.Proj_ShoeNumber + "\\" + sender.Display + "-" + (foot == "left" ? "D" : "G") + ".STL";
            if (sender.Display == "2050")
                stId = "3DFiles\\CorrectionsFor2D\\" + sender.Display + "\\" + CurrentProject.Proj_ShoeNumber + "\\" + sender.Display + "-" + (foot == "left" ? "D-" : "G-") + type + ".STL";

            CurrentProject.WorkshopProject_Piece.Add(new WorkshopProject_Piece()
            {
                Prpi_ID = UniqueID,
                Prpi_Date = DateTime.Now,
                Prpi_Foot = foot,
                Prpi_PieceID = sender.PieceID,
                Prpi_Order = 1,
                Prpi_ProjectID = CurrentProject.Proj_ID,
                Prpi_StlPath = stId,
                Prpi_PieceBySize = sender.BySize,
                Prpi_PieceType = sender.PieceType,
                Prpi_ImagePath = Path.GetFileName(sender.ImagePath),
                Prpi_PieceDisplay = Path.GetFileName(stId),
                Prpi_PieceCode = sender.Display,
                Prpi_MaterialID = sender.SelectedMaterialID,
                Prpi_Thickness = sender.SelectedThickness,
                Prpi_Price = sender.Price,
                Prpi_CanPlaceAbove = sender.CanLayOver,
                Prpi_AboveTemplate = sender.PositionOver,
                Prpi_Comment = sender.Comment
            });

            if (foot == "left")
            {
                CurrentProject.Proj_LeftTemplateOrder = CurrentProject.Proj_LeftTemplateOrder + 1;
            }
            else
            {
                CurrentProject.Proj_RightTemplateOrder = CurrentProject.Proj_RightTemplateOrder + 1;
            }

            // Saves the scan as well, so the new correction and the piece record are written
            // together before both scenes are redrawn.
            SaveProject(saveScan: true, withLocation: true, withThicknessAndMat: true);
            TDHelper.RefreshScene(sceneLeft, useBoundsDefaultCPlanes: true);
            TDHelper.RefreshScene(sceneRight, useBoundsDefaultCPlanes: true);
        }

        /// <summary>
        /// Does nothing when the project has no shoe number, because the selector needs a size.
        /// Otherwise it clears the shared popup grid and shows a PieceSelector in it.
        /// </summary>
        private void Es_AddPieceClicked(PieceVM sender)
        {
            if (CurrentProject.Proj_ShoeNumber.HasValue)
            {
                brdPiecePopup.Visibility = Visibility.Visible;
                grdPieceConceptor.Children.Clear();

                PieceVM.WhichFoot selectedFoot;

                // Preselects the foot that already holds a piece with the same PieceID, checking
                // the left foot first. Pieces of type "Other" always start with no foot selected.
                if (sender.PieceType != "Other")
                {
                    if (CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "left" && ro.Prpi_PieceID == sender.PieceID))
                        selectedFoot = PieceVM.WhichFoot.left;
                    else if (CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_Foot == "right" && ro.Prpi_PieceID == sender.PieceID))
                        selectedFoot = PieceVM.WhichFoot.right;
                    else
                        selectedFoot = PieceVM.WhichFoot.None;
                }
                else
                    selectedFoot = PieceVM.WhichFoot.None;


                PieceSelector ps = new PieceSelector(sender, (int)CurrentProject.Proj_ShoeNumber.Value, Tools.CurrentPatient.Gender, selectedFoot);
                // The selector is flagged as internal only when the manufacturing type is exactly
                // "INTERN".
                ps.Intern = CurrentProject.Proj_ManifacturingType == "INTERN";
                ps.Validated += Ps_Validated;
                grdPieceConceptor.Children.Add(ps);
            }
        }

        /// <summary>
        /// Handles the selector's result. A non-null UniqueID means the piece already exists. Only
        /// a "both" selection updates its material, thickness and comment. Any other selection just
        /// closes the popup.
        /// </summary>
        private void Ps_Validated(PieceVM sender)
        {
            if (sender.UniqueID != null)
            {
                if (sender.SelectedFoot == PieceVM.WhichFoot.both)
                {
                    WorkshopProject_Piece piece = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == sender.UniqueID);
                    if (piece != null)
                    {
                        piece.Prpi_MaterialID = sender.SelectedMaterialID;
                        piece.Prpi_Thickness = sender.SelectedThickness;
                        CurrentProject.Proj_PractitionerID = Tools.CurrentPrat.Prac_ID;
                        piece.Prpi_Comment = sender.Comment;
                        // This path saves through PodosatDataProvider directly and reloads the
                        // piece list before the material is applied to the piece's scene.
                        PodosatDataProvider.SaveWorkshopProject(CurrentProject);
                        LoadPieces();

                        if (!string.IsNullOrEmpty(PodosatControls.Helpers.FileHelper.DownloadMaterialIfNotExists(sender.SelectedMaterialID)))
                        {
                            TDHelper.AddMaterialToScene(sceneLeft, sender.SelectedMaterialID.ToString(), false);
                            TDHelper.AddMaterialToScene(sceneRight, sender.SelectedMaterialID.ToString(), false);
                        }

                        if (piece.Prpi_Foot == "left")
                            TDHelper.ApplyMaterial(sceneLeft, piece.Prpi_ID, sender.SelectedMaterialID.ToString());
                        else
                            TDHelper.ApplyMaterial(sceneRight, piece.Prpi_ID, sender.SelectedMaterialID.ToString());
                    }
                }

                grdPieceConceptor.Children.Clear();
                brdPiecePopup.Visibility = Visibility.Collapsed;
                return;
            }

            // For a new piece, "both" calls AddPieceToProject twice. Each call creates its own ID,
            // scene mesh and project record, and each saves the project.
            switch (sender.SelectedFoot)
            {
                case PieceVM.WhichFoot.left:
                    AddPieceToProject(sender, "left");
                    break;
                case PieceVM.WhichFoot.right:
                    AddPieceToProject(sender, "right");
                    break;
                case PieceVM.WhichFoot.both:
                    AddPieceToProject(sender, "left");
                    AddPieceToProject(sender, "right");
                    break;
                case PieceVM.WhichFoot.None:
                    grdPieceConceptor.Children.Clear();
                    brdPiecePopup.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }

            // Closes the popup in every case and then reloads the ElementSelector, which is
            // expected to be the first child of the tab content.
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Collapsed;
            (grdTabContent.Children[0] as ElementSelector).Reload();
        }
        #endregion

        #region From CaptureManager
        /// <summary>
        /// Rebuilds the visualisation panels from CurrentProject between ShowWaiter and HideWaiter.
        /// It saves first unless told not to. Handlers that call it with the default therefore save
        /// the project a second time.
        /// </summary>
        void InitVisualisation(bool saveProject = true)
        {
            Tools.ShowWaiter();

            if (saveProject)
                SaveProject(saveScan: true, withLocation: true, withThicknessAndMat: true);

            spLeftPieces.Children.Clear();
            spRightPieces.Children.Clear();
            grdRecoverVisualisation.Children.Clear();

            if (Thermo && CurrentProject.Proj_ModelName != null)
                tbModelName.Text = CurrentProject.Proj_ModelName;
            else
                tbModelName.Text = string.Empty;

            // The corrections header and both foot labels are shown only when the project has at
            // least one piece. The same count-based rule governs the hollowings grid below.
            if (CurrentProject.WorkshopProject_Piece != null && CurrentProject.WorkshopProject_Piece.Count > 0)
            {
                tbCorrections.Visibility = tbLeft1.Visibility = tbRight1.Visibility = Visibility.Visible;
                LoadPieces();
            }
            else
            {
                tbCorrections.Visibility = tbLeft1.Visibility = tbRight1.Visibility = Visibility.Collapsed;
            }

            if (CurrentProject.WorkhshopProject_HollowingFilling != null && CurrentProject.WorkhshopProject_HollowingFilling.Count > 0)
            {
                LoadHollowings();
            }
            else
                grdHollowings.Visibility = Visibility.Collapsed;


            if (Thermo)
            {
                grdThermoPieceContainers.Visibility = grdThermoCaption.Visibility = grdProgress.Visibility = Visibility.Visible;
                LoadThermoPieces(sc);
            }
            else
                grdThermoPieceContainers.Visibility = grdThermoCaption.Visibility = grdProgress.Visibility = Visibility.Collapsed;

            LoadRecoverIfNecessary(sc);

            if (CurrentProject.Proj_FormID.HasValue)
            {
                // First throws if no sub-form matches Proj_FormID. The label joins the form
                // caption and the sub-form caption with a space, both in the current language.
                var form = sc.GetSubFormsFromSubFormID(CurrentProject.Proj_FormID.Value).First(ro => ro.ID == CurrentProject.Proj_FormID);
                lblForm.Text = 
                    PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "Form_Name", form.FormID.ToString()) + " " + PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "SubForm_Name", CurrentProject.Proj_FormID.ToString());
            }

            if (CurrentProject.Proj_ModelID.HasValue)
            {
                var om = sc.GetModelListForPositif3D("all").FirstOrDefault(ro => ro.Model_ID == CurrentProject.Proj_ModelID);
                // When no model matches, the path is null and File.Exists returns false, so the
                // image is left unchanged.
                var omFile = om != null ? Tools.OrthesisModelsPath + om.Model_Ref + ".jpg" : null;
                if (File.Exists(omFile))
                {
                    imgThermoModel.Source = (BitmapImage)converter.Convert(omFile, typeof(BitmapImage), null, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            InvalidateVisual();

            Tools.HideWaiter();

            // Runs after the waiter is hidden, and uses the layout's current height.
            SetThermoPiecesContainerMaxHeight();
        }

        /// <summary>
        /// Does nothing until the layout has a measured height, since ActualHeight stays 0 before
        /// the first layout pass. With a height of 1000, schPieces gets 570 for "THERMO-NATURAL"
        /// projects and svMoldedPieces gets 650 for all other projects.
        /// </summary>
        void SetThermoPiecesContainerMaxHeight()
        {
            if (Layoutroot.ActualHeight > 0)
            {
                if (CurrentProject.Proj_Type == "THERMO-NATURAL")
                    schPieces.Height = Layoutroot.ActualHeight - 430;
                else
                    svMoldedPieces.Height = Layoutroot.ActualHeight - 350;
            }
        }

        private void Imp_Clicked(object sender)
        {
            brdThermoModel.Visibility = Visibility.Visible;
        }

        private void Fp_Clicked(object sender)
        {
            brdThermoModel.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Rebuilds both hollowing lists from the project. Each control is wired to the four
        /// handlers below, and any foot value other than "left" is placed in the right-hand list.
        /// </summary>
        void LoadHollowings()
        {
            spHollowingsLeft.Children.Clear();
            spHollowingsRight.Children.Clear();

            grdHollowings.Visibility = Visibility.Visible;
            foreach (WorkhshopProject_HollowingFilling hole in CurrentProject.WorkhshopProject_HollowingFilling)
            {
                ucHollowing uchl = new ucHollowing(hole) { Margin = new Thickness(0, 5, 0, 0) };
                uchl.Deleted += Hl_Deleted;
                uchl.Updated += Hl_Updated;
                uchl.AddMaterialClicked += Hl_AddMaterialClicked;
                uchl.FillingRemoved += Hl_FillingRemoved;

                if (hole.PrHf_Foot == "left")
                    spHollowingsLeft.Children.Add(uchl);
                else
                    spHollowingsRight.Children.Add(uchl);
            }
        }

        /// <summary>
        /// Opens the shared popup with a filling updater for the clicked hollowing's record. Its
        /// HollowingUpdated event leads to Updater_HollowingUpdated.
        /// </summary>
        private void Hl_AddMaterialClicked(object sender)
        {
            brdPiecePopup.Visibility = Visibility.Visible;

            ucHollowingFillingUpdater cvs = new ucHollowingFillingUpdater((sender as ucHollowing).CurrentHollowing);
            cvs.HollowingUpdated += Updater_HollowingUpdated;

            grdPieceConceptor.Children.Add(cvs);
        }

        /// <summary>
        /// Matches the updater's hollowing to the project entry by PrHf_ID and copies material,
        /// thickness and comment onto that entry. It saves without the scan, closes the popup and
        /// applies the material to the mesh whose entity ID is the hollowing ID. InitVisualisation
        /// then rebuilds the panels.
        /// </summary>
        private void Updater_HollowingUpdated(object sender)
        {
            WorkhshopProject_HollowingFilling hollowing = (sender as ucHollowingFillingUpdater).CurrentHollowing;
            WorkhshopProject_HollowingFilling hlf = CurrentProject.WorkhshopProject_HollowingFilling.FirstOrDefault(ro => ro.PrHf_ID == hollowing.PrHf_ID);
            if (hlf != null)
            {
                hlf.PrHf_MaterialDescription = hollowing.PrHf_MaterialDescription;
                hlf.PrHf_Thickness = hollowing.PrHf_Thickness;
                hlf.PrHf_Comment = hollowing.PrHf_Comment;
                hlf.PrHf_MaterialID = hollowing.PrHf_MaterialID;

                SaveProject(saveScan: false, withLocation: true, withThicknessAndMat: true);

                grdPieceConceptor.Children.Clear();
                brdPiecePopup.Visibility = Visibility.Collapsed;

                TDHelper.AddMaterialToScene(sceneLeft, hollowing.PrHf_MaterialID.ToString(), false);
                TDHelper.AddMaterialToScene(sceneRight, hollowing.PrHf_MaterialID.ToString(), false);
                TDHelper.ApplyMaterial((hlf.PrHf_Foot == "left" ? sceneLeft : sceneRight), hlf.PrHf_ID, hollowing.PrHf_MaterialID.ToString());

                InitVisualisation();
            }
        }

        /// <summary>
        /// Copies only the material description and thickness from the edited control. The panels
        /// are not rebuilt, because the control already shows the values.
        /// </summary>
        private void Hl_Updated(object sender)
        {
            WorkhshopProject_HollowingFilling hollowing = (sender as ucHollowing).CurrentHollowing;
            WorkhshopProject_HollowingFilling hlf = CurrentProject.WorkhshopProject_HollowingFilling.FirstOrDefault(ro => ro.PrHf_ID == hollowing.PrHf_ID);
            if (hlf != null)
            {
                hlf.PrHf_MaterialDescription = hollowing.PrHf_MaterialDescription;
                hlf.PrHf_Thickness = hollowing.PrHf_Thickness;

                SaveProject(saveScan: false, withLocation: true, withThicknessAndMat: true);
            }
        }

        /// <summary>
        /// Clears the filling's material, description and thickness and resets the price to the
        /// plain "hollowing" price. The control is then given the project's record again and
        /// reloaded so that it shows the cleared state before saving.
        /// </summary>
        private void Hl_FillingRemoved(object sender, string hollowingID)
        {
            WorkhshopProject_HollowingFilling hlf = CurrentProject.WorkhshopProject_HollowingFilling.FirstOrDefault(ro => ro.PrHf_ID == hollowingID);
            if (hlf != null)
            {
                hlf.PrHf_MaterialID = null;
                hlf.PrHf_MaterialDescription = null;
                hlf.PrHf_Thickness = null;
                hlf.PrHf_Price = sc.GetPriceByType("hollowing");

                (sender as ucHollowing).CurrentHollowing = hlf;
                (sender as ucHollowing).LoadElement();

                SaveProject(saveScan: true, withLocation: true, withThicknessAndMat: true);
            }
        }

        /// <summary>
        /// Removes the project entry whose ID matches the control's hollowing and saves. If no
        /// entry matches, nothing is saved.
        /// </summary>
        private void Hl_Deleted(object sender)
        {
            WorkhshopProject_HollowingFilling hlf = CurrentProject.WorkhshopProject_HollowingFilling.FirstOrDefault(ro => ro.PrHf_ID == (sender as ucHollowing).CurrentHollowing.PrHf_ID);
            if (hlf != null)
            {
                CurrentProject.WorkhshopProject_HollowingFilling.Remove(hlf);
                SaveProject(saveScan: true, withLocation: true, withThicknessAndMat: true);
            }
        }
        #endregion
    }
}

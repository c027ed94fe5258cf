/*
 * Handles the template actions of the sole design control: applying a saved template to the open
 * project, deleting a template, clearing the view before a template is captured, and capturing the
 * current design as a new template. Applying a template copies the template's left and right scene
 * files into ProjectRoot and reopens them in sceneLeft and sceneRight. It then aligns the scans,
 * resizes the template and its correction pieces to the project shoe size, saves, and swaps this
 * control for a fresh one built from the applied project. Capturing a template writes a JPEG
 * preview and both scenes, without their scans, under names taken from the image name.
 * OriantateFeet orients both feet once per scan, using PositionValidated as the guard.
 */
using PrideVik.LIB.Classes;
using Tools = PodosatControls.Tools;
using devDept.Eyeshot.Entities;
using P7DataCenter;
using Podosat3DCore.Core;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PodosatAtelier
{
    public partial class ClassicSoleConceptor : UserControl, INotifyPropertyChanged
    {
        #region Events

        void Pm_ModelApplied(object sender)
        {
            // Nothing happens unless the user answers Yes to the apply-model confirmation.
            if (PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "apply-model").TorravexMessageBox("Cadélio", true) == MessageBoxResult.Yes)
            {
                try
                {
                    #region process Project Model 

                    // File.Copy below is called without overwrite and throws if the target exists,
                    // so the project's scene files are cleared first.
                    if (File.Exists(Path.Combine(ProjectRoot, "Left.eye")))
                    {
                        File.Delete(Path.Combine(ProjectRoot, "Left.eye"));
                        File.Delete(Path.Combine(ProjectRoot, "Right.eye"));
                    }
                    String sourceFolder = Tools.WorkshopProjectTemplateRoot;
                    // The template's scene files are found from its image name without extension,
                    // so an image path ending in abc.png leads to Left_abc.eye and Right_abc.eye
                    // in the template root.
                    String model = Path.GetFileNameWithoutExtension((sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.ImagePath);

                    File.Copy(Path.Combine(sourceFolder, "Left_" + model + ".eye"), Path.Combine(ProjectRoot, "Left.eye"));
                    File.Copy(Path.Combine(sourceFolder, "Right_" + model + ".eye"), Path.Combine(ProjectRoot, "Right.eye"));

                    sceneLeft.OpenFile(Path.Combine(ProjectRoot, "Left.eye"));
                    sceneRight.OpenFile(Path.Combine(ProjectRoot, "Right.eye"));

                    // The template mesh in each scene is the entity whose EntityData reads
                    // "template"; either may be null, and each later step checks for that.
                    var templateEntityLeft = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "template");
                    var templateEntityRight = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "template");
                    int size;
                    List<PieceSize> lps;

                    #region position


                    // Scans are loaded and aligned only when the project has an acquisition.
                    if (CurrentProject.Proj_AcquisitionID != null)
                    {
                        LoadScan();

                        var scanEntityLeft = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "scan");
                        var scanEntityRight = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "scan");

                        if (scanEntityLeft != null && templateEntityLeft != null)
                        {
                            // The scan is shifted so its bounding-box minimum sits 5 units left of
                            // the template's in X and matches it in Y, with Z unchanged. If scan
                            // BoxMin.X is 20 and template BoxMin.X is 12, then dx is 8 and the
                            // translation is -13, so the scan's minimum X becomes 7.
                            double dx = scanEntityLeft.BoxMin.X - templateEntityLeft.BoxMin.X;
                            double dy = scanEntityLeft.BoxMin.Y - templateEntityLeft.BoxMin.Y;
                            (scanEntityLeft).Translate(-dx - 5, -dy, 0);
                        }
                        if (scanEntityRight != null && templateEntityRight != null)
                        {
                            double dx = scanEntityRight.BoxMin.X - templateEntityRight.BoxMin.X;
                            double dy = scanEntityRight.BoxMin.Y - templateEntityRight.BoxMin.Y;
                            (scanEntityRight).Translate(-dx - 5, -dy, 0);
                        }
                    }
                    #endregion

                    #region re dimension

                    // The template's reference size falls back to 39 when it has none, and the
                    // template is scaled from that size to the project's shoe number.
                    size = (sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.RefShoeSize ?? 39;

                    if (templateEntityLeft != null)
                        TDHelper.RedimensionTemplate(CurrentProject.Proj_ShoeNumber, templateEntityLeft as devDept.Eyeshot.Entities.Mesh, size);

                    if (templateEntityRight != null)
                        TDHelper.RedimensionTemplate(CurrentProject.Proj_ShoeNumber, templateEntityRight as devDept.Eyeshot.Entities.Mesh, size);

                    // The resized templates are saved before the correction pieces are resized.
                    sceneLeft.SaveFile(ProjectRoot + "Left.eye");
                    sceneRight.SaveFile(ProjectRoot + "Right.eye");

                    // Size rows for all pieces are read once here, then filtered for each piece in
                    // the loops below.
                    lps = sc.GetPieceSizes().ToList();

                    foreach (var ent in sceneLeft.Entities)
                    {
                        // Correction pieces are recognised by an EntityData prefix. The full
                        // EntityData text is matched against Ptpi_InitialPieceID among the
                        // template's pieces, and that piece's Ptpi_PieceCode selects its size
                        // rows.
                        if (ent.EntityData != null && ent.EntityData.ToString().StartsWith("CorrectionPiece_"))
                        {
                            var pieceCode = ent.EntityData.ToString();
                            var pieces = PodosatDataProvider.GetPiecesOfTemplate((sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.ID);
                            var piece = pieces.FirstOrDefault(ro => ro.Ptpi_InitialPieceID == pieceCode);
                            var pss = lps.Where(ro => ro.Size_PieceCode == piece.Ptpi_PieceCode).ToList();

                            // The mesh resized here is the correction piece entity itself.
                            TDHelper.RedimensionPiece(ent as devDept.Eyeshot.Entities.Mesh, size, pss, piece.Ptpi_PieceBySize.GetValueOrDefault(), false);
                        }
                    }
                    // The right scene gets the same piece resizing as the left, with the same
                    // reference size.
                    foreach (var ent in sceneRight.Entities)
                    {
                        if (ent.EntityData != null && ent.EntityData.ToString().StartsWith("CorrectionPiece_"))
                        {
                            var pieceCode = ent.EntityData.ToString();
                            var pieces = PodosatDataProvider.GetPiecesOfTemplate((sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.ID);
                            var piece = pieces.FirstOrDefault(ro => ro.Ptpi_InitialPieceID == pieceCode);
                            var pss = lps.Where(ro => ro.Size_PieceCode == piece.Ptpi_PieceCode).ToList();

                            TDHelper.RedimensionPiece(ent as devDept.Eyeshot.Entities.Mesh, size, pss, piece.Ptpi_PieceBySize.GetValueOrDefault(), false);
                        }
                    }

                    #endregion

                    // The project is saved before the data provider applies the template, so the
                    // stored scene files already carry the resized entities.
                    SaveProject(false, true, true);

                    #endregion

                    ApplyModel((sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.ID);
                }
                catch (Exception lg)
                {
                    // Errors are logged and not rethrown. Files copied or saved before the failure
                    // stay in the project folder, and the control is not replaced.
                    LogManager.ParseError(lg, "ApplyModel_2D");
                }
            }
        }

        void ApplyModel(string iD)
        {
            // A null result leaves the current project and control unchanged.
            WorkshopProject res = PodosatDataProvider.ApplyWorkshopTemplate(iD, CurrentProject.Proj_ID);

            if (res != null)
            {
                // CurrentProject is replaced first so the new control is built from the applied
                // project's IDs.
                CurrentProject = res;

                // The manufacturing type "TORRAVEX" is passed as the boolean constructor argument.
                ClassicSoleConceptor es = new ClassicSoleConceptor(Tools.CurrentPatient.Pati_ID, CurrentProject.Proj_ID, CurrentProject.Proj_AcquisitionID, CurrentProject.Proj_ManifacturingType == "TORRAVEX", ParentControl, Thermo, ThermoFormage);

                (this.Parent as Panel).Children.Add(es);
                (this.Parent as Panel).Children.Remove(this);
            }
        }

        void Pm_ModelRemoved(object sender)
        {
            // After a confirmed delete, the template list is reloaded so the removed template
            // disappears.
            if (Tools.DeleteItemMessage.TorravexMessageBox("Cadélio", true) == MessageBoxResult.Yes)
            {
                PodosatDataProvider.DeleteWorkshopProjectTemplate((sender as PodosatControls.SecondaryControls.Atelier.ModelPresenter).CurrentTemplate.ID);

                LoadWorkshopProjectTemplates();
            }
        }

        public void PrepareForTemplate()
        {
            // Selection highlights are cleared and both scenes refreshed so they do not show in
            // the captured template.
            sceneLeft.Entities.ForEach(ro => ro.Selected = false);
            sceneRight.Entities.ForEach(ro => ro.Selected = false);

            TDHelper.RefreshScene(sceneLeft, true);
            TDHelper.RefreshScene(sceneRight, true);

            // Each overlay button that is on is turned off, and its show/hide routine is run so
            // the scene matches the button state.
            if (btnFeetPrint1.On)
            {
                btnFeetPrint1.On = false;
                ShowHideFeet();
            }

            if (btnTracedMode1.On)
            {
                btnTracedMode1.On = false;
                ShowHideTracedMode();
            }

            if (btnGrids1.On)
            {
                btnGrids1.On = false;
                ShowHideGrid();
            }
        }

        /// <summary>
        /// Saves the current design as a template under imageName: a JPEG preview, then left and
        /// right scene files named from imageName without its extension.
        /// </summary>
        private void pm_OnReadyForImage(string imageName)
        {
            try
            {
                sceneLeft.Entities.ForEach(ro => ro.Selected = false);
                sceneRight.Entities.ForEach(ro => ro.Selected = false);

                TDHelper.RefreshScene(sceneLeft, true);
                TDHelper.RefreshScene(sceneRight, true);

                InvalidateVisual();

                #region generate image preview

                // Each explicit size of grdDesign is used only when positive, otherwise the
                // rendered size is used. For height that fallback is Layoutroot's rendered height,
                // not grdDesign's.
                byte[] bytes = TwoDHelper.GetJpgImage(grdDesign, 75, grdDesign.Width > 0 ? grdDesign.Width : grdDesign.ActualWidth, grdDesign.Height > 0 ? grdDesign.Height : Layoutroot.ActualHeight);

                // FileMode.Create overwrites an existing preview of the same name.
                using (FileStream fs = new FileStream(Tools.WorkshopProjectTemplateRoot + imageName, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                }

                #endregion

                #region prepare 3d
                var scanEntityLeft = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "scan");
                var scanEntityRight = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "scan");

                // Scans are removed only when both scenes have one. If only one scene has a scan,
                // it stays in and is saved into that template file.
                if (scanEntityLeft != null && scanEntityRight != null)
                {
                    sceneLeft.Entities.Remove(scanEntityLeft);
                    sceneRight.Entities.Remove(scanEntityRight);
                }
                // The scene files are saved while the scans are out of the scenes, so the template
                // files hold only the design entities.
                sceneLeft.SaveFile(Path.Combine(Tools.WorkshopProjectTemplateRoot, "Left_" + Path.GetFileNameWithoutExtension(imageName) + ".eye"));
                sceneRight.SaveFile(Path.Combine(Tools.WorkshopProjectTemplateRoot, "Right_" + Path.GetFileNameWithoutExtension(imageName) + ".eye"));

                if (scanEntityLeft != null && scanEntityRight != null)
                {
                    // Scans go back at index 0, ahead of the other entities.
                    sceneLeft.Entities.Insert(0, scanEntityLeft);
                    // Putting the scans back restores the live scenes after saving.
                    sceneRight.Entities.Insert(0, scanEntityRight);
                }


                #endregion

                // The image is post-processed from the file just written, so it must come after
                // the write.
                TwoDHelper.ReshapeModelImage(Tools.WorkshopProjectTemplateRoot + imageName);
            }
            catch (Exception ex)
            {
                // Failures are logged, and the scans may then still be missing from the live
                // scenes.
                LogManager.ParseError(ex, "Es_OnReadyForImage", false);
            }
        }

        #endregion

        #region helper

        private void OriantateFeet()
        {
            // Each foot's orientation comes from its correction with code "template".
            var correctionLeft = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
            var correctionRight = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
            // Orientation runs only while the scan's position is not yet validated and a left
            // template correction exists. Setting PositionValidated afterwards makes later calls
            // do nothing.
            if (CurrentScan.PositionValidated == false && correctionLeft != null)
            {
                // Two-dimensional acquisitions use the 2D orientation routine; every other
                // acquisition type uses the 3D one.
                if (ScanType == TDTools.AcquistionType.TwoD)
                {
                    TDHelper.OriantationOfFeet2D(sceneLeft, correctionLeft);
                    TDHelper.OriantationOfFeet2D(sceneRight, correctionRight);
                }
                else
                {
                    TDHelper.OriantationOfFeet3D(sceneLeft, correctionLeft);
                    TDHelper.OriantationOfFeet3D(sceneRight, correctionRight);
                }
                CurrentScan.PositionValidated = true;
            }
        }

        #endregion
    }
}

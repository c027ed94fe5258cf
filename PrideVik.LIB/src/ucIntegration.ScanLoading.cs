/*
 * Handles scan loading and basic interaction in the two side-by-side foot views, left and right.
 * It opens an acquisition from the current project: 3D sources go through the project loader,
 * while image sources are placed as pictures in each scene and wrapped as corrections. It also
 * resets the views, sets the orientation icons and the camera, moves a deleted acquisition folder
 * aside, and applies rotation, width and length changes from the size panel to the selected
 * entity. Edits work on the shared SelectedCorrection, SelectedFootScan and ActiveScene, and each
 * one ends by regenerating and invalidating that scene so the change is drawn.
 */
#pragma warning disable CS0067
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MoreLinq;
using Newtonsoft.Json;
using P7DataCenter;
using Podosat3DCore.Core;
using PodosatControls;
using Telerik.Windows.Controls;
using Telerik.Windows.MediaFoundation;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration
    /// </summary>
    public partial class ucIntegration : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Methods

        #region private

        /// <summary>
        /// Puts both main scenes back to a neutral state: nothing selected, top view, zoomed to
        /// fit. Regen runs before Invalidate so the redraw uses the regenerated entities, and
        /// InvalidateArrange then asks WPF to lay the control out again.
        /// </summary>
        private void ResetEntityPosition()
        {
            foreach (Entity ent in sceneLeft.Entities)
            {
                ent.Selected = false;
            }

            foreach (Entity ent in sceneRight.Entities)
            {
                ent.Selected = false;
            }

            sceneLeft.SetView(devDept.Eyeshot.viewType.Top);
            sceneRight.SetView(devDept.Eyeshot.viewType.Top);

            sceneLeft.ZoomFit();
            sceneRight.ZoomFit();

            sceneLeft.Entities.Regen();
            sceneRight.Entities.Regen();

            sceneLeft.Invalidate();
            sceneRight.Invalidate();

            InvalidateArrange();
        }

        /// <summary>
        /// Restores the inactive image only for icons that have a tooltip Tag and an empty Uid.
        /// OpenScan sets Uid to "on" on toggled icons, so those keep their active image after the
        /// pointer leaves. The tooltip is always hidden and cleared.
        /// </summary>
        private void ActionIcon_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if ((sender as Image).Tag != null && string.IsNullOrEmpty((sender as Image).Uid))
            {
                (sender as CustomImage).Source = (sender as CustomImage).InactveSource;
            }

            brdTooltip.Visibility = Visibility.Collapsed;
            txtTooltip.Text = "";
        }

        /// <summary>
        /// The active image is shown on hover whether or not the icon has a Tag, and the tooltip
        /// appears only when a Tag is present.
        /// </summary>
        private void ActionIcon_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;

            if ((sender as Image).Tag != null)
            {
                // The tooltip's top is set to the icon's top edge within grdDistanceRef, minus 10.
                // For example, a pointer at Y 200 in the grid and Y 15 in the icon gives a top
                // margin of 175. The left margin is kept.
                var pos = e.GetPosition(grdDistanceRef);
                var location = e.GetPosition(sender as Image);

                brdTooltip.Margin = new System.Windows.Thickness(brdTooltip.Margin.Left, pos.Y - location.Y - 10, 0, 0);
                txtTooltip.Text = (sender as Image).Tag.ToString();
                brdTooltip.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les modèles des repères d'orientations et de les appliquer aux vues
        /// </summary>
        private void SetOrientationIcons()
        {

            // Each side loads only if its STL file exists and GetCoordinateSystemIcon returns a
            // mesh. Otherwise that side's icons stay as they were.
            if (File.Exists(Classes.Tools.SystemObjectsRoot + @"Orientation_L.stl"))
            {
                orientationIconL = GetCoordinateSystemIcon(Classes.Tools.SystemObjectsRoot + @"Orientation_L.stl");

                if (orientationIconL != null)
                {
                    orientationIconL.ColorMethod = colorMethodType.byEntity;
                    orientationIconL.Color = System.Drawing.Color.Azure;                    

                    // The same mesh is put in both the main scene and the small scene for this
                    // side, after clearing the icons each one had before.
                    sceneLeft.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneLeft.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconL);

                    sceneLittleLeft.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneLittleLeft.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconL);

                    sceneLeft.ActiveViewport.CoordinateSystemIcon.Position = coordinateSystemPositionType.TopLeft;
                    sceneLittleLeft.ActiveViewport.CoordinateSystemIcon.Position = coordinateSystemPositionType.TopLeft;
                }
            }

            // The right side mirrors the left, except that the icon is placed at the top right.
            if (File.Exists(Classes.Tools.SystemObjectsRoot + @"Orientation_R.stl"))
            {
                orientationIconR = GetCoordinateSystemIcon(Classes.Tools.SystemObjectsRoot + @"Orientation_R.stl");

                if (orientationIconR != null)
                {
                    orientationIconR.ColorMethod = colorMethodType.byEntity;
                    orientationIconR.Color = System.Drawing.Color.Azure;

                    sceneRight.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneRight.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconR);

                    sceneLittleRight.ActiveViewport.CoordinateSystemIcon.Entities.Clear();
                    sceneLittleRight.ActiveViewport.CoordinateSystemIcon.Entities.Add((Mesh)orientationIconR);

                    sceneRight.ActiveViewport.CoordinateSystemIcon.Position = coordinateSystemPositionType.TopRight;
                    sceneLittleRight.ActiveViewport.CoordinateSystemIcon.Position = coordinateSystemPositionType.TopRight;
                }
            }

            // For these two insole types, only the main scenes hide the icon. The small scenes
            // keep theirs.
            if(CurrentInsoleType == InsoleType.ClassicMilled || CurrentInsoleType == InsoleType.ClassiquePrinted)
            {
                //icones non utiles
                sceneLeft.ActiveViewport.CoordinateSystemIcon.Visible = false;
                sceneRight.ActiveViewport.CoordinateSystemIcon.Visible = false;
            }
        }

        private void StartCamera()
        {
            try
            {
                // Uses the first device whose friendly name exactly matches this string, along
                // with that device's first listed video format. If no device matches, nothing
                // happens.
                var readOnlyCollection = RadWebCam.GetVideoCaptureDevices();
                MediaFoundationDeviceInfo deviceInfo = readOnlyCollection.Where(ro => ro.FriendlyName == "USB 2.0 Camera").FirstOrDefault();

                if (deviceInfo != null)
                {
                    var formats = RadWebCam.GetVideoFormats(deviceInfo, false);
                    cmCamera.Initialize(deviceInfo, formats[0]);
                    cmCamera.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure while listing, initializing or starting the camera goes to
                // ParseError and is not rethrown.
                PrideVik.LIB.Classes.UserMethods.ParseError(ex, "StartCamera", true);
            }
        }

        private void cmCamera_Loaded(object sender, RoutedEventArgs e)
        {
            // The camera starts only in standalone mode, once the camera control has loaded.
            if (CurrentMode == Mode.Standalone) StartCamera();
        }

        private bool HasScanPiece(string entityData, Model scene)
        {
            // Matches by comparing each entity's EntityData string with the given value. Entities
            // with no EntityData are skipped, and an empty scene gives false.
            return scene.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
        }

        /// <summary>
        /// Rotates the selected correction a fixed 0.3 degrees per event, whatever the size of the
        /// slider's change. The direction comes from comparing the new value with the previous one,
        /// which is stored at the end of the handler.
        /// </summary>
        private void UcFootAndTemplateSize_OrientationChanged(object sender)
        {
            try
            {
                Point3D refPoint = null;
                // GetArea supplies the reference point used as the pivot.
                SelectedCorrection.EntityObject.GetArea(out refPoint);

                double rotateAngle = 0;
                if (ucFootAndTemplateSize.rotationValue < lastRotationValue)
                    rotateAngle = 0.3;
                else
                    rotateAngle = -0.3;

                // The "base" correction turns about a point on the X axis at the reference X,
                // while the other corrections turn about the reference point itself, in the
                // opposite direction.
                ActiveScene.ActionMode = actionType.SelectVisibleByPick;
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(rotateAngle), Vector3D.AxisZ, new Point3D(refPoint.X, 0, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-rotateAngle), Vector3D.AxisZ, refPoint);

                // The action mode goes back to None after the rotation.
                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
                ActiveScene.Invalidate();

                // If anything above throws, the catch is empty, so lastRotationValue is not
                // updated and the scene is not redrawn.
                lastRotationValue = ucFootAndTemplateSize.rotationValue;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scales the selected foot scan in X only, about its reference point. The factor is the
        /// new width divided by the stored width. For example, going from 100 to 110 gives 1.1.
        /// </summary>
        private void UcFootAndTemplateSize_FootWidthChanged(object sender)
        {
            Point3D refPoint = null;
            SelectedFootScan.EntityObject.GetArea(out refPoint);

            double factor = ucFootAndTemplateSize.FootWidthValue / SelectedFootScan.Width;
            // The stored width is updated before scaling, so the next change is measured from the
            // new value rather than from the original.
            SelectedFootScan.Width = ucFootAndTemplateSize.FootWidthValue;

            SelectedFootScan.EntityObject.Scale(refPoint, factor, 1, 1);
            SelectedFootScan.Recalculate();

            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        /// <summary>
        /// Works like the width handler, but on the selected correction's length and along Y. For
        /// example, going from 250 to 240 scales Y by 0.96.
        /// </summary>
        private void UcFootAndTemplateSize_LengthChanged(object sender)
        {
            Point3D refPoint = null;
            SelectedCorrection.EntityObject.GetArea(out refPoint);

            double factor = ucFootAndTemplateSize.LengthValue / SelectedCorrection.Length;
            SelectedCorrection.Length = ucFootAndTemplateSize.LengthValue;

            SelectedCorrection.EntityObject.Scale(refPoint, 1, factor, 1);
            SelectedCorrection.Recalculate();

            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        /// <summary>
        /// Same as the foot width handler, but applied to the selected correction's width along X.
        /// </summary>
        private void UcFootAndTemplateSize_WidthChanged(object sender)
        {
            Point3D refPoint = null;
            SelectedCorrection.EntityObject.GetArea(out refPoint);

            double factor = ucFootAndTemplateSize.WidthValue / SelectedCorrection.Width;
            SelectedCorrection.Width = ucFootAndTemplateSize.WidthValue;

            SelectedCorrection.EntityObject.Scale(refPoint, factor, 1, 1);
            SelectedCorrection.Recalculate();

            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        #endregion

        #region public

        /// <summary>
        /// Méthode pour supprimer une acquisition
        /// </summary>
        /// <param name="directory">Dossier contenant l'acquisition</param>
        /// <returns>Renvoi le résultat de l'opération</returns>
        public bool DeleteScan(string directory)
        {
            // Any exception, including one from creating or moving the folder, shows the message
            // box and returns false.
            try
            {
                // Both scenes and both image controls are released before the move, since the
                // error message treats a folder still open in the application as a reason the move
                // fails.
                RefreshScene(sceneLeft, true);
                RefreshScene(sceneRight, true);

                ucImageLeft.ReleaseImage();
                ucImageRight.ReleaseImage();

                if (!Directory.Exists(AcquisitionRootPath + @"\DeletedScans\"))
                    Directory.CreateDirectory(AcquisitionRootPath + @"\DeletedScans\");

                // Polls every 100 ms until the DeletedScans folder is seen before moving into it.
                while (!Directory.Exists(AcquisitionRootPath + @"\DeletedScans\"))
                {
                    System.Threading.Thread.Sleep(100);
                }

                // The folder keeps its last name, because the substring starts at the final
                // backslash. For example, "C:\Acq\Scan1" becomes "DeletedScans\Scan1". A path with
                // no backslash makes Substring throw, which the catch handles.
                Directory.Move(directory, AcquisitionRootPath + @"\DeletedScans" + directory.Substring(directory.LastIndexOf(@"\")));

                return true;
            }
            catch (Exception)
            {
                Classes.UserMethods.TorravexMessageBox("Erreur suppression, assurez-vous que le dossier n'est pas ouvert dans l'application.", "Torravex Podologie", false);

                return false;
            }
        }

        /// <summary>
        /// Méthode pour charger les scans du patient en cours
        /// </summary>
        private void LoadScans()
        {
            // With an empty root path nothing is loaded, but the scene refresh, CAD display and
            // layout at the end still run.
            if (!string.IsNullOrEmpty(AcquisitionRootPath))
            {
                var folderInfo = new Classes.CustomFolderInfo(AcquisitionRootPath);

                // Builds a scan item from the root folder and the current patient and project.
                // Only the 3D branch uses it.
                var item = new Controls.ucScanItem(folderInfo.Path, PodosatControls.Tools.CurrentPatient.Pati_ID, PodosatControls.Tools.CurrentPatient.BirthDateString, PodosatControls.Tools.CurrentPatient.Pati_FirstName, PodosatControls.Tools.CurrentPatient.Pati_LastName, PodosatControls.Tools.CurrentPatient.Gender, CurrentProject.Proj_ID, CurrentProject.Proj_Type);
                item.Tag = this;

                // These two sources are opened as saved projects. All other sources are shown as
                // flat images.
                if(CurrentAcquisition.Acq_Source == "TORRAVEX3D" || CurrentAcquisition.Acq_Source == "IOS")
                {
                    OpenScan(item);
                }
                else
                {
                    // CurrentScan is created only if it does not exist yet, with an empty
                    // corrections list for each foot, so the images below always have somewhere to
                    // go.
                    if (CurrentScan == null)
                    {
                        CurrentScan = new Classes.ScanResult();
                        CurrentScan.LeftFoot = new Classes.FootScan();
                        CurrentScan.RightFoot = new Classes.FootScan();

                        CurrentScan.LeftFoot.Corrections = new List<Classes.Correction>();
                        CurrentScan.RightFoot.Corrections = new List<Classes.Correction>();
                    }

                    if (CurrentAcquisition.Acq_Source == "Podograph")
                    {
                        // Both images get one uniform X and Y factor, worked out from the left
                        // image's height. For example, a BoxSize.Y of 685 gives 0.5, and the right
                        // image is scaled by that same factor.
                        var scanL = TDHelper.AddImageToScene(sceneLeft, Path.Combine(AcquisitionRootPath, "Left.jpg"), "FootScan");
                        double width = 342.50;
                        double height = scanL.BoxSize.Y;
                        double factor = width / height;
                        scanL.Scale(factor, factor, 1);

                        var scanR = TDHelper.AddImageToScene(sceneRight, Path.Combine(AcquisitionRootPath, "Right.jpg"), "FootScan");
                        scanR.Scale(factor, factor, 1);

                        CurrentScan.LeftFoot.Corrections.Add(new Classes.Correction(scanL as Picture));
                        CurrentScan.RightFoot.Corrections.Add(new Classes.Correction(scanR as Picture));
                    }
                    else if (CurrentAcquisition.Acq_Source == "Visio")
                    {
                        // Visio images use fixed, slightly different X and Y factors instead of
                        // being fitted to a size.
                        var scanL = TDHelper.AddImageToScene(sceneLeft, Path.Combine(AcquisitionRootPath, "Left.png"), "FootScan");
                        scanL.Scale(1.040, 1.05, 1);

                        var scanR = TDHelper.AddImageToScene(sceneRight, Path.Combine(AcquisitionRootPath, "Right.png"), "FootScan");
                        scanR.Scale(1.040, 1.05, 1);

                        CurrentScan.LeftFoot.Corrections.Add(new Classes.Correction(scanL as Picture));
                        CurrentScan.RightFoot.Corrections.Add(new Classes.Correction(scanR as Picture));
                    }
                    else if (CurrentAcquisition.Acq_Source == "no-source")
                    {
                        // Both feet show the same placeholder image from the system files folder,
                        // without scaling.
                        var scanL = TDHelper.AddImageToScene(sceneLeft, Path.Combine(PodosatControls.Tools.SystemFilesRoot, "WithoutAcquisition.png"), "FootScan");

                        var scanR = TDHelper.AddImageToScene(sceneRight, Path.Combine(PodosatControls.Tools.SystemFilesRoot, "WithoutAcquisition.png"), "FootScan");

                        // A source that matches none of these names adds no image and no
                        // correction.
                        CurrentScan.LeftFoot.Corrections.Add(new Classes.Correction(scanL as Picture));
                        CurrentScan.RightFoot.Corrections.Add(new Classes.Correction(scanR as Picture));
                    }
                }
            }

            TDHelper.RefreshScene(sceneLeft, true);
            TDHelper.RefreshScene(sceneRight, true);

            CADDisplay();

            // The model area leaves a right margin of 585 and the right panel is hidden, whichever
            // branch ran.
            brdModelContainer.Margin = new Thickness(0, 0, 585, 0);
            brdRight.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Méthode pour ouvrir le projet d'un scan
        /// </summary>
        /// <param name="item">Item contenant les informations sur le scan</param>
        private void OpenScan(Controls.ucScanItem item)
        {
            // OpenProjectFromScan is expected to fill CurrentScan, since the status checks below
            // read it right away.
            string path = item.FolderPath;
            OpenProjectFromScan(path);

            // The status strings are compared exactly. A sent project hides the cancel button, and
            // only a project that is ready to send shows the send button.
            if (CurrentScan.ProjectStatus == "Envoyé") btnAnnuler.Visibility = Visibility.Collapsed;

            if (CurrentScan.ProjectStatus == "Pret à envoyer")
                btnSendProject.Visibility = Visibility.Visible;
            else
                btnSendProject.Visibility = Visibility.Collapsed;

            //si on ouvre une image on reset les boutons d'actions et on reinit l'affichage
            if (CurrentMode == Mode.CAD)
            {
                // In CAD mode the footprint toggle starts on, with Uid set to "on" and its active
                // image shown, while the other toggles start off. The display mode returns to
                // color.
                imgHideFeetprint.Uid = "on";
                imgHideFeetprint.Source = imgHideFeetprint.ActiveSource;
                imgMonochrome.Uid = "";
                imgMonochrome.Source = imgMonochrome.InactveSource;
                imgHideMeasures.Uid = "";
                imgHideMeasures.Source = imgHideMeasures.InactveSource;
                imgHidePInpoints.Uid = "";
                imgHidePInpoints.Source = imgHidePInpoints.InactveSource;
                activeDisplayMode = DisplayMode.Color;

                // A positive-form scan hides the save/reset panel.
                if (CurrentScan != null && CurrentScan.IsPositifForm)
                {
                    grdSaveReinit.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grdSaveReinit.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Outside CAD mode every toggle starts off and the save/reset panel is always
                // shown.
                imgHideFeetprint.Uid = "";
                imgHideFeetprint.Source = imgHideFeetprint.InactveSource;
                imgMonochrome.Uid = "";
                imgMonochrome.Source = imgMonochrome.InactveSource;
                imgHideMeasures.Uid = "";
                imgHideMeasures.Source = imgHideMeasures.InactveSource;
                imgHidePInpoints.Uid = "";
                imgHidePInpoints.Source = imgHidePInpoints.InactveSource;
                activeDisplayMode = DisplayMode.Color;

                grdSaveReinit.Visibility = Visibility.Visible;
            }

            // Opening a scan clears the unsaved-changes flag.
            isDirty = false;
        }


        #endregion

        #endregion
    }
}

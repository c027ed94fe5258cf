/*
 * Handles the height-correction, positive-generation and validation steps of the insole editing
 * control for a left and a right scene pair. The arch, external-arch and heel buttons read the
 * side from the button's Tag into SelectedScene, set the correction slider's type and show the two
 * small preview scenes. SetArchHeight then swaps the selected scene's "warped-base" mesh for a
 * deformed copy and records the new height on the scan. Smoothing and positive generation act on
 * the same scene pair. Validation exports each foot marked "positif", saves the project and
 * detaches the control from its parent panel.
 */
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using IxMilia.Stl;
using Newtonsoft.Json;
using P7DataCenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SourceColor = System.Windows.Media.Color;
using SourceBrushes = System.Windows.Media.Brushes;
using SourceRectangle = System.Windows.Shapes.Rectangle;
using SourcePanel = System.Windows.Controls.Panel;
using PodosatControls;
using W = System.Windows;
using WF = System.Windows.Forms;
using System.Drawing.Drawing2D;
using MoreLinq;

namespace PrideVik.LIB
{
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        #region [ Methode(s) ]

        /// <summary>
        /// Turns on arch-height editing for the side named by the clicked button's Tag. The Tag
        /// must be non-null, and "left" picks the left scene while any other value picks the right.
        /// </summary>
        private void btnActivateArchHeight_Click(object sender, RoutedEventArgs e)
        {
            ClearManipulationEntities();

            // SelectedScene must be set before ReloadLittleScenes and
            // ManageLittleScenesSimulation, because both read it to choose which preview gets the
            // wrapped base and the reverse view.
            SelectedScene = (sender as Button).Tag.ToString();

            csInsoleManipulation.CorrectionType = Controls.CorrectionSlider.CorrectionTypes.ArchHeight;
            ResetSliders();
            ActivateArchModification();
            // Reloading at the arch angle also records currentAngle, so later smoothing reloads
            // the previews from the same direction.
            ReloadLittleScenes(DisplayAngle.Arch);
            // Calls the top-view image handler directly with null event args, so that handler must
            // not read its argument.
            imgTopDisplay_MouseLeftButtonUp(imgTopDisplay, null);
            CleanTorsionEntities();
            brdCustomSlider.Visibility = Visibility.Visible;
            // Runs last, so the reverse insole view is built on previews that were just reloaded.
            ManageLittleScenesSimulation();
        }

        /// <summary>
        /// Clears the filling simulation from both main scenes. It rebuilds the reverse insole view
        /// only in the preview for SelectedScene, using the base thickness as its depth.
        /// nuBaseThickness must hold a value, since its nullable Value is read directly.
        /// </summary>
        private void ManageLittleScenesSimulation()
        {
            ModelCleaner.ClearInsoleFillingSimulation(sceneLeft);
            ModelCleaner.ClearInsoleFillingSimulation(sceneRight);

            HideDeleteImages("left");
            HideDeleteImages("right");

            // Unchecks the insole-view toggle so its state matches the main scenes, whose
            // simulation was just cleared.
            ctgInsoleView.IsChecked = false;

            string fileFolder = PodosatControls.Tools.TreeDRoot + @"3DFiles\Premiers\";

            if (SelectedScene == "left")
            {
                ModelCleaner.ClearInsoleFillingSimulation(sceneLittleLeft);
                SolePremierHelper.SimulateReverseInsoleView(sceneLittleLeft, nuBaseThickness.Value.Value);
            }
            else
            {
                ModelCleaner.ClearInsoleFillingSimulation(sceneLittleRight);
                SolePremierHelper.SimulateReverseInsoleView(sceneLittleRight, nuBaseThickness.Value.Value);
            }

            (sceneLittleLeft.Rendered as DisplayModeSettings).ShowEdges = false;
            (sceneLittleRight.Rendered as DisplayModeSettings).ShowEdges = false;

            // Both previews are fitted with a margin of 40 after the reverse view is added, so the
            // fit covers the new entities.
            sceneLittleLeft.ZoomFit(40);
            sceneLittleRight.ZoomFit(40);

            sceneLittleLeft.Invalidate();
            sceneLittleRight.Invalidate();
        }


        /// <summary>
        /// Applies the slider value as the new arch height of the selected foot. The current warped
        /// base is traced, removed and replaced by a deformed copy. The deformation receives the
        /// previously stored height negated, then the stored height becomes the negated slider
        /// value. Example: a stored -3 and a slider at 5 pass 3 as the old height and store -5, so
        /// the next call passes 5.
        /// </summary>
        private void SetArchHeight()
        {
            // Tags the operation on TorsionHelper as arch height before any mesh changes.
            TorsionHelper.ActiveEffectCode = "arch-height";

            if (SelectedScene == "left")
            {
                double value = csInsoleManipulation.Value;
                // The warped base is identified only by its EntityData string, and the first match
                // is taken.
                var m = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                TraceWarpedBase(m, value, CurrentScan.LeftFoot.ActualArchHeight);
                // The old base is removed before the deformed copy is inserted, so the scene never
                // holds two warped bases.
                sceneLeft.Entities.Remove(m);

                var mesh = CurveHelper.ArchDeformation(sceneLeft, m as Mesh, value, CurveHelper.Foot.Left, -CurrentScan.LeftFoot.ActualArchHeight);

                // The stored height is written only after ArchDeformation, which still needs the
                // old value.
                CurrentScan.LeftFoot.ActualArchHeight = -csInsoleManipulation.Value;

                mesh.ColorMethod = colorMethodType.byEntity;
                // An alpha of 220 out of 255 over Azure gives a slightly translucent base, drawn
                // with its own colour because ColorMethod is byEntity.
                mesh.Color = System.Drawing.Color.FromArgb(220, System.Drawing.Color.Azure);
                mesh.EntityData = "warped-base";
                // Index 0 matters: positive generation and validation treat Entities[0] as the
                // main mesh.
                sceneLeft.Entities.Insert(0, mesh);
                // Regen rebuilds the graphics data of the changed entities before Invalidate asks
                // for a redraw.
                sceneLeft.Entities.Regen();
                sceneLeft.Invalidate();

            }
            else
            {
                double value = csInsoleManipulation.Value;
                var m = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                TraceWarpedBase(m, value, CurrentScan.RightFoot.ActualArchHeight);
                sceneRight.Entities.Remove(m);

                var mesh = CurveHelper.ArchDeformation(sceneRight, m as Mesh, value, CurveHelper.Foot.Right, -CurrentScan.RightFoot.ActualArchHeight);

                CurrentScan.RightFoot.ActualArchHeight = -csInsoleManipulation.Value;

                mesh.ColorMethod = colorMethodType.byEntity;
                mesh.Color = System.Drawing.Color.FromArgb(220, System.Drawing.Color.Azure);
                mesh.EntityData = "warped-base";
                sceneRight.Entities.Insert(0, mesh);
                sceneRight.Entities.Regen();
                sceneRight.Invalidate();
            }

            ReloadLittleScenes(DisplayAngle.Arch);
        }

        /// <summary>
        /// Gives the main scenes a bottom margin of 350 to make room for the previews and stores
        /// the angle for ReloadIfDoubleDisplay. It hands the active scene's wrapped base, with the
        /// project folder, to DoubleDisplayHelper for the preview of the selected side. It then
        /// turns both preview cameras to a fixed orientation for the angle. Top and Bottom leave
        /// the cameras as they are.
        /// </summary>
        private void ReloadLittleScenes(DisplayAngle angle)
        {
            sceneLeft.Margin = new W.Thickness(50, 0, -1, 350);
            sceneRight.Margin = new W.Thickness(0, 0, 0, 350);
            sceneLittleLeft.Visibility = sceneLittleRight.Visibility = Visibility.Visible;
            currentAngle = angle;
            string folder = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);

            DoubleDisplayHelper.SaveAndShowWrappedBase(ActiveScene, SelectedScene == "left" ? sceneLittleLeft : sceneLittleRight, folder);

            switch (angle)
            {
                case DisplayAngle.Arch:
                    // After each fixed rotation, the near and far planes are readjusted so the
                    // model is not clipped from the new direction.
                    sceneLittleLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.04845, 0.999, 0.000353, -0.0790763);
                    sceneLittleLeft.AdjustNearAndFarPlanes();

                    sceneLittleRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.995, 0.106, -0.00596, 0.0121);
                    sceneLittleRight.AdjustNearAndFarPlanes();
                    break;
                case DisplayAngle.ExternalArch:
                    sceneLittleLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.995, 0.106, -0.00596, 0.0121);
                    sceneLittleLeft.AdjustNearAndFarPlanes();

                    sceneLittleRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.1, 0.995, -0.00102, -0.00072);
                    sceneLittleRight.AdjustNearAndFarPlanes();
                    break;
                case DisplayAngle.Heel:
                    sceneLittleLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.681, 0.716, 0.0891, -0.123);
                    sceneLittleLeft.AdjustNearAndFarPlanes();

                    sceneLittleRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.681, 0.716, 0.0891, -0.123);
                    sceneLittleRight.AdjustNearAndFarPlanes();
                    break;
                case DisplayAngle.Top:
                    break;
                case DisplayAngle.Bottom:
                    break;
                default:
                    break;
            }

            sceneLittleRight.Entities.Regen();
            sceneLittleRight.Invalidate();
            sceneLittleRight.InvalidateVisual();

            // A heel view fits with a margin of 150 and the others with 50. Callers that then run
            // ManageLittleScenesSimulation end with a margin of 40 instead.
            if (angle == DisplayAngle.Heel)
                sceneLittleRight.ZoomFit(150);
            else
                sceneLittleRight.ZoomFit(50);

            sceneLittleRight.Refresh();

            sceneLittleLeft.Entities.Regen();
            sceneLittleLeft.Invalidate();
            sceneLittleLeft.InvalidateVisual();

            if (angle == DisplayAngle.Heel)
                sceneLittleLeft.ZoomFit(150);
            else
                sceneLittleLeft.ZoomFit(50);

            sceneLittleLeft.Refresh();
            sceneLittleLeft.Invalidate();
            sceneLittleRight.Invalidate();
        }


        /// <summary>
        /// Heel-height mode follows the arch sequence with the bottom view, but it does not clear
        /// manipulation entities and it sets the slider type after the reset.
        /// </summary>
        private void btnActivateHeelHeight_Click(object sender, RoutedEventArgs e)
        {
            SelectedScene = (sender as Button).Tag.ToString();

            ResetSliders();
            ActivateHeelModification();
            ReloadLittleScenes(DisplayAngle.Heel);
            imgBottomDisplay_MouseLeftButtonUp(imgBottomDisplay, null);
            CleanTorsionEntities();
            csInsoleManipulation.CorrectionType = Controls.CorrectionSlider.CorrectionTypes.HeelHeight;
            brdCustomSlider.Visibility = Visibility.Visible;
            sceneLittleLeft.ZoomFit(40);
            sceneLittleRight.ZoomFit(40);
            ManageLittleScenesSimulation();
        }

        /// <summary>
        /// External-arch mode uses the same order as heel mode, with the top view and the
        /// external-arch camera angle.
        /// </summary>
        private void btnActivateExtarnalArchHeight_Click(object sender, RoutedEventArgs e)
        {
            SelectedScene = (sender as Button).Tag.ToString();

            ResetSliders();
            ActivateExternalArchModification();
            ReloadLittleScenes(DisplayAngle.ExternalArch);
            imgTopDisplay_MouseLeftButtonUp(imgTopDisplay, null);
            CleanTorsionEntities();
            csInsoleManipulation.CorrectionType = Controls.CorrectionSlider.CorrectionTypes.ExternalArchHeight;
            brdCustomSlider.Visibility = Visibility.Visible;
            ManageLittleScenesSimulation();
        }

        /// <summary>
        /// Smooths the selected side with false, the value that distinguishes it from the contour
        /// smoothing below, then reloads visible previews at their last angle. If the insole-view
        /// toggle is on, the simulation is run again so it shows the smoothed mesh.
        /// </summary>
        private void btnSmooth_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedScene == "left")
            {
                SmootLeft(false);
                ReloadIfDoubleDisplay();
            }
            else
            {
                SmootRight(false);
                ReloadIfDoubleDisplay();
            }
            // The reverse views are rebuilt only when both previews already contain a
            // "warped-base" entity. If either lacks one, this step is skipped.
            if (sceneLittleLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base") && sceneLittleRight.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base"))
                ManageLittleScenesSimulation();
            if (ctgInsoleView.IsChecked)
            {
                ActivateInsoleSimulation();
            }
        }

        /// <summary>
        /// Reloads the previews at the recorded angle only while they are visible. Top, Bottom or
        /// any other angle leaves them untouched.
        /// </summary>
        private void ReloadIfDoubleDisplay()
        {
            if (sceneLittleLeft.Visibility == Visibility.Visible)
            {
                if (currentAngle == DisplayAngle.Arch)
                    ReloadLittleScenes(DisplayAngle.Arch);
                else
                if (currentAngle == DisplayAngle.ExternalArch)
                    ReloadLittleScenes(DisplayAngle.ExternalArch);
                else
                if (currentAngle == DisplayAngle.Heel)
                    ReloadLittleScenes(DisplayAngle.Heel);
            }
        }

        /// <summary>
        /// Contour smoothing passes true to the same side-specific smoothing. Unlike btnSmooth, it
        /// does not reload the previews.
        /// </summary>
        private void btnSmoothContour_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedScene == "left")
                SmootLeft(true);
            else
                SmootRight(true);
            if (ctgInsoleView.IsChecked)
            {
                ActivateInsoleSimulation();
            }
        }


        /// <summary>
        /// Only Thermo insoles generate both positives here. Each resulting mesh is then shifted so
        /// its lowest point sits at Z = 0: a BoxMin.Z of -12.5 gives a translation of +12.5. For
        /// other insole types, only the button state is refreshed.
        /// </summary>
        private void btnGeneratePositif_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentInsoleType == InsoleType.Thermo)
            {
                GeneratePositifLeft();
                GeneratepositifRight();

                // Relies on each generated positive being the first entity. The as-cast gives null
                // if that entity is not a Mesh.
                var leftPositif = sceneLeft.Entities[0] as Mesh;
                var rightPositif = sceneRight.Entities[0] as Mesh;

                leftPositif.Translate(0, 0, -leftPositif.BoxMin.Z);
                rightPositif.Translate(0, 0, -rightPositif.BoxMin.Z);
            }
            // Runs for every insole type, so the send and validate buttons always follow each
            // foot's ProcessStatus.
            CheckPositifButtons();
        }


        /// <summary>
        /// Saves the scene state to the project folder, then builds the left insole into
        /// tempFolder, creating that folder if it is absent. Only on success is the foot marked
        /// "positif", the status that CheckPositifButtons and validation read. The edit panels are
        /// hidden afterwards.
        /// </summary>
        private void GenerateInsoleLeft()
        {
            string destionationFolder = tempFolder;
            if (!System.IO.Directory.Exists(destionationFolder))
                System.IO.Directory.CreateDirectory(destionationFolder);

            var folder = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
            SaveSceneBeforeGenerationInsole(folder, true);

            bool succes = InsoleGenarationHelper.CreateInsole(sceneLeft, true, destionationFolder, CurrentScan.LeftFoot.HeelCenter.ToPoint3D(), CurrentScan.LeftFoot.HeelCenter.ToPoint3D());

            if (succes)
                CurrentScan.LeftFoot.ProcessStatus = "positif";

            brdAction.Visibility = Visibility.Collapsed;
            grdActions.Visibility = Visibility.Collapsed;
            brdArchManipulation.Visibility = Visibility.Collapsed;
            grdPieceManipulation.Visibility = Visibility.Collapsed;

            sceneLeft.ZoomFit(100);
            // The rotate handler is called with null args only when neither scene is already in
            // rotate mode.
            if (sceneLeft.ActionMode != actionType.Rotate && sceneRight.ActionMode != actionType.Rotate)
                imgRotate_MouseLeftButtonUp(imgRotate, null);
        }


        /// <summary>
        /// Right-foot counterpart of GenerateInsoleLeft, fitted with a margin of 150 instead of
        /// 100.
        /// </summary>
        private void GenerateInsoleRight()
        {
            string destionationFolder = tempFolder;
            if (!System.IO.Directory.Exists(destionationFolder))
                System.IO.Directory.CreateDirectory(destionationFolder);

            var folder = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
            SaveSceneBeforeGenerationInsole(folder, false);

            bool succes = InsoleGenarationHelper.CreateInsole(sceneRight, false, destionationFolder, CurrentScan.RightFoot.HeelCenter.ToPoint3D(), CurrentScan.RightFoot.HeelCenter.ToPoint3D());

            if (succes)
                CurrentScan.RightFoot.ProcessStatus = "positif";

            brdAction.Visibility = Visibility.Collapsed;
            grdActions.Visibility = Visibility.Collapsed;
            brdArchManipulation.Visibility = Visibility.Collapsed;
            grdPieceManipulation.Visibility = Visibility.Collapsed;

            sceneRight.ZoomFit(150);
            if (sceneLeft.ActionMode != actionType.Rotate && sceneRight.ActionMode != actionType.Rotate)
                imgRotate_MouseLeftButtonUp(imgRotate, null);
        }

        /// <summary>
        /// Send and validate are shown only when both feet are "positif". Every other case,
        /// including one finished foot, hides them. The status test is exact, case-sensitive string
        /// equality, so a null status never matches. Sliders are reset in every case.
        /// </summary>
        private void CheckPositifButtons()
        {
            if (CurrentScan.RightFoot.ProcessStatus == "positif" && CurrentScan.LeftFoot.ProcessStatus == "positif")
            {
                grdSendProject.Visibility = Visibility.Visible;
                btnValidateProject.Visibility = Visibility.Visible;
            }
            else if (CurrentScan.RightFoot.ProcessStatus == "positif")
            {
                grdSendProject.Visibility = Visibility.Collapsed;
                btnValidateProject.Visibility = Visibility.Collapsed;
            }
            else if (CurrentScan.LeftFoot.ProcessStatus == "positif")
            {
                grdSendProject.Visibility = Visibility.Collapsed;
                btnValidateProject.Visibility = Visibility.Collapsed;
            }
            else
            {
                grdSendProject.Visibility = Visibility.Collapsed;
                btnValidateProject.Visibility = Visibility.Collapsed;
            }
            ResetSliders();
        }


        /// <summary>
        /// Hides both foot scans and marks the scan as a positive form. For each non-null foot
        /// marked "positif", it saves an STL, records its path, renders a thumbnail and colours the
        /// first entity yellow. Thermo exports Positif_*.stl smoothed in place, and other types
        /// export Insole_*.stl. Other feet get an empty PositifPath. Any exception goes to
        /// ParseError and leaves the control open.
        /// </summary>
        private void btnValidateProject_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string folder = System.IO.Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
                string positifFolder = System.IO.Path.Combine(folder, "Positifs");
                if (!Directory.Exists(positifFolder))
                    Directory.CreateDirectory(positifFolder);

                // Foot scans are hidden, not removed, before the export and the thumbnail
                // rendering.
                var leftFootScan = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan");
                if (leftFootScan != null)
                {
                    leftFootScan.Visible = false;
                    sceneLeft.Invalidate();
                }
                var rightFootScan = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan");
                if (rightFootScan != null)
                {
                    rightFootScan.Visible = false;
                    sceneRight.Invalidate();
                }

                CurrentScan.IsPositifForm = true;

                if (CurrentScan.LeftFoot != null)
                {
                    if (CurrentScan.LeftFoot.ProcessStatus == "positif")
                    {
                        if (CurrentInsoleType == InsoleType.Thermo)
                        {
                            SaveScene(positifFolder + @"\Positif_Left.stl", sceneLeft);
                            // The same path is used as input and output, so the smoothing
                            // overwrites the exported file.
                            MeshLabHelper.LaplacianSmoothing(positifFolder + @"\Positif_Left.stl", positifFolder + @"\Positif_Left.stl");
                            CurrentScan.LeftFoot.PositifPath = positifFolder + @"\Positif_Left.stl";
                        }
                        else
                        {
                            SaveScene(positifFolder + @"\Insole_Left.stl", sceneLeft);
                            CurrentScan.LeftFoot.PositifPath = positifFolder + @"\Insole_Left.stl";
                        }
                        
                        sceneLeft.SetView(viewType.Trimetric);
                        sceneLeft.ZoomFit(150);

                        // The first entity is taken to be the positive and is selected before the
                        // capture.
                        sceneLeft.Entities[0].Selected = true;
                        sceneLeft.Entities.Regen();
                        sceneLeft.Invalidate();

                        string imgPath = positifFolder + @"\Positif_Left.jpg";
                        if (CurrentInsoleType == InsoleType.Thermo)
                            imgPath = positifFolder + @"\Insole_Left.jpg";
                        // The thumbnail is a quarter of the scene's on-screen size, for example
                        // 800 by 600 becomes 200 by 150. The using block disposes the bitmap after
                        // saving.
                        using (Bitmap image = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)(sceneLeft.ActualWidth / 4), (int)sceneLeft.ActualHeight / 4), true, true))
                        {
                            image.Save(imgPath);
                        };
                        // Recoloured after the capture, so the yellow does not appear in the saved
                        // image.
                        sceneLeft.Entities[0].Color = System.Drawing.Color.Yellow;
                        sceneLeft.Entities[0].ColorMethod = colorMethodType.byEntity;
                        sceneLeft.Entities.Regen();
                        sceneLeft.Invalidate();
                    }
                    else
                        CurrentScan.LeftFoot.PositifPath = "";
                }
                if (CurrentScan.RightFoot != null)
                {
                    if (CurrentScan.RightFoot.ProcessStatus == "positif")
                    {
                        if (CurrentInsoleType == InsoleType.Thermo)
                        {
                            SaveScene(positifFolder + @"\Positif_Right.stl", sceneRight);
                            MeshLabHelper.LaplacianSmoothing(positifFolder + @"\Positif_Right.stl", positifFolder + @"\Positif_Right.stl");
                            CurrentScan.RightFoot.PositifPath = positifFolder + @"\Positif_Right.stl";
                        }
                        else
                        {
                            SaveScene(positifFolder + @"\Insole_Right.stl", sceneRight);
                            CurrentScan.RightFoot.PositifPath = positifFolder + @"\Insole_Right.stl";
                        }
                        sceneRight.SetView(viewType.Trimetric);
                        sceneRight.ZoomFit(150);

                        sceneRight.Entities[0].Selected = true;
                        sceneRight.Entities.Regen();
                        sceneRight.Invalidate();

                        string imgPath = positifFolder + @"\Positif_Right.jpg";
                        if (CurrentInsoleType == InsoleType.Thermo)
                            imgPath = positifFolder + @"\Insole_Right.jpg";
                        using (Bitmap image = sceneRight.RenderToBitmap(new System.Drawing.Size((int)(sceneRight.ActualWidth / 4), (int)sceneRight.ActualHeight / 4), true, true))
                        {
                            image.Save(imgPath);
                        };

                        sceneRight.Entities[0].Color = System.Drawing.Color.Yellow;
                        sceneRight.Entities[0].ColorMethod = colorMethodType.byEntity;
                        sceneRight.Entities.Regen();
                        sceneRight.Invalidate();
                    }
                    else
                        CurrentScan.RightFoot.PositifPath = "";
                }

                brdArchManipulation.Visibility = Visibility.Collapsed;
                grdPieceManipulation.Visibility = Visibility.Collapsed;

                // The project is saved and isDirty cleared before the screen closes, so closing is
                // not treated as leaving unsaved changes. A failed save keeps the screen open.
                if (!SaveProject(true, true)) return;
                isDirty = false;
                // Both scenes return to rotate mode and the send panel is shown before the control
                // removes itself.
                sceneLeft.ActionMode = actionType.Rotate;
                sceneRight.ActionMode = actionType.Rotate;
                grdSendProject.Visibility = Visibility.Visible;
                btnValidateProject.Visibility = Visibility.Collapsed;
                CloseThis();
            }
            catch (Exception exc)
            {
                UserMethods.ParseError(exc, "ValidateProject", true);
            }
        }
        private void brdActif_MouseLeftButtonUp()
        {

        }

        /// <summary>
        /// Asks for confirmation only when an OnBack handler is attached; with none, the click does
        /// nothing. On Yes, the handler receives this control.
        /// </summary>
        private void btnReturnToMeasureMode_Click(object sender, RoutedEventArgs e)
        {
            if (OnBack != null)
            {
                WF.DialogResult result = UserMethods.TorravexMessageBox("Voulez-vous quitter la configruation ?", PodosatControls.Tools.ProductName, true);
                if (result == WF.DialogResult.Yes)
                {
                    OnBack(this);
                }
            }
        }

        /// <summary>
        /// Requires the parent to be a Panel. The control is removed from it first, and only then
        /// is Closed raised if anyone subscribed.
        /// </summary>
        private void CloseThis()
        {
            (Parent as SourcePanel).Children.Remove(this);
            if (Closed != null)
            {
                Closed(this);
            }
        }

        /// <summary>
        /// On confirmation, isDirty is cleared before RestartProject. The measure-type group is
        /// hidden and the top menu is left with no active tab.
        /// </summary>
        private void btnRestartProject_Click(object sender, RoutedEventArgs e)
        {
            if (UserMethods.TorravexMessageBox("Voulez-vous recommencer ?", PodosatControls.Tools.ProductName, true) == WF.DialogResult.Yes)
            {
                isDirty = false;
                RestartProject();

                SetVisibilityOfGroup(measureTypes, false);
                ucTopMenu.ActiveTab = ucTreeDCorrectionMenu.TabName.None;
            }
        }

        /// <summary>
        /// Zooms the scenes of the ucIntegration passed as sender, which need not be this instance.
        /// </summary>
        private void NewScene_OnDocumentReady(object sender)
        {
            (sender as ucIntegration).ZoomScenes();
        }

        /// <summary>
        /// Maps template IDs to form names, with several IDs sharing one: 1, 2 and 11 give
        /// "womancity", and 8 to 10 give "mancity". Any unlisted ID, such as 0 or 5, falls back to
        /// "all".
        /// </summary>
        private string GetFormNameFromID(int templateID)
        {
            switch (templateID)
            {
                case 1:
                case 2:
                case 11: return "womancity";
                case 3: return "womanheigh";
                case 4: return "sport1";
                case 6: return "child";
                case 7: return "shell";
                case 8:
                case 9:
                case 10: return "mancity";
                default: return "all";
            }
        }
        #endregion
    }
}

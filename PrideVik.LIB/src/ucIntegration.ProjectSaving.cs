/*
 * Handles the actions of the insole editing view, which always works on a left scene and a right
 * scene together. It nudges the selected correction, applies slider changes, builds left and right
 * positives and exports them as STL files, prices and saves the workshop project, sends it, stores
 * the scan object, and drives the shared camera and toolbar tools. Most methods share the two
 * scenes, CurrentProject and CurrentScan. SaveProject is the single point that persists the
 * project, and the send handler depends on its result. Tool toggles read the left scene's mode and
 * then set both scenes to match it.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Microsoft.Win32;
using P7DataCenter;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using static PodosatControls.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using PrideVik.LIB.Classes;
using System.Speech.Synthesis;


using PrideVik.LIB.Controls;
using PodosatLogManager;
using PodosatControls.SecondaryControls.Validation;
using Correction = PrideVik.LIB.Classes.Correction;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Rotates the selected correction by a fixed 0.3 degrees (about 0.00524 rad) around the Z
        /// axis. The pivot comes from GetArea's out parameter.
        /// </summary>
        private void imgRotateRightLittle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point3D ptOrigin = null;
                SelectedCorrection.EntityObject.GetArea(out ptOrigin);

                // Rotate mode is held only while the transform runs and is reset to None just
                // after. Regen then rebuilds the entities so the moved correction is drawn in its
                // new place.
                ActiveScene.ActionMode = actionType.Rotate;
                // The "base" correction turns the opposite way, around a point on the X axis at
                // the pivot's X. Every other correction turns around the pivot itself.
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-0.3), Vector3D.AxisZ, new Point3D(ptOrigin.X, 0, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(0.3), Vector3D.AxisZ, ptOrigin);

                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
            }
            catch (Exception ex)
            {


            }
        }

        private void csInsoleManipulation_DragStarted(object sender)
        {

        }

        /// <summary>
        /// Runs when a correction slider is released and dispatches on the slider's own
        /// CorrectionType. The sender must be a CorrectionSlider for this to work.
        /// </summary>
        private void csInsoleManipulation_DragCompleted(object sender)
        {
            switch ((sender as CorrectionSlider).CorrectionType)
            {
                // Only the arch height case skips reloading the small preview scenes.
                case CorrectionSlider.CorrectionTypes.ArchHeight:
                    SetArchHeight();
                    break;
                // The heel height is changed first and the heel preview reloaded afterwards, so
                // the preview shows the new height.
                case CorrectionSlider.CorrectionTypes.HeelHeight:
                    ModifyHeelHeight();
                    ReloadLittleScenes(DisplayAngle.Heel);

                    break;
                case CorrectionSlider.CorrectionTypes.ExternalArchHeight:
                    SetExternalHeight();
                    ReloadLittleScenes(DisplayAngle.ExternalArch);
                    break;
                // HeelTorsion and unknown types change nothing here, but they still reach the
                // simulation refresh below.
                case CorrectionSlider.CorrectionTypes.HeelTorsion:
                    break;
                default:
                    break;
            }

            // Runs after every slider release, whatever the correction type.
            ManageLittleScenesSimulation();
        }

        /// <summary>
        /// Builds the right positive in a fixed order. It saves the sculpted base and milling
        /// pieces, creates the positive, hides the editing panels, switches to rotate mode, and
        /// finally exports the scene as STL.
        /// </summary>
        private void GeneratepositifRight()
        {
            string tempFolderPath = tempFolder;
            // Creates the temporary folder when it is absent, so CreatePositif has somewhere to
            // write.
            if (!Directory.Exists(tempFolderPath)) Directory.CreateDirectory(tempFolderPath);
            string tempresource = Path.Combine(AppointmentsRoot, AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
            //Sauvegarde du bloc de base sculpté sans sa correction


            SaveSceneBeforeGenerationInsole(tempresource, false);


            // The right foot's heel center is passed for both point parameters.
            bool result = PositifHelper.CreatePositif(sceneRight, false, tempFolderPath, CurrentScan.RightFoot.HeelCenter.ToPoint3D(), CurrentScan.RightFoot.HeelCenter.ToPoint3D());//Création du positif avec le bloc sculpté coloré
            // The status becomes "positif" only on success. The panels are hidden and the STL is
            // written either way.
            if (result)
                CurrentScan.RightFoot.ProcessStatus = "positif";
            brdAction.Visibility = System.Windows.Visibility.Collapsed;
            grdActions.Visibility = System.Windows.Visibility.Collapsed;
            brdArchManipulation.Visibility = System.Windows.Visibility.Collapsed;
            grdPieceManipulation.Visibility = System.Windows.Visibility.Collapsed;
            // imgRotate_MouseLeftButtonUp toggles the mode, so it is called only when neither
            // scene is rotating; otherwise the call would switch rotation off. imgRotate is passed
            // as sender because the handler sets that image's active icon.
            if(sceneLeft.ActionMode != actionType.Rotate && sceneRight.ActionMode != actionType.Rotate)
                imgRotate_MouseLeftButtonUp(imgRotate, null);
            sceneRight.ZoomFit(150);
            // Writes the right scene to Right_ToProduce.stl in the project folder.
            SaveScene(Path.Combine(tempresource, "Right_ToProduce.stl"), sceneRight);
        }

        /// <summary>
        /// Mirrors GeneratepositifRight for the left scene and heel center. Only this variant also
        /// hides the validate button and shows the send button.
        /// </summary>
        private void GeneratePositifLeft()
        {
            string tempFolderPath = tempFolder;
            if (!Directory.Exists(tempFolderPath)) Directory.CreateDirectory(tempFolderPath);

            //Sauvegarde du bloc de base sculpté sans sa correction
            string root = Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
            // The pieces are saved before CreatePositif runs, so the files hold the sculpted base
            // without the positive.
            SaveSceneBeforeGenerationInsole(root,true);
            bool result = PositifHelper.CreatePositif(sceneLeft, true, tempFolderPath, CurrentScan.LeftFoot.HeelCenter.ToPoint3D(), CurrentScan.LeftFoot.HeelCenter.ToPoint3D());//Création du positif avec le bloc sculpté coloré
            if (result)
                CurrentScan.LeftFoot.ProcessStatus = "positif";
            brdAction.Visibility = System.Windows.Visibility.Collapsed;
            grdActions.Visibility = System.Windows.Visibility.Collapsed;
            brdArchManipulation.Visibility = System.Windows.Visibility.Collapsed;
            grdPieceManipulation.Visibility = System.Windows.Visibility.Collapsed;
            if (sceneLeft.ActionMode != actionType.Rotate && sceneRight.ActionMode != actionType.Rotate)
                imgRotate_MouseLeftButtonUp(imgRotate, null);
            sceneLeft.ZoomFit(150);
            btnValidateInsoles.Visibility = System.Windows.Visibility.Collapsed;
            btnSendProject.Visibility = System.Windows.Visibility.Visible;
            // Writes the left scene to Left_ToProduce.stl in the same project folder.
            SaveScene(Path.Combine(root, "Left_ToProduce.stl"), sceneLeft);
        }

        /// <summary>
        /// Saves the piece tagged "warped-base" from the chosen scene under root. It also saves the
        /// first entity whose EntityData text starts with "MillingCorrection_", under that same
        /// text; any later matches are not saved.
        /// </summary>
        private void SaveSceneBeforeGenerationInsole(string root, bool left)
        {
            CustomModel sc = left ? sceneLeft : sceneRight;
            DoubleDisplayHelper.SaveSelectedPiece(sc, root, "warped-base");
            
            // EntityData is checked for null before ToString, so untagged entities are skipped.
            Entity enMilling = sc.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection_"));
            if (enMilling != null)
            {
                DoubleDisplayHelper.SaveSelectedPiece(sc, root, enMilling.EntityData.ToString());
            }
        }
        /// <summary>
        /// Works like SaveSceneBeforeGenerationInsole, except the caller chooses the tag of the
        /// first saved piece.
        /// </summary>
        private void SaveScene(string root, bool left,string entityData)
        {
            CustomModel sc =  left?sceneLeft:sceneRight;
            DoubleDisplayHelper.SaveSelectedPiece(sc, root, entityData);

            Entity enMilling = sc.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection_"));
            if (enMilling != null)
            {
                DoubleDisplayHelper.SaveSelectedPiece(sc, root, enMilling.EntityData.ToString());

            }
        }

        private void btnProjectList_Click(object sender, RoutedEventArgs e)
        {
            // Raises OnBack only when a handler is attached.
            if (OnBack != null) OnBack(this);
        }

        /// <summary>Returns false when the save failed.</summary>
        internal bool SaveProject(bool showWaiter = true, bool updatedbyChanged = true)
        {
            // With no current project there is nothing to save, so the call counts as a success.
            if (CurrentProject == null) return true;

            try
            {

                // When showWaiter is true, the project is re-quoted before saving. The quote
                // request lists only pieces that have no deletion date, plus every thermo piece.
                if (showWaiter)
                {
                    decimal vatRate = sc.ReturnVatRate();
                    decimal projPrice = sc.ReturnProjectPrice(new InsoleProject()
                                                                        {
                                                                            ClientAccountNumber = CurrentWorkshopClient.Vers_AccountNumber,
                                                                            FinitionID = CurrentProject.Proj_FinitionID,
                                                                            ModelID = CurrentProject.Proj_ModelID,
                                                                            PatientGender = CurrentPatient.Gender,
                                                                            ProjectType = CurrentProject.Proj_Type,
                                                                            RecouvrementMaterialID = CurrentProject.Proj_RecoverMaterialID,
                                                                            ShoeNumber = (int)CurrentProject.Proj_ShoeNumber,
                                                                            TemplateID = CurrentProject.Proj_MACTemplateID,
                                                                            TemplateMaterialID = CurrentProject.Proj_TemplateMaterialID,
                                                                            ThermoFormingType = CurrentProject.Proj_ThermoFormingType,
                                                                            PieceIDs = CurrentProject.WorkshopProject_Piece.Where(ro => !ro.Prpi_Deleted.HasValue).Select(ro => ro.Prpi_PieceID).ToArray(),
                                                                            BlockID = CurrentProject.Proj_MillingBlockID,
                                                                            BlockFinition = CurrentProject.Proj_MillingBlockDeliveryStatus,
                                                                            ThermoPieceIDs = CurrentProject.WorkshopProject_ThermoPieces.Select(ro => ro.Thpi_PieceID).ToArray()
                                                                        });

                    // A zero or negative quote leaves the stored prices and price texts as they
                    // were. Example: a price of 100 with a VAT rate of 20 shows 100.00 and 120.00
                    // (N2 gives two decimals with the current culture's separators).
                    if (projPrice > 0)
                    {
                        tbHTPrice.Text = string.Format("{0:N2}", projPrice);
                        tbTTCPrice.Text = string.Format("{0:N2}", projPrice + (projPrice * vatRate / 100));
                        // A positive quote also stamps the updater and date, even when
                        // updatedbyChanged is false.
                        CurrentProject.Proj_UpdatedBy = CurrentPrat.Prac_ID;

                        CurrentProject.Proj_UpdatedDate = DateTime.Now;

                        CurrentProject.Proj_Price = projPrice;
                        CurrentProject.Proj_VATIncludedPrice = projPrice + (projPrice * vatRate / 100);
                    }
                }

                // An empty base thickness defaults to 2. The default is written back to the
                // control, so the screen and the saved value agree.
                if (nuBaseThickness.Value == null) nuBaseThickness.Value = 2;

                CurrentProject.Proj_TemplateThickness = Convert.ToDecimal(nuBaseThickness.Value);
                CurrentProject.Proj_Name = txt_ProjectName.Text;

                // The practitioner is set to the current user on every save, whatever
                // updatedbyChanged is.
                CurrentProject.Proj_PractitionerID = CurrentPrat.Prac_ID;

                if (updatedbyChanged)
                {
                    CurrentProject.Proj_UpdatedBy = CurrentPrat.Prac_ID;
                    CurrentProject.Proj_UpdatedDate = DateTime.Now;
                    // The validator's user ID is kept in step with the project's updater.
                    cvValidator.UpdatedUserID = CurrentPrat.Prac_ID;
                }

                 // Everything set above is persisted in this one call. An exception from it or
                 // from the quote reaches the catch and gives false.
                 PodosatDataProvider.SaveWorkshopProject(CurrentProject);

                // Proj_ThermoModelModified is compared with true, so a null value hides the reset
                // link the same way false does.
                if (CurrentProject.Proj_ThermoModelModified == true)
                    tbReinitThermoModel.Visibility = Visibility.Visible;
                else
                    tbReinitThermoModel.Visibility = Visibility.Collapsed;

            }
            catch (Exception ex)
            {

                // Errors are logged without being rethrown; the caller learns of the failure
                // from the result.
                LogManager.ParseError(ex, "SaveProject", false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-quotes the project and updates the price texts and fields in memory only. It neither
        /// stamps the updater nor persists anything; a later SaveProject stores the values.
        /// </summary>
        private void RefreshProjectPrice()
        {
            decimal vatRate = sc.ReturnVatRate();
            // This quote sends the same milling block ID and block finition as SaveProject. This
            // method also stores the price even when it is zero.
            decimal projPrice = sc.ReturnProjectPrice(new InsoleProject()
                                                                {
                                                                    ClientAccountNumber = CurrentWorkshopClient.Vers_AccountNumber,
                                                                    FinitionID = CurrentProject.Proj_FinitionID,
                                                                    ModelID = CurrentProject.Proj_ModelID,
                                                                    PatientGender = CurrentPatient.Gender,
                                                                    ProjectType = CurrentProject.Proj_Type,
                                                                    RecouvrementMaterialID = CurrentProject.Proj_RecoverMaterialID,
                                                                    ShoeNumber = (int)CurrentProject.Proj_ShoeNumber,
                                                                    TemplateID = CurrentProject.Proj_MACTemplateID,
                                                                    TemplateMaterialID = CurrentProject.Proj_TemplateMaterialID,
                                                                    ThermoFormingType = CurrentProject.Proj_ThermoFormingType,
                                                                    PieceIDs = CurrentProject.WorkshopProject_Piece.Where(ro => !ro.Prpi_Deleted.HasValue).Select(ro => ro.Prpi_PieceID).ToArray(),
                                                                    BlockID = CurrentProject.Proj_MillingBlockID,
                                                                    BlockFinition = CurrentProject.Proj_MillingBlockDeliveryStatus,
                                                                    ThermoPieceIDs = CurrentProject.WorkshopProject_ThermoPieces.Select(ro => ro.Thpi_PieceID).ToArray()
                                                                });

            // Prices are shown with two decimals. The VAT-included price is projPrice * (1 +
            // vatRate / 100): for example, 50 at 5.5 gives 52.75.
            tbHTPrice.Text = string.Format("{0:N2}", projPrice);
            tbTTCPrice.Text = string.Format("{0:N2}", projPrice + (projPrice * vatRate / 100));
            CurrentProject.Proj_Price = projPrice;
            CurrentProject.Proj_VATIncludedPrice = projPrice + (projPrice * vatRate / 100);
        }

        /// <summary>
        /// Sends the project. It asks for confirmation, checks the block status for milled insoles,
        /// takes snapshots when needed, marks the project "tosend", saves it, and closes the view
        /// only if the save succeeds.
        /// </summary>
        private void btnSendProject_Click(object sender, RoutedEventArgs e)
        {
            string captionKey;
            // Projects made in-house ("INTERN") get a different confirmation text from all other
            // manufacturing types.
            if (CurrentProject.Proj_ManifacturingType == "INTERN")
                captionKey = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "validate-insole-intern");
            else
                captionKey = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "validate-insole");

            // Any answer other than Yes stops the send before anything changes.
            if (LogManager.TorravexMessageBox(captionKey, ProductName, true) != MessageBoxResult.Yes)
                return;

            // Milled insole types need a block status. It is read from the first child of
            // grdBlockVisualisation, and an empty grid counts as no status.
            if (CurrentInsoleType == InsoleType.ClassicMilled || CurrentInsoleType == InsoleType.MonoblockMilled)
            {
                String status = "";
                if (grdBlockVisualisation.Children.Count > 0) {
                    status = (grdBlockVisualisation.Children[0] as PrideVik.LIB.Controls.ucBlockPresenter).CurrentStatus;
                }
                // With no status, the user is told to pick one and the send stops before the wait
                // indicator appears.
                if (string.IsNullOrEmpty(status))
                {
                    string requiredCaption = PodosatDataProvider.GetCaptionByFamilyAndCode(CurrentLanguage, "messages", "select-block-status");
                    LogManager.TorravexMessageBox(requiredCaption, ProductName, false);
                    return;
                }
            }
            rbiWait.Visibility = Visibility.Visible;
            string root; string resource;
            {
                root = Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
                // When that image is already present, no positive snapshots are rendered.
                // Bitmap.Save needs the Resource_Pictures folder to exist under the project
                // folder.
                if (!File.Exists(Path.Combine(root, @"Resource_Pictures\23.jpg"))) // verifie l'existance de l'image 23 (celle par laquelle se termine la vue)
                {
                    // Each bitmap matches the scene's current on-screen size and is disposed by
                    // its using block once it is saved.
                    using (Bitmap bmpPositifLeft = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight)))
                    {
                        bmpPositifLeft.Save(Path.Combine(root, @"Resource_Pictures\Left_Positif.jpg"));
                    }
                    using (Bitmap bmpPositifRight = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight)))
                    {
                        bmpPositifRight.Save(Path.Combine(root, @"Resource_Pictures\Right_Positif.jpg"));
                    }
                }
                resource = Path.Combine(AppointmentsRoot, "InsoleProjects", CurrentProject.Proj_ID);
            }
            // The previous status is kept so a failed save can put it back. The status is changed
            // before the save so the stored record carries "tosend".
            string previousStatus = CurrentProject.Proj_Status;
            CurrentProject.Proj_Status = "tosend";
            // SaveProject(true) also re-quotes the price. On failure, the status is restored and
            // the wait indicator is hidden.
            if (!SaveProject(true))
            {
                CurrentProject.Proj_Status = previousStatus;
                rbiWait.Visibility = Visibility.Collapsed;
                return;
            }
            // Closed is raised only after a successful save. The wait indicator stays visible on
            // this path.
            if (Closed != null) Closed(this);
        }

        /// <summary>
        /// Serializes CurrentScan with BinaryFormatter to ScanObject.cprn in the scan's root
        /// folder. Errors are passed to UserMethods.ParseError and not rethrown.
        /// </summary>
        private void SaveCurrentScan()
        {
            try
            {
                String scanRoot = CurrentScan.RootPath;

                // Corrections, WarpedBase and ZoneCorrector are cleared on each foot that exists,
                // so they are left out of the file. They are also lost from the in-memory scan
                // after this call.
                if (CurrentScan.LeftFoot != null)
                {
                    CurrentScan.LeftFoot.Corrections = null;
                    CurrentScan.LeftFoot.WarpedBase = null;
                    CurrentScan.LeftFoot.ZoneCorrector = null;
                }

                if (CurrentScan.RightFoot != null)
                {
                    CurrentScan.RightFoot.Corrections = null;
                    CurrentScan.RightFoot.WarpedBase = null;
                    CurrentScan.RightFoot.ZoneCorrector = null;
                }

                // FileMode.Create makes a new file or overwrites an existing one. The path is
                // joined with a literal backslash.
                using (FileStream fs = new FileStream(scanRoot + "\\ScanObject.cprn", FileMode.Create))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, CurrentScan);
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SaveCurrentScan");

            }
        }

        /// <summary>
        /// Resets both scenes to the isometric view, fits them, and redraws them.
        /// </summary>
        private void imgHome_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.SetView(viewType.Isometric);
            sceneRight.SetView(viewType.Isometric);
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Toggles window zoom on both scenes, based only on the left scene's current mode. The
        /// icons are reset first, so only the tool being switched on shows its active source and
        /// the "on" Uid.
        /// </summary>
        private void imgZoomWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetAllToolboxImages();
            if (sceneLeft.ActionMode != actionType.ZoomWindow)
            {
                sceneLeft.ActionMode = actionType.ZoomWindow;
                sceneRight.ActionMode = actionType.ZoomWindow;
                (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
                (sender as CustomImage).Uid = "on";
            }
            else
            {
                // Turning the tool off leaves the icon in the state ResetAllToolboxImages gave it.
                sceneLeft.ActionMode = actionType.None;
                sceneRight.ActionMode = actionType.None;
            }
        }

        /// <summary>
        /// Same toggle pattern as window zoom, for plain zoom.
        /// </summary>
        private void imgZoom_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetAllToolboxImages();
            if (sceneLeft.ActionMode != actionType.Zoom)
            {
                sceneLeft.ActionMode = actionType.Zoom;
                sceneRight.ActionMode = actionType.Zoom;
                (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
                (sender as CustomImage).Uid = "on";
            }
            else
            {
                sceneLeft.ActionMode = actionType.None;
                sceneRight.ActionMode = actionType.None;
            }
        }

        /// <summary>
        /// Same toggle pattern, for panning.
        /// </summary>
        private void imgMove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetAllToolboxImages();
            if (sceneLeft.ActionMode != actionType.Pan)
            {
                sceneLeft.ActionMode = actionType.Pan;
                sceneRight.ActionMode = actionType.Pan;
                (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
                (sender as CustomImage).Uid = "on";
            }
            else
            {
                sceneLeft.ActionMode = actionType.None;
                sceneRight.ActionMode = actionType.None;
            }
        }

        /// <summary>
        /// Same toggle pattern, for rotation. The positive generation methods also call it to
        /// switch rotation on.
        /// </summary>
        private void imgRotate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetAllToolboxImages();
            if (sceneLeft.ActionMode != actionType.Rotate)
            {
                sceneLeft.ActionMode = actionType.Rotate;
                sceneRight.ActionMode = actionType.Rotate;
                (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
                (sender as CustomImage).Uid = "on";
            }
            else
            {
                sceneLeft.ActionMode = actionType.None;
                sceneRight.ActionMode = actionType.None;
            }
        }

        /// <summary>
        /// Refits both scenes without changing their camera direction.
        /// </summary>
        private void imgZoomFit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        private void imgGrids_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each scene's first grid is flipped on its own, so two grids that start out of step
            // stay out of step.
            sceneLeft.ActiveViewport.Grids[0].Visible = !sceneLeft.ActiveViewport.Grids[0].Visible;
            sceneRight.ActiveViewport.Grids[0].Visible = !sceneRight.ActiveViewport.Grids[0].Visible;

            sceneLeft.Invalidate();
            sceneRight.Invalidate();

            // The icon follows the left scene's grid only.
            if (sceneLeft.ActiveViewport.Grids[0].Visible)
            {
                (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
                (sender as CustomImage).Uid = "on";
            }
            else
            {
                (sender as CustomImage).Source = (sender as CustomImage).InactveSource;
                (sender as CustomImage).Uid = null;
            }
        }

        /// <summary>
        /// Despite the top name, both scenes are set to the Front view before fitting.
        /// </summary>
        private void imgTopDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.SetView(viewType.Front);
            sceneRight.SetView(viewType.Front);
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Leaves every interactive mode on both scenes and marks the arrow icon active. Unlike the
        /// toggles, this is unconditional.
        /// </summary>
        private void imgArrow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetAllToolboxImages();
            sceneLeft.ActionMode = actionType.None;
            sceneRight.ActionMode = actionType.None;
            (sender as CustomImage).Source = (sender as CustomImage).ActiveSource;
            (sender as CustomImage).Uid = "on";
        }

        /// <summary>
        /// Gives both cameras the same fixed rotation. AdjustNearAndFarPlanes follows each camera
        /// change so the clipping planes fit the new direction before zooming.
        /// </summary>
        private void imgBottomDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.ActiveViewport.Camera.Rotation = new Quaternion(0.507, -0.493, -0.507, 0.493);
            sceneLeft.AdjustNearAndFarPlanes();
            sceneRight.ActiveViewport.Camera.Rotation = new Quaternion(0.507, -0.493, -0.507, 0.493);
            sceneRight.AdjustNearAndFarPlanes();
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Uses the same rotation as BackViewSingleModel, applied to both scenes, then zooms and
        /// redraws.
        /// </summary>
        private void imbBackDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.681, 0.716, 0.0891, -0.123);
            sceneLeft.AdjustNearAndFarPlanes();
            sceneRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.681, 0.716, 0.0891, -0.123);
            sceneRight.AdjustNearAndFarPlanes();
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Sets the back rotation on one model without zooming or redrawing; the caller does those
        /// steps.
        /// </summary>
        private void BackViewSingleModel(Model model)
        {
            model.ActiveViewport.Camera.Rotation = new Quaternion(-0.681, 0.716, 0.0891, -0.123);
            model.AdjustNearAndFarPlanes();
        }

        /// <summary>
        /// Left and right get different rotations here. The right one is the same rotation the
        /// external view gives the left scene.
        /// </summary>
        private void imgArchDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.04845, 0.999, 0.000353, -0.0790763);
            sceneLeft.AdjustNearAndFarPlanes();
            sceneRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.995, 0.106, -0.00596, 0.0121);
            sceneRight.AdjustNearAndFarPlanes();
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Applies the arch view's rotation for one side only, using the same per-side rotations as
        /// imgArchDisplay_MouseLeftButtonUp, then fits and redraws that scene.
        /// </summary>
        private void SupinationViewSingleModel(Boolean left)
        {
            if (left)
            {
                sceneLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.04845, 0.999, 0.000353, -0.0790763);
                sceneLeft.AdjustNearAndFarPlanes();
                sceneLeft.ZoomFit(150);
                sceneLeft.Invalidate();
            }
            else
            {
                sceneRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.995, 0.106, -0.00596, 0.0121);
                sceneRight.AdjustNearAndFarPlanes();
                sceneRight.ZoomFit(150);
                sceneRight.Invalidate();
            }
        }

        /// <summary>
        /// The left scene takes the rotation the arch view uses for the right scene. The right
        /// scene takes a rotation used nowhere else here.
        /// </summary>
        private void imgExternalDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            sceneLeft.ActiveViewport.Camera.Rotation = new Quaternion(-0.995, 0.106, -0.00596, 0.0121);
            sceneLeft.AdjustNearAndFarPlanes();
            sceneRight.ActiveViewport.Camera.Rotation = new Quaternion(-0.100, 0.995, -0.00102, -0.00072);
            sceneRight.AdjustNearAndFarPlanes();
            sceneLeft.ZoomFit(150);
            sceneRight.ZoomFit(150);
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }
    }
}

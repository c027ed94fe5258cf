/*
 * Handles the integration control's foot-scan import, thermo-base correction undo, drag-and-drop
 * reordering of thermo pieces, vertical stacking of those pieces, and switching panels when a
 * correction-menu tab is activated. The left and right Eyeshot scenes are searched by their
 * EntityData tag strings, such as "thermo-base", "FootScan" and "warped-base", to find the meshes
 * to move or hide. Imported scans are written to a ScanObject.cprn file and then reloaded through
 * LoadScans. Restarting a project clears both scenes and most CurrentProject fields, saves that
 * reset state, and then reruns the control's Loaded handler.
 */
namespace PrideVik.LIB {
    using PrideVik.LIB.Classes;
    using PrideVik.LIB.Controls;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using Newtonsoft.Json;
    using PodosatControls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    
    
    /// <summary>
    /// ucIntegration
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Opens the import overlay with a fresh ucImport rooted at AcquisitionRootPath.
        /// Ui_Validated is the only step that hides the overlay and detaches the importer again.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e) {
            grdImportation.Visibility = Visibility.Visible;
            ucImport ui = new ucImport(AcquisitionRootPath);
            ui.Validated += Ui_Validated;
            brdImportation.Child = ui;
        }
        
        /// <summary>
        /// Runs when the importer reports validation. It closes the overlay first, so the overlay
        /// is gone even if the copy or the save below fails.
        /// </summary>
        private void Ui_Validated(object sender) {
            grdImportation.Visibility = Visibility.Collapsed;
            brdImportation.Child = null;
            try {
                string path = (sender as ucImport).RootPath;
                // File.Copy is called without overwrite, so it throws if left.stl or right.stl
                // already exists in the folder. The catch below then reports the error, and the
                // scan object is not written.
                System.IO.File.Copy((sender as ucImport).LeftFootPath, $"{path}\\left.stl");
                System.IO.File.Copy((sender as ucImport).RightFootPath, $"{path}\\right.stl");
                ScanResult scan = new ScanResult();
                scan.ShoeSize = (sender as ucImport).ShoeSize.ToString();
                scan.Date = DateTime.Now;
                scan.RootPath = path;
                scan.LeftFoot = new FootScan();
                // The .jpg paths are only recorded in the scan object. Nothing in this method
                // copies an image to those paths.
                scan.LeftFoot.StlPath = $"{path}\\left.stl";
                scan.LeftFoot.MeasuredImagePath = $"{path}\\left.jpg";
                scan.RightFoot = new FootScan();
                scan.RightFoot.StlPath = $"{path}\\right.stl";
                scan.RightFoot.MeasuredImagePath = $"{path}\\right.jpg";
                scan.LeftFoot.ShoeSize = (sender as ucImport).ShoeSize;
                scan.RightFoot.ShoeSize = (sender as ucImport).ShoeSize;
                // FileMode.Create replaces any existing ScanObject.cprn, so each import keeps only
                // the last scan object in that folder. LoadScans runs only after the stream is
                // closed by the using block.
                using (FileStream file = new FileStream($"{path}\\ScanObject.cprn", FileMode.Create)) {
                    BinaryFormatter binFormServer = new BinaryFormatter();
                    binFormServer.Serialize(file, scan);
                }
                LoadScans();
            }
            catch (Exception ex) {
                // Every failure from the copies, the serialization or LoadScans ends up here and
                // is reported under the "Import" context.
                UserMethods.ParseError(ex, "Import", true);
            }
        }
        
        /// <summary>
        /// Moves each foot's first entity and its correction entity back by the correction's
        /// rotation and X/Y offset. If the left scene has no "thermo-base" entity, nothing is
        /// moved. A right foot with none leaves rightBase null, and the code may then throw.
        /// </summary>
        private void btnSaveThermoBase_Click(object sender, RoutedEventArgs e) {
            devDept.Eyeshot.Entities.Entity leftBase = this.sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base");
            if (leftBase == null)
                return;
            // A saved correction is matched by its Code against the base's tag. When none matches,
            // a new Correction is built from the base mesh itself.
            Correction correction = this.CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == leftBase.EntityData.ToString());
            if (correction == null)
                correction = new Correction(leftBase as devDept.Eyeshot.Entities.Mesh);
            devDept.Geometry.Point3D pivotPoint;
            // The pivot for the scene's first entity depends on its type. A Picture and a Mesh
            // each use their own GetPivotPoint overload, and any other entity type reaches the
            // Mesh overload as null.
            if (this.sceneLeft.Entities[0] is Picture)
                pivotPoint = Correction.GetPivotPoint(this.sceneLeft.Entities[0] as Picture);
            else pivotPoint = Correction.GetPivotPoint(this.sceneLeft.Entities[0] as Mesh);
            // Undoes the stored correction by rotating by minus DeltaRotation degrees about Z,
            // then translating by minus DeltaX and DeltaY. For example, DeltaRotation 90 and
            // DeltaX 10 give a rotation of -π/2 followed by a shift of -10 in X.
            this.sceneLeft.Entities[0].Rotate(-devDept.Geometry.Utility.DegToRad(correction.DeltaRotation), this.xyzPlane.AxisZ, pivotPoint);
            this.sceneLeft.Entities[0].Translate(-correction.DeltaX, -correction.DeltaY, 0);
            // The correction's own entity turns about its stored PivotPoint, not the pivot
            // computed for Entities[0], so the two entities can rotate about different points.
            correction.EntityObject.Rotate(-devDept.Geometry.Utility.DegToRad(correction.DeltaRotation), this.xyzPlane.AxisZ, correction.PivotPoint);
            correction.EntityObject.Translate(-correction.DeltaX, -correction.DeltaY, 0);

            devDept.Eyeshot.Entities.Entity rightBase = this.sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base");
            // The right foot's correction is looked up with the code of leftBase.
            correction = this.CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == leftBase.EntityData.ToString());
            if (correction == null)
                correction = new Correction(rightBase as devDept.Eyeshot.Entities.Mesh);
            if (this.sceneRight.Entities[0] is Picture)
                pivotPoint = Correction.GetPivotPoint(this.sceneRight.Entities[0] as Picture);
            else pivotPoint = Correction.GetPivotPoint(this.sceneRight.Entities[0] as Mesh);
            this.sceneRight.Entities[0].Rotate(-devDept.Geometry.Utility.DegToRad(correction.DeltaRotation), this.xyzPlane.AxisZ, pivotPoint);
            this.sceneRight.Entities[0].Translate(-correction.DeltaX, -correction.DeltaY, 0);
            correction.EntityObject.Rotate(-devDept.Geometry.Utility.DegToRad(correction.DeltaRotation), this.xyzPlane.AxisZ, correction.PivotPoint);
            correction.EntityObject.Translate(-correction.DeltaX, -correction.DeltaY, 0);

            // Regen must run after the transforms so the meshes rebuild their graphics, and
            // Invalidate then asks for a redraw.
            this.sceneLeft.Entities.Regen();
            this.sceneRight.Entities.Regen();
            this.sceneLeft.Invalidate();
            this.sceneRight.Invalidate();
            // After the undo, the menu is enabled and the UI switches to the Elements tab.
            this.ucTopMenu.ActivateMenu = true;
            this.ucTopMenu.ActiveTab = ucTreeDCorrectionMenu.TabName.Elements;
            this.ShowElementsPage(true);
        }

        /// <summary>
        /// Reorders a right-foot piece inside its own panel. A dragged piece whose Left flag is set
        /// is ignored here.
        /// </summary>
        private void spRightPieceContainer_Drop(object sender, DragEventArgs e) {
            if (!e.Handled) {
                StackPanel stackPanel = (StackPanel)sender;
                UIElement dataImag = (UIElement)e.Data.GetData("Object");
                if (stackPanel != null && dataImag != null) {
                    // The cast throws if the dragged element's visual parent is not a StackPanel.
                    StackPanel parent = (StackPanel)VisualTreeHelper.GetParent(dataImag);
                    if (parent != null) {
                        ucLittlePiecePresenter piece = (ucLittlePiecePresenter)dataImag;
                        if (!piece.Left) {
                            System.Windows.Point position = e.GetPosition(parent);
                            double pieceSize = piece.Height + piece.Margin.Top + piece.Margin.Bottom;
                            // The target slot is the drop height divided by one piece's full
                            // height, rounded half away from zero. For example, Height 40 with
                            // margins of 5 and 5 gives 50, so a drop at Y=125 gives 2.5, which
                            // rounds to slot 3.
                            double calcul = Math.Round((position.Y / pieceSize), 0, MidpointRounding.AwayFromZero);
                            if (calcul < 0) calcul = 0;
                            // The slot is clamped against the child count before removal. With 4
                            // children the limit is 3, and after removal 3 children remain, so
                            // inserting at 3 appends the piece at the end.
                            if (calcul > parent.Children.Count - 1) calcul = parent.Children.Count - 1;
                            parent.Children.Remove(piece);
                            parent.Children.Insert((int)calcul, piece);
                            e.Effects = DragDropEffects.Copy;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirror of the right-panel handler. It moves only pieces whose Left flag is set, and it
        /// uses the same slot arithmetic and clamping.
        /// </summary>
        private void spLeftPieceContainer_Drop(object sender, DragEventArgs e) {
            if (!e.Handled) {
                StackPanel stackPanel = (StackPanel)sender;
                UIElement dataImag = (UIElement)e.Data.GetData("Object");
                if (stackPanel != null && dataImag != null) {
                    StackPanel parent = (StackPanel)VisualTreeHelper.GetParent(dataImag);
                    if (parent != null) {
                        ucLittlePiecePresenter piece = (ucLittlePiecePresenter)dataImag;
                        if (piece.Left) {
                            System.Windows.Point position = e.GetPosition(parent);
                            double pieceSize = piece.Height + piece.Margin.Top + piece.Margin.Bottom;
                            double calcul = Math.Round((position.Y / pieceSize), 0, MidpointRounding.AwayFromZero);
                            if (calcul < 0) calcul = 0;
                            if (calcul > parent.Children.Count - 1) calcul = parent.Children.Count - 1;
                            parent.Children.Remove(piece);
                            parent.Children.Insert((int)calcul, piece);
                            e.Effects = DragDropEffects.Copy;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Marks both feet's ProcessStatus as "positif", hides their scan meshes, and switches both
        /// scenes to pick selection while the thermo send controls appear.
        /// </summary>
        private void btnValidateThermoModel_Click(object sender, RoutedEventArgs e) {
            try {
                this.CurrentScan.RightFoot.ProcessStatus = "positif";
                this.CurrentScan.LeftFoot.ProcessStatus = "positif";
                // If either scene has no "FootScan" entity, the Visible assignment throws. The
                // catch then reports the error, and the panels below are not shown.
                devDept.Eyeshot.Entities.Entity leftFoot = this.sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == ("FootScan"));
                devDept.Eyeshot.Entities.Entity rightFoot = this.sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == ("FootScan"));
                leftFoot.Visible = false;
                rightFoot.Visible = false;

                this.spIconContainer.Visibility = Visibility.Visible;
                this.brdSendThermo.Visibility = Visibility.Visible;
                this.sceneRight.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;
                this.sceneLeft.ActionMode = devDept.Eyeshot.actionType.SelectVisibleByPick;

                this.sceneLeft.Entities.Regen();
                this.sceneLeft.Invalidate();
                this.sceneRight.Entities.Regen();
                this.sceneRight.Invalidate();
                this.btnValidateProject.Visibility = Visibility.Visible;
            }
            catch (Exception ex) {
                PrideVik.LIB.Classes.UserMethods.ParseError(ex, "ValidateThermoModel", true);
            }
        }
        
        /// <summary>
        /// Drops every piece listed in the panel so that its lowest point sits at Z=0. Each panel
        /// child must be a ucLittlePiecePresenter, otherwise reading Code on the null result
        /// throws.
        /// </summary>
        private void ResetThermoPieces(CustomModel model, StackPanel spPanel) {
            var thermoBase = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base");
            List<string> pieceCodes = new List<string>();
            foreach (var item in spPanel.Children) {
                pieceCodes.Add((item as ucLittlePiecePresenter).Code);
            }
            var leftEntities = model.Entities.Where(ro => ro.EntityData != null && pieceCodes.Contains(ro.EntityData.ToString())).ToList();
            foreach (var item in leftEntities) {
                // Translating by minus BoxMin.Z puts the bounding-box bottom at zero. For example,
                // BoxMin.Z of 7 gives a translation of -7.
                item.Translate(0, 0, -item.BoxMin.Z);
            }
        }
        
        /// <summary>
        /// Returns the project to its initial state. The order matters: the saved .eye scene files
        /// and both scenes are cleared, the CurrentProject fields are reset, the reset state is
        /// saved, the undo history is cleared, and only then is the Loaded handler rerun.
        /// </summary>
        public void RestartProject() {
            this.dontLoadScans = false;
            // File.Delete does not throw when the file is absent, so a project never saved to .eye
            // still restarts.
            System.IO.File.Delete($"{this.projectPath}\\Left.eye");
            System.IO.File.Delete($"{this.projectPath}\\Right.eye");
            PrideVik.LIB.Classes.ModelCleaner.CleanTotal(this.sceneLeft);
            PrideVik.LIB.Classes.ModelCleaner.CleanTotal(this.sceneRight);
            HideDeleteImages("left");
            HideDeleteImages("right");
            this.nuBaseThickness.IsEnabled = true;
            this.grdSelectedModelPresenter.Children.Clear();
            this.ucTopMenu.Visibility = Visibility.Visible;
            this.grdFormSelection.Visibility = Visibility.Visible;
            this.grdRecap.Visibility = Visibility.Collapsed;
            this.grdSendProject.Visibility = Visibility.Collapsed;
            this.sceneLeft.Rendered.ShowEdges = true;
            this.sceneRight.Rendered.ShowEdges = true;
            this.spFormes.Children.Clear();
            this.CurrentProject.Proj_RecoverComment = string.Empty;
            this.CurrentProject.Proj_BlockComment = string.Empty;
            this.CurrentProject.Proj_TemplateComment = string.Empty;
            this.CurrentProject.WorkshopProject_Piece.Clear();
            this.CurrentProject.WorkshopProject_ThermoPieces.Clear();
            this.CurrentProject.Proj_MACTemplateID = null;
            this.CurrentProject.Proj_SubTemplateID = null;
            this.CurrentProject.Proj_TemplateMaterialID = null;
            this.CurrentProject.Proj_RecoverMaterialID = null;
            this.CurrentProject.Proj_ModelID = null;
            this.CurrentProject.Proj_ModelName = null;
            this.CurrentProject.Proj_MillingBlockName = null;
            this.CurrentProject.Proj_MillingBlockID = null;
            this.CurrentProject.Proj_MillingBlockImageName = null;
            this.CurrentProject.Proj_ConfigurateurSemellesConfigID = null;
            this.CurrentProject.Proj_FinitionID = null;
            this.CurrentProject.Proj_FormID = null;
            this.CurrentProject.Proj_LeftTemplateOrder = null;
            // Both base hardness values go back to "medium", and the text boxes take the medium
            // button's display text to match.
            this.CurrentProject.Proj_LeftBaseHardness = "medium";
            this.CurrentProject.Proj_RightBaseHardness = "medium";
            this.CurrentProject.Proj_MillingBlockDeliveryStatus = null;
            this.CurrentProject.Proj_Recover = null;
            this.CurrentProject.Proj_TemplateSurface = null;
            this.CurrentProject.Proj_TemplateThickness = null;
            this.CurrentProject.Proj_ThermoFormingType = null;
            this.CurrentProject.Proj_VelcroBand = null;
            // The shoe size is taken again from the current patient's record, not from the
            // previous project.
            this.nuShoeSize.Value = PodosatControls.Tools.CurrentPatient.ShoeSize;
            this.tbLeftBaseHardness.Text = btnMediumLeft.DisplayText;
            this.tbRightBaseHardness.Text = btnMediumLeft.DisplayText;
            // The save runs after every field is reset, so the stored project matches the cleared
            // UI.
            this.SaveProject(true, true);
            this.SaveProjectToDisk(false);
            this.spLeftUndoList.Children.Clear();
            this.spRightUndoList.Children.Clear();
            this.undoHelper.LeftModifications.Clear();
            this.undoHelper.RightModifications.Clear();
            UpdateButtonColors();
            // Rerunning the Loaded handler with null event args rebuilds the control.
            // dontLoadScans was cleared at the top before this call.
            this.ucIntegrator_Loaded(this, null);
        }
        
        /// <summary>
        /// Stacks the panel's pieces on top of the thermo base in panel order. A piece rises only
        /// by the heights of earlier pieces that TouchingThermoPieces lists as touching it.
        /// </summary>
        private void ArrangeThermoPieces(CustomModel model, StackPanel spPanel) {
            var thermoBase = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base");
            List<string> leftPieceCodes = new List<string>();
            foreach (var item in spPanel.Children) {
                leftPieceCodes.Add((item as ucLittlePiecePresenter).Code);
            }
            var entities = model.Entities.Where(ro => ro.EntityData != null && leftPieceCodes.Contains(ro.EntityData.ToString())).ToList();
            foreach (var item in leftPieceCodes) {
                // Throws when a panel code has no matching mesh in the model. If a code appears
                // twice in the panel, IndexOf returns its first position for both entries.
                var entity = entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == item) as Mesh;
                // The first piece is lifted by the gap between its bottom and the base top. For
                // example, a base top at 5 and a piece bottom at -2 give a lift of 7, so the
                // bottom lands at 5.
                if (leftPieceCodes.IndexOf(item) == 0)
                    entity.Translate(0, 0, Math.Abs(entity.BoxMin.Z - thermoBase.BoxMax.Z));
                else {
                    double z = thermoBase.BoxMax.Z;
                    for (int i = 0; i < leftPieceCodes.IndexOf(item); i++) {
                        var interPiece = leftPieceCodes[i];
                        var interEntity = entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == interPiece);
                        // A touching pair counts in either key/value order. Earlier pieces that do
                        // not touch this one add no height, so this piece can share their level.
                        if (PrideVik.LIB.Classes.Tools.TouchingThermoPieces.Any(ro => ro.Key == item && ro.Value == interPiece || ro.Key == interPiece && ro.Value == item))
                            z += interEntity.BoxMax.Z - interEntity.BoxMin.Z;
                    }
                    // The translation uses the absolute gap, so the piece always moves up. For
                    // example, a base top at 5 plus a touching piece 3 high gives z=8, and a piece
                    // with its bottom at 0 rises by 8.
                    entity.Translate(0, 0, Math.Abs(entity.BoxMin.Z - z));
                }
            }
            model.Entities.Regen();
            model.Invalidate();
        }
        
        private void btnRestartThermoModel_Click(object sender, RoutedEventArgs e) {
            this.RestartProject();
        }
        
        private void btnSendThermoModel_Click(object sender, RoutedEventArgs e) {
            // Sending reuses the project validation handler, with the validate button as sender
            // and null event args.
            this.btnValidateProject_Click(this.btnValidateProject, null);
        }
        
        /// <summary>
        /// Reacts to a tab change in the correction menu by hiding every work panel and then
        /// showing the one that belongs to the active tab.
        /// </summary>
        private void ucTreeDCorrectionMenu_Activated(object sender) {
            this.brdThermoModel.Visibility = Visibility.Collapsed;
            // For the monobloc and Invalid insole types, the tabs are blocked until a warped base
            // or a thermo base exists. The menu is forced back to None and only the form selection
            // is shown.
            if ((this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.MonoblockMilled || this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.Invalid || this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.MonoblockPrinted) && (!this.HasWrappedBase && !this.HasThermoBase)) {
                (sender as ucTreeDCorrectionMenu).ActiveTab = ucTreeDCorrectionMenu.TabName.None;
                this.ShowForm();
                this.CleanTorsionEntities();
            }
            else {
                this.brdArchManipulation.Visibility = Visibility.Collapsed;
                this.grdPieceManipulation.Visibility = Visibility.Collapsed;
                this.grdRecap.Visibility = Visibility.Collapsed;
                this.grdBlock.Visibility = Visibility.Collapsed;
                this.grdModels.Visibility = Visibility.Collapsed;
                this.grdElements.Visibility = Visibility.Collapsed;
                this.grdRecover.Visibility = Visibility.Collapsed;
                this.grdThermoModels.Visibility = Visibility.Collapsed;
                switch ((sender as ucTreeDCorrectionMenu).ActiveTab) {
                    case ucTreeDCorrectionMenu.TabName.None:
                        this.CleanTorsionEntities();
                        break;
                    case ucTreeDCorrectionMenu.TabName.Template:
                        this.ShowForm();
                        this.CleanTorsionEntities();
                        break;
                    case ucTreeDCorrectionMenu.TabName.Correction:
                        this.brdArchManipulation.Visibility = Visibility.Visible;
                        break;
                    case ucTreeDCorrectionMenu.TabName.Recap:
                        this.InitRecapPage();
                        break;
                    case ucTreeDCorrectionMenu.TabName.Elements:
                        this.ShowElementsPage(true);
                        break;
                    case ucTreeDCorrectionMenu.TabName.Models:
                        // For those same three insole types, the model templates load only once
                        // the left scene holds a "warped-base" mesh. Other insole types load them
                        // at once.
                        if ((this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.MonoblockMilled || this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.Invalid || this.CurrentInsoleType == PrideVik.LIB.ucIntegration.InsoleType.MonoblockPrinted)) {
                            if (this.sceneLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base")) {
                                this.LoadWorkshopProjectTemplates();
                            }
                        }
                        else {
                            this.LoadWorkshopProjectTemplates();
                        }
                        break;
                    case ucTreeDCorrectionMenu.TabName.Block:
                        this.grdBlock.Visibility = Visibility.Visible;
                        this.grdBlock.Children.Clear();
                        // The block and recover selectors are created anew each time their tab is
                        // opened, so they replace any earlier instance in the grid.
                        ucBlockSelector block = new ucBlockSelector(this);
                        this.grdBlock.Children.Add(block);
                        this.CleanTorsionEntities();
                        break;
                    case ucTreeDCorrectionMenu.TabName.Recover:
                        this.grdRecover.Visibility = Visibility.Visible;
                        this.grdRecover.Children.Clear();
                        TreeDRecoverSelector recover = new TreeDRecoverSelector(this);
                        this.grdRecover.Children.Add(recover);
                        this.CleanTorsionEntities();
                        break;
                    case ucTreeDCorrectionMenu.TabName.ThermoModel:
                        this.grdThermoModels.Visibility = Visibility.Visible;
                        this.brdThermoModel.Visibility = Visibility.Visible;
                        // LoadThermoModels("all") runs only for the Thermo insole type, while
                        // LoadThermoModel runs for every type that reaches this tab.
                        if (this.CurrentInsoleType == ucIntegration.InsoleType.Thermo) this.LoadThermoModels("all");
                        this.LoadThermoModel();
                        this.ClearManipulationEntities();
                        break;
                }
                // grdRecap was collapsed before the switch, so this flag is true only if a case,
                // such as InitRecapPage, made the recap visible again.
                this.SaveProjectToDisk(this.grdRecap.Visibility == Visibility.Visible);
            }
        }
    }
}

/*
 * Handles the editing events of the integration control for hollowing, foot-scan and grid display,
 * the insole simulation, hardness choices and the list of thermo pieces for each foot. Most
 * handlers change entities in the left and right scenes or the current project, then redraw the
 * scene or save the project, usually with SaveProject. The hollowing buttons find a mesh by the
 * text of its EntityData tag and rescale it to a typed depth. Adding, reinitialising or reordering
 * thermo pieces updates CurrentProject.WorkshopProject_ThermoPieces, then saves and reloads the
 * thermo model. The left and right piece lists share one set of drag fields: _isDown, _isDragging,
 * _startPoint and _realDragSource.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using P7DataCenter;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls;

namespace PrideVik.LIB
{
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {

        #region PrideVik methods

        /// <summary>
        /// Puts the caret after the last character when the box gets focus, so typing continues the
        /// existing value.
        /// </summary>
        private void txtHollowingDepth_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
        }
        private void txtTorsion_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;

        }

        /// <summary>
        /// Removes the hollowing mesh, hides its options panel and clears the manipulation helpers
        /// from the active scene.
        /// </summary>
        private void btnRemoveHollowing_Click(object sender, RoutedEventArgs e)
        {
            RemoveHollowing();
        }
        private void RemoveHollowing()
        {
            // Matches either hollowing tag exactly. Only the first match is removed, so a scene
            // holding two hollowing meshes keeps the second one.
            var ent = ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "MillingCorrection_Hollowing" || ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing"));
            var entList = ActiveScene.Entities.Where(ro => ro.EntityData != null && (ro.EntityData.ToString() == "MillingCorrection_Hollowing" || ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing")).ToList();

            if (ent != null)
            {
                ActiveScene.Entities.Remove(ent);
            }
            brdHollowingOptions.Visibility = Visibility.Collapsed;
            // The entities are regenerated and the scene is invalidated so that the removal shows
            // on screen at once.
            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
            ModelCleaner.ClearManipulationEntities(ActiveScene);
            HideDeleteImages(SelectedScene);
        }
        /// <summary>
        /// Chooses the scaling variant by tag. If any entity is tagged
        /// "MillingCorrection_Hollowing_no_smoothing", that mesh is scaled; otherwise
        /// ApplyHollowing uses the first entity whose tag starts with the hollowing prefix.
        /// </summary>
        private void btnApplyHollowing_Click(object sender, RoutedEventArgs e)
        {
            var hasUnsmoothedHollowing = ActiveScene.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing");
            if (hasUnsmoothedHollowing == true)
                ApplyHollowingWithoutSmoothing();
            else
                ApplyHollowing();
            // After scaling, the manipulation helpers are cleared and the options panel is hidden,
            // leaving only the resized mesh.
            ModelCleaner.ClearManipulationEntities(ActiveScene);
            brdHollowingOptions.Visibility = Visibility.Collapsed;
            HideDeleteImages(SelectedScene);
        }

        /// <summary>
        /// Scales the hollowing mesh along Z only, so that its height equals the depth typed in
        /// txtHollowingDepth. A hollowing Mesh must be present in ActiveScene.
        /// </summary>
        private void ApplyHollowing()
        {
            // StartsWith accepts both "MillingCorrection_Hollowing" and
            // "MillingCorrection_Hollowing_no_smoothing". The caller only reaches this method when
            // no entity carries the second tag.
            var ent = (ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection_Hollowing")) as Mesh);
            // Both '.' and ',' are turned into the current culture's decimal separator before
            // parsing. For example, "2.5" becomes "2,5" under a comma culture and parses as 2.5.
            // Empty or non-numeric text makes double.Parse throw.
            double newScaleZ = double.Parse(txtHollowingDepth.Text.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            // The pivot's Z is BoxMin.Z, so the bottom plane of the box stays at the same height
            // while the mesh grows or shrinks upward.
            devDept.Geometry.Point3D nwPoint3d = new devDept.Geometry.Point3D((ent.BoxMax.X - ent.BoxMin.X) / 2, (ent.BoxMax.Y - ent.BoxMin.Y) / 2, ent.BoxMin.Z);
            // The factor is the target depth divided by the current height. For example, a depth
            // of 4 on a mesh 8 high gives 0.5, and the mesh ends 4 high. X and Y are scaled by 1,
            // so they keep their size.
            double scale2 = (newScaleZ / ent.BoxSize.Z);
            ent.Scale(
                         nwPoint3d,
                         1,
                         1,
                         scale2
                     );
            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }
        /// <summary>
        /// Same scaling as ApplyHollowing, but it only looks at the mesh whose tag is exactly the
        /// "no_smoothing" one.
        /// </summary>
        private void ApplyHollowingWithoutSmoothing()
        {
            var ent = (ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing") as Mesh);
            double newScaleZ = double.Parse(txtHollowingDepth.Text.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            devDept.Geometry.Point3D nwPoint3d = new devDept.Geometry.Point3D((ent.BoxMax.X - ent.BoxMin.X) / 2, (ent.BoxMax.Y - ent.BoxMin.Y) / 2, ent.BoxMin.Z);
            double scale2 = (newScaleZ / ent.BoxSize.Z);
            ent.Scale(
                         nwPoint3d,
                         1,
                         1,
                         scale2
                     );
            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        /// <summary>
        /// Reports whether any entity in the left or right scene carries EntityData text equal to
        /// code. The comparison is exact and case-sensitive.
        /// </summary>
        public bool HasHollowing(bool left, string code)
        {
            if (left == true)
            {
                return sceneLeft.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == code);
            }
            else
            {
                return sceneRight.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == code);
            }
        }
        private void btnFeetPrint1_Click(object sender)
        {
            ShowHideFeet();
        }

        /// <summary>
        /// Deselects every entity in both scenes.
        /// </summary>
        private void btnTracedMode1_Click(object sender)
        {
            sceneLeft.Entities.ForEach(ro => ro.Selected = false);
            sceneRight.Entities.ForEach(ro => ro.Selected = false);
        }

        private void btnGrids1_Click(object sender)
        {
            ShowHideGrid();
        }
        /// <summary>
        /// Shows or hides the entities named "FootScan" in both scenes, following the button's On
        /// state. Acquisition2D decides whether the 2D or the 3D helper is used.
        /// </summary>
        private void ShowHideFeet()
        {
            if (Acquisition2D == false)
            {
                TorravexStlHelper.ShowHideEntity3D("FootScan", sceneLeft, btnFeetPrint1.On);
                TorravexStlHelper.ShowHideEntity3D("FootScan", sceneRight, btnFeetPrint1.On);
            }
            else
            {
                TorravexStlHelper.ShowHideEntity2D("FootScan", sceneLeft, btnFeetPrint1.On);
                TorravexStlHelper.ShowHideEntity2D("FootScan", sceneRight, btnFeetPrint1.On);
            }
        }
        /// <summary>
        /// Only the first grid of each active viewport is toggled. Invalidate redraws both scenes
        /// so the change appears.
        /// </summary>
        private void ShowHideGrid()
        {
            sceneLeft.ActiveViewport.Grids[0].Visible = btnGrids1.On;
            sceneRight.ActiveViewport.Grids[0].Visible = btnGrids1.On;
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        /// <summary>
        /// The check state decides which path runs: checked starts the simulation, unchecked
        /// removes it.
        /// </summary>
        private void ctgInsoleView_Click()
        {
            if (ctgInsoleView.IsChecked)
            {
                ActivateInsoleSimulation();
            }
            else
            {
                ClearInsoleDisplay();
            }
        }

        /// <summary>
        /// Removes the filling simulation and images from both feet and turns edge display back on,
        /// which undoes what ActivateInsoleSimulation switched off.
        /// </summary>
        private void ClearInsoleDisplay()
        {
            ModelCleaner.ClearInsoleFillingSimulation(sceneLeft);
            ModelCleaner.ClearInsoleFillingSimulation(sceneRight);
            HideDeleteImages("left");
            HideDeleteImages("right");
            sceneLeft.Rendered.ShowEdges = true;
            sceneRight.Rendered.ShowEdges = true;
        }
        /// <summary>
        /// Yes and No act as a pair. Choosing one turns the other off, stores the choice on the
        /// project and saves right away.
        /// </summary>
        private void btnYes_Click(object sender)
        {
            CurrentProject.Proj_SendPositifsToClient = true;
            btnNo.On = false;
            SaveProject(true, true);
        }

        private void btnNo_Click(object sender)
        {
            CurrentProject.Proj_SendPositifsToClient = false;
            btnYes.On = false;
            SaveProject(true, true);
        }
        /// <summary>
        /// Any earlier simulation and its images are cleared before a new one is built, so repeated
        /// activation starts from a cleared scene.
        /// </summary>
        private void ActivateInsoleSimulation()
        {
            ModelCleaner.ClearInsoleFillingSimulation(sceneLeft);
            ModelCleaner.ClearInsoleFillingSimulation(sceneRight);
            HideDeleteImages("left");
            HideDeleteImages("right");

            sceneLeft.Entities.Regen();
            sceneLeft.Invalidate();
            sceneRight.Entities.Regen();
            sceneRight.Invalidate();

            string path = PodosatControls.Tools.TreeDRoot + "3DFiles\\Premiers\\";
            // nuBaseThickness.Value is nullable, and .Value throws if the field holds no number.
            // The same thickness is used for both feet.
            SolePremierHelper.SimulateReverseInsoleView(sceneLeft, nuBaseThickness.Value.Value);
            SolePremierHelper.SimulateReverseInsoleView(sceneRight, nuBaseThickness.Value.Value);
            // Edges are hidden while the simulation is shown and turned back on by
            // ClearInsoleDisplay.
            sceneLeft.Rendered.ShowEdges = false;
            sceneRight.Rendered.ShowEdges = false;
        }

        /// <summary>
        /// Opens the piece configurator popup for the project's model. Nothing happens when there
        /// is no project or it has no model ID.
        /// </summary>
        private void btnAddPiece_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentProject == null || CurrentProject.Proj_ModelID.HasValue == false)
                return;

            if (CurrentProject == null || CurrentProject.Proj_ModelID.HasValue == false)
                return;
            else
            {
                brdPiecePopup.Visibility = Visibility.Visible;
                // The host grid is emptied first, so only one configurator, with its event
                // handlers, is present at a time.
                grdPieceConceptor.Children.Clear();

                PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles cs = new PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles(CurrentProject.Proj_ModelID.Value);
                cs.Cancelled += new PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles.CancelledEventHandler(Cs_Cancelled);
                cs.Validated += new PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles.ValidatedEventHandler(Cs_Validated);
                grdPieceConceptor.Children.Add(cs);

                brdPiecePopup.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Reads the piece, material and thickness picked in the configurator and adds pieces to
        /// the project for the chosen foot. Any Foot value other than "left" or "right" adds one
        /// piece for each foot.
        /// </summary>
        private void Cs_Validated(object sender)
        {
            PodosatControls.Podosat7WebService.CSPiece piece  = (sender as PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles).CurrentPiece;
            PodosatControls.Podosat7WebService.CSMaterialVM material = (sender as PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles).CurrentMaterial;
            double thickness = (sender as PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles).CurrentThickness;

            if ((sender as PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles).Foot == "left")
            {
                // Add the new piece
                WorkshopProject_ThermoPieces thpi = GenerateTermoPiece("left", piece, material, thickness);
                CurrentProject.WorkshopProject_ThermoPieces.Add(thpi);
            }
            else if ((sender as PodosatControls.SecondaryControls.Atelier.ucConfigurateurSemelles).Foot == "right")
            {
                WorkshopProject_ThermoPieces thpi = GenerateTermoPiece("right", piece, material, thickness);
                CurrentProject.WorkshopProject_ThermoPieces.Add(thpi);
            }
            else
            {
                // The left piece is added before the right one. Each gets its order from the count
                // of pieces already on its own foot, so the two do not affect each other's order.
                WorkshopProject_ThermoPieces thpil = GenerateTermoPiece("left", piece,material,thickness);
                CurrentProject.WorkshopProject_ThermoPieces.Add(thpil);
                WorkshopProject_ThermoPieces thpir = GenerateTermoPiece("right", piece, material, thickness);
                CurrentProject.WorkshopProject_ThermoPieces.Add(thpir);
            }

            // Save
            CurrentProject.Proj_ThermoModelModified = true;
            // The project is saved with the modified flag set, then the popup is closed and a
            // confirmation storyboard runs.
            SaveProject(true, true);
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Collapsed;
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Collapsed;
            sbThermoSaved.Begin();

        }

        /// <summary>
        /// Builds a new thermo piece record from the configurator choices. It is only returned; the
        /// caller adds it to the project.
        /// </summary>
        private WorkshopProject_ThermoPieces GenerateTermoPiece(string foot, CSPiece piece, CSMaterialVM material, double thickness)
        {
            // The order is the number of pieces already on this foot. The first piece gets 0 and
            // the next gets 1, so the new piece goes to the end of that foot's list.
            int order = CurrentProject.WorkshopProject_ThermoPieces.Count(ro => ro.Thpi_Foot == foot);

            // Thpi_ID is a full GUID string, and Thpi_UniqueID is its first 8 characters taken
            // from a separate GUID.
            WorkshopProject_ThermoPieces thpi = new WorkshopProject_ThermoPieces()
            {
                Thpi_ID = Guid.NewGuid().ToString(),
                Thpi_Comment = "",
                Thpi_UniqueID = Guid.NewGuid().ToString().Substring(0, 8),
                Thpi_Foot = foot,
                Thpi_MaterialCompatibilityID = material.ID,
                Thpi_Order = order,
                Thpi_PieceID = piece.ID,
                Thpi_ProjectID = CurrentProject.Proj_ID,
                Thpi_MaterialRef = material.Ref,
                Thpi_Thickness = Convert.ToDecimal(thickness),
                Thpi_ImagePath = String.Format("Menu/{0}/{1}/{2}/{3}_{2}.png",
                                                piece.PieceType, "TRACE/FilledImages", material.Ref.Replace(" ", ""), Path.GetFileNameWithoutExtension(piece.FileName)
                                        ),
                Thpi_MaterialName = material.Name,
                Thpi_PieceType = piece.PieceType,
                Thpi_PieceDisplay = piece.Display,
                Thpi_Surface = piece.Surface,
                Thpi_MaterialLength = material.Length,
                Thpi_MaterialWidth = material.Width,
                Thpi_Price = piece.Price
                
            };

            // ImagePath example: PieceType "P", Ref "M 1" and FileName "x/a.stl" give
            // "Menu/P/TRACE/FilledImages/M1/a_M1.png". Spaces are removed from the Ref, and it
            // appears twice in the path.
            return thpi;

        }
        /// <summary>
        /// Closes the popup without changing the project.
        /// </summary>
        private void Cs_Cancelled(object sender)
        {
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// After the user confirms, replaces all thermo pieces of the project with the set returned
        /// for its model. Each returned entry produces a left and a right piece.
        /// </summary>
        private void tbReinitThermoModel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string msg = PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "reinit-thermo-pieces");

            if(LogManager.TorravexMessageBox(msg,PodosatControls.Tools.ProductName, true) == MessageBoxResult.Yes)
            {
                try
                {
                    // Proj_ModelID must have a value here. Any exception in this block is logged
                    // through LogManager.ParseError instead of being thrown further.
                    var compos = sc.GetThermoPiecesOfModel(CurrentProject.Proj_ModelID.Value);
                    CurrentProject.WorkshopProject_ThermoPieces.Clear();

                    foreach(var compo in compos)
                    {
                        // One 10-character ID, taken from a new GUID, is shared by the left and
                        // right copies of the same entry to link them as a pair.
                        string pairID = Guid.NewGuid().ToString().Substring(0,10);
                        var thmol = GetThermoPieceFromConfig(compo, "left");
                        thmol.Thpi_PairID = pairID;
                        CurrentProject.WorkshopProject_ThermoPieces.Add(thmol);
                        var thmor = GetThermoPieceFromConfig(compo, "right");
                        thmor.Thpi_PairID = pairID;
                        CurrentProject.WorkshopProject_ThermoPieces.Add(thmor);
                    }
                    // The modified flag is set to null here, while manual edits set it to true.
                    // The reinit link is then hidden.
                    CurrentProject.Proj_ThermoModelModified = null;
                    tbReinitThermoModel.Visibility = Visibility.Collapsed;
                    // The project is saved before LoadThermoModel and InitVisualisation run, so
                    // the reload reads the new piece list.
                    SaveProject(true, true);
                    LoadThermoModel();
                    InitVisualisation();
                }
                catch(Exception ex)
                {
                    LogManager.ParseError(ex, "ReinitThermoPieces", true);
                }
            }

        }

        /// <summary>
        /// Arms a possible drag only when the press lands on a ucThermoPieceLine marked as
        /// draggable. Presses on the panel itself or on other children are ignored.
        /// </summary>
        private void spLeftPiecesThermo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.Source == spLeftPiecesThermo )
                return;
            else if (!(e.Source is ucThermoPieceLine) || (e.Source as ucThermoPieceLine).Dragable == false)
                return;
            _isDown = true;
            _startPoint = e.GetPosition(spLeftPiecesThermo);
        }
        /// <summary>
        /// Ends the drag state and releases mouse capture. It does nothing if no drag source has
        /// been recorded yet.
        /// </summary>
        private void spLeftPiecesThermo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource == null)
                return;
            _isDown = false;
            _isDragging = false;
            _realDragSource.ReleaseMouseCapture();

        }
        /// <summary>
        /// A drag starts only after the pointer moves further than the system's minimum drag
        /// distance on X or on Y from the press point. This lets a simple click pass through
        /// without dragging.
        /// </summary>
        private void spLeftPiecesThermo_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spLeftPiecesThermo).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                     (Math.Abs(e.GetPosition(spLeftPiecesThermo).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    {
                        _isDragging = true;
                        _realDragSource = e.Source as UIElement;
                        _realDragSource.CaptureMouse();
                        // DoDragDrop runs until the drop ends, with _dummyDragSource as the source
                        // and the element under the pointer as the data. Any exception while a
                        // drag starts is caught and ignored.
                        DragDrop.DoDragDrop(_dummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.All);
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows a move cursor for any drag that carries "UIElement" data.
        /// </summary>
        private void spLeftPiecesThermo_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                e.Effects = DragDropEffects.Move;
            }
        }
        /// <summary>
        /// Moves the dragged line to the position of the line it was dropped on, then rewrites
        /// every piece's Thpi_Order from the new layout.
        /// </summary>
        private void spLeftPiecesThermo_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                UIElement src = e.Source as UIElement;

                if (src is ucThermoPieceLine && (src as ucThermoPieceLine).Dragable == false)
                    return;

                // j becomes the index of the drop target among the panel's children, or stays -1
                // if the target is not one of them, in which case nothing moves.
                int j = -1;
                int executionIndex = 0;
                foreach (UIElement element in spLeftPiecesThermo.Children)
                {
                    if (element.Equals(src))
                    {
                        j = executionIndex;
                        break;
                    }
                    executionIndex++;
                }
                if (j != -1 && spLeftPiecesThermo.Children.Contains(_realDragSource))
                {
                    // With children [A,B,C], dropping A on C gives j=2. Removing A leaves [B,C],
                    // and inserting at 2 gives [B,C,A]. Dropping C on A gives j=0 and the result
                    // [C,A,B].
                    spLeftPiecesThermo.Children.Remove(_realDragSource);
                    spLeftPiecesThermo.Children.Insert(j, _realDragSource);
                }
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();

                // Each line refreshes its shown order, and that order is copied to the project
                // piece with the same Thpi_ID.
                for (int i = 0; i < spLeftPiecesThermo.Children.Count; i++)
                {
                    UIElement item = spLeftPiecesThermo.Children[i];
                    if (item is ucThermoPieceLine)
                    {
                        (item as ucThermoPieceLine).ShowOrder();
                        var p = CurrentProject.WorkshopProject_ThermoPieces.FirstOrDefault(ro => ro.Thpi_ID == (item as ucThermoPieceLine).CurrentPiece.Thpi_ID);
                        p.Thpi_Order = (item as ucThermoPieceLine).Order;
                    }
                }

                // After the new order is saved, the thermo model and the view are rebuilt so they
                // follow the new order.
                CurrentProject.Proj_ThermoModelModified = true;
                SaveProject(false, true);
                LoadThermoModel();
                InitVisualisation();

            }
        }
        /// <summary>
        /// Right-foot version of the left-list press handler. It uses the same shared drag fields,
        /// so only one drag can be active at a time.
        /// </summary>
        private void spRightPiecesThermo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == spRightPiecesThermo)
                return;
            else if (!(e.Source is ucThermoPieceLine) || (e.Source as ucThermoPieceLine).Dragable == false)
                return;
            _isDown = true;
            _startPoint = e.GetPosition(spRightPiecesThermo);
        }
        private void spRightPiecesThermo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource == null)
                return;
            _isDown = false;
            _isDragging = false;
            _realDragSource.ReleaseMouseCapture();

        }
        /// <summary>
        /// Same distance threshold and drag start as the left list, measured against
        /// spRightPiecesThermo.
        /// </summary>
        private void spRightPiecesThermo_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spRightPiecesThermo).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                     (Math.Abs(e.GetPosition(spRightPiecesThermo).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    {
                        _isDragging = true;
                        _realDragSource = e.Source as UIElement;
                        _realDragSource.CaptureMouse();
                        DragDrop.DoDragDrop(_dummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.All);
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        private void spRightPiecesThermo_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                e.Effects = DragDropEffects.Move;
            }
        }
        /// <summary>
        /// Same reordering as the left-list drop, applied to spRightPiecesThermo. Here First is
        /// used, so a line whose piece is missing from the project throws.
        /// </summary>
        private void spRightPiecesThermo_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("UIElement"))
            {
                UIElement src = e.Source as UIElement;

                if (src is ucThermoPieceLine && (src as ucThermoPieceLine).Dragable == false)
                    return;

                int j = -1;
                int executionIndex = 0;
                foreach (UIElement element in spRightPiecesThermo.Children)
                {
                    if (element.Equals(src))
                    {
                        j = executionIndex;
                        break;
                    }
                    executionIndex++;
                }
                if (j != -1 && spRightPiecesThermo.Children.Contains(_realDragSource))
                {
                    spRightPiecesThermo.Children.Remove(_realDragSource);
                    spRightPiecesThermo.Children.Insert(j, _realDragSource);
                }
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();

                for (int i = 0; i < spRightPiecesThermo.Children.Count; i++)
                {
                    UIElement item = spRightPiecesThermo.Children[i];
                    if (item is ucThermoPieceLine)
                    {
                        (item as ucThermoPieceLine).ShowOrder();
                        var p = CurrentProject.WorkshopProject_ThermoPieces.First(ro => ro.Thpi_ID == (item as ucThermoPieceLine).CurrentPiece.Thpi_ID);
                        p.Thpi_Order = (item as ucThermoPieceLine).Order;
                    }
                }

                CurrentProject.Proj_ThermoModelModified = true;
                SaveProject(false, true);
                LoadThermoModel();
                InitVisualisation();

            }
        }

        /// <summary>
        /// Toggles the left hardness options. Nothing happens when the left foot's ProcessStatus is
        /// "positif".
        /// </summary>
        private void btnLeftHardness_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentScan.LeftFoot.ProcessStatus == "positif")
                return;
            if (brdLeftHardnessOptions.Visibility == Visibility.Visible)
            {
                ResetHardnessBorders();
            }
            else
            {
                // ResetHardnessBorders runs in both branches, so opening the panel starts from the
                // state that method restores.
                ResetHardnessBorders();
                brdLeftHardnessOptions.Visibility = Visibility.Visible;
                // While the options are open, the base border has no bottom edge and only its top
                // corners are rounded.
                brdLeftBaseHardness.BorderThickness = new Thickness(1, 1, 1, 0);
                brdLeftBaseHardness.CornerRadius = new CornerRadius(6, 6, 0, 0);
                brdLeftBaseHardness.Height = 41;
            }
        }
        /// <summary>
        /// Right-foot version of the hardness toggle, blocked in the same way when the right foot
        /// is "positif".
        /// </summary>
        private void btnRightHardness_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentScan.RightFoot.ProcessStatus == "positif")
                return;
            if (brdRightHardnessOptions.Visibility == Visibility.Visible)
            {
                ResetHardnessBorders();
            }
            else
            {
                ResetHardnessBorders();
                brdRightHardnessOptions.Visibility = Visibility.Visible;
                brdRightBaseHardness.BorderThickness = new Thickness(1, 1, 1, 0);
                brdRightBaseHardness.CornerRadius = new CornerRadius(6, 6, 0, 0);
                brdRightBaseHardness.Height = 41;
            }

        }

        /// <summary>
        /// The foot is chosen by the button's name. A name ending in "Left" updates the left
        /// hardness, and any other name updates the right. The button's Tag is stored on the
        /// project and its DisplayText is shown.
        /// </summary>
        private void btnHardness_Click(object sender)
        {
            if ((sender as OnOffButton).Name.EndsWith("Left"))
            {
                CurrentProject.Proj_LeftBaseHardness = (sender as OnOffButton).Tag.ToString();
                tbLeftBaseHardness.Text = (sender as OnOffButton).DisplayText;
            }
            else
            {
                CurrentProject.Proj_RightBaseHardness = (sender as OnOffButton).Tag.ToString();
                tbRightBaseHardness.Text = (sender as OnOffButton).DisplayText;
            }
            // The option borders are reset and the project is saved as soon as a hardness is
            // picked.
            ResetHardnessBorders();
            SaveProject(true, true);
        }
        #endregion
    }
}

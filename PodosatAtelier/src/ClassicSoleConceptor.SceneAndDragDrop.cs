/*
 * Builds and maintains the per-foot piece panels and 3D scenes of the sole designer. Template rows
 * are created once from a material looked up through the web service. Edits on those rows, such as
 * comment, thickness, velcro band or material, are written into CurrentProject, saved, and
 * followed by InitVisualisation(true). Scene mouse and keyboard events go through
 * modelManipulator, and the save for a move is deferred from mouse-move to mouse-up through
 * mustSaveProject. The left, right and thermo stack panels share one set of drag fields (_isDown,
 * _startPoint, _isDragging, _realDragSource). A drop reorders the panel, writes each row's order
 * to the project pieces and the foot's scan corrections, and for TORRAVEX projects first checks
 * the layering rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideVik.LIB;
using PrideVik.LIB.Classes;
using Tools = PodosatControls.Tools;
using P7DataCenter;
using P7DataCenter.Models;
using Podosat3DCore.Core;
using PodosatAtelier.Core;
using PodosatControls.SecondaryControls;
using PodosatControls.SecondaryControls.Atelier;
using PodosatAtelier.Commun;
using PodosatControls.Podosat7WebService;
using devDept.Geometry;
using Podosat3DCore;
using PodosatLogManager;
using PodosatControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot;
using System.Net.NetworkInformation;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using System.Windows.Media.Media3D;
using System.Windows.Ink;
using System.ServiceModel;
using PodosatAtelier;
using System.IO.Compression;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace PodosatAtelier
{
    public partial class ClassicSoleConceptor  : INotifyPropertyChanged
    {
        /// <summary>
        /// Chargement des templates en fonction du projet courant en cours
        /// </summary>
        private void LoadTemplateIfNecessary(PodosatControls.Podosat7WebService.ServiceClient sc)
        {
            // Rows are only created when the project has both a template ID and a template
            // material ID and the service returns that material; otherwise neither panel gets a
            // template row.
            if (CurrentProject.Proj_MACTemplateID.HasValue)
            {
                if (CurrentProject.Proj_TemplateMaterialID.HasValue)
                {
                    // One service call serves both feet, because the left and right rows are built
                    // from the same MaterialVM instance below.
                    MaterialResult m = sc.GetMaterialByID(CurrentProject.Proj_TemplateMaterialID.Value);
                    if (m != null)
                    {
                        // The view model mixes catalogue data from the service (hardness, image,
                        // name, reference, ID) with project-level choices (thickness, template ID,
                        // velcro band, surface).
                        MaterialVM mItem = new MaterialVM();
                        mItem.Hardness = m.Hardness;
                        mItem.ImagePath = m.ImagePath;
                        mItem.Name = m.MaterialName;
                        mItem.MaterialRef = m.MaterialRef;
                        mItem.SelectedThickness = CurrentProject.Proj_TemplateThickness;
                        mItem.ID = m.MaterialID;
                        mItem.TemplateID = CurrentProject.Proj_MACTemplateID;
                        mItem.VelcroBand = CurrentProject.Proj_VelcroBand;
                        // A null surface is stored as "" as well, so TemplateSurface is never
                        // null: null or "" from the project gives "", and any other text is copied
                        // as is.
                        if (!string.IsNullOrEmpty(CurrentProject.Proj_TemplateSurface))
                        {
                            mItem.TemplateSurface = CurrentProject.Proj_TemplateSurface;
                        }
                        else
                        {
                            mItem.TemplateSurface = "";
                        }
                        // Both rows subscribe to the same handlers, so an edit on either foot
                        // updates the single project-level field (Proj_TemplateComment,
                        // Proj_TemplateThickness, Proj_VelcroBand) that the other row also shows.
                        ucTemplateWithMaterialLine tp = new ucTemplateWithMaterialLine(mItem);
                        // TORRAVEX manufacturing hides the base comment; every other type shows it.
                        if (CurrentProject.Proj_ManifacturingType == "TORRAVEX")
                        {
                            tp.CommentVisitility = Visibility.Collapsed;
                        }
                        else
                        {
                            tp.CommentVisitility = Visibility.Visible;
                        }
                        // BaseComment is assigned after this subscription on the left row and
                        // before it on the right row; the project value is the same in both cases.
                        tp.BaseCommentChanged += TpLeft_BaseCommentChanged;
                        tp.Margin = new Thickness(0, 5, 0, 0);
                        tp.VelcroBandChanged += Tp_VelcroBandChanged;
                        tp.BaseComment = CurrentProject.Proj_TemplateComment;
                        tp.MaterialClicked += TemplateMaterial_Clicked;
                        tp.ThicknessChanged += Material_ThicknessChanged;
     
                        // The template row is appended after whatever rows spLeftPieces already
                        // holds, so its index depends on when this method runs relative to the
                        // piece rows.
                        spLeftPieces.Children.Add(tp);
                        //ajout template droit, qui pour l'instant est un doublon du gauche
                        ucTemplateWithMaterialLine tpRight = new ucTemplateWithMaterialLine(mItem);
                        // Same manufacturing-type rule as the left row, so both feet show or hide
                        // the comment together.
                        if (CurrentProject.Proj_ManifacturingType == "TORRAVEX")
                        {
                            tpRight.CommentVisitility = Visibility.Collapsed;
                        }
                        else
                        {
                            tpRight.CommentVisitility = Visibility.Visible;
                        }
                        tpRight.BaseComment = CurrentProject.Proj_TemplateComment;
                        tpRight.BaseCommentChanged += TpLeft_BaseCommentChanged;
                        tpRight.Margin = new Thickness(0, 5, 0, 0);
                        tpRight.VelcroBandChanged += Tp_VelcroBandChanged;
                        tpRight.MaterialClicked += TemplateMaterial_Clicked;
                        tpRight.ThicknessChanged += Material_ThicknessChanged;

                        // From here on, the drop handlers read this row's index as the right
                        // template order.
                        spRightPieces.Children.Add(tpRight);
       
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both template rows: it stores the comment once for the whole project, saves,
        /// then rebuilds the scenes so the change is drawn.
        /// </summary>
        private void TpLeft_BaseCommentChanged(string comment)
        {
            CurrentProject.Proj_TemplateComment = comment;
            SaveProject(false, true, true);

            //refresh scenes
            InitVisualisation(true);
        }

        /// <summary>
        /// The new value is read from the sending row's NewThickness, so the sender must be a
        /// ucTemplateWithMaterialLine. This save passes true as its first argument, like a material
        /// change, whereas comment and velcro edits pass false.
        /// </summary>
        private void Material_ThicknessChanged(object sender)
        {
            decimal newThickness = (sender as ucTemplateWithMaterialLine).NewThickness;
            CurrentProject.Proj_TemplateThickness = newThickness;
            SaveProject(true, true, true);

            //refresh scenes
            InitVisualisation(true);
        }
        /// <summary>
        /// Template rows only exist when Proj_MACTemplateID has a value, so the .Value read here
        /// does not meet a null template ID. Clearing grdPieceConceptor first leaves the selector
        /// as the popup's only child.
        /// </summary>
        private void TemplateMaterial_Clicked(object sender)
        {
            MaterialSelector ms = new MaterialSelector(true, CurrentProject.Proj_MACTemplateID.Value);
            ms.Validated += Ms_Validated;
            ms.Cancelled += Ms_Cancelled;
            grdPieceConceptor.Children.Clear();
            grdPieceConceptor.Children.Add(ms);
            brdPiecePopup.Visibility = System.Windows.Visibility.Visible;


        }
        /// <summary>
        /// One handler serves both selector uses: ForBase picks whether the chosen material and
        /// thickness go to the template (base) fields or to the recover fields. The popup is
        /// emptied and hidden before the save and the scene rebuild.
        /// </summary>
        private void Ms_Validated(object sender)
        {
            if ((sender as MaterialSelector).ForBase)
            {
                CurrentProject.Proj_TemplateMaterialID = (sender as MaterialSelector).SelectedMaterialID;
                CurrentProject.Proj_TemplateThickness = (sender as MaterialSelector).SelectedThickness;
            }
            else
            {
                CurrentProject.Proj_RecoverMaterialID = (sender as MaterialSelector).SelectedMaterialID;
                CurrentProject.Proj_RecoverMaterialThickness = (sender as MaterialSelector).SelectedThickness;
            }
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = System.Windows.Visibility.Collapsed;
            SaveProject(true, true, true);

            //refresh scenes
            InitVisualisation(true);
        }

        /// <summary>
        /// Works like the comment handler: it copies the row's VelcroBand into the project, saves,
        /// and redraws both feet.
        /// </summary>
        private void Tp_VelcroBandChanged(object sender)
        {
            CurrentProject.Proj_VelcroBand = (sender as ucTemplateWithMaterialLine).VelcroBand;
            SaveProject(false, true, true);

            //refresh scenes
            InitVisualisation(true);
        }

        /// <summary>
        /// Escape clears the selection on the model that raised the key event only. Regen and
        /// Invalidate are both called so the deselected entities are rebuilt and repainted.
        /// </summary>
        private void Model_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (sender as devDept.Eyeshot.Model).Entities.ForEach(ro => { ro.Selected = false; });
                (sender as devDept.Eyeshot.Model).Entities.Regen();
                (sender as devDept.Eyeshot.Model).Invalidate();
            }
        }


        #region 3Dview events
        /// <summary>
        /// The manipulator always gets the move first. Project bookkeeping happens only while a
        /// button is held and a piece has been manipulated.
        /// </summary>
        private void Scene_MouseMove(object sender, MouseEventArgs e)
        {
            modelManipulator.MouseMove(sender, e);
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                if (modelManipulator.LastManipulatedPiece != null)
                {
                    // The piece is matched by the active entity's EntityData text against Prpi_ID,
                    // so entities whose data is not a project piece ID give wpp == null and
                    // nothing is flagged.
                    WorkshopProject_Piece wpp = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == modelManipulator.ActiveEntity.EntityData.ToString());
                    if (wpp != null)
                    {
                        if (wpp.Prpi_Foot == "left")
                        {
                            var correction = CurrentScan.LeftFoot.Corrections.First(ro => ro.Code == wpp.Prpi_ID);
                        }
                        else
                        {
                            var correction = CurrentScan.RightFoot.Corrections.First(ro => ro.Code == wpp.Prpi_ID);
                        }
                        _ = modelManipulator.ActiveEntity.Vertices[0];
                        _ = modelManipulator.ActiveEntity.Vertices[modelManipulator.ActiveEntity.Vertices.Length - 1];
                        // No save happens here. The flag postpones it to scene_PreviewMouseUp, so
                        // a drag produces one save instead of one per mouse-move event.
                        mustSaveProject = true;

                    }
                }
            }

        }

        /// <summary>
        /// The side is chosen by the sending model's Name: any name containing "left" in any case
        /// drives imgDeleteLeft, and every other name drives imgDeleteRight.
        /// </summary>
        private void scene_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The delete icon is hidden first and shown again further down only for a correction
            // piece, so it never stays visible for a template or for an empty selection.
            if ((sender as CustomModel).Name.ToLower().Contains("left"))
            {
                imgDeleteLeft.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                imgDeleteRight.Visibility = System.Windows.Visibility.Collapsed;
            }
            // MoveFrom is cleared and the manipulator reset before the selection is rebuilt, so
            // the next mouse-down starts a new manipulation.
            modelManipulator.MoveFrom = null;
            modelManipulator.Reset();

            (sender as devDept.Eyeshot.Model).Entities.ForEach(ro =>
            {
                ro.Selected = false;
            });

            // All entities were just deselected, so only the last manipulated piece ends up
            // selected.
            if (modelManipulator.LastManipulatedPiece != null)
            {
                modelManipulator.LastManipulatedPiece.EntityObject.Selected = true;

                // Moving the entity coded "template" calls SetPositionOfTemplates(false), while
                // pieces whose code starts with "CorrectionPiece_" enable the delete icon of their
                // side.
                if (modelManipulator.LastManipulatedPiece.Code == "template")
                {
                    SetPositionOfTemplates(false);
                }
                else
                {
                    if (modelManipulator.LastManipulatedPiece.Code.StartsWith("CorrectionPiece_"))
                    {
                        if ((sender as CustomModel).Name.ToLower().Contains("left"))
                        {
                            imgDeleteLeft.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            imgDeleteRight.Visibility = System.Windows.Visibility.Visible;
                        }

                    }
                }
            }

            // The flag is cleared before SaveProject is called, so the save runs at most once per
            // button release, and only after a move recorded by Scene_MouseMove.
            if (mustSaveProject)
            {
                mustSaveProject = false;
                SaveProject(false, true, true);
            }

            // Both scenes are refreshed whichever one raised the event.
            TDHelper.RefreshScene(sceneLeft, true);
            TDHelper.RefreshScene(sceneRight, true);
        }
        private void Scene_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            modelManipulator.Scene_PreviewMouseDown(sender, e);
            // The manipulator's starting point is copied into moveFrom right after the manipulator
            // has handled the mouse-down.
            moveFrom = modelManipulator.MoveFrom;
        }

        private void sceneLeft_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {

        }

        private void sceneRight_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {

        }


        //Display price visibility changed
        private void btnHidePrice_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles on the current PriceVisibility, and the scenes are rebuilt
            // afterwards in both cases.
            if (PriceVisibility == Visibility.Visible)
            {
                HidePrice();
            }
            else
            {
                ShowPrice();
            }
            InitVisualisation(true);
        }

        private void ShowPrice()
        {
            PriceVisibility = System.Windows.Visibility.Visible;
            BarringVisibility = System.Windows.Visibility.Collapsed;
            // Saved as the "hide-prices" parameter of the profile, "0" for shown and "1" for hidden
            // (the start reads it back), and mirrored in Tools.HidePrices for the rest of the session.
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter() { Param_CreatedBy = Tools.CurrentPrat.Prac_ID, Param_CreatedDate = DateTime.Now, Param_ID = Guid.NewGuid().ToString(), Param_Name = "hide-prices", Param_Value = "0", Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID, Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID }, Tools.CurrentPrat.Prac_ID);
            Tools.HidePrices = false;
        }

        private void HidePrice()
        {
            PriceVisibility = System.Windows.Visibility.Collapsed;
            BarringVisibility = System.Windows.Visibility.Visible;
            // Each call makes a new Param_ID and relies on InsertOrUpdate to match an existing
            // setting of the profile.
            PodosatDataProvider.InsertOrUpdateParameter(new Parameter() { Param_CreatedBy = Tools.CurrentPrat.Prac_ID, Param_CreatedDate = DateTime.Now, Param_ID = Guid.NewGuid().ToString(), Param_Name = "hide-prices", Param_Value = "1", Param_ProfilID = Tools.CurrentPrat.Prac_ProfilID, Param_AgencyID = Tools.CurrentPrat.Prac_AgencyID }, Tools.CurrentPrat.Prac_ID);
            Tools.HidePrices = true;
        }

        #endregion

        #region drag and drop pieces in stackpanel
        /// <summary>
        /// Clicks on the panel background (Source is the panel itself) are ignored. Only clicks on
        /// a child arm a drag and record the start point for the distance test in MouseMove.
        /// </summary>
        private void spLeftPieces_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != spLeftPieces)
            {
                _isDown = true;
                _startPoint = e.GetPosition(spLeftPieces);
            }
        }
        /// <summary>
        /// The guard only checks that some drag source has been set. After the first drag
        /// _realDragSource stays assigned, so later releases also reset the flags and release
        /// capture on that element.
        /// </summary>
        private void spLeftPieces_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource != null)
            {
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// A drag starts only once the pointer has moved more than the system minimum drag distance
        /// on either axis from _startPoint. _isDragging stops DoDragDrop from being started twice
        /// in one press.
        /// </summary>
        private void spLeftPieces_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spLeftPieces).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(e.GetPosition(spLeftPieces).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    {
                        _isDragging = true;
                        // The element under the pointer becomes the real drag source and captures
                        // the mouse, while _dummyDragSource is given to DoDragDrop as the drag
                        // source.
                        _realDragSource = e.Source as UIElement;
                        _realDragSource.CaptureMouse();

                        // DoDragDrop blocks until the drop ends, and any exception raised during
                        // the drag is swallowed by the empty catch. The left panel offers
                        // DragDropEffects.All, while the right panel offers Move.
                        DragDrop.DoDragDrop(_dummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.All);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only data stored under the "UIElement" format gets the Move effect; other data leaves
        /// the default effects.
        /// </summary>
        private void spLeftPieces_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement")) return;
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Handles a drop on the left stack: moves the dragged row to the drop target's index,
        /// checks the layering rule for TORRAVEX projects, then writes the new order to the project
        /// pieces and left-foot corrections and saves.
        /// </summary>
        private void spLeftPieces_Drop(object sender, DragEventArgs e)
        {
            // Drops that do not carry the "UIElement" format leave the panel and the project
            // untouched.
            if (!e.Data.GetDataPresent("UIElement")) return;
            //get the dropped on element
            UIElement droppedOn = e.Source as UIElement;
            // this will be the position of the dropped data if it is moved
            int droppedPos = -1;
            // The target is looked up among the panel's direct children only. A Source that is not
            // a direct child leaves droppedPos at -1, and then nothing is moved, but the orders
            // below are still rewritten.
            int q = 0;
            foreach (object child in spLeftPieces.Children)
            {
                if (child is UIElement && ((UIElement)child).Equals(droppedOn))
                {
                    droppedPos = q;
                    break;
                }
                q = q + 1;
            }
            if (droppedPos != -1)
            {
                // The index is taken before removal. Example: dragging index 3 onto index 1
                // removes it and inserts it at 1, in front of the target. Dragging index 0 onto
                // index 2 shifts the target to 1, so the row lands just after the target.
                spLeftPieces.Children.Remove(_realDragSource);
                spLeftPieces.Children.Insert(droppedPos, _realDragSource);
            }
            _isDown = false;
            _isDragging = false;
            _realDragSource.ReleaseMouseCapture();

            // Both positions start at 0, so a non-layover piece at index 0 is never counted as
            // lying under the template.
            int templatePos, placedUnderTemplatePos;
            templatePos = 0;
            placedUnderTemplatePos = 0;
            bool dropOk = true;
            // Ends with placedUnderTemplatePos at the highest index of a piece whose CanLayOver is
            // false, and templatePos at the index of the last template row.
            if (CurrentProject.Proj_ManifacturingType == "TORRAVEX")
            {
                for (int i = 0; i < spLeftPieces.Children.Count; i++)
                {
                    UIElement child = spLeftPieces.Children[i];
                    if (child is ucPieceLine)
                    {
                        if (((child as ucPieceLine).CurrentPiece.CanLayOver == false) && (placedUnderTemplatePos < i))
                        {
                            placedUnderTemplatePos = i;
                        }
                    }
                    else if (child is ucTemplateWithMaterialLine)
                    {
                        templatePos = i;
                    }
                }
                // Example: [piece A, template, piece B with CanLayOver false] gives
                // placedUnderTemplatePos 2 and templatePos 1. Since 2 > 1, B's project piece is
                // checked.
                if (placedUnderTemplatePos > templatePos)
                {
                    var element = spLeftPieces.Children[placedUnderTemplatePos] as ucPieceLine;
                    var projectPiece = CurrentProject.WorkshopProject_Piece.First(ro => ro.Prpi_ID == element.CurrentPiece.UniqueID);
                    // A null Prpi_CanPlaceAbove counts as false here, so such a piece also refuses
                    // the drop.
                    if (projectPiece.Prpi_CanPlaceAbove.GetValueOrDefault() == false)
                    {
                        dropOk = false;
                    }
                }

            }
            // On refusal the rows have already been moved in the panel, but neither the project
            // orders nor the corrections are written, and no save happens.
            if (dropOk)
            {
                for (int i = 0; i < spLeftPieces.Children.Count; i++)
                {
                    UIElement child = spLeftPieces.Children[i];
                    if (child is ucPieceLine)
                    {
                        (child as ucPieceLine).ShowOrder();
                        // The order written is the value the row reports after ShowOrder. The
                        // project piece with that UniqueID must exist, because First throws
                        // otherwise.
                        CurrentProject.WorkshopProject_Piece.First(ro => ro.Prpi_ID == (child as ucPieceLine).CurrentPiece.UniqueID).Prpi_Order = (child as ucPieceLine).Order;
                        // Piece rows with no matching left-foot correction are skipped, while the
                        // template row needs a correction with the matching Code in
                        // CurrentScan.LeftFoot.
                        Correction correction = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == (child as ucPieceLine).CurrentPiece.UniqueID);
                        if (correction != null)
                        {
                            correction.Order = (child as ucPieceLine).Order;
                        }
                    }
                    else if (child is ucTemplateWithMaterialLine)
                    {
                        // The template's order is its index in the panel. Example: a template in
                        // third position stores 2 in both Proj_LeftTemplateOrder and the
                        // "template" correction.
                        CurrentProject.Proj_LeftTemplateOrder = i;
                        Correction correction = CurrentScan.LeftFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                        correction.Order = i;
                    }
                }
                // One save covers every order change of this drop.
                SaveProject(false, true, true);
            }
            else
            {
                // The message text comes from the "messages" family, code
                // "can-not-place-under-template", in the current language.
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-place-under-template"), Tools.ProductName, false);
            }
            // The scenes are rebuilt whether the drop was accepted or refused.
            InitVisualisation(true);
        }
        /// <summary>
        /// Right-panel counterpart of spLeftPieces_PreviewMouseDown, and it uses the same shared
        /// drag fields.
        /// </summary>
        private void spRightPieces_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != spRightPieces)
            {
                _isDown = true;
                _startPoint = e.GetPosition(spRightPieces);
            }
        }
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
        /// Same threshold logic as the left panel, measured in spRightPieces coordinates.
        /// </summary>
        private void spRightPieces_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spRightPieces).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(e.GetPosition(spRightPieces).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
                    {
                        _isDragging = true;
                        _realDragSource = e.Source as UIElement;
                        _realDragSource.CaptureMouse();

                        // The right panel offers only DragDropEffects.Move, while the left panel
                        // offers All.
                        DragDrop.DoDragDrop(_dummyDragSource, new DataObject("UIElement", e.Source, true), DragDropEffects.Move);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void spRightPieces_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement")) return;
            e.Effects = DragDropEffects.Move;
        }
        /// <summary>
        /// Mirror of spLeftPieces_Drop: the same index search, TORRAVEX layering check and order
        /// write-back, applied to spRightPieces and CurrentScan.RightFoot.
        /// </summary>
        private void spRightPieces_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement")) return;
            //get the dropped on element
            UIElement droppedOn = e.Source as UIElement;
            // this will be the position of the dropped data if it is moved
            int droppedPos = -1;
            int q = 0;
            foreach (object child in spRightPieces.Children)
            {
                if (child is UIElement && ((UIElement)child).Equals(droppedOn))
                {
                    droppedPos = q;
                    break;
                }
                q = q + 1;
            }
            if (droppedPos != -1)
            {
                spRightPieces.Children.Remove(_realDragSource);
                spRightPieces.Children.Insert(droppedPos, _realDragSource);
            }
            _isDown = false;
            _isDragging = false;
            _realDragSource.ReleaseMouseCapture();

            int templatePos, placedUnderTemplatePos;
            templatePos = 0;
            placedUnderTemplatePos = 0;
            bool dropOk = true;
            // Same rule as the left side. Example: [template, piece with CanLayOver false] gives 1
            // > 0, and the drop is refused unless that piece's Prpi_CanPlaceAbove is true.
            if (CurrentProject.Proj_ManifacturingType == "TORRAVEX")
            {
                for (int i = 0; i < spRightPieces.Children.Count; i++)
                {
                    UIElement child = spRightPieces.Children[i];
                    if (child is ucPieceLine)
                    {
                        if (((child as ucPieceLine).CurrentPiece.CanLayOver == false) && (placedUnderTemplatePos < i))
                        {
                            placedUnderTemplatePos = i;
                        }
                    }
                    else if (child is ucTemplateWithMaterialLine)
                    {
                        templatePos = i;
                    }
                }
                if (placedUnderTemplatePos > templatePos)
                {
                    var element = spRightPieces.Children[placedUnderTemplatePos] as ucPieceLine;
                    var projectPiece = CurrentProject.WorkshopProject_Piece.First(ro => ro.Prpi_ID == element.CurrentPiece.UniqueID);
                    if (projectPiece.Prpi_CanPlaceAbove.GetValueOrDefault() == false)
                    {
                        dropOk = false;
                    }
                }

            }
            if (dropOk)
            {
                for (int i = 0; i < spRightPieces.Children.Count; i++)
                {
                    UIElement child = spRightPieces.Children[i];
                    if (child is ucPieceLine)
                    {
                        (child as ucPieceLine).ShowOrder();
                        CurrentProject.WorkshopProject_Piece.First(ro => ro.Prpi_ID == (child as ucPieceLine).CurrentPiece.UniqueID).Prpi_Order = (child as ucPieceLine).Order;
                        Correction correction = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == (child as ucPieceLine).CurrentPiece.UniqueID);
                        if (correction != null)
                        {
                            correction.Order = (child as ucPieceLine).Order;
                        }
                    }
                    else if (child is ucTemplateWithMaterialLine)
                    {
                        // Stores the right template's panel index in both Proj_RightTemplateOrder
                        // and the right foot's "template" correction. That correction must exist,
                        // since its Order is set without a null check.
                        CurrentProject.Proj_RightTemplateOrder = i;
                        Correction correction = CurrentScan.RightFoot.Corrections.FirstOrDefault(ro => ro.Code == "template");
                        correction.Order = i;
                    }
                }
                SaveProject(false, true, true);
            }
            else
            {
                LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "can-not-place-under-template"), Tools.ProductName, false);
            }
            InitVisualisation(true);
        }


        /// <summary>
        /// Thermo rows arm a drag only when they are ucThermoPieceLine instances with Dragable set.
        /// Clicks on anything else leave _isDown unchanged.
        /// </summary>
        private void spLeftPiecesThermo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source != spLeftPiecesThermo)
            {
                if (e.Source is ucThermoPieceLine)
                {
                    if ((e.Source as ucThermoPieceLine).Dragable)
                    {
                        _isDown = true;
                        _startPoint = e.GetPosition(spLeftPiecesThermo);
                        return;
                    }
                }

            }
        }
        /// <summary>
        /// Same release handling as the other panels, sharing _realDragSource with them.
        /// </summary>
        private void spLeftPiecesThermo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_realDragSource != null)
            {
                _isDown = false;
                _isDragging = false;
                _realDragSource.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Same threshold and capture logic as spLeftPieces_MouseMove, measured in
        /// spLeftPiecesThermo coordinates and offering DragDropEffects.All.
        /// </summary>
        private void spLeftPiecesThermo_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDown)
                {
                    if ((_isDragging == false) && ((Math.Abs(e.GetPosition(spLeftPiecesThermo).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(e.GetPosition(spLeftPiecesThermo).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)))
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

        /// <summary>
        /// Accepts the same "UIElement" format as the other panels and shows the Move effect for
        /// it.
        /// </summary>
        private void spLeftPiecesThermo_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement")) return;
            e.Effects = DragDropEffects.Move;
        }
        #endregion
    }
}

/*
 * Builds and maintains a sole-design view's piece lists for both feet. There are two paths: thermo
 * pieces, and standard pieces whose placement depends on a template order. There is also a
 * separate recover row. Loaders read the project's stored pieces, add thicknesses, prices and
 * materials from the web service, and create one line control per piece in the left or right
 * panel, wiring its events back to handlers here. Handlers find the matching entity in
 * CurrentProject by ID, change it and call SaveProject; clone and delete also write through
 * PodosatDataProvider and rebuild the panels. Material choices open a selector inside
 * grdPieceConceptor, shown by brdPiecePopup, which validate and cancel handlers clear and hide.
 */
using P7DataCenter;
using P7DataCenter.Models;
using Podosat3DCore.Core;
using PodosatControls;
using PodosatControls.Podosat7WebService;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static PodosatControls.Podosat7WebService.ServiceClient;

namespace PodosatAtelier
{
    /// <summary>
    /// Logique d'interaction pour ClassicSoleConceptor.xaml
    /// </summary>
    public partial class ClassicSoleConceptor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds both thermo piece panels from the project's stored thermo pieces. Each piece's
        /// allowed thicknesses come from the passed service client, keyed by piece type and
        /// material reference. An exception inside the loop is logged and stops the remaining
        /// pieces, but lines already added stay in the panels.
        /// </summary>
        private void LoadThermoPieces(PodosatControls.Podosat7WebService.ServiceClient sc)
        {
            // Both panels are cleared first so that a reload never duplicates lines.
            spRightPiecesThermo.Children.Clear();
            spLeftPiecesThermo.Children.Clear();
            // This query sits outside the try, so a failure here is not logged below and
            // propagates to the caller.
            var pieces = PodosatDataProvider.GetThermoPiecesOfProject(CurrentProject.Proj_ID);
            try
            {
                foreach (var item in pieces)
                {
                    List<decimal> thicknesses = sc.GetThicknesssesOfPieceFromCS(item.Thpi_PieceType, item.Thpi_MaterialRef).ToList();
                    var line = new ucThermoPieceLine(item, thicknesses)
                    {
                        Margin = new System.Windows.Thickness(0, 5, 0, 0)
                    };
                    line.ThicknessChanged += new ucThermoPieceLine.ThicknessChangedEventHandler(ThermoLine_ThicknessChanged);
                    line.MaterialClicked += new ucThermoPieceLine.MaterialClickedEventHandler(ThermoLine_MaterialClicked);
                    line.PieceDeleted += new ucThermoPieceLine.PieceDeletedEventHandler(ThermoLine_PieceDeleted);
                    // Only the exact value "left" selects the left panel; any other value,
                    // including null, lands on the right.
                    if (item.Thpi_Foot == "left")
                    {
                        this.spLeftPiecesThermo.Children.Add(line);
                    }
                    else
                    {
                        this.spRightPiecesThermo.Children.Add(line);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "LoadThermoPieces");
            }
        }

        /// <summary>
        /// Removes the deleted thermo piece from the project by ID. First throws if the ID is no
        /// longer present. The remaining pieces of the same foot are then renumbered so their
        /// orders run contiguously from zero.
        /// </summary>
        private void ThermoLine_PieceDeleted(WorkshopProject_ThermoPieces piece)
        {
            WorkshopProject_ThermoPieces deletedPiece = CurrentProject.WorkshopProject_ThermoPieces.First(ro => ro.Thpi_ID == piece.Thpi_ID);
            CurrentProject.WorkshopProject_ThermoPieces.Remove(deletedPiece);
            CurrentProject.Proj_ThermoModelModified = true;

            // Example: left pieces with orders 0, 1 and 3 left after deleting order 2 become 0, 1
            // and 2. Sorting by the old order keeps their relative sequence, and the other foot's
            // orders are untouched.
            int i = 0;
            foreach(var p in CurrentProject.WorkshopProject_ThermoPieces.Where(ro=> ro.Thpi_Foot == deletedPiece.Thpi_Foot).OrderBy(ro=> ro.Thpi_Order))
            {
                p.Thpi_Order = i;
                i++;
            }


            // The save follows the renumbering so the stored orders already match; the saved
            // storyboard starts afterwards.
            SaveProject(true, true,true);
            sbThermoSaved.Begin();
        }

        /// <summary>
        /// Opens the material selector popup for a thermo line. The line's current thickness is
        /// passed only when its thickness is fixed; otherwise 0 is passed.
        /// </summary>
        private void ThermoLine_MaterialClicked(object sender)
        {
            bool fixedThickness = (sender as ucThermoPieceLine).FixedThickness;
            ucConfigurateurSemelleMaterialSelector ms = new ucConfigurateurSemelleMaterialSelector((sender as ucThermoPieceLine).CurrentPiece, fixedThickness == true ? Convert.ToDouble((sender as ucThermoPieceLine).CurrentPiece.Thpi_Thickness) : 0);
            ms.Validated += Tps_Validated;
            ms.Cancelled += Tps_Cancelled;
            grdPieceConceptor.Children.Clear();
            grdPieceConceptor.Children.Add(ms);
            brdPiecePopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cancel drops the selector and hides the popup without changing the project.
        /// </summary>
        private void Tps_Cancelled(object sender)
        {
            this.grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Applies the material chosen in the popup. The change goes to the project's own copy of
        /// the piece, found by ID, rather than to the selector's piece object, so it lands on the
        /// entity held by CurrentProject.
        /// </summary>
        private void Tps_Validated(object sender)
        {
            var validatedPiece = (sender as ucConfigurateurSemelleMaterialSelector).CurrentPiece;
            var selectedMaterial = (sender as ucConfigurateurSemelleMaterialSelector).SelectedMaterial;

            WorkshopProject_ThermoPieces correctPiece = CurrentProject.WorkshopProject_ThermoPieces.First(ro => ro.Thpi_ID == validatedPiece.Thpi_ID);

            // The image path is rewritten by swapping the old material reference for the new one,
            // so this line must run before Thpi_MaterialRef is overwritten below. Example: with
            // old ref "M1" and new ref "M7", every "M1" in the path becomes "M7".
            correctPiece.Thpi_ImagePath = correctPiece.Thpi_ImagePath.Replace(correctPiece.Thpi_MaterialRef, selectedMaterial.Ref);
            correctPiece.Thpi_Thickness = (sender as ucConfigurateurSemelleMaterialSelector).SelectedThickness;
            correctPiece.Thpi_MaterialCompatibilityID = selectedMaterial.ID;
            correctPiece.Thpi_MaterialRef = selectedMaterial.Ref;
            correctPiece.Thpi_MaterialName = selectedMaterial.Name;
            correctPiece.Thpi_MaterialWidth = selectedMaterial.Width;
            correctPiece.Thpi_MaterialLength = selectedMaterial.Length;

            CurrentProject.Proj_ThermoModelModified = true;

            // After saving, the popup and the tab content panel are both closed and the
            // visualisation border is shown again.
            SaveProject(true, true,true);
            grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;
            this.grdTabContent.Children.Clear();
            this.brdTabContent.Visibility = Visibility.Hidden;
            brdVisualisation.Visibility = Visibility.Visible;
            sbThermoSaved.Begin();
        }

        /// <summary>
        /// Thickness edits from a thermo line are matched by piece ID. First throws when nothing
        /// matches, and this handler has no catch.
        /// </summary>
        private void ThermoLine_ThicknessChanged(decimal thickness, string pieceID)
        {
            CurrentProject.WorkshopProject_ThermoPieces.First(ro => ro.Thpi_ID == pieceID).Thpi_Thickness = thickness;
            CurrentProject.Proj_ThermoModelModified = true;
            SaveProject(true, true,true);
            sbThermoSaved.Begin();
        }

        /// <summary>
        /// Rebuilds both standard piece panels. Each stored piece gets a service price when it has
        /// none, and a material view model when a material ID is set. It also gets a line control
        /// wired to the handlers below. The service client used here is the sc member, not a
        /// parameter.
        /// </summary>
        private void LoadPieces()
        {
            try
            {
                spRightPieces.Children.Clear();
                spLeftPieces.Children.Clear();
                List<WorkshopProject_Piece> pro_Pieces = PodosatDataProvider.GetPiecesOfProject(CurrentProject.Proj_ID);
                // This runs after the panels are cleared and before the loop, so anything it adds
                // is already present when lines are inserted before the last child below.
                LoadTemplateIfNecessary(sc);
                foreach (var item in pro_Pieces)
                {
                    if (item.Prpi_Price == null)
                    {
                        // The fetched price is stored on the entity itself, so later reads of this
                        // piece see it.
                        item.Prpi_Price = sc.GetPriceOfPiece(item.Prpi_PieceID);
                    }
                    // A piece with no material, or whose material the service does not return,
                    // keeps this empty view model.
                    MaterialVM material = new MaterialVM();
                    if (item.Prpi_MaterialID != null)
                    {
                        var m = sc.GetMaterialByID((int)item.Prpi_MaterialID);
                        if (m != null)
                        {
                            material = new MaterialVM();
                            material.Hardness = m.Hardness;
                            material.ImagePath = m.ImagePath;
                            material.Name = m.MaterialName;
                            material.MaterialRef = m.MaterialRef;
                            material.SelectedThickness = item.Prpi_Thickness;
                            material.ID = m.MaterialID;
                            // Thicknesses depend on piece, material, patient gender and shoe size.
                            // The (int) cast of the shoe number throws if it is null, and the
                            // outer catch logs that.
                            var thicknesses = sc.GetThicknessesOfPieceAndMaterial(item.Prpi_PieceID, (int)item.Prpi_MaterialID, PodosatControls.Tools.CurrentPatient.Gender, (int)CurrentProject.Proj_ShoeNumber).ToList();
                            material.Thicknesses = thicknesses;
                        }
                    }
                    PieceVM pVM = new PieceVM()
                    {
                        PieceID = item.Prpi_PieceID,
                        Display = item.Prpi_PieceDisplay,
                        ImagePath = item.Prpi_ImagePath,
                        PieceType = item.Prpi_PieceType,
                        Foot = item.Prpi_Foot,
                        UniqueID = item.Prpi_ID,
                        Price = item.Prpi_Price,
                        CanLayOver = item.Prpi_CanPlaceAbove.GetValueOrDefault(),
                        PositionOver = item.Prpi_AboveTemplate.GetValueOrDefault(),
                        Comment = item.Prpi_Comment
                    };
                    pVM.CanLayOver = item.Prpi_CanPlaceAbove.GetValueOrDefault();
                    // The left and right branches differ only in target panel, template order and
                    // the foot checked for cloning.
                    if (pVM.Foot == "left")
                    {
                        ucPieceLine line = new ucPieceLine(pVM, material)
                        {
                            Margin = new System.Windows.Thickness(0, 5, 0, 0)                       
                        };

                        // The comment field is shown for every manufacturing type except the one
                        // tested here.
                        if(CurrentProject.Proj_ManifacturingType != "CAPRON")
                        {
                            line.PieceCommentVisiiblity = Visibility.Visible;
                        }
                        // Lines are editable only in thermo mode.
                        line.Editable = this.Thermo;
                        line.ThicknessChanged += new ucPieceLine.ThicknessChangedEventHandler(Line_ThicknessChanged);
                        line.CommentChanged += new ucPieceLine.CommentChangedEventHandler(Line_CommentChanged);
                        line.MaterialClicked += new ucPieceLine.MaterialClickChangedEventHandler(Line_MaterialClicked);
                        line.OnDelete += new ucPieceLine.DeleteEventHandler(Line_OnDelete);
                        line.OnClone += new ucPieceLine.CloneEventHandler(Line_OnClone);
                        line.PositionChanged += new ucPieceLine.PositionChangedEventHandler(Line_PositionChanged);
                        // Cloning to the right is offered only when no piece with the same PieceID
                        // already exists on the right foot.
                        line.CanClone = !CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_PieceID == pVM.PieceID && ro.Prpi_Foot == "right");
                        // In thermo mode lines are appended in load order; otherwise their
                        // position depends on the left template order.
                        if (this.Thermo == true)
                        {
                            this.spLeftPieces.Children.Add(line);
                        } else
                        {
                            // A piece ordered after the template is appended. Otherwise, including
                            // when either order is null, it is inserted just before the panel's
                            // current last child. Example: with template order 2, piece order 3 is
                            // appended and piece order 1 goes before the last child. The Insert
                            // needs at least one child already in the panel.
                            if (item.Prpi_Order > CurrentProject.Proj_LeftTemplateOrder && item.Prpi_Order != null && CurrentProject.Proj_LeftTemplateOrder != null)
                            {
                                this.spLeftPieces.Children.Add(line);
                            }
                            else
                            {
                                this.spLeftPieces.Children.Insert(spLeftPieces.Children.Count - 1, line);
                            }
                        }
                        
                    }
                    else
                    {
                        ucPieceLine line = new ucPieceLine(pVM, material)
                        {
                            Margin = new System.Windows.Thickness(0, 5, 0, 0)
                        };

                        if (CurrentProject.Proj_ManifacturingType != "CAPRON")
                        {
                            line.PieceCommentVisiiblity = Visibility.Visible;
                        }
                        line.Editable = this.Thermo;
                        line.ThicknessChanged += new ucPieceLine.ThicknessChangedEventHandler(Line_ThicknessChanged);
                        line.CommentChanged += new ucPieceLine.CommentChangedEventHandler(Line_CommentChanged);
                        line.MaterialClicked += new ucPieceLine.MaterialClickChangedEventHandler(Line_MaterialClicked);
                        line.OnDelete += new ucPieceLine.DeleteEventHandler(Line_OnDelete);
                        line.OnClone += new ucPieceLine.CloneEventHandler(Line_OnClone);
                        line.PositionChanged += new ucPieceLine.PositionChangedEventHandler(Line_PositionChanged);
                        // Cloning to the left is offered only when no piece with the same PieceID
                        // already exists on the left foot.
                        line.CanClone = !CurrentProject.WorkshopProject_Piece.Any(ro => ro.Prpi_PieceID == pVM.PieceID && ro.Prpi_Foot == "left");
                        if (this.Thermo == true)
                        {
                            this.spRightPieces.Children.Add(line);
                        } else
                        {
                            // Same placement rule as the left foot, compared against the right
                            // template order.
                            if(item.Prpi_Order > CurrentProject.Proj_RightTemplateOrder && item.Prpi_Order != null && CurrentProject.Proj_RightTemplateOrder != null)
                            {
                                this.spRightPieces.Children.Add(line);
                            } else
                            {
                                this.spRightPieces.Children.Insert(spRightPieces.Children.Count - 1, line);
                            }
                        }                        
                    }
                }



            }
            catch (Exception e1)
            {
                LogManager.ParseError(e1, "LoadPieces");
            }
        }

        /// <summary>
        /// Copies the edited comment onto the matching project piece. A missing piece is ignored,
        /// and nothing is saved here.
        /// </summary>
        private void Line_CommentChanged(object sender)
        {
            try
            {
                var pieceToChange = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == (sender as ucPieceLine).CurrentPiece.UniqueID);
                if (pieceToChange != null)
                {
                    pieceToChange.Prpi_Comment = (sender as ucPieceLine).Comment;
                }
            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "ChangeThicknessOfPiece");
            }
        }
        /// <summary>
        /// Stores whether the piece sits above the template. The save runs only when the piece is
        /// found.
        /// </summary>
        private void Line_PositionChanged(object sender)
        {
            try
            {
                var pieceToChange = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == (sender as ucPieceLine).CurrentPiece.UniqueID);
                if (pieceToChange != null)
                {
                    pieceToChange.Prpi_AboveTemplate = (sender as ucPieceLine).AboveTemplate;
                    SaveProject(false, true,true);
                }
            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "PositionChanged");
            }
        }
        /// <summary>
        /// Clones a piece onto the opposite foot. The line's own PieceVM is changed in place,
        /// taking its material ID and thickness, before being passed to AddPieceToProject.
        /// </summary>
        private void Line_OnClone(object sender)
        {
            ucPieceLine line = sender as ucPieceLine;
            PieceVM piece = line.CurrentPiece;
            piece.SelectedMaterialID = line.CurrentMaterial.ID;
            piece.SelectedThickness = line.CurrentMaterial.SelectedThickness;
            // Strips the foot-specific file suffixes so the clone's display name carries no side.
            // Example: "ARCH-G-H.STL" matches none of the earlier patterns, and the "-G-H.STL"
            // replace turns it into "ARCH".
            piece.Display = piece.Display.Replace("-D.STL", "").Replace("-G.STL", "").Replace("-D-F.STL", "").Replace("-G-F.STL", "").Replace("-D-H.STL", "").Replace("-G-H.STL", "");
            // The target foot is the opposite of the source: "left" gives "right", and any other
            // value gives "left".
            AddPieceToProject(piece, (sender as ucPieceLine).CurrentPiece.Foot == "left" ? "right" : "left");
            CurrentProject.Proj_PractitionerID = PodosatControls.Tools.CurrentPrat.Prac_ID;
            // The project is written through the data provider and then through SaveProject.
            // LoadPieces rebuilds the panels so the new piece appears and the CanClone flags are
            // recomputed.
            PodosatDataProvider.SaveWorkshopProject(CurrentProject);
            SaveProject(true, true,true);
            LoadPieces();
        }

        /// <summary>
        /// Deletion proceeds only when the user answers Yes to the localised prompt. The piece then
        /// leaves the project collection, its foot's 3D scene and the database. The project is
        /// saved and the panels are rebuilt.
        /// </summary>
        private void Line_OnDelete(object sender)
        {
            if (LogManager.CapronMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "delete-piece"), "Cadélio", true) == MessageBoxResult.Yes)
            {
                WorkshopProject_Piece toDelete = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == (sender as ucPieceLine).CurrentPiece.UniqueID);
                CurrentProject.WorkshopProject_Piece.Remove(toDelete);
                TDHelper.RemoveEntityFromScene((sender as ucPieceLine).CurrentPiece.Foot == "left" ? sceneLeft : sceneRight, toDelete.Prpi_ID);
                PodosatDataProvider.DeleteWorkshopProjectPieceByID((sender as ucPieceLine).CurrentPiece.UniqueID);
                CurrentProject.Proj_PractitionerID = PodosatControls.Tools.CurrentPrat.Prac_ID;
                PodosatDataProvider.SaveWorkshopProject(CurrentProject);
                SaveProject(true, true,true);
                LoadPieces();
            }
        }

        /// <summary>
        /// Opens the piece selector for the clicked line, parameterised by shoe number, patient
        /// gender and that line's foot. Its validation is handled by Ps_Validated.
        /// </summary>
        private void Line_MaterialClicked(object sender)
        {
            ucPieceLine line = sender as ucPieceLine;
            PieceSelector ps = new PieceSelector(line.CurrentPiece, (int)CurrentProject.Proj_ShoeNumber, PodosatControls.Tools.CurrentPatient.Gender, line.WhichFoot);
            // Intern is true only for the manufacturing type tested here.
            ps.Intern = CurrentProject.Proj_ManifacturingType == "INTERN" ? true : false;
            ps.Validated += new PieceSelector.ValidatedEventHandler(Ps_Validated);
            grdPieceConceptor.Children.Clear();
            grdPieceConceptor.Children.Add(ps);
            brdPiecePopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Unlike the comment handler, this saves even when no matching piece is found.
        /// </summary>
        private void Line_ThicknessChanged(object sender)
        {
            try
            {
                var pieceToChange = CurrentProject.WorkshopProject_Piece.FirstOrDefault(ro => ro.Prpi_ID == (sender as ucPieceLine).CurrentPiece.UniqueID);
                if (pieceToChange != null)
                {
                    pieceToChange.Prpi_Thickness = (sender as ucPieceLine).NewThickness;
                }
                SaveProject(true,true,true);
            }
            catch (Exception e)
            {
                LogManager.ParseError(e, "ChangeThicknessOfPiece");
            }
        }

        /// <summary>
        /// Builds the recover row. In thermo mode it adds a control that edits the finishing and
        /// Proj_ARC, then returns. Otherwise a material line is shown only when the project has the
        /// recover flag and a recover material ID.
        /// </summary>
        private void LoadRecoverIfNecessary(PodosatControls.Podosat7WebService.ServiceClient sc)
        {
            // The thermo branch adds a new control without clearing grdRecoverVisualisation first,
            // and the return skips the material-based path.
            if (this.Thermo)
            {
                ucRecoverForThermo recover = new ucRecoverForThermo(CurrentProject.Proj_FinitionID, CurrentProject.Proj_ARC);
                recover.FinishingChanged += Rft_FinishingChanged;
                recover.ArcChanged += Rft_ArcChanged;
                this.grdRecoverVisualisation.Children.Add(recover);
                grdRecoverVisualisation.Visibility = Visibility.Visible;
                return;
            }
            if (CurrentProject.Proj_Recover == true && CurrentProject.Proj_RecoverMaterialID != null)
            {
                // Rebuilding is skipped when the displayed line already shows the same material,
                // thickness and finition.
                if (MustLoadRecoverLine())
                {
                    grdRecoverVisualisation.Visibility = Visibility.Visible;
                    var material = sc.GetMaterialByID((int)CurrentProject.Proj_RecoverMaterialID);
                    if (material != null)
                    {

                        MaterialVM mat = new MaterialVM();
                        mat.Hardness = material.Hardness;
                        mat.ImagePath = material.ImagePath;
                        mat.Name = material.MaterialName;
                        mat.MaterialRef = material.MaterialRef;
                        mat.SelectedThickness = CurrentProject.Proj_RecoverMaterialThickness;
                        mat.ID = material.MaterialID;
                        mat.TemplateID = CurrentProject.Proj_MACTemplateID;
                        mat.RecoverFinitionID = CurrentProject.Proj_FinitionID;
                        // The thickness list holds only the project's current recover thickness,
                        // so the line offers that single value.
                        mat.Thicknesses = new List<decimal?>();
                        mat.Thicknesses.Add(CurrentProject.Proj_RecoverMaterialThickness);

                        ucRecoverMaterialLine recoverLine = new ucRecoverMaterialLine(mat);
                        // Comment editing is shown and wired for every manufacturing type except
                        // the one tested here.
                        if(CurrentProject.Proj_ManifacturingType != "CAPRON")
                        {
                            recoverLine.CommentVisitility = Visibility.Visible;
                            recoverLine.RecoverComment = CurrentProject.Proj_RecoverComment;
                            recoverLine.RecoverCommentChanged += Line_RecoverCommentChanged;
                        }
                        recoverLine.MaterialClicked += new ucRecoverMaterialLine.MaterialClickChangedEventHandler(RecoverLine_MaterialClicked);
                        recoverLine.ThicknessChanged += new ucRecoverMaterialLine.ThicknessChangedEventHandler(Line_ThicknessChanged1);
                        this.grdRecoverVisualisation.Children.Add(recoverLine);
                    }

                }
            }
            else
            {
                // Without the recover flag or a material ID the row is hidden; its children are
                // not removed.
                this.grdRecoverVisualisation.Visibility = Visibility.Hidden;

            }
        }
        /// <summary>
        /// This handler and the two below only write project fields; none of them saves.
        /// </summary>
        private void Line_RecoverCommentChanged(string comment)
        {
            CurrentProject.Proj_RecoverComment = comment;
        }
        private void Rft_ArcChanged(string arc)
        {
            CurrentProject.Proj_ARC = arc;
        }

        private void Rft_FinishingChanged(int? finishingID)
        {
            CurrentProject.Proj_FinitionID = finishingID;
        }

        /// <summary>
        /// The recover thickness is stored on the project itself, so no piece lookup is needed. The
        /// visualisation is rebuilt after the save.
        /// </summary>
        private void Line_ThicknessChanged1(object sender)
        {
            decimal newThickness = (sender as ucRecoverMaterialLine).NewThickness;
            CurrentProject.Proj_RecoverMaterialThickness = newThickness;
            SaveProject(true,true,true);
            InitVisualisation(true);
        }

        /// <summary>
        /// Opens a material selector for the recover material; its validation goes to Ms_Validated
        /// and cancel to Ms_Cancelled.
        /// </summary>
        private void RecoverLine_MaterialClicked(object sender)
        {
            MaterialSelector ms = new MaterialSelector(false, 0);
            ms.Validated += new MaterialSelector.ValidatedEventHandler(Ms_Validated);
            ms.Cancelled += new MaterialSelector.CanceldEventHandler(Ms_Cancelled);
            grdPieceConceptor.Children.Clear();
            grdPieceConceptor.Children.Add(ms);
            brdPiecePopup.Visibility = Visibility.Visible;
        }

        private void Ms_Cancelled(object sender)
        {
            this.grdPieceConceptor.Children.Clear();
            brdPiecePopup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns false only when the first child, read as a ucRecoverMaterialLine, matches the
        /// project's recover material ID, thickness and finition. An empty grid or any difference
        /// returns true. Example: same material and finition but thickness 3 shown against 4 stored
        /// returns true.
        /// </summary>
        private bool MustLoadRecoverLine()
        {
            if (grdRecoverVisualisation.Children.Count != 0)
            {
                if (((grdRecoverVisualisation.Children[0] as ucRecoverMaterialLine).CurrentMaterial.ID == CurrentProject.Proj_RecoverMaterialID)
                    && ((grdRecoverVisualisation.Children[0] as ucRecoverMaterialLine).CurrentMaterial.SelectedThickness == CurrentProject.Proj_RecoverMaterialThickness)
                    && ((grdRecoverVisualisation.Children[0] as ucRecoverMaterialLine).CurrentMaterial.RecoverFinitionID == CurrentProject.Proj_FinitionID))
                {
                    return false;
                }
            }
            return true;
        }




    }
}

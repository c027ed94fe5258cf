/*
 * Lists the current practitioner's saved project templates as tiles and lets the practitioner save
 * the open project as a new template. GetModels rebuilds the wrap panel from the data provider
 * each time the panel loads and after each save, adding one tile per template plus a final empty
 * "add" tile. Clicking the add tile asks the parent conceptor to prepare for a template.
 * Validating it copies the parent's current project, with its pieces and, for thermo projects, its
 * thermo pieces, into a template record. That record is announced through OnReadyForImage,
 * inserted, and the list is reloaded. Apply and delete on existing tiles are only relayed to
 * outside subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PodosatAtelier.Commun;
using PodosatControls.SecondaryControls.Atelier;
using PodosatLogManager;
using P7DataCenter;
using PodosatControls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PodosatControls.SecondaryControls.Atelier;
using P7DataCenter;
using PodosatLogManager;
using P7DataCenter.Models;
using PrideVik.LIB;
using Podosat3DCore.Core;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace PodosatAtelier.Commun
{
    /// <summary>
    /// Interaction logic for PractitionerModels.xaml
    /// </summary>
    public partial class PractitionerModels : UserControl
    {

        #region EVENTS

        /// <summary>
        /// Raised with the ModelPresenter tile whose template was applied; this control only
        /// forwards it and does not touch the project itself.
        /// </summary>
        public delegate void OnModelApplied(object sender);

        public event OnModelApplied ModelApplied;

        /// <summary>
        /// Raised with the ModelPresenter tile whose template was deleted; the tile list is not
        /// reloaded here, so removal from the panel is left to the subscriber.
        /// </summary>
        public delegate void OnModelRemoved(object sender);

        public event OnModelRemoved ModelRemoved;

        /// <summary>
        /// Receives the image file name of a template about to be inserted, in the form of eight
        /// characters followed by ".jpg".
        /// </summary>
        public delegate void OnReadyForImageEventHandler(string imageName);

        public event OnReadyForImageEventHandler OnReadyForImage;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Source of CurrentProject for both listing and saving templates; it must be set before
        /// the panel loads, because GetModels reads it without a null check.
        /// </summary>
        public ClassicSoleConceptor MyParent { get; set; }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The parent is stored after InitializeComponent but before Loaded can fire, so GetModels
        /// always sees it.
        /// </summary>
        public PractitionerModels(ClassicSoleConceptor myParent)
        {
            InitializeComponent();
            this.MyParent = myParent;
        }

        #endregion

        #region EVENT MANAGERS

        private void wpLayout_Loaded(object sender, RoutedEventArgs e)
        {
            GetModels();
        }

        #endregion

        private void GetModels()
        {
            // Clearing first keeps repeated loads and post-save reloads from stacking duplicate
            // tiles.
            wpLayout.Children.Clear();

            //Get all models for current practitioner
            
            List<WorkshopProjectTemplate> templates = PodosatDataProvider.GetProjectTemplates(PodosatControls.Tools.CurrentPrat.Prac_ID, MyParent.CurrentProject.Proj_ManifacturingType, MyParent.CurrentProject.Proj_Type);
            // Filtered by practitioner and by the current project's manufacturing type and project
            // type, so only templates matching the open project are shown.
            ModelPresenter mp = null;

            foreach (WorkshopProjectTemplate template in templates)
            {
                // Each saved template gets a 166 by 166 tile wired to Clicked, Applied and
                // Deleted, but not Validated; saving is only possible from the add tile.
                mp = new ModelPresenter(new ProjectTemplateVM() { ID = template.Prtm_ID, RefShoeSize = (int)template.Prtm_RefShoeSize, ImagePath = template.Prtm_ImagePath, Display = template.Prtm_Description });
                mp.Width = 166;
                mp.Height = 166;
                mp.Margin = new Thickness(4);
                mp.Clicked += mp_Clicked;
                mp.Applied += mp_Applied;
                mp.Deleted += mp_Deleted;
                wpLayout.Children.Add(mp);
            }
            // A presenter with a null template is the "add" tile; it is always appended last and
            // is the only tile wired to Validated.
            mp = new ModelPresenter(null);
            mp.Width = 166;
            mp.Height = 166;
            mp.Margin = new Thickness(4);
            mp.Clicked += mp_Clicked;
            mp.Validated += mp_Validated;
            wpLayout.Children.Add(mp);
        }

        private void mp_Deleted(object sender)
        {
            // The null checks on this event and on ModelApplied keep a click from throwing when
            // nobody has subscribed.
            if (ModelRemoved != null)
                ModelRemoved.Invoke(sender);
        }

        private void mp_Applied(object sender)
        {
            if (ModelApplied != null)
                ModelApplied.Invoke(sender);
        }

        /// <summary>
        /// Snapshots the parent's current project into a new template named after the add tile's
        /// ModelName; the practitioner ID is used as both creator and owner.
        /// </summary>
        private void mp_Validated(object sender)
        {
            try
            {
                WorkshopProject project = MyParent.CurrentProject;

                // Every project setting is copied field by field; a field added to WorkshopProject
                // but not listed here is silently left at its default in saved templates.
                WorkshopProjectTemplate template = new WorkshopProjectTemplate()
                                {
                                    Prtm_CreatedBy = Tools.CurrentPrat.Prac_ID,
                                    Prtm_CreatedDate = DateTime.Now,
                                    Prtm_Description = (sender as ModelPresenter).ModelName,
                                    Prtm_FinitionID = project.Proj_FinitionID,
                                    Prtm_FormID = project.Proj_FormID,
                                    Prtm_ID = Guid.NewGuid().ToString(),
                                    Prtm_ImagePath = "",
                                    Prtm_MACTemplateID = project.Proj_MACTemplateID,
                                    Prtm_MillingBlockDeliveryStatus = project.Proj_MillingBlockDeliveryStatus,
                                    Prtm_MillingBlockID = project.Proj_MillingBlockID,
                                    Prtm_MillingBlockImageName = project.Proj_MillingBlockImageName,
                                    Prtm_MillingBlockName = project.Proj_MillingBlockName,
                                    Prtm_ManifacturingType = project.Proj_ManifacturingType,
                                    Prtm_ModelID = project.Proj_ModelID,
                                    Prtm_ModelName = project.Proj_ModelName,
                                    Prtm_Name = project.Proj_Name,
                                    Prtm_PractitionerID = Tools.CurrentPrat.Prac_ID,
                                    Prtm_Recover = project.Proj_Recover,
                                    Prtm_RecoverMaterialID = project.Proj_RecoverMaterialID,
                                    Prtm_RecoverMaterialThickness = project.Proj_RecoverMaterialThickness,
                                    Prtm_Ref = project.Proj_Ref,
                                    Prtm_SendPositifsToClient = project.Proj_SendPositifsToClient,
                                    Prtm_SubTemplateID = project.Proj_SubTemplateID,
                                    Prtm_TemplateComment = project.Proj_TemplateComment,
                                    Prtm_TemplateSurface = project.Proj_TemplateSurface,
                                    Prtm_TemplateMaterialID = project.Proj_TemplateMaterialID,
                                    Prtm_TemplateThickness = project.Proj_TemplateThickness,
                                    Prtm_ThermoFormingType = project.Proj_ThermoFormingType,
                                    Prtm_ThermoModelModified = project.Proj_ThermoModelModified,
                                    Prtm_Type = project.Proj_Type,
                                    Prtm_VelcroBand = project.Proj_VelcroBand,
                                    Prtm_ARC = project.Proj_ARC,
                                    Prtm_ConfigurateurSemellesConfigID = project.Proj_ConfigurateurSemellesConfigID,
                                    Prtm_LeftTemplateOrder = project.Proj_LeftTemplateOrder,
                                    Prtm_RightTemplateOrder = project.Proj_RightTemplateOrder,
                                    Prtm_Template = project.Proj_Template,
                                    Prtm_RefShoeSize = project.Proj_ShoeNumber
                };

                // The image name comes from the first eight characters of the new GUID, so a GUID
                // beginning "3f2504e0-4f89-..." yields "3f2504e0.jpg"; the initializer's empty
                // string is only a placeholder until this line.
                template.Prtm_ImagePath = template.Prtm_ID.Substring(0,8) + ".jpg";

                // Each piece gets a fresh ID, while Ptpi_InitialPieceID keeps the source piece's
                // ID as the link back to the project piece it came from.
                foreach (WorkshopProject_Piece piece in project.WorkshopProject_Piece)
                    template.WorkshopProjectTemplate_Piece.Add(new WorkshopProjectTemplate_Piece() {
                                                                    Ptpi_AboveTemplate = piece.Prpi_AboveTemplate,
                                                                    Ptpi_CanPlaceAbove = piece.Prpi_CanPlaceAbove,
                                                                    Ptpi_Comment = piece.Prpi_Comment,
                                                                    Ptpi_Date = piece.Prpi_Date,
                                                                    Ptpi_Foot = piece.Prpi_Foot,
                                                                    Ptpi_FromConfigSemelle = piece.Prpi_FromConfigSemelle,
                                                                    Ptpi_ID = Guid.NewGuid().ToString(),
                                                                    Ptpi_ImagePath = piece.Prpi_ImagePath,
                                                                    Ptpi_MaterialID = piece.Prpi_MaterialID,
                                                                    Ptpi_Order = piece.Prpi_Order,
                                                                    Ptpi_PieceDisplay = piece.Prpi_PieceDisplay,
                                                                    Ptpi_PieceID = piece.Prpi_PieceID,
                                                                    Ptpi_PieceType = piece.Prpi_PieceType,
                                                                    Ptpi_StlPath = piece.Prpi_StlPath,
                                                                    Ptpi_Thickness = piece.Prpi_Thickness,
                                                                    Ptpi_InitialPieceID = piece.Prpi_ID,
                                                                    Ptpi_PieceBySize = piece.Prpi_PieceBySize,
                                                                    Ptpi_PieceCode = piece.Prpi_PieceCode
                    });

                // Thermo pieces are only copied for "THERMO-NATURAL" projects; each one is tied to
                // the new template through ThMp_TemplateID and gets an empty comment.
                if (MyParent.CurrentProject.Proj_Type == "THERMO-NATURAL")
                    foreach (WorkshopProject_ThermoPieces thermoPiece in MyParent.CurrentProject.WorkshopProject_ThermoPieces)
                        template.WorkshopProjectTemplate_ThermoPieces.Add(new WorkshopProjectTemplate_ThermoPieces() {
                                                                                ThMp_Comment = "",
                                                                                ThMp_Foot = thermoPiece.Thpi_Foot,
                                                                                ThMp_ID = Guid.NewGuid().ToString(),
                                                                                ThMp_ImagePath = thermoPiece.Thpi_ImagePath,
                                                                                ThMp_MaterialCompatibilityID = thermoPiece.Thpi_MaterialCompatibilityID,
                                                                                ThMp_MaterialLength = thermoPiece.Thpi_MaterialLength,
                                                                                ThMp_MaterialName = thermoPiece.Thpi_MaterialName,
                                                                                ThMp_MaterialRef = thermoPiece.Thpi_MaterialRef,
                                                                                ThMp_MaterialWidth = thermoPiece.Thpi_MaterialWidth,
                                                                                ThMp_Order = thermoPiece.Thpi_Order,
                                                                                ThMp_PieceDisplay = thermoPiece.Thpi_PieceDisplay,
                                                                                ThMp_PieceID = thermoPiece.Thpi_PieceID,
                                                                                ThMp_PieceType = thermoPiece.Thpi_PieceType,
                                                                                ThMp_Surface = thermoPiece.Thpi_Surface,
                                                                                ThMp_TemplateID = template.Prtm_ID,
                                                                                ThMp_Thickness = thermoPiece.Thpi_Thickness,
                                                                                ThMp_UniqueID = thermoPiece.Thpi_UniqueID,
                                                                                ThMp_CompositionID = thermoPiece.ThMp_CompositionID
                        });

                // Raised synchronously before the insert, so whatever a subscriber does with the
                // image name finishes before the template reaches the data provider.
                if (OnReadyForImage != null)
                    OnReadyForImage(template.Prtm_ImagePath);

                PodosatDataProvider.InsertProjectTemplate(template);

                // Reloading puts the new template's tile in front of a fresh add tile.
                GetModels();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; if anything throws before GetModels, the
                // panel keeps showing the previous list.
                PodosatLogManager.LogManager.ParseError(ex, "ModelValidated", false);
            }
        }

        /// <summary>
        /// Only the add tile reacts to a plain click; tiles holding a saved template are ignored
        /// here and act through Applied and Deleted instead.
        /// </summary>
        private void mp_Clicked(object sender)
        {
            if ((sender as ModelPresenter).CurrentTemplate == null)
            {
                // Thermo projects can always start a template, while other projects need at least
                // one piece.
                if(MyParent.CurrentProject.Proj_Type == "THERMO-NATURAL")
                {
                    (sender as ModelPresenter).ShowAddBorder();
                    // The add border is shown before PrepareForTemplate is called, in both allowed
                    // branches.
                    MyParent.PrepareForTemplate();
                }
                else
                {
                    if (MyParent.CurrentProject.WorkshopProject_Piece.Count > 0)
                    {
                        (sender as ModelPresenter).ShowAddBorder();
                        MyParent.PrepareForTemplate();
                    }
                    else
                    {
                        // With no pieces, a localized "no-piece-selected" caption is shown and
                        // nothing is prepared.
                        LogManager.TorravexMessageBox(PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-piece-selected"), Tools.ProductName, false);
                    }
                }
            }
        }
    }
}

/*
 * Shows the saved templates that match the current practitioner and the parent project's
 * manufacturing type and project type, each as a ModelPresenter tile in wpLayout. A final blank
 * tile is added for saving a new template. Clicking the blank tile prepares the parent for a
 * capture. Validating it copies the current project, with its pieces, into a new
 * WorkshopProjectTemplate, announces the image name, inserts the template, rebuilds the list and
 * then notifies the parent. Apply and delete on existing tiles are raised again as ModelApplied
 * and ModelRemoved, and cancel on any tile calls the parent's ModelValidated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using P7DataCenter;
using PodosatControls.SecondaryControls.Atelier;
using PodosatControls;
using PodosatLogManager;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for InsoleTemplates.xaml
    /// </summary>
    public partial class InsoleTemplates : UserControl
    {
        /// <summary>
        /// Receives the image file name of a template being saved. It is raised before
        /// InsertProjectTemplate runs.
        /// </summary>
        public delegate void OnReadyForImageEventHandler(string imageName);
        public event OnReadyForImageEventHandler OnReadyForImage;
        /// <summary>
        /// The sender of these two events is the tile that raised Applied or Deleted. Nothing else
        /// is done here.
        /// </summary>
        public delegate void OnModelApplied(object sender);
        public event OnModelApplied ModelApplied;
        public delegate void OnModelRemoved(object sender);
        public event OnModelRemoved ModelRemoved;

        /// <summary>
        /// Must be set before Loaded fires. GetModels and every handler read CurrentProject and
        /// call back into it.
        /// </summary>
        public ucIntegration MyParent { get; set; }

        public InsoleTemplates(ucIntegration _myParent)
        {
            InitializeComponent();
            this.MyParent = _myParent;
        }

        /// <summary>
        /// Clears wpLayout, then rebuilds it. Each template becomes a 180-unit tile wired for
        /// click, apply, delete and cancel. After that comes one 190-unit tile with a null view
        /// model, wired for validate instead of apply and delete. For example, three templates give
        /// four children, and an empty list gives only the blank tile.
        /// </summary>
        void GetModels()
        {
            wpLayout.Children.Clear();
            List<WorkshopProjectTemplate> list = PodosatDataProvider.GetProjectTemplates(Tools.CurrentPrat.Prac_ID, MyParent.CurrentProject.Proj_ManifacturingType, MyParent.CurrentProject.Proj_Type);
            ModelPresenter mp = null;
            foreach (WorkshopProjectTemplate item in list)
            {
                P7DataCenter.Models.ProjectTemplateVM vm = new P7DataCenter.Models.ProjectTemplateVM();
                vm.ID = item.Prtm_ID;
                vm.ImagePath = item.Prtm_ImagePath;
                vm.Display = item.Prtm_Description;
                mp = new ModelPresenter(vm);
                mp.Width = 180;
                mp.Height = 180;
                mp.Margin = new Thickness(4);
                mp.Clicked += new ModelPresenter.ClickedEventHandler(Mp_Clicked);
                mp.Applied += new ModelPresenter.ApplyEventHandler(Mp_Applied);
                mp.Deleted += new ModelPresenter.DeleteEventhandler(Mp_Deleted);
                mp.Cancelled += new ModelPresenter.CancelledEventhandler(Mp_Cancelled);
                wpLayout.Children.Add(mp);
            }
            // This blank tile is the one whose CurrentTemplate is null in Mp_Clicked, and the only
            // one hooked to Mp_Validated.
            mp = new PodosatControls.SecondaryControls.Atelier.ModelPresenter(null);
            mp.Width = 190;
            mp.Height = 190;
            mp.Margin = new Thickness(4);
            mp.Clicked += new ModelPresenter.ClickedEventHandler(Mp_Clicked);
            mp.Validated += new ModelPresenter.ValidatedEventHandler(Mp_Validated);
            mp.Cancelled += new ModelPresenter.CancelledEventhandler(Mp_Cancelled);
            wpLayout.Children.Add(mp);
        }

        /// <summary>
        /// Cancelling on any tile makes the same parent call that follows a successful save.
        /// </summary>
        private void Mp_Cancelled(object sender)
        {
            MyParent.ModelValidated();
        }

        private void Mp_Deleted(object sender)
        {
            if (ModelRemoved != null) ModelRemoved(sender);
        }

        private void Mp_Applied(object sender)
        {
            if (ModelApplied != null) ModelApplied(sender);
        }

        /// <summary>
        /// The steps run in a fixed order: build the template, raise OnReadyForImage, insert,
        /// rebuild the tiles so the new one appears, and finally notify the parent. Any exception
        /// stops the sequence and is only logged, so the list is not refreshed and the parent is
        /// not notified.
        /// </summary>
        private void Mp_Validated(object sender)
        {
            try
            {
                WorkshopProject wp = MyParent.CurrentProject;
                WorkshopProjectTemplate wpt = new WorkshopProjectTemplate();
                wpt.Prtm_CreatedBy = Tools.CurrentPrat.Prac_ID;
                wpt.Prtm_CreatedDate = DateTime.Now;
                // The name comes from the tile that raised Validated, which is the blank tile
                // built in GetModels.
                wpt.Prtm_Description = (sender as ModelPresenter).ModelName;
                wpt.Prtm_FinitionID = wp.Proj_FinitionID;
                // A new GUID string becomes the template ID. Its first eight characters, the first
                // hex group of the default format, plus ".jpg" give the image file name.
                wpt.Prtm_ID = Guid.NewGuid().ToString();
                wpt.Prtm_ImagePath = wpt.Prtm_ID.Substring(0, 8) + ".jpg";
                wpt.Prtm_MACTemplateID = wp.Proj_MACTemplateID;
                wpt.Prtm_ManifacturingType = wp.Proj_ManifacturingType;
                wpt.Prtm_ModelID = wp.Proj_ModelID;
                wpt.Prtm_PractitionerID = Tools.CurrentPrat.Prac_ID;
                wpt.Prtm_FinitionID = wp.Proj_FinitionID;
                wpt.Prtm_Recover = wp.Proj_Recover;
                wpt.Prtm_RecoverMaterialID = wp.Proj_RecoverMaterialID;
                wpt.Prtm_RecoverMaterialThickness = wp.Proj_RecoverMaterialThickness;
                wpt.Prtm_Ref = wp.Proj_Ref;
                wpt.Prtm_Template = wp.Proj_Template;
                wpt.Prtm_TemplateComment = wp.Proj_TemplateComment;
                wpt.Prtm_TemplateMaterialID = wp.Proj_TemplateMaterialID;
                wpt.Prtm_TemplateSurface = wp.Proj_TemplateSurface;
                wpt.Prtm_TemplateThickness = wp.Proj_TemplateThickness;
                wpt.Prtm_ThermoFormingType = wp.Proj_ThermoFormingType;
                wpt.Prtm_Type = wp.Proj_Type;
                wpt.Prtm_VelcroBand = wp.Proj_VelcroBand;
                wpt.Prtm_LeftTemplateOrder = wp.Proj_LeftTemplateOrder;
                wpt.Prtm_RightTemplateOrder = wp.Proj_RightTemplateOrder;
                wpt.Prtm_ARC = wp.Proj_ARC;
                wpt.Prtm_ConfigurateurSemellesConfigID = wp.Proj_ConfigurateurSemellesConfigID;
                wpt.Prtm_FormID = wp.Proj_FormID;
                wpt.Prtm_MillingBlockDeliveryStatus = wp.Proj_MillingBlockDeliveryStatus;
                wpt.Prtm_MillingBlockID = wp.Proj_MillingBlockID;
                wpt.Prtm_MillingBlockImageName = wp.Proj_MillingBlockImageName;
                wpt.Prtm_MillingBlockName = wp.Proj_MillingBlockName;
                wpt.Prtm_ModelName = wp.Proj_ModelName;
                wpt.Prtm_Name = wp.Proj_Name;
                wpt.Prtm_SendPositifsToClient = wp.Proj_SendPositifsToClient;
                wpt.Prtm_SubTemplateID = wp.Proj_SubTemplateID;
                wpt.Prtm_ThermoModelModified = wp.Proj_ThermoModelModified;
                // The project's shoe number is stored as the template's reference shoe size.
                wpt.Prtm_RefShoeSize = wp.Proj_ShoeNumber;
                wpt.Prtm_LeftBaseHardness = wp.Proj_LeftBaseHardness;
                wpt.Prtm_RightBaseHardness = wp.Proj_RightBaseHardness;

                // Each project piece is copied with a new ID. The source piece's ID is kept in
                // Ptpi_InitialPieceID.
                foreach (WorkshopProject_Piece p in wp.WorkshopProject_Piece)
                {
                    wpt.WorkshopProjectTemplate_Piece.Add(new WorkshopProjectTemplate_Piece()
                    {
                        Ptpi_AboveTemplate = p.Prpi_AboveTemplate,
                        Ptpi_CanPlaceAbove = p.Prpi_CanPlaceAbove,
                        Ptpi_Comment = p.Prpi_Comment,
                        Ptpi_Date = p.Prpi_Date,
                        Ptpi_Foot = p.Prpi_Foot,
                        Ptpi_FromConfigSemelle = p.Prpi_FromConfigSemelle,
                        Ptpi_ID = Guid.NewGuid().ToString(),
                        Ptpi_ImagePath = p.Prpi_ImagePath,
                        Ptpi_MaterialID = p.Prpi_MaterialID,
                        Ptpi_Order = p.Prpi_Order,
                        Ptpi_PieceDisplay = p.Prpi_PieceDisplay,
                        Ptpi_PieceID = p.Prpi_PieceID,
                        Ptpi_PieceType = p.Prpi_PieceType,
                        Ptpi_StlPath = p.Prpi_StlPath,
                        Ptpi_Thickness = p.Prpi_Thickness,
                        Ptpi_InitialPieceID = p.Prpi_ID,
                        Ptpi_PieceBySize = p.Prpi_PieceBySize,
                        Ptpi_PieceCode = p.Prpi_PieceCode,
                        Ptpi_Hardness = p.Prpi_Hardness
                    });
                }

                // thermo template
                if (MyParent.CurrentProject.Proj_Type == "THERMO-CUSTOM-SHAPE")
                {
                    // Thermo pieces are copied only for the "THERMO-CUSTOM-SHAPE" project type.
                    // Each copy gets a new ID, an empty comment and a link back to this template's
                    // ID, while the UniqueID is carried over.
                    foreach (WorkshopProject_ThermoPieces p in MyParent.CurrentProject.WorkshopProject_ThermoPieces)
                    {
                        wpt.WorkshopProjectTemplate_ThermoPieces.Add(new WorkshopProjectTemplate_ThermoPieces()
                        {
                            ThMp_Comment = "",
                            ThMp_Foot = p.Thpi_Foot,
                            ThMp_ID = Guid.NewGuid().ToString(),
                            ThMp_ImagePath = p.Thpi_ImagePath,
                            ThMp_MaterialCompatibilityID = p.Thpi_MaterialCompatibilityID,
                            ThMp_MaterialLength = p.Thpi_MaterialLength,
                            ThMp_MaterialName = p.Thpi_MaterialName,
                            ThMp_MaterialRef = p.Thpi_MaterialRef,
                            ThMp_MaterialWidth = p.Thpi_MaterialWidth,
                            ThMp_Order = p.Thpi_Order,
                            ThMp_PieceDisplay = p.Thpi_PieceDisplay,
                            ThMp_PieceID = p.Thpi_PieceID,
                            ThMp_PieceType = p.Thpi_PieceType,
                            ThMp_Surface = p.Thpi_Surface,
                            ThMp_TemplateID = wpt.Prtm_ID,
                            ThMp_Thickness = p.Thpi_Thickness,
                            ThMp_UniqueID = p.Thpi_UniqueID, ThMp_CompositionID = p.ThMp_CompositionID
                        });
                    }
                }

                // Raised before the insert, so the image name is announced even if the insert then
                // throws.
                if (OnReadyForImage != null) OnReadyForImage(wpt.Prtm_ImagePath);

                PodosatDataProvider.InsertProjectTemplate(wpt);
                GetModels();
                MyParent.ModelValidated();
            }
            catch (Exception ex)
            {
                // Logged under the "ModelValidated" context. The exception is not rethrown.
                LogManager.ParseError(ex, "ModelValidated", false);
            }
        }

        /// <summary>
        /// Only the blank tile reacts here, because tiles that hold a template have a non-null
        /// CurrentTemplate and skip the block. The "as" casts expect the sender to be a
        /// ModelPresenter.
        /// </summary>
        private void Mp_Clicked(object sender)
        {
            if ((sender as ModelPresenter).CurrentTemplate == null)
            {
                // With at least one piece the tile shows its add border. With none, a localized
                // message is shown. PrepareForTemplate runs in both cases.
                if (MyParent.CurrentProject.WorkshopProject_Piece.Count > 0)
                {
                    (sender as ModelPresenter).ShowAddBorder();
                }
                else
                {
                    // The caption is looked up by current language, family "messages" and code
                    // "no-piece-selected".
                    string caption = PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "messages", "no-piece-selected");
                    LogManager.TorravexMessageBox(caption, Tools.ProductName, false);
                }
                MyParent.PrepareForTemplate();
            }
        }

        /// <summary>
        /// In WPF, Loaded can fire again when the control re-enters the visual tree. Each time
        /// GetModels clears the panel first, so tiles are not duplicated.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GetModels();
        }
    }
}

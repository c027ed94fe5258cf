/*
 * Stores a practitioner's reusable project model, with the same settings as WorkshopProject under
 * a Prtm_ prefix. Its glued and thermoformed pieces sit in two child collections keyed by the
 * template's ID. Unlike a project, it has no patient, appointment, price or status column and no
 * hollowing collection. In their place it has its own description, image path and reference shoe
 * size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace P7DataCenter
{
    /// <summary>A practitioner's model of a workshop project (its settings and pieces), applied to new projects.</summary>
    public class WorkshopProjectTemplate
    {
        /// <summary>
        /// A string key that this class does not fill in, like Proj_ID.
        /// </summary>
        [Key]
        public string Prtm_ID { get; set; }
        public string Prtm_PractitionerID { get; set; }
        public string Prtm_CreatedBy { get; set; }
        public DateTime? Prtm_CreatedDate { get; set; }
        public string Prtm_Description { get; set; }
        public string Prtm_ImagePath { get; set; }
        /// <summary>
        /// A byte like Proj_ShoeNumber, so it holds 0 to 255.
        /// </summary>
        public byte? Prtm_RefShoeSize { get; set; }
        public string Prtm_ARC { get; set; }
        public int? Prtm_ConfigurateurSemellesConfigID { get; set; }
        public int? Prtm_FinitionID { get; set; }
        public int? Prtm_FormID { get; set; }
        /// <summary>
        /// Left and right feet keep separate hardness and template-order columns, as on a project.
        /// </summary>
        public string Prtm_LeftBaseHardness { get; set; }
        public string Prtm_RightBaseHardness { get; set; }
        public int? Prtm_LeftTemplateOrder { get; set; }
        public int? Prtm_RightTemplateOrder { get; set; }
        public int? Prtm_MACTemplateID { get; set; }
        public string Prtm_ManifacturingType { get; set; }
        public string Prtm_MillingBlockDeliveryStatus { get; set; }
        public int? Prtm_MillingBlockID { get; set; }
        public string Prtm_MillingBlockImageName { get; set; }
        public string Prtm_MillingBlockName { get; set; }
        public int? Prtm_ModelID { get; set; }
        public string Prtm_ModelName { get; set; }
        public string Prtm_Name { get; set; }
        public bool? Prtm_Recover { get; set; }
        public int? Prtm_RecoverMaterialID { get; set; }
        public decimal? Prtm_RecoverMaterialThickness { get; set; }
        public string Prtm_Ref { get; set; }
        public bool? Prtm_SendPositifsToClient { get; set; }
        public int? Prtm_SubTemplateID { get; set; }
        public string Prtm_Template { get; set; }
        public string Prtm_TemplateComment { get; set; }
        public int? Prtm_TemplateMaterialID { get; set; }
        public string Prtm_TemplateSurface { get; set; }
        public decimal? Prtm_TemplateThickness { get; set; }
        public string Prtm_ThermoFormingType { get; set; }
        public bool? Prtm_ThermoModelModified { get; set; }
        public string Prtm_Type { get; set; }
        public bool? Prtm_VelcroBand { get; set; }
        public DateTime? Prtm_Deleted { get; set; }

        /// <summary>
        /// Glued pieces whose Ptpi_TemplateID equals this Prtm_ID; on a new template the list
        /// starts empty, not null.
        /// </summary>
        [ForeignKey("Ptpi_TemplateID")]
        public ICollection<WorkshopProjectTemplate_Piece> WorkshopProjectTemplate_Piece { get; set; } = new List<WorkshopProjectTemplate_Piece>();

        /// <summary>
        /// Thermoformed pieces whose ThMp_TemplateID equals this Prtm_ID, also starting as an empty
        /// list.
        /// </summary>
        [ForeignKey("ThMp_TemplateID")]
        public ICollection<WorkshopProjectTemplate_ThermoPieces> WorkshopProjectTemplate_ThermoPieces { get; set; } = new List<WorkshopProjectTemplate_ThermoPieces>();
    }
}

/*
 * Holds one workshop project as an Entity Framework entity: scalar columns, nearly all nullable,
 * plus three child collections. The collections hold hollowings, thermoformed pieces and glued
 * pieces, each matched by a foreign-key column on the child type. Each collection starts as an
 * empty list, so a new project can take children before it is saved. Most settings have a twin
 * among WorkshopProjectTemplate's Prtm_ fields, for example Proj_FormID and Prtm_FormID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace P7DataCenter
{
    /// <summary>A workshop project: a pair of orthoses made for a patient in an appointment.</summary>
    public class WorkshopProject
    {
        /// <summary>
        /// A string key that this class does not fill in; the shown code gives its own new rows
        /// Guid strings (see App.CreateAdministrator).
        /// </summary>
        [Key]
        public string Proj_ID { get; set; }
        public string Proj_PatientID { get; set; }
        public string Proj_AppointmentID { get; set; }
        public string Proj_Name { get; set; }
        public DateTime? Proj_Date { get; set; }
        public string Proj_Type { get; set; }
        public int? Proj_ModelID { get; set; }
        public int? Proj_MACTemplateID { get; set; }
        /// <summary>
        /// A byte, so the stored shoe number must lie between 0 and 255.
        /// </summary>
        public byte? Proj_ShoeNumber { get; set; }
        public int? Proj_FinitionID { get; set; }
        public int? Proj_RecoverMaterialID { get; set; }
        public string Proj_RecoverMaterialName { get; set; }
        public string Proj_RecoverMaterialRef { get; set; }
        public DateTime? Proj_Deleted { get; set; }
        public string Proj_ARC { get; set; }
        public string Proj_AcquisitionID { get; set; }
        public string Proj_BlockComment { get; set; }
        public string Proj_ClientAccountNumber { get; set; }
        public int? Proj_ConfigurateurSemellesConfigID { get; set; }
        public string Proj_CreatedBy { get; set; }
        public DateTime? Proj_CreatedDate { get; set; }
        public string Proj_Description { get; set; }
        public int? Proj_FormID { get; set; }
        /// <summary>
        /// Left and right feet have separate columns, so each foot keeps its own base hardness and
        /// template order.
        /// </summary>
        public string Proj_LeftBaseHardness { get; set; }
        public string Proj_RightBaseHardness { get; set; }
        public int? Proj_LeftTemplateOrder { get; set; }
        public int? Proj_RightTemplateOrder { get; set; }
        public string Proj_ManifacturingType { get; set; }
        public string Proj_MillingBlockDeliveryStatus { get; set; }
        public int? Proj_MillingBlockID { get; set; }
        public string Proj_MillingBlockImageName { get; set; }
        public string Proj_MillingBlockName { get; set; }
        public string Proj_ModelName { get; set; }
        public string Proj_OrderNo { get; set; }
        public string Proj_PractitionerID { get; set; }
        /// <summary>
        /// Both prices are stored and neither is computed from the other here, so code that changes
        /// one must set the other itself.
        /// </summary>
        public decimal? Proj_Price { get; set; }
        public decimal? Proj_VATIncludedPrice { get; set; }
        public bool? Proj_Recover { get; set; }
        public string Proj_RecoverComment { get; set; }
        public decimal? Proj_RecoverMaterialThickness { get; set; }
        public string Proj_Ref { get; set; }
        public DateTime? Proj_RequestedDeliveryDate { get; set; }
        public bool? Proj_SendPositifsToClient { get; set; }
        public DateTime? Proj_ShippingDate { get; set; }
        public DateTime? Proj_TransmissionDate { get; set; }
        public string Proj_Source { get; set; }
        public string Proj_Status { get; set; }
        public int? Proj_SubTemplateID { get; set; }
        public string Proj_Template { get; set; }
        public string Proj_TemplateComment { get; set; }
        public int? Proj_TemplateMaterialID { get; set; }
        public string Proj_TemplateSurface { get; set; }
        public decimal? Proj_TemplateThickness { get; set; }
        public string Proj_ThermoFormingType { get; set; }
        public bool? Proj_ThermoModelModified { get; set; }
        public string Proj_UpdatedBy { get; set; }
        public DateTime? Proj_UpdatedDate { get; set; }
        public bool? Proj_VelcroBand { get; set; }

        /// <summary>
        /// ForeignKey on a collection names the key column on the child type: every
        /// WorkhshopProject_HollowingFilling whose PrHf_ProjectID equals this Proj_ID belongs here.
        /// </summary>
        [ForeignKey("PrHf_ProjectID")]
        public ICollection<WorkhshopProject_HollowingFilling> WorkhshopProject_HollowingFilling { get; set; } = new List<WorkhshopProject_HollowingFilling>();

        /// <summary>
        /// Matched on Thpi_ProjectID in the same way.
        /// </summary>
        [ForeignKey("Thpi_ProjectID")]
        public ICollection<WorkshopProject_ThermoPieces> WorkshopProject_ThermoPieces { get; set; } = new List<WorkshopProject_ThermoPieces>();

        /// <summary>
        /// Matched on Prpi_ProjectID in the same way.
        /// </summary>
        [ForeignKey("Prpi_ProjectID")]
        public ICollection<WorkshopProject_Piece> WorkshopProject_Piece { get; set; } = new List<WorkshopProject_Piece>();
    }
}

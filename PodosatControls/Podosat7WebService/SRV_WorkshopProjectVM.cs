// Stand-in for a data contract of the program's web service: an ordered workshop project. The
// service's non-nullable fields (date, orders, IDs, price, recover, shoe number) take no null.
using System;

namespace PodosatControls.Podosat7WebService
{
    /// <summary>
    /// Projects go to ServiceClient.InsertWorkhopProject as one array, together with separate
    /// arrays of pieces, thermoformed pieces and hollowings.
    /// </summary>
    public class SRV_WorkshopProjectVM
    {
        public string Proj_ID { get; set; }
        public string Proj_AcquisitionID { get; set; }
        public string Proj_ClientAccountNumber { get; set; }
        /// <summary>
        /// A non-nullable int defaults to 0 when unset, so an unset ID here can't be told apart
        /// from 0.
        /// </summary>
        public int Proj_ConfigurateurSemellesConfigID { get; set; }
        /// <summary>
        /// When unset, this date holds DateTime.MinValue, whereas the shipping and transmission
        /// dates below can be null.
        /// </summary>
        public DateTime Proj_Date { get; set; }
        public string Proj_Description { get; set; }
        public int? Proj_FinitionID { get; set; }
        public int? Proj_FormID { get; set; }
        public string Proj_LeftBaseHardness { get; set; }
        public string Proj_RightBaseHardness { get; set; }
        /// <summary>
        /// The left template order is int and the right one is int?, so only the right side can be
        /// null.
        /// </summary>
        public int Proj_LeftTemplateOrder { get; set; }
        public int? Proj_RightTemplateOrder { get; set; }
        public int Proj_MACTemplateID { get; set; }
        public string Proj_ManifacturingType { get; set; }
        public string Proj_MillingBlockDeliveryStatus { get; set; }
        public int Proj_MillingBlockID { get; set; }
        public string Proj_MillingBlockImageName { get; set; }
        public string Proj_MillingBlockName { get; set; }
        public int Proj_ModelID { get; set; }
        public string Proj_ModelName { get; set; }
        public string Proj_Name { get; set; }
        /// <summary>
        /// The price is 0 when unset, and the VAT-included price below is a separate, nullable
        /// field.
        /// </summary>
        public decimal Proj_Price { get; set; }
        public bool Proj_Recover { get; set; }
        public string Proj_RecoverComment { get; set; }
        public int? Proj_RecoverMaterialID { get; set; }
        public decimal? Proj_RecoverMaterialThickness { get; set; }
        public string Proj_Ref { get; set; }
        public bool? Proj_SendPositifsToClient { get; set; }
        public DateTime? Proj_ShippingDate { get; set; }
        /// <summary>
        /// A byte holds only 0 to 255, while InsoleProject.ShoeNumber is an int; an unchecked cast
        /// wraps, so 300 becomes 44.
        /// </summary>
        public byte Proj_ShoeNumber { get; set; }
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
        public DateTime? Proj_TransmissionDate { get; set; }
        public string Proj_Type { get; set; }
        public decimal? Proj_VATIncludedPrice { get; set; }
        public bool? Proj_VelcroBand { get; set; }
    }
}

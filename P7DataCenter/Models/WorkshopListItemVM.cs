/*
 * Carries one workshop project for the lists and the cart: its references, dates, patient name and
 * prices. For type, source, manufacturing type and status it holds both the stored code and a
 * caption to show, and the status also has a display colour. CheckedToOrder marks the row as
 * chosen for ordering.
 */
using System;

namespace P7DataCenter.Models
{
    /// <summary>A workshop project as the workshop lists and the cart show it: the project, its patient and its captions.</summary>
    public class WorkshopListItemVM
    {
        public string Proj_ID { get; set; }
        public string Proj_PatientID { get; set; }
        public string Proj_AppointmentID { get; set; }
        public string Proj_Ref { get; set; }
        public string Proj_OrderNo { get; set; }
        public string Proj_PatientRef { get; set; }
        public string Pati_FullName { get; set; }
        /// <summary>
        /// Unlike the other dates, Proj_Date is not nullable, so an unset item shows
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Proj_Date { get; set; }
        public DateTime? Proj_RequestedDeliveryDate { get; set; }
        public DateTime? Proj_ShippingDate { get; set; }
        public DateTime? Proj_TransmissionDate { get; set; }
        public string Proj_Name { get; set; }
        public string Proj_Type { get; set; }
        public string Proj_TypeCaption { get; set; }
        public string Proj_Source { get; set; }
        public string Proj_SourceCaption { get; set; }
        public string Proj_ManifacturingType { get; set; }
        public string ManifacturingTypeCaption { get; set; }
        public string Proj_Status { get; set; }
        public string Proj_StatusCaption { get; set; }
        public string Proj_StatusColor { get; set; }
        public decimal? Proj_Price { get; set; }
        public decimal? Proj_VATIncludedPrice { get; set; }
        /// <summary>The project's prices as the orthesis list names them: without and with VAT.</summary>
        public decimal? Proj_PriceHT => Proj_Price;
        /// <summary>
        /// This is a read-only alias: setting Proj_VATIncludedPrice changes it, and no VAT is
        /// computed here.
        /// </summary>
        public decimal? Proj_PriceTTC => Proj_VATIncludedPrice;
        /// <summary>
        /// Nothing in this class sets CheckedToOrder, so it starts false.
        /// </summary>
        public bool CheckedToOrder { get; set; }
        public string CreatedProfilID { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// ValidatedBy holds text like CreatedBy and UpdatedBy, with no validation date beside it.
        /// </summary>
        public string ValidatedBy { get; set; }
    }
}

/*
 * Maps one row of the Prescriber table; GetMergeFieldValues reads up to three of a patient's
 * prescribers into the Dr1 to Dr3 fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A prescribing doctor.</summary>
    public class Prescriber
    {
        [Key]
        public string Pres_ID { get; set; }
        /// <summary>
        /// A code shown through the caption family Prac_Title as the DrNGender merge field.
        /// </summary>
        public string Pres_Title { get; set; }
        public string Pres_FirstName { get; set; }
        public string Pres_LastName { get; set; }
        /// <summary>
        /// After the main-doctor flag, this name orders the prescribers chosen for Dr1 to Dr3.
        /// </summary>
        public string Pres_FullName { get; set; }
        public string Pres_Address1 { get; set; }
        public string Pres_PostCode { get; set; }
        public string Pres_CityID { get; set; }
        public string Pres_PhoneNumber { get; set; }
        public string Pres_SecondPhoneNumber { get; set; }
        public string Pres_Fax { get; set; }
        public string Pres_MailAddress { get; set; }
        /// <summary>
        /// Fills the DrNAgreemenet merge field, or an empty string when null.
        /// </summary>
        public string Pres_IDNumber { get; set; }
        public string Pres_Profession { get; set; }
        public string Pres_Remark { get; set; }
        public int? Pres_Podosat6ID { get; set; }
        public string Pres_CreatedBy { get; set; }
        public DateTime? Pres_CreatedDate { get; set; }
        public string Pres_AgencyID { get; set; }
        public string Pres_ADELI { get; set; }
        public string Pres_RPPS { get; set; }
        public string Pres_CountryID { get; set; }
        public bool? Pres_Deleted { get; set; }
        public string Pres_UpdatedBy { get; set; }
        public DateTime? Pres_UpdatedDate { get; set; }
    }
}

/*
 * Maps one row of the Patient set: identity and civil data, contact details, measurements, links
 * to a practitioner, agency and city, free-text fields, and audit and state dates. Every property
 * can hold null, since value types are all declared nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A patient of the practice.</summary>
    public class Patient
    {
        /// <summary>
        /// A string key. Appointments, reminders and pathology links refer to a patient through it,
        /// by Appo_PatientID, Remi_PatientID and Papa_PatientID.
        /// </summary>
        [Key]
        public string Pati_ID { get; set; }
        public string Pati_FirstName { get; set; }
        public string Pati_LastName { get; set; }
        /// <summary>
        /// The home page queries do not read this column; they build "last first" from the two name
        /// parts instead.
        /// </summary>
        public string Pati_FullName { get; set; }
        public DateTime? Pati_BirthDate { get; set; }
        public string Pati_Gender { get; set; }
        public string Pati_Address { get; set; }
        public string Pati_PostCode { get; set; }
        public string Pati_CityID { get; set; }
        public string Pati_PhoneNumber { get; set; }
        public string Pati_MailAddress { get; set; }
        public string Pati_PracticionerID { get; set; }
        public string Pati_AgencyID { get; set; }
        public int? Pati_FreeStepID { get; set; }
        /// <summary>
        /// Height, weight and foot size are nullable decimals, with no unit stated here.
        /// </summary>
        public decimal? Pati_Height { get; set; }
        public decimal? Pati_Weight { get; set; }
        public decimal? Pati_FootSize { get; set; }
        public string Pati_CreatedBy { get; set; }
        /// <summary>
        /// The home page's daily patient counts bucket rows by this date, so a null creation date
        /// is never counted.
        /// </summary>
        public DateTime? Pati_CreatedDate { get; set; }
        public string Pati_UpdatedBy { get; set; }
        public DateTime? Pati_UpdatedDate { get; set; }
        /// <summary>
        /// A date rather than a flag: the counting queries treat a patient as present only while
        /// this is null.
        /// </summary>
        public DateTime? Pati_Deleted { get; set; }
        public string Pati_Title { get; set; }
        public string Pati_FirstNameIfDiff { get; set; }
        public string Pati_LastNameIfDiff { get; set; }
        public string Pati_MobileNumber { get; set; }
        public string Pati_Profession { get; set; }
        public string Pati_Sport1 { get; set; }
        public string Pati_Sport2 { get; set; }
        public string Pati_SecurityNumber { get; set; }
        public string Pati_RemindNote { get; set; }
        public string Pati_HeadQuarterID { get; set; }
        public int? Pati_Podosat6ID { get; set; }
        public string Pati_BirthName { get; set; }
        public string Pati_BirthPlace { get; set; }
        public string Pati_CountryCode { get; set; }
        public string Pati_OfficeNumber { get; set; }
        public string Pati_Status { get; set; }
        public string Pati_Reason { get; set; }
        public string Pati_Remark { get; set; }
        public string Pati_Various1 { get; set; }
        public string Pati_Various2 { get; set; }
        public string Pati_Various3 { get; set; }
        public string Pati_Various4 { get; set; }
        public string Pati_IMC { get; set; }
        public string Pati_FamilialCadre { get; set; }
        public string Pati_LifeLine { get; set; }
        public DateTime? Pati_SentToFreeStep { get; set; }
        public DateTime? Pati_SentToSigmaRS { get; set; }
        public string Pati_ValidatedBy { get; set; }
        public DateTime? Pati_ValidatedDate { get; set; }
    }
}

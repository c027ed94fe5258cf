/*
 * Maps one row of the Practitioner table, keyed by the string Prac_ID; the data calls also read
 * its city and gender for the merge fields of letters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A user of the program: practitioner, secretary or administrator.</summary>
    public class Practitioner
    {
        /// <summary>
        /// GetPractitionerByID matches this key exactly; EnsureDatabase seeds a row whose key is
        /// "system".
        /// </summary>
        [Key]
        public string Prac_ID { get; set; }
        public string Prac_FirstName { get; set; }
        public string Prac_LastName { get; set; }
        public string Prac_FullName { get; set; }
        public string Prac_Login { get; set; }
        public string Prac_Password { get; set; }
        public string Prac_ProfilID { get; set; }
        public string Prac_AgencyID { get; set; }
        public string Prac_HeadQuarterID { get; set; }
        public string Prac_Type { get; set; }
        public string Prac_Language { get; set; }
        public string Prac_Country { get; set; }
        public string Prac_RPPSNumber { get; set; }
        public string Prac_IDNumber { get; set; }
        public bool? Prac_Deleted { get; set; }
        public DateTime? Prac_CreatedDate { get; set; }
        public string Prac_Title { get; set; }
        public string Prac_Address1 { get; set; }
        public string Prac_Address2 { get; set; }
        public string Prac_PostCode { get; set; }
        /// <summary>
        /// GetMergeFieldValues turns this ID into the City_Name of the matching City row, and into
        /// an empty string when it is null or matches nothing.
        /// </summary>
        public string Prac_CityID { get; set; }
        public string Prac_PhoneNumber { get; set; }
        public string Prac_MobileNumber { get; set; }
        public string Prac_Fax { get; set; }
        public string Prac_MailAddress { get; set; }
        public string Prac_Speciality { get; set; }
        public string Prac_Status { get; set; }
        public string Prac_AgendaColor { get; set; }
        public int? Prac_Podosat6ID { get; set; }
        public string Prac_CreatedBy { get; set; }
        public string Prac_UpdatedBy { get; set; }
        public DateTime? Prac_UpdatedDate { get; set; }
        /// <summary>
        /// A code read through the caption family Pati_Gender to fill GenderPract and
        /// GenderPractOfRDV; a null or empty code gives an empty string.
        /// </summary>
        public string Prac_Gender { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A user of the program: practitioner, secretary or administrator.</summary>
    public class Practitioner
    {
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
    }
}

using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>An answer of the interview at an appointment, under a heading.</summary>
    public class Interrogatory
    {
        [Key]
        public string Inter_ID { get; set; }
        public string Inter_AppointmentID { get; set; }
        public string Inter_HeaderID { get; set; }
        public string Inter_Comment { get; set; }
        public int? Inter_Podosat6ID { get; set; }
        public string Inter_CreatedBy { get; set; }
        public DateTime? Inter_CreatedDate { get; set; }
    }
}

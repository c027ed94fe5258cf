using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A prescription written at an appointment under a heading: the text phrased from the heading's lines.</summary>
    public class Prescription
    {
        [Key]
        public string Prsc_ID { get; set; }
        public string Prsc_AppointmentID { get; set; }
        public string Prsc_HeaderID { get; set; }
        public string Prsc_Text { get; set; }
        public string Prsc_CreatedBy { get; set; }
        public DateTime? Prsc_CreatedDate { get; set; }
    }
}

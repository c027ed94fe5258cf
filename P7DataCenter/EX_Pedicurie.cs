using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The pedicure examination of an appointment.</summary>
    public class EX_Pedicurie
    {
        [Key]
        public string Exsp_ID { get; set; }
        public string Exsp_AppointmentID { get; set; }
        public int? Exsp_Podosat6ID { get; set; }
        public string Exsp_CreatedBy { get; set; }
        public DateTime? Exsp_CreatedDate { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A heading of prescriptions of an agency (e.g. "Soins"), holding the lines a prescription is phrased from.</summary>
    public class PrescriptionHeader
    {
        [Key]
        public string Prhe_ID { get; set; }
        public string Prhe_AgencyID { get; set; }
        public string Prhe_Display { get; set; }
        public int? Prhe_Order { get; set; }
        public string Prhe_CreatedBy { get; set; }
        public DateTime? Prhe_CreatedDate { get; set; }
    }
}

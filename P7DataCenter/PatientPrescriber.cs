using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A prescriber of a patient's medical team, who sent the patient.</summary>
    public class PatientPrescriber
    {
        [Key]
        public string Papr_ID { get; set; }
        public string Papr_PatientID { get; set; }
        public string Papr_PrescriberID { get; set; }
        public string Papr_TypeCode { get; set; }
        public bool? Papr_MainDoctor { get; set; }
    }
}

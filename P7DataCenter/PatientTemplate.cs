using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A shoe template (a code of family "Template") associated with a patient, with its size; one may be the patient's default.</summary>
    public class PatientTemplate
    {
        [Key]
        public string Pate_ID { get; set; }
        public string Pate_PatientID { get; set; }
        public string Pate_TemplateID { get; set; }
        public decimal? Pate_ShoeSize { get; set; }
        public bool? Pate_Default { get; set; }
    }
}

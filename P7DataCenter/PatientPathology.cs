using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A pathology that a patient is marked with.</summary>
    public class PatientPathology
    {
        [Key]
        public string Papa_ID { get; set; }
        public string Papa_PatientID { get; set; }
        public string Papa_PathologyID { get; set; }
    }
}

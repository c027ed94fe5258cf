using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>What a profile may do with a field of the patient's file (Conf_FieldName: the field's or section's name).</summary>
    public class ProfilFieldConfiguration
    {
        [Key]
        public string Conf_ID { get; set; }
        public string Conf_ProfilID { get; set; }
        public string Conf_FieldName { get; set; }
        public bool? Conf_View { get; set; }
        public bool? Conf_Edit { get; set; }
        public bool? Conf_Required { get; set; }
    }
}

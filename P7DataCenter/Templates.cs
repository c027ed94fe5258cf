using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A milling template of the workshop; its name is the caption of family "Template" and code Temp_Code.</summary>
    public class Templates
    {
        [Key]
        public int Temp_ID { get; set; }
        public string Temp_Code { get; set; }
    }
}

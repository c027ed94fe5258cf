using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A practitioner's header or footer part (Stco_Type: header-left, footer-entire-line, …), as HTML.</summary>
    public class ZalsatiaReportTemplateStaticContent
    {
        [Key]
        public string Stco_ID { get; set; }
        public string Stco_PracID { get; set; }
        public string Stco_Type { get; set; }
        public string Stco_Content { get; set; }
    }
}

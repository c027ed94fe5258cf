namespace P7DataCenter.Models
{
    /// <summary>A report template as the lists show it: its name in the language at work.</summary>
    public class ReportTemplateVM
    {
        public string ID { get; set; }
        public string Display { get; set; }
        public bool? IsDefaultTemplate { get; set; }
        public string ModulCode { get; set; }
    }
}

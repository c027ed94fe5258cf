using System.Collections.Generic;

namespace P7DataCenter.Models
{
    /// <summary>
    /// An item of a report field tree (a field, a legend, a picture) or of a legend (Type "caption" or "content"),
    /// or a filled part of an appointment (Code).
    /// </summary>
    public class ReportItemVM
    {
        public ReportItemVM(string id, string code, string display)
        {
            ID = id;
            Code = code;
            Display = display;
        }

        public string ID { get; set; }
        public string Code { get; set; }
        public string Display { get; set; }
        public string Tag { get; set; }
        public string Type { get; set; }
        public string ImagePath { get; set; }
        public string TableName { get; set; }
        public int Level { get; set; }
        public List<ReportItemVM> Items { get; set; }
    }
}

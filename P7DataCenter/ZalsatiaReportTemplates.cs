using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace P7DataCenter
{
    /// <summary>
    /// A report template: its rows of one to three columns, whether the practice's header and footer frame it,
    /// and the module whose printing it serves (Temp_ModulCode, e.g. "walking-exam"). Its name is the caption
    /// of family "ReportTemplate" whose code is Temp_ID.
    /// </summary>
    public class ZalsatiaReportTemplates
    {
        [Key]
        public string Temp_ID { get; set; }
        public string Temp_ModulCode { get; set; }
        public bool? Temp_IsDefaultTemplate { get; set; }
        public bool? Temp_HasHeader { get; set; }
        public bool? Temp_HasFooter { get; set; }
        public DateTime? Temp_CreatedDate { get; set; }

        [ForeignKey("Row_TemplateID")]
        public ICollection<ZalsatiaTemplateRows> ZalsatiaTemplateRows { get; set; } = new List<ZalsatiaTemplateRows>();
    }
}

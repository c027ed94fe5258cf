using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace P7DataCenter
{
    /// <summary>A row of a report template, with the content of each of its columns.</summary>
    public class ZalsatiaTemplateRows
    {
        [Key]
        public string Row_ID { get; set; }
        public string Row_TemplateID { get; set; }
        public int? Row_ColumnCount { get; set; }
        public int Row_Order { get; set; }

        [ForeignKey("Cont_RowID")]
        public ICollection<ZalsatiaRowContent> ZalsatiaRowContent { get; set; } = new List<ZalsatiaRowContent>();
    }
}

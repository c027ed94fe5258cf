using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The content of one column of a template row: its kind (text, schema_legend, …) and its HTML.</summary>
    public class ZalsatiaRowContent
    {
        [Key]
        public string Cont_ID { get; set; }
        public string Cont_RowID { get; set; }
        public int Cont_ColumIndex { get; set; }
        public string Cont_Type { get; set; }
        public string Cont_Content { get; set; }
        public bool? Cont_IsFreeZone { get; set; }
    }
}

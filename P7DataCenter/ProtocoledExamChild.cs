using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A question of a protocoled examination; Prec_Code is its caption's code in family "protocoled-exam-questions".</summary>
    public class ProtocoledExamChild
    {
        [Key]
        public string Prec_ID { get; set; }
        public string Prec_HeaderID { get; set; }
        public string Prec_Code { get; set; }
        public int? Prec_Order { get; set; }
    }
}

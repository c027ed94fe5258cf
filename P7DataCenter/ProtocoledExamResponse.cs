using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A possible answer of a question, worth Prrs_Value points; Prrs_Code is its caption's code in family "protocoled-exam-responses".</summary>
    public class ProtocoledExamResponse
    {
        [Key]
        public string Prrs_ID { get; set; }
        public string Prrs_ChildID { get; set; }
        public string Prrs_Code { get; set; }
        public decimal? Prrs_Value { get; set; }
        public int? Prrs_Order { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>
    /// A protocoled examination (a scored questionnaire): Preh_Code (Exam1 … Exam7) is its caption's code in family
    /// "protocoled-exams" and its result's code; Preh_ReportCode the code of its report (aofas-for-hallux … sf12).
    /// </summary>
    public class ProtocoledExamHeader
    {
        [Key]
        public string Preh_ID { get; set; }
        public string Preh_Code { get; set; }
        public string Preh_ReportCode { get; set; }
        public int? Preh_Order { get; set; }
        public DateTime? Preh_Deleted { get; set; }
    }
}

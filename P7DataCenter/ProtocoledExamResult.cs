using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The result of a protocoled examination (questionnaire Exam1 … Exam7) made in an appointment.</summary>
    public class ProtocoledExamResult
    {
        [Key]
        public string Prer_ID { get; set; }
        public string Prer_AppointmentID { get; set; }
        public string Prer_ExamCode { get; set; }
        public string Prer_Score { get; set; }
        public DateTime? Prer_CreatedDate { get; set; }
    }
}

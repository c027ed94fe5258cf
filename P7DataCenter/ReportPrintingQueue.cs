using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A comparison of two exams of one kind (Prqu_Code, e.g. "shoe-exam") queued for the appointment's report.</summary>
    public class ReportPrintingQueue
    {
        [Key]
        public string Prqu_ID { get; set; }
        public string Prqu_AppointmentID { get; set; }
        public string Prqu_Code { get; set; }
        public string Prqu_Exam1ID { get; set; }
        public string Prqu_Exam2ID { get; set; }
        public DateTime? Prqu_Exam1Date { get; set; }
        public DateTime? Prqu_Exam2Date { get; set; }
        public DateTime? Prqu_CreatedDate { get; set; }
    }
}

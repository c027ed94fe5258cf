using System;

namespace P7DataCenter.Models
{
    /// <summary>An examination in the history: its ID, date, title and remarks.</summary>
    public class ExaminationVM
    {
        public string ExamID { get; set; }
        public DateTime ExamDate { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace P7DataCenter.Models
{
    /// <summary>An appointment of the patient (ID, date) with its examinations of one type.</summary>
    public class ExaminationHistoryVM
    {
        public string AppointmentID { get; set; }
        public DateTime? Date { get; set; }
        public List<ExaminationVM> ExaminationList { get; set; } = new List<ExaminationVM>();
    }
}

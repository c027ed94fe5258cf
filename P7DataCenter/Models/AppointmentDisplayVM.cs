using System;

namespace P7DataCenter.Models
{
    /// <summary>An appointment as the document lists name it: practitioner, date and reason.</summary>
    public class AppointmentDisplayVM
    {
        public string Practitioner { get; set; }
        public DateTime? StartDate { get; set; }
        public string AppointmentType { get; set; }
    }
}

/*
 * Flat view model with no logic; every property is settable, and the start date and duration may
 * be null.
 */
using System;

namespace P7DataCenter.CustomClasses
{
    /// <summary>An appointment to come, with its patient's name.</summary>
    public class ConsultationVM
    {
        public string AppointmentID { get; set; }
        public string PatientID { get; set; }
        public string PatientFullName { get; set; }
        public DateTime? StartDate { get; set; }
        public int? Duration { get; set; }
        public string Subject { get; set; }
    }
}

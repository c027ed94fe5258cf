using System;

namespace P7DataCenter.CustomClasses
{
    /// <summary>An appointment as a patient's list of consultations shows it.</summary>
    public class AppointmentVM
    {
        public string Appo_ID { get; set; }
        public DateTime? Appo_StartDate { get; set; }
        public string Appo_Motif { get; set; }
        public string Practitioner { get; set; }
        public string Appo_Subject { get; set; }
    }
}

using System;

namespace P7DataCenter
{
    /// <summary>An appointment as the screens show it (the appointment at work, Tools.CurrentAppointment).</summary>
    public class VAppointment
    {
        public string Appo_ID { get; set; }
        public string Appo_PatientID { get; set; }
        public DateTime? Appo_StartDate { get; set; }
        public string Appo_PracticionnerID { get; set; }
        public string Appo_Motif { get; set; }
        public string Pati_FullName { get; set; }
    }
}

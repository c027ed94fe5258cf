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
        // The agenda's columns (GetAppointmentList).
        public int? Appo_Duration { get; set; }
        public string Appo_Subject { get; set; }
        public string Appo_Status { get; set; }
        public string Appo_TypeID { get; set; }
        public string Appo_Room { get; set; }
        // Who made, changed and validated the appointment's protocoled examinations and its acts (the validation bar).
        public string Appo_ProtocoledExamICreatedBy { get; set; }
        public string Appo_ProtocoledExamUpdatedBy { get; set; }
        public string Appo_ProtocoloedExamValidatedBy { get; set; }
        public string Appo_ActeDetailCreatedBy { get; set; }
        public string Appo_ActeDetailUpdatedBy { get; set; }
        public string Appo_ActeDetailValidatedBy { get; set; }
    }
}

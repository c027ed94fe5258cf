/*
 * Plain record of an appointment: string IDs named after the patient, practitioner, agency and
 * type, plus nullable start, duration and audit fields, and the room as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>An appointment (consultation) of a patient.</summary>
    public class Appointment
    {
        /// <summary>
        /// [Key] marks Appo_ID as the entity's primary key.
        /// </summary>
        [Key]
        public string Appo_ID { get; set; }
        public string Appo_PatientID { get; set; }
        public string Appo_PracticionnerID { get; set; }
        public string Appo_AgencyID { get; set; }
        public DateTime? Appo_StartDate { get; set; }
        /// <summary>
        /// Nullable, and this class does not fix its unit.
        /// </summary>
        public int? Appo_Duration { get; set; }
        public string Appo_Subject { get; set; }
        public string Appo_CreatedBy { get; set; }
        public DateTime? Appo_CreatedDate { get; set; }
        /// <summary>
        /// A nullable date rather than a flag; every date here is nullable as well.
        /// </summary>
        public DateTime? Appo_Deleted { get; set; }
        /// <summary>
        /// Status and room are free text, and this class checks no set of allowed values.
        /// </summary>
        public string Appo_Status { get; set; }
        public string Appo_TypeID { get; set; }
        public int? Appo_Podosat6ID { get; set; }
        public string Appo_UpdatedBy { get; set; }
        public DateTime? Appo_UpdatedDate { get; set; }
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

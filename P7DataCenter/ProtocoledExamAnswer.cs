/*
 * One row per chosen answer, keyed by a string Prea_ID; the appointment, the question and the
 * response are tied to it only by string IDs, with no navigation properties.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The answer chosen to a question in an appointment.</summary>
    public class ProtocoledExamAnswer
    {
        [Key]
        public string Prea_ID { get; set; }
        public string Prea_AppointmentID { get; set; }
        public string Prea_ChildID { get; set; }
        public string Prea_ResponseID { get; set; }
        public string Prea_CreatedBy { get; set; }
        public DateTime? Prea_CreatedDate { get; set; }
    }
}

/*
 * Holds one pedicure examination of an appointment. It records who created, updated and validated
 * it and when, free notes, and one text field for each pathology it lists.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The pedicure examination of an appointment.</summary>
    public class EX_Pedicurie
    {
        /// <summary>
        /// Exsp_ID is the key that the [Key] attribute marks. The image marks of EX_SubPedicurie
        /// point back to it through their Exsp_ExamID.
        /// </summary>
        [Key]
        public string Exsp_ID { get; set; }
        /// <summary>
        /// Exsp_AppointmentID ties the exam to its appointment, and nothing in this type limits an
        /// appointment to one such exam.
        /// </summary>
        public string Exsp_AppointmentID { get; set; }
        public int? Exsp_Podosat6ID { get; set; }
        public string Exsp_CreatedBy { get; set; }
        public DateTime? Exsp_CreatedDate { get; set; }
        public string Exsp_Notes { get; set; }
        public string Ex_Title { get; set; }
        public string UpdatedBy { get; set; }
        public string ValidatedBy { get; set; }
        /// <summary>
        /// ValidatedBy and ValidationDate are nullable and carry no Exsp_ prefix. An exam can
        /// therefore be stored before anyone validates it.
        /// </summary>
        public DateTime? ValidationDate { get; set; }
        // The comments of the pathologies (the screen names each by a comment's Tag).
        public string Exsp_Mycose { get; set; }
        public string Exsp_Papillome { get; set; }
        public string Exsp_Verrue { get; set; }
        public string Exsp_OeilPerdrix { get; set; }
        public string Exsp_OngleIncarne { get; set; }
        public string Exsp_Botriomycome { get; set; }
        public string Exsp_Cor { get; set; }
        public string Exsp_Durillon { get; set; }
        public string Exsp_Inflamation { get; set; }
        public string Exsp_Infection { get; set; }
        public string Exsp_Keratose { get; set; }
    }
}

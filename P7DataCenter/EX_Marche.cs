/*
 * Plain record of the walking examination: free-text findings, then remarks, title, audit and
 * validation fields, with Exma_AppointmentID tying it to its appointment.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The walking examination of an appointment.</summary>
    public class EX_Marche
    {
        [Key]
        public string Exma_ID { get; set; }
        public string Exma_AppointmentID { get; set; }
        /// <summary>
        /// Only the key and the appointment ID carry the Exma_ prefix; the findings and audit
        /// fields have bare names.
        /// </summary>
        public string Mediopied { get; set; }
        public string Neutre { get; set; }
        public string Instabilite { get; set; }
        public string Lateral { get; set; }
        public string Posterieure { get; set; }
        public string Mediale { get; set; }
        public string Antalgique { get; set; }
        public string Withcanne { get; set; }
        public string Boiterie { get; set; }
        public string Steppage { get; set; }
        public string Externe { get; set; }
        public string Physiologique { get; set; }
        public string Parallele { get; set; }
        public string Interne { get; set; }
        public string Hyperpronation { get; set; }
        public string Physiologiquedigit { get; set; }
        public string Supination { get; set; }
        public string Remarques { get; set; }
        /// <summary>
        /// Podosat6ID and the dates are nullable; everything else is text.
        /// </summary>
        public int? Podosat6ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string Ex_Title { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// Validation is recorded apart from the update stamp: who, then when.
        /// </summary>
        public string ValidatedBy { get; set; }
        public DateTime? ValidationDate { get; set; }
    }
}

/*
 * Holds one shoe examination of an appointment. It has a free text for each wear zone of the shoe,
 * the brand, model, insole and shoe type as plain text, notes, and who created, updated and
 * validated it, each with a date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The shoe examination of an appointment.</summary>
    public class EX_Shoe
    {
        /// <summary>
        /// Exsh_ID is the key that the [Key] attribute marks, and Exsh_AppointmentID ties the exam
        /// to its appointment.
        /// </summary>
        [Key]
        public string Exsh_ID { get; set; }
        public string Exsh_AppointmentID { get; set; }
        /// <summary>
        /// The fields from Exsh_Supination to Exsh_MedialBas are each a separate string, so a zone
        /// left unset is simply null.
        /// </summary>
        public string Exsh_Supination { get; set; }
        public string Exsh_Medial { get; set; }
        public string Exsh_Pronation { get; set; }
        public string Exsh_Empeigne { get; set; }
        public string Exsh_CExtern { get; set; }
        public string Exsh_CIntern { get; set; }
        public string Exsh_Interne { get; set; }
        public string Exsh_Externe { get; set; }
        public string Exsh_InterneBas { get; set; }
        public string Exsh_ExterneBas { get; set; }
        public string Exsh_MedialBas { get; set; }
        public string Exsh_Notes { get; set; }
        public int? Exsh_Podosat6ID { get; set; }
        public string Exsh_CreatedBy { get; set; }
        public DateTime? Exsh_CreatedDate { get; set; }
        /// <summary>
        /// Brand, Model, InsoleType and ShoeType hold text and carry no Exsh_ prefix.
        /// </summary>
        public string Brand { get; set; }
        public string Model { get; set; }
        public string InsoleType { get; set; }
        public string ShoeType { get; set; }
        public string Ex_Title { get; set; }
        public string Exsh_UpdatedBy { get; set; }
        public DateTime? Exsh_UpdatedDate { get; set; }
        /// <summary>
        /// ValidatedBy and ValidationDate are nullable, so a shoe exam may stay unvalidated.
        /// </summary>
        public string ValidatedBy { get; set; }
        public DateTime? ValidationDate { get; set; }
    }
}

/*
 * Plain record of the examination's findings, each held as free text, plus audit and validation
 * fields; Expo_AppointmentID ties it to its appointment.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The podoscopic examination of an appointment.</summary>
    public class EXPodoscopic
    {
        [Key]
        public string Expo_ID { get; set; }
        public string Expo_AppointmentID { get; set; }
        public string Expo_N1 { get; set; }
        public string Expo_N2 { get; set; }
        public string Expo_N3 { get; set; }
        public string Expo_N4 { get; set; }
        public string Expo_N5 { get; set; }
        public string Expo_Talonanterieur { get; set; }
        public string Expo_Hallux { get; set; }
        public string Expo_I14 { get; set; }
        public string Expo_I13 { get; set; }
        public string Expo_I23 { get; set; }
        public string Expo_I33 { get; set; }
        public string Expo_TalonPosterieur { get; set; }
        public string Expo_Causatif { get; set; }
        public string Expo_Adaptatif { get; set; }
        public string Expo_Mixte { get; set; }
        public string Expo_Remarques { get; set; }
        public string Expo_Rda { get; set; }
        public string Expo_Iposture { get; set; }
        public int? Expo_Podosat6ID { get; set; }
        public string Expo_CreatedBy { get; set; }
        public DateTime? Expo_CreatedDate { get; set; }
        /// <summary>
        /// Unlike the other properties, Ex_Title, ValidatedBy and ValidationDate carry no Expo_
        /// prefix.
        /// </summary>
        public string Ex_Title { get; set; }
        public string Expo_UpdatedBy { get; set; }
        public DateTime? Expo_UpdatedDate { get; set; }
        /// <summary>
        /// Validation is recorded apart from the update stamp: who, then when.
        /// </summary>
        public string ValidatedBy { get; set; }
        public DateTime? ValidationDate { get; set; }
    }
}

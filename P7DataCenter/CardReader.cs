/*
 * Plain record of the card's data: names, birth data, identifiers, five address lines and
 * administrative codes, all text except three nullable dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>What was read from a patient's health insurance card.</summary>
    public class CardReader
    {
        [Key]
        public string Card_ID { get; set; }
        public string Card_UsuelLastName { get; set; }
        public string Card_UsuelFirstName { get; set; }
        public string Card_PatronymicName { get; set; }
        public DateTime? Card_BirthDate { get; set; }
        /// <summary>
        /// Kept as text beside the nullable Card_BirthDate.
        /// </summary>
        public string Card_BirthRange { get; set; }
        public string Card_NIR { get; set; }
        public string Card_CertifiedNIR { get; set; }
        public DateTime? Card_CretificationDate { get; set; }
        /// <summary>
        /// The address comes as five separate lines, none of them required.
        /// </summary>
        public string Card_Address1 { get; set; }
        public string Card_Address2 { get; set; }
        public string Card_Address3 { get; set; }
        public string Card_Address4 { get; set; }
        public string Card_Address5 { get; set; }
        public string Card_BeneficaryQuality { get; set; }
        public string Card_RegimeCode { get; set; }
        public string Card_AttachedCase { get; set; }
        public string Card_AdministrationCenter { get; set; }
        public string Card_AdministrationCode { get; set; }
        /// <summary>
        /// Held as text; this class does not check it.
        /// </summary>
        public string Card_DataIntegrity { get; set; }
        public string Card_CreatedBy { get; set; }
        public DateTime? Card_CreatedDate { get; set; }
    }
}

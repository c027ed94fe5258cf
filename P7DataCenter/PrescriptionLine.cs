/*
 * Maps one phrase row, tied to its PrescriptionHeader by Prli_HeaderID.
 */
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A phrase of a prescription heading.</summary>
    public class PrescriptionLine
    {
        [Key]
        public string Prli_ID { get; set; }
        public string Prli_HeaderID { get; set; }
        public string Prli_Display { get; set; }
        /// <summary>
        /// The phrase's nullable position within its heading.
        /// </summary>
        public int? Prli_Order { get; set; }
    }
}

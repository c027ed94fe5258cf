/*
 * Holds one choice under an interview heading, linked to it through Inch_HeaderID, with its label,
 * its order, and who created it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A choice offered under a heading of the interview.</summary>
    public class InterrogatoryChild
    {
        [Key]
        public string Inch_ID { get; set; }
        public string Inch_HeaderID { get; set; }
        public string Inch_Label { get; set; }
        public int? Inch_Podosat6ID { get; set; }
        public string Inch_CreatedBy { get; set; }
        public DateTime? Inch_CreatedDate { get; set; }
        /// <summary>
        /// Inch_Order is nullable, so a choice may have no place in the order.
        /// </summary>
        public int? Inch_Order { get; set; }
    }
}

/*
 * Holds one interview heading of an agency: a code, a text, a place in the order, a nullable
 * deletion date, and who created it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A question (heading) of the interrogatory of an agency.</summary>
    public class InterrogatoryHeader
    {
        [Key]
        public string Inhe_ID { get; set; }
        public string Inhe_Code { get; set; }
        public string Inhe_Text { get; set; }
        public string Inhe_AgencyID { get; set; }
        public int? Inhe_Order { get; set; }
        /// <summary>
        /// Deletion sets a date on the row instead of removing it, so the InterrogatoryChild and
        /// Interrogatory rows that name this heading can still find it.
        /// </summary>
        public DateTime? Inhe_Deleted { get; set; }
        public int? Inhe_Podosat6ID { get; set; }
        public string Inhe_CreatedBy { get; set; }
        public DateTime? Inhe_CreatedDate { get; set; }
    }
}

/*
 * Plain record of a billed line, holding string IDs named after its appointment, act, bank and
 * practitioner.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A billed line of an appointment.</summary>
    public class ActeDetail
    {
        [Key]
        public string Acde_ID { get; set; }
        public string Acde_AppointmentID { get; set; }
        public string Acde_ActeID { get; set; }
        public string Acde_BankID { get; set; }
        public string Acde_PracticionerID { get; set; }
        public string Acde_LineDescription { get; set; }
        public string Acde_PaymentMode { get; set; }
        /// <summary>
        /// Quantity and both amounts are nullable, so a line may carry none of them; nothing here
        /// ties Acde_TTCNet to Acde_TTC.
        /// </summary>
        public int? Acde_Quantity { get; set; }
        public decimal? Acde_TTC { get; set; }
        public decimal? Acde_TTCNet { get; set; }
        public int? Acde_Podosat6ID { get; set; }
        public string Acde_CreatedBy { get; set; }
        public DateTime? Acde_CreatedDate { get; set; }
    }
}

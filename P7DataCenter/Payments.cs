using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A payment of an appointment (Paym_Method: cash, bankcard, transfer or check).</summary>
    public class Payments
    {
        [Key]
        public string Paym_ID { get; set; }
        public string Paym_AppointmentID { get; set; }
        public DateTime? Paym_Date { get; set; }
        public string Paym_Method { get; set; }
        public string Paym_Status { get; set; }
        public string Paym_CheckNumber { get; set; }
        public decimal? Paym_Amount { get; set; }
    }
}

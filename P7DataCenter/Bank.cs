/*
 * Plain record of a bank: string ID and name, with a nullable Podosat6ID and creation date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A bank of the payments.</summary>
    public class Bank
    {
        [Key]
        public string Bank_ID { get; set; }
        public string Bank_Name { get; set; }
        public int? Bank_Podosat6ID { get; set; }
        public string Bank_CreatedBy { get; set; }
        public DateTime? Bank_CreatedDate { get; set; }
    }
}

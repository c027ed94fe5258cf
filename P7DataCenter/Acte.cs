/*
 * Plain record with a DataAnnotations key; the price and creation date are nullable and may be
 * left unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>An act of the price list.</summary>
    public class Acte
    {
        [Key]
        public string Acte_ID { get; set; }
        public string Acte_Description { get; set; }
        public decimal? Acte_TTC { get; set; }
        public string Acte_Podosat6ID { get; set; }
        public string Acte_CreatedBy { get; set; }
        public DateTime? Acte_CreatedDate { get; set; }
    }
}

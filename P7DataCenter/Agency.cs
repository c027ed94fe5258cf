/*
 * Plain record of a site; its key and head-quarter reference are strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A site (agency) of the practice.</summary>
    public class Agency
    {
        [Key]
        public string Agen_ID { get; set; }
        public string Agen_Name { get; set; }
        public string Agen_HeadQuarterID { get; set; }
        /// <summary>
        /// Deletion is held as a nullable date rather than a flag.
        /// </summary>
        public DateTime? Agen_Deleted { get; set; }
    }
}

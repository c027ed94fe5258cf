/*
 * Plain record of a city: its key, name, post code and country, all strings.
 */
using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A city of the patients' addresses.</summary>
    public class City
    {
        [Key]
        public string City_ID { get; set; }
        public string City_Name { get; set; }
        public string City_PostCode { get; set; }
        public string City_Country { get; set; }
    }
}

using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A shoe brand of the shoe examination.</summary>
    public class Ex_ShoeBrands
    {
        [Key]
        public string Brand_ID { get; set; }
        public string Brand_Name { get; set; }
    }
}

using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A shoe model of a brand (Model_BrandID).</summary>
    public class Ex_ShoeModels
    {
        [Key]
        public string Model_ID { get; set; }
        public string Model_BrandID { get; set; }
        public string Model_Name { get; set; }
    }
}

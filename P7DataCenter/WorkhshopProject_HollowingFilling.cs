using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>A hollowing (with its filling material, if any) of a workshop project, for one foot.</summary>
    public class WorkhshopProject_HollowingFilling
    {
        [Key]
        public string PrHf_ID { get; set; }
        public string PrHf_ProjectID { get; set; }
        public int? PrHf_MACHollowingID { get; set; }
        public string PrHf_Foot { get; set; }
        public string PrHf_Type { get; set; }
        public string PrHf_Comment { get; set; }
        public string PrHf_MaterialDescription { get; set; }
        public int? PrHf_MaterialID { get; set; }
        public decimal? PrHf_Thickness { get; set; }
        public decimal? PrHf_Price { get; set; }
    }
}

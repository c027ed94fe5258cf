// Stand-in for a data contract of the program's web service: a hollowing of an ordered project.
namespace PodosatControls.Podosat7WebService
{
    public class SRV_WorkshopProjectHollowingsVM
    {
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

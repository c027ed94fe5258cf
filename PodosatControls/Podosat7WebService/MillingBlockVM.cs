// Stand-in for a data contract of the program's web service: a milling block of the catalogue.
namespace PodosatControls.Podosat7WebService
{
    public class MillingBlockVM
    {
        public int Block_ID { get; set; }
        public string Block_Name { get; set; }
        public string Block_Description { get; set; }
        public decimal? Block_Thickness { get; set; }
    }
}

// Stand-in for a data contract of the program's web service: a material of the sole configurator.
namespace PodosatControls.Podosat7WebService
{
    public class CSMaterialVM
    {
        public int ID { get; set; }
        public string Ref { get; set; }
        public string Name { get; set; }
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
    }
}

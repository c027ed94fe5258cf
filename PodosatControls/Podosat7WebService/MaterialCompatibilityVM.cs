// Stand-in for a data contract of the program's web service: a material that a thermoformed piece can
// be made of, with the size of its sheet.
namespace PodosatControls.Podosat7WebService
{
    public class MaterialCompatibilityVM
    {
        public int? ID { get; set; }
        public string Ref { get; set; }
        public string Name { get; set; }
        public decimal? Width { get; set; }
        public decimal? Length { get; set; }
    }
}

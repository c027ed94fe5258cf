// Stand-in for a data contract of the program's web service: a material of the workshop.
namespace PodosatControls.Podosat7WebService
{
    public class MaterialResult
    {
        public int MaterialID { get; set; }
        public string MaterialRef { get; set; }
        public string MaterialName { get; set; }
        public string Hardness { get; set; }
        public string ImagePath { get; set; }
        public decimal?[] Thicknesses { get; set; } = new decimal?[0];
    }
}

// Stand-in for a data contract of the program's web service: one layer of a milling block, its
// thickness (mm from the top), its order and its colour.
namespace PodosatControls.Podosat7WebService
{
    public class MillingBlockThicknessVM
    {
        public int Order { get; set; }
        public decimal Thickness { get; set; }
        public decimal Red { get; set; }
        public decimal Green { get; set; }
        public decimal Blue { get; set; }
    }
}

// Stand-in for a data contract of the program's web service: a variant of a natural form, with the
// addresses of its left and right STL files.
namespace PodosatControls.Podosat7WebService
{
    public class SubFormVM
    {
        public int ID { get; set; }
        public int FormID { get; set; }
        public string LeftFileName { get; set; }
        public string RightFileName { get; set; }
    }
}

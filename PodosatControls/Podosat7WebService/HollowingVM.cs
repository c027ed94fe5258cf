// Stand-in for a data contract of the program's web service: a hollowing that the workshop makes.
namespace PodosatControls.Podosat7WebService
{
    public class HollowingVM
    {
        public int ID { get; set; }
        public string Type { get; set; }
    }
}

// Stand-in for a data contract of the program's web service: a natural form of thermoformed orthosis.
namespace PodosatControls.Podosat7WebService
{
    public class FormVM
    {
        public int ID { get; set; }
    }
}

// Stand-in for a data contract of the program's web service: the order taken for a project.
namespace PodosatControls.Podosat7WebService
{
    public class ProjectReturnObject
    {
        public string ProjectID { get; set; }
        public string CapronRef { get; set; }
        public string OrderNo { get; set; }
    }
}

// Stand-in for a data contract of the program's web service: a sole template (or one of its shapes:
// TemplateID then names the template), for shoe sizes MinSize to MaxSize.
namespace PodosatControls.Podosat7WebService
{
    public class TemplateVM
    {
        public int ID { get; set; }
        public int TemplateID { get; set; }
        public string Name { get; set; }
        public string CaptionCode { get; set; }
        public string ImagePath { get; set; }
        public int MinSize { get; set; }
        public int MaxSize { get; set; }
    }
}

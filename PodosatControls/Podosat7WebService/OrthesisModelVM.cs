// Stand-in for a data contract of the program's web service: a thermoformed orthosis model.
namespace PodosatControls.Podosat7WebService
{
    public class OrthesisModelVM
    {
        public int Model_ID { get; set; }
        public string Model_Name { get; set; }
        public string Model_Ref { get; set; }
        public string Model_ImageName { get; set; }
        public string Model_TemplateName { get; set; }
        public string ImagePath { get; set; }
        public object ExtensionData { get; set; }
    }
}

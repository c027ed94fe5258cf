namespace P7DataCenter.Models
{
    /// <summary>A practitioner's project model as its presenter shows it.</summary>
    public class ProjectTemplateVM
    {
        public string ID { get; set; }
        public string Display { get; set; }
        public string ImagePath { get; set; }
        public int? RefShoeSize { get; set; }
    }
}

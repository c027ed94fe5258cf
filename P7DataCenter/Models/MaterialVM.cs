using System.Collections.Generic;

namespace P7DataCenter.Models
{
    /// <summary>A material of the workshop catalogue with the thickness, band and surface chosen for it.</summary>
    public class MaterialVM
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string MaterialRef { get; set; }
        public string Hardness { get; set; }
        public string ImagePath { get; set; }
        public List<decimal?> Thicknesses { get; set; } = new List<decimal?>();
        public decimal? SelectedThickness { get; set; }
        public int? TemplateID { get; set; }
        public int? RecoverFinitionID { get; set; }
        public bool? VelcroBand { get; set; }
        public string TemplateSurface { get; set; }
    }
}

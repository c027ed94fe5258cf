using System.ComponentModel.DataAnnotations;

namespace P7DataCenter
{
    /// <summary>The scale rates of a template from one shoe size to the next, width and length.</summary>
    public class TemplateDimensionCoeficients
    {
        [Key]
        public int Coef_ID { get; set; }
        public int Coef_Size { get; set; }
        public decimal? Coef_WidthCollapsingRate { get; set; }
        public decimal? Coef_LengthCollapsingRate { get; set; }
        public decimal? Coef_WidthExpansionRate { get; set; }
        public decimal? Coef_LengthExpansionRate { get; set; }
    }
}

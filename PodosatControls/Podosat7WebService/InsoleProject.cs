// Stand-in for a data contract of the program's web service: the project whose price is asked for.
namespace PodosatControls.Podosat7WebService
{
    public class InsoleProject
    {
        public string ClientAccountNumber { get; set; }
        public int? FinitionID { get; set; }
        public int? ModelID { get; set; }
        public string PatientGender { get; set; }
        public string ProjectType { get; set; }
        public int? RecouvrementMaterialID { get; set; }
        public int ShoeNumber { get; set; }
        public int? TemplateID { get; set; }
        public int? TemplateMaterialID { get; set; }
        public string ThermoFormingType { get; set; }
        public int?[] PieceIDs { get; set; }
        public int? BlockID { get; set; }
        public string BlockFinition { get; set; }
        public int?[] ThermoPieceIDs { get; set; }
    }
}

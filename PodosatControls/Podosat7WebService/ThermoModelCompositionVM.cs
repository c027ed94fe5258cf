// Stand-in for a data contract of the program's web service: a thermoformed piece that a model is
// made of (the project's pieces are made from it, one left and one right).
namespace PodosatControls.Podosat7WebService
{
    public class ThermoModelCompositionVM
    {
        public int? CompositionID { get; set; }
        public int? PieceID { get; set; }
        public string PieceType { get; set; }
        public string PieceDisplay { get; set; }
        public string ImagePath { get; set; }
        public int? Order { get; set; }
        public int? MaterialCompatibilityID { get; set; }
        public string MaterialRef { get; set; }
        public string MaterialName { get; set; }
        public decimal? MaterialLength { get; set; }
        public decimal? MaterialWidth { get; set; }
        public decimal? Thickness { get; set; }
    }
}

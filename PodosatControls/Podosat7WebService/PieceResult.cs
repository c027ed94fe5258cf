// Stand-in for a data contract of the program's web service: a correction piece of the catalogue.
namespace PodosatControls.Podosat7WebService
{
    public class PieceResult
    {
        public int? PieceID { get; set; }
        public string PieceNo { get; set; }
        public string PieceType { get; set; }
        public string ImagePath { get; set; }
        public decimal? Price { get; set; }
        public bool CanLayOver { get; set; }
        public bool BySize { get; set; }
    }
}

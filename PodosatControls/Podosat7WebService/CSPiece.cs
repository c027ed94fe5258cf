// Stand-in for a data contract of the program's web service: a piece of the sole configurator's catalogue.
namespace PodosatControls.Podosat7WebService
{
    public class CSPiece
    {
        public int ID { get; set; }
        public string PieceType { get; set; }
        public string FileName { get; set; }
        public string Display { get; set; }
        public decimal? Surface { get; set; }
        public decimal? Price { get; set; }
    }
}

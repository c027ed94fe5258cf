// Stand-in for a data contract of the program's web service: the size (width, height) of a piece
// for one shoe size, and the size whose mesh serves as reference for it.
namespace PodosatControls.Podosat7WebService
{
    public class PieceSize
    {
        public string Size_PieceCode { get; set; }
        public int Size_Size { get; set; }
        public int Size_RefSize { get; set; }
        public decimal Size_Width { get; set; }
        public decimal Size_Height { get; set; }
    }
}

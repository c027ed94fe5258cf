namespace P7DataCenter.Models
{
    /// <summary>A correction piece as the sole designer lists and places it, with the choices made for it.</summary>
    public class PieceVM
    {
        /// <summary>The foot chosen for the piece; the milled pieces' screens spell it Undefined, Left, Right (RIGHT), Both.</summary>
        public enum WhichFoot { None, left, right, both, Undefined = None, Left = left, Right = right, RIGHT = right, Both = both }

        public int? PieceID { get; set; }
        public string UniqueID { get; set; }
        public string Display { get; set; }
        public string ImagePath { get; set; }
        public string PieceType { get; set; }
        public string Foot { get; set; }
        public decimal? Price { get; set; }
        public bool CanLayOver { get; set; }
        public bool PositionOver { get; set; }
        public bool BySize { get; set; }
        public string Comment { get; set; }
        /// <summary>The hardness chosen for a milled piece.</summary>
        public string Hardness { get; set; }
        public int SelectedMaterialID { get; set; }
        public decimal? SelectedThickness { get; set; }
        public int DesiredSize { get; set; }
        public WhichFoot SelectedFoot { get; set; }
    }
}

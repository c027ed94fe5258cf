using System.Windows.Media;

namespace Torravex2D
{
    /// <summary>The font of a drawing surface, as its font dialog starts from it.</summary>
    public class DialogDatas
    {
        public Typeface Typeface { get; set; }
        public double FaceSize { get; set; }
    }
}

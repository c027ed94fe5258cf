// Stand-in for TX Text Control's TXTextControl.PageMargins: page margins in hundredths of an inch.
namespace TXTextControl
{
    public class PageMargins
    {
        public PageMargins(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
}

// Stand-in for TX Text Control's TXTextControl.PageSize: page size in hundredths of an inch.
namespace TXTextControl
{
    public class PageSize
    {
        public PageSize(double width, double height)
        {
            Width = width; Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }
}

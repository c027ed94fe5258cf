// Stand-in for Telerik's document model: the borders of a table cell.
using System.Windows.Media;

namespace Telerik.Windows.Documents.Model
{
    public class TableCellBorders
    {
        public TableCellBorders()
        {
        }

        public TableCellBorders(BorderStyle style, Color color) : this(1f, style, color)
        {
        }

        public TableCellBorders(float thickness, BorderStyle style, Color color)
        {
            Thickness = thickness;
            Style = style;
            Color = color;
        }

        public float Thickness { get; }
        public BorderStyle Style { get; }
        public Color Color { get; }
    }
}

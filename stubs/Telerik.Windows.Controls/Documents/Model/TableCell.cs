// Stand-in for Telerik's document model: a cell of a table row, holding blocks.
using System.Windows.Media;

namespace Telerik.Windows.Documents.Model
{
    public class TableCell : DocumentElement
    {
        public TableCell()
        {
        }

        public DocumentElementCollection<Block> Blocks => new DocumentElementCollection<Block>(this);
        public TableCellBorders Borders { get; set; } = new TableCellBorders();
        public Color Background { get; set; } = Colors.Transparent;
    }
}

// Stand-in for Telerik's document model: a row of a table.
namespace Telerik.Windows.Documents.Model
{
    public class TableRow : DocumentElement
    {
        public TableRow()
        {
        }

        public DocumentElementCollection<TableCell> Cells => new DocumentElementCollection<TableCell>(this);
    }
}

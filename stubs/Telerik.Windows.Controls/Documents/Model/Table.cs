// Stand-in for Telerik's document model: a table of rows and cells.
namespace Telerik.Windows.Documents.Model
{
    public class Table : Block
    {
        public Table()
        {
        }

        /// <summary>A table of rowCount by columnCount cells, each holding an empty paragraph.</summary>
        public Table(int rowCount, int columnCount) : this()
        {
            for (int r = 0; r < rowCount; r++)
            {
                TableRow row = new TableRow();
                for (int c = 0; c < columnCount; c++)
                {
                    TableCell cell = new TableCell();
                    cell.Blocks.Add(new Paragraph());
                    row.Cells.Add(cell);
                }
                Rows.Add(row);
            }
        }

        public DocumentElementCollection<TableRow> Rows => new DocumentElementCollection<TableRow>(this);
        public string StyleName { get; set; }
    }
}

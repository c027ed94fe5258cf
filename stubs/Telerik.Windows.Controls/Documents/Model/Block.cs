// Stand-in for Telerik's document model: a block of a section or a cell (paragraph or table).
namespace Telerik.Windows.Documents.Model
{
    public abstract class Block : DocumentElement
    {
    }
}

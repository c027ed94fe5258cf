// Stand-in for Telerik's document model: an inline element of a paragraph.
namespace Telerik.Windows.Documents.Model
{
    public abstract class Inline : DocumentElement
    {
    }
}

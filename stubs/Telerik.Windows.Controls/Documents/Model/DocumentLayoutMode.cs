// Stand-in for Telerik's document model: how a document is laid out.
namespace Telerik.Windows.Documents.Model
{
    public enum DocumentLayoutMode
    {
        Flow,
        Paged
    }
}

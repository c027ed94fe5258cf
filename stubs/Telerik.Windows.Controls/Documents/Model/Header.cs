// Stand-in for Telerik's document model: a page header, whose content is a document of its own.
namespace Telerik.Windows.Documents.Model
{
    public class Header
    {
        public RadDocument Body { get; set; }
        public bool IsLinkedToPrevious { get; set; } = true;
    }
}

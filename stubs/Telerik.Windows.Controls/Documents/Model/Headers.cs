// Stand-in for Telerik's document model: the headers of a section (first page, default, even pages).
namespace Telerik.Windows.Documents.Model
{
    public class Headers
    {
        public Header First { get; set; }
        public Header Default { get; set; }
    }
}

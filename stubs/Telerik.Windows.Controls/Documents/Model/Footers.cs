// Stand-in for Telerik's document model: the footers of a section (first page, default, even pages).
namespace Telerik.Windows.Documents.Model
{
    public class Footers
    {
        public Footer First { get; set; }
        public Footer Default { get; set; }
    }
}

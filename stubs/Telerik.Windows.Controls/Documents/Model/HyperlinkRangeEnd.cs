// Stand-in for Telerik's document model: the end of a hyperlink.
namespace Telerik.Windows.Documents.Model
{
    public class HyperlinkRangeEnd : Inline
    {
        public HyperlinkRangeStart Start { get; set; }
    }
}

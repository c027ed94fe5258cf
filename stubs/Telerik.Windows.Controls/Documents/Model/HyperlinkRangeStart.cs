// Stand-in for Telerik's document model: the start of a hyperlink; the inlines up to its End are the link's text.
namespace Telerik.Windows.Documents.Model
{
    public class HyperlinkRangeStart : Inline
    {
        public HyperlinkInfo HyperlinkInfo { get; set; }
        public HyperlinkRangeEnd End { get; set; }
    }
}

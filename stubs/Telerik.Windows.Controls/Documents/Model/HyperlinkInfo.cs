// Stand-in for Telerik's document model: the target of a hyperlink.
namespace Telerik.Windows.Documents.Model
{
    public class HyperlinkInfo
    {
        public string NavigateUri { get; set; }
        public HyperlinkTargets Target { get; set; }
        public bool IsAnchor { get; set; }
    }
}

// Stand-in for Telerik's document model: where a hyperlink opens.
namespace Telerik.Windows.Documents.Model
{
    public enum HyperlinkTargets
    {
        Blank,
        Self
    }
}

// Stand-in for Telerik's document model: a line or page break inside a paragraph.
namespace Telerik.Windows.Documents.Model
{
    public class Break : Inline
    {
        public BreakType BreakType { get; set; } = BreakType.LineBreak;
    }
}

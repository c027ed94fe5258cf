// Stand-in for Telerik's document model: kinds of break.
namespace Telerik.Windows.Documents.Model
{
    public enum BreakType
    {
        LineBreak,
        PageBreak,
        ColumnBreak
    }
}

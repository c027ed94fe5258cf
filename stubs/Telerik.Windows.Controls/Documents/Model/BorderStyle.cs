// Stand-in for Telerik's document model: how a border is drawn.
namespace Telerik.Windows.Documents.Model
{
    public enum BorderStyle
    {
        None,
        Single,
        Dotted,
        Dashed,
        Double
    }
}

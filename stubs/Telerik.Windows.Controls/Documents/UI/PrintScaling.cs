// Stand-in for Telerik's PrintScaling.
namespace Telerik.Windows.Documents.UI
{
    public enum PrintScaling
    {
        None,
        ShrinkToPageSize
    }
}

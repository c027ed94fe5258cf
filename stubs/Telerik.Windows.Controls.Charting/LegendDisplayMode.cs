// Stand-in for Telerik's LegendDisplayMode: what the chart legend lists.
namespace Telerik.Windows.Controls.Charting
{
    public enum LegendDisplayMode
    {
        None,
        SeriesLabel,
        DataPointLabel,
        Items
    }
}

// Stand-in for Telerik's HorizontalBarSeriesDefinition.
namespace Telerik.Windows.Controls.Charting
{
    public class HorizontalBarSeriesDefinition : SeriesDefinition
    {
    }
}

// Stand-in for Telerik's BarSeriesDefinition.
namespace Telerik.Windows.Controls.Charting
{
    public class BarSeriesDefinition : SeriesDefinition
    {
    }
}

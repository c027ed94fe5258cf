// Stand-in for Telerik's ChartDefaultView: the legend and the area of a RadChart.
namespace Telerik.Windows.Controls.Charting
{
    public class ChartDefaultView
    {
        public ChartLegend ChartLegend { get; } = new ChartLegend();

        public ChartArea ChartArea { get; } = new ChartArea();
    }
}

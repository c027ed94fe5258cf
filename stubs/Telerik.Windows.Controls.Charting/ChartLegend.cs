// Stand-in for Telerik's ChartLegend: a headered list, not drawn by the stand-in chart.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Charting
{
    public class ChartLegend : HeaderedItemsControl
    {
    }
}

// Stand-in for Telerik's Pyramid3DSeriesDefinition.
namespace Telerik.Windows.Controls.Charting
{
    public class Pyramid3DSeriesDefinition : SeriesDefinition
    {
    }
}

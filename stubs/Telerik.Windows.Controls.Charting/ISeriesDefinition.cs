// Stand-in for Telerik's ISeriesDefinition: the kind of series a chart draws.
namespace Telerik.Windows.Controls.Charting
{
    public interface ISeriesDefinition
    {
        bool ShowItemLabels { get; set; }

        bool ShowItemToolTips { get; set; }

        LegendDisplayMode LegendDisplayMode { get; set; }
    }
}

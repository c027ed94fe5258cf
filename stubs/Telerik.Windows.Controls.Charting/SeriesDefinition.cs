// Stand-in for Telerik's SeriesDefinition: the settings shared by every kind of series.
namespace Telerik.Windows.Controls.Charting
{
    public abstract class SeriesDefinition : ISeriesDefinition
    {
        public bool ShowItemLabels { get; set; }

        public bool ShowItemToolTips { get; set; }

        public LegendDisplayMode LegendDisplayMode { get; set; }
    }
}

// Stand-in for Telerik's PieSeriesDefinition: a pie series and where its labels go.
namespace Telerik.Windows.Controls.Charting
{
    public class PieSeriesDefinition : SeriesDefinition
    {
        public RadialLabelSettings LabelSettings { get; set; }
    }
}

// Stand-in for Telerik's RadialLabelSettings: placement of a pie's labels.
namespace Telerik.Windows.Controls.Charting
{
    public class RadialLabelSettings
    {
        public bool SpiderModeEnabled { get; set; }

        public bool ShowConnectors { get; set; }

        public double Distance { get; set; }

        public double LabelOffset { get; set; }
    }
}

// Stand-in for Telerik's ChartArea: axes, palette and display switches of a chart.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Charting
{
    public class ChartArea : Control
    {
        public Axis AxisX { get; } = new Axis();

        public Axis AxisY { get; } = new Axis();

        /// <summary>The colours given to the data points in order.</summary>
        public List<Brush> PaletteBrushes { get; } = new List<Brush>
        {
            new SolidColorBrush(Color.FromRgb(0x1B, 0x9D, 0xDE)), new SolidColorBrush(Color.FromRgb(0x8C, 0xC6, 0x3F)),
            new SolidColorBrush(Color.FromRgb(0xF5, 0x92, 0x1E)), new SolidColorBrush(Color.FromRgb(0xD0, 0x02, 0x1B)),
            new SolidColorBrush(Color.FromRgb(0x90, 0x13, 0xFE)), new SolidColorBrush(Color.FromRgb(0x50, 0xE3, 0xC2)),
            new SolidColorBrush(Color.FromRgb(0xF8, 0xE7, 0x1C)), new SolidColorBrush(Color.FromRgb(0x8B, 0x57, 0x2A)),
            new SolidColorBrush(Color.FromRgb(0x41, 0x75, 0x05)), new SolidColorBrush(Color.FromRgb(0xBD, 0x10, 0xE0)),
            new SolidColorBrush(Color.FromRgb(0x4A, 0x4A, 0x4A)), new SolidColorBrush(Color.FromRgb(0xB8, 0xE9, 0x86))
        };

        public bool SmartLabelsEnabled { get; set; }

        /// <summary>
        /// Only stored in this stub, which draws nothing; Telerik's ChartArea animates its series
        /// when this is on.
        /// </summary>
        public bool EnableAnimations { get; set; }
    }
}

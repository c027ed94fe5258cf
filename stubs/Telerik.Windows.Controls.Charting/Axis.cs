// Stand-in for Telerik's chart axes (AxisX, AxisY): their title, label format and grid lines.
using System.Windows;

namespace Telerik.Windows.Controls.Charting
{
    public class Axis
    {
        public string Title { get; set; }

        public string DefaultLabelFormat { get; set; }

        public Visibility MajorGridLinesVisibility { get; set; }
    }
}

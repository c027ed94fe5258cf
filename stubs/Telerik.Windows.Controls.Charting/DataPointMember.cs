// Stand-in for Telerik's DataPointMember: the members of a chart's data point.
namespace Telerik.Windows.Controls.Charting
{
    public enum DataPointMember
    {
        XValue,
        YValue,
        XCategory,
        BubbleSize,
        LegendLabel,
        Label,
        LabelText,
        LabelTextFirstLine,
        Tooltip
    }
}

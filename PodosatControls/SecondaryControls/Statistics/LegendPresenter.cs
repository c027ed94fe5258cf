using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PodosatControls.SecondaryControls.Statistics
{
    /// <summary>A line of a chart's legend: the colour of a data point and its text.</summary>
    public class LegendPresenter : StackPanel
    {
        public LegendPresenter(SolidColorBrush brush, string text)
        {
            Orientation = Orientation.Horizontal;
            Margin = new Thickness(5, 2, 5, 2);
            Children.Add(new Rectangle { Width = 14, Height = 14, Fill = brush, VerticalAlignment = VerticalAlignment.Center });
            Children.Add(new TextBlock { Text = text, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
        }
    }
}

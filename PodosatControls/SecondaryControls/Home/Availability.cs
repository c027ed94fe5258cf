using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P7DataCenter.CustomClasses;

namespace PodosatControls.SecondaryControls.Home
{
    /// <summary>A practitioner of the team on the home page: free (green) or busy until a time (red).</summary>
    public class Availability : UserControl
    {
        public Availability(TeamStatusVM status)
        {
            StackPanel line = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 2, 5, 2) };
            line.Children.Add(new Border { Width = 10, Height = 10, CornerRadius = new CornerRadius(5), Background = status.IsAvailable ? Brushes.Green : Brushes.Red, Margin = new Thickness(0, 0, 8, 0) });
            line.Children.Add(new TextBlock { Text = status.FullName, Margin = new Thickness(0, 0, 10, 0) });
            line.Children.Add(new TextBlock { Text = status.Status + (status.BusyUntil == null ? "" : string.Format(" {0:HH:mm}", status.BusyUntil)), Foreground = Brushes.Gray });
            Content = line;
        }
    }
}

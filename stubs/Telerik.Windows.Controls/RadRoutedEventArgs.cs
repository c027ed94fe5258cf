// Stand-in for Telerik's RadRoutedEventArgs: the arguments of Telerik's routed events.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}

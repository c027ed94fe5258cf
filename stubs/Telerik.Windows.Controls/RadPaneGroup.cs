// Stand-in for Telerik's RadPaneGroup: the panes that share one place of a RadDocking.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadPaneGroup : ItemsControl
    {
    }
}

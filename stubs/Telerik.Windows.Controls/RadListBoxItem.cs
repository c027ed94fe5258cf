// Stand-in for Telerik's RadListBoxItem: a WPF ListBoxItem.
namespace Telerik.Windows.Controls
{
    public class RadListBoxItem : System.Windows.Controls.ListBoxItem
    {
    }
}

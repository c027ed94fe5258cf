// Stand-in for Telerik's RadListBox: a WPF ListBox.
namespace Telerik.Windows.Controls
{
    public class RadListBox : System.Windows.Controls.ListBox
    {
    }
}

// Stand-in for Telerik's RadToggleButton: a WPF ToggleButton.
namespace Telerik.Windows.Controls
{
    public class RadToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }
}

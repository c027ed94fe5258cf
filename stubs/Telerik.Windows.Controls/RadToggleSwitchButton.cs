// Stand-in for Telerik's RadToggleSwitchButton: a WPF ToggleButton.
namespace Telerik.Windows.Controls
{
    public class RadToggleSwitchButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }
}

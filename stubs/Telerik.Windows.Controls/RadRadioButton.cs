// Stand-in for Telerik's RadRadioButton: a WPF RadioButton.
namespace Telerik.Windows.Controls
{
    public class RadRadioButton : System.Windows.Controls.RadioButton
    {
    }
}

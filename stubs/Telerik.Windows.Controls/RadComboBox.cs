// Stand-in for Telerik's RadComboBox: a WPF ComboBox.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }
}

// Stand-in for Telerik's RadDatePicker: WPF's DatePicker (SelectedDate, DisplayDateStart) with the
// picker's format settings, which the stand-in does not use.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDatePicker : DatePicker
    {
        public string Format { get; set; }
        public string DisplayFormat { get; set; }
    }
}

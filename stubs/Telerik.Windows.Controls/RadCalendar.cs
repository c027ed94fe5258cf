// Stand-in for Telerik's RadCalendar: a WPF Calendar that raises SelectionChanged when the selected
// date changes.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadCalendar : Calendar
    {
        public event SelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);
            SelectionChanged?.Invoke(this, e);
        }
    }
}

// Stand-in for Telerik's RadRangeBase: the base of the numeric controls, which raises ValueChanged.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public abstract class RadRangeBase : TextBox
    {
        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged;

        protected void RaiseValueChanged(double? oldValue, double? newValue)
        {
            ValueChanged?.Invoke(this, new RadRangeBaseValueChangedEventArgs(oldValue, newValue));
        }
    }
}

// Stand-in for Telerik's RadRangeBaseValueChangedEventArgs: the old and new value of a numeric control.
using System;

namespace Telerik.Windows.Controls
{
    public class RadRangeBaseValueChangedEventArgs : EventArgs
    {
        public RadRangeBaseValueChangedEventArgs(double? oldValue, double? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; }
        public double? NewValue { get; }
    }
}

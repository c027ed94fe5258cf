// Stand-in for Telerik's RadDragCompletedEventArgs: the end of a drag, with its offsets.
using System;

namespace Telerik.Windows.Controls
{
    public class RadDragCompletedEventArgs : EventArgs
    {
        public RadDragCompletedEventArgs(double horizontalChange, double verticalChange, bool canceled)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Canceled = canceled;
        }

        public double HorizontalChange { get; }
        public double VerticalChange { get; }
        public bool Canceled { get; }
    }
}

// Stand-in for Telerik's RadSlider: a WPF Slider that also reports the end of a thumb drag.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadSlider : Slider
    {
        public event EventHandler<RadDragStartedEventArgs> DragStarted;
        public event EventHandler<RadDragCompletedEventArgs> DragCompleted;

        public RadSlider()
        {
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((s, e) =>
                DragStarted?.Invoke(this, new RadDragStartedEventArgs())));
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) =>
                DragCompleted?.Invoke(this, new RadDragCompletedEventArgs(e.HorizontalChange, e.VerticalChange, e.Canceled))));
        }
    }
}

// Stand-in for TX Text Control's TXTextControl.DataVisualization.DrawingEventArgs.
using System;

namespace TXTextControl.DataVisualization
{
    public class DrawingEventArgs : EventArgs
    {
        public DrawingFrame Drawing { get; set; }
    }
}

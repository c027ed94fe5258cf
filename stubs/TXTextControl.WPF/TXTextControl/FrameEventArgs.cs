// Stand-in for TX Text Control's TXTextControl.FrameEventArgs.
using System;

namespace TXTextControl
{
    public class FrameEventArgs : EventArgs
    {
        public FrameBase Frame { get; set; }
    }
}

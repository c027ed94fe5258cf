// Stand-in for TX Text Control's TXTextControl.HypertextLinkEventArgs.
using System;

namespace TXTextControl
{
    public class HypertextLinkEventArgs : EventArgs
    {
        public HypertextLink HypertextLink { get; set; }
    }
}

// Stand-in for TX Text Control's TXTextControl.WPF.TextContextMenuLocation: where the context menu opens.
using System;

namespace TXTextControl.WPF
{
    [Flags]
    public enum TextContextMenuLocation
    {
        None = 0,
        TextSelection = 1,
        TouchedFrame = 2,
        FormField = 4
    }
}

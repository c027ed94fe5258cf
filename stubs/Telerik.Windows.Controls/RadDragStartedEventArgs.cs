// Stand-in for Telerik's RadDragStartedEventArgs: the start of a drag.
using System;

namespace Telerik.Windows.Controls
{
    public class RadDragStartedEventArgs : EventArgs
    {
    }
}

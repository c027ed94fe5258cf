// Stand-in for Telerik's ShowDialogEventArgs: a dialog the schedule view is about to open;
// cancelling keeps it closed.
using System.ComponentModel;

namespace Telerik.Windows.Controls
{
    public class ShowDialogEventArgs : CancelEventArgs
    {
    }
}

// Stand-in for Telerik's SnapshotTakenEventArgs: the picture that a webcam took.
using System;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    public class SnapshotTakenEventArgs : EventArgs
    {
        public BitmapSource Snapshot { get; }
    }
}

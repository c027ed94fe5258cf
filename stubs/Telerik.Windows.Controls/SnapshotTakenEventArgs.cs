// Stand-in for Telerik's SnapshotTakenEventArgs: the picture that a webcam took.
using System;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    public class SnapshotTakenEventArgs : EventArgs
    {
        public SnapshotTakenEventArgs(BitmapSource snapshot) { Snapshot = snapshot; }

        public BitmapSource Snapshot { get; }
    }
}

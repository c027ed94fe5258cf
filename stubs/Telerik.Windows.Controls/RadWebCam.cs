// Stand-in for Telerik's RadWebCam: a webcam view. No capture device is reached here: the device
// list is empty and a snapshot is never taken (a device is not rebuilt).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.MediaFoundation;

namespace Telerik.Windows.Controls
{
    public class RadWebCam : Control
    {
        public event EventHandler<SnapshotTakenEventArgs> SnapshotTaken;

        public bool HasError { get; private set; } = true;

        public static ReadOnlyCollection<MediaFoundationDeviceInfo> GetVideoCaptureDevices() =>
            new ReadOnlyCollection<MediaFoundationDeviceInfo>(new List<MediaFoundationDeviceInfo>());

        public static ReadOnlyCollection<MediaFoundationVideoFormatInfo> GetVideoFormats(MediaFoundationDeviceInfo device, bool includeAll) =>
            new ReadOnlyCollection<MediaFoundationVideoFormatInfo>(new List<MediaFoundationVideoFormatInfo>());

        public void Initialize(MediaFoundationDeviceInfo device, MediaFoundationVideoFormatInfo format) { }
        public void Start() { }
        public void TakeSnapshot() { }
    }
}

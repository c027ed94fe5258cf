// Stand-in for Telerik's MediaFoundationDeviceInfo: a capture device's name.
namespace Telerik.Windows.MediaFoundation
{
    public class MediaFoundationDeviceInfo
    {
        public string FriendlyName { get; set; }
    }
}

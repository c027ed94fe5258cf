// Stand-in for Telerik's MediaFoundationVideoFormatInfo: a capture format's size.
namespace Telerik.Windows.MediaFoundation
{
    public class MediaFoundationVideoFormatInfo
    {
        public int FrameSizeWidth { get; set; }
        public int FrameSizeHeight { get; set; }
    }
}

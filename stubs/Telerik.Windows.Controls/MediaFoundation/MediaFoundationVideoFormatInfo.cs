// Stand-in for Telerik's MediaFoundationVideoFormatInfo: a capture format's size.
namespace Telerik.Windows.MediaFoundation
{
    public class MediaFoundationVideoFormatInfo
    {
    }
}

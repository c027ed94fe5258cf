// Stand-in for TX Text Control's TXTextControl.TextFrame.
namespace TXTextControl
{
    public class TextFrame : FrameBase
    {
    }
}

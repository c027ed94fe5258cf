// Stand-in for TX Text Control's TXTextControl.FrameBase: a frame of a document.
namespace TXTextControl
{
    public abstract class FrameBase
    {
        public string Name { get; set; }
    }
}

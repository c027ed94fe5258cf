// Stand-in for TX Text Control's TXTextControl.FrameCollection. The stand-in editor holds no frames.
namespace TXTextControl
{
    public class FrameCollection
    {
        /// <summary>The frame at the input position; null: the stand-in editor has none.</summary>
        public FrameBase GetItem()
        {
            return null;
        }
    }
}

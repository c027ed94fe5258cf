// Stand-in for TX Text Control's TXTextControl.DocumentTarget: a place of a document that links point to.
namespace TXTextControl
{
    public class DocumentTarget
    {
        public void ScrollTo()
        {
        }
    }
}

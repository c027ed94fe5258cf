// Stand-in for TX Text Control's TXTextControl.DocumentLink: a link to a place of the same document.
namespace TXTextControl
{
    public class DocumentLink
    {
        public DocumentTarget DocumentTarget { get; set; }
    }
}

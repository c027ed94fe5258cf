// Stand-in for TX Text Control's TXTextControl.HypertextLink: a link to an address outside the document.
namespace TXTextControl
{
    public class HypertextLink
    {
        public string Target { get; set; }
    }
}

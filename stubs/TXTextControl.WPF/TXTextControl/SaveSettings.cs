// Stand-in for TX Text Control's TXTextControl.SaveSettings: the page of the saved document.
namespace TXTextControl
{
    public class SaveSettings
    {
        public PageMargins PageMargins { get; set; }
        public PageSize PageSize { get; set; }
    }
}

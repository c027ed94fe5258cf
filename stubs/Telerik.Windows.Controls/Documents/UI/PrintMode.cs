// Stand-in for Telerik's PrintMode.
namespace Telerik.Windows.Documents.UI
{
    public enum PrintMode
    {
        Native,
        HtmlPrint
    }
}

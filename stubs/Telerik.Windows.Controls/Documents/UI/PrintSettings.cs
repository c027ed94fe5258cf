// Stand-in for Telerik's PrintSettings: how a document is printed.
namespace Telerik.Windows.Documents.UI
{
    public class PrintSettings
    {
        public string DocumentName { get; set; }
        public PrintMode PrintMode { get; set; }
        public PrintScaling PrintScaling { get; set; }
        public bool UseDefaultPrinter { get; set; }
    }
}

// Stand-in for Telerik's ImageQuality: the quality of the images of an exported PDF.
namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export
{
    public enum ImageQuality
    {
        Low,
        Medium,
        High,
    }
}

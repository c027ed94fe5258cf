// Stand-in for Telerik's PdfImagesCompressionMode.
namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    public enum PdfImagesCompressionMode
    {
        Automatic,
        None,
        Deflate,
        Jpeg
    }
}

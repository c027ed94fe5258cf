// Stand-in for Telerik's PdfExportSettings.
namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    /// <summary>
    /// Export in this stub never reads these settings.
    /// </summary>
    public class PdfExportSettings
    {
        public PdfImagesCompressionMode ImagesCompressionMode { get; set; }
        public bool DrawPageBodyBackground { get; set; }
        public int ImagesDeflaterCompressionLevel { get; set; }
        public int ContentsDeflaterCompressionLevel { get; set; }
    }
}

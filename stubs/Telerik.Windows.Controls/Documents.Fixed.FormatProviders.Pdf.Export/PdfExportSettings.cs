// Stand-in for Telerik's PdfExportSettings: settings of a PDF export.
namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export
{
    public class PdfExportSettings
    {
        public ImageQuality ImageQuality { get; set; } = ImageQuality.High;
    }
}

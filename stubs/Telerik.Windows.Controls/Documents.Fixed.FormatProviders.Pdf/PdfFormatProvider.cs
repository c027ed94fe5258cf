// Stand-in for Telerik's PdfFormatProvider of fixed documents: writes a loaded PDF out as it was read.
// Without a PDF engine the export settings (image quality) can't be applied.
using System.IO;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();

        public void Export(RadFixedDocument document, Stream output)
        {
            output.Write(document.Content, 0, document.Content.Length);
        }
    }
}

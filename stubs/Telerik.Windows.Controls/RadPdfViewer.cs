// Stand-in for Telerik's RadPdfViewer: no PDF renderer here; it names the file shown and prints it
// through the program that the system prints PDF files with.
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using Telerik.Windows.Documents.Fixed;
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : ContentControl
    {
        private PdfDocumentSource documentSource;

        public PdfDocumentSource DocumentSource
        {
            get { return documentSource; }
            set
            {
                documentSource = value;
                Content = value == null ? null : Path.GetFileName(value.Uri.LocalPath);
            }
        }

        public RadFixedDocument Document => documentSource?.Document;

        public void Print()
        {
            if (documentSource != null)
            {
                Process.Start(new ProcessStartInfo(documentSource.Uri.LocalPath) { Verb = "print", UseShellExecute = true });
            }
        }
    }
}

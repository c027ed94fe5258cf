// Stand-in for Telerik's PdfDocumentSource: loads the PDF file that a Uri names.
using System;
using System.IO;
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.Windows.Documents.Fixed
{
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Uri uri)
        {
            Uri = uri;
            Document = new RadFixedDocument(File.ReadAllBytes(uri.LocalPath));
        }

        public Uri Uri { get; }
        public RadFixedDocument Document { get; }
    }
}

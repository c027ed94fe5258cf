// Stand-in for Telerik's DocxFormatProvider: reads and writes the paragraphs of a Word (.docx) file as text.
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.OpenXml.Docx
{
    public class DocxFormatProvider
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private const string OfficeDocument = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        private const string MainContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";

        public RadDocument Import(Stream input)
        {
            RadDocument document = new RadDocument();
            Section section = new Section();
            using (Package package = Package.Open(input, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship main = package.GetRelationshipsByType(OfficeDocument).First();
                PackagePart part = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri));
                XDocument xml;
                using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
                {
                    xml = XDocument.Load(stream);
                }
                // Every w:p in the main part is read, including those inside table cells, and each
                // becomes one unformatted span. Tables, formatting, pictures, headers and footers
                // are lost in this stub, whereas Telerik imports them.
                foreach (XElement p in xml.Descendants(W + "p"))
                {
                    Paragraph paragraph = new Paragraph();
                    string text = string.Concat(p.Descendants().Select(e => e.Name == W + "t" ? e.Value : e.Name == W + "tab" ? "\t" : e.Name == W + "br" ? "\n" : ""));
                    paragraph.Inlines.Add(new Span(text));
                    section.Blocks.Add(paragraph);
                }
            }
            document.Sections.Add(section);
            return document;
        }

        public void Export(RadDocument document, Stream output)
        {
            XElement body = new XElement(W + "body");
            foreach (Paragraph p in document.Sections.SelectMany(s => s.Blocks).OfType<Paragraph>())
            {
                // Each run is written with no run or paragraph properties and no styles part, so
                // formatting and alignment are lost in this stub; Telerik writes them.
                body.Add(new XElement(W + "p", p.Inlines.OfType<Span>().Select(s =>
                    new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), s.Text ?? "")))));
            }
            // Package writes into a seekable stream only; a file stream is one, others get a copy.
            Stream target = output.CanSeek ? output : new MemoryStream();
            using (Package package = Package.Open(target, FileMode.Create, FileAccess.ReadWrite))
            {
                PackagePart part = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative), MainContentType, CompressionOption.Normal);
                using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
                {
                    new XDocument(new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W.NamespaceName), body)).Save(stream);
                }
                package.CreateRelationship(part.Uri, TargetMode.Internal, OfficeDocument);
            }
            if (target != output)
            {
                ((MemoryStream)target).WriteTo(output);
            }
        }
    }
}

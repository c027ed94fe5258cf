// Stand-in for Telerik's TxtFormatProvider: reads plain text into a RadDocument, a paragraph a line.
using System.IO;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    /// <summary>
    /// This stub can only import; Telerik's TxtFormatProvider also exports a document to plain
    /// text.
    /// </summary>
    public class TxtFormatProvider
    {
        public RadDocument Import(Stream input)
        {
            RadDocument document = new RadDocument();
            Section section = new Section();
            using (StreamReader reader = new StreamReader(input))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Add(new Span(line));
                    section.Blocks.Add(paragraph);
                }
            }
            document.Sections.Add(section);
            return document;
        }
    }
}

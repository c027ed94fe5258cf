// Stand-in for Telerik's PdfFormatProvider: writes the text of a document (headers, body, footers) as a plain PDF,
// one line a paragraph or table row, in Helvetica on A4 pages. Pictures and formatting are not drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Pdf
{
    public class PdfFormatProvider : IDocumentFormatProvider
    {
        private const int PageWidth = 595, PageHeight = 842, FontSize = 11, Leading = 14;

        public PdfExportSettings ExportSettings { get; set; } = new PdfExportSettings();

        public RadDocument Import(Stream input)
        {
            throw new NotSupportedException("PDF files are only written.");
        }

        public void Export(RadDocument document, Stream output)
        {
            int margin = Math.Max(20, document.SectionDefaultPageMargin.Top);
            List<string> lines = new List<string>();
            Section first = document.Sections.FirstOrDefault();
            // The header's text is written once at the start and the footer's once at the end of
            // the whole output, unlike Telerik's export, which draws them on every page.
            AddLines(lines, (first?.Headers.First ?? first?.Headers.Default)?.Body);
            foreach (Section section in document.Sections) AddBlocks(lines, section.Blocks);
            Section last = document.Sections.LastOrDefault();
            AddLines(lines, (last?.Footers.Default ?? last?.Footers.First)?.Body);

            int perPage = Math.Max(1, (PageHeight - 2 * margin) / Leading);
            List<List<string>> pages = new List<List<string>>();
            for (int i = 0; i < Math.Max(1, lines.Count); i += perPage) pages.Add(lines.Skip(i).Take(perPage).ToList());

            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            foreach (List<string> page in pages)
            {
                StringBuilder content = new StringBuilder("BT /F1 " + FontSize + " Tf " + Leading + " TL " + margin + " " + (PageHeight - margin) + " Td\n");
                foreach (string line in page) content.Append("(" + Escape(line) + ") '\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PageWidth + " " + PageHeight + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            Encoding latin1 = Encoding.GetEncoding(28591);
            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            void Write(string text) { byte[] b = latin1.GetBytes(text); pdf.Write(b, 0, b.Length); }
            Write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Position);
                Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = pdf.Position;
            Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long offset in offsets) Write(offset.ToString("0000000000") + " 00000 n \n");
            Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.WriteTo(output);
        }

        private static void AddLines(List<string> lines, RadDocument body)
        {
            if (body != null) foreach (Section section in body.Sections) AddBlocks(lines, section.Blocks);
        }

        private static void AddBlocks(List<string> lines, IEnumerable<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    StringBuilder line = new StringBuilder();
                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (inline is Span span) line.Append(span.Text);
                        else if (inline is Break) { lines.Add(line.ToString()); line.Clear(); }
                    }
                    lines.Add(line.ToString());
                }
                else if (block is Table table)
                {
                    foreach (TableRow row in table.Rows)
                    {
                        List<string> cells = new List<string>();
                        foreach (TableCell cell in row.Cells)
                        {
                            List<string> cellLines = new List<string>();
                            AddBlocks(cellLines, cell.Blocks);
                            cells.Add(string.Join(" ", cellLines.Where(l => l.Trim().Length > 0)));
                        }
                        lines.Add(string.Join("    ", cells));
                    }
                }
            }
        }

        /// <summary>
        /// Characters above 255 become '?' and control characters other than tab are dropped,
        /// because this stub writes Helvetica with WinAnsi encoding, while Telerik's export embeds
        /// fonts and keeps such text.
        /// </summary>
        private static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\t') sb.Append(' ');
                else if (c < 32) continue;
                else sb.Append(c > 255 ? '?' : c);
            }
            return sb.ToString();
        }
    }
}

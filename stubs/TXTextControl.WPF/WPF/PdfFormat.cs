// Part of the stand-in for TX Text Control: writes the editor's document as PDF with PDFsharp: the paragraphs' text
// (fields show their text) wrapped to the page, and the images at their size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace TXTextControl.WPF
{
    internal static class PdfFormat
    {
        /// <summary>
        /// Every word is drawn in black, starting from the left margin. Paragraph alignment,
        /// underline and colour are lost, unlike TX Text Control's PDF export, which renders the
        /// formatting that the document shows.
        /// </summary>
        public static void Write(TextControl control, string path, PageSize size, PageMargins margins)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            using (PdfDocument pdf = new PdfDocument())
            {
                Writer writer = new Writer(pdf, size, margins);
                foreach (Paragraph paragraph in control.Paragraphs())
                {
                    foreach (Inline inline in TextControl.Inlines(paragraph.Inlines))
                    {
                        if (inline is Run run)
                            writer.Text(run.Text, Font(run));
                        else if (inline is LineBreak)
                            writer.NewLine();
                        else if (inline is InlineUIContainer container && container.Tag is ApplicationField field)
                            writer.Text(field.Text, Font(container));
                        else if (inline is InlineUIContainer box && box.Tag is Image image && box.Child is FrameworkElement picture)
                            writer.Picture(image, picture.Width * 0.75, picture.Height * 0.75);
                    }
                    writer.NewLine();
                }
                pdf.Save(path);
            }
        }

        private static XFont Font(TextElement format)
        {
            XFontStyleEx style = (format.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight() ? XFontStyleEx.Bold : XFontStyleEx.Regular)
                | (format.FontStyle == FontStyles.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            return new XFont(format.FontFamily.Source, format.FontSize * 0.75, style);
        }

        /// <summary>Lays out words and pictures line by line, a new page where the page is full. Sizes in points.</summary>
        private class Writer
        {
            private readonly PdfDocument pdf;
            private readonly double width, height, left, top, right, bottom;
            private XGraphics graphics;
            private double x, y, lineHeight;

            public Writer(PdfDocument pdf, PageSize size, PageMargins margins)
            {
                this.pdf = pdf;
                width = size.Width * 0.72; height = size.Height * 0.72;
                left = margins.Left * 0.72; top = margins.Top * 0.72; right = margins.Right * 0.72; bottom = margins.Bottom * 0.72;
                NewPage();
            }

            private void NewPage()
            {
                graphics?.Dispose();
                PdfPage page = pdf.AddPage();
                page.Width = XUnit.FromPoint(width);
                page.Height = XUnit.FromPoint(height);
                graphics = XGraphics.FromPdfPage(page);
                x = left; y = top; lineHeight = 0;
            }

            public void NewLine()
            {
                y += lineHeight > 0 ? lineHeight : 14;
                x = left; lineHeight = 0;
            }

            private void Room(double w, double h)
            {
                if (x + w > width - right && x > left) NewLine();
                if (y + Math.Max(h, lineHeight) > height - bottom && y > top) NewPage();
                lineHeight = Math.Max(lineHeight, h);
            }

            public void Text(string text, XFont font)
            {
                double h = font.GetHeight();
                string[] words = (text ?? "").Replace('\t', ' ').Split(' ');
                for (int i = 0; i < words.Length; i++)
                {
                    string word = words[i] + (i < words.Length - 1 ? " " : "");
                    if (word.Length == 0) continue;
                    double w = graphics.MeasureString(word, font).Width;
                    Room(w, h);
                    graphics.DrawString(word, font, XBrushes.Black, x, y + font.GetHeight() * 0.8);
                    x += w;
                }
            }

            public void Picture(Image image, double w, double h)
            {
                Room(w, h);
                using (XImage picture = XImage.FromStream(new MemoryStream(image.Data)))
                    graphics.DrawImage(picture, x, y, w, h);
                x += w;
            }
        }
    }
}

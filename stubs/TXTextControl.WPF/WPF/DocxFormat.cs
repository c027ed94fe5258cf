// Part of the stand-in for TX Text Control: reads and writes the editor's document as .docx (Office Open XML) with
// DocumentFormat.OpenXml: paragraphs, runs (bold, italic, underline, size, font), tabs, line breaks, fields (simple
// and complex Word fields) and inline images.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace TXTextControl.WPF
{
    internal static class DocxFormat
    {
        private const long EmuPerPixel = 9525;

        /// <summary>
        /// Tables, lists and sections reach this loop as plain paragraphs through Paragraphs().
        /// Only alignment, bold, italic, single underline, size and font are written. The file
        /// therefore loses table and list structure, colours and other formatting, unlike TX Text
        /// Control, which keeps them in .docx.
        /// </summary>
        public static void Write(TextControl control, string path, PageSize size, PageMargins margins)
        {
            using (WordprocessingDocument document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = document.AddMainDocumentPart();
                W.Body body = new W.Body();
                uint imageID = 1;
                foreach (Paragraph paragraph in control.Paragraphs())
                {
                    W.Paragraph wp = new W.Paragraph();
                    W.JustificationValues? justification = paragraph.TextAlignment == TextAlignment.Center ? W.JustificationValues.Center
                        : paragraph.TextAlignment == TextAlignment.Right ? W.JustificationValues.Right
                        : paragraph.TextAlignment == TextAlignment.Justify ? W.JustificationValues.Both : (W.JustificationValues?)null;
                    if (justification != null)
                        wp.Append(new W.ParagraphProperties(new W.Justification { Val = justification.Value }));
                    foreach (Inline inline in TextControl.Inlines(paragraph.Inlines))
                    {
                        if (inline is Run run)
                            wp.Append(TextRun(run.Text, run));
                        else if (inline is LineBreak)
                            wp.Append(new W.Run(new W.Break()));
                        else if (inline is InlineUIContainer container && container.Tag is ApplicationField field)
                            wp.Append(new W.SimpleField(TextRun(field.Text, container)) { Instruction = field.Instruction });
                        else if (inline is InlineUIContainer box && box.Tag is Image image && box.Child is FrameworkElement picture)
                            wp.Append(ImageRun(main, image, picture, imageID++));
                    }
                    body.Append(wp);
                }
                body.Append(new W.SectionProperties(
                    new W.PageSize { Width = Twips(size.Width), Height = Twips(size.Height) },
                    new W.PageMargin { Left = Twips(margins.Left), Top = (int)Twips(margins.Top), Right = Twips(margins.Right), Bottom = (int)Twips(margins.Bottom) }));
                main.Document = new W.Document(body);
                main.Document.Save();
            }
        }

        /// <summary>Hundredths of an inch in twentieths of a point.</summary>
        private static uint Twips(double hundredthsOfInch)
        {
            return (uint)Math.Round(hundredthsOfInch * 14.4);
        }

        private static W.Run TextRun(string text, TextElement format)
        {
            W.RunProperties properties = new W.RunProperties();
            properties.Append(new W.RunFonts { Ascii = format.FontFamily.Source, HighAnsi = format.FontFamily.Source });
            if (format.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight()) properties.Append(new W.Bold());
            if (format.FontStyle == FontStyles.Italic) properties.Append(new W.Italic());
            if (format is Inline inline && inline.TextDecorations != null && inline.TextDecorations.Any(ro => ro.Location == TextDecorationLocation.Underline))
                properties.Append(new W.Underline { Val = W.UnderlineValues.Single });
            properties.Append(new W.FontSize { Val = ((int)Math.Round(format.FontSize * 1.5)).ToString() });
            W.Run run = new W.Run(properties);
            string[] pieces = (text ?? "").Split('\t');
            for (int i = 0; i < pieces.Length; i++)
            {
                if (i > 0) run.Append(new W.TabChar());
                if (pieces[i].Length > 0) run.Append(new W.Text(pieces[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            return run;
        }

        private static W.Run ImageRun(MainDocumentPart main, Image image, FrameworkElement picture, uint id)
        {
            ImagePart part = main.AddImagePart(ImagePartType.Png);
            using (MemoryStream png = new MemoryStream())
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(new MemoryStream(image.Data)));
                encoder.Save(png);
                png.Position = 0;
                part.FeedData(png);
            }
            long cx = (long)(picture.Width * EmuPerPixel), cy = (long)(picture.Height * EmuPerPixel);
            string name = "Image" + id;
            var graphic = new A.Graphic(new A.GraphicData(
                new PIC.Picture(
                    new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = id, Name = name }, new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip { Embed = main.GetIdOfPart(part) }, new A.Stretch(new A.FillRectangle())),
                    new PIC.ShapeProperties(new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = cx, Cy = cy }), new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
            { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" });
            var inline = new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.DocProperties { Id = id, Name = name },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                graphic)
            { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U };
            return new W.Run(new W.Drawing(inline));
        }

        public static FlowDocument Read(string path, TextControl control)
        {
            FlowDocument flow = new FlowDocument();
            using (WordprocessingDocument document = WordprocessingDocument.Open(path, false))
            {
                MainDocumentPart main = document.MainDocumentPart;
                W.PageSize size = main.Document.Body.Descendants<W.PageSize>().FirstOrDefault();
                if (size?.Width != null && size.Height != null) control.PageSize = new PageSize(size.Width.Value / 14.4, size.Height.Value / 14.4);
                W.PageMargin margin = main.Document.Body.Descendants<W.PageMargin>().FirstOrDefault();
                if (margin?.Left != null && margin.Top != null && margin.Right != null && margin.Bottom != null)
                    control.PageMargins = new PageMargins(margin.Left.Value / 14.4, margin.Top.Value / 14.4, margin.Right.Value / 14.4, margin.Bottom.Value / 14.4);
                // Paragraphs inside tables are read in as plain paragraphs. Headers and footers,
                // which lie outside the body, are not read. TX Text Control, by contrast, loads
                // tables, headers and footers from .docx.
                foreach (W.Paragraph wp in main.Document.Body.Descendants<W.Paragraph>())
                {
                    Paragraph paragraph = new Paragraph();
                    W.JustificationValues? justification = wp.ParagraphProperties?.Justification?.Val?.Value;
                    if (justification == W.JustificationValues.Center) paragraph.TextAlignment = TextAlignment.Center;
                    else if (justification == W.JustificationValues.Right) paragraph.TextAlignment = TextAlignment.Right;
                    else if (justification == W.JustificationValues.Both) paragraph.TextAlignment = TextAlignment.Justify;
                    new ParagraphReader(main, paragraph).ReadChildren(wp);
                    flow.Blocks.Add(paragraph);
                }
            }
            if (flow.Blocks.Count == 0) flow.Blocks.Add(new Paragraph());
            return flow;
        }

        /// <summary>Reads the content of one paragraph; a complex field (begin, code, separate, result, end) may span runs.</summary>
        private class ParagraphReader
        {
            private readonly MainDocumentPart main;
            private readonly Paragraph paragraph;
            private int fieldState; // 0 none, 1 code, 2 result
            private readonly StringBuilder fieldCode = new StringBuilder();
            private readonly StringBuilder fieldResult = new StringBuilder();

            public ParagraphReader(MainDocumentPart main, Paragraph paragraph)
            {
                this.main = main;
                this.paragraph = paragraph;
            }

            public void ReadChildren(OpenXmlElement parent)
            {
                foreach (OpenXmlElement child in parent.ChildElements)
                {
                    if (child is W.ParagraphProperties || child is W.RunProperties) continue;
                    if (child is W.Run run) ReadRun(run);
                    else if (child is W.SimpleField simple)
                    {
                        ApplicationField field = ApplicationField.FromInstruction(simple.Instruction?.Value, string.Concat(simple.Descendants<W.Text>().Select(ro => ro.Text)));
                        if (field != null) paragraph.Inlines.Add(TextControl.CreateFieldInline(field));
                    }
                    else ReadChildren(child);
                }
            }

            private void ReadRun(W.Run run)
            {
                foreach (OpenXmlElement element in run.ChildElements)
                {
                    if (element is W.FieldChar fieldChar && fieldChar.FieldCharType != null)
                    {
                        if (fieldChar.FieldCharType.Value == W.FieldCharValues.Begin) { fieldState = 1; fieldCode.Clear(); fieldResult.Clear(); }
                        else if (fieldChar.FieldCharType.Value == W.FieldCharValues.Separate) fieldState = 2;
                        else if (fieldChar.FieldCharType.Value == W.FieldCharValues.End)
                        {
                            ApplicationField field = ApplicationField.FromInstruction(fieldCode.ToString(), fieldResult.ToString());
                            if (field != null) paragraph.Inlines.Add(TextControl.CreateFieldInline(field));
                            fieldState = 0;
                        }
                    }
                    else if (element is W.FieldCode code) { if (fieldState == 1) fieldCode.Append(code.Text); }
                    else if (element is W.Text text)
                    {
                        if (fieldState == 2) fieldResult.Append(text.Text);
                        else if (fieldState == 0) paragraph.Inlines.Add(Format(new Run(text.Text), run.RunProperties));
                    }
                    else if (element is W.TabChar && fieldState == 0) paragraph.Inlines.Add(Format(new Run("\t"), run.RunProperties));
                    else if (element is W.Break && fieldState == 0) paragraph.Inlines.Add(new LineBreak());
                    else if (element is W.Drawing drawing && fieldState == 0) ReadImage(drawing);
                }
            }

            private static Run Format(Run run, W.RunProperties properties)
            {
                if (properties == null) return run;
                if (properties.Bold != null && (properties.Bold.Val == null || properties.Bold.Val.Value)) run.FontWeight = FontWeights.Bold;
                if (properties.Italic != null && (properties.Italic.Val == null || properties.Italic.Val.Value)) run.FontStyle = FontStyles.Italic;
                if (properties.Underline?.Val != null && properties.Underline.Val.Value != W.UnderlineValues.None) run.TextDecorations = TextDecorations.Underline;
                if (properties.FontSize?.Val != null && double.TryParse(properties.FontSize.Val.Value, out double halfPoints)) run.FontSize = halfPoints / 1.5;
                if (properties.RunFonts?.Ascii != null) run.FontFamily = new FontFamily(properties.RunFonts.Ascii.Value);
                return run;
            }

            private void ReadImage(W.Drawing drawing)
            {
                string id = drawing.Descendants<A.Blip>().FirstOrDefault()?.Embed?.Value;
                if (id == null || !(main.GetPartById(id) is ImagePart part)) return;
                byte[] data;
                using (Stream stream = part.GetStream())
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    data = copy.ToArray();
                }
                DW.Extent extent = drawing.Descendants<DW.Extent>().FirstOrDefault();
                double width = extent?.Cx != null ? extent.Cx.Value / (double)EmuPerPixel : 0;
                double height = extent?.Cy != null ? extent.Cy.Value / (double)EmuPerPixel : 0;
                paragraph.Inlines.Add(TextControl.CreateImageInline(new Image(data), width, height));
            }
        }
    }
}

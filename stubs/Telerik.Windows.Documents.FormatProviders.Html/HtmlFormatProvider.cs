// Stand-in for Telerik's HtmlFormatProvider: reads HTML into a RadDocument and writes a RadDocument as HTML.
// It knows paragraphs (p, div, h1-h6, li), line breaks, spans with bold/italic/underline/size/font, pictures,
// links and tables; other tags are read for their text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public class HtmlFormatProvider : IDocumentFormatProvider
    {
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*?)(/?)>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");
        private static readonly string[] BlockTags = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "blockquote", "pre" };
        /// <summary>
        /// A style element is skipped along with its content, and only inline style attributes are
        /// read, so rules that apply by class are lost in this stub; Telerik's provider applies
        /// them.
        /// </summary>
        private static readonly string[] SkippedTags = { "head", "style", "script", "title" };

        private class Format
        {
            public bool Bold, Italic, Underline;
            public double FontSize;
            public FontFamily FontFamily;
            public Format Copy() => (Format)MemberwiseClone();
        }

        public RadDocument Import(Stream input)
        {
            using (StreamReader reader = new StreamReader(input, Encoding.UTF8))
            {
                return Import(reader.ReadToEnd());
            }
        }

        public RadDocument Import(string html)
        {
            RadDocument document = new RadDocument();
            Section section = new Section();
            document.Sections.Add(section);
            Stack<DocumentElement> containers = new Stack<DocumentElement>();
            containers.Push(section);
            Stack<Format> formats = new Stack<Format>();
            formats.Push(new Format());
            Stack<string> openInlineTags = new Stack<string>();
            Paragraph paragraph = null;
            Table table = null;
            Stack<Table> tables = new Stack<Table>();
            HyperlinkRangeStart link = null;
            string skipping = null;

            Paragraph CurrentParagraph()
            {
                if (paragraph == null)
                {
                    paragraph = new Paragraph();
                    containers.Peek().Children.Add(paragraph);
                }
                return paragraph;
            }

            foreach (Match m in Token.Matches(html ?? string.Empty))
            {
                string value = m.Value;
                if (value.StartsWith("<!--")) continue;
                if (!m.Groups[2].Success)
                {
                    if (skipping != null) continue;
                    string text = Regex.Replace(WebUtility.HtmlDecode(value), @"[ \t\r\n]+", " ");
                    if (paragraph == null && text.Trim().Length == 0) continue;
                    Format f = formats.Peek();
                    CurrentParagraph().Inlines.Add(new Span(text)
                    {
                        FontWeight = f.Bold ? FontWeights.Bold : FontWeights.Normal,
                        FontStyle = f.Italic ? FontStyles.Italic : FontStyles.Normal,
                        Underline = f.Underline,
                        FontSize = f.FontSize,
                        FontFamily = f.FontFamily
                    });
                    continue;
                }
                bool closing = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                Dictionary<string, string> attributes = ReadAttributes(m.Groups[3].Value);
                Dictionary<string, string> style = ReadStyle(attributes.TryGetValue("style", out string s) ? s : "");
                if (skipping != null)
                {
                    if (closing && tag == skipping) skipping = null;
                    continue;
                }
                if (SkippedTags.Contains(tag))
                {
                    if (!closing && m.Groups[4].Value != "/") skipping = tag;
                    continue;
                }
                if (BlockTags.Contains(tag))
                {
                    paragraph = null;
                    if (!closing)
                    {
                        CurrentParagraph();
                        if (style.TryGetValue("text-align", out string align)) paragraph.TextAlignment = ReadAlignment(align);
                        else if (attributes.TryGetValue("align", out align)) paragraph.TextAlignment = ReadAlignment(align);
                        Format f = formats.Peek().Copy();
                        ApplyStyle(f, tag, style);
                        formats.Push(f);
                        if (m.Groups[4].Value == "/") { formats.Pop(); paragraph = null; }
                    }
                    else if (formats.Count > 1)
                    {
                        formats.Pop();
                    }
                    continue;
                }
                switch (tag)
                {
                    case "br":
                        CurrentParagraph().Inlines.Add(new Break());
                        break;
                    case "img":
                        if (!closing) CurrentParagraph().Inlines.Add(ReadImage(attributes, style));
                        break;
                    case "a":
                        if (!closing)
                        {
                            attributes.TryGetValue("href", out string href);
                            link = new HyperlinkRangeStart { HyperlinkInfo = new HyperlinkInfo { NavigateUri = href, IsAnchor = href != null && href.StartsWith("#"), Target = HyperlinkTargets.Self } };
                            CurrentParagraph().Inlines.Add(link);
                        }
                        else if (link != null)
                        {
                            HyperlinkRangeEnd end = new HyperlinkRangeEnd { Start = link };
                            link.End = end;
                            CurrentParagraph().Inlines.Add(end);
                            link = null;
                        }
                        break;
                    case "table":
                        paragraph = null;
                        if (!closing)
                        {
                            if (table != null) tables.Push(table);
                            table = new Table();
                            containers.Peek().Children.Add(table);
                        }
                        else
                        {
                            table = tables.Count > 0 ? tables.Pop() : null;
                        }
                        break;
                    case "tr":
                        if (!closing && table != null) table.Rows.Add(new TableRow());
                        break;
                    case "td":
                    case "th":
                        paragraph = null;
                        if (!closing && table != null)
                        {
                            if (table.Rows.Count == 0) table.Rows.Add(new TableRow());
                            // colspan and rowspan are not read, so merged cells come in as single
                            // cells in this stub, whereas Telerik keeps the spans.
                            TableCell cell = new TableCell();
                            if (style.TryGetValue("background-color", out string background) && TryColor(background, out Color color)) cell.Background = color;
                            if (style.TryGetValue("border", out string border) && !border.Contains("none")) cell.Borders = new TableCellBorders(1f, BorderStyle.Single, TryColor(border.Split(' ').Last(), out Color bc) ? bc : Colors.Black);
                            table.Rows.Last().Cells.Add(cell);
                            containers.Push(cell);
                        }
                        else if (closing && containers.Count > 1)
                        {
                            containers.Pop();
                        }
                        break;
                    case "body":
                    case "html":
                    case "tbody":
                    case "thead":
                    case "tfoot":
                    // In this stub, ul and ol are ignored and each li becomes a plain paragraph
                    // with no bullet or number; Telerik imports them as document lists.
                    case "ul":
                    case "ol":
                    case "meta":
                        break;
                    default:
                        if (m.Groups[4].Value == "/") break;
                        if (!closing)
                        {
                            Format f = formats.Peek().Copy();
                            ApplyStyle(f, tag, style);
                            formats.Push(f);
                            openInlineTags.Push(tag);
                        }
                        else if (openInlineTags.Count > 0 && formats.Count > 1)
                        {
                            openInlineTags.Pop();
                            formats.Pop();
                        }
                        break;
                }
            }
            document.MeasureAndArrangeInDefaultSize();
            return document;
        }

        public string Export(RadDocument document)
        {
            StringBuilder html = new StringBuilder("<html><head><meta charset=\"utf-8\" /></head><body>");
            Section first = document.Sections.FirstOrDefault();
            RadDocument header = (first?.Headers.First ?? first?.Headers.Default)?.Body;
            if (header != null) html.Append("<div class=\"header\">").Append(ExportBody(header)).Append("</div>");
            bool firstSection = true;
            foreach (Section section in document.Sections)
            {
                html.Append(firstSection ? "<div>" : "<div style=\"page-break-before:always\">");
                foreach (Block block in section.Blocks) ExportBlock(html, block);
                html.Append("</div>");
                firstSection = false;
            }
            Section last = document.Sections.LastOrDefault();
            RadDocument footer = (last?.Footers.Default ?? last?.Footers.First)?.Body;
            if (footer != null) html.Append("<div class=\"footer\">").Append(ExportBody(footer)).Append("</div>");
            return html.Append("</body></html>").ToString();
        }

        public void Export(RadDocument document, Stream output)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(Export(document));
            output.Write(bytes, 0, bytes.Length);
        }

        private static string ExportBody(RadDocument body)
        {
            StringBuilder html = new StringBuilder();
            foreach (Block block in body.Sections.SelectMany(s => s.Blocks)) ExportBlock(html, block);
            return html.ToString();
        }

        private static void ExportBlock(StringBuilder html, Block block)
        {
            if (block is Paragraph p)
            {
                html.Append("<p style=\"margin:0;text-align:").Append(p.TextAlignment.ToString().ToLowerInvariant()).Append("\">");
                foreach (Inline inline in p.Inlines) ExportInline(html, inline);
                html.Append("</p>");
            }
            else if (block is Table t)
            {
                html.Append("<table style=\"border-collapse:collapse;width:100%\">");
                foreach (TableRow row in t.Rows)
                {
                    html.Append("<tr>");
                    foreach (TableCell cell in row.Cells)
                    {
                        html.Append("<td style=\"");
                        if (cell.Background.A > 0) html.Append("background-color:").Append(Hex(cell.Background)).Append(';');
                        html.Append(cell.Borders.Style == BorderStyle.None ? "border:none" : "border:1px solid " + Hex(cell.Borders.Color)).Append("\">");
                        foreach (Block b in cell.Blocks) ExportBlock(html, b);
                        html.Append("</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
        }

        private static void ExportInline(StringBuilder html, Inline inline)
        {
            if (inline is Span s)
            {
                StringBuilder style = new StringBuilder();
                if (s.FontWeight == FontWeights.Bold) style.Append("font-weight:bold;");
                if (s.FontStyle == FontStyles.Italic) style.Append("font-style:italic;");
                if (s.Underline) style.Append("text-decoration:underline;");
                if (s.FontSize > 0) style.Append("font-size:").Append(s.FontSize.ToString(CultureInfo.InvariantCulture)).Append("px;");
                if (s.FontFamily != null) style.Append("font-family:").Append(s.FontFamily.Source).Append(';');
                html.Append(style.Length > 0 ? "<span style=\"" + style + "\">" : "<span>").Append(WebUtility.HtmlEncode(s.Text)).Append("</span>");
            }
            else if (inline is Break)
            {
                html.Append("<br />");
            }
            else if (inline is ImageInline img)
            {
                string src = img.RawData != null ? "data:image/" + (img.Extension ?? ".png").TrimStart('.').ToLowerInvariant() + ";base64," + Convert.ToBase64String(img.RawData)
                    : img.UriSource == null ? "" : img.UriSource.IsFile ? img.UriSource.LocalPath : img.UriSource.ToString();
                html.Append("<img src=\"").Append(WebUtility.HtmlEncode(src)).Append('"');
                if (img.Alt != null) html.Append(" alt=\"").Append(WebUtility.HtmlEncode(img.Alt)).Append('"');
                if (img.Width > 0) html.Append(" width=\"").Append(img.Width.ToString(CultureInfo.InvariantCulture)).Append('"');
                if (img.Height > 0) html.Append(" height=\"").Append(img.Height.ToString(CultureInfo.InvariantCulture)).Append('"');
                html.Append(" />");
            }
            else if (inline is HyperlinkRangeStart start)
            {
                html.Append("<a href=\"").Append(WebUtility.HtmlEncode(start.HyperlinkInfo?.NavigateUri ?? "")).Append("\">");
            }
            else if (inline is HyperlinkRangeEnd)
            {
                html.Append("</a>");
            }
        }

        private static ImageInline ReadImage(Dictionary<string, string> attributes, Dictionary<string, string> style)
        {
            ImageInline image = new ImageInline();
            attributes.TryGetValue("src", out string src);
            src = WebUtility.HtmlDecode(src ?? "");
            Match data = Regex.Match(src, @"^data:image/([a-zA-Z]+);base64,(.*)$", RegexOptions.Singleline);
            if (data.Success)
            {
                image.RawData = Convert.FromBase64String(data.Groups[2].Value);
                image.Extension = "." + data.Groups[1].Value;
            }
            else if (Uri.TryCreate(src, UriKind.Absolute, out Uri uri))
            {
                image.UriSource = uri;
            }
            if (attributes.TryGetValue("alt", out string alt)) image.Alt = WebUtility.HtmlDecode(alt);
            image.Width = ReadLength(style.TryGetValue("width", out string w) ? w : attributes.TryGetValue("width", out w) ? w : null);
            image.Height = ReadLength(style.TryGetValue("height", out string h) ? h : attributes.TryGetValue("height", out h) ? h : null);
            return image;
        }

        private static Dictionary<string, string> ReadAttributes(string text)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match a in Attribute.Matches(text))
            {
                attributes[a.Groups[1].Value] = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value;
            }
            return attributes;
        }

        private static Dictionary<string, string> ReadStyle(string text)
        {
            Dictionary<string, string> style = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in WebUtility.HtmlDecode(text).Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon > 0) style[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
            }
            return style;
        }

        private static void ApplyStyle(Format f, string tag, Dictionary<string, string> style)
        {
            // Headings only turn bold here and keep the surrounding size, while Telerik gives them
            // heading styles. Text color, background and strikethrough are neither read here nor
            // written by ExportInline, so this stub drops them; Telerik keeps them.
            if (tag == "b" || tag == "strong" || tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1])) f.Bold = true;
            if (tag == "i" || tag == "em") f.Italic = true;
            if (tag == "u") f.Underline = true;
            if (style.TryGetValue("font-weight", out string weight)) f.Bold = weight == "bold" || weight == "bolder" || int.TryParse(weight, out int n) && n >= 600;
            if (style.TryGetValue("font-style", out string fontStyle)) f.Italic = fontStyle == "italic" || fontStyle == "oblique";
            if (style.TryGetValue("text-decoration", out string decoration)) f.Underline = decoration.Contains("underline");
            if (style.TryGetValue("font-size", out string size)) f.FontSize = ReadLength(size);
            if (style.TryGetValue("font-family", out string family)) f.FontFamily = new FontFamily(family.Split(',')[0].Trim('\'', '"', ' '));
        }

        private static double ReadLength(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            Match m = Regex.Match(text, @"([0-9.]+)\s*(px|pt)?");
            if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double value)) return 0;
            return m.Groups[2].Value == "pt" ? value * 96 / 72 : value;
        }

        private static TextAlignment ReadAlignment(string text)
        {
            switch (text.Trim().ToLowerInvariant())
            {
                case "center": return TextAlignment.Center;
                case "right": return TextAlignment.Right;
                case "justify": return TextAlignment.Justify;
                default: return TextAlignment.Left;
            }
        }

        private static bool TryColor(string text, out Color color)
        {
            try
            {
                color = (Color)ColorConverter.ConvertFromString(text.Trim());
                return true;
            }
            catch (FormatException)
            {
                color = Colors.Transparent;
                return false;
            }
        }

        private static string Hex(Color c) => "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
    }
}

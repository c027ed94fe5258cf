// Stand-in for Telerik's rich text layout: shows a RadDocument as a WPF FlowDocument and reads the user's edits back.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using M = Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
    internal static class FlowDocumentConverter
    {
        private const string HeaderTag = "header", FooterTag = "footer", SectionTag = "section";

        public static FlowDocument ToFlowDocument(M.RadDocument document)
        {
            FlowDocument flow = new FlowDocument();
            M.Section first = document.Sections.FirstOrDefault();
            M.Header header = first?.Headers.First ?? first?.Headers.Default;
            // Only the first section's header is shown, once above the body, and only the last
            // section's footer below it, while Telerik repeats each section's own header and
            // footer on every page.
            if (header?.Body != null) AddBlocks(flow.Blocks, header.Body.Sections.SelectMany(s => s.Blocks), HeaderTag);
            bool firstSection = true;
            foreach (M.Section section in document.Sections)
            {
                int count = flow.Blocks.Count;
                AddBlocks(flow.Blocks, section.Blocks, null);
                if (!firstSection && flow.Blocks.Count > count)
                {
                    Block start = flow.Blocks.ElementAt(count);
                    start.Tag = SectionTag;
                    start.BreakPageBefore = true;
                }
                firstSection = false;
            }
            M.Section last = document.Sections.LastOrDefault();
            M.Footer footer = last?.Footers.Default ?? last?.Footers.First;
            if (footer?.Body != null) AddBlocks(flow.Blocks, footer.Body.Sections.SelectMany(s => s.Blocks), FooterTag);
            return flow;
        }

        private static void AddBlocks(BlockCollection target, System.Collections.Generic.IEnumerable<M.Block> blocks, string tag)
        {
            foreach (M.Block block in blocks)
            {
                Block b = ToFlowBlock(block);
                if (b == null) continue;
                if (tag != null) b.Tag = tag;
                target.Add(b);
            }
        }

        private static Block ToFlowBlock(M.Block block)
        {
            if (block is M.Paragraph p)
            {
                Paragraph paragraph = new Paragraph { TextAlignment = p.TextAlignment, Margin = new Thickness(0) };
                InlineCollection target = paragraph.Inlines;
                Hyperlink link = null;
                foreach (M.Inline inline in p.Inlines)
                {
                    if (inline is M.HyperlinkRangeStart start)
                    {
                        link = new Hyperlink { Tag = start.HyperlinkInfo };
                        paragraph.Inlines.Add(link);
                        target = link.Inlines;
                    }
                    else if (inline is M.HyperlinkRangeEnd)
                    {
                        link = null;
                        target = paragraph.Inlines;
                    }
                    else
                    {
                        Inline i = ToFlowInline(inline);
                        if (i != null) target.Add(i);
                    }
                }
                return paragraph;
            }
            if (block is M.Table t)
            {
                Table table = new Table { CellSpacing = 0 };
                TableRowGroup group = new TableRowGroup();
                table.RowGroups.Add(group);
                int columns = t.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max();
                for (int c = 0; c < columns; c++) table.Columns.Add(new TableColumn());
                foreach (M.TableRow r in t.Rows)
                {
                    TableRow row = new TableRow();
                    foreach (M.TableCell c in r.Cells)
                    {
                        TableCell cell = new TableCell { Background = new SolidColorBrush(c.Background) };
                        if (c.Borders.Style != M.BorderStyle.None)
                        {
                            cell.BorderBrush = new SolidColorBrush(c.Borders.Color);
                            cell.BorderThickness = new Thickness(c.Borders.Thickness);
                        }
                        AddBlocks(cell.Blocks, c.Blocks, null);
                        row.Cells.Add(cell);
                    }
                    group.Rows.Add(row);
                }
                return table;
            }
            return null;
        }

        private static Inline ToFlowInline(M.Inline inline)
        {
            if (inline is M.Span s)
            {
                Run run = new Run(s.Text) { FontWeight = s.FontWeight, FontStyle = s.FontStyle };
                if (s.Underline) run.TextDecorations = TextDecorations.Underline;
                if (s.FontSize > 0) run.FontSize = s.FontSize;
                if (s.FontFamily != null) run.FontFamily = s.FontFamily;
                return run;
            }
            if (inline is M.Break)
            {
                return new LineBreak();
            }
            if (inline is M.ImageInline img)
            {
                Image image = new Image { Source = LoadImage(img), Stretch = Stretch.Uniform };
                if (img.Width > 0) image.Width = img.Width;
                if (img.Height > 0) image.Height = img.Height;
                return new InlineUIContainer(image) { Tag = img };
            }
            return null;
        }

        private static ImageSource LoadImage(M.ImageInline img)
        {
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                if (img.RawData != null) bitmap.StreamSource = new MemoryStream(img.RawData);
                else if (img.UriSource != null && (!img.UriSource.IsFile || File.Exists(img.UriSource.LocalPath))) bitmap.UriSource = img.UriSource;
                else return null;
                bitmap.EndInit();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The body of the shown document as a RadDocument; headers and footers are taken from the model shown.</summary>
        public static M.RadDocument ToRadDocument(FlowDocument flow, M.RadDocument shown)
        {
            M.RadDocument document = new M.RadDocument
            {
                SectionDefaultPageMargin = shown.SectionDefaultPageMargin,
                LayoutMode = shown.LayoutMode
            };
            M.Section first = shown.Sections.FirstOrDefault();
            M.Section current = new M.Section();
            if (first != null)
            {
                // The rebuilt document shares the header objects of the shown one, and only the
                // first section's headers and the last section's footers are kept, where Telerik
                // gives each section its own.
                current.Headers = first.Headers;
                current.HasDifferentFirstPageHeaderFooter = first.HasDifferentFirstPageHeaderFooter;
            }
            document.Sections.Add(current);
            foreach (Block block in flow.Blocks)
            {
                if (Equals(block.Tag, HeaderTag) || Equals(block.Tag, FooterTag)) continue;
                if (Equals(block.Tag, SectionTag))
                {
                    current = new M.Section();
                    document.Sections.Add(current);
                }
                AddModelBlocks(current, block);
            }
            M.Section last = shown.Sections.LastOrDefault();
            if (last != null) current.Footers = last.Footers;
            document.MeasureAndArrangeInDefaultSize();
            return document;
        }

        private static void AddModelBlocks(M.DocumentElement container, Block block)
        {
            if (block is Paragraph p)
            {
                M.Paragraph paragraph = new M.Paragraph { TextAlignment = p.TextAlignment };
                foreach (Inline inline in p.Inlines) AddModelInlines(paragraph, inline, false, false, false);
                container.Children.Add(paragraph);
            }
            else if (block is Table t)
            {
                M.Table table = new M.Table();
                foreach (TableRow r in t.RowGroups.SelectMany(g => g.Rows))
                {
                    M.TableRow row = new M.TableRow();
                    foreach (TableCell c in r.Cells)
                    {
                        M.TableCell cell = new M.TableCell();
                        if (c.Background is SolidColorBrush background) cell.Background = background.Color;
                        // Only the left border's width is read back, and the style becomes Single
                        // for all sides, while Telerik keeps each side's border separately.
                        if (c.BorderBrush is SolidColorBrush border && c.BorderThickness.Left > 0) cell.Borders = new M.TableCellBorders((float)c.BorderThickness.Left, M.BorderStyle.Single, border.Color);
                        foreach (Block b in c.Blocks) AddModelBlocks(cell, b);
                        row.Cells.Add(cell);
                    }
                    table.Rows.Add(row);
                }
                container.Children.Add(table);
            }
            else if (block is Section s)
            {
                foreach (Block b in s.Blocks) AddModelBlocks(container, b);
            }
            else if (block is List list)
            {
                // List items come back as plain paragraphs with their bullets and numbering lost,
                // while Telerik's model keeps lists.
                foreach (Block b in list.ListItems.SelectMany(i => i.Blocks)) AddModelBlocks(container, b);
            }
        }

        private static void AddModelInlines(M.Paragraph paragraph, Inline inline, bool bold, bool italic, bool underline)
        {
            bold |= inline.FontWeight == FontWeights.Bold;
            italic |= inline.FontStyle == FontStyles.Italic;
            underline |= !(inline is Hyperlink) && inline.TextDecorations != null && inline.TextDecorations.Count > 0;
            if (inline is Run run)
            {
                paragraph.Inlines.Add(new M.Span(run.Text)
                {
                    FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
                    FontStyle = italic ? FontStyles.Italic : FontStyles.Normal,
                    Underline = underline,
                    FontSize = run.ReadLocalValue(TextElement.FontSizeProperty) == DependencyProperty.UnsetValue ? 0 : run.FontSize,
                    FontFamily = run.ReadLocalValue(TextElement.FontFamilyProperty) == DependencyProperty.UnsetValue ? null : run.FontFamily
                });
            }
            else if (inline is LineBreak)
            {
                paragraph.Inlines.Add(new M.Break());
            }
            else if (inline is InlineUIContainer container && container.Tag is M.ImageInline img)
            {
                M.ImageInline copy = (M.ImageInline)img.CreateDeepCopy();
                if (container.Child is Image image && !double.IsNaN(image.Width))
                {
                    copy.Width = image.Width;
                    copy.Height = double.IsNaN(image.Height) ? copy.Height : image.Height;
                }
                paragraph.Inlines.Add(copy);
            }
            else if (inline is Hyperlink link)
            {
                M.HyperlinkRangeStart start = new M.HyperlinkRangeStart { HyperlinkInfo = link.Tag as M.HyperlinkInfo ?? new M.HyperlinkInfo { NavigateUri = link.NavigateUri?.ToString() } };
                M.HyperlinkRangeEnd end = new M.HyperlinkRangeEnd { Start = start };
                start.End = end;
                paragraph.Inlines.Add(start);
                foreach (Inline child in link.Inlines) AddModelInlines(paragraph, child, bold, italic, underline);
                paragraph.Inlines.Add(end);
            }
            else if (inline is Span span)
            {
                foreach (Inline child in span.Inlines) AddModelInlines(paragraph, child, bold, italic, underline);
            }
        }
    }
}

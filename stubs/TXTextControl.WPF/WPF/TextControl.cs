// Stand-in for TX Text Control's TXTextControl.WPF.TextControl: a WPF RichTextBox whose document holds text, fields
// (ApplicationFields) and images. .docx is read and written for real (DocumentFormat.OpenXml), PDF written (PDFsharp),
// RTF and plain text through WPF; the other formats are not supported by the stand-in. Print goes through WPF's
// print dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TXTextControl.DataVisualization;

namespace TXTextControl.WPF
{
    public class TextControl : RichTextBox
    {
        private EditMode editMode = EditMode.Edit;

        public TextControl()
        {
            Document = new FlowDocument(new Paragraph());
            AcceptsTab = true;
            ApplicationFields = new ApplicationFieldCollection(this);
            Images = new ImageCollection(this);
            ContextMenu = new ContextMenu();
            TextChanged += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
            SelectionChanged += (s, e) => InputPositionChanged?.Invoke(this, EventArgs.Empty);
            ContextMenuOpening += TextControl_ContextMenuOpening;
        }

        public event EventHandler Changed;
        public event EventHandler InputPositionChanged;
        /// <summary>
        /// This stub never raises this event or the five below it. TX Text Control raises them when
        /// a link is clicked or when a frame or drawing is selected or activated.
        /// </summary>
        public event EventHandler<DocumentLinkEventArgs> DocumentLinkClicked;
        public event EventHandler<HypertextLinkEventArgs> HypertextLinkClicked;
        public event EventHandler<FrameEventArgs> FrameSelected;
        public event EventHandler<FrameEventArgs> FrameDeselected;
        public event EventHandler<DrawingEventArgs> DrawingActivated;
        public event EventHandler<DrawingEventArgs> DrawingDeactivated;
        public event EventHandler<TextContextMenuEventArgs> TextContextMenuOpening;

        public ApplicationFieldCollection ApplicationFields { get; private set; }
        public ImageCollection Images { get; private set; }
        public FrameCollection Frames { get; } = new FrameCollection();
        public TXTextControl.DataVisualization.DrawingCollection Drawings { get; } = new TXTextControl.DataVisualization.DrawingCollection();
        public TableCollection Tables { get; } = new TableCollection();
        public TextControlDisplayColors DisplayColors { get; } = new TextControlDisplayColors();

        /// <summary>A4 with margins of 2 cm, in hundredths of an inch.</summary>
        public PageSize PageSize { get; set; } = new PageSize(826.8, 1169.3);
        public PageMargins PageMargins { get; set; } = new PageMargins(78.7, 78.7, 78.7, 78.7);

        /// <summary>
        /// This value is only stored, and the editor keeps inserting either way. In TX Text
        /// Control, Overtype makes typed text replace the text after the input position.
        /// </summary>
        public InsertionMode InsertionMode { get; set; }
        public string[] UserNames { get; set; }

        public EditMode EditMode
        {
            get { return editMode; }
            set { editMode = value; IsReadOnly = value != EditMode.Edit; }
        }

        public bool CanEdit => !IsReadOnly;
        public bool CanPrint => true;

        /// <summary>Replaces the document by the file's content.</summary>
        public void Load(string path, StreamType streamType)
        {
            switch (streamType)
            {
                case StreamType.WordprocessingML:
                case StreamType.OpenXMLFormat:
                    Document = DocxFormat.Read(path, this);
                    break;
                case StreamType.RichTextFormat:
                    Document = new FlowDocument();
                    using (FileStream stream = File.OpenRead(path))
                        new TextRange(Document.ContentStart, Document.ContentEnd).Load(stream, DataFormats.Rtf);
                    break;
                case StreamType.PlainText:
                    Document = new FlowDocument();
                    foreach (string line in File.ReadAllLines(path))
                        Document.Blocks.Add(new Paragraph(new Run(line)));
                    break;
                default:
                    // HTMLFormat, MSWord, InternalUnicodeFormat and AdobePDF end here with a
                    // NotSupportedException. TX Text Control loads HTML, Word and its own internal
                    // format.
                    throw new NotSupportedException(streamType + " is not read by the stand-in of TX Text Control.");
            }
        }

        public void Save(string path, StreamType streamType)
        {
            Save(path, streamType, null);
        }

        public void Save(string path, StreamType streamType, SaveSettings settings)
        {
            PageSize size = settings?.PageSize ?? PageSize;
            PageMargins margins = settings?.PageMargins ?? PageMargins;
            switch (streamType)
            {
                case StreamType.WordprocessingML:
                case StreamType.OpenXMLFormat:
                    DocxFormat.Write(this, path, size, margins);
                    break;
                case StreamType.AdobePDF:
                    PdfFormat.Write(this, path, size, margins);
                    break;
                case StreamType.RichTextFormat:
                    using (FileStream stream = File.Create(path))
                        new TextRange(Document.ContentStart, Document.ContentEnd).Save(stream, DataFormats.Rtf);
                    break;
                case StreamType.PlainText:
                    File.WriteAllText(path, new TextRange(Document.ContentStart, Document.ContentEnd).Text);
                    break;
                default:
                    // HTMLFormat, MSWord and InternalUnicodeFormat end here with a
                    // NotSupportedException, whereas TX Text Control saves all three.
                    throw new NotSupportedException(streamType + " is not written by the stand-in of TX Text Control.");
            }
        }

        /// <summary>
        /// Prints the document through WPF's print dialog (shown where asked, else to the default printer): pages of the
        /// printer's size, the document's margins, one column.
        /// </summary>
        public void Print(string documentName, bool showPrintDialog)
        {
            PrintDialog dialog = new PrintDialog();
            if (showPrintDialog && dialog.ShowDialog() != true) return;
            FlowDocument document = Document;
            double pageWidth = document.PageWidth, pageHeight = document.PageHeight, columnWidth = document.ColumnWidth;
            Thickness padding = document.PagePadding;
            document.PageWidth = dialog.PrintableAreaWidth;
            document.PageHeight = dialog.PrintableAreaHeight;
            document.ColumnWidth = double.PositiveInfinity;
            // Hundredths of an inch to device-independent pixels (96 an inch).
            document.PagePadding = new Thickness(PageMargins.Left * 0.96, PageMargins.Top * 0.96, PageMargins.Right * 0.96, PageMargins.Bottom * 0.96);
            try
            {
                dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, documentName);
            }
            finally
            {
                document.PageWidth = pageWidth;
                document.PageHeight = pageHeight;
                document.ColumnWidth = columnWidth;
                document.PagePadding = padding;
            }
        }

        /// <summary>The paragraphs of the document in reading order, those of lists, sections and tables included.</summary>
        internal IEnumerable<Paragraph> Paragraphs()
        {
            return Paragraphs(Document.Blocks);
        }

        private static IEnumerable<Paragraph> Paragraphs(IEnumerable<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                if (block is Paragraph paragraph)
                    yield return paragraph;
                else if (block is Section section)
                    foreach (Paragraph p in Paragraphs(section.Blocks)) yield return p;
                else if (block is List list)
                    foreach (ListItem item in list.ListItems)
                        foreach (Paragraph p in Paragraphs(item.Blocks)) yield return p;
                else if (block is System.Windows.Documents.Table table)
                    foreach (TableRowGroup group in table.RowGroups)
                        foreach (TableRow row in group.Rows)
                            foreach (TableCell cell in row.Cells)
                                foreach (Paragraph p in Paragraphs(cell.Blocks)) yield return p;
            }
        }

        /// <summary>The inlines of a paragraph, those inside spans (bold, links …) in their place.</summary>
        internal static IEnumerable<Inline> Inlines(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is Span span)
                    foreach (Inline i in Inlines(span.Inlines)) yield return i;
                else
                    yield return inline;
            }
        }

        /// <summary>The field's box in the text: its text on grey, one piece that is deleted whole.</summary>
        internal static InlineUIContainer CreateFieldInline(ApplicationField field)
        {
            TextBlock text = new TextBlock { Text = field.Text, Background = Brushes.Gainsboro };
            field.TextChanged += (s, e) => text.Text = field.Text;
            return new InlineUIContainer(text) { Tag = field, BaselineAlignment = BaselineAlignment.TextBottom };
        }

        /// <summary>The image's box in the text, its size in device-independent pixels (96 a inch).</summary>
        internal static InlineUIContainer CreateImageInline(Image image, double width, double height)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(image.Data);
            bitmap.EndInit();
            if (width <= 0 || height <= 0)
            {
                width = bitmap.Width * image.HorizontalScaling / 100.0;
                height = bitmap.Height * image.VerticalScaling / 100.0;
            }
            System.Windows.Controls.Image picture = new System.Windows.Controls.Image { Source = bitmap, Width = width, Height = height, Stretch = Stretch.Fill };
            return new InlineUIContainer(picture) { Tag = image, BaselineAlignment = BaselineAlignment.Bottom };
        }

        /// <summary>Puts the box at the input position and the input position after it.</summary>
        internal void InsertAtInputPosition(InlineUIContainer container)
        {
            if (!Selection.IsEmpty) Selection.Text = "";
            TextPointer position = CaretPosition.GetInsertionPosition(LogicalDirection.Forward);
            if (position.Paragraph == null)
            {
                Paragraph paragraph = new Paragraph();
                Document.Blocks.Add(paragraph);
                position = paragraph.ContentStart;
            }
            Run after = new Run("", position);
            after.SiblingInlines.InsertBefore(after, container);
            CaretPosition = after.ContentStart;
        }

        private void TextControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ContextMenu.Items.Clear();
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Cut });
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Copy });
            ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Paste });
            TextContextMenuLocation location = ApplicationFields.GetItem() != null ? TextContextMenuLocation.FormField : TextContextMenuLocation.TextSelection;
            TextContextMenuOpening?.Invoke(this, new TextContextMenuEventArgs(ContextMenu, location));
        }
    }
}

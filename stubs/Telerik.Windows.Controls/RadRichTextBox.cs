// Stand-in for Telerik's RadRichTextBox: a WPF RichTextBox that edits a RadDocument (shown as a FlowDocument).
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows a FlowDocument converted from its RadDocument; Telerik's control lays out the
    /// RadDocument itself.
    /// </summary>
    public class RadRichTextBox : RichTextBox
    {
        private RadDocument document;
        private bool edited;
        private bool showing;
        private bool refreshPending;

        public RadRichTextBox()
        {
            Commands = new RichTextBoxCommands(this);
            Document = new RadDocument();
            TextChanged += (s, e) => { if (!showing) edited = true; };
        }

        /// <summary>The document edited; the user's typing is read back into it.</summary>
        public new RadDocument Document
        {
            get
            {
                if (edited)
                {
                    edited = false;
                    // Typing edits only the shown FlowDocument, which is converted back on read;
                    // Telerik's control edits the RadDocument directly.
                    Show(FlowDocumentConverter.ToRadDocument(base.Document, document), false);
                }
                return document;
            }
            set
            {
                Show(value ?? new RadDocument(), true);
            }
        }

        public RichTextBoxCommands Commands { get; }

        public bool IsSpellCheckingEnabled
        {
            get => SpellCheck.IsEnabled;
            set => SpellCheck.IsEnabled = value;
        }

        private void Show(RadDocument shown, bool refresh)
        {
            if (document != null) document.Changed -= Document_Changed;
            document = shown;
            document.Changed += Document_Changed;
            edited = false;
            if (refresh) Refresh();
        }

        /// <summary>A change made by code to the document's tree is shown once the code that makes it is done.</summary>
        private void Document_Changed(object sender, System.EventArgs e)
        {
            if (refreshPending) return;
            refreshPending = true;
            Dispatcher.BeginInvoke(new System.Action(() => { refreshPending = false; Refresh(); }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>Shows the document again after a change made by code.</summary>
        public void Refresh()
        {
            showing = true;
            // Swapping in a new FlowDocument resets the caret and selection, which Telerik's
            // control keeps.
            base.Document = FlowDocumentConverter.ToFlowDocument(document);
            showing = false;
        }

        private RadDocumentEditor Editor => new RadDocumentEditor(Document);

        public void Insert(string text)
        {
            Editor.Insert(text);
            Refresh();
        }

        public void InsertInline(Inline inline)
        {
            Editor.InsertInline(inline);
            Refresh();
        }

        public void InsertImage(Stream stream, string extension)
        {
            Editor.InsertImage(stream, extension);
            Refresh();
        }

        public void InsertHyperlink(HyperlinkInfo info, string text)
        {
            Editor.InsertHyperlink(info, text);
            Refresh();
        }

        public void InsertTable(Table table)
        {
            Editor.InsertTable(table);
            Refresh();
        }

        public void ChangeImageSize(ImageInline image, Size size)
        {
            Editor.ChangeImageSize(image, size);
            Refresh();
        }

        public void Delete(bool deletePrevious)
        {
            Editor.Delete(deletePrevious);
            Refresh();
        }

        /// <summary>Prints the document, with its headers and footers, on the printer the user picks.</summary>
        public void Print(PrintSettings settings)
        {
            PrintDialog dialog = new PrintDialog();
            // Only UseDefaultPrinter and DocumentName of the settings are read; the rest are
            // ignored here.
            if (!settings.UseDefaultPrinter && dialog.ShowDialog() != true) return;
            System.Windows.Documents.FlowDocument flow = FlowDocumentConverter.ToFlowDocument(Document);
            flow.PageWidth = dialog.PrintableAreaWidth;
            flow.PageHeight = dialog.PrintableAreaHeight;
            flow.ColumnWidth = double.PositiveInfinity;
            var margin = Document.SectionDefaultPageMargin;
            flow.PagePadding = new Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom);
            dialog.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)flow).DocumentPaginator, settings.DocumentName ?? "");
        }
    }
}

// Stand-in for Telerik's RadDocument: the root of a document, its sections, caret and selection.
using System.Linq;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Selection;

namespace Telerik.Windows.Documents.Model
{
    public class RadDocument : DocumentElement
    {
        private DocumentPosition caretPosition;
        private DocumentSelection selection;

        /// <summary>Raised when an element is added to the document's tree or taken from it.</summary>
        public event System.EventHandler Changed;

        internal void OnChanged()
        {
            Changed?.Invoke(this, System.EventArgs.Empty);
        }

        public DocumentElementCollection<Section> Sections => new DocumentElementCollection<Section>(this);
        public Padding SectionDefaultPageMargin { get; set; } = new Padding(96);
        public DocumentLayoutMode LayoutMode { get; set; } = DocumentLayoutMode.Paged;

        public DocumentPosition CaretPosition => caretPosition ?? (caretPosition = new DocumentPosition(this));
        public DocumentSelection Selection => selection ?? (selection = new DocumentSelection(this));

        /// <summary>True when the document holds no text, picture or table.</summary>
        public bool IsEmpty => !EnumerateChildrenOfType<DocumentElement>().Any(e => e is ImageInline || e is Table || (e is Span s && !string.IsNullOrEmpty(s.Text)));

        /// <summary>Lays the document out: a document gets at least one section with one paragraph.</summary>
        public void MeasureAndArrangeInDefaultSize()
        {
            if (Sections.Count == 0) Sections.Add(new Section());
            foreach (Section section in Sections)
            {
                if (section.Blocks.Count == 0) section.Blocks.Add(new Paragraph());
            }
        }

        public void EnsureDocumentMeasuredAndArranged()
        {
            MeasureAndArrangeInDefaultSize();
        }
    }
}

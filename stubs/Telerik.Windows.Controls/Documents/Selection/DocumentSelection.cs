// Stand-in for Telerik's DocumentSelection: the selected inlines of a document.
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Selection
{
    public class DocumentSelection
    {
        private readonly RadDocument document;
        private readonly List<DocumentElement> selected = new List<DocumentElement>();

        public DocumentSelection(RadDocument document)
        {
            this.document = document;
        }

        public bool IsEmpty => selected.Count == 0;
        public IEnumerable<DocumentElement> SelectedElements => selected;

        public void Clear() => selected.Clear();

        /// <summary>Selects a hyperlink: its start, the inlines of its text and its end.</summary>
        public void SelectAnnotationRange(HyperlinkRangeStart start)
        {
            selected.Clear();
            if (start.Parent == null) return;
            List<DocumentElement> siblings = start.Parent.Children.ToList();
            for (int i = siblings.IndexOf(start); i < siblings.Count; i++)
            {
                selected.Add(siblings[i]);
                if (siblings[i] is HyperlinkRangeEnd end && (end.Start == start || start.End == null)) break;
            }
        }

        public void SelectAll()
        {
            selected.Clear();
            selected.AddRange(document.EnumerateChildrenOfType<Inline>());
        }

        /// <summary>A copy of the selected inlines.</summary>
        public DocumentFragment CopySelectedDocumentElements(bool copyWholeElements)
        {
            return new DocumentFragment(selected);
        }
    }
}

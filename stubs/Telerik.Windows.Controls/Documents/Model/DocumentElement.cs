// Stand-in for Telerik's document model (Telerik.Windows.Documents.Model.DocumentElement): an element of a document tree.
using System.Collections.Generic;
using Telerik.Windows.Documents.Layout;

namespace Telerik.Windows.Documents.Model
{
    public abstract class DocumentElement
    {
        private DocumentElementCollection children;

        protected DocumentElement()
        {
            children = new DocumentElementCollection(this);
        }

        public DocumentElement Parent { get; internal set; }

        public DocumentElementCollection Children => children;

        /// <summary>The box the element is laid out in; here the element itself stands for its layout.</summary>
        public LayoutBox FirstLayoutBox => new InlineLayoutBox(this);

        /// <summary>The document that holds the element, or null.</summary>
        public RadDocument Document
        {
            get
            {
                DocumentElement e = this;
                while (e.Parent != null) e = e.Parent;
                return e as RadDocument;
            }
        }

        /// <summary>Tells the document that holds the element that its tree changed.</summary>
        internal void NotifyChanged()
        {
            Document?.OnChanged();
        }

        /// <summary>Every element of the type under this one, in document order, as a list that may be changed while read.</summary>
        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found;
        }

        private static void Collect<T>(DocumentElement element, List<T> found) where T : DocumentElement
        {
            foreach (DocumentElement child in element.Children)
            {
                if (child is T t) found.Add(t);
                Collect(child, found);
            }
        }

        /// <summary>A deep copy, not attached to any parent.</summary>
        public DocumentElement CreateDeepCopy()
        {
            DocumentElement copy = (DocumentElement)MemberwiseClone();
            copy.children = new DocumentElementCollection(copy);
            copy.Parent = null;
            foreach (DocumentElement child in Children) copy.Children.Add(child.CreateDeepCopy());
            return copy;
        }
    }
}

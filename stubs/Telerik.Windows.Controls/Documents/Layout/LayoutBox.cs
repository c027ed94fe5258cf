// Stand-in for Telerik's layout (Telerik.Windows.Documents.Layout.LayoutBox): the box an element is laid out in.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Layout
{
    public class LayoutBox
    {
        public LayoutBox(DocumentElement associatedDocumentElement)
        {
            AssociatedDocumentElement = associatedDocumentElement;
        }

        public DocumentElement AssociatedDocumentElement { get; }
    }
}

// Stand-in for Telerik's layout: the box of an inline element.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Layout
{
    public class InlineLayoutBox : LayoutBox
    {
        public InlineLayoutBox(DocumentElement associatedDocumentElement) : base(associatedDocumentElement)
        {
        }
    }
}

// Stand-in for Telerik's DocumentPosition: the caret, as the element it stands before or after.
using System.Linq;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents
{
    public class DocumentPosition
    {
        private DocumentElement anchor;
        private bool afterAnchor;

        public DocumentPosition(RadDocument document)
        {
            Document = document;
        }

        public RadDocument Document { get; }

        /// <summary>
        /// This stub ignores positionInInline and puts the caret at the start of the inline's
        /// element; Telerik places it that many characters into the inline.
        /// </summary>
        public void MoveToInline(InlineLayoutBox box, int positionInInline)
        {
            anchor = box?.AssociatedDocumentElement;
            afterAnchor = false;
        }

        public void MoveToStartOfDocumentElement(DocumentElement element)
        {
            anchor = element;
            afterAnchor = false;
        }

        public void MoveToDocumentElementStart(DocumentElement element)
        {
            MoveToStartOfDocumentElement(element);
        }

        /// <summary>After an insertion the caret stands after the element inserted.</summary>
        internal void MoveAfter(DocumentElement element)
        {
            anchor = element;
            afterAnchor = true;
        }

        /// <summary>The paragraph of the caret and the index of the caret among its inlines.</summary>
        internal Paragraph GetParagraph(out int index)
        {
            if (anchor is Inline inline && inline.Parent is Paragraph parent)
            {
                index = parent.Children.IndexOf(inline) + (afterAnchor ? 1 : 0);
                return parent;
            }
            if (anchor is Block block && afterAnchor && block.Parent != null)
            {
                Paragraph next = new Paragraph();
                block.Parent.Children.Insert(block.Parent.Children.IndexOf(block) + 1, next);
                index = 0;
                return next;
            }
            if (anchor != null && anchor.Parent != null || anchor is RadDocument)
            {
                Paragraph first = anchor as Paragraph ?? anchor.EnumerateChildrenOfType<Paragraph>().FirstOrDefault();
                if (first == null)
                {
                    first = new Paragraph();
                    DocumentElement container = anchor is Table t ? t.EnumerateChildrenOfType<TableCell>().First() : anchor;
                    container.Children.Add(first);
                }
                index = 0;
                return first;
            }
            Document.MeasureAndArrangeInDefaultSize();
            Paragraph last = Document.EnumerateChildrenOfType<Paragraph>().Last();
            index = last.Children.Count;
            return last;
        }
    }
}

// Stand-in for Telerik's document model: the children of an element, each told who its parent is.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Documents.Model
{
    public class DocumentElementCollection : Collection<DocumentElement>
    {
        private readonly DocumentElement owner;

        public DocumentElementCollection(DocumentElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, DocumentElement item)
        {
            item.Parent?.Children.Remove(item);
            item.Parent = owner;
            base.InsertItem(index, item);
            owner.NotifyChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            owner.NotifyChanged();
        }

        protected override void SetItem(int index, DocumentElement item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
            owner.NotifyChanged();
        }

        protected override void ClearItems()
        {
            foreach (DocumentElement item in this) item.Parent = null;
            base.ClearItems();
            owner.NotifyChanged();
        }
    }
}

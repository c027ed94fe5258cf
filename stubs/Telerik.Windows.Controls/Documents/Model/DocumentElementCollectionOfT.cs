// Stand-in for Telerik's document model: a typed view of an element's children (Blocks, Inlines, Rows, Cells, Sections).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Documents.Model
{
    public class DocumentElementCollection<T> : ICollection<T> where T : DocumentElement
    {
        private readonly DocumentElementCollection children;

        public DocumentElementCollection(DocumentElement owner)
        {
            children = owner.Children;
        }

        public int Count => children.OfType<T>().Count();
        public bool IsReadOnly => false;
        public T this[int index] => children.OfType<T>().ElementAt(index);

        public void Add(T item) => children.Add(item);

        public void AddAfter(T existing, T item)
        {
            int index = children.IndexOf(existing);
            children.Insert(index < 0 ? children.Count : index + 1, item);
        }

        public void Clear()
        {
            foreach (T item in children.OfType<T>().ToList()) children.Remove(item);
        }

        public bool Contains(T item) => children.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => children.OfType<T>().ToList().CopyTo(array, arrayIndex);
        public bool Remove(T item) => children.Remove(item);
        public IEnumerator<T> GetEnumerator() => children.OfType<T>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

// Own code written for the missing container types: storage shared by dense1D, dense1D_uint,
// dense1D_int and, through them, the column-major dense2D and dense2D_uint.
using System;

namespace devDept.Meshing
{
    public abstract class DenseArray<T>
    {
        protected T[] items = new T[0];
        protected uint count;
        protected uint nrows;

        protected DenseArray() { }

        protected DenseArray(uint n, T fill)
        {
            items = new T[n];
            count = n;
            nrows = n;
            for (uint i = 0; i < n; i++) items[i] = fill;
        }

        /// <summary>Offset of the first entry; positions handed out by begin, data_col and seg count from it.</summary>
        public uint data() => 0;
        public uint size() => count;
        public bool empty() => count == 0;
        public uint begin() => 0;
        public uint end() => count;
        public T getAt(uint i) => items[i];
        public T getAt(int i) => items[i];
        public void insert(uint i, T value) => items[i] = value;
        public void insert(int i, T value) => items[i] = value;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public T this[uint i] { get => items[i]; set => items[i] = value; }
        public T back() => items[count - 1];
        public T front() => items[0];
        public uint capacity() => (uint)items.Length;
        public void sort(uint first, uint last) => Array.Sort(items, (int)first, (int)(last - first));
        public T[] ToArray() { var a = new T[count]; Array.Copy(items, a, count); return a; }

        protected bool Grow(uint capacity)
        {
            if (capacity <= items.Length) return true;
            try { Array.Resize(ref items, (int)Math.Max(capacity, 2 * (long)items.Length)); }
            catch (OutOfMemoryException) { return false; }
            return true;
        }

        public bool reserve(uint n, uint keep = 1) => Grow(n);

        public bool resize(uint n) => resize(n, default(T));

        public bool resize(uint n, T fill)
        {
            if (!Grow(n)) return false;
            for (uint i = count; i < n; i++) items[i] = fill;
            count = n;
            nrows = n;
            return true;
        }

        public virtual bool push_back(T value)
        {
            if (!Grow(count + 1)) return false;
            items[count++] = value;
            nrows = count;
            return true;
        }

        public void pop_back() { if (count > 0) { count--; nrows = count; } }

        public virtual void clear() { count = 0; nrows = 0; }

        public virtual void clear_hard() { items = new T[0]; count = 0; nrows = 0; }

        /// <summary>Sets every element to the value.</summary>
        public void CopyFrom(T value) { for (uint i = 0; i < count; i++) items[i] = value; }

        protected bool CopyStorage(DenseArray<T> source)
        {
            if (ReferenceEquals(source, this)) return true;
            if (!Grow(source.count)) return false;
            Array.Copy(source.items, items, source.count);
            count = source.count;
            nrows = source.nrows;
            return true;
        }

        protected void ShareStorage(DenseArray<T> source)
        {
            items = source.items;
            count = source.count;
            nrows = source.nrows;
        }

        protected void Swap(DenseArray<T> other)
        {
            var d = items; items = other.items; other.items = d;
            var c = count; count = other.count; other.count = c;
            var r = nrows; nrows = other.nrows; other.nrows = r;
        }

        // Column-major matrix helpers for the 2D containers; a 1D array has one column.
        protected uint Rows() => nrows;
        protected uint Cols() => nrows == 0 ? 0 : count / nrows;
        protected uint ColsCapacity() => nrows == 0 ? 0 : (uint)items.Length / nrows;

        protected bool ResizeMatrix(uint rows, uint cols, T fill)
        {
            uint oldRows = nrows, oldCols = Cols();
            long total = (long)rows * cols;
            if (total > int.MaxValue) return false;
            if (rows == oldRows || oldCols == 0)
            {
                if (!Grow((uint)total)) return false;
                for (uint i = count; i < total; i++) items[i] = fill;
            }
            else
            {
                T[] fresh;
                try { fresh = new T[Math.Max(total, items.Length)]; }
                catch (OutOfMemoryException) { return false; }
                for (uint j = 0; j < cols; j++)
                    for (uint i = 0; i < rows; i++)
                        fresh[i + j * rows] = i < oldRows && j < oldCols ? items[i + j * oldRows] : fill;
                items = fresh;
            }
            nrows = rows;
            count = (uint)total;
            return true;
        }

        protected bool ReserveMatrix(uint rows, uint cols)
        {
            if (count == 0) nrows = rows;
            return Grow(nrows * cols);
        }

        protected bool PushColumns(T[] values, uint cols)
        {
            uint n = nrows * cols;
            if (!Grow(count + n)) return false;
            Array.Copy(values, 0, items, count, n);
            count += n;
            return true;
        }
    }
}

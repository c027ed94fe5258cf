// Own code written for the missing container types: storage shared by dense1D, dense1D_uint,
// dense1D_int and, through them, the column-major dense2D and dense2D_uint. A container is either
// the owner of its storage or a view (sub_vector, sub_matrix, shallow_copy) that reads and writes
// the same storage from a start offset; every position it hands out (begin, data_col, seg) counts
// from its own first entry.
using System;

namespace devDept.Meshing
{
    public abstract class DenseArray<T>
    {
        protected T[] items = new T[0];
        protected uint start;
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
        public uint cbegin() => 0;
        /// <summary>Offset of this container's first entry in the storage it shares.</summary>
        public uint shift() => start;
        public T getAt(uint i) => items[start + i];
        public T getAt(int i) => items[start + i];
        public void insert(uint i, T value) => items[start + i] = value;
        public void insert(int i, T value) => items[start + i] = value;
        public void SetAt(uint i, T value) => items[start + i] = value;
        public T this[int i] { get => items[start + i]; set => items[start + i] = value; }
        public T this[uint i] { get => items[start + i]; set => items[start + i] = value; }
        public T back() => items[start + count - 1];
        public T front() => items[start];
        public uint capacity() => (uint)items.Length - start;
        public void sort(uint first, uint last) => Array.Sort(items, (int)(start + first), (int)(last - first));
        public T[] ToArray() { var a = new T[count]; Array.Copy(items, start, a, 0, count); return a; }

        protected bool Grow(uint capacity)
        {
            if (start + capacity <= items.Length) return true;
            try { Array.Resize(ref items, (int)Math.Max(start + capacity, 2 * (long)items.Length)); }
            catch (OutOfMemoryException) { return false; }
            return true;
        }

        public bool reserve(uint n, uint keep = 1) => Grow(n);

        public bool resize(uint n) => resize(n, default(T));

        public bool resize(uint n, T fill)
        {
            if (!Grow(n)) return false;
            for (uint i = count; i < n; i++) items[start + i] = fill;
            count = n;
            nrows = n;
            return true;
        }

        public virtual bool push_back(T value)
        {
            if (!Grow(count + 1)) return false;
            items[start + count++] = value;
            nrows = count;
            return true;
        }

        /// <summary>Appends two values.</summary>
        public bool push_back(T first, T second) => push_back(first) && push_back(second);

        /// <summary>Appends every entry of source (the flag is not used by this container).</summary>
        public bool push_back(DenseArray<T> source, bool flag)
        {
            if (!Grow(count + source.count)) return false;
            Array.Copy(source.items, source.start, items, start + count, source.count);
            count += source.count;
            nrows = count;
            return true;
        }

        public void pop_back() { if (count > 0) { count--; nrows = count; } }

        public void pop_back(uint n) { count = n < count ? count - n : 0; nrows = count; }

        public virtual void clear() { count = 0; nrows = 0; }

        public virtual void clear_hard() { items = new T[0]; start = 0; count = 0; nrows = 0; }

        /// <summary>Sets every element to the value.</summary>
        public void CopyFrom(T value) { for (uint i = 0; i < count; i++) items[start + i] = value; }

        protected bool CopyStorage(DenseArray<T> source)
        {
            if (ReferenceEquals(source, this)) return true;
            T[] fresh;
            try { fresh = new T[Math.Max(source.count, (uint)items.Length)]; }
            catch (OutOfMemoryException) { return false; }
            Array.Copy(source.items, source.start, fresh, 0, source.count);
            items = fresh;
            start = 0;
            count = source.count;
            nrows = source.nrows;
            return true;
        }

        protected void ShareStorage(DenseArray<T> source)
        {
            items = source.items;
            start = source.start;
            count = source.count;
            nrows = source.nrows;
        }

        /// <summary>Makes view a window of count entries of this storage from position first.</summary>
        protected void MakeView(DenseArray<T> view, uint first, uint n, uint rows)
        {
            view.items = items;
            view.start = start + first;
            view.count = n;
            view.nrows = rows;
        }

        protected void Swap(DenseArray<T> other)
        {
            var d = items; items = other.items; other.items = d;
            var s = start; start = other.start; other.start = s;
            var c = count; count = other.count; other.count = c;
            var r = nrows; nrows = other.nrows; other.nrows = r;
        }

        // Column-major matrix helpers for the 2D containers; a 1D array has one column.
        protected uint Rows() => nrows;
        protected uint Cols() => nrows == 0 ? 0 : count / nrows;
        protected uint ColsCapacity() => nrows == 0 ? 0 : ((uint)items.Length - start) / nrows;

        protected bool ResizeMatrix(uint rows, uint cols, T fill)
        {
            uint oldRows = nrows, oldCols = Cols();
            long total = (long)rows * cols;
            if (total > int.MaxValue) return false;
            if (rows == oldRows || oldCols == 0)
            {
                if (!Grow((uint)total)) return false;
                for (uint i = count; i < total; i++) items[start + i] = fill;
            }
            else
            {
                T[] fresh;
                try { fresh = new T[Math.Max(total, items.Length - start)]; }
                catch (OutOfMemoryException) { return false; }
                for (uint j = 0; j < cols; j++)
                    for (uint i = 0; i < rows; i++)
                        fresh[i + j * rows] = i < oldRows && j < oldCols ? items[start + i + j * oldRows] : fill;
                items = fresh;
                start = 0;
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

        protected bool PushColumns(T[] values, uint first, uint cols)
        {
            uint n = nrows * cols;
            if (!Grow(count + n)) return false;
            Array.Copy(values, first, items, start + count, n);
            count += n;
            return true;
        }

        protected bool PushColumns(DenseArray<T> source)
        {
            if (count == 0) nrows = source.nrows;
            if (source.nrows != nrows) return false;
            return PushColumns(source.items, source.start, source.Cols());
        }
    }
}

// Own code written for the missing container type dense1D_uint: a growable vector of uint.
namespace devDept.Meshing
{
    public class dense1D_uint : DenseArray<uint>
    {
        public dense1D_uint() { }
        public dense1D_uint(uint n) : base(n, default(uint)) { }
        public dense1D_uint(uint n, uint fill) : base(n, fill) { }
        public dense1D_uint(dense1D_uint source) { CopyStorage(source); }

        public bool copy(dense1D_uint source) => CopyStorage(source);
        public void CopyFrom(dense1D_uint source) => CopyStorage(source);

        /// <summary>Sorts the entries first..last-1 by the keys that they index.</summary>
        public void sort(uint first, uint last, dense1D keys)
        {
            System.Array.Sort(items, (int)(start + first), (int)(last - first),
                System.Collections.Generic.Comparer<uint>.Create((a, b) => keys.getAt(a).CompareTo(keys.getAt(b))));
        }

        /// <summary>Returns a view of count entries from position first on; it shares this storage.</summary>
        public dense1D_uint sub_vector(uint first, uint n)
        {
            var v = new dense1D_uint();
            MakeView(v, first, n, n);
            return v;
        }
    }
}

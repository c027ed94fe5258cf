// Own code written for the missing container type dense1D_int: a growable vector of int.
namespace devDept.Meshing
{
    public class dense1D_int : DenseArray<int>
    {
        public dense1D_int() { }
        public dense1D_int(uint n) : base(n, default(int)) { }
        public dense1D_int(uint n, int fill) : base(n, fill) { }
        public dense1D_int(dense1D_int source) { CopyStorage(source); }

        public bool copy(dense1D_int source) => CopyStorage(source);
        public void CopyFrom(dense1D_int source) => CopyStorage(source);

        /// <summary>Returns a view of count entries from position first on; it shares this storage.</summary>
        public dense1D_int sub_vector(uint first, uint n)
        {
            var v = new dense1D_int();
            MakeView(v, first, n, n);
            return v;
        }
    }
}

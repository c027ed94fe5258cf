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

        /// <summary>Returns a new vector holding count elements from start on.</summary>
        public dense1D_int sub_vector(uint start, uint count)
        {
            var v = new dense1D_int(count);
            System.Array.Copy(items, start, v.items, 0, count);
            return v;
        }
    }
}

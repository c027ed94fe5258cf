// Own code written for the missing container type dense1D: a growable vector of double.
namespace devDept.Meshing
{
    public class dense1D : DenseArray<double>
    {
        public dense1D() { }
        public dense1D(uint n) : base(n, default(double)) { }
        public dense1D(uint n, double fill) : base(n, fill) { }
        public dense1D(dense1D source) { CopyStorage(source); }

        public bool copy(dense1D source) => CopyStorage(source);
        public void CopyFrom(dense1D source) => CopyStorage(source);

        /// <summary>Returns a new vector holding count elements from start on.</summary>
        public dense1D sub_vector(uint start, uint count)
        {
            var v = new dense1D(count);
            System.Array.Copy(items, start, v.items, 0, count);
            return v;
        }
    }
}

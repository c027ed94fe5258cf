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
        public void shallow_copy(dense1D source) => ShareStorage(source);

        /// <summary>Returns a view of count entries from position first on; it shares this storage.</summary>
        public dense1D sub_vector(uint first, uint n)
        {
            var v = new dense1D();
            MakeView(v, first, n, n);
            return v;
        }
    }
}

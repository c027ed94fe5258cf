// Own code written for the missing comparer TupleComparer: orders the (key, index) tuples that the
// mesher sorts by key first, then by index.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class TupleComparer : IComparer<Tuple<float, uint>>, IComparer<Tuple<uint, uint>>
    {
        public int Compare(Tuple<float, uint> x, Tuple<float, uint> y)
        {
            int c = x.Item1.CompareTo(y.Item1);
            return c != 0 ? c : x.Item2.CompareTo(y.Item2);
        }

        public int Compare(Tuple<uint, uint> x, Tuple<uint, uint> y)
        {
            int c = x.Item1.CompareTo(y.Item1);
            return c != 0 ? c : x.Item2.CompareTo(y.Item2);
        }
    }
}

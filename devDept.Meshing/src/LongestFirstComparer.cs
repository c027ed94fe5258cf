// Own code written for the missing comparer of InsertNodes: orders (negated length, node) tuples by
// key, so that the longest edges come first, then by node.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class LongestFirstComparer : IComparer<Tuple<double, uint>>
    {
        public int Compare(Tuple<double, uint> x, Tuple<double, uint> y)
        {
            int c = x.Item1.CompareTo(y.Item1);
            return c != 0 ? c : x.Item2.CompareTo(y.Item2);
        }
    }
}

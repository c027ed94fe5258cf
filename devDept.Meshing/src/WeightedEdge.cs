// Own code written for the missing type that SelectSeeds sorts: an edge (First, Second) with a
// key Length, ordered by the key (the caller stores lengths negated to get the longest first).
using System;

namespace devDept.Meshing
{
    internal sealed class WeightedEdge : IComparable<WeightedEdge>
    {
        public double Length;
        public uint First;
        public uint Second;

        public WeightedEdge(double length, uint first, uint second)
        {
            Length = length;
            First = first;
            Second = second;
        }

        public int CompareTo(WeightedEdge other)
        {
            return Length.CompareTo(other.Length);
        }
    }
}

// Own code written for the missing type CandidateList: a growable list of neighbour candidates
// (distance, node), kept in place and sorted by distance.
namespace devDept.Meshing
{
    internal sealed class CandidateList : DenseArray<NeighborSearcher.DistanceEntry>
    {
        /// <summary>Sorts the entries first..last-1 by ascending distance.</summary>
        public void SortByDistance(uint first, uint last)
        {
            System.Array.Sort(items, (int)(start + first), (int)(last - first),
                System.Collections.Generic.Comparer<NeighborSearcher.DistanceEntry>.Create((a, b) => a.Pair.Item1.CompareTo(b.Pair.Item1)));
        }
    }
}

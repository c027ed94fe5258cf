// Own code written for the missing type NeighborSearch of MeshOptimizer and SurfaceMesher: picks
// the elements and element edges that the optimisation passes work on. Edge candidates are coded
// element * 6 + local edge (TetraNodeSet's edge numbering).
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class NeighborSearch
    {
        private readonly TetrameshMesher mesher;

        public NeighborSearch(TetrameshMesher mesher)
        {
            this.mesher = mesher;
        }

        /// <summary>The live, coloured elements whose flag is not set, at most count of them.</summary>
        public void Sample(double scale, List<bool> flags, uint count, dense1D_uint elements)
        {
            elements.clear();
            for (uint e = 0; e < mesher.GetElementCount() && elements.size() < count; e++)
            {
                if (mesher.IsElementColored(e) && (e >= flags.Count || !flags[(int)e]))
                {
                    elements.push_back(e);
                }
            }
        }

        /// <summary>
        /// The edges of the elements, each once, as candidates; sorted by length when asked
        /// (longest first for a negative direction), at most limit of them.
        /// </summary>
        public void CollectEdges(dense1D_uint elements, bool metricLength, bool sorted, int direction, uint limit, dense1D_uint candidates)
        {
            candidates.clear();
            var seen = new HashSet<ulong>();
            var keyed = new List<KeyValuePair<double, uint>>();
            uint[] pair = new uint[2];
            for (uint k = 0; k < elements.size(); k++)
            {
                uint element = elements.getAt(k);
                uint[] nodes = mesher.GetElementVertices(element).GetIndices();
                for (uint e = 0; e < 6u; e++)
                {
                    TetraNodeSet.CopyEdgeNodes(e, 0u, nodes, 0u, pair);
                    uint a = System.Math.Min(pair[0], pair[1]), b = System.Math.Max(pair[0], pair[1]);
                    if (!seen.Add(((ulong)a << 32) | b))
                    {
                        continue;
                    }
                    var edge = new EdgeKey(pair[0], pair[1]);
                    double length = metricLength ? mesher.GetEdgeValue(edge, false) : mesher.GetEdgeMetric(edge);
                    keyed.Add(new KeyValuePair<double, uint>(length, element * 6u + e));
                }
            }
            if (sorted)
            {
                keyed.Sort((x, y) => direction < 0 ? y.Key.CompareTo(x.Key) : x.Key.CompareTo(y.Key));
            }
            foreach (var item in keyed)
            {
                if (candidates.size() >= limit)
                {
                    break;
                }
                candidates.push_back(item.Value);
            }
        }

        /// <summary>The seed elements and their neighbours that the mask does not hold yet; they are added to the mask.</summary>
        public void CollectNeighborhood(dense1D_uint seeds, List<bool> mask, dense1D_uint neighborhood)
        {
            neighborhood.clear();
            for (uint k = 0; k < seeds.size(); k++)
            {
                uint seed = seeds.getAt(k);
                Take(seed, mask, neighborhood);
                for (uint face = 0; face < 4u; face++)
                {
                    uint neighbor = mesher.FindNeighborIndex(seed, face);
                    if (neighbor != uint.MaxValue)
                    {
                        Take(neighbor, mask, neighborhood);
                    }
                }
            }
        }

        /// <summary>Sorts the list and drops repeated entries.</summary>
        public void MakeUnique(dense1D_uint values)
        {
            ArrayAlgorithms.SortUintRange(values.begin(), values.end(), values);
            values.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(values.begin(), values.end(), values) - values.begin());
        }

        private static void Take(uint element, List<bool> mask, dense1D_uint result)
        {
            while (mask.Count <= element)
            {
                mask.Add(false);
            }
            if (!mask[(int)element])
            {
                mask[(int)element] = true;
                result.push_back(element);
            }
        }
    }
}

/*
 * Builds a vertex order for a neighbour graph. Vertices are keyed by degree, and degree-0 vertices
 * get key uint.MaxValue and are left out of the remaining count. Repeated passes pick the
 * lowest-keyed vertex and hand it through Partitioner.ChooseStart and Partitioner.Eliminate, with
 * a VertexSelector that wraps result. The order can be reversed at the end.
 */
using System;

namespace devDept.Meshing {
    internal sealed class NearestSelector {

        public NearestSelector() {
        }

        public void CollectSmallest(NeighborGraph graph, dense1D_uint result, bool reverse) {
            dense1D_uint keys;
            uint remaining;
            uint pos;
            uint vertexCount = graph.VertexCount();
            keys = new dense1D_uint();
            remaining = vertexCount;
            System.Tuple<uint, uint> current;
            current = new System.Tuple<uint, uint>(0u, 0u);
            uint k;
            VertexSelector selector;
            uint cursor = 0u;
            result.clear();
            result.reserve(vertexCount, 1u);
            if (remaining == 0u) {
                return;
            }
            graph.GetDegrees(keys);
            pos = keys.begin();
            k = 0u;
            while (k < vertexCount) {
                // The minimum search never prefers a vertex with key uint.MaxValue over one with a
                // real degree.
                if (keys.getAt(pos) == 0u) {
                    keys.insert(pos, uint.MaxValue);
                    remaining -= 1u;
                }
                k += 1u;
                pos += 1u;
            }
            selector = new VertexSelector(graph, keys, result);
            while (remaining != 0u) {
                // Each pass starts from the vertex with the lowest key. The loop ends when the
                // Eliminate calls have taken every remaining vertex.
                current = new System.Tuple<uint, uint>(VectorKernels2.IndexOfMinimumUIntDense(keys), current.Item2);
                Partitioner.ChooseStart(graph, keys, ref current, ref cursor);
                remaining -= Partitioner.Eliminate(graph, current.Item1, selector);
            }
            // reverse flips result in place, from begin to end.
            if (reverse) {
                ArrayAlgorithms.ReverseRangeChecked(result.begin(), result.end(), result);
            }
        }
    }
}

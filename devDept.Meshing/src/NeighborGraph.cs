// Own code written for the missing type NeighborGraph: a graph over the nodes, stored compressed
// (offsets, then the neighbours of each vertex), as SparseStructureBuilder builds it.
namespace devDept.Meshing
{
    internal sealed class NeighborGraph
    {
        private readonly dense1D_uint offsets = new dense1D_uint();
        private readonly dense1D_uint neighbors = new dense1D_uint();

        public void Load(dense1D_uint offsets, dense1D_uint neighbors)
        {
            this.offsets.copy(offsets);
            this.neighbors.copy(neighbors);
        }

        public uint VertexCount()
        {
            return offsets.size() > 0 ? offsets.size() - 1u : 0u;
        }

        /// <summary>The degree (neighbour count) of every vertex.</summary>
        public void GetDegrees(dense1D_uint degrees)
        {
            degrees.clear();
            for (uint v = 0; v < VertexCount(); v++)
            {
                degrees.push_back(offsets.getAt(v + 1u) - offsets.getAt(v));
            }
        }

        /// <summary>Appends the neighbours of the vertex.</summary>
        public void GetNeighbors(uint vertex, dense1D_uint result)
        {
            if (vertex >= VertexCount())
            {
                return;
            }
            for (uint k = offsets.getAt(vertex); k < offsets.getAt(vertex + 1u); k++)
            {
                result.push_back(neighbors.getAt(k));
            }
        }
    }
}

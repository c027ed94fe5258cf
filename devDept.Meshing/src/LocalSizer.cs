// Own code written for the missing sizer of TetrameshMesher (built with a scale factor of 4): the
// local size at each node is the mean length of the edges that meet there, from the mesh's edges
// or from the boundary faces and edges of the input (EdgeAccumulatorBase does the summing).

namespace devDept.Meshing
{
    internal sealed class LocalSizer : EdgeAccumulatorBase
    {
        public LocalSizer(double factor) : base(factor)
        {
        }

        /// <summary>Mean incident edge length per node, over the edges that the iterator gives.</summary>
        public static void ComputeSizes(dense2D points, ElementIterator edges, dense1D sizes)
        {
            var counts = new dense1D_uint(points.cols(), 0u);
            sizes.clear();
            sizes.resize(points.cols(), 0.0);
            AccumulateEdgeWeightsFromStream(points, edges, sizes, counts);
            NormalizeByCount(sizes, counts);
        }

        /// <summary>Mean incident edge length per node, over the sides of connectB and the edges of connectE.</summary>
        public void ComputeSizes(dense2D points, Tetramesh.data_type data, dense1D sizes)
        {
            var counts = new dense1D_uint(points.cols(), 0u);
            sizes.clear();
            sizes.resize(points.cols(), 0.0);
            var edges = new dense2D_uint(2u, 0u);
            for (uint j = 0; j < data.connectB.cols(); j++)
            {
                for (uint k = 0; k < 3u; k++)
                {
                    edges.__push_back(new[] { data.connectB.functorMethod(k, j), data.connectB.functorMethod((k + 1u) % 3u, j) }, 1u);
                }
            }
            AccumulateEdgeWeights(points, edges, sizes, counts);
            if (data.connectE.rows() == 2u)
            {
                AccumulateEdgeWeights(points, data.connectE, sizes, counts);
            }
            NormalizeByCount(sizes, counts);
        }
    }
}

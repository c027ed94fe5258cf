// Own code written for the missing step of RecoverConstraints that gives sizes to the recovered
// nodes when no uniform target size is set: each node takes the mean size of the set nodes it
// shares an element with, then the sizes are limited by the gradation (MeshSmoother).

namespace devDept.Meshing
{
    internal static class MetricSmoother
    {
        public static void Smooth(dense1D_uint nodes, TetrameshMesher mesher, Tetramesh.UpdateProgressDelegate progress)
        {
            ElementSet metrics = mesher.GetMetrics();
            SparseColumnMatrix connectivity = mesher.GetConnectivity();
            for (uint k = 0; k < nodes.size(); k++)
            {
                uint node = nodes.getAt(k);
                var ball = new dense1D_uint();
                bool closed = false;
                mesher.CollectCavityFresh(node, ball, ref closed, uint.MaxValue);
                double sum = 0.0;
                uint count = 0u;
                for (uint j = 0; j < ball.size(); j++)
                {
                    uint column = connectivity.data_col(ball.getAt(j));
                    for (uint r = 0; r < 4u; r++)
                    {
                        uint other = connectivity.getAt(column + r);
                        if (other != node && other < metrics.size() && metrics.getAt(other) > 0.0 && metrics.getAt(other) < double.MaxValue)
                        {
                            sum += metrics.getAt(other);
                            count++;
                        }
                    }
                }
                if (count > 0u && node < metrics.size())
                {
                    metrics.SetAt(node, sum / count);
                }
            }
            MeshSmoother.SmoothWithDefaultMetric(mesher.GetPoints(), connectivity, ElementFlags.CM2_TETRA4, nodes, false, 0, mesher.Settings.max_gradation, metrics);
        }
    }
}

// Own code written for the missing check MetricValidator: the metrics given with a background mesh
// must be empty or hold a size for every node that the background mesh uses.

namespace devDept.Meshing
{
    internal static class MetricValidator
    {
        public static bool AreConsistent(dense1D_uint nodes, dense1D metrics)
        {
            if (metrics.empty())
            {
                return true;
            }
            for (uint k = 0; k < nodes.size(); k++)
            {
                if (nodes.getAt(k) >= metrics.size())
                {
                    return false;
                }
            }
            return true;
        }
    }
}

// Own code written for the missing type ConvexHullTool. Only its nested ConvexHullOptions is used:
// the optional source that TetrameshMesher, MeshEditor and MeshRefiner are given (MeshSource). The
// program never attaches one (Tetramesh.run passes a new, inactive one), so IsActive is false
// until Active is set. Reorder permutes a per-node list after the nodes have been renumbered.
namespace devDept.Meshing
{
    internal static class ConvexHullTool
    {
        internal sealed class ConvexHullOptions
        {
            public bool Active;

            public bool IsActive()
            {
                return Active;
            }

            /// <summary>
            /// Puts values[map[k]] at k for every k of the map; entries that map to uint.MaxValue
            /// keep 0. False when the memory for the copy cannot be had.
            /// </summary>
            public static bool Reorder(dense1D values, dense1D_uint map)
            {
                if (values.empty())
                {
                    return true;
                }
                var old = new dense1D();
                if (!old.copy(values) || !values.resize(map.size(), 0.0))
                {
                    return false;
                }
                for (uint k = 0; k < map.size(); k++)
                {
                    uint from = map.getAt(k);
                    values.insert(k, from < old.size() ? old.getAt(from) : 0.0);
                }
                return true;
            }
        }
    }
}

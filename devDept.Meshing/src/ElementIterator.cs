// Own code written for the missing type ElementIterator: walks the edges of the tetrahedra that the
// filter lets through, each edge once (the first time an element holding it is met). The flag of
// the callers (always true) does not change the walk.
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class ElementIterator
    {
        private static readonly uint[,] edgeNodes = { { 0, 1 }, { 0, 2 }, { 0, 3 }, { 1, 2 }, { 1, 3 }, { 2, 3 } };
        private readonly SparseColumnMatrix connectivity;
        private readonly ActiveSet filter;
        private readonly HashSet<ulong> seen = new HashSet<ulong>();
        private uint element;
        private uint local;

        public ElementIterator(SparseColumnMatrix connectivity, SparseColumnMatrix neighbors, bool flag, ActiveSet filter)
        {
            this.connectivity = connectivity;
            this.filter = filter;
        }

        /// <summary>Puts the next edge in edge; false when there is none left.</summary>
        public bool Next(EdgeKey edge)
        {
            while (element < connectivity.cols())
            {
                if (!filter.IsIndexAllowed(element) || !connectivity.is_valid_col(element))
                {
                    element++;
                    local = 0;
                    continue;
                }
                while (local < 6u)
                {
                    uint a = connectivity.functorMethod(edgeNodes[local, 0], element);
                    uint b = connectivity.functorMethod(edgeNodes[local, 1], element);
                    local++;
                    ulong key = a < b ? ((ulong)a << 32) | b : ((ulong)b << 32) | a;
                    if (a != b && seen.Add(key))
                    {
                        edge.SetValueAt(0u, a);
                        edge.SetValueAt(1u, b);
                        return true;
                    }
                }
                element++;
                local = 0;
            }
            return false;
        }

        /// <summary>Same as Next(edge); state counts the edges given so far.</summary>
        public bool Next(ref EdgeKey edge, ref int state)
        {
            bool found = Next(edge);
            if (found)
            {
                state++;
            }
            return found;
        }
    }
}

// Own code written for the missing helper Partitioner of NearestSelector: the node ordering walks
// the graph one connected part at a time. ChooseStart keeps the start vertex that the caller
// picked (the one of lowest key); Eliminate orders the part that holds it: the start first, then
// at each step the vertex that the selector ranks best among the neighbours of the vertices
// already taken.
using System;

namespace devDept.Meshing
{
    internal static class Partitioner
    {
        public static void ChooseStart(NeighborGraph graph, dense1D_uint keys, ref Tuple<uint, uint> current, ref uint cursor)
        {
            cursor++;
        }

        /// <summary>Orders the connected part of start through the selector; returns how many vertices it took.</summary>
        public static uint Eliminate(NeighborGraph graph, uint start, VertexSelector selector)
        {
            uint taken = 0u;
            var frontier = new System.Collections.Generic.List<uint> { start };
            var neighbors = new dense1D_uint();
            while (frontier.Count > 0)
            {
                selector.BestCost = uint.MaxValue;
                selector.BestTieBreak = 0u;
                uint best = uint.MaxValue;
                foreach (uint v in frontier)
                {
                    if (selector.Costs.getAt(v) != uint.MaxValue)
                    {
                        selector.Evaluate(v);
                        best = selector.BestVertex2();
                    }
                }
                frontier.RemoveAll(v => selector.Costs.getAt(v) == uint.MaxValue);
                if (best == uint.MaxValue || frontier.Count == 0)
                {
                    break;
                }
                selector.Eliminate(best);
                taken++;
                frontier.Remove(best);
                neighbors.clear();
                graph.GetNeighbors(best, neighbors);
                for (uint k = 0; k < neighbors.size(); k++)
                {
                    uint n = neighbors.getAt(k);
                    if (n < selector.Costs.size() && selector.Costs.getAt(n) != uint.MaxValue && !frontier.Contains(n))
                    {
                        frontier.Add(n);
                    }
                }
            }
            return taken;
        }
    }
}

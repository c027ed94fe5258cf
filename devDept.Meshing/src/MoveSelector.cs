// Own code written for the missing type MoveSelector: the node collapses of MeshOptimizer and
// SurfaceMesher. A collapse rewrites a cavity (tetrahedra, one column each) with some nodes moved
// onto a target node; the tetrahedra that then repeat a node vanish. The result is kept when every
// new tetrahedron's quality (StepControl's primary measure) is above the floor; its value is the
// lowest quality times the cost model's score.
namespace devDept.Meshing
{
    internal sealed class MoveSelector
    {
        private readonly TetrameshMesher mesher;
        private readonly StepControl control;
        private readonly CostModel costs;

        public MoveSelector(TetrameshMesher mesher, StepControl control, CostModel costs)
        {
            this.mesher = mesher;
            this.control = control;
            this.costs = costs;
        }

        /// <summary>Moves first and second onto vertex in elements; true when the result passes the floor.</summary>
        public bool TryCollapse(uint first, uint second, uint vertex, dense1D_uint ring, double floor, dense2D_uint elements, dense2D_uint built, dense1D qualities, ref double value)
        {
            built.clear();
            qualities.clear();
            built.resize(4u, 0u);
            double worst = double.MaxValue;
            uint[] nodes = new uint[4];
            for (uint j = 0; j < elements.cols(); j++)
            {
                bool degenerate = false;
                for (uint k = 0; k < 4u; k++)
                {
                    uint n = elements.functorMethod(k, j);
                    nodes[k] = n == first || n == second ? vertex : n;
                }
                for (uint a = 0; a < 4u && !degenerate; a++)
                {
                    for (uint b = a + 1u; b < 4u; b++)
                    {
                        degenerate |= nodes[a] == nodes[b];
                    }
                }
                if (degenerate)
                {
                    continue;
                }
                double quality = control.GetPrimaryValue(new TetraNodeSet(nodes[0], nodes[1], nodes[2], nodes[3]));
                if (!(quality > floor))
                {
                    built.clear();
                    qualities.clear();
                    return false;
                }
                built.__push_back((uint[])nodes.Clone(), 1u);
                qualities.push_back(quality);
                worst = System.Math.Min(worst, quality);
            }
            if (built.cols() == 0u)
            {
                return false;
            }
            value = worst * costs.Score(built);
            return true;
        }

        /// <summary>
        /// Tries to move node onto each of the first limit candidates (nodes other than it); keeps
        /// the best collapse that beats value, setting value, vertex, built and qualities.
        /// </summary>
        public bool TryCollapse(uint node, dense1D_uint candidates, uint limit, double floor, dense2D_uint elements, dense2D_uint built, dense1D qualities, ref double value, ref uint vertex)
        {
            bool found = false;
            var trialBuilt = new dense2D_uint();
            var trialQualities = new dense1D();
            for (uint k = 0; k < candidates.size() && k < limit; k++)
            {
                uint target = candidates.getAt(k);
                if (target == node)
                {
                    continue;
                }
                double trial = 0.0;
                if (TryCollapse(node, node, target, candidates, floor, elements, trialBuilt, trialQualities, ref trial) && trial > value)
                {
                    value = trial;
                    vertex = target;
                    built.copy(trialBuilt);
                    qualities.copy(trialQualities);
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Removes node from the mesh by collapsing it onto the best of the other nodes of the
        /// elements around it (ring); created receives the new elements. True when the node is gone.
        /// </summary>
        public bool TryRemove(uint node, dense1D_uint ring, uint limit, double floor, dense1D_uint created)
        {
            var elements = new dense2D_uint();
            mesher.BuildElementAdjacency(ring, elements);
            var candidates = new dense1D_uint();
            for (uint k = 0; k < elements.size(); k++)
            {
                uint n = elements.getAt(k);
                if (n != node && ArrayAlgorithms.FindFirstIndex(candidates, 0, (int)candidates.size(), n) == candidates.size())
                {
                    candidates.push_back(n);
                }
            }
            var built = new dense2D_uint();
            var qualities = new dense1D();
            double value = floor;
            uint vertex = uint.MaxValue;
            return TryCollapse(node, candidates, limit, floor, elements, built, qualities, ref value, ref vertex)
                && mesher.TryReplaceElements(ring, built, qualities, created);
        }
    }
}

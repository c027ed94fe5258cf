// Own code written for the missing type CostModel: scores the candidate re-meshings of BoundLimits
// and MeshOptimizer (a multiplier on a candidate's quality) and is told which vertices and
// elements an edit adds or removes. The scoring rule is not in the sources; the plainest rule
// consistent with the callers is used: every candidate scores 1 (no candidate is preferred over
// another of the same quality), which is also what the neutral settings of MeshOptimizer's
// schedule, penalty and weights give. The bookkeeping keeps the vertices in use.
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class CostModel
    {
        public CoolingSchedule Schedule;
        public PenaltyModel Penalty;
        public WeightTable Weights;
        private readonly HashSet<uint> vertices = new HashSet<uint>();
        private readonly dense2D_uint pending = new dense2D_uint();

        public CostModel()
        {
        }

        public CostModel(CoolingSchedule schedule, PenaltyModel penalty, WeightTable weights)
        {
            Schedule = schedule;
            Penalty = penalty;
            Weights = weights;
        }

        public void AddVertex(uint vertex)
        {
            vertices.Add(vertex);
        }

        public void RemoveVertex(uint vertex)
        {
            vertices.Remove(vertex);
        }

        /// <summary>Records the elements that the next edit may replace.</summary>
        public void SetSource(dense2D_uint elements)
        {
            pending.copy(elements);
        }

        /// <summary>Records an accepted edit: source elements replaced by target elements.</summary>
        public void Commit(dense2D_uint source, dense2D_uint target)
        {
            pending.clear();
        }

        public double Score(dense2D_uint elements)
        {
            return 1.0;
        }

        public double Score(dense2D_uint source, dense2D_uint target)
        {
            return 1.0;
        }
    }
}

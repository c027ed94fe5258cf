// Own code written for the missing type ProgressTracker: the progress clock of a meshing run.
// A tracker covers a span [start, start + range] of the overall progress, split into stages
// (weights set by SetStageWeights) and, within a stage, into steps. Fork makes a child clock that
// covers a share of the current stage, so nested passes report into their parent's span.
using System;

namespace devDept.Meshing
{
    internal sealed class ProgressTracker
    {
        private readonly double start;
        private readonly double range;
        private double[] weights = { 1.0 };
        private int stage;
        private uint steps = 1u;
        private double done;

        public ProgressTracker() : this(1u, 0.0, 1.0)
        {
        }

        /// <summary>A clock of the given number of equal stages over [start, start + range].</summary>
        public ProgressTracker(uint stages, double start, double range)
        {
            this.start = start;
            this.range = range;
            weights = new double[Math.Max(stages, 1u)];
            for (int k = 0; k < weights.Length; k++)
            {
                weights[k] = 1.0 / weights.Length;
            }
        }

        /// <summary>Sets the share of each stage; the shares are scaled to add up to 1.</summary>
        public void SetStageWeights(dense1D shares)
        {
            double total = 0.0;
            for (uint k = 0; k < shares.size(); k++)
            {
                total += shares.getAt(k);
            }
            if (shares.size() == 0 || total <= 0.0)
            {
                return;
            }
            weights = new double[shares.size()];
            for (uint k = 0; k < shares.size(); k++)
            {
                weights[k] = shares.getAt(k) / total;
            }
        }

        /// <summary>Moves to the start of the given stage.</summary>
        public void ResetTo(int stageIndex)
        {
            stage = Math.Max(0, Math.Min(stageIndex, weights.Length - 1));
            steps = 1u;
            done = 0.0;
        }

        /// <summary>Moves to the end of the clock.</summary>
        public void Reset()
        {
            stage = weights.Length - 1;
            steps = 1u;
            done = 1.0;
        }

        /// <summary>Splits the current stage into the given number of steps, none done yet.</summary>
        public void SetStep(uint count)
        {
            steps = Math.Max(count, 1u);
            done = 0.0;
        }

        /// <summary>Sets the number of steps done in the current stage.</summary>
        public void Advance(uint step)
        {
            done = Math.Min(step, steps);
        }

        public void AdvanceBy(uint count)
        {
            done = Math.Min(done + count, steps);
        }

        /// <summary>The overall progress, from 0 to 1.</summary>
        public double GetValue()
        {
            return start + range * (StageStart() + weights[stage] * done / steps);
        }

        /// <summary>A child clock over share of what is left of the current stage, in steps steps.</summary>
        public ProgressTracker Fork(double share, uint count)
        {
            double left = weights[stage] * (1.0 - done / steps);
            var child = new ProgressTracker(1u, GetValue(), range * left * Math.Max(0.0, Math.Min(share, 1.0)));
            child.SetStep(count);
            return child;
        }

        /// <summary>A child clock over the next step of the current stage, in steps steps.</summary>
        public ProgressTracker Fork(int count)
        {
            var child = new ProgressTracker(1u, GetValue(), range * weights[stage] / steps);
            child.SetStep((uint)Math.Max(count, 1));
            return child;
        }

        private double StageStart()
        {
            double sum = 0.0;
            for (int k = 0; k < stage; k++)
            {
                sum += weights[k];
            }
            return sum;
        }
    }
}

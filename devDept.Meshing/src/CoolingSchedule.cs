// Own code written for the missing type CoolingSchedule: the factor by which MeshOptimizer lowers
// the score bound of a shell as the shell grows. Set(1, 0) is neutral (factor 1 for every size).
using System;

namespace devDept.Meshing
{
    internal sealed class CoolingSchedule
    {
        private double factor;
        private uint delay;

        public CoolingSchedule(double factor, uint delay)
        {
            Set(factor, delay);
        }

        public void Set(double factor, uint delay)
        {
            this.factor = factor;
            this.delay = delay;
        }

        /// <summary>factor^(count - delay) once count passes delay, else 1.</summary>
        public double FactorFor(uint count)
        {
            return count > delay ? Math.Pow(factor, count - delay) : 1.0;
        }
    }
}

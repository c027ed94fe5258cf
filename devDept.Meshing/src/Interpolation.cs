// Own code written for the missing base class Interpolation of SegmentMath: the metric length of a
// segment whose target size goes from h0 at its start to h1 at its end (the number of elements of
// that size it holds), and its inverse. The size varies linearly along the segment, or
// geometrically when asked; equal sizes h give length / h. A size of 0 or less gives
// double.MaxValue.
using System;

namespace devDept.Meshing
{
    internal class Interpolation
    {
        /// <summary>Metric length of a segment of the given length.</summary>
        public static double MetricLength(double length, double h0, double h1, bool geometric)
        {
            if (h0 <= 0.0 || h1 <= 0.0)
            {
                return double.MaxValue;
            }
            if (Math.Abs(h1 - h0) <= 1e-12 * Math.Max(h0, h1))
            {
                return length / h0;
            }
            double log = Math.Log(h1 / h0);
            return geometric ? length * (1.0 / h0 - 1.0 / h1) / log : length * log / (h1 - h0);
        }

        /// <summary>Metric length of a unit segment.</summary>
        public static double MetricLength(double h0, double h1)
        {
            return MetricLength(1.0, h0, h1, false);
        }

        /// <summary>The metric length rounded to a whole number of steps, a multiple of factor.</summary>
        public static uint StepCount(double length, uint factor)
        {
            if (factor == 0u || length >= uint.MaxValue)
            {
                return uint.MaxValue;
            }
            return factor * (uint)Math.Round(length / factor);
        }

        /// <summary>The size at parameter t (0 at the start, 1 at the end).</summary>
        public static double SizeAt(double t, double h0, double h1)
        {
            return h0 + t * (h1 - h0);
        }

        /// <summary>
        /// The parameter t at which the metric length from the start is the given fraction of the
        /// whole: the inverse of MetricLength for a linear size.
        /// </summary>
        public static double ParameterAt(double fraction, double h0, double h1)
        {
            if (h0 <= 0.0 || h1 <= 0.0 || Math.Abs(h1 - h0) <= 1e-12 * Math.Max(h0, h1))
            {
                return fraction;
            }
            double h = h0 * Math.Pow(h1 / h0, fraction);
            return (h - h0) / (h1 - h0);
        }
    }
}

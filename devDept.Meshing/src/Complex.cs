// Own code written for the missing type Complex. Despite its name it is no complex number: every
// caller uses it as the size metric of one node, the target edge length h there, read back with a
// cast to double and stored in ElementSet (a dense1D of sizes). A size of double.MaxValue marks
// an infinite metric (a node that is not sized), 0 a metric that was never set.
using System;

namespace devDept.Meshing
{
    public sealed class Complex
    {
        private double size;

        public Complex()
        {
        }

        public Complex(double size)
        {
            this.size = size;
        }

        public static explicit operator double(Complex metric)
        {
            return metric.size;
        }

        public double Size()
        {
            return size;
        }

        public Complex Set(double value)
        {
            size = value;
            return this;
        }

        public void CopyFrom(Complex other)
        {
            size = other.size;
        }

        /// <summary>Writes the size into every axis of the extent.</summary>
        public void FillExtent(double[] extent)
        {
            for (int k = 0; k < extent.Length; k++)
            {
                extent[k] = size;
            }
        }

        /// <summary>True for a positive, finite size.</summary>
        public bool IsSet()
        {
            return size > 0.0 && size < double.MaxValue;
        }

        public bool IsInfinite()
        {
            return size >= double.MaxValue;
        }

        /// <summary>The larger of two sizes over the smaller; 1 for equal sizes.</summary>
        public static double MaxRatio(double first, double second)
        {
            double low = Math.Min(first, second);
            double high = Math.Max(first, second);
            return low > 0.0 ? high / low : double.MaxValue;
        }

        // How the kernel combines metrics is not in the sources. For an isotropic size the
        // plainest combination consistent with the callers is used: a weighted sum of the sizes,
        // true when the result is a set size. With three weights for four sizes (barycentric
        // coordinates of a tetrahedron) the fourth weight is 1 less the other three.

        public static bool Blend(double[] weights, Complex first, Complex second, Complex third, Complex result)
        {
            return Store(result, weights[0] * first.size + weights[1] * second.size + weights[2] * third.size);
        }

        public static bool Blend(double[] weights, Complex first, Complex second, Complex third, Complex fourth, Complex result)
        {
            return Store(result, Combine(weights, first, second, third, fourth));
        }

        public static bool Reduce(double[] weights, Complex first, Complex second, Complex third, Complex fourth, Complex result)
        {
            return Store(result, Combine(weights, first, second, third, fourth));
        }

        public static bool InterpolateBarycentric(double[] weights, Complex first, Complex second, Complex third, Complex fourth, Complex result)
        {
            return Store(result, Combine(weights, first, second, third, fourth));
        }

        public static bool InterpolateGeneral(double[] weights, Complex first, Complex second, Complex third, Complex fourth, Complex result)
        {
            return Store(result, Combine(weights, first, second, third, fourth));
        }

        /// <summary>The size at parameter t on the way from first (t = 0) to second (t = 1).</summary>
        public static bool Blend(double t, Complex first, Complex second, Complex result)
        {
            return Store(result, (1.0 - t) * first.size + t * second.size);
        }

        /// <summary>Keeps the larger of the two sizes in result.</summary>
        public static bool Blend(Complex first, Complex second, Complex result)
        {
            return Store(result, Math.Max(first.size, second.size));
        }

        /// <summary>Keeps the smaller of the two sizes in result.</summary>
        public static bool Reduce(Complex first, Complex second, Complex result)
        {
            return Store(result, Math.Min(first.size, second.size));
        }

        private static double Combine(double[] weights, Complex first, Complex second, Complex third, Complex fourth)
        {
            double last = weights.Length > 3 ? weights[3] : 1.0 - weights[0] - weights[1] - weights[2];
            return weights[0] * first.size + weights[1] * second.size + weights[2] * third.size + last * fourth.size;
        }

        private static bool Store(Complex result, double value)
        {
            result.size = value;
            return result.IsSet();
        }
    }
}

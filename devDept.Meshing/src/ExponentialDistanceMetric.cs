/*
 * Measures how two mesh elements differ in size relative to the distance between their points.
 * Each Measure overload builds the column difference of two points into a buffer of cellCount
 * entries and reads the elements' Complex values from the ElementSet. Two overloads pass these to
 * ComputeDivergence. The directional overload instead compares the element sizes and scores the
 * pair with ComputeMetricValue.
 */
using devDept.Meshing;
internal sealed class ExponentialDistanceMetric
    : DistanceMetric
{
    /// <summary>
    /// Length of every difference buffer, read once from SegmentMath at construction.
    /// </summary>
    private uint cellCount;


    public ExponentialDistanceMetric(SegmentMath segmentMath)
    {
        cellCount = segmentMath.CellCount;
    }


    public double ComputeDivergence(Complex first, Complex second, double[] difference, ref double span)
    {
        double firstRatio = 0d;
        double secondRatio = 0d;
        double ratio;
        double result = 0d;
        span = SegmentMath.ComputeWithRatios(difference, (double)first, (double)second, false, ref firstRatio, ref secondRatio);
        // A span this small means the points coincide: the same Complex object scores 0, and
        // distinct objects score MaxValue. A span of MaxValue or more skips both branches and
        // returns 0.
        if (span < 1e-12)
        {
            result = ReferenceEquals(first, second) ? 0d : double.MaxValue;
        }
        else if (span < double.MaxValue)
        {
            double inverseSpan = 1d / span;
            // Dividing the larger ratio by the smaller gives a ratio of at least 1, so its log is
            // not negative when both ratios are positive.
            if (firstRatio > secondRatio)
            {
                ratio = firstRatio / secondRatio;
            }
            else
            {
                ratio = secondRatio / firstRatio;
            }
            // result is ratio^(1/span) - 1, computed through log and exp: ratio 4 with span 2
            // gives 2 - 1 = 1. Exponents of 700 or more are capped at MaxValue because Math.Exp
            // overflows to infinity a little above 709.
            result = inverseSpan * System.Math.Log(ratio);
            if (result < 700d)
            {
                result = System.Math.Exp(result) - 1d;
            }
            else
            {
                result = double.MaxValue;
            }
        }
        return result;
    }


    public double ComputeDivergenceValue(Complex first, Complex second, double[] difference)
    {
        double span = 0d;
        return this.ComputeDivergence(first, second, difference, ref span);
    }


    public override double Measure(devDept.Meshing.dense2D points, ElementSet elements, uint first, uint second)
    {
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
        double[] difference = new double[(int)cellCount];
        VectorKernels.DifferenceRange(points.data_col(second), points, points.data_col(first), points, 0, difference, cellCount);
        elements.ReadAt(first, firstValue);
        elements.ReadAt(second, secondValue);
        return this.ComputeDivergenceValue(firstValue, secondValue, difference);
    }


    public override double Measure(devDept.Meshing.dense2D points, ElementSet elements, uint first, uint second, Complex firstValue)
    {
        Complex secondValue = new Complex();
        double[] difference = new double[(int)cellCount];
        VectorKernels.DifferenceRange(points.data_col(second), points, points.data_col(first), points, 0, difference, cellCount);
        elements.ReadAt(second, secondValue);
        return this.ComputeDivergenceValue(firstValue, secondValue, difference);
    }


    public override void Measure(devDept.Meshing.dense2D points, ElementSet elements, uint first, uint second, double growth, ref int direction, ref double quality)
    {
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
        double[] difference = new double[(int)cellCount];
        elements.ReadAt(first, firstValue);
        elements.ReadAt(second, secondValue);
        VectorKernels.DifferenceRange(points.data_col(second), points, points.data_col(first), points, 0, difference,
              cellCount);
        double firstSize, secondSize;
        // The value returned by NormalizeArray is used as the distance between the two points.
        double length = VectorKernels2.NormalizeArray(difference);
        firstSize = firstValue.Size();
        secondSize = secondValue.Size();
        // Direction is +1 when the second element is larger and -1 otherwise, including equal
        // sizes.
        if (secondSize > firstSize)
        {
            direction = 1;
        }
        else
        {
            direction = -1;
        }
        quality = ComputeMetricValue(firstSize, secondSize, length, growth);
    }


    /// <summary>
    /// The score is 1 - ln(growth + 1) * length / |secondSize - firstSize|, clamped at 0; equal
    /// sizes give 0. Example: growth 1, length 1 and sizes 1 and 3 give 1 - 0.693 * 0.5 ≈ 0.65.
    /// </summary>
    public static double ComputeMetricValue(double firstSize, double secondSize, double length, double growth)
    {
        double sizeDifference = System.Math.Abs(secondSize - firstSize);
        double result = 0d;
        if (sizeDifference > 0d)
        {
            result = 1d - System.Math.Log(growth + 1d) * (length / sizeDifference);
            result = System.Math.Max(0d, result);
        }
        return result;
    }
}

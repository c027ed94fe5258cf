/*
 * Measures and subdivides segments and polylines using a length metric that depends on a size at
 * each end. The static helpers turn a Euclidean distance or norm into that metric length through
 * Interpolation.MetricLength. ComputeAdaptiveBreaks sums metric lengths along an index path and
 * picks a step count from the total. It then places interior break points at equal metric spacing,
 * interpolating each point, size and optional parameter within its segment. FillPartitions does
 * the same for a single segment whose length is given. CellCount sets how many coordinates are
 * copied and interpolated per point.
 */
using System;

namespace devDept.Meshing {

internal sealed class SegmentMath : Interpolation {
    public uint CellCount;
    public static uint SharedCellCount;
    public SegmentMath(uint cellCount) {
        CellCount = cellCount;
        // The constructor also overwrites the static SharedCellCount, so the last instance built
        // sets the point width that readers of SharedCellCount use.
        SharedCellCount = CellCount;
        }
    public static double ComputeDistance(double[] first, double[] second, double startValue, double endValue, bool option) {
        return ComputeValue(VectorKernels.Distance(first, second), startValue, endValue, option);
        }
    public static double ComputeSpan(double[] vector, double startValue, double endValue, bool option) {
        return ComputeValue(VectorKernels2.NormArray(vector), startValue, endValue, option);
        }
    public static double ComputeValue(double length, double startValue, double endValue, bool option) {
        return Interpolation.MetricLength(length, startValue, endValue, option);
        }
    public static double ComputeMeasure(double[] first, double[] second, double startValue, double endValue, bool option) {
        return ComputeDistance(first, second, startValue, endValue, option);
        }
    /// <summary>
    /// Also returns the norm divided by each end size, e.g. norm 2 with sizes 0.5 and 4 gives
    /// ratios 4 and 0.5; a zero size yields an infinite or NaN ratio, since double division does
    /// not throw.
    /// </summary>
    public static double ComputeWithRatios(double[] vector, double startValue, double endValue, bool option, ref double startRatio, 
                             ref double endRatio) {
        double norm = VectorKernels2.NormArray(vector);
        startRatio = norm / startValue;
        endRatio = norm / endValue;
        return ComputeValue(norm, startValue, endValue, option); }
    /// <summary>
    /// Passes the same value as both arguments of the two-argument MetricLength overload.
    /// </summary>
    public static double ComputeFromScalar(Complex value) {
        return Interpolation.MetricLength((double)value, (double)value);
        }
    public double ComputeFromPair(Complex first, Complex second) {
        return Interpolation.MetricLength((double)first, (double)second);
        }
    public double ComputeAdaptiveBreaks(devDept.Meshing.dense2D points, dense1D_uint indices, 
         devDept.Meshing.dense1D parameters,
         ElementSet sizes, 
         double minLength, bool closed, uint minSteps, uint maxSteps, dense2D outPoints, 
         ElementSet outSizes, 
         devDept.Meshing.dense1D outParameters) {
        uint steps, index;
        devDept.Meshing.dense1D cumulative;
        uint cursor;
        double totalLength;
        uint segment;
        double startSize,
               endSize, ratio, distance, t;
        uint firstNode, 
             secondNode;
        uint count = indices.size();
        double[] buffer, firstPoint, secondPoint;
        uint factor = (closed ? (uint)(2) : (uint)(1));
        totalLength = 0.0D;
        buffer = new double[CellCount];
        cumulative = new devDept.Meshing.dense1D();
        outPoints.clear();
        outSizes.clear();
        outParameters.clear();
        // cumulative[i] holds the metric length from the first index to index i, starting at 0, so
        // segment lengths 3, 4, 3 give 0, 3, 7, 10.
        cumulative.reserve(count, 1U);
        cumulative.push_back(0.0D);
        for (index = 0U; index < count - 1U; index++) {
            firstNode = Convert.ToUInt32(indices[index]);
            secondNode = Convert.ToUInt32(indices[index + 1]);
            startSize = sizes[index];
            endSize = sizes[index + 1];

            // Columns of points are copied into fresh CellCount-long arrays so the distance
            // kernels work on plain vectors.
            uint firstColumn = points.data_col(firstNode);
            firstPoint = new double[CellCount];
            VectorKernels.copy_n(firstColumn, points, 0U, firstPoint, CellCount);

            uint secondColumn = points.data_col(Convert.ToUInt32(secondNode));
            secondPoint = new double[CellCount];
            VectorKernels.copy_n(secondColumn, points, 0U, secondPoint, CellCount);
            
            distance = ComputeMeasure(firstPoint, secondPoint, startSize, endSize, false);
            totalLength += distance;
            cumulative.push_back(totalLength);
        }
        // The step count is raised to at least 1 and minSteps, then capped by maxSteps, so
        // maxSteps wins when the two conflict. A closed path is then made even, which can put it
        // one above maxSteps.
        steps = Interpolation.StepCount(totalLength, factor);
        steps = System.Math.Max(steps, 1U);
        steps = System.Math.Max(steps, minSteps);
        steps = System.Math.Min(steps, maxSteps);

        if (closed && ((steps & 1U) != 0U)) {
            steps++;
        }
        // A path shorter than minLength, or one that needs a single step, gets no breaks: the
        // outputs stay cleared and the total length is still returned.
        if (totalLength < minLength || steps == 1U) {
            return totalLength;
        }
        double size;
        // steps segments need steps - 1 interior points, e.g. a total of 10 with 4 steps gives
        // stepLength 2.5 and breaks at 2.5, 5 and 7.5.
        double stepLength = totalLength / steps;
        steps--;
        // If any reservation fails, the method returns 0 instead of the length.
        if (!outPoints.reserve(CellCount, steps, 1U) || !outSizes.reserve(steps, 1U) || !outParameters.reserve(steps, 1U)) {
            return 0.0D;
        }
        cursor = cumulative.begin() + 1U;
        for (index = 0U; index < steps; index++) {
            distance = (index + 1U) * stepLength;
            // The targets grow with index, so cursor only moves forward and stops at the first
            // cumulative entry at or past the target. With 0, 3, 7, 10 and target 5 it stops at 7,
            // giving segment 1 and ratio (5 - 3) / (7 - 3) = 0.5.
            for (; cumulative.getAt(cursor) < distance; cursor++) ;
            segment = cursor - cumulative.begin() - 1U;
            firstNode = Convert.ToUInt32(indices[segment]);
            secondNode = Convert.ToUInt32(indices[segment + 1]);
            startSize = sizes[segment];
            endSize = sizes[segment + 1];
            ratio = 0.0D;
            // A zero-length segment keeps ratio 0, which avoids dividing by zero.
            if (cumulative.getAt(cursor) > cumulative.getAt(cursor - 1U)) {
                ratio = (distance - cumulative.getAt(cursor - 1U)) / (cumulative.getAt(cursor) - cumulative.getAt(cursor - 1U));
            }
            // ratio is a fraction of metric length; ParameterAt turns it into the interpolation
            // parameter t for the end sizes, and the point, size and optional parameter are all
            // taken at t.
            t = Interpolation.ParameterAt(ratio, startSize, endSize);
            size = Interpolation.SizeAt(t, startSize, endSize);
            outSizes.push_back(size);

            VectorKernels.InterpolateRange(t, points.data_col(firstNode), points, points.data_col(secondNode), points, 0U, buffer, CellCount);
            HouseholderOps.AppendColumn(buffer, outPoints);

            // Parameters are interpolated linearly in t only when they are supplied; otherwise
            // outParameters stays empty.
            if (!parameters.empty()) {
                ratio = parameters[segment] + (t * (parameters[segment + 1] - parameters[segment]));
                outParameters.push_back(ratio);            }
        }
        return totalLength;
    }
    public void FillPartitions(double[] start, double[] end, double startValue, double endValue, double length, bool closed, 
         uint minSteps, uint maxSteps, dense2D outPoints, ElementSet outSizes) {
        uint steps, index;
        double[] point;
        uint factor = (closed ? (uint)(2) : (uint)(1));
        point = new double[CellCount];
        outPoints.clear();
        outSizes.clear();
        steps = Interpolation.StepCount(length, factor);
        steps = System.Math.Max(steps, 1U);
        steps = System.Math.Max(steps, minSteps);
        steps = System.Math.Min(steps, maxSteps);
        if (closed && ((steps & 1U) != 0U)) {
            steps++;
        }
        // Unlike ComputeAdaptiveBreaks, there is no minLength check here. A single step leaves no
        // interior points, and a failed reservation returns with the outputs cleared.
        steps--;
        if (!outPoints.reserve(CellCount, steps, 1U) || !outSizes.reserve(steps, 1U)) {
            return;
        }
        double size;
        // After the decrement, 1 / (steps + 1) is one over the original step count, so 4 steps
        // give points at fractions 0.25, 0.5 and 0.75 before ParameterAt maps them.
        double stepFraction = 1.0D / (steps + 1U);
        for (index = 0U; index < steps; index++) {
            double t = Interpolation.ParameterAt((index + 1U) * stepFraction, startValue, endValue);
            size = Interpolation.SizeAt(t, startValue, endValue);
            outSizes.push_back(size);

            VectorKernels.Interpolate(t, start, end, point);
            HouseholderOps.AppendColumn(point, outPoints);

        }
    }
    /// <summary>
    /// Gives the point and size at a metric fraction of the segment from start to end, and always
    /// returns true.
    /// </summary>
    public bool ComputeWithSplit(double[] start, double[] end, 
         double startValue, double endValue, 
         double fraction, 
         double[]                    result, 
         ref double size) {
        double[] difference = new double[CellCount];
        VectorKernels.Difference(end, start, difference);
        double t = Interpolation.ParameterAt(fraction, (double)new Complex(startValue), (double)new Complex(endValue));
        size = Interpolation.SizeAt(t, startValue, endValue);
        VectorKernels.Interpolate(t, start, end, result);
        return true;
    }
}
}

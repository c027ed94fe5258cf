/*
 * Provides two size measures over a mesh. RatioDistanceMetric scores a pair of points from the
 * difference of their coordinates and the values stored for them in an ElementSet, either through
 * SegmentMath.ComputeWithRatios or through a thresholded size-difference score. ArcWeightEstimator
 * estimates a total count for the colored elements of a TetrameshMesher. It gives each element a
 * size from mesher.Metrics, optionally blended toward a size field, then raises sizes until the
 * checked neighbour pairs keep their size-per-volume ratio within 1.5, and sums the result.
 */
using devDept.Meshing;

/// <summary>
/// Distance metric based on the ratio of the values at the two ends of a segment.
/// </summary>
internal sealed class RatioDistanceMetric : DistanceMetric
{
    private SegmentMath segmentMath;

    public RatioDistanceMetric(SegmentMath segmentMath)
    {
        this.segmentMath = segmentMath;
    }

    /// <summary>
    /// Vector length for the thresholded Measure overload, read from SegmentMath.SharedCellCount
    /// when the type initializes; the other overloads use elements.tolerance.
    /// </summary>
    public static uint DefaultLength = SegmentMath.SharedCellCount;

    /// <summary>
    /// evaluate the ratio for positions A, B and direction N
    /// </summary>
    public double ComputeRatio(Complex first, Complex second, double[] direction, double value)
    {
        double firstRatio = 0.0;
        double secondRatio = 0.0;
        double result = 0.0;
        value = SegmentMath.ComputeWithRatios(direction, (double)first, (double)second, false, ref firstRatio, ref secondRatio);
        if (0.0 == value)
        {
            result = ReferenceEquals(first, second) ? 0.0 : double.MaxValue;
        }
        else if (value < double.MaxValue)
        {
            result = System.Math.Abs(firstRatio - secondRatio) / (firstRatio * secondRatio);
        }
        return result;
    }

    public double ComputeRatioDefault(Complex first, Complex second, double[] direction) { return ComputeRatio(first, second, direction, 0.0); }

    public override double Measure(dense2D coordinates, ElementSet elements, uint first, uint second)
    {
        Complex A = new Complex();
        Complex B = new Complex();
        double[] N = new double[elements.tolerance];
        // N gets elements.tolerance entries from the two point columns.
        VectorKernels.DifferenceRange(coordinates.data_col(second), coordinates, coordinates.data_col(first), coordinates, 0, N, elements.tolerance);
        elements.ReadAt(first, A);
        elements.ReadAt(second, B);
        return ComputeRatioDefault(A, B, N);
    }

    // Same as the overload above with the first end's size given, as ExponentialDistanceMetric does.
    public override double Measure(dense2D coordinates, ElementSet elements, uint first, uint second, Complex A)
    {
        Complex B = new Complex();
        double[] N = new double[elements.tolerance];
        VectorKernels.DifferenceRange(coordinates.data_col(second), coordinates, coordinates.data_col(first), coordinates, 0, N, elements.tolerance);
        // Only the second end's value is read; A comes from the caller.
        elements.ReadAt(second, B);
        return ComputeRatioDefault(A, B, N);
    }

    /// <summary>
    /// direction is +1 when the second end's size is larger and -1 otherwise, ties included. result
    /// comes from ComputeSafeRatio with K, the value NormalizeArray returns for N.
    /// </summary>
    public override void Measure(dense2D coordinates, ElementSet elements, uint first, uint second,
                    double threshold, ref int direction, ref double result)
    {
        Complex firstValue = new Complex();
        Complex secondValue = new Complex();
        double[] N = new double[DefaultLength];
        VectorKernels.DifferenceRange(coordinates.data_col(second), coordinates,
                       coordinates.data_col(first), coordinates,
                       0,
                       N, DefaultLength);
        elements.ReadAt(first, firstValue);
        elements.ReadAt(second, secondValue);
        double A, B;
        double K = VectorKernels2.NormalizeArray(N);
        A = firstValue.Size();
        B = secondValue.Size();
        direction = B > A ? 1 : -1;
        result = ComputeSafeRatio(A, B, K, threshold);
    }

    /// <summary>
    /// Scores how far the size change along a segment exceeds the threshold. With sizes 1 and 3,
    /// length 4 and threshold 0.25, the score is 1 - 0.25 * 4 / 2 = 0.5, while threshold 0.5 gives
    /// 0. A difference at or below 1e-12 times the length returns 0 rather than dividing by a
    /// near-zero value.
    /// </summary>
    public double ComputeSafeRatio(double first, double second, double length, double threshold)
    {
        double difference = System.Math.Abs(second - first);
        double result = 0.0;
        if (difference > 1e-12 * length)
        {
            result = 1.0 - threshold * (length / difference);
            result = System.Math.Max(0.0, result);
        }

        return result;
    }
}

internal sealed class ArcWeightEstimator
{
    private readonly TetrameshMesher mesher;
    public ArcWeightEstimator(TetrameshMesher mesher)
    {
        this.mesher = mesher;
    }

    /// <summary>
    /// count gets the rounded sum of per-element sizes, or 0 when no element is colored. Uncolored
    /// elements keep size 0, which SmoothGradation treats as absent.
    /// </summary>
    public int EstimateCount(double growth, Complex sizeField, ref uint count)
    {
        double currentSize, targetSize;
        uint element;
        double weight;
        dense1D sizes;
        uint elementCount = mesher.Connectivity.cols();
        uint coloredCount = mesher.CountColoredElements();
        // The size field is used only when growth is positive and finite and sizeField is set.
        bool useSizeField = (growth > 0 && growth < double.MaxValue && sizeField.IsSet());
        uint column;
        MeshConfig config = new MeshConfig();
        sizes = new dense1D();
        double logScale = 0.0;
        count = 0;
        if (coloredCount == 0)
        {
            return 0;
        }

        if (!sizes.resize(elementCount, 0.0))
        {
            return -199;
        }

        if (useSizeField)
        {
            // logScale = 1 / ln(growth + 1); growth 1 gives about 1.4427.
            logScale = 1.0 / System.Math.Log(growth + 1.0);
        }
        // for each element evaluate new segmentation
        for (element = 0; element < elementCount; element++)
        {
            if (mesher.IsElementColored(element))
            {
                column = mesher.Connectivity.data_col(element);
                currentSize = config.ElementCount(mesher.Points, mesher.Metrics, column, mesher.Connectivity);
                if (useSizeField)
                {
                    targetSize = config.ElementCount(mesher.Points, sizeField, column, mesher.Connectivity);
                    targetSize = System.Math.Max(targetSize, 1.0);
                    weight = 0;
                    if (targetSize > 0 && currentSize > 0)
                    {
                        // With growth 1, current 2 and target 8, weight = ln(4) * 1.4427 = 2, then
                        // 2 / (2 + 2) = 0.5, so the size becomes 8 + 0.5 * (2 - 8) = 5. A larger
                        // mismatch keeps more of the current size.
                        weight = System.Math.Abs(System.Math.Log(targetSize / currentSize)) * logScale;
                    }

                    if (weight + currentSize != 0) weight /= weight + currentSize;
                    currentSize = targetSize + weight * (currentSize - targetSize);
                }

                // Each colored element counts at least 1.
                currentSize = System.Math.Max(currentSize, 1.0);
                double size = currentSize;
                sizes.insert(element, size);
            }
        }

        // candidates have been inserted, now set a nearly minimal gradation
        this.SmoothGradation(1.5, sizes);

        // find the minimal segmentation
        double total = VectorKernels2.SumDense(sizes);
        // Convert.ToUInt32 rounds to the nearest integer with ties to even, and throws
        // OverflowException for a sum outside the uint range.
        count = System.Convert.ToUInt32(total);

        return 0;
    }

    /// <summary>
    /// Raises sizes so that the checked neighbour pairs keep their size-per-ElementVolume ratio
    /// within limit. Each candidate pairs a denser reference with the element to raise, and
    /// candidates are taken first in, first out. Sizes only grow, and a raise can queue the raised
    /// element's other neighbours.
    /// </summary>
    private void SmoothGradation(double limit, dense1D sizes)
    {
        double ratio;
        uint element, neighbor;
        System.Collections.Generic.List<System.Tuple<double, System.UInt32[]>> candidates;
        double neighborSize, elementSize;
        uint neighborColumn;
        MeshConfig config;
        double neighborMeasure;
        uint other;
        double elementMeasure;
        uint side, otherSide, elementColumn;
        double requiredSize;
        System.UInt32[] pair;
        uint boundaryCount;
        uint elementCount = mesher.Connectivity.cols();
        config = new MeshConfig();
        candidates = new System.Collections.Generic.List<System.Tuple<double, uint[]>>();
        ratio = 0;
        pair = new System.UInt32[2];
        boundaryCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);

        // create initial candidates
        for (element = 0; element < elementCount; element++)
        {
            elementSize = sizes.getAt(element);
            if (0 != elementSize)
            {
                elementColumn = mesher.Connectivity.data_col(element);
                elementMeasure = config.ElementVolume(mesher.Points, elementColumn, mesher.Connectivity);
                for (side = 0; side < boundaryCount; side++)
                {
                    neighbor = mesher.Neighbors.functorMethod(side, element);
                    // Only neighbours at or below the element's index are checked, so each
                    // adjacent pair is seen once; a missing neighbour, uint.MaxValue, fails this
                    // test too.
                    if (neighbor <= element)
                    {
                        neighborSize = sizes.getAt(neighbor);
                        if (0 != neighborSize)
                        {
                            neighborColumn = mesher.Connectivity.data_col(neighbor);
                            neighborMeasure = config.ElementVolume(mesher.Points, neighborColumn, mesher.Connectivity);
                            // ratio = (elementSize / elementMeasure) / (neighborSize /
                            // neighborMeasure), clamped to float.MaxValue. Whichever way exceeds
                            // limit queues the denser element first and the sparser one second.
                            ratio = ComputeSizeRatio(elementSize, elementMeasure, neighborSize, neighborMeasure);
                            ratio = System.Math.Min(ratio, float.MaxValue);
                            if (ratio > limit)
                            {
                                uint firstIndex = element;
                                uint secondIndex = neighbor;
                                candidates.Add(System.Tuple.Create(ratio, new uint[] { firstIndex, secondIndex }));
                            }

                            ratio = 1 / ratio;
                            if (ratio > limit)
                            {
                                uint firstIndex = element;
                                uint secondIndex = neighbor;
                                candidates.Add(System.Tuple.Create(ratio, new uint[] { secondIndex, firstIndex }));
                            }
                        }
                    }
                }
            }
        }

        // search right candidate to satisfy criteria
        while (candidates.Count > 0)
        {
            ratio = candidates[0].Item1;
            pair = candidates[0].Item2;
            candidates.RemoveAt(0);
            // The second entry is the element to raise and the first is the denser reference.
            element = pair[1];
            neighbor = pair[0];

            elementColumn = mesher.Connectivity.data_col(element);
            neighborColumn = mesher.Connectivity.data_col(neighbor);
            elementMeasure = config.ElementVolume(mesher.Points, elementColumn, mesher.Connectivity);
            neighborMeasure = config.ElementVolume(mesher.Points, neighborColumn, mesher.Connectivity);
            elementSize = sizes.getAt(element);
            neighborSize = sizes.getAt(neighbor);
            // The raised size brings the density to the reference's divided by limit: with equal
            // volumes, limit 1.5 and sizes 6 and 2, the 2 becomes 4. The relative tolerance skips
            // entries already satisfied, including ones made stale by earlier raises.
            requiredSize = neighborSize * (elementMeasure / neighborMeasure) / limit;
            if (elementSize >= requiredSize * 1.000000000001) continue;
            double newSize = requiredSize;
            sizes.insert(element, newSize);
            elementSize = requiredSize;
            for (otherSide = 0; otherSide < boundaryCount; otherSide++)
            {
                other = mesher.Neighbors.functorMethod(otherSide, element);
                // Neighbours other than the reference are rechecked, and only for being too sparse
                // next to the raised element.
                if (other == uint.MaxValue || other == neighbor) continue;
                neighborSize = sizes.getAt(other);
                if (0 == neighborSize) continue;
                neighborColumn = mesher.Connectivity.data_col(other);
                neighborMeasure = config.ElementVolume(mesher.Points, neighborColumn, mesher.Connectivity);
                ratio = ComputeSizeRatio(elementSize, elementMeasure, neighborSize, neighborMeasure);
                ratio = System.Math.Min(ratio, float.MaxValue);
                if (ratio > limit)
                {
                    uint firstIndex = element;
                    uint secondIndex = other;
                    candidates.Add(System.Tuple.Create(ratio, new uint[] { firstIndex, secondIndex }));
                }
            }
        }
    }

    /// <summary>
    /// Size per measure of the first divided by size per measure of the second.
    /// </summary>
    private static double ComputeSizeRatio(double firstSize, double firstMeasure, double secondSize, double secondMeasure) { return firstSize * secondMeasure / (secondSize * firstMeasure); }
}

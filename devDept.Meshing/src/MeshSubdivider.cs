/*
 * Adds points to dense2D point sets, where each column is one point. New points are placed along a
 * direction, around a center and axis, or along a path of existing columns that is re-split
 * repeatedly; size bounds can also be set from curvature weights. New points go after the existing
 * columns and their column numbers are pushed into index lists. Functions return 0, a negative
 * argument code, or -199 when reserving space fails.
 */
using System;
using System.Linq;
using devDept.Meshing;

internal static class MeshSubdivider
{
  /// <summary>
  /// Adds count points starting from column along direction, and records column and then each new
  /// column number in indices. When count is 0 it is derived from the length of direction, the two
  /// sizes and the divisor (2 for closed runs), and it is at least 1.
  /// </summary>
  public static int AddSubdivisionPoints(dense2D points, uint column, double[] direction, double firstSize, double lastSize, uint count, bool closed, dense1D_uint indices)
  {
    double length;
    uint step;
    uint columns = points.cols();
    double t;
    uint nextColumn;
    double[] origin, current;

    uint divisor = (uint)(closed ? 2 : 1);
    length = VectorKernels2.NormArray(direction);
    nextColumn = columns;
    // The checks run in this order: direction must match the point dimension, column must exist,
    // and deriving count needs a nonzero direction and positive sizes.
    if (1L * points.rows() != direction.Length)
      return -1;
    if (column >= columns)
      return -2;
    if (count == 0U && length == 0.0)
      return -3;
    if (count == 0U && firstSize <= 0.0)
      return -4;
    if (count == 0U && lastSize <= 0.0)
      return -5;
    if (count == 0U)
    {
      length = Interpolation.cew(length, firstSize, lastSize, false);
      count = System.Convert.ToUInt32(Interpolation.cew(length, divisor));
      count = Math.Max(count, 1U);
    }
    // Space for count points and count+1 indices is reserved before any point or index is added.
    if (!points.reserve(points.rows(), columns + count, 1U))
      return -199;
    if (!indices.reserve(indices.size() + count + 1U, 1U))
      return -199;
    origin = new double[(int)points.seg(column).size()];
    current = new double[origin.Length];
    VectorKernels.CopyRange2(points.seg(column), origin);
    indices.push_back(column);
    // Without remapping, t = step/count, so count 4 gives 0.25, 0.5, 0.75 and 1. When both sizes
    // are positive, cex remaps t.
    double increment = 1.0 / count;
    for (step = 1U; step <= count; ++step)
    {
      VectorKernels.CopyRange(origin, current);
      t = step * increment;
      if (firstSize > 0.0 && lastSize > 0.0)
        t = Interpolation.cex(t, firstSize, lastSize);
      VectorKernels.ScaleRangeAdd(t, 0U, direction, 0U, current);
      HouseholderOps.bih(current, points);
      // New points are numbered consecutively from the old column count.
      indices.push_back(nextColumn++);
    }
    return 0;
  }

  /// <summary>
  /// Follows the scheme of AddSubdivisionPoints, but only for 3-row point sets. Each step feeds
  /// rotation with axis scaled by t and combines it with the radius from center to the start point.
  /// The argument codes are -1, -2, -3, -5 and -6.
  /// </summary>
  internal static int AddProjectedSubdivisions(
  dense2D points,
  uint column,
  double[] center,
  double[] axis,
  double firstSize,
  double lastSize,
  uint count,
  bool closed,
  dense1D_uint indices)
  {
    double length;
    double[] angleVector;
    uint step;
    uint columns = points.cols();
    double t;
    double[] radius, origin, current;

    uint divisor = closed ? Convert.ToUInt32(2) : Convert.ToUInt32(1);
    CoefficientHolder rotation = new CoefficientHolder();
    angleVector = new double[3];
    radius = new double[3];
    origin = new double[3];
    current = new double[3];
    uint nextColumn = columns;
    if (points.rows() != 3U)
      return -1;
    if (column >= columns)
      return -2;
    VectorKernels.DifferenceTriple(points.data_col(column), points, 0U, center, 0U, radius);
    // length comes from radius and axis, and is used only when count has to be derived.
    length = VectorKernels.AbsoluteCross(0U, radius, 0U, axis);
    if (count == 0U && length == 0.0)
      return -3;
    if (count == 0U && firstSize <= 0.0)
      return -5;
    if (count == 0U && lastSize <= 0.0)
      return -6;
    if (count == 0U)
    {
      length = Interpolation.cew(length, firstSize, lastSize, false);
      count = Convert.ToUInt32(Interpolation.cew(length, divisor));
      count = Math.Max(count, 1U);
    }
    if (!points.reserve(points.rows(), columns + count, 1U) || !indices.reserve(indices.size() + count + 1U, 1U))
      return -199;
    VectorKernels.CopyRange2(points.seg(column), origin);
    indices.push_back(column);
    double increment = 1.0 / count;
    for (step = 1U; step <= count; ++step)
    {
      VectorKernels.CopyRange(origin, current);
      t = step * increment;
      if (firstSize > 0.0 && lastSize > 0.0)
        t = Interpolation.cex(t, firstSize, lastSize);
      VectorKernels.ScaleInto(t, axis, angleVector);
      rotation.ajr(angleVector);
      // current is reset to center and then passed to bih together with rotation.ajl and radius.
      VectorKernels.CopyRange(center, current);
      HouseholderOps.bih(rotation.ajl, radius, current, 1);
      HouseholderOps.bih(current, points);
      uint added = nextColumn;
      indices.push_back(added);
      ++nextColumn;
    }
    return 0;
  }

  /// <summary>
  /// Writes a size bound for each vertex in indices. factor becomes sqrt(8 * -factor), so a
  /// negative factor is expected; BuildSplitSequence calls this only when scale &lt; 0. Example:
  /// factor -0.5 gives 2, and weight 4 then gives size 0.5, raised to minimumSize if that is
  /// larger. A non-positive weight gives double.MaxValue before clamping. The status of the weight
  /// computation is returned, and the loop runs regardless of it.
  /// </summary>
  internal static int ApplyCoordinateScaling(
  dense2D points,
  dense1D_uint indices,
  ElementSet sizes,
  double factor,
  double minimumSize)
  {
    uint count = indices.size();
    dense1D weights = new dense1D();
    Complex bounds = new Complex();

    int result = MeshHelpers.ComputeCurvatureWeights(points, indices, weights);
    factor = Math.Sqrt(8.0 * -factor);
    for (uint index = 0; index < count; ++index)
    {
      uint vertex = indices[index];
      double weight = weights.getAt(index);
      double size = double.MaxValue;
      if (weight > 0.0)
        size = factor / weight;
      size = Math.Max(size, minimumSize);
      // The vertex's entry is read into bounds, updated with 0 and size through abu, and written
      // back.
      sizes.aoq(vertex, bounds);
      bounds.abu(0.0, size);
      sizes.aoq(vertex, (double)bounds);
    }
    return result;
  }

  /// <summary>
  /// Re-splits a path of point columns. Local copies of the path's points, parameters and sizes go
  /// through ComputeAdaptiveBreaks in rounds, and each round keeps only the path endpoints plus the
  /// new points. Rounds stop when the local point count no longer shrinks, or when the new points
  /// plus one equal targetCount. The final new points are appended to points, and outIndices
  /// receives path.front(), the new global columns and path.back().
  /// </summary>
  internal static int BuildSplitSequence(
  dense2D points,
  dense1D_uint path,
  dense1D parameters,
  ElementSet sizes,
  bool constrained,
  uint targetCount,
  uint maxCount,
  double scale,
  double minimumSize,
  dense1D_uint outIndices,
  dense1D outParameters,
  ElementSet outSizes)
  {
    uint dimension = sizes.aoo;
    uint firstNew = points.cols();
    uint pathLength = path.size();
    dense2D localPoints = new dense2D();
    dense2D newPoints = new dense2D();
    SegmentMath localMath = new SegmentMath(dimension);
    SegmentMath newMath = new SegmentMath(dimension);
    ElementSet localSizes = new ElementSet(localMath);
    ElementSet newSizes = new ElementSet(newMath);
    double endSize = 0.0;
    dense1D localParameters = new dense1D();
    dense1D newParameters = new dense1D();
    dense1D_uint sequence = new dense1D_uint();
    dense1D_uint localIndices = new dense1D_uint();
    uint previousCount = uint.MaxValue;
    uint iteration = 0U;
    int result = 0;

    // The outputs are cleared first, so they hold only this path's result.
    outIndices.clear();
    outParameters.clear();
    outSizes.clear();
    AdjacencyOps.bvf(points, path, localPoints);
    // sequence is 0..pathLength-1, the local numbering of the path points.
    sequence.resize(pathLength);
    ArrayAlgorithms.FillSequentialRange(sequence, 0U, sequence.end());
    localIndices.copy(sequence);
    localParameters.copy(parameters);
    localSizes.copy(sizes);

    if (scale < 0.0)
      ApplyCoordinateScaling(localPoints, localIndices, localSizes, scale, minimumSize);
    Complex endBounds = new Complex();
    // The last path point's size is kept as endSize and added back after every round.
    localSizes.aoq(pathLength - 1U, endBounds);
    endSize = (double)endBounds;

    while (true)
    {
      outSizes.aop.ComputeAdaptiveBreaks(localPoints, localIndices, localParameters, localSizes, 0.0, constrained, targetCount, maxCount, newPoints, newSizes, newParameters);
      // Cutting back to the pathLength path columns drops the previous round's points before this
      // round's points are appended.
      localPoints.resize(dimension, pathLength);
      localPoints.push_back(newPoints);
      localIndices.clear();
      // The index list gets two extra entries. Its first and last entries are set to the endpoints
      // 0 and pathLength - 1, and the rest number the new local columns from pathLength on.
      localIndices.resize(newPoints.cols() + 2U);
      ArrayAlgorithms.FillSequentialRange(localIndices, pathLength - 1U, localIndices.end());
      localIndices.insert(0U, 0U);
      localIndices.insert(localIndices.end() - 1U, pathLength - 1U);
      // Parameters and sizes are rebuilt the same way: the first entry is kept, the new values
      // follow, and the path's last parameter or endSize ends the list.
      localParameters.resize(1U);
      localParameters.push_back(newParameters, true);
      localParameters.push_back(parameters.back());
      localSizes.aoq(1U);
      localSizes.aoq(newSizes);
      localSizes.push_back(endSize);
      // A two-point path has no interior points, so one round is enough.
      if (pathLength == 2U)
        break;
      // From the second round on, InterpolateAlongPath combines the original path numbering and
      // parameters with the new indices and parameters.
      if (iteration > 0U)
        MeshHelpers.InterpolateAlongPath(localPoints, sequence, parameters, localIndices, localParameters);
      // previousCount starts at uint.MaxValue, so the first round never stops on the count test.
      if (localPoints.cols() >= previousCount || newPoints.cols() + 1U == targetCount)
        break;
      previousCount = localPoints.cols();
      ++iteration;
    }
    points.push_back(newPoints);
    // Renumbers the list to global columns: new points start at firstNew, the column count on
    // entry, and the endpoints become the path's own columns.
    ArrayAlgorithms.FillSequentialRange(localIndices, firstNew - 1U, localIndices.end());
    localIndices.insert(localIndices.begin(), path.front());
    localIndices.insert(localIndices.end() - 1U, path.back());
    outIndices.push_back(localIndices, true);
    outParameters.push_back(localParameters, true);
    outSizes.aoq(localSizes);
    return result;
  }

  /// <summary>
  /// Forwards every argument to BuildSplitSequence and returns its status.
  /// </summary>
  internal static int BuildCheckedSplitSequence(
  dense2D points,
  dense1D_uint path,
  dense1D parameters,
  ElementSet sizes,
  bool constrained,
  uint targetCount,
  uint maxCount,
  double scale,
  double minimumSize,
  dense1D_uint outIndices,
  dense1D outParameters,
  ElementSet outSizes)
  {
    int num = BuildSplitSequence(points, path, parameters, sizes, constrained, targetCount, maxCount, scale, minimumSize, outIndices, outParameters, outSizes);
    return num;
  }
}

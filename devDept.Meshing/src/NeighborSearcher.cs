using System;
using devDept.Meshing;

/// <summary>
/// Distance-threshold neighbour queries in size-scaled metric space. The default threshold is 1/√2.
/// </summary>
internal sealed class NeighborSearcher
{

  private uint dimension;
  private double threshold;
  private double scale;
  private SegmentMath segmentMath;
  private dense1D_uint candidates = new dense1D_uint();

  private CandidateList neighbors = new CandidateList();

  public NeighborSearcher(SegmentMath segmentMath)
  {
    this.threshold = 0.7071067811865476;
    this.scale = 1.0;
    this.candidates.reserve(512U, 1U);
    this.segmentMath = segmentMath;
    this.dimension = this.segmentMath.CellCount;
  }

  public NeighborSearcher(double threshold, double scale, SegmentMath segmentMath)
  {
    this.threshold = threshold;
    this.scale = scale;
    this.candidates.reserve(512U, 1U);
    this.segmentMath = segmentMath;
    this.dimension = this.segmentMath.CellCount;
  }

  public void SetParameters(double threshold, double scale)
  {
    this.threshold = threshold;
    this.scale = scale;
  }

  public void CollectNeighbors(
    double[] center,
    Complex bounds,
    ElementSet sizes,
    CubeSearch tracker,
    CandidateList result)
  {
    dense2D grid = tracker.GetGrid();
    double[] point = new double[(int)SegmentMath.SharedCellCount];
    double distance;
    double[] lower = new double[(int)SegmentMath.SharedCellCount];
    double[] upper = new double[(int)SegmentMath.SharedCellCount];
    Complex vertexBounds = new Complex();
    uint index = 0;
    uint kept = 0;
    uint vertex = 0;
    result.clear();
    if (tracker.IsEmpty())
      return;
    ComputeSearchBox(center, bounds, lower, upper);
    this.candidates.clear();
    tracker.CollectRange(lower, upper, this.candidates.begin(), this.candidates);
    for (index = this.candidates.begin(); index != this.candidates.end(); ++index)
      result.push_back(new DistanceEntry(new Tuple<double, uint>(0.0, this.candidates.getAt(index))));
    // Candidates that pass are moved to the front in place. The final resize keeps only the kept
    // ones.
    index = kept = result.begin();
    for (; index != result.end(); ++index)
    {
      vertex = result[index].Pair.Item2;
      sizes.ReadAt(vertex, vertexBounds);
      if (!vertexBounds.IsInfinite())
      {
        VectorKernels.copy_n(grid.data_col(vertex), (dense1D)grid, 0U, point, this.dimension);
        distance = SegmentMath.ComputeDistance(center, point, (double)bounds, (double)vertexBounds, false);
        // A point exactly at the threshold counts as a neighbour.
        if (distance <= this.threshold)
        {
          result[kept] = new DistanceEntry(new Tuple<double, uint>(distance, vertex));
          ++kept;
        }
      }
    }
    result.resize(kept - result.begin());
  }

  public void CollectNeighborDistances(
    uint vertex,
    ElementSet sizes,
    CubeSearch tracker,
    dense1D_uint indices,
    dense1D distances)
  {
    dense2D grid = tracker.GetGrid();
    double[] point = new double[(int)SegmentMath.SharedCellCount];
    uint column = grid.data_col(vertex);
    VectorKernels.copy_n(column, (dense1D)grid, 0U, point, this.dimension);
    Complex bounds = new Complex();
    indices.clear();
    distances.clear();
    sizes.ReadAt(vertex, bounds);
    // The results are sorted by distance, and the query vertex itself is excluded.
    this.CollectNeighbors(point, bounds, sizes, tracker, this.neighbors);
    ArrayAlgorithms.SortWithHelper(this.neighbors.begin(), this.neighbors.end(), this.neighbors);
    for (uint index = this.neighbors.begin(); index != this.neighbors.end(); ++index)
    {
      if (this.neighbors[index].Pair.Item2 != vertex)
      {
        double distance = this.neighbors[index].Pair.Item1;
        uint neighbor = this.neighbors[index].Pair.Item2;
        distances.push_back(distance);
        indices.push_back(neighbor);
      }
    }
  }

  /// <summary>
  /// Despite its name, this returns true only if every sized point is farther than the threshold.
  /// It stops at the first close one. Points whose bounds test abv() as true are skipped.
  /// </summary>
  public bool AllWithinThreshold(
    double[] center,
    Complex bounds,
    dense2D grid,
    ElementSet sizes,
    dense1D_uint indices)
  {
    double[] point = new double[(int)SegmentMath.SharedCellCount];
    Complex vertexBounds = new Complex();
    bool within = true;
    for (uint index = indices.begin(); within && index != indices.end(); ++index)
    {
      uint vertex = indices.getAt(index);
      sizes.ReadAt(vertex, vertexBounds);
      if (!vertexBounds.IsInfinite())
      {
        VectorKernels.copy_n(grid.data_col(vertex), (dense1D)grid, 0U, point, this.dimension);
        within = SegmentMath.ComputeDistance(center, point, (double)bounds, (double)vertexBounds, false) > this.threshold;
      }
    }
    return within;
  }

  public bool AllAcceptedBy(
    double[] center,
    Complex bounds,
    dense2D grid,
    ElementSet sizes,
    Acceptor acceptor,
    dense1D_uint indices)
  {
    double[] point = new double[(int)this.dimension];
    Complex vertexBounds = new Complex();
    uint centerIndex = uint.MaxValue;
    uint pointIndex = uint.MaxValue;
    bool accepted = true;
    for (uint index = indices.begin(); accepted && index != indices.end(); ++index)
    {
      uint vertex = indices.getAt(index);
      sizes.ReadAt(vertex, vertexBounds);
      if (!vertexBounds.IsInfinite())
      {
        VectorKernels.copy_n(grid.data_col(vertex), (dense1D)grid, 0U, point, this.dimension);
        accepted = acceptor.IsBetterThan(center, centerIndex, bounds, point, pointIndex, vertexBounds, this.threshold);
      }
    }
    return accepted;
  }

  public bool TestNeighborhood(
    double[] center,
    Complex bounds,
    ElementSet sizes,
    CubeSearch search)
  {
    dense2D grid = search.GetGrid();
    double[] lower = new double[(int)sizes.tolerance];
    double[] upper = new double[(int)sizes.tolerance];
    // An empty search structure trivially passes.
    if (search.IsEmpty())
      return true;
    this.ComputeSearchBox(center, bounds, lower, upper);
    this.candidates.clear();
    search.CollectRange(lower, upper, this.candidates.begin(), this.candidates);
    return this.AllWithinThreshold(center, bounds, grid, sizes, this.candidates);
  }

  public bool TestNeighborhoodOf(uint vertex, ElementSet sizes, CubeSearch search)
  {
    double[] point = new double[(int)this.dimension];
    VectorKernels.copy_n(search.GetGrid().data_col(vertex), (dense1D)search.GetGrid(), 0U, point, this.dimension);
    Complex bounds = new Complex();
    sizes.ReadAt(vertex, bounds);
    return this.TestNeighborhood(point, bounds, sizes, search);
  }

  public bool TestNeighborhoodWith(
    double[] center,
    Complex bounds,
    ElementSet sizes,
    NearestLocator locator,
    Acceptor acceptor)
  {
    dense2D grid = locator.GetPoints();
    double[] lower = new double[(int)this.dimension];
    double[] upper = new double[(int)this.dimension];
    if (locator.IsEmpty())
      return true;
    this.ComputeSearchBox(center, bounds, lower, upper);
    this.candidates.clear();
    locator.QueryRange(lower, upper, 0U, this.candidates);
    return this.AllAcceptedBy(center, bounds, grid, sizes, acceptor, this.candidates);
  }

  /// <summary>
  /// The box half-width on each axis is that axis's size extent times scale.
  /// </summary>
  private void ComputeSearchBox(double[] center, Complex bounds, double[] lower, double[] upper)
  {
    double[] extent = new double[lower.Length];
    bounds.FillExtent(extent);
    VectorKernels2.MinimumValueArray(extent);
    VectorKernels2.ScaleArray(this.scale, extent);
    VectorKernels.AddAll(center, extent, upper);
    VectorKernels.Difference(center, extent, lower);
  }

  internal sealed class DistanceEntry
  {
    public Tuple<double, uint> Pair;
    public DistanceEntry()
    {
    }
    public DistanceEntry(Tuple<double, uint> pair)
    {
      Pair = pair;
    }
  }
}

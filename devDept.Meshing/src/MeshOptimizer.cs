/*
 * Improves a tetrahedral mesh in a series of passes that change its local topology. Each pass
 * samples elements and tries several kinds of move on them: an edge flip, a new vertex on an edge,
 * moving or merging an edge's endpoints, and replacing two face-sharing elements with three. Long
 * edges are split and new vertices placed at element centroids, and a sampled neighborhood can
 * then be evaluated for smoothing. The methods share a set of scratch tables and the mesh's
 * touched-element stamps: a stamp taken with NextStamp lets later steps skip elements that a move
 * has already changed, and FilterByLevel drops those elements from the work lists. NodeFlags,
 * indexed by element, and BoundaryMask, indexed by vertex, are built by RebuildBoundaryMask before
 * any move runs, and every move reads them.
 */
using devDept.Meshing;
using System;
using System.Collections.Generic;

internal sealed class MeshOptimizer
{
  public TetrameshMesher Mesh;
  public Logger Monitor;
  public StepControl Relaxation;
  public StateSaver Checkpoint;
  public CoolingSchedule Schedule;
  public PenaltyModel Penalty;
  public WeightTable Weights;
  public CostModel Costs;
  /// <summary>
  /// Per-element flags set through SetFixedMask. SyncFixedMask copies them into NodeFlags for
  /// colored elements. The constructor replaces the initializer's empty list with null.
  /// </summary>
  public List<bool> FixedMask = new List<bool>();
  public readonly List<bool> BaseBoundaryMask;
  /// <summary>
  /// Indexed by element; true keeps an element out of every move (see IsFlagged) and marks all its
  /// nodes in BoundaryMask during RebuildBoundaryMask.
  /// </summary>
  public List<bool> NodeFlags = new List<bool>();
  /// <summary>
  /// Indexed by vertex; a true entry stops TryReconnect from moving or merging that vertex.
  /// MarkBoundary and UnmarkBoundary resize it to the current vertex count before writing, because
  /// moves add vertices.
  /// </summary>
  public List<bool> BoundaryMask = new List<bool>();
  /// <summary>
  /// Rebuilt as a new copy of BoundaryMask on each EvaluateNeighborhood call, so whatever
  /// CollectNeighborhood does with it leaves BoundaryMask itself unchanged.
  /// </summary>
  public List<bool> TrialBoundaryMask;
  public NeighborSearch Neighbors;
  public Evaluator Evaluation;
  public BoundLimits Bounds = new BoundLimits();
  private ScratchBuffer scratch;
  public TrialRunner Trials;
  public MoveSelector Selector;
  /// <summary>
  /// Counts for a tetrahedron. NBR_NODES is also used as the face count, since a tetrahedron has as
  /// many faces as nodes.
  /// </summary>
  public enum ElementShape
  {
    NBR_NODES = 4,
    NBR_BOUNDARIES = 4,
    NBR_EDGES = 6,
    DIM = 3
  }

  private bool interpolateNormals;
  public bool projectNormals;
  public bool checkpointEnabled;
  /// <summary>
  /// SourceEdges and TargetEdges hold the node table of a cavity before and after a candidate
  /// replacement. BestEdges and CandidateEdges receive the output of the candidate builders, and
  /// SavedEdges keeps the cavity of a winning reconnect.
  /// </summary>
  public dense2D_uint SourceEdges = new dense2D_uint();
  public dense2D_uint TargetEdges = new dense2D_uint();
  public dense2D_uint SavedEdges = new dense2D_uint();
  public dense2D_uint BestEdges = new dense2D_uint();
  public dense2D_uint CandidateEdges = new dense2D_uint();
  /// <summary>
  /// ActiveSet is the element list of the cavity being replaced, and ReservedSet keeps the cavity
  /// of a winning reconnect. These and the tables above are reused by every move, so only one move
  /// can be under construction at a time.
  /// </summary>
  public dense1D_uint ActiveSet = new dense1D_uint();
  public dense1D_uint PendingSet = new dense1D_uint();
  public dense1D_uint ReservedSet = new dense1D_uint();
  public dense1D_uint FrontierSet = new dense1D_uint();
  /// <summary>
  /// ScratchA to ScratchE hold the cavity lists and the neighbor-vertex rings of both edge
  /// endpoints inside TryReconnect.
  /// </summary>
  public dense1D_uint ScratchA = new dense1D_uint();
  public dense1D_uint ScratchB = new dense1D_uint();
  public dense1D_uint ScratchC = new dense1D_uint();
  public dense1D_uint ScratchD = new dense1D_uint();
  public dense1D_uint ScratchE = new dense1D_uint();
  public dense1D WorkingSet = new dense1D();
  public dense1D Result = new dense1D();
  public TetraNodeSet ScratchElement = new TetraNodeSet();

  /// <summary>
  /// The construction order matters: Penalty needs Checkpoint, Costs needs Schedule, Penalty and
  /// Weights, and Trials and Selector share the single Relaxation instance with the rest of the
  /// optimizer.
  /// </summary>
  public MeshOptimizer(TetrameshMesher toolOwner, Logger toolProgressEvents, bool toolInterpolateNormals, bool toolPrescribeNormals, bool toolComputeSmoothNormals)
  {
    Mesh = toolOwner;
    Monitor = toolProgressEvents;
    Relaxation = new StepControl(toolOwner, 1.0, false);
    Checkpoint = new StateSaver();
    Schedule = new CoolingSchedule(1.0, 0U);
    Penalty = new PenaltyModel(Checkpoint);
    Weights = new WeightTable(toolOwner, 1.0);
    Costs = new CostModel(Schedule, Penalty, Weights);
    FixedMask = (List<bool>) null;
    BaseBoundaryMask = (List<bool>) null;
    Neighbors = new NeighborSearch(toolOwner);
    Evaluation = new Evaluator(toolOwner, toolInterpolateNormals, toolPrescribeNormals, true);
    scratch = new ScratchBuffer();
    Trials = new TrialRunner(toolOwner, scratch, Relaxation);
    Selector = new MoveSelector(toolOwner, Relaxation, Costs);
    interpolateNormals = toolInterpolateNormals;
    // Normal projection is on only when normals are both interpolated and prescribed.
    projectNormals = toolInterpolateNormals & toolPrescribeNormals;
    // Controls whether Optimize saves a checkpoint and switches on the smoothing factors through
    // ConfigureSmoothing.
    checkpointEnabled = toolComputeSmoothNormals;
  }

  /// <summary>
  /// Optimize reads this weight once, at its start. A weight of exactly 1.0 makes every edge
  /// eligible for the edge-split and reconnect moves in its passes.
  /// </summary>
  public void SetStep(double step) => Relaxation.SetWeight(step);

  /// <summary>
  /// Stores the caller's list itself, not a copy, and hands the same list to the mesh; NodeFlags
  /// reads it later through SyncFixedMask.
  /// </summary>
  public void SetFixedMask(List<bool> mask)
  {
    FixedMask = mask;
    Mesh.SetExcludedMask(mask);
  }

  /// <summary>
  /// Runs passes from firstPass up to min(10, maxPasses), with up to three iterations each and one
  /// more allowed on the last pass. insertBudget falls by one for each vertex that is added and
  /// kept, and rises when an edge endpoint leaves the mesh. If insertion is off, the budget is set
  /// to zero.
  /// </summary>
  public void Optimize(uint maxPasses, ref uint insertBudget, bool smooth, bool insert, bool reconnect, bool flip, bool finalPass, uint firstPass)
  {
    uint lastPass = Math.Min(10U, maxPasses);
    uint stepsPerPass = 3;
    uint elementCount = Mesh.CountColoredElements();
    double relaxation = Relaxation.GetWeight();
    dense1D_uint moveCandidates = new dense1D_uint();
    dense1D_uint elements = new dense1D_uint();
    dense1D_uint neighborhood = new dense1D_uint();
    dense1D_uint finalInserted = new dense1D_uint();
    dense1D_uint inserted = new dense1D_uint();
    dense1D_uint marked = new dense1D_uint();
    double reconnectThreshold = 0.0;
    double collapseThreshold = double.MaxValue;
    double moveFraction = 0.0;
    double neighborhoodScale = 0.0;
    double inverseLevel = 0.0;
    double tolerance = 0.0;
    double acceptFactor = 0.0;
    double stepFraction = 0.0;
    double minQuality = 0.0;
    double moveGain = 0.0;
    double qualityGain = 0.0;
    double gain = 0.0;
    uint iteration = 0;
    uint maxIterations = stepsPerPass;
    uint currentCount = 0;
    uint sampleSize = 0;
    uint moveCount = 0;
    uint relaxCount = 0;
    uint flipLimit = 5;
    if (IsCancelled())
      return;
    // Clamps firstPass to the range [1, lastPass]; for example firstPass 0 with maxPasses 4 runs
    // passes 1 to 4.
    firstPass = Math.Min(firstPass, lastPass);
    firstPass = Math.Max(firstPass, 1U);
    // With no budget, both vertex insertion and the final pass are turned off.
    insert &= insertBudget != 0U;
    finalPass &= insertBudget != 0U;
    bool active = insert | reconnect | flip;
    // The unsigned product is zero when there are no passes or no colored elements.
    if (lastPass * elementCount == 0U)
      return;
    // A single element is left alone unless the final pass is requested.
    if (elementCount == 1U && !finalPass)
      return;
    if (!smooth && !active && !finalPass)
      return;
    if (!insert)
      insertBudget = 0U;
    if (!flip)
      flipLimit = 0U;
    // The child clock's total is the number of passes times three steps, which matches the
    // cumulative value passed to AdvanceClockBy after each pass.
    Logger clock = Monitor.ForkWithTime(1.0, (lastPass + 1U - firstPass) * stepsPerPass);
    // Must run before any move, because every move and the sampling read NodeFlags and
    // BoundaryMask.
    RebuildBoundaryMask();
    if (checkpointEnabled)
    {
      Checkpoint.Save(Mesh);
      ConfigureSmoothing(true, relaxation);
    }
    for (uint pass = firstPass; pass <= lastPass; ++pass)
    {
      if (IsCancelled())
        break;
      currentCount = Mesh.CountColoredElements();
      // The tolerance falls toward 1 as passes go on: pass 1 gives 10, pass 2 gives 3.25 and pass
      // 3 gives 2.0. A later pass therefore repeats for smaller gains.
      inverseLevel = 1.0 / (double) pass;
      tolerance = 1.0 + 9.0 * (inverseLevel * inverseLevel);
      // The sample doubles with each pass, starting at 1% of the element count, with a floor of 8
      // per pass and a ceiling of the whole mesh. For 1000 elements, pass 1 gives 10, pass 3 gives
      // max(40, 24) = 40, and pass 8 gives 1000.
      sampleSize = Convert.ToUInt32(Math.Floor(0.01 * Math.Pow(2.0, (double) (pass - 1U)) * currentCount));
      sampleSize = Math.Max(sampleSize, 8U * pass);
      sampleSize = Math.Min(sampleSize, currentCount);
      // Pass 1 gives a split threshold of 2.2 and a reconnect threshold of about 0.4545; both tend
      // toward 1 in later passes.
      collapseThreshold = 1.0 + 1.2 * inverseLevel;
      reconnectThreshold = 1.0 / collapseThreshold;
      // The fraction grows by 0.01 per pass and stops at 0.05 from pass 5 on. The neighborhood
      // scale is four times that value.
      moveFraction = Math.Min(0.01 * (double) pass, 0.05);
      neighborhoodScale = 4.0 * moveFraction;
      // At exactly 1.0, TryMove splits any edge whose metric is above 0 and reconnects any edge
      // whose metric is finite, so every edge qualifies for both moves.
      if (relaxation == 1.0)
      {
        collapseThreshold = 0.0;
        reconnectThreshold = double.MaxValue;
      }
      if (!insert)
        collapseThreshold = double.MaxValue;
      if (!reconnect)
        reconnectThreshold = 0.0;
      // A move must improve the score by more than 0.1% to be accepted. New elements must keep at
      // least a quarter of the cavity's worst quality.
      acceptFactor = 1.001;
      stepFraction = 0.25;
      iteration = 0U;
      maxIterations = stepsPerPass;
      bool repeat;
      do
      {
        moveGain = qualityGain = 1.0;
        finalInserted.clear();
        inserted.clear();
        // The first sweep covers the whole sample with the pass thresholds, and the vertices it
        // adds on edges are collected in finalInserted.
        if (active)
          moveGain = CollectMoves(1.0, sampleSize, reconnectThreshold, collapseThreshold, flipLimit, finalPass, insert, stepFraction, acceptFactor, elements, moveCandidates, ref insertBudget, ref moveCount, finalInserted);
        if (active)
        {
          // The second sweep covers only moveFraction of the sample, with every edge eligible and
          // flips unlimited. Here stepFraction is 1 + 1/pass, so new elements must beat the
          // cavity's worst quality by that factor. Because the accept factor is tiny, any
          // candidate that clears this floor is taken.
          gain = CollectMoves(moveFraction, sampleSize, reconnect ? double.MaxValue : 0.0, insert ? 0.0 : double.MaxValue, flipLimit == 0U ? 0U : uint.MaxValue, false, insert, 1.0 + inverseLevel, 1E-12, elements, moveCandidates, ref insertBudget, ref moveCount, inserted);
          moveGain = Math.Max(moveGain, gain);
          if (flip)
          {
            // The two-to-three face replacements use the same stricter floor of 1 + 1/pass.
            gain = RelaxQuality(elements, 1.0 + inverseLevel, 1E-12, ref relaxCount);
            moveGain = Math.Max(moveGain, gain);
          }
          // On the first iteration, long edges are split in the elements that the moves above left
          // untouched.
          if (insert && iteration == 0U)
            CollectSwaps(elements, ref insertBudget, inserted, false);
          // On the second iteration, the list is cut to the elements whose quality is below 0.05 ×
          // moveFraction. Then a centroid vertex is added in each face neighbor whose quality is
          // at least moveFraction.
          if (insert && iteration == 1U)
          {
            FilterByQuality(0.05 * moveFraction, elements);
            CollectNodeMoves(elements, moveFraction, ref insertBudget, inserted);
          }
        }
        if (insert && iteration == 0U)
        {
          // This takes a fresh, wider sample and keeps only elements whose four nodes are all
          // marked in the mesh, then splits their longest edges.
          Neighbors.Sample(neighborhoodScale, NodeFlags, sampleSize, elements);
          FilterByContainment(elements);
          CollectSwaps(elements, ref insertBudget, inserted, false);
        }
        gain = Evaluation.ComputeMaxQuality(inserted.begin(), inserted.end(), inserted, 1.0);
        qualityGain = Math.Max(qualityGain, gain);
        // Any added vertex makes the loop repeat.
        repeat = !inserted.empty();
        // Vertices added in the previous iteration are unmarked before smoothing. This iteration's
        // vertices are then marked, so the next iteration's TryReconnect will not move them. The
        // swap keeps them in marked, so they are unmarked again next time or after the last pass.
        UnmarkBoundary(marked);
        marked.clear();
        if (smooth)
        {
          gain = EvaluateNeighborhood(sampleSize, relaxation, elements, neighborhood);
          qualityGain = Math.Max(qualityGain, gain);
        }
        MarkBoundary(inserted);
        dense1D_uint swap = marked;
        marked = inserted;
        inserted = swap;
        minQuality = Mesh.GetMinimumQuality();
        gain = Math.Max(moveGain, qualityGain);
        clock.AdvanceClock(1U);
        // A mesh whose worst quality is below 0.01 keeps iterating while any step still improves
        // it.
        repeat |= minQuality < 0.01 && gain > 1.0;
        // On the last pass, a repeat wanted at the final regular iteration gets one more
        // iteration: with three steps per pass, iteration 2 raises the limit to 4.
        if (repeat && pass == lastPass && iteration + 1U == stepsPerPass)
          maxIterations = stepsPerPass + 1U;
        repeat |= gain > tolerance;
        // Because of short-circuiting, the iteration counter is not incremented once the run is
        // cancelled; the loop ends either way.
        repeat &= !IsCancelled() && ++iteration < maxIterations;
      }
      while (repeat);
      // Once the sample is the whole mesh and the gain is below the tolerance, setting pass to
      // lastPass ends the pass loop after the increment.
      if (sampleSize == currentCount && gain < tolerance)
        pass = lastPass;
      // The value passed is the number of steps expected through this pass. After the jump above,
      // it equals the full total given to ForkWithTime.
      clock.AdvanceClockBy((pass + 1U - firstPass) * stepsPerPass);
    }
    UnmarkBoundary(marked);
    if (finalPass)
    {
      finalInserted.clear();
      do
      {
        // Reconnect and flips are off, and the split threshold is infinite. So only edges whose
        // endpoints are all marked get a new vertex, because checkBoundary drops their threshold
        // to zero. The loop stops when a round makes no move, and that includes the case where the
        // budget runs out and CollectMoves returns at once.
        moveGain = CollectMoves(1.0, uint.MaxValue, 0.0, double.MaxValue, 0U, true, true, 1E-12, 1E-12, elements, moveCandidates, ref insertBudget, ref moveCount, finalInserted);
      }
      while (moveCount > 0U);
      FilterByContainment(elements);
      CollectSwaps(elements, ref insertBudget, finalInserted, true);
      qualityGain = Evaluation.ComputeMaxQuality(finalInserted.begin(), finalInserted.end(), finalInserted, relaxation);
    }
    // Called whether or not a checkpoint was saved at the start.
    Checkpoint.Restore();
    Monitor.SetClockStep(1U);
  }

  /// <summary>
  /// Clears both output lists and returns the neutral gain 1.0, without sampling, when no move kind
  /// is enabled. An empty budget disables the split and the boundary override.
  /// </summary>
  public double CollectMoves(double scale, uint sampleSize, double reconnectThreshold, double collapseThreshold, uint flipLimit, bool checkBoundary, bool allowCollapse, double stepFraction, double acceptFactor, dense1D_uint elements, dense1D_uint candidates, ref uint budget, ref uint moveCount, dense1D_uint inserted)
  {
    elements.clear();
    candidates.clear();
    moveCount = 0U;
    if (budget == 0U)
    {
      collapseThreshold = double.MaxValue;
      checkBoundary = false;
      allowCollapse = false;
    }
    if (reconnectThreshold <= 0.0 && flipLimit == 0U && !allowCollapse)
      return 1.0;
    // The sample is stored in elements, and after ApplyMoves that list keeps only the elements no
    // move touched.
    Neighbors.Sample(scale, NodeFlags, sampleSize, elements);
    return ApplyMoves(elements, reconnectThreshold, collapseThreshold, flipLimit, checkBoundary, allowCollapse, stepFraction, acceptFactor, candidates, ref budget, ref moveCount, inserted);
  }

  /// <summary>
  /// Returns the largest gain ratio among the accepted moves, or 1.0 if none was made.
  /// </summary>
  public double ApplyMoves(dense1D_uint elements, double reconnectThreshold, double collapseThreshold, uint flipLimit, bool checkBoundary, bool allowCollapse, double stepFraction, double acceptFactor, dense1D_uint candidates, ref uint budget, ref uint moveCount, dense1D_uint inserted)
  {
    bool sorted = true;
    int direction = 1;
    uint limit = uint.MaxValue;
    candidates.clear();
    moveCount = 0U;
    if (budget == 0U)
    {
      collapseThreshold = double.MaxValue;
      checkBoundary = false;
      allowCollapse = false;
    }
    if (elements.empty())
      return 1.0;
    if (reconnectThreshold <= 0.0 && flipLimit == 0U && !allowCollapse)
      return 1.0;
    // Chooses how CollectEdges orders the candidates. With no reconnect, it is unsorted with
    // direction -1. With only reconnect, it is unsorted with direction +1. When reconnect and at
    // least one other move are on, the list is sorted.
    if (reconnectThreshold <= 0.0)
    {
      sorted = false;
      direction = -1;
    }
    else if (flipLimit == 0U && !allowCollapse)
    {
      sorted = false;
      direction = 1;
    }
    Neighbors.CollectEdges(elements, Relaxation.IsBelowOne(), sorted, direction, limit, candidates);
    double gain = ApplyMovesBounded(candidates, reconnectThreshold, collapseThreshold, flipLimit, checkBoundary, allowCollapse, stepFraction, acceptFactor, ref budget, ref moveCount, inserted);
    // Removes the elements that any accepted move stamped.
    FilterByLevel(elements);
    return gain;
  }

  /// <summary>
  /// Each candidate code packs an element and one of its six local edges as element × 6 + edge. For
  /// example, code 20 is element 3, edge 2.
  /// </summary>
  public double ApplyMovesBounded(
    dense1D_uint candidates,
    double reconnectThreshold,
    double collapseThreshold,
    uint flipLimit,
    bool checkBoundary,
    bool allowCollapse,
    double stepFraction,
    double acceptFactor,
    ref uint budget,
    ref uint moveCount,
    dense1D_uint inserted)
  {
    MeshEditor.IndexList levels = Mesh.GetTouchedFlags();
    double edgeGain = 0.0;
    double bestGain = 1.0;
    uint edgesPerElement = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_EDGES);
    moveCount = 0U;
    if (budget == 0U)
    {
      collapseThreshold = double.MaxValue;
      checkBoundary = false;
      allowCollapse = false;
    }
    if (reconnectThreshold <= 0.0 && flipLimit == 0U && !allowCollapse)
      return 1.0;
    if (IsCancelled())
      return 1.0;
    // Elements whose stamp is at least this level count as touched during this call and are
    // skipped.
    uint level = levels.NextStamp();
    for (uint index = candidates.begin(); index != candidates.end(); ++index)
    {
      uint code = candidates.getAt(index);
      uint element = code / edgesPerElement;
      uint edge = code % edgesPerElement;
      if (levels[element] < level && TryMove(element, edge, reconnectThreshold, collapseThreshold, flipLimit, checkBoundary, allowCollapse, stepFraction, acceptFactor, ref budget, inserted, ref edgeGain))
      {
        bestGain = Math.Max(bestGain, edgeGain);
        ++moveCount;
      }
    }
    // The list is compacted in order to the candidates whose element is still untouched, and the
    // remaining codes are dropped.
    uint kept = candidates.begin();
    for (uint index = candidates.begin(); index != candidates.end(); ++index)
    {
      uint element = candidates.getAt(index) / edgesPerElement;
      if (levels[element] < level)
      {
        candidates.insert(kept, candidates.getAt(index));
        ++kept;
      }
    }
    candidates.resize(kept - candidates.begin());
    return bestGain;
  }

  /// <summary>
  /// Samples count seed elements and gathers their neighborhood using a copy of BoundaryMask. It
  /// returns the quality gain the evaluator reports for that neighborhood, or 1.0 when count is
  /// zero or the run is cancelled.
  /// </summary>
  public double EvaluateNeighborhood(
    uint count,
    double relaxation,
    dense1D_uint seeds,
    dense1D_uint neighborhood)
  {
    seeds.clear();
    neighborhood.clear();
    if (count == 0U || IsCancelled())
      return 1.0;
    Neighbors.Sample(1.0, NodeFlags, count, seeds);
    TrialBoundaryMask = new List<bool>((IEnumerable<bool>) BoundaryMask);
    Neighbors.CollectNeighborhood(seeds, TrialBoundaryMask, neighborhood);
    return Evaluation.ComputeMaxQuality(neighborhood.begin(), neighborhood.end(), neighborhood, relaxation);
  }

  private bool AnyOnBoundary(dense1D_uint vertices)
  {
    bool found = false;
    for (uint index = vertices.begin(); !found && index != vertices.end(); ++index)
    {
      uint vertex = vertices.getAt(index);
      found = IsOnBoundary(vertex);
    }
    return found;
  }

  /// <summary>
  /// Tries the flip, the edge split and the reconnect on one edge, in that order. Each candidate
  /// raises target or gain only by beating the current best. The winner replaces the edge's cavity
  /// only if its gain ratio exceeds acceptFactor. After the attempt, added vertices that were left
  /// unused are removed, and the budget is balanced.
  /// </summary>
  public bool TryMove(
    uint element,
    uint edgeIndex,
    double reconnectThreshold,
    double collapseThreshold,
    uint flipLimit,
    bool checkBoundary,
    bool allowCollapse,
    double stepFraction,
    double acceptFactor,
    ref uint budget,
    dense1D_uint inserted,
    ref double gain)
  {
    TetraNodeSet nodes = Mesh.GetElementVertices(element);
    EdgeKey edge = new EdgeKey();
    uint none = uint.MaxValue;
    uint collapsedVertex = none;
    uint reconnectVertex = none;
    double metric = 1.0;
    double ratio = 1.0;
    bool reconnected = false;
    bool valid = false;
    nodes.MapFaceNodes(edgeIndex, 0U, edge.GetIndices());
    uint first = edge.ValueAt(0U);
    uint second = edge.ValueAt(1U);
    gain = acceptFactor;
    // The flip size is limited both by the caller and by the largest shell that Bounds supports.
    flipLimit = Math.Min(flipLimit, Bounds.MaxShellCount());
    // Gathers the elements around the edge into ActiveSet and its frontier into FrontierSet; an
    // invalid cavity means no move.
    Mesh.CollectEdgeCavityFresh(edge, ActiveSet, FrontierSet, ref valid, element);
    ActiveSet.front();
    if (!valid)
      return false;
    if (AnyNodeFlagged(ActiveSet))
      return false;
    double quality = Mesh.GetMinQualityInRange(ActiveSet.begin(), ActiveSet.end(), ActiveSet);
    if (Relaxation.IsBelowOne())
      metric = Mesh.GetEdgeValue(edge, false);
    else
      metric = Mesh.GetEdgeMetric(edge);
    // A degenerate cavity, or an infinite or zero edge metric, rules the edge out.
    if (quality < 1E-12 || metric == double.MaxValue || metric == 0.0)
      return false;
    // Folds the metric into the range (0, 1]: a metric of 2 and a metric of 0.5 both give 0.5.
    ratio = Math.Min(metric, 1.0 / metric);
    // scaled is the current score. target is the score a candidate must beat, and floor is the
    // least quality any new element may have.
    double scaled = Relaxation.Blend(ratio, quality);
    double target = Math.Max(acceptFactor * scaled, 1E-12);
    double floor = Math.Max(stepFraction * quality, 1E-12);
    SourceEdges.clear();
    TargetEdges.clear();
    Mesh.BuildElementAdjacency(ActiveSet, SourceEdges);
    Costs.SetSource(SourceEdges);
    // A flip is tried only when the shell has no more elements than the flip limit.
    if ((long) ActiveSet.size() <= (long) flipLimit)
      TryEdgeFlip(edge, FrontierSet, floor, TargetEdges, WorkingSet, ref target);
    // When every endpoint of the edge is marked, the split is forced: its threshold drops to 0,
    // reconnect is disabled, and both bars fall to 1e-12.
    if (checkBoundary && Mesh.AllMarkedInArray(0U, (uint) edge.GetIndices().Length, edge.GetIndices()))
    {
      collapseThreshold = reconnectThreshold = 0.0;
      target = floor = 1E-12;
    }
    if (allowCollapse && metric > collapseThreshold)
      TryCollapse(edge, floor, SourceEdges, TargetEdges, WorkingSet, ref target, ref collapsedVertex);
    // gain is reset only when some candidate filled TargetEdges. If none did, gain stays equal to
    // acceptFactor and the test below rejects the move.
    if (!TargetEdges.empty())
      gain = target / scaled;
    if (metric < reconnectThreshold)
    {
      // The number of steps is 1/scaled, clamped to 1 to 6. A scaled value of 0.3 gives 3, a value
      // of 0.05 gives 6, and any value of 1 or more gives 1.
      uint steps = (uint) (1.0 / scaled);
      steps = Math.Min(steps, 6U);
      steps = Math.Max(steps, 1U);
      reconnected = TryReconnect(element, edgeIndex, ratio, stepFraction, steps, allowCollapse, ReservedSet, SavedEdges, TargetEdges, WorkingSet, ref gain, ref reconnectVertex);
    }
    bool accepted = gain > acceptFactor;
    if (accepted)
    {
      // A winning reconnect used its own cavity, so that cavity replaces ActiveSet and SourceEdges
      // before the replacement.
      if (reconnected)
      {
        SourceEdges.clear();
        ActiveSet.clear();
        SourceEdges.push_back(SavedEdges);
        ActiveSet.push_back(ReservedSet, true);
      }
      accepted = Mesh.TryReplaceElements(ActiveSet, TargetEdges, WorkingSet, PendingSet);
      if (accepted)
        Costs.Commit(SourceEdges, TargetEdges);
    }
    // A vertex added by a candidate that did not win is no longer in use, so it is removed from
    // the cost model and the mesh.
    if (collapsedVertex != none && !Mesh.IsVertexActive(collapsedVertex))
    {
      Costs.RemoveVertex(collapsedVertex);
      Mesh.DropNode(collapsedVertex);
      collapsedVertex = none;
    }
    if (reconnectVertex != none && !Mesh.IsVertexActive(reconnectVertex))
    {
      Costs.RemoveVertex(reconnectVertex);
      Mesh.DropNode(reconnectVertex);
      reconnectVertex = none;
    }
    // One unit of budget is spent per surviving new vertex. uint.MaxValue means the budget is
    // unlimited and is never changed.
    if (collapsedVertex != none || reconnectVertex != none)
    {
      if (budget != uint.MaxValue)
        --budget;
    }
    // Only vertices added on the edge itself are reported to the caller.
    if (collapsedVertex != none)
      inserted.push_back(collapsedVertex);
    // An endpoint that a merge removed gives one unit of budget back.
    if (!Mesh.IsVertexActive(first))
    {
      Costs.RemoveVertex(first);
      if (budget != uint.MaxValue)
        ++budget;
    }
    if (!Mesh.IsVertexActive(second))
    {
      Costs.RemoveVertex(second);
      if (budget != uint.MaxValue)
        ++budget;
    }
    return accepted;
  }

  private bool AnyNodeFlagged(dense1D_uint elements)
  {
    bool found = false;
    for (uint index = elements.begin(); !found && index != elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      found = IsFlagged(element);
    }
    return found;
  }

  /// <summary>
  /// Elements beyond the mask's length count as not flagged; IsOnBoundary treats vertices beyond
  /// its mask the same way.
  /// </summary>
  private bool IsFlagged(uint element) => (long) element < (long) NodeFlags.Count && NodeFlags[System.Convert.ToInt32(element)];

  private bool IsOnBoundary(uint vertex) => (long) vertex < (long) BoundaryMask.Count && BoundaryMask[System.Convert.ToInt32(vertex)];

  /// <summary>
  /// Tries the flip only while the current best is below the bound that ComputeBound gives for the
  /// shell's node count. The candidate starts at floor and is taken only if Bounds.Mesh finds one
  /// and it scores above best.
  /// </summary>
  public bool TryEdgeFlip(
    EdgeKey edge,
    dense1D_uint frontier,
    double floor,
    dense2D_uint targets,
    dense1D values,
    ref double best)
  {
    uint count = BoundLimits.CountNodes(frontier.size());
    double bound = ComputeBound(count);
    uint none = uint.MaxValue;
    uint found = none;
    double value = floor;
    if (best < bound)
    {
      uint first = edge.ValueAt(0U);
      uint second = edge.ValueAt(1U);
      Bounds.Mesh(first, second, frontier, Relaxation, Costs, ref found, BestEdges, CandidateEdges, Result, ref value);
    }
    if (found != none && value > best)
    {
      best = value;
      targets.clear();
      values.clear();
      targets.push_back(BestEdges);
      values.push_back(Result, true);
      VectorKernels2.MinimumValueDense(values);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Adds a vertex at the edge's interpolated point and rebuilds the cavity around it. The vertex
  /// is kept only if the result, weighted by the cost score, beats best. Otherwise the vertex is
  /// removed again and vertex is reset to none.
  /// </summary>
  public bool TryCollapse(
    EdgeKey edge,
    double floor,
    dense2D_uint sources,
    dense2D_uint targets,
    dense1D values,
    ref double best,
    ref uint vertex)
  {
    double[] point = new double[3];
    Complex normal = new Complex();
    Complex projected = new Complex();
    double value = 0.0;
    bool valid = true;
    uint none = uint.MaxValue;
    vertex = none;
    // With Relaxation below one, the interpolation can fail. Otherwise the point comes from
    // InterpolateEdge and the normal is zero.
    if (Relaxation.IsBelowOne())
    {
      valid = Mesh.TryInterpolateEdge(edge, point, normal);
    }
    else
    {
      Mesh.InterpolateEdge(edge, point);
      normal.Set(0.0);
    }
    if (!valid)
      return false;
    if (projectNormals && Mesh.TryFind(point, projected))
      normal.CopyFrom(projected);
    vertex = Mesh.AddVertex(point, normal);
    if (vertex == none)
      return false;
    if (!Trials.TryCollect(edge, vertex, floor, sources, BestEdges, Result, ref value))
    {
      // Costs has not seen this vertex yet, so only the mesh node is dropped.
      Mesh.DropNode(vertex);
      vertex = none;
      return false;
    }
    Costs.AddVertex(vertex);
    value *= Costs.Score(BestEdges);
    if (value > best)
    {
      best = value;
      targets.clear();
      values.clear();
      targets.push_back(BestEdges);
      values.push_back(Result, true);
      VectorKernels2.MinimumValueDense(values);
      return true;
    }
    Costs.RemoveVertex(vertex);
    Mesh.DropNode(vertex);
    vertex = none;
    return false;
  }

  /// <summary>
  /// An endpoint marked in BoundaryMask never moves. For each endpoint that can move, this gathers
  /// its cavity and a sorted, duplicate-free ring of neighbor vertices. Three options are then
  /// tried in order: merging both endpoints into a new vertex on the edge, then moving the first
  /// endpoint, then moving the second. The first option to beat gain × scaled wins and returns; its
  /// cavity and cavity table are left in the cavity and cavityEdges arguments.
  /// </summary>
  public bool TryReconnect(
    uint element,
    uint edgeIndex,
    double ratio,
    double stepFraction,
    uint limit,
    bool allowMerge,
    dense1D_uint cavity,
    dense2D_uint cavityEdges,
    dense2D_uint targets,
    dense1D values,
    ref double gain,
    ref uint vertex)
  {
    TetraNodeSet nodes = Mesh.GetElementVertices(element);
    dense1D_uint firstCavity = ScratchA;
    dense1D_uint secondCavity = ScratchB;
    dense1D_uint firstRing = ScratchC;
    dense1D_uint secondRing = ScratchD;
    dense1D_uint mergedRing = ScratchE;
    EdgeKey edge = new EdgeKey();
    bool firstValid = false;
    bool secondValid = false;
    double firstQuality = 0.0;
    double secondQuality = 0.0;
    double floor = 0.0;
    double scaled = 0.0;
    double firstRatio = ratio;
    double secondRatio = ratio;
    double value = 0.0;
    uint none = uint.MaxValue;
    firstRing.clear();
    secondRing.clear();
    cavity.clear();
    cavityEdges.clear();
    vertex = none;
    nodes.MapFaceNodes(edgeIndex, 0U, edge.GetIndices());
    uint first = edge.ValueAt(0U);
    uint second = edge.ValueAt(1U);
    bool moveFirst = !IsOnBoundary(first);
    bool moveSecond = !IsOnBoundary(second);
    if (!moveFirst && !moveSecond)
      return false;
    if (moveFirst)
    {
      Mesh.CollectCavityFresh(first, firstCavity, ref firstValid, element);
      GeometryUtil.RebuildColumnSetsRef((dense2D_uint) Mesh.GetConnectivity(), firstCavity, firstRing.begin(), ref firstRing, first);
      ArrayAlgorithms.SortUintRange(firstRing.begin(), firstRing.end(), firstRing);
      firstRing.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(firstRing.begin(), firstRing.end(), firstRing) - firstRing.begin());
      // With Relaxation below one, the ratio is lowered to the smallest pair value between the
      // endpoint and its other ring vertices, leaving out the edge's own partner.
      if (Relaxation.IsBelowOne())
      {
        uint position = firstRing.begin();
        for (uint count = 0; count < firstRing.size(); ++count)
        {
          uint other = firstRing.getAt(position);
          if (other != second)
          {
            double pairValue = Mesh.GetPairValue(first, other, true);
            firstRatio = Math.Min(firstRatio, pairValue);
          }
          ++position;
        }
      }
      firstQuality = Mesh.GetMinQualityInRange(firstCavity.begin(), firstCavity.end(), firstCavity);
    }
    if (moveSecond)
    {
      Mesh.CollectCavityFresh(second, secondCavity, ref secondValid, element);
      GeometryUtil.RebuildColumnSetsRef((dense2D_uint) Mesh.GetConnectivity(), secondCavity, secondRing.begin(), ref secondRing, second);
      ArrayAlgorithms.SortUintRange(secondRing.begin(), secondRing.end(), secondRing);
      secondRing.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(secondRing.begin(), secondRing.end(), secondRing) - secondRing.begin());
      if (Relaxation.IsBelowOne())
      {
        uint position = secondRing.begin();
        for (uint count = 0; count < secondRing.size(); ++count)
        {
          uint other = secondRing.getAt(position);
          if (other != first)
          {
            double pairValue = Mesh.GetPairValue(second, other, true);
            secondRatio = Math.Min(secondRatio, pairValue);
          }
          ++position;
        }
      }
      secondQuality = Mesh.GetMinQualityInRange(secondCavity.begin(), secondCavity.end(), secondCavity);
    }
    // An invalid cavity stops that endpoint from moving even if it is not marked.
    moveFirst &= firstValid;
    moveSecond &= secondValid;
    if (moveFirst & moveSecond & allowMerge)
    {
      double[] point = new double[3];
      Complex normal = new Complex();
      Complex projected = new Complex();
      bool valid = true;
      // The floor for the merge comes from the worse of the two cavities. For example, qualities
      // 0.4 and 0.2 with stepFraction 0.25 give 0.05.
      floor = stepFraction * Math.Min(firstQuality, secondQuality);
      floor = Math.Max(floor, 1E-12);
      mergedRing.clear();
      // The cavities are sorted first because the merge routine needs sorted input; the rings are
      // already sorted.
      ArrayAlgorithms.SortUintRange(firstCavity.begin(), firstCavity.end(), firstCavity);
      ArrayAlgorithms.SortUintRange(secondCavity.begin(), secondCavity.end(), secondCavity);
      ArrayAlgorithms.MergeSortedInto(firstCavity.begin(), firstCavity.end(), firstCavity, secondCavity.begin(), secondCavity.end(), secondCavity, cavity);
      ArrayAlgorithms.MergeSortedInto(firstRing.begin(), firstRing.end(), firstRing, secondRing.begin(), secondRing.end(), secondRing, mergedRing);
      Mesh.BuildElementAdjacency(cavity, cavityEdges);
      if (Relaxation.IsBelowOne())
      {
        valid = Mesh.TryInterpolateEdge(edge, point, normal);
      }
      else
      {
        Mesh.InterpolateEdge(edge, point);
        normal.Set(0.0);
      }
      if (valid && projectNormals && Mesh.TryFind(point, projected))
        normal.CopyFrom(projected);
      if (valid)
        vertex = Mesh.AddVertex(point, normal);
      // vertex stays none when the interpolation failed or AddVertex refused the point, and either
      // case makes the merge invalid.
      if (vertex == uint.MaxValue)
        valid = false;
      else
        Costs.AddVertex(vertex);
      if (valid)
      {
        double quality = Mesh.GetMinQualityInRange(cavity.begin(), cavity.end(), cavity);
        scaled = Relaxation.Blend(Math.Min(firstRatio, secondRatio), quality);
      }
      if (valid && Selector.TryCollapse(first, second, vertex, mergedRing, floor, cavityEdges, BestEdges, Result, ref value) && value > gain * scaled)
      {
        gain = value / scaled;
        targets.clear();
        values.clear();
        targets.push_back(BestEdges);
        values.push_back(Result, true);
        VectorKernels2.MinimumValueDense(values);
        return true;
      }
      // A failed merge removes its vertex and clears the outputs before the single-endpoint
      // attempts.
      if (vertex != none)
      {
        Costs.RemoveVertex(vertex);
        Mesh.DropNode(vertex);
        vertex = none;
      }
      cavity.clear();
      cavityEdges.clear();
    }
    if (moveFirst)
    {
      floor = Math.Max(stepFraction * firstQuality, 1E-12);
      cavity.push_back(firstCavity, true);
      Mesh.BuildElementAdjacency(cavity, cavityEdges);
      scaled = Relaxation.Blend(firstRatio, firstQuality);
      // value starts at the bar to beat and is passed by reference. On success, gain becomes value
      // / scaled.
      value = gain * scaled;
      if (Selector.TryCollapse(first, firstRing, limit, floor, cavityEdges, BestEdges, Result, ref value, ref vertex))
      {
        gain = value / scaled;
        targets.clear();
        values.clear();
        targets.push_back(BestEdges);
        values.push_back(Result, true);
        VectorKernels2.MinimumValueDense(values);
        return true;
      }
    }
    cavity.clear();
    cavityEdges.clear();
    if (moveSecond)
    {
      floor = Math.Max(stepFraction * secondQuality, 1E-12);
      cavity.push_back(secondCavity, true);
      Mesh.BuildElementAdjacency(cavity, cavityEdges);
      scaled = Relaxation.Blend(secondRatio, secondQuality);
      value = gain * scaled;
      if (Selector.TryCollapse(second, secondRing, limit, floor, cavityEdges, BestEdges, Result, ref value, ref vertex))
      {
        gain = value / scaled;
        targets.clear();
        values.clear();
        targets.push_back(BestEdges);
        values.push_back(Result, true);
        VectorKernels2.MinimumValueDense(values);
        return true;
      }
    }
    cavity.clear();
    cavityEdges.clear();
    vertex = none;
    return false;
  }

  /// <summary>
  /// Looks at each element not yet touched and tries to replace it and its neighbor across one
  /// dominant face with three elements. The counter gives the number of replacements, and the
  /// return value is the best gain ratio.
  /// </summary>
  public double RelaxQuality(dense1D_uint elements, double stepFraction, double threshold, ref uint count)
  {
    MeshEditor.IndexList levels = Mesh.GetTouchedFlags();
    Triangle triangle = new Triangle();
    EdgeKey edge = new EdgeKey();
    uint offset = 0;
    uint neighborOffset = 0;
    double[] areas = new double[4];
    double edgeValue = 1.0;
    double best = 1.0;
    uint none = uint.MaxValue;
    uint nodesPerElement = System.Convert.ToUInt32(MeshOptimizer.ElementShape.NBR_NODES);
    count = 0U;
    if (elements.empty() || IsCancelled())
      return best;
    uint level = levels.NextStamp();
    for (uint index = elements.begin(); index != elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      if (levels.getAt(element) < level)
      {
        Mesh.GetElementOffsets(element, ref offset, ref neighborOffset);
        for (uint face = 0; face < nodesPerElement; ++face)
        {
          TetraNodeSet.CollectFaceNodesFrom1D(face, offset, Mesh.Connectivity, 0U, triangle.GetIndices());
          double area = triangle.ComputeEdgeMetric((dense2D) Mesh.GetPoints());
          areas[(int) face] = area;
        }
        double total = VectorKernels2.SumArray(areas);
        uint neighbor = none;
        uint chosen = none;
        // A face qualifies when its value × 2.414213562373095 is at least the sum over all four
        // faces. For values 1, 1, 1, 3 (sum 6), face 3 qualifies and the others do not; equal
        // values qualify no face. The scan stops at the first qualifying face even when a missing
        // or flagged neighbor or a marked facet blocks that face.
        for (uint side = 0; side < nodesPerElement; ++side)
        {
          double area = areas[(int) side];
          if (!(2.414213562373095 * area < total))
          {
            neighbor = Mesh.Neighbors.getAt(neighborOffset + side);
            if (neighbor == none || IsFlagged(neighbor))
              break;
            TetraNodeSet.CollectFaceNodesFrom1D(side, offset, Mesh.Connectivity, 0U, triangle.GetIndices());
            if (Mesh.IsFacetMarked(triangle))
              break;
            chosen = side;
            break;
          }
        }
        if (chosen < nodesPerElement)
        {
          // slot is the element's position in the neighbor's adjacency, which identifies the
          // neighbor's node opposite the shared face.
          uint slot = Mesh.FindNeighborSlot(neighbor, element);
          ActiveSet.clear();
          ActiveSet.push_back(element, neighbor);
          double quality = Mesh.GetMinQualityInRange(ActiveSet.begin(), ActiveSet.end(), ActiveSet);
          double scaled = Relaxation.Blend(1.0, quality);
          double floor = Math.Max(stepFraction * quality, 1E-12);
          TargetEdges.clear();
          WorkingSet.clear();
          if (TryBuildTetrahedra(element, chosen, neighbor, slot, floor, TargetEdges, WorkingSet))
          {
            double minValue = VectorKernels2.MinimumValueDense(WorkingSet);
            if (Relaxation.IsBelowOne())
            {
              uint firstNode = TargetEdges.functorMethod(0U, 0U);
              uint secondNode = TargetEdges.functorMethod(1U, 0U);
              edge = new EdgeKey(firstNode, secondNode);
              edgeValue = Mesh.GetEdgeValue(edge, true);
            }
            double value = Relaxation.Blend(edgeValue, minValue);
            SourceEdges.clear();
            Mesh.BuildElementAdjacency(ActiveSet, SourceEdges);
            value *= Costs.Score(SourceEdges, TargetEdges);
            // The swap is accepted when value is at least threshold × scaled and the mesh takes
            // the replacement.
            if (!(value < threshold * scaled) && Mesh.TryReplaceElements(ActiveSet, TargetEdges, WorkingSet, PendingSet))
            {
              Costs.Commit(SourceEdges, TargetEdges);
              best = Math.Max(best, value / scaled);
              ++count;
            }
          }
        }
      }
    }
    if (count > 0U)
      FilterByLevel(elements);
    return best;
  }

  /// <summary>
  /// Builds the three elements that join the node at position face of the element to the neighbor's
  /// node at slot, one through each edge of the shared face. Each new element must have quality
  /// above floor; the first to fail stops the build.
  /// </summary>
  public bool TryBuildTetrahedra(uint element, uint face, uint neighbor, uint slot, double floor, dense2D_uint tetrahedra, dense1D values)
  {
    uint columns = tetrahedra.cols();
    uint size = values.size();
    TetraNodeSet nodes = Mesh.GetElementVertices(element);
    TetraNodeSet neighborNodes = Mesh.GetElementVertices(neighbor);
    uint apex = nodes.GetNode(face);
    uint opposite = neighborNodes.GetNode(slot);
    TetraNodeSet tetrahedron = new TetraNodeSet();
    Triangle triangle = new Triangle();
    bool valid = true;
    // The swap is refused if any other neighbor of the element is also adjacent to neighbor, as
    // FindNeighborSlot reports with a slot below 4.
    for (uint side = 0; valid && side < 4U; ++side)
    {
      if (side != face)
      {
        uint adjacent = Mesh.FindNeighborIndex(element, side);
        valid = adjacent == uint.MaxValue || !(Mesh.FindNeighborSlot(neighbor, adjacent) < 4U);
      }
    }
    if (!valid)
      return false;
    nodes.StoreFace(face, triangle);
    tetrahedron.SetNode(0U, apex);
    tetrahedron.SetNode(1U, opposite);
    tetrahedron.SetNode(2U, triangle.GetNodeAt(0U));
    tetrahedron.SetNode(3U, triangle.GetNodeAt(1U));
    double quality = Mesh.EvaluateElementNodes(tetrahedron);
    tetrahedra.__push_back(tetrahedron.GetIndices(), 1U);
    values.push_back(quality);
    valid = quality > floor;
    if (valid)
    {
      tetrahedron.SetNode(0U, apex);
      tetrahedron.SetNode(1U, opposite);
      tetrahedron.SetNode(2U, triangle.GetNodeAt(1U));
      tetrahedron.SetNode(3U, triangle.GetNodeAt(2U));
      quality = Mesh.EvaluateElementNodes(tetrahedron);
      tetrahedra.__push_back(tetrahedron.GetIndices(), 1U);
      values.push_back(quality);
      valid = quality > floor;
    }
    if (valid)
    {
      tetrahedron.SetNode(0U, apex);
      tetrahedron.SetNode(1U, opposite);
      tetrahedron.SetNode(2U, triangle.GetNodeAt(2U));
      tetrahedron.SetNode(3U, triangle.GetNodeAt(0U));
      quality = Mesh.EvaluateElementNodes(tetrahedron);
      tetrahedra.__push_back(tetrahedron.GetIndices(), 1U);
      values.push_back(quality);
      valid = quality > floor;
    }
    // On failure, the output table and values are resized to their sizes on entry, so a rejected
    // attempt leaves no partial elements.
    if (!valid)
    {
      tetrahedra.resize(tetrahedra.rows(), columns);
      values.resize(size);
    }
    return valid;
  }

  /// <summary>
  /// Picks one edge per element to split and hands the pairs to ApplyPairs. When force is set,
  /// every element yields a pair, and an element with no usable edge gets a centroid vertex
  /// instead.
  /// </summary>
  public void CollectSwaps(
    dense1D_uint elements,
    ref uint budget,
    dense1D_uint inserted,
    bool force)
  {
    List<Tuple<uint, uint>> pairs = new List<Tuple<uint, uint>>();
    EdgeKey edge = new EdgeKey();
    double[] lengths = new double[6];
    uint none = uint.MaxValue;
    uint edgeCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_EDGES);
    if (budget == 0U || elements.empty())
      return;
    if (IsCancelled())
      return;
    for (uint index = elements.begin(); index != elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      uint offset = Mesh.GetElementOffset(element);
      for (uint edgeIndex = 0; edgeIndex < edgeCount; ++edgeIndex)
      {
        edge = new EdgeKey();
        TetraNodeSet.CopyEdgeNodesFrom2D(edgeIndex, offset, (dense2D_uint) Mesh.Connectivity, 0U, edge.GetIndices());
        if (Relaxation.IsBelowOne())
          lengths[(int) edgeIndex] = Mesh.GetEdgeValue(edge, false);
        else
          lengths[(int) edgeIndex] = Mesh.GetEdgeLength(edge);
      }
      double longest;
      if (!force)
      {
        // The longest edge, halved or quartered, is the minimum length a split edge must exceed;
        // forced runs accept any edge.
        longest = VectorKernels2.MaximumValueArray(lengths);
        if (Relaxation.IsBelowOne())
          longest *= 0.5;
        else
          longest *= 0.25;
      }
      else
      {
        longest = 0.0;
      }
      uint chosen = none;
      // Picks the longest unmarked edge above the cutoff. For example, with edges up to 4 and
      // Relaxation not below one, the cutoff is 1, so if the 4-long edge is marked, an unmarked
      // 3-long edge is chosen.
      for (uint edgeIndex = 0; edgeIndex < edgeCount; ++edgeIndex)
      {
        edge = new EdgeKey();
        TetraNodeSet.CopyEdgeNodesFrom2D(edgeIndex, offset, (dense2D_uint) Mesh.Connectivity, 0U, edge.GetIndices());
        double length = lengths[(int) edgeIndex];
        if (length > longest && !Mesh.IsEdgeMarked(edge))
        {
          longest = length;
          chosen = edgeIndex;
        }
      }
      if (force || chosen != none)
        pairs.Add(new Tuple<uint, uint>(element, chosen));
    }
    ApplyPairs(pairs, ref budget, inserted);
    FilterByLevel(elements);
  }

  /// <summary>
  /// Adds one vertex per pair in list order, stopping once the budget reaches zero. An edge index
  /// inserts at the edge's interpolated point into the cavity around that edge. The index
  /// uint.MaxValue inserts at the centroid of the element's four nodes, into that element alone.
  /// Elements touched earlier in the call are skipped.
  /// </summary>
  public void ApplyPairs(List<Tuple<uint, uint>> pairs, ref uint budget, dense1D_uint inserted)
  {
    MeshEditor.IndexList levels = Mesh.GetTouchedFlags();
    double[] weights = new double[3]
    {
      0.25,
      0.25,
      0.25
    };
    TetraNodeSet nodes = new TetraNodeSet();
    EdgeKey edge = new EdgeKey();
    double[] point = new double[3];
    Complex normal = new Complex();
    Complex projected = new Complex();
    uint edgeIndex = 0;
    uint element = 0;
    bool valid = true;
    bool cavityValid = false;
    uint none = uint.MaxValue;
    if (pairs.Count == 0)
      return;
    if (IsCancelled())
      return;
    uint level = levels.NextStamp();
    Mesh.CurrentPass = 2U;
    foreach (Tuple<uint, uint> pair in pairs)
    {
      if (budget == 0U)
        return;
      element = pair.Item1;
      edgeIndex = pair.Item2;
      if (levels[element] < level)
      {
        nodes = Mesh.GetElementVertices(element);
        valid = true;
        if (edgeIndex != none)
        {
          nodes.LoadFromEdge(edgeIndex, edge);
          if (Relaxation.IsBelowOne())
          {
            valid = Mesh.TryInterpolateEdge(edge, point, normal);
          }
          else
          {
            Mesh.InterpolateEdge(edge, point);
            normal.Set(0.0);
          }
          Mesh.CollectEdgeCavityList(edge, ActiveSet, ref cavityValid, element);
          valid &= cavityValid;
        }
        else
        {
          // The point is the mean of the four node coordinates, and the four weights of 0.25 pass
          // the same averaging to the metric.
          GeometryUtil.ComputeColumnMeansOf((dense2D) Mesh.GetPoints(), nodes, point);
          if (Relaxation.IsBelowOne())
          {
            if (weights.Length == 3)
              valid = Mesh.GetMetrics().TryReduce(weights, nodes.GetNode(0U), nodes.GetNode(1U), nodes.GetNode(2U), nodes.GetNode(3U), normal);
            else
              valid = Mesh.GetMetrics().TryBlend(weights, nodes.GetNode(0U), nodes.GetNode(1U), nodes.GetNode(2U), nodes.GetNode(3U), normal);
          }
          ActiveSet.clear();
          ActiveSet.push_back(element);
        }
        if (valid && !AnyNodeFlagged(ActiveSet))
        {
          if (projectNormals && Mesh.TryFind(point, projected))
            normal.CopyFrom(projected);
          uint vertex = Mesh.AddVertex(point, normal);
          // If the mesh refuses a new vertex, the rest of the pairs are abandoned.
          if (vertex == none)
            return;
          // On success, the budget and the cost model are updated. On failure, the vertex is
          // dropped so no orphan vertex stays in the mesh.
          if (Mesh.TryApplyWithTopology(vertex, ActiveSet, SourceEdges, 1E-12))
          {
            --budget;
            inserted.push_back(vertex);
            TargetEdges.clear();
            Mesh.BuildElementAdjacency(ActiveSet, TargetEdges);
            Costs.AddVertex(vertex);
            Costs.Commit(SourceEdges, TargetEdges);
          }
          else
            Mesh.DropNode(vertex);
        }
      }
    }
  }

  /// <summary>
  /// For each element, checks its four face neighbors. A neighbor that exists, is not flagged and
  /// has quality of at least minQuality gets a centroid insertion, unless the shared facet is
  /// marked.
  /// </summary>
  public void CollectNodeMoves(dense1D_uint elements, double minQuality, ref uint budget, dense1D_uint inserted)
  {
    List<Tuple<uint, uint>> pairs = new List<Tuple<uint, uint>>();
    Triangle triangle = new Triangle();
    uint offset = 0;
    uint neighborOffset = 0;
    uint nodesPerElement = System.Convert.ToUInt32(MeshOptimizer.ElementShape.NBR_NODES);
    if (budget == 0U)
      return;
    if (IsCancelled())
      return;
    for (uint index = elements.begin(); index != elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      Mesh.GetElementOffsets(element, ref offset, ref neighborOffset);
      uint face = 0;
      while (face < nodesPerElement)
      {
        uint neighbor = Mesh.Neighbors.getAt(neighborOffset);
        if (neighbor != uint.MaxValue && (neighbor >= Convert.ToUInt32(NodeFlags.Count) || !NodeFlags[Convert.ToInt32(neighbor)]) && !(Mesh.GetShapeQuality(neighbor) < minQuality))
        {
          TetraNodeSet.CollectFaceNodesFrom1D(face, offset, Mesh.Connectivity, 0U, triangle.GetIndices());
          if (!Mesh.IsFacetMarked(triangle))
            pairs.Add(new Tuple<uint, uint>(neighbor, uint.MaxValue));
        }
        ++face;
        ++neighborOffset;
      }
    }
    ApplyPairs(pairs, ref budget, inserted);
    FilterByLevel(elements);
  }

  /// <summary>
  /// Enabled gives a schedule of 0.9 over 4 steps, a penalty range of [r, 2.5r] and a weight of
  /// 0.4. Disabled restores the neutral values 1.0 and 0, a range of [0, 0] and a weight of 1.0.
  /// </summary>
  public void ConfigureSmoothing(bool enable, double relaxation)
  {
    if (enable)
    {
      Schedule.Set(0.9, 4U);
      Penalty.SetRange(relaxation, 2.5 * relaxation);
      Weights.SetWeight(0.4);
    }
    else
    {
      Schedule.Set(1.0, 0U);
      Penalty.SetRange(0.0, 0.0);
      Weights.SetWeight(1.0);
    }
  }

  /// <summary>
  /// The bound for TryEdgeFlip is the product of the schedule factor for the node count, the
  /// penalty factor and the weight.
  /// </summary>
  public double ComputeBound(uint count) => Schedule.FactorFor(count) * (Penalty.Factor() * Weights.GetWeight());

  /// <summary>
  /// Keeps, in order, only the elements whose shape quality is below the threshold. Each kept entry
  /// is passed to insert at the running kept position, and the list is then resized to the kept
  /// count.
  /// </summary>
  public void FilterByQuality(double threshold, dense1D_uint elements)
  {
    uint index;
    uint kept;
    for (index = kept = elements.begin(); index < elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      if (Mesh.GetShapeQuality(element) < threshold)
      {
        elements.insert(kept, element);
        ++kept;
      }
    }
    elements.resize(kept - elements.begin());
  }

  /// <summary>
  /// Uses the current stamp without advancing it, so it drops the elements stamped since the last
  /// NextStamp call.
  /// </summary>
  public void FilterByLevel(dense1D_uint elements)
  {
    MeshEditor.IndexList levels = Mesh.GetTouchedFlags();
    uint level = levels.Stamp();
    uint index;
    uint kept;
    for (index = kept = elements.begin(); index < elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      if (levels.getAt(element) < level)
      {
        elements.insert(kept, elements.getAt(index));
        ++kept;
      }
    }
    elements.resize(kept - elements.begin());
  }

  /// <summary>
  /// Keeps only the elements whose four node entries are all marked in the mesh.
  /// </summary>
  public void FilterByContainment(dense1D_uint elements)
  {
    uint offset;
    uint index;
    uint kept;
    uint nodesPerElement = System.Convert.ToUInt32(MeshOptimizer.ElementShape.NBR_NODES);
    for (index = kept = elements.begin(); index < elements.end(); ++index)
    {
      uint element = elements.getAt(index);
      offset = Mesh.GetElementOffset(element);
      if (Mesh.AllMarkedInRange(offset, offset + nodesPerElement, (dense2D_uint) Mesh.Connectivity))
      {
        elements.insert(kept, elements.getAt(index));
        ++kept;
      }
    }
    elements.resize(kept - elements.begin());
  }

  /// <summary>
  /// Resizes flags to the element count with every entry false, then copies the overlapping part of
  /// FixedMask. An element ends up flagged when it is active and either uncolored or fixed. For
  /// example, an active colored element that FixedMask does not flag stays movable, and an inactive
  /// element is never flagged.
  /// </summary>
  public void SyncFixedMask(List<bool> flags)
  {
    uint elementCount = Mesh.GetElementCount();
    flags.Clear();
    flags.Capacity = Convert.ToInt32(Mesh.GetElementCapacity());
    for (int index = flags.Count - 1; (long) index >= (long) elementCount; --index)
      flags.RemoveAt(index);
    for (int count = flags.Count; (long) count < (long) elementCount; ++count)
      flags.Add(false);
    if (FixedMask != null)
      ArrayAlgorithms.CopyBoolRange(0, Math.Min(FixedMask.Count, flags.Count), FixedMask, 0, flags);
    for (uint element = 0; element < elementCount; ++element)
    {
      int index = System.Convert.ToInt32(element);
      flags[index] = Mesh.IsElementActive(element) && (!Mesh.IsElementColored(element) || flags[index]);
    }
  }

  /// <summary>
  /// NodeFlags must be rebuilt first, because the loop below reads it. The mesh's active marks are
  /// applied last, after the nodes of flagged elements have been set.
  /// </summary>
  public void RebuildBoundaryMask()
  {
    uint elementCount = Mesh.GetElementCount();
    uint offset = 0;
    uint facesPerElement = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
    SyncFixedMask(NodeFlags);
    BoundaryMask.Clear();
    for (int index = BoundaryMask.Count - 1; (long) index >= (long) Mesh.GetVertexCount(); --index)
      BoundaryMask.RemoveAt(index);
    for (int count = BoundaryMask.Count; (long) count < (long) Mesh.GetVertexCount(); ++count)
      BoundaryMask.Add(false);
    if (BaseBoundaryMask != null)
      ArrayAlgorithms.CopyBoolRange(0, Math.Min(BaseBoundaryMask.Count, BoundaryMask.Count), BaseBoundaryMask, 0, BoundaryMask);
    for (uint element = 0; element < elementCount; ++element)
    {
      // The four connectivity entries starting at the element's offset are its nodes, and each one
      // is marked.
      if (NodeFlags[Convert.ToInt32(element)] && Mesh.TryGetElementOffset(element, ref offset))
      {
        uint face = 0;
        while (face < facesPerElement)
        {
          uint node = Mesh.Connectivity.getAt(offset);
          BoundaryMask[Convert.ToInt32(node)] = true;
          ++face;
          ++offset;
        }
      }
    }
    Mesh.GetActiveMarks().CopyFlagsInto(BoundaryMask);
  }

  /// <summary>
  /// Every vertex in the list must be below the mesh's vertex count, since that is the length the
  /// mask is resized to.
  /// </summary>
  public void MarkBoundary(dense1D_uint vertices)
  {
    for (int index = BoundaryMask.Count - 1; (long) index >= (long) Mesh.GetVertexCount(); --index)
      BoundaryMask.RemoveAt(index);
    for (int count = BoundaryMask.Count; (long) count < (long) Mesh.GetVertexCount(); ++count)
      BoundaryMask.Add(false);
    for (uint index = vertices.begin(); index != vertices.end(); ++index)
    {
      uint vertex = vertices.getAt(index);
      BoundaryMask[Convert.ToInt32(vertex)] = true;
    }
  }

  public void UnmarkBoundary(dense1D_uint vertices)
  {
    for (int index = BoundaryMask.Count - 1; (long) index >= (long) Mesh.GetVertexCount(); --index)
      BoundaryMask.RemoveAt(index);
    for (int count = BoundaryMask.Count; (long) count < (long) Mesh.GetVertexCount(); ++count)
      BoundaryMask.Insert(count, false);
    for (uint index = vertices.begin(); index != vertices.end(); ++index)
    {
      uint vertex = vertices.getAt(index);
      BoundaryMask[Convert.ToInt32(vertex)] = false;
    }
  }

  private bool HasFailed() => Monitor.HasError();

  /// <summary>
  /// Polled before each stage of the optimizer. Moves already applied stay in place when the run is
  /// cancelled.
  /// </summary>
  public bool IsCancelled() => Monitor.CheckAbort();

  private void WriteOutput(uint level, string text) => Monitor.WriteOutput(level, text);
}

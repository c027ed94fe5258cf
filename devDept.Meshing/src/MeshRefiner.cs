/*
 * Builds a simplex mesh in an axis-aligned box around a set of nodes and inserts those nodes one
 * by one, then labels connected element groups. Refine sizes the box from the input bounds and
 * seeds it with two triangles or five tetrahedra. It can first scatter random sample vertices,
 * then pushes each node through ProcessRange: TryExpandNode finds elements near the node,
 * GrowRegion widens them into a cavity, Solver.RefineMesh processes it, and TryCommitRegion writes
 * it back. Failed nodes are retried until a pass stops shrinking the failure list. LabelComponents
 * and ColorNodes flood-fill element colors across faces. Capacity serves as a shared visited set,
 * so each user resets it first.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;

internal class MeshRefiner : MeshEditor
{
  public RefinementOptions Options;
  /// <summary>
  /// Pass value handed to Solver.RefineMesh. Refine sets 0 for sampling and retry passes and 1 for
  /// the main pass, then restores the caller's value.
  /// </summary>
  public uint CurrentPass;
  /// <summary>
  /// Corners of the working box. Refine sets them to the centre minus and plus the half-width, and
  /// both seed builders read them.
  /// </summary>
  public double[] SpanVectorA;
  public double[] SpanVectorB;
  public NearestLocator NodeSet;
  public MeshWorkspace Region;
  /// <summary>
  /// Feeds Shuffle, SamplePoints and RefineMesh; ClearState reseeds it with 1, the same value the
  /// constructors pass.
  /// </summary>
  public ConvergenceTracker RandomSource;
  public IterationControl Picker;
  /// <summary>
  /// ColumnMarks, BoundaryCounts, BoundaryIndex, Groups and ProjectedNodes hold the slice copy that
  /// TryBuildSlice fills and that the Acceptor it creates searches.
  /// </summary>
  public Geometry ColumnMarks;
  public SparseColumnMatrix BoundaryCounts;
  public SparseColumnMatrix BoundaryIndex;
  public ElementSet Topology;
  public NearestLocator ProjectedNodes;
  /// <summary>
  /// CurrentMesh starts as InitialMesh; IsInitialMesh compares the two by reference, so it is true
  /// until TryBuildSlice succeeds.
  /// </summary>
  public Acceptor InitialMesh;
  public Acceptor CurrentMesh;
  public dense1D_uint SelectedNodes = new dense1D_uint();
  public MeshRefiner3 Solver = new MeshRefiner3();
  /// <summary>
  /// Optional per-element exclusion mask: a null list, or an index past its end, counts as not
  /// excluded (see IsExcluded).
  /// </summary>
  public List<bool> ExcludedNodes = new List<bool>();
  /// <summary>
  /// TryBuildSlice fills both: GroupSizes gets a copy of the color array, and Groups is rebuilt
  /// from BoundaryCounts.
  /// </summary>
  public dense1D_uint Groups = new dense1D_uint();
  public dense1D_int GroupSizes = new dense1D_int();

  public MeshRefiner(SegmentMath mesh,
    MeshConfig config,
    QualityEvaluator evaluator, ElementSet elements,
    MeshRefiner2 refiner,
    RefinementOptions options,
    ConvexHullTool.ConvexHullOptions sink) :
    base(mesh, config, evaluator, elements, refiner, options, sink)
  {
    uint dim = Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    uint nbr_boundaries = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);

    Options = options;
    CurrentPass = 0;
    SpanVectorA = new double[dim];
    SpanVectorB = new double[dim];
    // Runs after the base constructor, so it indexes the inherited Points, Connectivity, Neighbors
    // and Ancestors of this mesh.
    NodeSet = new NearestLocator(Points, Connectivity, (dense2D_uint)Neighbors, Ancestors);

    Region = new MeshWorkspace();
    Solver = new MeshRefiner3();

    // Replaces the field initializer's empty list; with null, IsExcluded returns false for every
    // element.
    ExcludedNodes = null;
    RandomSource = new ConvergenceTracker(1);
    // Picker shares RandomSource here, so its draws and the sampling draws come from one sequence.
    Picker = new IterationControl(RandomSource, nbr_boundaries);

    ColumnMarks = new Geometry(dim);
    BoundaryCounts = new SparseColumnMatrix(Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));
    BoundaryIndex = new SparseColumnMatrix(nbr_boundaries);
    Groups = new dense1D_uint();
    GroupSizes = new dense1D_int();
    Topology = new ElementSet(mesh);
    // Built over the slice arrays, which stay empty until TryBuildSlice copies a mesh into them.
    ProjectedNodes = new NearestLocator((dense2D)ColumnMarks, (dense2D_uint)BoundaryCounts,
      (dense2D_uint)BoundaryIndex, Groups);

    InitialMesh = new Acceptor(Metrics, NodeSet, true, new MeshEditor.ColorFilter(Colors), null);
    CurrentMesh = InitialMesh;
  }

  /// <summary>
  /// Parameterless form: default options, an ElementSet with no mesh, and ExcludedNodes left as the
  /// empty list from its initializer.
  /// </summary>
  public MeshRefiner()
  {
    uint dim = Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    uint nbr_boundaries = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);

    Options = new RefinementOptions();
    CurrentPass = 0;
    SpanVectorA = new double[dim];
    SpanVectorB = new double[dim];
    NodeSet = new NearestLocator(Points, Connectivity, (dense2D_uint)Neighbors, Ancestors);

    Region = new MeshWorkspace();
    Solver = new MeshRefiner3();

    RandomSource = new ConvergenceTracker(1);
    // Unlike the other constructor, Picker gets its own tracker here; ClearState later passes
    // RandomSource to Picker.Reset.
    Picker = new IterationControl(new ConvergenceTracker(1), nbr_boundaries);

    ColumnMarks = new Geometry(dim);
    BoundaryCounts = new SparseColumnMatrix(Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));
    BoundaryIndex = new SparseColumnMatrix(nbr_boundaries);
    Groups = new dense1D_uint();
    GroupSizes = new dense1D_int();
    Topology = new ElementSet();
    ProjectedNodes = new NearestLocator((dense2D)ColumnMarks, (dense2D_uint)BoundaryCounts,
      (dense2D_uint)BoundaryIndex, Groups);

    InitialMesh = new Acceptor(Metrics, NodeSet, true, new MeshEditor.ColorFilter(Colors), null);
    CurrentMesh = InitialMesh;
  }

  public dense1D_uint GetSelectedNodes()
  {
    return SelectedNodes;
  }

  public void Reset()
  {
    // Clears this class's helpers before the base mesh is reset.
    ClearState();
    ResetMesh();
  }

  /// <summary>
  /// Returns the helper structures to their constructed state. CurrentMesh, Options and
  /// ExcludedNodes are left as they are.
  /// </summary>
  public void ClearState()
  {
    CurrentPass = 0;
    SelectedNodes.clear_hard();
    NodeSet.ClearIndex();
    Region.ResetHard();
    RandomSource.Reseed(1);
    Picker.Reset(RandomSource);
    ColumnMarks.clear_hard();
    BoundaryCounts.clear_hard();
    BoundaryIndex.clear_hard();

    Groups.clear_hard();
    GroupSizes.clear_hard();
    Topology.clear_hard();
    ProjectedNodes.ClearIndex();
  }

  public bool TryAcceptPair(uint el_, uint lnod_)
  {
    // NodeSet is queried only when ReserveCapacity succeeds. Refine calls this with a size
    // estimate and ignores the result.
    bool ptag = this.ReserveCapacity(el_, lnod_);
    if (ptag)
      ptag = NodeSet.ContainsVertex(el_);

    return ptag;
  }

  /// <summary>
  /// Like DropNode, but calls ClearAncestor instead of RemoveVertex after taking the vertex out of
  /// NodeSet.
  /// </summary>
  public void RemoveNode(uint i_)
  {
    NodeSet.RemoveVertex(i_);
    this.ClearAncestor(i_);
  }

  public void DropNode(uint i_)
  {
    NodeSet.RemoveVertex(i_);
    this.RemoveVertex(i_);
  }

  /// <summary>
  /// Passes one index range to NodeSet.CountInRange and then to RemoveVertexRange. Refine uses it
  /// on sampled nodes that failed to insert.
  /// </summary>
  public void InsertRange(uint el_, uint lnod_, dense1D_uint edg)
  {
    NodeSet.CountInRange(el_, lnod_, edg);
    this.RemoveVertexRange(el_, lnod_, edg);
  }

  /// <summary>
  /// Drops each valid vertex from first_ onward whose ancestor entry is uint.MaxValue. For example,
  /// with columns 8 to 11 where only 9 and 11 are unset, calling with 8 drops two and returns 2.
  /// </summary>
  public uint RemoveFreeColumns(uint first_)
  {
    uint nbr_elts = Points.cols();
    uint nbr_added_elts = 0;
    uint last_status = uint.MaxValue;
    for (uint i = first_; i < nbr_elts; ++i)
    {
      if (Ancestors[i] == last_status && Points.is_valid_col(i))
      {
        DropNode(i);
        ++nbr_added_elts;
      }
    }
    return nbr_added_elts;
  }

  public void RebuildBoundaries()
  {
    dense1D_uint closest = new dense1D_uint();
    // The reserve size scales the element count by ToleranceFactor.
    closest.reserve(Connectivity.cols() * (uint)TetraNodeSet.ToleranceFactor(), 1);

    // CollectElementsWhere receives Capacity through the selection state, so marks left by an
    // earlier pass are cleared first.
    Capacity.Reset();
    this.CollectElementsWhere(new MeshUtils.SelectionState(closest, Capacity));
    GeometryUtil.InitBoundsAndUpdate(Points, closest.begin(), closest.end(), closest, SpanVectorA, SpanVectorB);
    NodeSet.FindNearest(SpanVectorA, SpanVectorB, closest);
  }

  public NearestLocator GetNodeSet()
  {
    return NodeSet;
  }

  public Acceptor GetCurrentMesh()
  {
    return CurrentMesh;
  }

  public bool IsInitialMesh()
  {
    return object.ReferenceEquals(CurrentMesh, InitialMesh);
  }

  /// <summary>
  /// Resets element indexing, then slices the whole mesh with its own colors. A false result from
  /// TryBuildSlice is ignored, which leaves CurrentMesh unchanged.
  /// </summary>
  public void Prepare()
  {
    ResetElementIndexing();
    dense2D_uint edg = Connectivity;
    TryBuildSlice(edg, Colors);
  }

  public bool TryBuildSlice(dense2D_uint edg, dense1D_int bnd)
  {
    dense1D_uint s = new dense1D_uint();
    double[] centroid, e0, e1, f0;
    dense1D_uint m_tmp_nodes = new dense1D_uint();
    uint dim = Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    e0 = new double[dim];
    e1 = new double[dim];
    f0 = new double[dim];
    centroid = new double[dim];

    double sc11 = 0, sc12 = 0;
    uint undefined = uint.MaxValue;

    dense1D_uint list_n = new dense1D_uint();
    // s is filled from edg and then serves as the node list for the bounds, the renumbering and
    // the final locator search.
    DenseMeshOperations.UnionUniqueIndicesFromMatrix(s, edg, list_n);

    GeometryUtil.InitBoundsAndUpdate(Points, s.begin(), s.end(), s, e0, e1);

    VectorKernels.Difference(e1, e0, f0);

    Tuple<double, double> epb = VectorKernels2.MinMaxArray(f0);
    sc11 = (epb.Item1);
    sc12 = (epb.Item2);

    // Fails on an unbounded or negative Item2 extent, or a zero Item1 extent, before BoundaryIndex
    // or any other slice array is touched.
    if (sc12 == double.MaxValue || !ArrayAlgorithms.IsNonNegative(sc12) || sc11 == 0)
      return false;

    // A minimum evaluation at or below 1e-12 also aborts; the same tolerance is used throughout
    // this class.
    if (this.ComputeMinEvaluation(edg, 1e-12) <= 1e-12)
      return false;

    dense2D_uint new_edg = new dense2D_uint();
    // BuildNeighbors signals failure with a negative return.
    if (CavityOps.BuildNeighbors(edg, new_edg, 2, 5u) < 0)
      return false;

    BoundaryIndex.CopyFrom(new_edg, Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));

    // edg reaches BoundaryCounts through a temporary matrix with NBR_BOUNDARIES rows.
    SparseColumnMatrix copy_adf = new SparseColumnMatrix(Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));
    copy_adf.CopyFrom(edg, copy_adf.GetRowCount());
    BoundaryCounts.CopyFromMatrix(copy_adf);

    // Maps old node index to slice index. Entries not in s stay uint.MaxValue.
    m_tmp_nodes.resize(Points.cols(), undefined);
    uint lnod_ = 0;
    for (lnod_ = s.begin(); lnod_ != s.end(); ++lnod_)
    {
      uint m_i = s.getAt(lnod_);
      uint new_index = m_i;

      // A node that already has an ancestor element is duplicated so the slice owns its own
      // vertex. If DuplicateVertex returns 120 for node 7, entry 7 becomes 120, and both
      // renumberings below rewrite 7 as 120.
      if (Ancestors.getAt(m_i) != undefined)
        new_index = DuplicateVertex(m_i);

      m_tmp_nodes.insert(m_i, new_index);
    }

    MeshChecks.Renumber((dense1D_uint)BoundaryCounts, m_tmp_nodes);
    MeshChecks.Renumber(s, m_tmp_nodes);
    GroupSizes.copy(bnd);

    // Copied after the duplication loop, so ColumnMarks includes the new vertex columns.
    ColumnMarks.AssignFromMatrix(Points);
    Topology.shallow_copy(Metrics);
    Groups.clear();
    MeshChecks.PrepareNodeTable((dense2D_uint)BoundaryCounts, Groups);

    MeshEditor.BuildColoredNodeIndex(BoundaryCounts, GroupSizes, Groups);

    // Rebuilds the box as a cube around the old box's midpoint with half-width sc12. From
    // (0,0,0)-(4,2,2) with sc12 = 4, the new box is (-2,-3,-3)-(6,5,5).
    ArrayFactory.CreateColumnVector(f0, sc12);
    VectorKernels.ScaleSumAll(0.5, e1, e0, centroid);
    VectorKernels.Difference(centroid, f0, e0);
    VectorKernels.AddAll(centroid, f0, e1);

    ProjectedNodes.FindNearest(e0, e1, s);

    // The new Acceptor keeps InitialMesh as its last argument; from here IsInitialMesh returns
    // false.
    CurrentMesh = new Acceptor(Topology, ProjectedNodes, false, new MeshEditor.ColorFilter(GroupSizes), InitialMesh);

    return true;
  }

  public bool TryFindNode(double[] p, ref uint el_, Complex l)
  {
    // A null CurrentMesh gives false without touching el_.
    return CurrentMesh != null && CurrentMesh.TryStep(p, ref el_, l);
  }

  public bool TryFind(double[] p, Complex l)
  {
    // uint.MaxValue is passed as the start element, and the element found is discarded.
    uint el = uint.MaxValue;
    return TryFindNode(p, ref el, l);
  }

  public void
Refine(
  dense1D_uint edg,
  double[] e0,
  double[] e1,
  double threshold,
  double beta_k,
  Logger cb
)

  {
    dense1D_uint list_border_node, second_list;
    double[] centroid, tmp;
    Logger call_cb;
    uint nm;
    // Saved so CurrentPass can be restored on normal exit. The early returns below leave it
    // untouched, since they happen before it changes.
    uint timer = CurrentPass;
    double len, alpha, estimated_len, volume;
    uint dim = Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    centroid = new double[dim];
    tmp = new double[dim];
    list_border_node = new dense1D_uint();
    second_list = new dense1D_uint();

    // An empty node list returns without reporting anything to cb.
    if (edg.empty())
      return;

    //Anisotropic scaling
    VectorKernels.Difference(e1, e0, tmp);
    Tuple<double, double> abp = VectorKernels2.MinMaxArray(tmp);
    estimated_len = (abp.Item1);
    alpha = (abp.Item2);

    // Item2 drives the box size, so a non-finite or negative value is reported as a data error; a
    // zero Item1 is reported as a boundary error.
    if (alpha == double.MaxValue || !ArrayAlgorithms.IsNonNegative(alpha))
    {
      cb.SetDataError(ResourceStrings.Lookup(1472305497), ResourceStrings.Lookup(1472305512));
      return;
    }
    else if (estimated_len == 0)
    {
      cb.SetBoundaryError(ResourceStrings.Lookup(1472305546), ResourceStrings.Lookup(1472305553));
      return;
    }

    // Half-width of the working box. With Item2 = 10 and threshold 3, len is 15 and the box spans
    // 30 per axis around the centre.
    len = alpha * (0.5 * threshold);
    ArrayFactory.CreateColumnVector(tmp, len);

    VectorKernels.ScaleSumAll(0.5, e1, e0, centroid);
    VectorKernels.Difference(centroid, tmp, SpanVectorA);
    VectorKernels.AddAll(centroid, tmp, SpanVectorB);

    // Two coordinates select the two-triangle seed; anything else uses the five-tetrahedron seed.
    if (SpanVectorA.Length == 2)
      volume = InitializeTriangle(SpanVectorA, SpanVectorB);
    else
      volume = InitializeQuad(SpanVectorA, SpanVectorB);

    // A degenerate seed is reported as a boundary error, after its vertices and elements have
    // already been added.
    if (volume < 1e-12)
    {
      cb.SetBoundaryError(ResourceStrings.Lookup(1472305546), ResourceStrings.Lookup(1472305588));
      return;
    }

    // The forked callback runs over edg.size() steps; ProcessRange advances it once per node.
    call_cb = cb.ForkWithTime(1, edg.size());

    NodeSet.FindNearestInRange(SpanVectorA, SpanVectorB);
    IdPool.SetBounds(SpanVectorA, SpanVectorB);

    // Convert.ToUInt32 rounds to the nearest integer with ties to even. beta_k 0.3 gives a factor
    // of 1, while 0.5 and 1.5 both give 2, so nm is that factor times edg.size().
    nm = Convert.ToUInt32(1 + beta_k) * edg.size();
    TryAcceptPair(nm, Convert.ToUInt32(nm / TetraNodeSet.ToleranceFactor()));

    if (beta_k > 0)
    {
      // Truncated sample count: 1000 nodes with beta_k 0.25 give 250 random vertices.
      uint random_edg_pos = (uint)(edg.size() * beta_k);
      SamplePoints(e0, e1, random_edg_pos, threshold, second_list);
      CurrentPass = 0;
      // Sampled vertices are tried with create false; failures are passed to InsertRange and the
      // list is cleared before the main pass reuses it.
      ProcessRange(second_list.begin(), second_list.end(), second_list, false, list_border_node, call_cb);
      InsertRange(list_border_node.begin(), list_border_node.end(), list_border_node);
      list_border_node.clear();
    }

    CurrentPass = 1;

    // ProcessQueue shuffles edg in place when it has more than 8 entries.
    ProcessQueue(edg, list_border_node, call_cb);

    // Retry passes run only if something failed and cb is not aborting. Each pass retries the
    // previous failures, and the loop stops once a pass fails on as many nodes as it was given: 40
    // failures, then 12, then 12 ends it.
    if (!list_border_node.empty() && !(cb.CheckAbort()))
    {
      CurrentPass = 0;
      do
      {
        ArrayAlgorithms.SwapValues(ref list_border_node, ref second_list);
        list_border_node.clear();
        ProcessRange(second_list.begin(), second_list.end(), second_list, true, list_border_node, call_cb);
      }
      while (list_border_node.size() < second_list.size());
    }

    // Nodes still failing after the retries are flagged in InactiveMarks rather than dropped.
    if (!list_border_node.empty())
      InactiveMarks.FlagNodes(list_border_node);

    Region.ResetHard();
    CurrentPass = timer;
    cb.SetClockStep(1);
  }

  public void
SeedAndRefine(
  double[] e0,
  double[] e1,
  double threshold,
  double beta_k,
  Logger cb
)

  {
    dense1D_uint edg = new dense1D_uint();
    // Nodes flagged in ActiveMarks become the input list. The caller's e0 and e1 arrays receive
    // their bounds before Refine reads them.
    edg.reserve(ActiveMarks.GetHardCount(), 1);
    ActiveMarks.CollectFlaggedNodes(edg);
    GeometryUtil.InitBoundsAndUpdate(Points, edg.begin(), edg.end(), edg, e0, e1);
    Refine(edg, e0, e1, threshold, beta_k, cb);
  }

  public void RunSampling(MeshRefiner2 f, Logger cb)
  {
    dense1D_uint edg;
    // Upper bound on new vertices: free column capacity in Points. It sizes both forked progress
    // callbacks.
    uint nb_try_max = GetPoints().cols_capacity() - GetVertexCount();
    Logger cbatch = cb.ForkWithTime(0.33, nb_try_max);
    Logger cbstop = cb.ForkWithTime(0.67, nb_try_max);
    edg = new dense1D_uint();
    dense1D_uint border = new dense1D_uint();
    bool cnt;
    // Each round lets f add candidates to edg and then inserts them. Nodes collected in border are
    // cleared on the next round, so unlike Refine there is no retry. The loop ends when TryRefine
    // returns false or cb aborts.
    do
    {
      cnt = f.TryRefine(this, edg, cbatch);
      cbatch.AdvanceClock(edg.size());

      border.clear();
      ProcessQueue(edg, border, cbstop);
    }
    while (cnt && !cb.CheckAbort());

    Region.ResetHard();

    cb.SetClockStep(2);
  }

  public void ResetAndExpand(uint nnod, bool move, bool populate)
  {
    dense1D_uint tmp = new dense1D_uint();
    RemoveExcludedElements();
    // Only vertices at or after nnod with an unset ancestor are dropped; the ones before nnod are
    // kept.
    RemoveFreeColumns(nnod);
    SelectedNodes.clear();
    // tmp is shared, so when both flags are set CompactVertices receives whatever RemoveElementsAt
    // left in it.
    if (move)
      RemoveElementsAt(tmp);
    if (populate)
      CompactVertices(tmp);
  }

  public void ProcessQueue(dense1D_uint list_false_v, dense1D_uint v_queue, Logger cb)
  {
    if (list_false_v.size() > 8)
      MeshChecks.Shuffle(list_false_v, RandomSource);
    ProcessRange(list_false_v.begin(), list_false_v.end(), list_false_v, true, v_queue, cb);
  }

  public void ProcessRange(
  uint first_,
  uint last_,
  dense1D_uint list_false_v,
  bool create,
  dense1D_uint v_queue,
  Logger cb
)
  {
    // Abort is checked only on every 10000th node (k = 9999, 19999, …). After an abort, the
    // remaining nodes are neither processed nor queued.
    uint batch = 10000;
    uint k = 0;
    while (first_ != last_)
    {
      if ((k++ % batch == batch - 1) && cb.CheckAbort())
        break;
      uint m_i = list_false_v.getAt(first_);
      uint el_ = m_i;
      ++first_;
      // A node that fails is appended to v_queue with its original index, so callers can retry it.
      if (!TryRemoveNode(el_, create))
        v_queue.push_back(m_i);
      cb.AdvanceClock(1);
    }
  }

  public bool TryRemoveNode(uint i_, bool create)
  {
    // ScratchIndexA is the candidate buffer; TryExpandNode clears it first. When insertion
    // succeeds with create set, NodeSet.IsVertexInUse is called and its result is ignored.
    bool ptag = TryExpandNode(i_, ScratchIndexA, 1e-12);
    if (ptag && create)
      NodeSet.IsVertexInUse(i_);

    return ptag;
  }

  public bool TryExpandNode(uint i_, dense1D_uint v, double b)
  {
    uint max = uint.MaxValue;
    double[] p = GetVertexCoordinates(i_);
    uint io = max;
    uint n, s, it;
    uint floc = Convert.ToUInt32(MeshLimits.NBR_NODES);

    v.clear();
    // The search first uses tolerance 1e-12, then widens to its square root, 1e-6; if neither
    // finds anything, the node fails.
    io = NodeSet.FindClosestVertex(p, 1e-12, false, Picker);
    if (io == max)
      io = NodeSet.FindClosestVertex(p, Math.Sqrt(1e-12), false, Picker);
    if (io == max)
      return false;

    // Candidates are neighbors of io that are not excluded and for which ClassifyPoint returns -1
    // for p, followed by io itself when io is not excluded.
    for (it = 0; it < floc; ++it)
    {
      n = Neighbors.functorMethod(it, io);
      s = n;

      if (s != max && !IsExcluded(s) &&
        CavityOps.ClassifyPoint(Points, p, GetElementOffset(s), Connectivity, 1e-12, Workspace, 0u) == -1)
        v.push_back(n);
    }
    if (!IsExcluded(io))
    {
      s = io;
      v.push_back(s);
    }
    return TryApplyNodes(i_, v, b);
  }

  public bool TryApplyNodes(uint pos_, dense1D_uint el_, double threshold)
  {
    // This guard matters because GrowRegion reads the last candidate before checking for an empty
    // list.
    if (el_.empty())
      return false;

    // GrowRegion drains el_, so el_ reaches TryCommitRegion empty.
    GrowRegion(pos_, el_, Region, threshold);

    Solver.RefineMesh(Region, Points, Connectivity, Neighbors, Metrics, Evaluator,
        ActiveMarks, CurrentPass, Capacity, RandomSource, 1e-12);

    // An empty index list from the solver counts as failure, and nothing is committed.
    bool ptag = !Region.GetIndices().empty();

    if (ptag)
      ptag = TryCommitRegion(Region, el_);

    return ptag;
  }

  public bool TryApplyWithTopology(uint pos_, dense1D_uint el_, dense2D_uint impr_el, double threshold)
  {
    impr_el.clear();

    GrowRegion(pos_, el_, Region, threshold);
    Solver.RefineMesh(Region, Points, Connectivity, Neighbors, Metrics, Evaluator,
        ActiveMarks, CurrentPass, Capacity, RandomSource, 1e-12);

    bool ptag = !Region.GetIndices().empty();

    if (ptag)
    {
      // Adjacency is built from the region before TryCommitRegion runs, so it reflects the region
      // as the solver left it.
      this.BuildElementAdjacency(Region.GetIndices(), impr_el);
      ptag = TryCommitRegion(Region, el_);
    }

    return ptag;
  }

  /// <summary>
  /// Depth-first growth from a non-empty candidate list, used as a stack. Each neighbor is marked
  /// in Capacity when first seen, even if it is rejected, so it is scored only once. A neighbor
  /// joins O and is expanded only when ComputeEntry is below 1 + b: with b = 1e-12, a score of 0.97
  /// joins, while 1.2 is marked and left out.
  /// </summary>
  public void GrowRegion(uint i_, dense1D_uint initial_cands, MeshWorkspace O, double b)
  {
    uint axi;
    uint s, n;
    uint floc = Convert.ToUInt32(MeshLimits.NBR_NODES);
    O.Reset();
    // ElementCount holds the node index; TryCommitRegion passes it on to TryReplaceElementsWith.
    O.ElementCount = i_;

    O.CopyIndices(initial_cands.begin(), initial_cands.end(), initial_cands);

    Capacity.Reset();
    Capacity.MarkRange(initial_cands.begin(), initial_cands.end(), initial_cands);

    do
    {
      axi = initial_cands.back();
      initial_cands.pop_back();

      for (n = 0; n < floc; ++n)
      {
        s = Neighbors.functorMethod(n, axi);
        if (s != uint.MaxValue &&
           !IsExcluded(s) &&
           !Capacity.IsMarked(s))
        {
          Capacity.Mark(s);

          if (Options.ComputeEntry(this, s, i_, axi) < 1 + b)
          {
            O.AddIndex(s);

            uint el = s;
            initial_cands.push_back(el);
          }
        }
      }
    } while (!initial_cands.empty());
  }

  public bool TryCommitRegion(MeshWorkspace O, dense1D_uint affelts)
  {
    return this.TryReplaceElementsWith(O.GetIndices(), O.GetRanks(), O.ElementCount, O.GetValues(), affelts);
  }

  public int AssignComponents(int smooth_pass_nbr, ref int max)
  {
    // max is zeroed even when no component is found; ColorNodes runs only for a positive count.
    int nsets = LabelComponents();
    max = 0;
    if (nsets > 0)
      ColorNodes(nsets, smooth_pass_nbr, ref max);
    return nsets;
  }

  public void ResetLabels()
  {
    dense1D_uint adj = new dense1D_uint();
    bool b_stop = false;
    // With no used elements, the colors are left untouched.
    if (this.GetUsedElementCount() == 0) return;
    this.SetAllColors(0);
    for (uint i = 0; i < SelectedNodes.size(); ++i)
    {
      uint el_ = SelectedNodes.getAt(i);
      // b_stop and adj carry over between selected nodes; b_stop is never reset inside the loop.
      this.CollectCavityFresh(el_, adj, ref b_stop, uint.MaxValue);
      this.FillColorsAt(adj, MeshEditor.GetUnassignedColor());
    }
  }

  /// <summary>
  /// Flood-fills element colors starting from the ancestor element of SelectedNodes[0], so
  /// SelectedNodes must not be empty. Inactive elements are marked first, so they are never colored
  /// or crossed.
  /// </summary>
  public int LabelComponents()
  {
    uint el_ = 0, i = 0;
    uint nb_el = Connectivity.cols();
    int n0 = MeshEditor.GetUnassignedColor();
    uint fn = Colors.begin();
    Triangle ctag = new Triangle();
    uint fbnd = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);

    if (nb_el == 0)
      return 0;

    ScratchIndexA.clear();

    Capacity.Reset();

    for (; i < nb_el; ++i)
    {
      if (!IsElementActive(i))
        Capacity.Mark(i);
    }

    uint m_i = SelectedNodes.getAt(0);
    i = Ancestors.getAt(m_i);
    uint el_i = i;
    ScratchIndexA.push_back(el_i);

    // When the stack empties, the scan resumes at the previous seed for the next unmarked element
    // and starts a new color. With unassigned color U and three regions, elements get U, U+1 and
    // U+2, and the method returns U+3.
    while (true)
    {
      if (ScratchIndexA.empty())
      {
        i = fn - Colors.begin();
        for (; i < nb_el && Capacity.IsMarked(i); ++i)
        { }
        if (i >= nb_el)
          break;

        ++n0;
        fn = Colors.begin() + i;
        uint el_pos = i;
        ScratchIndexA.push_back(el_pos);
      }

      uint element_pos = ScratchIndexA.back();
      ScratchIndexA.pop_back();

      uint ref_mat = GetElementOffset(element_pos);

      Colors.insert(element_pos, n0);
      // Elements are marked when popped, not when pushed, so one can be pushed twice; popping it
      // again only rewrites the same color.
      Capacity.Mark(element_pos);
      for (el_ = 0; el_ < fbnd; ++el_)
      {
        uint el = FindNeighborIndex(element_pos, el_);
        if (el != uint.MaxValue &&
          !Capacity.IsMarked(el))
        {
          TetraNodeSet.CollectFaceNodesCasted(el_, ref_mat, Connectivity, 0, ctag.GetIndices());

          // The flood crosses into a neighbor only if the shared face is not marked.
          if (!this.IsFacetMarked(ctag))
          {
            uint o_el = el;
            ScratchIndexA.push_back(o_el);
          }
        }
      }
    }
    return n0 + 1;
  }

  /// <summary>
  /// Second flood over elements from the ancestor of SelectedNodes[0], using two queues. part maps
  /// each old color to a new one and starts filled with the excluded color, meaning not yet mapped.
  /// Colors are only read during the walk and rewritten from part at the end.
  /// </summary>
  public void ColorNodes(
int nsets,
int smooth_pass_nbr,
ref int max)

  {
    uint nb_el = Connectivity.cols();
    bool unidim = true;
    Triangle fc = new Triangle();
    int icr;
    uint lim;
    int excluded = MeshEditor.GetExcludedColor();
    dense1D_int part = new dense1D_int(Convert.ToUInt32(nsets), excluded);
    dense1D_uint just_saved_elts = new dense1D_uint();
    uint fbnd = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
    Queue<uint>[] marked_elements = new Queue<uint>[2];
    for (int q = 0; q < marked_elements.Length; q++) marked_elements[q] = new Queue<uint>();

    if (nb_el == 0 || nsets == 0)
      return;

    uint m_i = SelectedNodes.getAt(0);
    uint el_ = Ancestors.getAt(m_i);

    // From here nsets counts the new labels handed out, starting at the unassigned color.
    nsets = MeshEditor.GetUnassignedColor();

    uint stack = 0;
    marked_elements[stack].Enqueue(el_);
    uint alternate = 0;
    max = 0;

    Capacity.Reset();
    while (marked_elements[stack].Count > 0)
    {
      el_ = marked_elements[stack].Peek();
      marked_elements[stack].Dequeue();

      if (!Capacity.IsMarked(el_))
      {
        Capacity.Mark(el_);

        int el_tag = Colors.getAt(el_);
        int new_tag = -1;

        if (el_tag >= 0)
          new_tag = part.getAt(Convert.ToUInt32(el_tag));

        // The first visit to a color decides its mapping: draining queue 1 gives a fresh label,
        // while queue 0 maps the color to the unassigned color.
        if (el_tag != MeshEditor.GetUnassignedColor() && new_tag == MeshEditor.GetExcludedColor())
        {
          int tag_replacement;
          if (alternate != 0)
            tag_replacement = ++nsets;
          else
            tag_replacement = MeshEditor.GetUnassignedColor();

          part.insert(Convert.ToUInt32(el_tag), tag_replacement);
        }

        for (lim = 0; lim < fbnd; ++lim)
        {
          uint el = FindNeighborIndex(el_, lim);
          uint target;

          if (el != uint.MaxValue &&
            !Capacity.IsMarked(el))
          {
            // Same-colored neighbors go to the queue being drained. Across a color change, the
            // shared face's value picks the queue.
            if (Colors[el] == el_tag)
            {
              target = alternate;
            }
            else
            {
              uint el_status = GetElementOffset(el_);
              TetraNodeSet.CollectFaceNodesCasted(lim, el_status, Connectivity, 0, fc.GetIndices());

              icr = -ActiveMarks.FindFace(fc).Item2;

              if (nsets == MeshEditor.GetUnassignedColor())
              {
                if (icr == 0 || (max != 0 && max != icr))
                  unidim = false;
              }

              // A face whose value is 0 holds its neighbor back until both queues run dry.
              if (icr == 0)
              {
                uint saved = el;
                just_saved_elts.push_back(saved);
                continue;
              }

              // The first non-zero face value becomes max. While no label has been handed out, a
              // zero or different value clears unidim, which resets max to 0 at the end.
              if (max == 0)
                max = icr;

              target = 0;

              // Queue 1 is used when the value equals max in smoothing pass 0, in every case in
              // pass 1, or while no label has been handed out; otherwise queue 0 is used.
              if (smooth_pass_nbr == 0 && icr == max)
                target = 1;
              if (smooth_pass_nbr == 1)
                target = 1;
              if (nsets == MeshEditor.GetUnassignedColor())
                target = 1;
            }
            marked_elements[target].Enqueue(el);
          }
        }
      }

      // Switches to the other queue when the current one empties. If that queue is empty too,
      // held-back elements are moved into queue 1.
      if (marked_elements[stack].Count == 0)
      {
        alternate = (alternate + 1) & 1;
        stack = alternate;

        if (marked_elements[stack].Count == 0 && !just_saved_elts.empty())
        {
          alternate = 1;
          stack = alternate;
          for (uint _i = just_saved_elts.begin(); _i != just_saved_elts.end(); ++_i)
          {
            uint m_i_save = just_saved_elts.getAt(_i);
            marked_elements[stack].Enqueue(m_i_save);
          }
          just_saved_elts.clear();
        }
      }
    }
    if (!unidim)
      max = 0;

    uint t_begin = Colors.begin();
    el_ = 0;
    while (el_ < nb_el)
    {
      icr = Colors.getAt(t_begin);
      // Only colors above the excluded color and other than -1 are remapped through part.
      if (icr > MeshEditor.GetExcludedColor() && icr != -1)
      {
        int new_color = part.getAt(Convert.ToUInt32(icr));
        Colors.insert(t_begin, new_color);
      }
      ++el_;
      ++t_begin;
    }
  }

  public bool IsExcluded(uint i)
  {
    // A null mask or an index past its end counts as not excluded.
    return ExcludedNodes != null && i < ExcludedNodes.Count && ExcludedNodes[Convert.ToInt32(i)];
  }

  /// <summary>
  /// Stops at the first excluded entry; an empty range returns false.
  /// </summary>
  public bool AnyExcluded(uint first_, uint last_, dense1D_uint con)
  {
    bool r = false;
    for (uint i = first_; !r && i != last_; ++i)
    {
      uint m_i = con.getAt(i);
      uint el_i = m_i;
      r = IsExcluded(el_i);
    }
    return r;
  }

  public void SetExcludedMask(List<bool> m)
  {
    // Stores the caller's list itself, so later changes to it affect IsExcluded.
    ExcludedNodes = m;
  }

  /// <summary>
  /// Seeds a rectangle with corners p, (r0,p1), rad and (p0,r1), split along the corner 0–2
  /// diagonal into two triangles. In each triangle the neighbor slot that points across the
  /// diagonal matches the position of the node not on it. The corners go into SelectedNodes in
  /// order, and each corner's ancestor is a triangle that contains it. Refine compares the returned
  /// minimum quality with 1e-12.
  /// </summary>
  protected double InitializeTriangle(double[] p, double[] rad)
  {
    double[] e = new double[3];
    uint[] ttmp = new uint[4];
    uint undefined = uint.MaxValue;

    SelectedNodes.clear();
    VectorKernels.CopyRange(p, e);

    Complex em = new Complex(0);

    uint ipp0 = this.AddVertex(e, em);
    SelectedNodes.push_back(ipp0);

    e[0] = rad[0];
    uint ipp1 = this.AddVertex(e, em);
    SelectedNodes.push_back(ipp1);

    e[1] = rad[1];
    uint ipp2 = this.AddVertex(e, em);
    SelectedNodes.push_back(ipp2);

    e[0] = p[0];
    uint ipp3 = this.AddVertex(e, em);
    SelectedNodes.push_back(ipp3);

    ttmp[0] = ipp0; ttmp[1] = ipp1; ttmp[2] = ipp2;
    uint tri0 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = ipp0; ttmp[1] = ipp2; ttmp[2] = ipp3;
    uint tri1 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = undefined; ttmp[1] = tri1; ttmp[2] = undefined;
    Neighbors.WriteColumn(tri0, ttmp);
    ttmp[0] = undefined; ttmp[1] = undefined; ttmp[2] = tri0;
    Neighbors.WriteColumn(tri1, ttmp);

    Ancestors.insert(ipp0, tri0);
    Ancestors.insert(ipp1, tri0);
    Ancestors.insert(ipp2, tri1);
    Ancestors.insert(ipp3, tri1);

    return this.ComputeMinQuality(false);
  }

  /// <summary>
  /// Seeds the box with corners c0 to c7 (bottom face at p[2], top face at rad[2]). The centre
  /// tetrahedron uses the alternate corners c1, c3, c4 and c6, and each corner tetrahedron is set
  /// in slot i of the centre across from its node i. Each corner tetrahedron has the centre in slot
  /// 3, opposite its own corner, and its other slots are left open. Each corner's ancestor is a
  /// tetrahedron that contains it.
  /// </summary>
  protected double InitializeQuad(double[] p, double[] rad)
  {
    double[] e = new double[3];
    uint[] ttmp = new uint[4];
    uint undefined = uint.MaxValue;

    SelectedNodes.clear();
    VectorKernels.CopyRange(p, e);

    Complex em = new Complex(0);

    // corners of the box, bottom face then top face
    uint c0 = this.AddVertex(e, em);
    SelectedNodes.push_back(c0);

    e[0] = rad[0];
    uint c1 = this.AddVertex(e, em);
    SelectedNodes.push_back(c1);

    e[1] = rad[1];
    uint c2 = this.AddVertex(e, em);
    SelectedNodes.push_back(c2);

    e[0] = p[0];
    uint c3 = this.AddVertex(e, em);
    SelectedNodes.push_back(c3);

    e[1] = p[1];
    e[2] = rad[2];
    uint c4 = this.AddVertex(e, em);
    SelectedNodes.push_back(c4);

    e[0] = rad[0];
    uint c5 = this.AddVertex(e, em);
    SelectedNodes.push_back(c5);

    e[1] = rad[1];
    uint c6 = this.AddVertex(e, em);
    SelectedNodes.push_back(c6);

    e[0] = p[0];
    uint c7 = this.AddVertex(e, em);
    SelectedNodes.push_back(c7);

    // one central tetrahedron and four corner tetrahedra
    ttmp[0] = c1; ttmp[1] = c4; ttmp[2] = c3; ttmp[3] = c6;
    uint tet_center = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = c1; ttmp[1] = c3; ttmp[2] = c4; ttmp[3] = c0;
    uint tet0 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = c1; ttmp[1] = c4; ttmp[2] = c6; ttmp[3] = c5;
    uint tet5 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = c1; ttmp[1] = c6; ttmp[2] = c3; ttmp[3] = c2;
    uint tet2 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = c4; ttmp[1] = c3; ttmp[2] = c6; ttmp[3] = c7;
    uint tet7 = this.AddElementFromNodes(0, ttmp, MeshEditor.GetUnassignedColor(), 0);

    ttmp[0] = tet7; ttmp[1] = tet2; ttmp[2] = tet5; ttmp[3] = tet0;
    Neighbors.WriteColumn(tet_center, ttmp);

    ttmp[0] = undefined; ttmp[1] = undefined; ttmp[2] = undefined; ttmp[3] = tet_center;
    Neighbors.WriteColumn(tet0, ttmp);
    ttmp[0] = undefined; ttmp[1] = undefined; ttmp[2] = undefined; ttmp[3] = tet_center;
    Neighbors.WriteColumn(tet5, ttmp);
    ttmp[0] = undefined; ttmp[1] = undefined; ttmp[2] = undefined; ttmp[3] = tet_center;
    Neighbors.WriteColumn(tet2, ttmp);
    ttmp[0] = undefined; ttmp[1] = undefined; ttmp[2] = undefined; ttmp[3] = tet_center;
    Neighbors.WriteColumn(tet7, ttmp);

    Ancestors.insert(c0, tet0);
    Ancestors.insert(c1, tet_center);
    Ancestors.insert(c2, tet2);
    Ancestors.insert(c3, tet_center);
    Ancestors.insert(c4, tet0);
    Ancestors.insert(c5, tet5);
    Ancestors.insert(c6, tet7);
    Ancestors.insert(c7, tet7);

    return this.ComputeMinQuality(false);
  }

  protected void
SamplePoints(
  double[] e0, // starting point
  double[] e1, // ending point
  uint nbr_of_nodes, // number of nodes
  double path_width, // path-width
  dense1D_uint first_new_nodes // first new nodes
)

  {
    uint dim = Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM);
    uint k;
    double path_length;
    double scale;

    double[] v = new double[dim];
    double[] e0_e1, e0_mid_ptr;
    uint mesh_dim;

    e0_mid_ptr = new double[dim];
    e0_e1 = new double[dim];
    mesh_dim = Convert.ToUInt32(MeshLimits.Dimension);

    first_new_nodes.clear();
    if (nbr_of_nodes == 0)
      return;

    first_new_nodes.reserve(nbr_of_nodes, 1);

    // Grid half-size from the sample count, rounded half-up and then doubled, with a minimum of 2.
    // In 3D, 250 nodes give sqrt(41.67) = 6.45, rounded to 6, so path_length is 12. In 2D, 10
    // nodes give 2.5, rounded to 3, so path_length is 6.
    if (mesh_dim == 2)
      path_length = nbr_of_nodes / 4.0;
    else
      path_length = Math.Sqrt(nbr_of_nodes / 6.0);

    path_length = Math.Floor(path_length + 0.5);
    path_length = 2 * Math.Max(path_length, 1);
    uint edge_length = Convert.ToUInt32(path_length);

    VectorKernels.ScaleSumAll(0.5, e1, e0, e0_mid_ptr);
    VectorKernels.Difference(e1, e0, e0_e1);

    double max_len = VectorKernels2.MaximumValueArray(e0_e1);
    // Step size per grid unit. With max_len 10 and path_width 3 (becoming 2), a step is 10/12 for
    // path_length 12, and the pushed axis below always lands 10 from the midpoint.
    path_width = 0.5 * (path_width + 1);

    scale = max_len * (0.5 * path_width) / path_length;
    ArrayFactory.CreateColumnVector(e0_e1, scale);

    for (uint elt_idx = 0; elt_idx < nbr_of_nodes; ++elt_idx)
    {
      v = ArrayFactory.CreateColumnVector(0u, e0_e1);

      k = 0;

      for (; k < mesh_dim; ++k)
      {
        // The uint subtraction wraps below zero, and the unchecked int cast turns the result back
        // into an offset from -edge_length to +edge_length.
        int epb = (int)(RandomSource.NextBounded(2 * edge_length + 1) - edge_length);
        v[k] = v[k] * epb;
      }

      // One random axis is pushed out to ±path_length steps, keeping its sign (zero counts as
      // positive), so each point lies on a face of the sampling cube.
      k = RandomSource.NextBounded(mesh_dim);
      if (v[k] >= 0)
        v[k] = e0_e1[k] * path_length;
      else
        v[k] = -e0_e1[k] * path_length;

      // The offset is combined with the box midpoint before the vertex is added.
      VectorKernels.ScaleCopy(e0_mid_ptr, v);

      Complex barycenter = new Complex(0);
      uint el_cs = this.AddVertex(v, barycenter);
      first_new_nodes.push_back(el_cs);
    }
  }
}

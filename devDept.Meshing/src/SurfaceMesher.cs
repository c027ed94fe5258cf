/*
 * Recovers required triangles, edges and nodes inside an existing tetrahedral mesh held by the
 * owning mesher, by removing nodes, moving nodes, flipping elements and splitting edges.
 * RefineMesh drives repeated passes: CollectMissing finds what is absent, and the two
 * RemoveBadTriangles overloads try each item through RecoverEdge or TryCollapseTriangle, parking
 * hard failures behind a start index. Crossing edges are cleared first by FilterEdgesBy, node
 * pushes and splits; RecoverEdge then works through a pipe of crossed faces. Scratch buffers,
 * edgeSet, sortKeys and the mesher's Capacity marks are shared, so each call overwrites them.
 * Faces are coded as element*4 + local.
 */
using devDept.Meshing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class SurfaceMesher
{
  /// <summary>
  /// Owning mesh; every topology query and every element replacement in this class goes through it.
  /// </summary>
  public TetrameshMesher mesher;

  /// <summary>
  /// Used for abort checks, error reporting and progress clocks; IsAborted reads its error state
  /// and IsCancelRequested its abort request.
  /// </summary>
  public Logger logger;

  /// <summary>
  /// Vertex coordinates, cast to dense2D for the geometric tests on edges and triangles.
  /// </summary>
  public Geometry geometry;

  private SparseColumnMatrix connectivity;

  /// <summary>
  /// Proposes retriangulations of an edge shell for both RemeshEdgeShell overloads through
  /// MeshCore.
  /// </summary>
  private BoundLimits boundLimits = new BoundLimits();

  /// <summary>
  /// Element-adjacency scratch for RemoveNodes, TryRemoveNodeFromPipe and ExpandCavity.
  /// </summary>
  public devDept.Meshing.dense2D_uint scratchElements = new devDept.Meshing.dense2D_uint();

  /// <summary>
  /// Candidate tetrahedra, one 4-node column each, built before a TryReplaceElements call;
  /// newQualities holds one value per column in the same order.
  /// </summary>
  public devDept.Meshing.dense2D_uint newElements = new devDept.Meshing.dense2D_uint();

  /// <summary>
  /// Receives node pairs from MeshCore in RemeshEdgeShell; ExpandCavity reuses it for 3-node face
  /// columns.
  /// </summary>
  public devDept.Meshing.dense2D_uint scratchEdges = new devDept.Meshing.dense2D_uint();

  public devDept.Meshing.dense1D newQualities = new devDept.Meshing.dense1D();

  /// <summary>
  /// Per-element flags read by IsFixed; a null list or an index past its end counts as not fixed.
  /// </summary>
  public List<bool> fixedElements = new List<bool>();

  /// <summary>
  /// Per-node flags read by IsLocked, with the same null and range rules as fixedElements.
  /// </summary>
  private List<bool> lockedNodes = new List<bool>();

  /// <summary>
  /// Node budget for RefineMesh: once newNodes reaches it while edges are still missing, a
  /// node-limit error is set.
  /// </summary>
  public uint maxNodes;

  /// <summary>
  /// Shared by moveSelector and the MeshCore calls, together with stepControl.
  /// </summary>
  private CostModel workspace = null;

  private StepControl stepControl = null;

  /// <summary>
  /// Random source for shuffles, permutations and the noise in SearchNodePosition; RefineMesh
  /// reseeds it with 1, so the random choices repeat from run to run.
  /// </summary>
  public ConvergenceTracker convergence = new ConvergenceTracker(1u);

  /// <summary>
  /// Deduplication set reused by both CollectCrossingEdges overloads and PushEdgeEndpoints, and
  /// whose comparer TryRemoveNodeFromPipe uses; each user clears it before filling it.
  /// </summary>
  private HashSet<EdgeKey> edgeSet = new HashSet<EdgeKey>(new EdgeKey.EdgeComparer(8));

  /// <summary>
  /// Work stack for the flood search in CollectCrossingEdges(Triangle).
  /// </summary>
  private List<EdgeKey> edgeStack = new List<EdgeKey>();

  public MoveSelector moveSelector;

  /// <summary>
  /// Shared scratch: FindFace writes element lists into shell and newIds, and RemeshEdgeShell uses
  /// shell, newIds and shellAux, so their contents do not survive a call to another method that
  /// uses them.
  /// </summary>
  public devDept.Meshing.dense1D_uint shell = new devDept.Meshing.dense1D_uint();

  public devDept.Meshing.dense1D_uint newIds = new devDept.Meshing.dense1D_uint();

  private devDept.Meshing.dense1D_uint shellAux = new devDept.Meshing.dense1D_uint();

  /// <summary>
  /// Sort keys reused by SortEdgesByKey and RecoverTriangle: a float key and the index of a copy
  /// appended to the list being sorted.
  /// </summary>
  private List<Tuple<float, uint>> sortKeys = new List<Tuple<float, uint>>();

  /// <summary>
  /// NBR_NODES is the divisor of face codes: code = element*4 + local, so code 70 decodes to
  /// element 17, local face 2.
  /// </summary>
  public enum ElementSize
  {
    NBR_NODES = 4,
    NBR_EDGES = 6,
    NBR_FACES = 4
  };

  public SurfaceMesher(TetrameshMesher owner, uint nodeLimit, Logger log)
  {
    this.mesher = owner;
    this.logger = log;
    this.geometry = owner.Points;
    this.connectivity = owner.Connectivity;
    this.maxNodes = nodeLimit;
    // Replaces the lists created by the field initialisers, so no element is fixed and no node
    // locked until a caller assigns them.
    this.fixedElements = null;
    this.lockedNodes = null;
    this.workspace = new CostModel();
    this.stepControl = new StepControl(owner, 1d, false);
    // moveSelector shares stepControl and workspace with the MeshCore calls.
    this.moveSelector = new MoveSelector(owner, this.stepControl, this.workspace);
  }

  /// <summary>
  /// Tries to recover each edge from start on and compacts the list in place: recovered or existing
  /// edges leave it, soft failures stay in order, and hard failures (status -9 or lower on the
  /// first attempt) are flagged in ActiveMarks and moved just after start, which then advances past
  /// them. Returns how many edges reached status 1; status 2 means the edge already existed and is
  /// not counted.
  /// </summary>
  public uint RemoveBadTriangles(List<EdgeKey> edges, ref uint start, uint budget, devDept.Meshing.dense1D_uint newNodes)
  {
    uint write;
    uint count = Convert.ToUInt32(edges.Count);
    EdgeKey edge = new EdgeKey();
    devDept.Meshing.dense1D_uint created = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint pipe = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxA = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxB = new devDept.Meshing.dense1D_uint();
    List<EdgeKey> failed = new List<EdgeKey>();
    List<EdgeKey> blockingEdges = new List<EdgeKey>();
    List<Triangle> blockingFaces = new List<Triangle>();
    uint recovered = 0u;
    // read walks the input and write marks the end of the kept prefix; write only advances after
    // read has, so it never passes read and overwriting stays in place.
    uint read = (write = start);
    for (uint k = start; k < count; k++)
    {
      // Every 500th item checks for an abort; on abort the unvisited tail is copied down to write
      // so no edge is lost.
      if (k % 500u == 499u && this.logger.CheckAbort())
      {
        write = ListRangeUtils.CopyRange(read, Convert.ToUInt32(edges.Count), edges, write, edges);
        break;
      }
      edge = edges[Convert.ToInt32(read)];
      read++;
      created.clear();
      // Status codes: positive means done, 0 not done yet, -1 to -7 soft failures worth a retry
      // with a tolerance ten and then a hundred times larger; -8 and below skip the retries.
      int status = this.RecoverEdge(edge, 1e-12, budget, created, pipe, blockingEdges, blockingFaces);
      if (0 > status && -8 < status)
      {
        // The retry budget subtracts the nodes already created by the earlier attempt for this
        // edge.
        int retry = this.RecoverEdge(edge, 1e-11, budget - created.size(), created, pipe, blockingEdges, blockingFaces);
        if (0 > retry && -8 < retry)
        {
          retry = this.RecoverEdge(edge, 1e-10, budget - created.size(), created, pipe, blockingEdges, blockingFaces);
        }
        pipe.clear();
        blockingEdges.Clear();
        blockingFaces.Clear();
        // A negative retry result becomes 0, so an edge that needed retries is kept as a soft
        // failure and cannot turn into a hard one.
        status = Math.Max(retry, 0);
      }
      // Status 2 (edge already present) removes the edge from the list without counting it.
      if (status > 0)
      {
        if (status == 1)
        {
          recovered++;
        }
      }
      else if (status > -9)
      {
        // Soft failure, including -8: the edge stays in order for a later pass.
        edges[Convert.ToInt32(write)] = edge;
        write++;
      }
      else
      {
        // Hard failure: the blocking nodes, blocking edges and faces and the edge itself are
        // flagged so later passes and FlushCaches can see them.
        failed.Add(edge);
        this.mesher.ActiveMarks.FlagNodes(pipe);
        this.mesher.ActiveMarks.AddElements(blockingEdges, true);
        this.mesher.ActiveMarks.AddElements(blockingFaces, true);
        this.mesher.ActiveMarks.AddEdge(edge, true);
      }
      // Nodes inserted for an edge that is finished or abandoned are removed again where possible;
      // for soft failures they stay for the next attempt.
      if (status >= 1 || status <= -9)
      {
        this.RemoveNodes(created, false, true, false, auxA, auxB);
      }
      // All created nodes are reported, including ones RemoveNodes just took out; the later node
      // passes skip inactive ones.
      newNodes.push_back(created, true);
    }
    if (failed.Count > 0)
    {
      // Failures are appended after the kept edges and rotated to the front of the processed
      // range. Example: start 2, kept edges end at 5, two failures copied to 5 and 6; rotating
      // [2,7) at 5 puts them at 2 and 3 and start becomes 4.
      write = ListRangeUtils.CopyRange(0u, Convert.ToUInt32(failed.Count), failed, write, edges);
      ListRangeUtils.RotateRange(start, write - Convert.ToUInt32(failed.Count), write, edges);
      start += Convert.ToUInt32(failed.Count);
    }
    // Drops the leftover tail beyond the compacted prefix.
    for (int r = edges.Count - 1; r >= write; r--)
    {
      edges.RemoveAt(r);
    }
    return recovered;
  }

  /// <summary>
  /// Tries to make the edge exist in the mesh. Returns 0 on an error state, -10 when an endpoint is
  /// not an active vertex, 2 when the edge already exists, otherwise the result of crossing-edge
  /// clearing and pipe insertion. The tolerance is relative, scaled by the edge length.
  /// </summary>
  public int RecoverEdge(EdgeKey edge, double tolerance, uint budget, devDept.Meshing.dense1D_uint newNodes, devDept.Meshing.dense1D_uint pipe, List<EdgeKey> blockingEdges, List<Triangle> blockingFaces)
  {
    double length = edge.Length((devDept.Meshing.dense2D)this.geometry);
    // Example: tolerance 1e-12 on an edge of length 5 gives 5e-12 for every geometric test below.
    double scaledTolerance = tolerance * length;
    uint first = edge.First();
    uint second = edge.Second();
    List<EdgeKey> crossing = new List<EdgeKey>();
    devDept.Meshing.dense1D_uint auxA = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxB = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxC = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint pipeElements = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D qualities = new devDept.Meshing.dense1D();
    // Output lists are cleared up front so callers see only what this attempt was blocked by.
    pipe.clear();
    blockingEdges.Clear();
    blockingFaces.Clear();
    if (this.IsAborted())
    {
      return 0;
    }
    if (!this.mesher.IsVertexActive(first) || !this.mesher.IsVertexActive(second))
    {
      return -10;
    }
    if (this.mesher.HasEdgeAncestor(edge))
    {
      return 2;
    }
    // Status 2 means a face at the first endpoint already contains the second endpoint; a -1 from
    // the face search is not passed on and only leaves crossing empty.
    int status = this.CollectCrossingEdges(edge, scaledTolerance, crossing, pipeElements);
    if (status == 2)
    {
      return status;
    }
    if (status < 0)
    {
      return status;
    }
    // Returns 1 once no edge crosses the target, after moving nearby nodes, remeshing edge shells
    // and splitting crossing edges within budget; other values are returned as they are.
    status = this.ClearEdgeNeighborhood(edge, scaledTolerance, crossing, ref budget, newNodes, pipe, blockingEdges, auxA, auxB, auxC, pipeElements, qualities);
    if (status == 1)
    {
      // pipeElements serves as the pipe buffer of InsertNodesAlongEdge; its size after the call is
      // tested against 32.
      devDept.Meshing.dense1D_uint chain = pipeElements;
      status = this.InsertNodesAlongEdge(edge, scaledTolerance, ref budget, newNodes, blockingFaces, chain, auxA, auxB);
      // A pipe of 32 or more faces caps the status at -8, which RemoveBadTriangles keeps for a
      // later pass without tolerance retries.
      if (chain.size() >= 32u)
      {
        status = Math.Min(status, -8);
      }
      // A soft failure is retried from the second endpoint with the edge reversed, reusing the
      // remaining budget.
      if (status < 0 && -9 < status)
      {
        EdgeKey reversed = new EdgeKey(second, first);
        status = this.InsertNodesAlongEdge(reversed, scaledTolerance, ref budget, newNodes, blockingFaces, chain, auxA, auxB);
      }
      if (chain.size() >= 32u)
      {
        status = Math.Min(status, -8);
      }
    }
    return status;
  }

  /// <summary>
  /// Reorders edges by their Distance key: copies of all edges are appended, keys point at the
  /// copies, and after sorting the front half is rewritten from the copies and the copies dropped,
  /// so no source entry is overwritten before it is read.
  /// </summary>
  public void SortEdgesByKey(List<EdgeKey> edges, bool ascending)
  {
    uint count = (uint)edges.Count;
    // Negating the key lets the same comparer give the reverse order.
    double sign = ascending ? 1.0 : (-1.0);
    if (count <= 1)
    {
      return;
    }
    edges.Capacity = 2 * Convert.ToInt32(count);
    sortKeys.Clear();
    sortKeys.Capacity = (int)count;
    uint index = 0u;
    while (index < count)
    {
      EdgeKey item = edges[Convert.ToInt32(index)];
      double key = item.Distance((devDept.Meshing.dense2D)geometry);
      // Example with three edges: the copies sit at 3, 4 and 5, so the stored indices are 3 to 5.
      // Keys are narrowed to float, so nearly equal distances can tie.
      sortKeys.Add(new Tuple<float, uint>((float)(sign * key), count + index));
      edges.Add(item);
      index++;
    }
    sortKeys.Sort(new TupleComparer());
    uint keyIndex = 0u;
    uint target = 0u;
    while (target < count)
    {
      edges[Convert.ToInt32(target)] = edges[Convert.ToInt32(sortKeys[(int)keyIndex].Item2)];
      target++;
      keyIndex++;
    }
    // Truncates back to the original count.
    for (int r = edges.Count - 1; r >= count; r--)
    {
      edges.RemoveAt(r);
    }
  }

  /// <summary>
  /// Main recovery loop. It collects what is missing, then alternates node insertion, triangle and
  /// edge recovery, node cleanup and, when progress slows, perturbation of the surrounding region,
  /// until nothing is missing, the stall limit is reached, only parked hard failures remain with no
  /// missing node, or a cancel arrives. Afterwards inserted nodes are thinned, marks propagated and
  /// vertices compacted, with newNodes renumbered to the compacted ids.
  /// </summary>
  public void RefineMesh(devDept.Meshing.dense2D_uint triangles, devDept.Meshing.dense2D_uint edges, devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D_uint newNodes)
  {
    List<Triangle> missingTriangles = new List<Triangle>();
    List<EdgeKey> missingEdges = new List<EdgeKey>();
    devDept.Meshing.dense1D_uint missingNodes = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint collected = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint selected = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint origins = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint ringBuffer = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxBuffer = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint buffer = new devDept.Meshing.dense1D_uint();
    NeighborSearch neighbors = new NeighborSearch(this.mesher);
    uint prevEdgeCount = 0u;
    uint prevTriangleCount = 0u;
    uint recoveredEdges = 0u;
    uint recoveredTriangles = 0u;
    uint edgeStart = 0u;
    uint triangleStart = 0u;
    uint pass = 0u;
    // stall counts consecutive passes with no recovery once statistics are on; perturbations
    // counts passes whose recovery rate stayed under one fifth.
    uint stall = 0u;
    uint perturbations = 0u;
    // noProgress counts node-insertion rounds, while stalled, that did not reduce
    // bestMissingNodes.
    uint noProgress = 0u;
    uint bestMissingNodes = 0u;
    uint stallLimit = 12u;
    uint removed;
    bool perturb = false;
    bool idle = false;
    // CurrentPass is set to 2 for the run and restored at the end.
    uint savedState = this.mesher.CurrentPass;
    newNodes.clear();
    this.mesher.ActiveMarks.ResetState();
    // Endpoints are included, so inactive corners of missing triangles and ends of missing edges
    // count as missing nodes.
    this.CollectMissing(triangles, edges, nodes, true, missingTriangles, missingEdges, missingNodes);
    if (missingTriangles.Count == 0 && missingEdges.Count == 0 && missingNodes.empty())
    {
      return;
    }
    // Progress total is the number of missing edges and triangles; each pass advances it by the
    // number that left the lists.
    Logger progress = this.logger.ForkWithTime(1.0, Convert.ToUInt32(missingEdges.Count + missingTriangles.Count));
    Logger optimizerLog = this.logger.ForkWithTime(0.0, 0u);
    // The optimizer honours fixedElements and logs through its own forked logger.
    MeshOptimizer optimizer = new MeshOptimizer(this.mesher, optimizerLog, false, false, false);
    optimizer.SetStep(1.0);
    optimizer.SetFixedMask(this.fixedElements);
    this.convergence.Reseed(1u);
    this.mesher.CurrentPass = 2u;
    bestMissingNodes = missingNodes.size();
    // Origins rank missing nodes for InsertMissingNodes and are only built when nodes are missing;
    // a failed build sets a memory error whose message carries the source file and location read
    // from the current stack frame.
    if (!missingNodes.empty() && 0 > this.BuildNodeOrigins(triangles, edges, nodes, origins))
    {
      string fileName = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileName();
      int lineNumber = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileLineNumber() + 2;
      string message = ResourceStrings.Lookup(1472299723) + fileName + ResourceStrings.Lookup(1472299736) + lineNumber.ToString() + ResourceStrings.Lookup(1472299752);
      this.logger.SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_SYSTEM_MEMORY_ERROR, ResourceStrings.Lookup(1472305177), message);
    }
    // Per-item node budget: 4 on the first pass, raised by 2 each pass, and unlimited once it
    // would exceed 32, which happens after the fifteenth pass.
    uint maxInsert = 4u;
    while (true)
    {
      if (this.IsCancelRequested())
      {
        break;
      }
      // Missing nodes are reinserted on passes 0, 13, 26 and so on, or right after an idle pass.
      if (!missingNodes.empty() && ((pass % 13u == 0u) | idle))
      {
        int balance = 0;
        removed = this.InsertMissingNodes(missingNodes, origins, ref balance);
        if (removed > 0u)
        {
          // Insertion changes the mesh, so the missing lists are rebuilt from scratch.
          this.CollectMissing(triangles, edges, nodes, true, missingTriangles, missingEdges, missingNodes);
          if (missingNodes.size() < bestMissingNodes)
          {
            bestMissingNodes = missingNodes.size();
            noProgress = 0u;
          }
          else if (stall > 0u)
          {
            // The test reads noProgress before incrementing it, so the sixth stalled round without
            // improvement sets stall to the limit and ends the loop at the stall check.
            if (noProgress++ > 4u)
            {
              stall = stallLimit;
            }
          }
          // Rebuilt lists have no parked failures, so both start indices and the active marks are
          // reset.
          edgeStart = (triangleStart = 0u);
          this.mesher.ActiveMarks.ClearSets();
          this.mesher.ActiveMarks.ClearFaces();
        }
      }
      prevEdgeCount = Convert.ToUInt32(missingEdges.Count);
      prevTriangleCount = Convert.ToUInt32(missingTriangles.Count);
      // Triangles are processed before edges; the recovered counts are the drop in list length,
      // which includes items that already existed.
      this.RemoveBadTriangles(missingTriangles, ref triangleStart, maxInsert, newNodes);
      recoveredTriangles = prevTriangleCount - Convert.ToUInt32(missingTriangles.Count);
      progress.AdvanceClock(recoveredTriangles);
      // The node-limit error is set but the loop continues; the same check follows the edge pass.
      if (missingEdges.Count > 0 && newNodes.size() >= this.maxNodes)
      {
        string fileName2 = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileName();
        int lineNumber2 = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileLineNumber() + 2;
        string message2 = ResourceStrings.Lookup(1472299723) + fileName2 + ResourceStrings.Lookup(1472299736) + lineNumber2.ToString() + ResourceStrings.Lookup(1472299752);
        this.logger.SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_NODES_LIMIT_ERROR, ResourceStrings.Lookup(1472305194), message2);
      }
      this.RemoveBadTriangles(missingEdges, ref edgeStart, maxInsert, newNodes);
      recoveredEdges = prevEdgeCount - Convert.ToUInt32(missingEdges.Count);
      progress.AdvanceClock(recoveredEdges);
      if (missingEdges.Count == 0 && missingTriangles.Count == 0)
      {
        break;
      }
      if (missingEdges.Count > 0 && newNodes.size() >= this.maxNodes)
      {
        string fileName3 = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileName();
        int lineNumber3 = new StackTrace(fNeedFileInfo: true).GetFrame(0).GetFileLineNumber() + 2;
        string message3 = ResourceStrings.Lookup(1472299723) + fileName3 + ResourceStrings.Lookup(1472299736) + lineNumber3.ToString() + ResourceStrings.Lookup(1472299752);
        this.logger.SetError(devDept.Meshing.Tetramesh.data_type.error_type.CM2_NODES_LIMIT_ERROR, ResourceStrings.Lookup(1472305194), message3);
      }
      // Every remaining item sits before its start index, so all are parked hard failures: stop if
      // no node is missing, otherwise clear both starts so they are retried.
      if (Convert.ToUInt32(missingEdges.Count) == edgeStart && Convert.ToUInt32(missingTriangles.Count) == triangleStart)
      {
        if (missingNodes.empty())
        {
          break;
        }
        triangleStart = (edgeStart = (recoveredTriangles = (recoveredEdges = 0u)));
      }
      if (stall >= stallLimit)
      {
        break;
      }
      // Statistics start once maxInsert reaches 10, that is on the fourth pass.
      if (maxInsert >= 10u)
      {
        // Perturb when fewer than a fifth of the unparked items were recovered. Example: 30
        // unparked items and 5 recovered gives 25 < 30, so perturb.
        perturb = (5u * (recoveredEdges + recoveredTriangles) < prevEdgeCount - edgeStart + (prevTriangleCount - triangleStart));
        if (perturb)
        {
          perturbations++;
        }
        // A pass with no recovery is idle: it triggers node reinsertion on the next pass and
        // counts toward the stall limit.
        idle = recoveredEdges + recoveredTriangles == 0u;
        if (idle)
        {
          stall++;
        }
        else
        {
          stall = 0u;
        }
      }
      // Every third pass (2, 5, 8 and so on) tries to take out the nodes inserted so far.
      if (pass % 3u == 2u)
      {
        removed = this.RemoveNodes(newNodes, false, true, false, ringBuffer, auxBuffer);
      }
      if (perturb)
      {
        // The crossing tolerance grows with each perturbation: 1e-12, 2e-12 and so on, times the
        // item's length or size.
        double offset = 1e-12 * perturbations;
        CapacityTracker marks = this.mesher.Capacity;
        List<EdgeKey> crossing = new List<EdgeKey>();
        HashSet<EdgeKey> seen = new HashSet<EdgeKey>(new EdgeKey.EdgeComparer(8));
        EdgeKey edge = new EdgeKey();
        uint movedCount = 0u;
        uint swapCount = 0u;
        bool flag = false;
        bool exists = false;
        uint nodesPerElement = (uint)ElementSize.NBR_NODES;
        // Every fifth perturbation (the 4th, 9th and so on) shuffles the inserted nodes and runs
        // up to four remove, optimize and relax rounds, stopping once swaps plus removals are at
        // most a tenth of the collected moves.
        if (perturbations % 5u == 4u)
        {
          MeshChecks.Shuffle(newNodes, this.convergence);
          for (uint attempt = 0u; attempt < 4u; attempt++)
          {
            removed = this.RemoveNodes(newNodes, false, true, false, ringBuffer, auxBuffer);
            optimizer.CollectMoves(0.01, this.mesher.GetElementCount() / 16u, 0.0, double.MaxValue, 5u, false, false, 1.2, 1.2, collected, buffer, ref movedCount, ref swapCount, ringBuffer);
            this.RelaxNodes(newNodes);
            if (10 * Convert.ToInt32(swapCount + removed) <= collected.size())
            {
              break;
            }
          }
        }
        collected.clear();
        // Builds the region to perturb from the unparked items. A triangle FindFace rejects
        // contributes the elements crossed by its three sides; one FindFace accepts without an
        // existing face contributes the cavities of the edges crossing it.
        for (int k = (int)triangleStart; k < missingTriangles.Count; k++)
        {
          if (!this.FindFace(missingTriangles[k], ref exists))
          {
            for (uint side = 0u; side < 3u; side++)
            {
              edge = new EdgeKey();
              missingTriangles[k].SetNeighbors(side, edge);
              uint first = edge.First();
              uint second = edge.Second();
              // seen stops a side shared by several triangles from being walked twice.
              if (this.mesher.IsVertexActive(first) && this.mesher.IsVertexActive(second) && seen.Add(edge))
              {
                this.CollectCrossedFaces(edge, offset * edge.Length((devDept.Meshing.dense2D)this.geometry), buffer, true);
                // Face codes become element ids by dividing by 4.
                VectorKernels2.DivideAllUIntDenseByScalar(nodesPerElement, buffer);
                VectorKernels.AppendVector(buffer, collected);
              }
            }
          }
          else if (!exists)
          {
            this.CollectCrossingEdges(missingTriangles[k], offset * missingTriangles[k].MeasureDistance((devDept.Meshing.dense2D)this.geometry), crossing);
            foreach (EdgeKey item in crossing)
            {
              this.mesher.CollectEdgeCavity(item, collected, new devDept.Meshing.dense1D_uint(), ref flag, uint.MaxValue);
            }
          }
        }
        for (int k = (int)edgeStart; k < missingEdges.Count; k++)
        {
          uint first = missingEdges[k].ValueAt(0u);
          uint second = missingEdges[k].ValueAt(1u);
          if (this.mesher.IsVertexActive(first) && this.mesher.IsVertexActive(second))
          {
            this.CollectCrossedFaces(missingEdges[k], offset * missingEdges[k].Length((devDept.Meshing.dense2D)this.geometry), buffer, true);
            VectorKernels2.DivideAllUIntDenseByScalar(nodesPerElement, buffer);
            VectorKernels.AppendVector(buffer, collected);
          }
        }
        // Missing nodes that are still inactive add the cavities of the four entries
        // GetElementVertices returns for the index found closest to their coordinates within
        // 1e-12.
        for (uint index = missingNodes.begin(); index != missingNodes.end(); index++)
        {
          TetraNodeSet element = new TetraNodeSet();
          uint node = missingNodes.getAt(index);
          if (!this.mesher.IsVertexActive(node))
          {
            uint located = this.mesher.NodeSet.FindClosestVertex(this.mesher.GetVertexCoordinates(node), 1e-12, false, this.mesher.Picker);
            if (located != uint.MaxValue)
            {
              element = this.mesher.GetElementVertices(located);
              for (uint corner = 0u; corner < 4u; corner++)
              {
                this.mesher.CollectCavityFresh(element.GetNode(corner), this.shell, ref flag, uint.MaxValue);
                collected.push_back(this.shell, true);
              }
            }
          }
        }
        // Duplicates are removed and the kept elements stay marked; the layer growth below relies
        // on those marks to add each neighbour once.
        marks.Reset();
        collected.resize(MeshUtils.CompactUnmarked(collected.begin(), collected.end(), collected, marks) - collected.begin());
        uint cursor = 0u;
        uint end = collected.size();
        // The region grows by one face-neighbour layer for every three perturbations, up to six
        // layers. Example: 7 perturbations gives two layers.
        for (uint layer = 1u; 3u * layer <= perturbations && layer <= 6u; layer++)
        {
          while (cursor < end)
          {
            uint elementId = collected.getAt(cursor);
            cursor++;
            TetraNodeSet tetra = this.mesher.GetElementVertices(elementId);
            Triangle face = new Triangle();
            for (uint side = 0u; side < 4u; side++)
            {
              uint neighbor = this.mesher.FindNeighborIndex(elementId, side);
              if (neighbor == uint.MaxValue || marks.IsMarked(neighbor))
              {
                continue;
              }
              face = new Triangle();
              tetra.StoreFace(side, face);
              // Growth does not cross marked facets.
              if (!this.mesher.IsFacetMarked(face))
              {
                marks.Mark(neighbor);
                uint added = neighbor;
                collected.push_back(added);
              }
            }
          }
          end = collected.size();
        }
        neighbors.MakeUnique(collected);
        marks.Reset();
        // Region nodes exclude the mesher's selected nodes; CompactNodes then drops inactive and
        // invalid ones.
        marks.MarkRange(this.mesher.GetSelectedNodes().begin(), this.mesher.GetSelectedNodes().end(), this.mesher.GetSelectedNodes());
        selected.clear();
        this.mesher.FindIncidentElementsFiltered(collected, collected.begin(), new MeshUtils.SelectionState(selected, marks));
        this.CompactNodes(selected);
        // Up to six optimize, remove and relax rounds, stopping once swaps plus removals are at
        // most a tenth of the region size.
        for (uint round = 0u; round < 6u; round++)
        {
          optimizer.ApplyMoves(collected, 0.0, double.MaxValue, 5u, false, false, 1.1, 1.1, buffer, ref movedCount, ref swapCount, ringBuffer);
          removed = this.RemoveNodes(selected, false, true, false, ringBuffer, auxBuffer);
          this.mesher.KeepLiveElements(collected);
          this.RelaxNodes(selected);
          if (10u * (swapCount + removed) <= collected.size())
          {
            break;
          }
        }
      }
      // When stall is 1, 6, 11 and so on, a node is added at the point ProjectOntoMesh gives for
      // each unparked triangle and at the point FillLengths gives for each unparked edge, the same
      // points RecoverTriangle uses as centre and SplitCrossingEdge as split point.
      if (stall % 5u == 1u)
      {
        devDept.Meshing.dense2D points = new devDept.Meshing.dense2D();
        double[] point = new double[3];
        points.reserve(3u, (uint)(missingTriangles.Count + missingEdges.Count), 1u);
        for (int m = (int)triangleStart; m < missingTriangles.Count; m++)
        {
          missingTriangles[m].ProjectOntoMesh((devDept.Meshing.dense2D)this.geometry, point);
          points.__push_back(point, 1u);
        }
        for (int n = (int)edgeStart; n < missingEdges.Count; n++)
        {
          missingEdges[n].FillLengths((devDept.Meshing.dense2D)this.geometry, point);
          points.__push_back(point, 1u);
        }
        selected.clear();
        uint dim = (uint)TetraElementBase.ReferenceDimensions.REFERENCE_DIM;
        for (uint column = 0u; column < points.cols(); column++)
        {
          // A failed AddVertex stops the insertion of the remaining points.
          uint node = this.mesher.AddVertex(ArrayFactory.CreateColumnVector(points.data_col(column), (devDept.Meshing.dense1D)points, dim), new Complex());
          if (node == uint.MaxValue)
          {
            break;
          }
          // Nodes TryRemoveNode accepts are kept, relaxed and reported; others are dropped again.
          if (this.mesher.TryRemoveNode(node, false))
          {
            uint added = node;
            selected.push_back(added);
          }
          else
          {
            this.mesher.DropNode(node);
          }
        }
        this.RelaxNodes(selected);
        newNodes.push_back(selected, true);
      }
      // Each pass the unparked triangles get a rotated node order, so the next attempt sees them
      // differently.
      for (int k = (int)triangleStart; k < missingTriangles.Count; k++)
      {
        missingTriangles[k].RotateNodes();
      }
      // When stall is 3, 7, 11 and so on, the unparked ranges are randomly permuted and each
      // triangle's first and last nodes are swapped.
      if ((stall & 3u) == 3u)
      {
        ListRangeUtils.PermuteSegment(Convert.ToInt32(edgeStart), missingEdges.Count, missingEdges, this.convergence);
        ListRangeUtils.PermuteSegment(Convert.ToInt32(triangleStart), missingTriangles.Count, missingTriangles, this.convergence);
        for (int k = (int)triangleStart; k < missingTriangles.Count; k++)
        {
          missingTriangles[k].SwapFirstAndLast();
        }
      }
      // Trace: 4, 6, and so on up to 32; the next step gives 34, which exceeds 32 and becomes
      // unlimited.
      if (maxInsert < uint.MaxValue)
      {
        maxInsert += 2u;
        if (maxInsert > 32u)
        {
          maxInsert = uint.MaxValue;
        }
      }
      pass++;
    }
    // Sort and deduplicate the inserted node ids before the final thinning.
    ArrayAlgorithms.SortUintRange(newNodes.begin(), newNodes.end(), newNodes);
    newNodes.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(newNodes.begin(), newNodes.end(), newNodes) - newNodes.begin());
    // Final thinning: optimize, relax and remove in thorough mode until a round removes at most a
    // thirtieth of what is left. Example: 300 nodes with 9 removed leaves 291, and 270 ≤ 291 stops
    // the loop.
    while (!newNodes.empty())
    {
      uint movedFinal = 0u;
      uint swapsFinal = 0u;
      optimizer.CollectMoves(0.01, this.mesher.GetElementCount() / 16u, 0.0, double.MaxValue, 5u, false, false, 1.2, 1.2, collected, buffer, ref movedFinal, ref swapsFinal, ringBuffer);
      this.RelaxNodes(newNodes);
      removed = this.RemoveNodes(newNodes, false, true, true, ringBuffer, auxBuffer);
      if (30u * removed <= newNodes.size())
      {
        break;
      }
    }
    // Spread hard marks to touching edges and faces, rebuild ancestor links, then compact
    // vertices; newNodes is mapped through the renumbering so it holds the final ids.
    this.FlushCaches();
    this.mesher.RebuildAncestors();
    if (!newNodes.empty())
    {
      devDept.Meshing.dense1D_uint renumbering = new devDept.Meshing.dense1D_uint();
      this.mesher.CompactVertices(renumbering);
      MeshUtils.GatherIndicesInPlace(newNodes, renumbering);
    }
    // Restores the pass number saved at entry.
    this.mesher.CurrentPass = savedState;
    this.logger.SetClockStep(2u);
  }

  /// <summary>
  /// Tries to remove an edge by retriangulating its shell so that no new edge crosses the face.
  /// Returns 1 when the shell is empty or a replacement succeeded, -1 when the shell is open, holds
  /// a fixed element or mixes colours, and 0 when MeshCore runs out of candidates.
  /// </summary>
  private int RemeshEdgeShell(EdgeKey edge, Triangle face, double tolerance)
  {
    uint first = edge.ValueAt(0u);
    uint second = edge.ValueAt(1u);
    uint candidate = 0u;
    EdgeKey crossing = new EdgeKey();
    devDept.Meshing.dense1D_uint shellElements = this.shell;
    devDept.Meshing.dense1D_uint created = this.newIds;
    devDept.Meshing.dense1D_uint ring = this.shellAux;
    // Candidates already tried are flagged here; with 32 bits, candidate indices must stay below
    // 32 or BitArray.Set throws.
    BitArray tried = new BitArray(32);
    bool done = false;
    bool closed = false;
    this.mesher.CollectEdgeCavityFresh(edge, shellElements, ring, ref closed, uint.MaxValue);
    if (shellElements.empty())
    {
      return 1;
    }
    if (this.HasFixedNode(shellElements) || !closed)
    {
      return -1;
    }
    if (!this.mesher.SameColorRange(shellElements.begin(), shellElements.end(), shellElements))
    {
      return -1;
    }
    while (!done)
    {
      // The quality floor is reset for each candidate, since MeshCore takes it by reference.
      double quality = 1e-12;
      this.boundLimits.MeshCore(first, second, ring, this.stepControl, this.workspace, tried, (BoundLimits.NodeMarks)this.mesher.ActiveMarks, ref candidate, this.newElements, this.scratchEdges, this.newQualities, ref quality);
      if (candidate == uint.MaxValue)
      {
        break;
      }
      tried.Set((int)candidate, true);
      done = true;
      // A face with repeated nodes skips the crossing test, so the first candidate that replaces
      // cleanly is taken.
      if (!face.HasDistinctNodes())
      {
        this.scratchEdges.clear();
      }
      // Accept only if no edge of the candidate triangulation crosses the face within tolerance.
      for (uint k = 0u; done && k < this.scratchEdges.cols(); k++)
      {
        uint column = this.scratchEdges.data_col(k);
        uint a = this.scratchEdges[column];
        uint b = this.scratchEdges[column + 1u];
        crossing = new EdgeKey(a, b);
        done = !face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, crossing, tolerance, false);
      }
      if (done)
      {
        // A failed replacement sets done back to false and the loop asks for the next candidate.
        done = this.mesher.TryReplaceElements(shellElements, this.newElements, this.newQualities, created);
      }
    }
    if (!done)
    {
      return 0;
    }
    return 1;
  }

  /// <summary>
  /// Same search as the triangle overload, but candidate edges are tested against the edge other,
  /// and an invalid other skips the test.
  /// </summary>
  private int RemeshEdgeShell(EdgeKey edge, EdgeKey other, double tolerance)
  {
    uint first = edge.ValueAt(0u);
    uint second = edge.ValueAt(1u);
    uint candidate = 0u;
    EdgeKey crossing = new EdgeKey();
    devDept.Meshing.dense1D_uint shellElements = this.shell;
    devDept.Meshing.dense1D_uint created = this.newIds;
    devDept.Meshing.dense1D_uint ring = this.shellAux;
    BitArray tried = new BitArray(32);
    bool done = false;
    bool closed = false;
    this.mesher.CollectEdgeCavityFresh(edge, shellElements, ring, ref closed, uint.MaxValue);
    if (shellElements.empty())
    {
      return 1;
    }
    if (this.HasFixedNode(shellElements) || !closed)
    {
      return -1;
    }
    if (!this.mesher.SameColorRange(shellElements.begin(), shellElements.end(), shellElements))
    {
      return -1;
    }
    while (!done)
    {
      double quality = 1e-12;
      this.boundLimits.MeshCore(first, second, ring, this.stepControl, this.workspace, tried, (BoundLimits.NodeMarks)this.mesher.ActiveMarks, ref candidate, this.newElements, this.scratchEdges, this.newQualities, ref quality);
      if (candidate == uint.MaxValue)
      {
        break;
      }
      tried.Set((int)candidate, true);
      done = true;
      if (!other.IsValid())
      {
        this.scratchEdges.clear();
      }
      for (uint k = 0u; done && k < this.scratchEdges.cols(); k++)
      {
        uint column = this.scratchEdges.data_col(k);
        uint a = this.scratchEdges[column];
        uint b = this.scratchEdges[column + 1u];
        crossing = new EdgeKey(a, b);
        done = !other.Intersects((devDept.Meshing.dense2D)this.geometry, crossing, tolerance, false);
      }
      if (done)
      {
        done = this.mesher.TryReplaceElements(shellElements, this.newElements, this.newQualities, created);
      }
    }
    if (!done)
    {
      return 0;
    }
    return 1;
  }

  /// <summary>
  /// Runs RemeshEdgeShell on each edge and drops those it removes (status 1), compacting in place.
  /// Scanning stops at the first negative status. With repeat, full sweeps continue while a sweep
  /// removed something and nothing failed. Returns the number removed and whether no failure
  /// occurred.
  /// </summary>
  private Tuple<uint, bool> FilterEdgesBy(List<EdgeKey> edges, Triangle face, double tolerance, bool repeat)
  {
    uint index;
    uint kept;
    uint initial = (uint)edges.Count;
    Tuple<uint, bool> result = new Tuple<uint, bool>(0u, true);
    do
    {
      index = kept = 0u;
      // result.Item2 is tested before each edge, so a negative status ends the sweep after that
      // edge has been kept.
      for (; result.Item2 && index != edges.Count; index++)
      {
        int status = this.RemeshEdgeShell(edges[(int)index], face, tolerance);
        result = new Tuple<uint, bool>(0u, status >= 0);
        if (status != 1)
        {
          edges[(int)kept] = edges[(int)index];
          kept++;
        }
      }
      for (int r = edges.Count - 1; r >= kept; r--)
      {
        edges.RemoveAt(r);
      }
    }
    while (repeat && result.Item2 && kept < index);
    // Example: five edges, two removed, no failure gives (2, true).
    return new Tuple<uint, bool>((uint)(initial - edges.Count), result.Item2);
  }

  /// <summary>
  /// Edge-target variant of the triangle overload, with the same compaction, stop and repeat rules.
  /// </summary>
  public Tuple<uint, bool> FilterEdgesBy(List<EdgeKey> edges, EdgeKey other, double tolerance, bool repeat)
  {
    uint index;
    uint kept;
    uint initial = (uint)edges.Count;
    Tuple<uint, bool> result = new Tuple<uint, bool>(0u, true);
    do
    {
      index = kept = 0u;
      for (; result.Item2 && index != edges.Count; index++)
      {
        int status = this.RemeshEdgeShell(edges[(int)index], other, tolerance);
        result = new Tuple<uint, bool>(0u, status >= 0);
        if (status != 1)
        {
          edges[(int)kept] = edges[(int)index];
          kept++;
        }
      }
      for (int r = edges.Count - 1; r >= kept; r--)
      {
        edges.RemoveAt(r);
      }
    }
    while (repeat && result.Item2 && kept < index);
    return new Tuple<uint, bool>((uint)(initial - edges.Count), result.Item2);
  }

  /// <summary>
  /// Lists mesh edges that intersect the given edge: it gathers the faces the edge crosses, then
  /// tests each face side once. Returns 2 when the edge already exists, otherwise 1, even when no
  /// face was crossed.
  /// </summary>
  public int CollectCrossingEdges(EdgeKey edge, double tolerance, List<EdgeKey> found, devDept.Meshing.dense1D_uint faces)
  {
    HashSet<EdgeKey> seen = this.edgeSet;
    Triangle face = new Triangle();
    EdgeKey side = new EdgeKey();
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    found.Clear();
    faces.clear();
    if (this.CollectCrossedFaces(edge, tolerance, faces, false) == 2)
    {
      return 2;
    }
    // edgeSet is shared; clearing it here discards whatever an earlier caller stored.
    seen.Clear();
    for (uint k = 0u; k < faces.size(); k++)
    {
      uint code = faces.getAt(k);
      // Decode the face code: element = code / 4, local face = code % 4.
      uint element = code / nodesPerElement;
      uint local = code % nodesPerElement;
      this.mesher.GetElementVertices(element).StoreFace(local, face);
      for (uint s = 0u; s < 3u; s++)
      {
        side = new EdgeKey();
        face.SetNeighbors(s, side);
        if (seen.Add(side) && edge.Intersects((devDept.Meshing.dense2D)this.geometry, side, tolerance, false))
        {
          found.Add(side);
        }
      }
    }
    return 1;
  }

  /// <summary>
  /// Lists mesh edges that cross the triangle by flood search. The search is seeded with the ring
  /// edges around each of the three sides; every crossing edge found adds the edges of its own
  /// closed ring, so the search follows the connected set of crossing edges. Returns 2 when a ring
  /// around side k reaches node k of the triangle, 1 otherwise.
  /// </summary>
  private int CollectCrossingEdges(Triangle face, double tolerance, List<EdgeKey> found)
  {
    devDept.Meshing.dense1D_uint ring = this.shell;
    devDept.Meshing.dense1D_uint aux = new devDept.Meshing.dense1D_uint();
    List<EdgeKey> stack = this.edgeStack;
    HashSet<EdgeKey> seen = this.edgeSet;
    EdgeKey edge = new EdgeKey();
    uint previous;
    bool closed = false;
    found.Clear();
    seen.Clear();
    stack.Clear();
    for (uint k = 0u; k < 3u; k++)
    {
      edge = new EdgeKey();
      face.SetNeighbors(k, edge);
      ring.clear();
      this.mesher.CollectEdgeCavity(edge, aux, ring, ref closed, uint.MaxValue);
      // Starting from the last ring node pairs the ring into a closed loop of consecutive edges.
      previous = ring.back();
      for (uint cursor = ring.begin(); cursor != ring.end(); cursor++)
      {
        uint node = ring.getAt(cursor);
        stack.Add(new EdgeKey(previous, node));
        previous = node;
        if (previous == face.GetNodeAt(k))
        {
          stack.Clear();
          return 2;
        }
      }
    }
    while (stack.Count > 0)
    {
      edge = stack[stack.Count - 1];
      stack.RemoveAt(stack.Count - 1);
      // edgeSet makes each edge tested once, which ends the search; edges for which
      // IndexOfOppositeNode is below 3 are skipped.
      if (face.IndexOfOppositeNode(edge) >= 3u && seen.Add(edge) && face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, edge, tolerance, false))
      {
        found.Add(edge);
        ring.clear();
        this.mesher.CollectEdgeCavity(edge, aux, ring, ref closed, uint.MaxValue);
        if (closed)
        {
          previous = ring.back();
          for (uint cursor = ring.begin(); cursor != ring.end(); cursor++)
          {
            uint first = edge.First();
            uint node = ring.getAt(cursor);
            uint second = edge.Second();
            // Edges from each ring node to both endpoints, plus the ring edges, become candidates
            // that may also cross.
            stack.Add(new EdgeKey(first, node));
            stack.Add(new EdgeKey(node, second));
            stack.Add(new EdgeKey(previous, node));
            previous = node;
          }
        }
      }
    }
    return 1;
  }

  /// <summary>
  /// Builds the three tetrahedra that replace two elements sharing face local of element: each
  /// joins the two opposite apexes with one edge of the shared face. Fails if a remaining neighbour
  /// of element is also adjacent to otherElement, or if any new volume is 1e-12 or less; output and
  /// qualities are appended only on success.
  /// </summary>
  public bool BuildFaceVertices(uint element, uint local, uint otherElement, uint otherLocal, devDept.Meshing.dense2D_uint output, devDept.Meshing.dense1D qualities)
  {
    TetraNodeSet tet = this.mesher.GetElementVertices(element);
    TetraNodeSet other = this.mesher.GetElementVertices(otherElement);
    uint apex = tet.GetNode(local);
    uint otherApex = other.GetNode(otherLocal);
    TetraNodeSet[] tets = new TetraNodeSet[3];
    Triangle face = new Triangle();
    double[] volumes = new double[3];
    bool ok = true;
    for (uint k = 0u; ok && k < 4u; k++)
    {
      if (k != local)
      {
        uint neighbor = this.mesher.FindNeighborIndex(element, k);
        // A slot below 4 from FindNeighborSlot means that neighbour is also adjacent to
        // otherElement, which rejects the flip.
        ok = neighbor == uint.MaxValue || !(this.mesher.FindNeighborSlot(otherElement, neighbor) < 4u);
      }
    }
    if (!ok)
    {
      return false;
    }
    tet.ReadFaceLocal(local, 0u, face.GetIndices());
    tets[0] = new TetraNodeSet();
    tets[0].SetNode(0u, apex);
    tets[0].SetNode(1u, otherApex);
    tets[0].SetNode(2u, face.GetNodeAt(0u));
    tets[0].SetNode(3u, face.GetNodeAt(1u));
    volumes[0] = this.mesher.EvaluateElementNodes(tets[0]);
    ok = volumes[0] > 1e-12;
    if (ok)
    {
      tets[1] = new TetraNodeSet();
      tets[1].SetNode(0u, apex);
      tets[1].SetNode(1u, otherApex);
      tets[1].SetNode(2u, face.GetNodeAt(1u));
      tets[1].SetNode(3u, face.GetNodeAt(2u));
      volumes[1] = this.mesher.EvaluateElementNodes(tets[1]);
      ok = volumes[1] > 1e-12;
    }
    if (ok)
    {
      tets[2] = new TetraNodeSet();
      tets[2].SetNode(0u, apex);
      tets[2].SetNode(1u, otherApex);
      tets[2].SetNode(2u, face.GetNodeAt(2u));
      tets[2].SetNode(3u, face.GetNodeAt(0u));
      volumes[2] = this.mesher.EvaluateElementNodes(tets[2]);
      ok = volumes[2] > 1e-12;
    }
    for (uint t = 0u; ok && t < 3u; t++)
    {
      output.__push_back(tets[(int)t].GetIndices(), 1u);
      double volume = volumes[(int)t];
      // The volume is stored as the element's quality value.
      qualities.push_back(volume);
    }
    return ok;
  }

  private bool FindFace(Triangle face)
  {
    bool exists = false;
    return this.FindFace(face, ref exists);
  }

  /// <summary>
  /// Returns the smallest positive ray parameter t at which point + t·direction meets the plane of
  /// one of the faces, or double.MaxValue when none lies ahead. The ratio does not depend on the
  /// normal's length. Example: a plane 2 units ahead along a unit direction gives t = 2.
  /// </summary>
  public double MinEdgeRatio(double[] point, devDept.Meshing.dense1D_uint faces, double[] direction)
  {
    uint count = faces.size();
    Triangle face = new Triangle();
    double[] normal = new double[3];
    double best = double.MaxValue;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    for (uint k = 0u; k < count; k++)
    {
      uint code = faces.getAt(k);
      uint element = code / nodesPerElement;
      uint local = code % nodesPerElement;
      this.mesher.GetElementVertices(element).StoreFace(local, face);
      face.ComputeEdgeValues((devDept.Meshing.dense2D)this.geometry, ref normal);
      double numerator = VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(face.GetNodeAt(0u)), point, normal);
      double denominator = VectorKernels.DotAll(direction, normal);
      double ratio = double.MaxValue;
      // Faces parallel to the direction, and planes at or behind the point, are ignored.
      if (denominator != 0.0)
      {
        ratio = numerator / denominator;
      }
      if (ratio <= 0.0)
      {
        ratio = double.MaxValue;
      }
      if (ratio < best)
      {
        best = ratio;
      }
    }
    return best;
  }

  /// <summary>
  /// Keeps active, valid nodes in place, preserving their order.
  /// </summary>
  public void CompactNodes(devDept.Meshing.dense1D_uint nodes)
  {
    uint read;
    uint write;
    read = write = nodes.begin();
    uint end = nodes.end();
    for (; read != end; read++)
    {
      uint node = nodes.getAt(read);
      if (this.mesher.IsVertexActive(node) && this.IsNodeValid(node))
      {
        uint kept = node;
        nodes.insert(write, kept);
        write++;
      }
    }
    nodes.resize(write - nodes.begin());
  }

  /// <summary>
  /// A node may be moved or removed only if it is not locked, not marked by the mesher and not
  /// among its selected nodes; the last test is a linear search.
  /// </summary>
  public bool IsNodeValid(uint node)
  {
    uint value = node;
    return !this.IsLocked(node) && !this.mesher.IsMarked(node) && ArrayAlgorithms.FindFirstIndex(this.mesher.SelectedNodes, Convert.ToInt32(this.mesher.SelectedNodes.begin()), Convert.ToInt32(this.mesher.SelectedNodes.end()), value) == this.mesher.SelectedNodes.end();
  }

  private bool IsLocked(uint node)
  {
    return this.lockedNodes != null && node < Convert.ToUInt32(this.lockedNodes.Count) && this.lockedNodes[Convert.ToInt32(node)];
  }

  public bool IsFixed(uint element)
  {
    return this.fixedElements != null && element < Convert.ToUInt32(this.fixedElements.Count) && this.fixedElements[Convert.ToInt32(element)];
  }

  /// <summary>
  /// True when any listed element is flagged in fixedElements; the scan stops at the first one.
  /// </summary>
  public bool HasFixedNode(devDept.Meshing.dense1D_uint elements)
  {
    bool found = false;
    for (uint index = elements.begin(); !found && index != elements.end(); index++)
    {
      found = this.IsFixed(elements.getAt(index));
    }
    return found;
  }

  /// <summary>
  /// Moves the edges the mesher marks into marked, inserting them in order from position, and
  /// compacts the rest in place. Returns the position after the last insertion.
  /// </summary>
  public uint MoveMarkedEdges(List<EdgeKey> edges, uint position, List<EdgeKey> marked)
  {
    uint count = (uint)edges.Count;
    uint k;
    uint kept;
    for (k = kept = 0u; k != count; k++)
    {
      if (this.mesher.IsEdgeMarked(edges[(int)k]))
      {
        marked.Insert((int)position, edges[(int)k]);
        position++;
      }
      else
      {
        edges[(int)kept] = edges[(int)k];
        kept++;
      }
    }
    for (int r = edges.Count - 1; r >= kept; r--)
    {
      edges.RemoveAt(r);
    }
    return position;
  }

  /// <summary>
  /// Reports the logger's error state; RecoverEdge and TryCollapseTriangle return 0 while it is
  /// set.
  /// </summary>
  public bool IsAborted()
  {
    return this.logger.HasError();
  }

  /// <summary>
  /// Polled by RefineMesh, the triangle pass, RemoveNodes and RelaxNodes.
  /// </summary>
  public bool IsCancelRequested()
  {
    return this.logger.CheckAbort();
  }

  /// <summary>
  /// Writes text through the logger at the given level.
  /// </summary>
  public void ReportError(uint level, string text)
  {
    this.logger.WriteOutput(level, text);
  }

  public void ReportErrorValue(uint level, string text, uint value)
  {
    this.logger.LogMessage<uint>(level, text, value);
  }

  public void ReportErrorValues(uint level, string text, uint value, uint value2)
  {
    this.logger.LogMessageTwo<uint, uint>(level, text, value, value2);
  }

  /// <summary>
  /// Front end for recovering one triangle. Returns 0 on an error state, -10 when FindFace fails
  /// and a corner is inactive, 0 when FindFace fails otherwise, 2 when the face already exists, and
  /// otherwise the RecoverTriangle result; a -1 is retried once on the changed mesh.
  /// </summary>
  public int TryCollapseTriangle(Triangle face, double tolerance, uint budget, devDept.Meshing.dense1D_uint newNodes, devDept.Meshing.dense1D_uint pipe, List<EdgeKey> blockingEdges)
  {
    bool exists = false;
    pipe.clear();
    blockingEdges.Clear();
    if (this.IsAborted())
    {
      return 0;
    }
    if (!this.FindFace(face, ref exists))
    {
      if (!this.mesher.IsVertexActive(face.GetNodeAt(0u)) || !this.mesher.IsVertexActive(face.GetNodeAt(1u)) || !this.mesher.IsVertexActive(face.GetNodeAt(2u)))
      {
        return -10;
      }
      return 0;
    }
    if (exists)
    {
      return 2;
    }
    int status = this.RecoverTriangle(face, tolerance, budget, newNodes, pipe, blockingEdges);
    if (status == -1)
    {
      status = this.RecoverTriangle(face, tolerance, budget, newNodes, pipe, blockingEdges);
    }
    return status;
  }

  /// <summary>
  /// Triangle counterpart of the edge pass, with the same in-place compaction and parking. Each
  /// triangle's three sides are recovered first through the edge pass; only when all of them are
  /// gone is the triangle itself attempted. A hard side failure makes the triangle a hard failure
  /// too. Counts status 1, and status 2 when a side was recovered in this call.
  /// </summary>
  public uint RemoveBadTriangles(List<Triangle> triangles, ref uint start, uint budget, devDept.Meshing.dense1D_uint newNodes)
  {
    uint write;
    uint count = Convert.ToUInt32(triangles.Count);
    devDept.Meshing.dense1D_uint created = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint pipe = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxA = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint auxB = new devDept.Meshing.dense1D_uint();
    List<Triangle> failed = new List<Triangle>();
    List<EdgeKey> sides = new List<EdgeKey>();
    List<EdgeKey> blockingEdges = new List<EdgeKey>();
    Triangle face = new Triangle();
    uint recovered = 0u;
    uint read = (write = start);
    for (uint k = start; k < count; k++)
    {
      if (k % 500u == 499u && this.IsCancelRequested())
      {
        write = ListRangeUtils.CopyRange(read, Convert.ToUInt32(triangles.Count), triangles, write, triangles);
        break;
      }
      face = triangles[Convert.ToInt32(read)];
      read++;
      created.clear();
      sides.Clear();
      for (uint side = 0u; side < 3u; side++)
      {
        EdgeKey edge = new EdgeKey();
        face.SetNeighbors(side, edge);
        sides.Add(edge);
      }
      // failedEdges is the start index of the side pass, so it ends up counting parked side
      // failures.
      uint failedEdges = 0u;
      uint edgeResult = this.RemoveBadTriangles(sides, ref failedEdges, budget, created);
      // A second side pass with zero budget can finish sides that earlier recoveries made
      // possible, without adding nodes.
      if (edgeResult > 0u && failedEdges == 0u && sides.Count > 0)
      {
        this.RemoveBadTriangles(sides, ref failedEdges, 0u, created);
      }
      int status = 0;
      if (failedEdges > 0u)
      {
        // One hard side failure gives -9, which parks the triangle; more give lower codes.
        status = -8 - Convert.ToInt32(failedEdges);
      }
      // Remaining budget, floored at 0 when created nodes already exceed it.
      uint remaining = (uint)(budget > created.size() ? (int)(budget - created.size()) : 0);
      pipe.clear();
      blockingEdges.Clear();
      // With sides still missing and none hard, status stays 0 and the triangle is kept for a
      // later pass.
      if (sides.Count == 0)
      {
        status = this.TryCollapseTriangle(face, 1e-12, remaining, created, pipe, blockingEdges);
      }
      if (status > 0)
      {
        if ((status == 2 && edgeResult > 0u) || status == 1)
        {
          recovered++;
        }
      }
      else if (status > -9)
      {
        triangles[Convert.ToInt32(write)] = face;
        write++;
      }
      else
      {
        failed.Add(face);
        this.mesher.ActiveMarks.FlagNodes(pipe);
        this.mesher.ActiveMarks.AddElements(blockingEdges, true);
        this.mesher.ActiveMarks.AddFace(face, true);
      }
      if (status >= 1 || status <= -9)
      {
        this.RemoveNodes(created, false, true, false, auxA, auxB);
      }
      newNodes.push_back(created, true);
    }
    if (failed.Count > 0)
    {
      write = ListRangeUtils.CopyRange(0u, Convert.ToUInt32(failed.Count), failed, write, triangles);
      ListRangeUtils.RotateRange(start, write - Convert.ToUInt32(failed.Count), write, triangles);
      start += Convert.ToUInt32(failed.Count);
    }
    for (int r = triangles.Count - 1; r >= write; r--)
    {
      triangles.RemoveAt(r);
    }
    return recovered;
  }

  /// <summary>
  /// Recovers a triangle by clearing the mesh edges that cross it. It removes endpoints it can,
  /// pushes nodes off the plane through ClearTriangleNeighborhood, then splits remaining crossing
  /// edges at planes parallel to the triangle and remeshes each split shell. Returns 2 if the face
  /// exists, 1 on success, 0 when out of budget or unfinished, and -12 (blocked), -2 (nothing
  /// crosses) or -1 (retryable).
  /// </summary>
  private int RecoverTriangle(Triangle face, double tolerance, uint budget, devDept.Meshing.dense1D_uint newNodes, devDept.Meshing.dense1D_uint pipe, List<EdgeKey> blockingEdges)
  {
    List<EdgeKey> crossing = new List<EdgeKey>();
    List<EdgeKey> remaining = new List<EdgeKey>();
    devDept.Meshing.dense1D_uint shellElements = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint ringAux = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint above = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint below = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint onPlane = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D aboveDistances = new devDept.Meshing.dense1D();
    devDept.Meshing.dense1D belowDistances = new devDept.Meshing.dense1D();
    EdgeKey edge = new EdgeKey();
    double[] normal = new double[3];
    double[] center = new double[3];
    double[] upper = new double[3];
    double[] lower = new double[3];
    uint first = 0u;
    uint second = 0u;
    uint surfaceState = 0u;
    bool closed = false;
    bool widened = false;
    int status = 0;
    // normal is not unit length; distances below are dot products with it, so they are true
    // distances times its norm.
    face.ComputeEdgeValues((devDept.Meshing.dense2D)this.geometry, ref normal);
    double normSquared = VectorKernels2.SquaredNormArray(normal);
    double invNormSquared = 1.0 / normSquared;
    double norm = Math.Sqrt(normSquared);
    // offset converts the tolerance to that scale: with a normal of length 4 and tolerance 1e-12,
    // offset is 4e-12, matching a true distance of 1e-12.
    double tightTolerance = tolerance * Math.Sqrt(norm);
    double offset = tolerance * norm;
    face.ProjectOntoMesh((devDept.Meshing.dense2D)this.geometry, center);
    // Exact test first; status 2 means the face is already there.
    status = this.CollectCrossingEdges(face, 0.0, crossing);
    if (status == 2)
    {
      return 2;
    }
    // A marked edge crossing the face blocks recovery.
    this.MoveMarkedEdges(crossing, 0u, blockingEdges);
    if (blockingEdges.Count > 0)
    {
      return -12;
    }
    // If nothing crosses, the tolerance is widened twice before giving up with -2.
    if (crossing.Count == 0)
    {
      widened = true;
      this.CollectCrossingEdges(face, tightTolerance, crossing);
    }
    if (crossing.Count == 0)
    {
      double cost = face.ComputeEdgeCost((devDept.Meshing.dense2D)this.geometry);
      widened = true;
      this.CollectCrossingEdges(face, tolerance * cost, crossing);
    }
    if (crossing.Count == 0)
    {
      return -2;
    }
    // After widening, marked edges are dropped instead of blocking.
    if (widened)
    {
      List<EdgeKey> moved = new List<EdgeKey>();
      this.MoveMarkedEdges(crossing, 0u, moved);
    }
    // Each crossing edge now points along the normal, so its first node lies below the plane and
    // its second above.
    this.OrientEdges(normal, crossing);
    uint removed = 0u;
    onPlane.clear();
    this.CollectEdgeEndpoints(face, crossing, below, above);
    // Endpoints within offset of the plane move to onPlane; the triangle's corners are added so
    // that RemoveNodes, limited to the set, can merge a node only into another node of the set,
    // corners included.
    if (!below.empty())
    {
      this.ComputeSignedDistances(center, normal, below, belowDistances);
      this.SplitByDistance(below, belowDistances, -offset, onPlane);
      VectorKernels.AppendArray(face.GetIndices(), below);
      removed += this.RemoveNodes(below, true, true, false, shellElements, ringAux);
    }
    if (!above.empty())
    {
      this.ComputeSignedDistances(center, normal, above, aboveDistances);
      this.SplitByDistance(above, aboveDistances, offset, onPlane);
      VectorKernels.AppendArray(face.GetIndices(), above);
      removed += this.RemoveNodes(above, true, true, false, shellElements, ringAux);
    }
    if (!onPlane.empty())
    {
      VectorKernels.AppendArray(face.GetIndices(), onPlane);
      removed += this.RemoveNodes(onPlane, true, true, false, shellElements, ringAux);
    }
    // Removals change the crossing set, so it is recomputed and reoriented.
    if (removed > 0u)
    {
      this.CollectCrossingEdges(face, 0.0, crossing);
      this.MoveMarkedEdges(crossing, 0u, blockingEdges);
      this.OrientEdges(normal, crossing);
      if (blockingEdges.Count > 0)
      {
        return -12;
      }
    }
    // A -1 is retried once with the crossing set taken at the tight tolerance, dropping marked
    // edges.
    status = this.ClearTriangleNeighborhood(face, crossing, tightTolerance, pipe);
    if (status == -1)
    {
      this.CollectCrossingEdges(face, tightTolerance, crossing);
      this.MoveMarkedEdges(crossing, 0u, new List<EdgeKey>());
      this.OrientEdges(normal, crossing);
      status = this.ClearTriangleNeighborhood(face, crossing, tightTolerance, pipe);
    }
    // Only status 0 continues to edge splitting.
    if (status > 0)
    {
      return status;
    }
    if (status < 0)
    {
      return status;
    }
    if (budget == 0u)
    {
      return 0;
    }
    if (crossing.Count <= 1)
    {
      return -1;
    }
    this.CollectEdgeEndpoints(face, crossing, below, above);
    if (below.empty() || above.empty())
    {
      return -1;
    }
    this.ComputeSignedDistances(center, normal, below, belowDistances);
    this.ComputeSignedDistances(center, normal, above, aboveDistances);
    // minBelow is the largest below distance (the below endpoint nearest the plane) and maxAbove
    // the smallest above distance.
    double minBelow = VectorKernels2.MaximumValueDense(belowDistances);
    double maxAbove = VectorKernels2.MinimumValueDense(aboveDistances);
    onPlane.clear();
    this.SplitByDistance(below, belowDistances, -offset, onPlane);
    this.SplitByDistance(above, aboveDistances, offset, onPlane);
    // An endpoint too close to the plane leaves no room to split around it.
    if (!onPlane.empty())
    {
      return -1;
    }
    uint edgeCount = Convert.ToUInt32(crossing.Count);
    // More than 32 edges with a budget under half their count gives up for this pass.
    if (edgeCount > 32u && edgeCount / 2u > budget)
    {
      return 0;
    }
    double firstDistance;
    double secondDistance;
    this.sortKeys.Clear();
    // Sort key is minus the farther endpoint's distance: distances -0.3 and 0.5 give -0.5. Copies
    // appended to crossing carry the keys, as in SortEdgesByKey.
    for (uint k = 0u; k < edgeCount; k++)
    {
      edge = crossing[Convert.ToInt32(k)];
      edge.GetPair(ref first, ref second);
      firstDistance = VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(first), center, normal);
      secondDistance = VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(second), center, normal);
      this.sortKeys.Add(new Tuple<float, uint>((float)Math.Min(firstDistance, -secondDistance), edgeCount + k));
      crossing.Add(edge);
    }
    this.sortKeys.Sort(new TupleComparer());
    for (int r = 0; r < edgeCount; r++)
    {
      crossing[r] = crossing[(int)this.sortKeys[r].Item2];
    }
    for (int r = crossing.Count - 1; r >= edgeCount; r--)
    {
      crossing.RemoveAt(r);
    }
    // Invalid endpoints are dropped; if a side becomes empty its split level is halved toward the
    // plane.
    this.CompactNodes(below);
    this.CompactNodes(above);
    if (above.empty())
    {
      maxAbove *= 0.5;
    }
    if (below.empty())
    {
      minBelow *= 0.5;
    }
    VectorKernels.CopyRange(center, lower);
    VectorKernels.CopyRange(center, upper);
    // lower and upper lie on the normal line through the centre at the levels minBelow and
    // maxAbove: adding minBelow/|n|² · n gives a dot product of exactly minBelow. Example: |n|² =
    // 4 and minBelow = -2 adds -0.5·n.
    VectorKernels.ScaleRangeAdd(invNormSquared * minBelow, 0u, normal, 0u, lower);
    VectorKernels.ScaleRangeAdd(invNormSquared * maxAbove, 0u, normal, 0u, upper);
    // With fewer than 32 edges the list is filtered after each split.
    bool reorder = edgeCount < 32u;
    uint position = 0u;
    // Each step splits one edge, which needs a closed, single-colour shell with no fixed element.
    while (position < crossing.Count && budget > 0u)
    {
      edgeCount = Convert.ToUInt32(crossing.Count);
      edge = crossing[(int)position];
      this.mesher.CollectEdgeCavityFresh(edge, shellElements, ringAux, ref closed, uint.MaxValue);
      if (!closed || !this.mesher.SameColorRange(shellElements.begin(), shellElements.end(), shellElements) || this.HasFixedNode(shellElements))
      {
        break;
      }
      edge.GetPair(ref first, ref second);
      firstDistance = VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(first), center, normal);
      secondDistance = VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(second), center, normal);
      // Split on the side where the endpoint overshoots its level more.
      bool fromAbove = secondDistance - maxAbove > minBelow - firstDistance;
      uint splitNode;
      if (fromAbove)
      {
        splitNode = this.SplitEdgeAtPlane(edge, normal, upper);
      }
      else
      {
        splitNode = this.SplitEdgeAtPlane(edge, normal, lower);
      }
      if (splitNode == uint.MaxValue)
      {
        break;
      }
      // The shell is replaced by two elements per ring segment around the new node.
      this.BuildPipeElements(edge, ringAux, splitNode, this.newElements);
      if (this.mesher.EvaluateColumnsThreshold(this.newElements, this.newQualities, 1e-12) && this.mesher.TryReplaceElements(shellElements, this.newElements, this.newQualities, this.newIds))
      {
        uint added = splitNode;
        newNodes.push_back(added);
        budget--;
        if (fromAbove)
        {
          // Split at the upper level, the lower piece still crosses; split at the lower level, the
          // upper piece does; that piece replaces the edge.
          crossing[(int)position] = new EdgeKey(first, splitNode);
          position++;
        }
        else
        {
          crossing[(int)position] = new EdgeKey(splitNode, second);
          position++;
        }
        if (reorder)
        {
          remaining.Clear();
          for (int u = (int)position; u < crossing.Count; u++)
          {
            remaining.Add(crossing[u]);
          }
          ListRangeUtils.CopyRange(position, (uint)crossing.Count, crossing, 0u, remaining);
          // Try removing crossing edges by shell remeshing; if any went, the cursor is recomputed
          // with FindFirstCommonNode against the saved remainder.
          if (this.FilterEdgesBy(crossing, face, tightTolerance, edgeCount < 16u).Item1 > 0u)
          {
            position = (uint)ConnectivityBuilder.FindFirstCommonNode(0, crossing.Count, crossing, 0, remaining.Count, remaining);
          }
        }
      }
      else
      {
        // On rejection the new vertex is discarded and the edge skipped.
        this.mesher.DropNode(splitNode);
        position++;
      }
    }
    // Long lists are filtered once at the end, and once more if that removed something.
    if (!reorder && this.FilterEdgesBy(crossing, face, tightTolerance, false).Item1 > 0u)
    {
      this.FilterEdgesBy(crossing, face, tightTolerance, false);
    }
    // Success needs an empty crossing list and a facet the mesher can find.
    if (crossing.Count != 0 || !this.mesher.TryFindFacetOwner(face, ref surfaceState, shellElements))
    {
      return 0;
    }
    return 1;
  }

  /// <summary>
  /// Rebuilds the three missing lists from the required triangles, edges and nodes. With
  /// includeEndpoints, inactive corners of missing triangles and ends of missing edges are added to
  /// missingNodes. Duplicates are removed using the mesher's Capacity marks, which this resets.
  /// </summary>
  public void CollectMissing(devDept.Meshing.dense2D_uint triangles, devDept.Meshing.dense2D_uint edges, devDept.Meshing.dense1D_uint nodes, bool includeEndpoints, List<Triangle> missingTriangles, List<EdgeKey> missingEdges, devDept.Meshing.dense1D_uint missingNodes)
  {
    missingTriangles.Clear();
    missingEdges.Clear();
    missingNodes.clear();
    this.CollectMissingTriangles(triangles, missingTriangles);
    this.CollectMissingEdges(edges, missingEdges);
    this.CollectMissingNodes(nodes, missingNodes);
    if (includeEndpoints)
    {
      int t = 0;
      uint k = 0u;
      while (k < Convert.ToUInt32(missingTriangles.Count))
      {
        for (uint corner = 0u; corner < 3u; corner++)
        {
          uint node = Convert.ToUInt32(missingTriangles[t].GetNodeAt(corner));
          if (!this.mesher.IsVertexActive(node))
          {
            uint added = node;
            missingNodes.push_back(added);
          }
        }
        k++;
        t++;
      }
      int e = 0;
      uint m = 0u;
      while (m < Convert.ToUInt32(missingEdges.Count))
      {
        uint first = missingEdges[e].First();
        if (!this.mesher.IsVertexActive(first))
        {
          missingNodes.push_back(missingEdges[e].First());
        }
        uint second = missingEdges[e].Second();
        if (!this.mesher.IsVertexActive(second))
        {
          missingNodes.push_back(second);
        }
        m++;
        e++;
      }
    }
    this.mesher.Capacity.Reset();
    missingNodes.resize(MeshUtils.CompactUnmarked(missingNodes.begin(), missingNodes.size(), missingNodes, this.mesher.Capacity) - missingNodes.begin());
  }

  /// <summary>
  /// A triangle is missing when TryFindFacetOwner fails for it; columns are read with the
  /// leading-dimension stride.
  /// </summary>
  public void CollectMissingTriangles(devDept.Meshing.dense2D_uint triangles, List<Triangle> missing)
  {
    uint count = triangles.cols();
    uint stride = triangles.ld();
    uint column = triangles.begin();
    devDept.Meshing.dense1D_uint ring = new devDept.Meshing.dense1D_uint();
    uint state = 0u;
    uint k = 0u;
    while (k < count)
    {
      Triangle face = new Triangle();
      VectorKernels.CopyTriple(column, triangles, 0u, face.GetIndices());
      if (!this.mesher.TryFindFacetOwner(face, ref state, ring))
      {
        missing.Add(face);
      }
      k++;
      column += stride;
    }
  }

  /// <summary>
  /// An edge is missing when HasEdgeAncestor fails for it.
  /// </summary>
  public void CollectMissingEdges(devDept.Meshing.dense2D_uint edges, List<EdgeKey> missing)
  {
    uint count = edges.cols();
    uint stride = edges.ld();
    uint column = edges.begin();
    uint k = 0u;
    while (k < count)
    {
      EdgeKey edge = new EdgeKey();
      VectorKernels.CopyPair(column, edges, 0u, edge.GetIndices());
      if (!this.mesher.HasEdgeAncestor(edge))
      {
        missing.Add(edge);
      }
      k++;
      column += stride;
    }
  }

  /// <summary>
  /// Appends every listed node that is not an active vertex.
  /// </summary>
  public void CollectMissingNodes(devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D_uint missing)
  {
    for (uint k = nodes.begin(); k != nodes.end(); k++)
    {
      uint node = nodes.getAt(k);
      if (!this.mesher.IsVertexActive(node))
      {
        missing.push_back(node);
      }
    }
  }

  /// <summary>
  /// Writes five level-2 messages: counts of missing versus required triangles, edges and nodes
  /// between two fixed texts.
  /// </summary>
  public void ReportMissing(devDept.Meshing.dense2D_uint triangles, devDept.Meshing.dense2D_uint edges, devDept.Meshing.dense1D_uint nodes, List<Triangle> missingTriangles, List<EdgeKey> missingEdges, devDept.Meshing.dense1D_uint missingNodes)
  {
    this.ReportError(2u, ResourceStrings.Lookup(1472305202));
    this.ReportError(2u, ResourceStrings.Lookup(1472305249) + missingTriangles.Count.ToString() + ResourceStrings.Lookup(1472305281) + triangles.cols().ToString() + ResourceStrings.Lookup(1472300953));
    this.ReportError(2u, ResourceStrings.Lookup(1472305307) + missingEdges.Count.ToString() + ResourceStrings.Lookup(1472305281) + edges.cols().ToString() + ResourceStrings.Lookup(1472300953));
    this.ReportError(2u, ResourceStrings.Lookup(1472305339) + missingNodes.size().ToString() + ResourceStrings.Lookup(1472305281) + nodes.size().ToString() + ResourceStrings.Lookup(1472300953));
    this.ReportError(2u, ResourceStrings.Lookup(1472305371));
  }

  /// <summary>
  /// Puts missing nodes back into the mesh. It keeps nodes with an origin that are still inactive,
  /// tries to remove the mesh vertices nearest to them, then inserts in origin order. Removed
  /// vertices are appended to the list and reinserted if they have an origin. balance gains each
  /// inserted node's origin and loses each removed vertex's origin. Returns removals plus
  /// insertions; failures stay in nodes and are flagged.
  /// </summary>
  public uint InsertMissingNodes(devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D_uint origins, ref int balance)
  {
    uint node;
    uint k;
    uint read;
    uint write;
    uint savedState = this.mesher.CurrentPass;
    NearestLocator locator = this.mesher.GetNodeSet();
    IndexComparer comparer = new IndexComparer(origins);
    devDept.Meshing.dense1D_uint queue = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint ring = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint aux = new devDept.Meshing.dense1D_uint();
    List<Tuple<double, uint>> ordered = new List<Tuple<double, uint>>();
    uint candidate = 0u;
    uint nearest = 0u;
    uint inserted = 0u;
    bool closed = false;
    uint invalid = uint.MaxValue;
    balance = 0;
    read = write = nodes.begin();
    // Compaction: keep nodes with a known origin that are not active.
    for (k = 0u; k < nodes.size(); k++)
    {
      node = nodes.getAt(read);
      read++;
      if (origins.getAt(node) < invalid && !this.mesher.IsVertexActive(node))
      {
        uint kept = node;
        nodes.insert(write, kept);
        write++;
      }
    }
    nodes.resize(write - nodes.begin());
    if (nodes.empty())
    {
      return 0u;
    }
    for (k = 0u; k < nodes.size(); k++)
    {
      node = nodes.getAt(k);
      // Up to two neighbours per node are queued: the nearest passing the origin-based filter, and
      // the plain nearest if it differs from both that and the node.
      candidate = locator.FindNearestWithFilter(this.mesher.GetVertexCoordinates(node), (ActiveSet)new ConnectivityBuilder.IndexedSource(comparer, node));
      if (candidate != invalid)
      {
        uint queued = candidate;
        queue.push_back(queued);
      }
      nearest = locator.FindNearestPoint(this.mesher.GetVertexCoordinates(node));
      if (nearest != invalid && nearest != candidate && nearest != node)
      {
        uint queued = nearest;
        queue.push_back(queued);
      }
    }
    // Sweep the queue until a sweep removes nothing; inactive candidates leave it.
    while (!queue.empty())
    {
      read = write = queue.begin();
      while (read < queue.end())
      {
        candidate = queue.getAt(read);
        read++;
        if (this.mesher.IsVertexActive(candidate))
        {
          this.mesher.CollectCavityFresh(candidate, ring, ref closed, uint.MaxValue);
          // A removal needs a closed cavity and a successful TryRemove.
          if (closed && this.moveSelector.TryRemove(candidate, ring, uint.MaxValue, 1e-12, aux))
          {
            uint removedNode = candidate;
            nodes.push_back(removedNode);
            inserted++;
            locator.RemoveVertex(candidate);
            if (origins[candidate] < invalid)
            {
              uint origin = origins.getAt(candidate);
              // Example: removing a vertex with origin 3 lowers balance by 3.
              balance -= (int)origin;
            }
          }
          else
          {
            uint kept = candidate;
            queue.insert(write, kept);
            write++;
          }
        }
      }
      if (write == read)
      {
        break;
      }
      queue.resize(write - queue.begin());
    }
    // Insertion runs with CurrentPass 0; the saved value is restored at the end.
    this.mesher.CurrentPass = 0u;
    ordered.Capacity = (int)nodes.size();
    read = nodes.begin();
    for (k = 0u; k < nodes.size(); k++)
    {
      node = nodes.getAt(read);
      read++;
      // Only nodes with a known origin that are still inactive are ranked; they are sorted by
      // origin with TupleSorter before insertion.
      if (origins[node] < invalid && !this.mesher.IsVertexActive(node))
      {
        uint origin = origins.getAt(node);
        ordered.Add(new Tuple<double, uint>((double)origin, node));
      }
    }
    ordered.Sort(new TupleSorter());
    nodes.clear();
    for (k = 0u; k < ordered.Count; k++)
    {
      node = ordered[(int)k].Item2;
      if (this.mesher.TryRemoveNode(node, true))
      {
        inserted++;
        uint origin = origins.getAt(node);
        balance += (int)origin;
      }
      else
      {
        uint kept = node;
        nodes.push_back(kept);
      }
    }
    // Nodes that still failed are flagged, with their nearest vertex too when the mesher marks it.
    this.mesher.ActiveMarks.ClearFlags();
    read = nodes.begin();
    for (k = 0u; k < nodes.size(); k++)
    {
      node = nodes.getAt(read);
      read++;
      this.mesher.ActiveMarks.FlagNode(node);
      candidate = locator.FindNearestPoint(this.mesher.GetVertexCoordinates(node));
      if (candidate != invalid && this.mesher.IsMarked(candidate))
      {
        this.mesher.ActiveMarks.FlagNode(candidate);
      }
    }
    this.mesher.CurrentPass = savedState;
    return inserted;
  }

  /// <summary>
  /// Propagates hard marks: when any exist, edges with a flagged endpoint are added as hard edges;
  /// then, if the edge set is not empty, each primary face with a side in it is added as a hard
  /// face.
  /// </summary>
  public void FlushCaches()
  {
    HashSet<EdgeKey> edges = this.mesher.GetActiveMarks().GetEdgeSet();
    HashSet<Triangle> faces = this.mesher.GetActiveMarks().GetPrimaryFaces();
    if (this.mesher.ActiveMarks.GetHardCount() > 0u)
    {
      foreach (EdgeKey edge in edges)
      {
        for (uint k = 0u; k < 2u; k++)
        {
          uint node = edge.ValueAt(k);
          if (this.mesher.ActiveMarks.IsNodeFlagged(node))
          {
            this.mesher.ActiveMarks.AddEdge(edge, true);
            break;
          }
        }
      }
    }
    if (this.mesher.ActiveMarks.GetEdgeSet().Count != 0)
    {
      foreach (Triangle face in faces)
      {
        for (uint s = 0u; s < 3u; s++)
        {
          EdgeKey side = new EdgeKey();
          face.SetNeighbors(s, side);
          if (this.mesher.ActiveMarks.ContainsEdge(side))
          {
            this.mesher.ActiveMarks.AddFace(face, true);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Clears the space around an edge so that nothing crosses it. Returns 1 when no crossing edge is
  /// left, -11 when an immovable node lies on the edge, -20 when a marked crossing edge is coplanar
  /// with it, -9 when shell remeshing fails, 0 when the budget runs out, and -1 when nearby nodes
  /// cannot move or crossings remain.
  /// </summary>
  public int ClearEdgeNeighborhood(EdgeKey edge, double tolerance, List<EdgeKey> crossing, ref uint budget, devDept.Meshing.dense1D_uint newNodes, devDept.Meshing.dense1D_uint blockingNodes, List<EdgeKey> blockingEdges, devDept.Meshing.dense1D_uint nearNodes, devDept.Meshing.dense1D_uint auxA, devDept.Meshing.dense1D_uint auxB, devDept.Meshing.dense1D_uint auxC, devDept.Meshing.dense1D qualities)
  {
    uint read;
    uint write;
    uint cursorRead;
    uint cursorWrite;
    uint node;
    uint count;
    uint edgeCount;
    uint k;
    double distance;
    CapacityTracker marks = this.mesher.Capacity;
    Tuple<uint, bool> filtered = new Tuple<uint, bool>(0u, false);
    EdgeKey candidate = new EdgeKey();
    bool moved = false;
    blockingNodes.clear();
    blockingEdges.Clear();
    if (crossing.Count == 0)
    {
      return 1;
    }
    marks.Reset();
    // Edge endpoints are marked so they are left out of nearNodes.
    marks.MarkRange(0u, (uint)edge.GetIndices().Length, edge.GetIndices());
    nearNodes.clear();
    GeometryUtil.WriteEachNodeBytes(0, crossing.Count, crossing, new MeshUtils.SelectionState(nearNodes, marks));
    cursorRead = cursorWrite = nearNodes.begin();
    count = nearNodes.size();
    k = 0u;
    while (k < count)
    {
      node = nearNodes.getAt(cursorRead);
      // Only nodes whose ComputeAngle is at most tolerance² are treated as near.
      if (!(edge.ComputeAngle((devDept.Meshing.dense2D)this.geometry, this.mesher.GetVertexCoordinates(node)) > tolerance * tolerance))
      {
        if (this.IsNodeValid(node))
        {
          uint kept = node;
          nearNodes.insert(cursorWrite, kept);
          cursorWrite++;
        }
        else
        {
          // An immovable node blocks only if it projects inside the segment (parameter 0 to 1) and
          // lies within 1e-12 of it.
          double projection = edge.ComputeOffset((devDept.Meshing.dense2D)this.geometry, this.mesher.GetVertexCoordinates(node));
          distance = new Triangle(edge, node).GetDistanceTo((devDept.Meshing.dense2D)this.geometry);
          if (projection >= 0.0 && projection <= 1.0 && distance < 1e-12)
          {
            uint blocked = node;
            blockingNodes.push_back(blocked);
          }
        }
      }
      k++;
      cursorRead++;
    }
    nearNodes.resize(cursorWrite - nearNodes.begin());
    if (!blockingNodes.empty())
    {
      return -11;
    }
    read = write = 0u;
    edgeCount = Convert.ToUInt32(crossing.Count);
    k = 0u;
    while (k < edgeCount)
    {
      candidate = crossing[Convert.ToInt32(read)];
      // Marked edges leave the crossing set; those whose tetrahedron with the edge has |volume|
      // below 1e-12 are blocking.
      if (!this.mesher.IsEdgeMarked(candidate))
      {
        crossing[Convert.ToInt32(write)] = candidate;
        write++;
      }
      else
      {
        distance = new TetraNodeSet(edge, candidate).EvaluateDense((devDept.Meshing.dense2D)this.geometry);
        if (Math.Abs(distance) < 1e-12)
        {
          blockingEdges.Add(candidate);
        }
      }
      k++;
      read++;
    }
    for (int r = crossing.Count - 1; r >= write; r--)
    {
      crossing.RemoveAt(r);
    }
    if (blockingEdges.Count > 0)
    {
      return -20;
    }
    moved = false;
    // Move near nodes away from the edge, sweeping until a sweep moves none.
    while (!nearNodes.empty())
    {
      count = nearNodes.size();
      cursorRead = cursorWrite = nearNodes.begin();
      k = 0u;
      while (k < count)
      {
        uint current = nearNodes.getAt(cursorRead);
        if (!this.MoveNodeAwayFromEdge(current, edge, tolerance, auxA, auxB, auxC, qualities))
        {
          nearNodes.insert(cursorWrite, current);
          cursorWrite++;
        }
        k++;
        cursorRead++;
      }
      nearNodes.resize(cursorWrite - nearNodes.begin());
      if (nearNodes.size() >= count)
      {
        break;
      }
      moved = true;
    }
    if (!nearNodes.empty())
    {
      return -1;
    }
    if (moved)
    {
      // Moving nodes may have cleared crossings, so the list is re-tested.
      read = write = 0u;
      edgeCount = Convert.ToUInt32(crossing.Count);
      k = 0u;
      while (k < edgeCount)
      {
        if (edge.Intersects((devDept.Meshing.dense2D)this.geometry, crossing[(int)read], tolerance, false))
        {
          crossing[(int)write] = crossing[(int)read];
          write++;
        }
        k++;
        read++;
      }
      for (int r = crossing.Count - 1; r >= write; r--)
      {
        crossing.RemoveAt(r);
      }
    }
    if (crossing.Count == 0)
    {
      return 1;
    }
    // Crossing edges are ordered by descending Distance before shell remeshing, which repeats when
    // the last count was below 16.
    this.SortEdgesByKey(crossing, false);
    filtered = this.FilterEdgesBy(crossing, edge, tolerance, edgeCount < 16u);
    if (crossing.Count == 0)
    {
      return 1;
    }
    if (!filtered.Item2)
    {
      return -9;
    }
    if (budget == 0u)
    {
      return 0;
    }
    read = write = 0u;
    // Split crossing edges while the budget lasts; unsplit ones stay in order, and edges past the
    // budget are copied after them.
    for (; read < crossing.Count && budget > 0u; read++)
    {
      node = this.SplitCrossingEdge(crossing[(int)read], edge, tolerance, auxA, auxB, auxC, qualities);
      if (node != uint.MaxValue)
      {
        uint added = node;
        newNodes.push_back(added);
        budget -= 1u;
      }
      else
      {
        crossing[(int)write] = crossing[(int)read];
        write++;
      }
    }
    for (; read < crossing.Count; read++)
    {
      crossing[(int)write] = crossing[(int)read];
      write++;
    }
    for (int r = crossing.Count - 1; r >= write; r--)
    {
      crossing.RemoveAt(r);
    }
    // Remesh again after the splits; whatever still crosses decides between 0 and -1.
    filtered = this.FilterEdgesBy(crossing, edge, tolerance, edgeCount < 16u);
    if (crossing.Count == 0)
    {
      return 1;
    }
    if (budget == 0u)
    {
      return 0;
    }
    return -1;
  }

  /// <summary>
  /// Removes crossing edges from a triangle by shell remeshing and by pushing their endpoints off
  /// its plane. Returns -9 if remeshing fails, 1 if nothing crossed and the facet exists, 2 if
  /// crossings were cleared and the facet exists, -11 for blocking nodes, -1 when one crossing edge
  /// or no facet remains, and 0 otherwise.
  /// </summary>
  public int ClearTriangleNeighborhood(Triangle face, List<EdgeKey> crossing, double tolerance, devDept.Meshing.dense1D_uint blocking)
  {
    CapacityTracker marks = this.mesher.Capacity;
    devDept.Meshing.dense1D_uint above = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint below = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint nearNodes = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint newNodes = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D aboveDistances = new devDept.Meshing.dense1D();
    devDept.Meshing.dense1D belowDistances = new devDept.Meshing.dense1D();
    devDept.Meshing.dense1D qualities = new devDept.Meshing.dense1D();
    devDept.Meshing.dense1D_uint aux = new devDept.Meshing.dense1D_uint();
    double[] normal = new double[3];
    double[] reversed = new double[3];
    double[] center = new double[3];
    double[] barycentric = new double[2];
    uint iteration = 0u;
    uint state = 0u;
    blocking.clear();
    uint edgeCount = Convert.ToUInt32(crossing.Count);
    if (!this.FilterEdgesBy(crossing, face, tolerance, edgeCount < 16u).Item2)
    {
      return -9;
    }
    if (crossing.Count == 0)
    {
      if (this.mesher.TryFindFacetOwner(face, ref state, newNodes))
      {
        return 1;
      }
      return -1;
    }
    face.ComputeEdgeValues((devDept.Meshing.dense2D)this.geometry, ref normal);
    face.ProjectOntoMesh((devDept.Meshing.dense2D)this.geometry, center);
    VectorKernels.CopyRange(normal, reversed);
    VectorKernels2.NegateArrayRange(reversed);
    double normSquared = VectorKernels2.SquaredNormArray(normal);
    double invNormSquared = 1.0 / normSquared;
    // offset: tolerance scaled by the normal's length, matching the unnormalised distances.
    double offset = tolerance * Math.Sqrt(normSquared);
    this.CollectEdgeEndpoints(face, crossing, below, above);
    this.ComputeSignedDistances(center, normal, below, belowDistances);
    this.ComputeSignedDistances(center, normal, above, aboveDistances);
    nearNodes.clear();
    this.SplitByDistance(below, belowDistances, -offset, nearNodes);
    this.SplitByDistance(above, aboveDistances, offset, nearNodes);
    // Near-plane endpoints other than the triangle's corners are checked: immovable ones inside
    // the triangle and coplanar within 1e-12 block recovery.
    if (!nearNodes.empty())
    {
      marks.Reset();
      marks.MarkRange(0u, (uint)face.GetIndices().Length, face.GetIndices());
      nearNodes.resize(MeshUtils.CompactUnmarked(nearNodes.begin(), nearNodes.end(), nearNodes, marks) - nearNodes.begin());
      for (uint k = 0u; k < Convert.ToUInt32(nearNodes.size()); k++)
      {
        uint node = nearNodes.getAt(k);
        if (!this.IsNodeValid(node) && face.CheckPointInside((devDept.Meshing.dense2D)this.geometry, this.mesher.GetVertexCoordinates(node), barycentric, 0.0, true))
        {
          uint candidate = node;
          if (Math.Abs(new TetraNodeSet(face, candidate).EvaluateDense((devDept.Meshing.dense2D)this.geometry)) < 1e-12)
          {
            blocking.push_back(candidate);
          }
        }
      }
      if (!blocking.empty())
      {
        return -11;
      }
    }
    // minAbove and maxBelow come from endpoints the mesher marks, taken before CompactNodes drops
    // them; they set the level movable nodes are pulled to.
    double minAbove = double.MaxValue;
    double maxBelow = double.MinValue;
    for (uint k = 0u; k < above.size(); k++)
    {
      uint node = above.getAt(k);
      double distance = aboveDistances.getAt(k);
      if (distance < minAbove && this.mesher.IsMarked(node))
      {
        minAbove = distance;
      }
    }
    for (uint k = 0u; k < below.size(); k++)
    {
      uint node = below.getAt(k);
      double distance = belowDistances.getAt(k);
      if (distance > maxBelow && this.mesher.IsMarked(node))
      {
        maxBelow = distance;
      }
    }
    this.CompactNodes(above);
    this.CompactNodes(below);
    this.CompactNodes(nearNodes);
    // No movable endpoint: one crossing edge gives -1, more give 0.
    if (above.size() + below.size() + nearNodes.size() == 0u)
    {
      if (crossing.Count == 1)
      {
        return -1;
      }
      return 0;
    }
    // At most three push rounds; the post-increment lets iteration values 0, 1 and 2 through.
    while (crossing.Count > 0 && iteration++ < 3u)
    {
      edgeCount = (uint)crossing.Count;
      uint previousNear = Convert.ToUInt32(nearNodes.size());
      // Below nodes are pushed down, above nodes up, near nodes whichever way works.
      uint changed = this.PushNodes(below, reversed, newNodes, qualities, aux);
      changed += this.PushNodes(above, normal, newNodes, qualities, aux);
      changed += this.PushEdgeEndpoints(crossing, above, below, nearNodes, normal, reversed, newNodes, qualities, aux, this.edgeSet);
      this.ComputeSignedDistances(center, normal, below, belowDistances);
      this.ComputeSignedDistances(center, normal, above, aboveDistances);
      double step;
      // Above nodes are pulled to the level of the nearest marked above node, or to their mean
      // level when there is none; a single above node moves only toward a marked level.
      if (above.size() > 1u || (above.size() == 1u && minAbove < double.MaxValue))
      {
        step = minAbove;
        if (minAbove == double.MaxValue)
        {
          step = VectorKernels2.MeanDense(aboveDistances);
        }
        step *= invNormSquared;
        changed += this.PushNodesToOffset(above, center, normal, invNormSquared, step, newNodes, qualities, aux);
      }
      if (below.size() > 1u || (below.size() == 1u && maxBelow > double.MinValue))
      {
        step = maxBelow;
        if (maxBelow == double.MinValue)
        {
          step = VectorKernels2.MeanDense(belowDistances);
        }
        step *= invNormSquared;
        changed += this.PushNodesToOffset(below, center, normal, invNormSquared, step, newNodes, qualities, aux);
      }
      // Nothing moved: another round would repeat the same result.
      if (changed == 0u)
      {
        break;
      }
      Tuple<uint, bool> result = this.FilterEdgesBy(crossing, face, tolerance, edgeCount < 16u);
      if (previousNear > 0u)
      {
        this.OrientEdges(normal, crossing);
      }
      // When edges went away, endpoint sets and distances are rebuilt from what is left.
      if (result.Item1 > 0u && crossing.Count > 0)
      {
        this.CollectEdgeEndpoints(face, crossing, below, above);
        this.ComputeSignedDistances(center, normal, below, belowDistances);
        this.ComputeSignedDistances(center, normal, above, aboveDistances);
        nearNodes.clear();
        this.SplitByDistance(below, belowDistances, -offset, nearNodes);
        this.SplitByDistance(above, aboveDistances, offset, nearNodes);
        this.CompactNodes(below);
        this.CompactNodes(above);
        this.CompactNodes(nearNodes);
      }
    }
    if (crossing.Count == 0)
    {
      if (this.mesher.TryFindFacetOwner(face, ref state, newNodes))
      {
        return 2;
      }
      return -1;
    }
    if (crossing.Count == 1)
    {
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Splits a crossing edge at a new node and moves that node clear of the target edge. Refuses
  /// edges sharing a node with the target and shells that mix colours or hold fixed elements.
  /// Returns the new node, or uint.MaxValue with the node dropped when the search or replacement
  /// fails.
  /// </summary>
  public uint SplitCrossingEdge(EdgeKey crossingEdge, EdgeKey target, double tolerance, devDept.Meshing.dense1D_uint elements, devDept.Meshing.dense1D_uint ringNodes, devDept.Meshing.dense1D_uint faceCodes, devDept.Meshing.dense1D qualities)
  {
    uint first = crossingEdge.First();
    uint second = crossingEdge.Second();
    double[] midpoint = new double[3];
    bool closed = false;
    uint invalid = uint.MaxValue;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    if (target.IndexOf(first) != invalid || target.IndexOf(second) != invalid)
    {
      return invalid;
    }
    this.mesher.CollectEdgeCavityFresh(crossingEdge, elements, ringNodes, ref closed, uint.MaxValue);
    bool ok = this.mesher.SameColorRange(elements.begin(), elements.end(), elements) && !this.HasFixedNode(elements);
    if (!ok)
    {
      return invalid;
    }
    crossingEdge.FillLengths((devDept.Meshing.dense2D)this.geometry, midpoint);
    uint node = this.mesher.AddVertex(midpoint, new Complex());
    if (node == invalid)
    {
      return invalid;
    }
    // Shell elements become two per ring segment around the new node.
    this.BuildPipeElements(crossingEdge, ringNodes, node, this.newElements);
    uint count = elements.size();
    faceCodes.clear();
    // For each shell element, the faces opposite first and opposite second are the faces of the
    // new elements opposite the new node, so together they enclose it for SearchNodePosition.
    for (uint k = 0u; k < count; k++)
    {
      uint element = elements.getAt(k);
      TetraNodeSet tet = this.mesher.GetElementVertices(element);
      uint local = tet.IndexOfNode(first);
      uint code = element * nodesPerElement + local;
      faceCodes.push_back(code);
      local = tet.IndexOfNode(second);
      code = element * nodesPerElement + local;
      faceCodes.push_back(code);
    }
    uint a = first;
    uint b = second;
    // Edge endpoints join the ring as neighbours whose segments to the new node must keep clear of
    // the target; this changes the caller's ringNodes buffer.
    ringNodes.push_back(a, b);
    ok = this.SearchNodePosition(node, faceCodes, ringNodes, target, tolerance, this.newElements, qualities);
    if (ok)
    {
      ok = this.mesher.TryReplaceElements(elements, this.newElements, qualities, this.newIds);
    }
    if (!ok)
    {
      this.mesher.DropNode(node);
      node = uint.MaxValue;
    }
    return node;
  }

  /// <summary>
  /// Recovers an edge through its pipe of crossed faces. Each pass tries swaps first; if the pipe
  /// remains, it inserts a chain of nodes lifted off the edge toward the apex shared by the first
  /// pipe elements and replaces those elements with fans around the chain. Returns a non-zero swap
  /// status, -4 for a pipe under 2, 0 when out of budget, -199 when a vertex cannot be created, or
  /// -1 when a geometric step fails.
  /// </summary>
  public int InsertNodesAlongEdge(EdgeKey edge, double tolerance, ref uint budget, devDept.Meshing.dense1D_uint newNodes, List<Triangle> faces, devDept.Meshing.dense1D_uint pipe, devDept.Meshing.dense1D_uint chain, devDept.Meshing.dense1D_uint inserted)
  {
    uint firstNode = edge.First();
    double[] origin = this.mesher.GetVertexCoordinates(firstNode);
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    uint pass = 0u;
    uint apexNode = 0u;
    uint mark;
    Triangle face = new Triangle();
    Triangle side = new Triangle();
    double[] direction = new double[3];
    double[] normalDir = new double[3];
    double[] apex = new double[3];
    double[] projection = new double[3];
    double[] offsetPoint = new double[3];
    double param = 0.0;
    bool ok = true;
    int status = 0;
    uint element;
    uint local;
    uint firstElement;
    uint firstLocal;
    faces.Clear();
    inserted.clear();
    edge.FillDistances((devDept.Meshing.dense2D)this.geometry, direction);
    double lengthSquared = VectorKernels2.SquaredNormArray(direction);
    // invLength is 1/|direction|², so a dot product with direction times it gives a parameter
    // along the edge.
    double invLength = 1.0 / lengthSquared;
    while (true)
    {
      mark = newNodes.size();
      status = this.SwapAlongEdge(new EdgeKey(edge), tolerance, pipe, faces, pass == 0u, chain);
      uint pipeSize = pipe.size();
      if (status > 0)
      {
        return status;
      }
      if (status < 0)
      {
        return status;
      }
      // A long pipe the budget cannot cover ends the attempt with status 0.
      if (pipeSize > 16u && pipeSize / 2u > budget)
      {
        budget = 0u;
      }
      if (pipeSize < 2u)
      {
        return -4;
      }
      if (budget == 0u)
      {
        return 0;
      }
      // count is the number of pipe elements in a row around apexNode, the node opposite the face
      // between the first two pipe elements.
      uint count = this.CountRing(pipe, ref apexNode);
      status = -1;
      uint code = pipe.front();
      firstElement = code / nodesPerElement;
      firstLocal = code % nodesPerElement;
      uint secondCode = pipe.getAt(1u);
      uint secondElement = secondCode / nodesPerElement;
      uint secondLocal = secondCode % nodesPerElement;
      uint firstStart = this.mesher.GetElementOffset(firstElement);
      uint secondStart = this.mesher.GetElementOffset(secondElement);
      face = new Triangle();
      TetraNodeSet.CollectFaceNodesAcc(secondLocal, secondStart, this.mesher.Connectivity, 0u, face.GetIndices());
      apex = this.mesher.GetVertexCoordinates(apexNode);
      VectorKernels.Difference(apex, origin, normalDir);
      double offsetAlong = VectorKernels.DotAll(normalDir, direction) * invLength;
      // normalDir becomes the part of (apex − origin) perpendicular to the edge; offsetAlong is
      // the apex's parameter along the edge.
      VectorKernels.ScaleRangeAdd(-offsetAlong, 0u, direction, 0u, normalDir);
      double heightSquared = VectorKernels2.SquaredNormArray(normalDir);
      double invHeightSquared = 1.0 / heightSquared;
      ok = face.TryProjectEdge((devDept.Meshing.dense2D)this.geometry, edge, projection, ref param);
      if (!ok)
      {
        break;
      }
      double limit = double.MaxValue;
      // limit is the smallest non-negative parameter, going from the edge's crossing point toward
      // the apex, at which another face of the first element is met; it is clipped to 1 below.
      for (uint s = 0u; s < 4u & ok; s++)
      {
        if (s != firstLocal)
        {
          side = new Triangle();
          TetraNodeSet.CollectFaceNodesAcc(s, firstStart, this.mesher.Connectivity, 0u, side.GetIndices());
          ok = side.TryRefineEdge((devDept.Meshing.dense2D)this.geometry, projection, apex, offsetPoint, ref param);
          if (ok && 0.0 <= param && param < limit)
          {
            limit = param;
          }
        }
      }
      ok &= limit > 0.0 && limit < double.MaxValue;
      if (!ok)
      {
        break;
      }
      if (limit > 1.0)
      {
        limit = 1.0;
      }
      for (uint k = 0u; k < 3u; k++)
      {
        double start = origin[(int)k];
        double top = apex[(int)k];
        // offsetPoint, relative to origin, is that limit point; height is its perpendicular level
        // as a fraction of the apex's.
        offsetPoint[(int)k] = projection[(int)k] - start + limit * (top - projection[(int)k]);
      }
      double height = VectorKernels.DotAll(offsetPoint, normalDir) * invHeightSquared;
      // Levels fall linearly along the pipe: height 0.6 and pipe size 3 give fractions 0.4, 0.2
      // and 0.0 for steps 1 to 3.
      double increment = height / pipeSize;
      if (increment <= 0.0)
      {
        break;
      }
      count = Math.Min(count, budget);
      uint startIndex = inserted.size();
      for (uint step = 1u; ok && step <= count; step++)
      {
        uint stepCode = pipe.getAt(step);
        element = stepCode / nodesPerElement;
        local = stepCode % nodesPerElement;
        uint stepStart = this.mesher.GetElementOffset(element);
        side = new Triangle();
        TetraNodeSet.CollectFaceNodesAcc(local, stepStart, this.mesher.Connectivity, 0u, side.GetIndices());
        ok = side.TryProjectEdge((devDept.Meshing.dense2D)this.geometry, edge, offsetPoint, ref param);
        if (!ok)
        {
          break;
        }
        VectorKernels.SubtractFrom(origin, offsetPoint);
        double along = VectorKernels.DotAll(offsetPoint, direction) * invLength;
        double fraction = height - step * increment;
        // The along parameter moves toward the apex's parameter in proportion to the level, so
        // higher points lean toward the apex.
        along += (offsetAlong - along) * fraction;
        for (uint k = 0u; k < 3u; k++)
        {
          double d = direction[(int)k];
          double h = normalDir[(int)k];
          offsetPoint[(int)k] = origin[(int)k] + (along * d + fraction * h);
        }
        uint created = this.mesher.AddVertex(offsetPoint, new Complex());
        if (created != uint.MaxValue)
        {
          uint added = created;
          inserted.push_back(added);
          newNodes.push_back(added);
        }
        else
        {
          // -199 marks a vertex that could not be created.
          status = -199;
          ok = false;
        }
      }
      if (!ok)
      {
        break;
      }
      // chain lists the elements to replace: the first gets a three-element fan on the first new
      // node, middle ones five-element fans on consecutive node pairs with the pair order
      // alternating by step, and the element past the last a fan on the last node.
      chain.clear();
      uint chainCode = pipe.getAt(1u);
      firstElement = chainCode / nodesPerElement;
      firstLocal = chainCode % nodesPerElement;
      uint chainElement = firstElement;
      chain.push_back(chainElement);
      this.newElements.clear();
      this.newQualities.clear();
      uint firstInserted = inserted.getAt(startIndex);
      ok = this.BuildFanElements(firstElement, firstLocal, firstInserted, this.newElements, this.newQualities);
      for (uint step = 1u; ok && step < count; step++)
      {
        uint nextCode = pipe.getAt(step + 1u);
        element = nextCode / nodesPerElement;
        local = nextCode % nodesPerElement;
        uint backLocal = this.mesher.FindNeighborSlot(element, firstElement);
        uint nextElement = element;
        chain.push_back(nextElement);
        if ((step & 1u) != 0u)
        {
          uint current = inserted[startIndex + step];
          uint previous = inserted[startIndex + step - 1u];
          ok = this.BuildFanElements(element, local, backLocal, current, previous, this.newElements, this.newQualities);
        }
        else
        {
          uint previous = inserted[startIndex + step - 1u];
          uint current = inserted[startIndex + step];
          ok = this.BuildFanElements(element, backLocal, local, previous, current, this.newElements, this.newQualities);
        }
        firstElement = element;
        firstLocal = local;
      }
      if (!ok)
      {
        break;
      }
      element = this.mesher.FindNeighborIndex(firstElement, firstLocal);
      local = this.mesher.FindNeighborSlot(element, firstElement);
      uint lastElement = element;
      chain.push_back(lastElement);
      uint lastInserted = inserted.back();
      ok = this.BuildFanElements(element, local, lastInserted, this.newElements, this.newQualities);
      if (ok)
      {
        ok = this.mesher.TryReplaceElements(chain, this.newElements, this.newQualities, this.newIds);
      }
      if (!ok)
      {
        break;
      }
      // A completed pass moves the rollback mark and charges the budget.
      mark = newNodes.size();
      budget -= count;
      pass++;
    }
    // On failure, nodes added after the last completed pass are dropped from the mesh and from the
    // list.
    if (!ok)
    {
      while (newNodes.size() > mark)
      {
        uint node = newNodes.back();
        this.mesher.DropNode(node);
        newNodes.pop_back();
      }
    }
    return status;
  }

  /// <summary>
  /// Finds the node opposite the face shared by the first two pipe elements and counts how many
  /// pipe elements in a row hold it. Example: a pipe of 6 where elements 3 and 4 hold it and 5 does
  /// not returns 3. A pipe shorter than 2 returns 0 with apex uint.MaxValue.
  /// </summary>
  public uint CountRing(devDept.Meshing.dense1D_uint pipe, ref uint apex)
  {
    uint k;
    uint count = pipe.size();
    uint invalid = uint.MaxValue;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    apex = invalid;
    if (count < 2u)
    {
      return 0u;
    }
    uint firstElement = pipe.front() / nodesPerElement;
    uint element = pipe.getAt(1u) / nodesPerElement;
    uint local = this.mesher.FindNeighborSlot(element, firstElement);
    uint start = this.mesher.GetElementOffset(element);
    uint node = this.mesher.Connectivity.getAt(start + local);
    apex = node;
    for (k = 3u; k < count; k++)
    {
      element = pipe.getAt(k) / nodesPerElement;
      start = this.mesher.GetElementOffset(element);
      if (TetraNodeSet.IndexOfValueIn2D(apex, start, (devDept.Meshing.dense2D_uint)this.mesher.Connectivity) == invalid)
      {
        break;
      }
    }
    return k - 2u;
  }

  /// <summary>
  /// Builds the pipe of faces the edge crosses and shrinks it by swaps. Returns 2 if the edge
  /// exists, a negative FindPipe or CheckPipe code, or the ReducePipe and ExpandCavity result. With
  /// allowReverse, cavity expansion alternates between the two ends, reversing edge and pipe, until
  /// the pipe stops shrinking; a final reversal restores the original direction.
  /// </summary>
  public int SwapAlongEdge(EdgeKey edge, double tolerance, devDept.Meshing.dense1D_uint pipe, List<Triangle> faces, bool allowReverse, devDept.Meshing.dense1D_uint pipeElements)
  {
    uint previous;
    bool reversed = false;
    int status = 0;
    status = this.FindPipe(edge, tolerance, pipe, pipeElements);
    if (status == 2)
    {
      return 2;
    }
    if (status < 0)
    {
      return status;
    }
    status = this.CheckPipe(edge, pipe, faces);
    previous = 0u;
    while (status == 0)
    {
      status = this.ReducePipe(edge, tolerance, pipe);
      if (status != 0 || pipe.size() == previous || !allowReverse)
      {
        break;
      }
      previous = pipe.size();
      status = this.ExpandCavity(edge, pipe);
      if (status != 0)
      {
        break;
      }
      edge.Swap();
      this.ReversePipe(pipe);
      reversed = !reversed;
      status = this.ExpandCavity(edge, pipe);
      if (pipe.size() == previous)
      {
        break;
      }
      previous = pipe.size();
    }
    if (reversed)
    {
      this.ReversePipe(pipe);
    }
    return status;
  }

  /// <summary>
  /// Rewrites each face code from the neighbour's side, then reverses the order, so the pipe reads
  /// from the other end. Example: element 5, face 2, whose neighbour 9 sees it as face 1, becomes
  /// 9*4+1 = 37.
  /// </summary>
  public void ReversePipe(devDept.Meshing.dense1D_uint pipe)
  {
    uint count = pipe.size();
    uint cursor = pipe.begin();
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    uint k = 0u;
    while (k < count)
    {
      uint code = pipe.getAt(cursor);
      uint element = code / nodesPerElement;
      uint local = code % nodesPerElement;
      uint neighbor = this.mesher.FindNeighborIndex(element, local);
      uint back = this.mesher.FindNeighborSlot(neighbor, element);
      uint reversedCode = neighbor * nodesPerElement + back;
      pipe.insert(cursor, reversedCode);
      k++;
      cursor++;
    }
    ArrayAlgorithms.ReverseRangeChecked(pipe.begin(), pipe.end(), pipe);
  }

  /// <summary>
  /// Applies 2-3 flips along the pipe. An interior face is flipped only when the node opposite the
  /// previous face in the current element equals the node the next code names in the neighbour. A
  /// flip deletes the face from the pipe, records the new face toward the next element and steps
  /// back one to retest. Returns 1 when the pipe empties and the first new element starts with the
  /// edge's second node.
  /// </summary>
  public int ReducePipe(EdgeKey edge, double tolerance, devDept.Meshing.dense1D_uint pipe)
  {
    uint cursor = pipe.begin();
    uint boundaries = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
    while (cursor < pipe.end())
    {
      uint code = pipe.getAt(cursor);
      uint element = code / boundaries;
      uint local = code % boundaries;
      uint neighbor = this.mesher.FindNeighborIndex(element, local);
      uint back = this.mesher.FindNeighborSlot(neighbor, element);
      uint start = this.mesher.GetElementOffset(element);
      uint neighborStart = this.mesher.GetElementOffset(neighbor);
      if (cursor != pipe.begin() && cursor + 1u != pipe.end())
      {
        uint nextLocal = pipe.getAt(cursor + 1u) % boundaries;
        uint nextNode = this.mesher.Connectivity.getAt(neighborStart + nextLocal);
        uint previousCode = pipe.getAt(cursor - 1u);
        uint previousElement = previousCode / boundaries;
        uint previousLocal = this.mesher.FindNeighborSlot(element, previousElement);
        uint previousNode = this.mesher.Connectivity.getAt(start + previousLocal);
        if (nextNode != previousNode)
        {
          cursor++;
          continue;
        }
      }
      this.shell.clear();
      uint a = element;
      uint b = neighbor;
      this.shell.push_back(a, b);
      this.newElements.clear();
      this.newQualities.clear();
      // The flip fails if the new apex-to-apex segment comes within tolerance of the target edge
      // or any new volume is too small.
      if (!this.TryBuildFaceVertices(element, local, neighbor, back, edge, tolerance, this.newElements, this.newQualities))
      {
        cursor++;
        continue;
      }
      if (cursor + 1u < pipe.end())
      {
        uint nextCode = pipe.getAt(cursor + 1u);
        element = neighbor;
        local = nextCode % boundaries;
        neighbor = this.mesher.FindNeighborIndex(element, local);
        uint value = neighbor;
        ArrayAlgorithms.FindFirstIndex(this.shell, Convert.ToInt32(this.shell.begin()), Convert.ToInt32(this.shell.end()), value);
        back = this.mesher.FindNeighborSlot(neighbor, element);
      }
      if (!this.mesher.TryReplaceElements(this.shell, this.newElements, this.newQualities, this.newIds))
      {
        cursor++;
        continue;
      }
      if (cursor + 1u < pipe.end())
      {
        element = this.mesher.FindNeighborIndex(neighbor, back);
        uint value = element;
        ArrayAlgorithms.FindFirstIndex(this.newIds, Convert.ToInt32(this.newIds.begin()), Convert.ToInt32(this.newIds.end()), value);
        local = this.mesher.FindNeighborSlot(element, neighbor);
        uint newCode = element * boundaries + local;
        pipe.insert(cursor + 1u, newCode);
      }
      // Rotating the current entry to the end and popping it deletes it from the pipe.
      ArrayAlgorithms.RotateBlocks(cursor, cursor + 1u, pipe.end(), pipe);
      pipe.pop_back();
      if (cursor != pipe.begin())
      {
        cursor--;
      }
      uint last = edge.Second();
      if (pipe.empty() && this.newElements.functorMethod(1u, 0u) == last)
      {
        return 1;
      }
    }
    return 0;
  }

  /// <summary>
  /// Shrinks the pipe by collapsing face nodes. First it repeatedly collapses a node of the front
  /// face onto the edge's first node, dropping the pipe entries its ball covered; then, for
  /// interior faces, it collapses the node shared with the previous element onto the current face's
  /// opposite node, rewriting face columns. Returns 1 when the pipe empties, else 0.
  /// </summary>
  public int ExpandCavity(EdgeKey edge, devDept.Meshing.dense1D_uint pipe)
  {
    uint first = edge.First();
    devDept.Meshing.dense1D_uint ring = this.shell;
    devDept.Meshing.dense1D_uint created = this.newIds;
    devDept.Meshing.dense2D_uint elements = this.scratchElements;
    devDept.Meshing.dense2D_uint built = this.newElements;
    devDept.Meshing.dense2D_uint faceNodes = this.scratchEdges;
    devDept.Meshing.dense1D qualities = this.newQualities;
    Triangle face = new Triangle();
    uint count = pipe.size();
    uint invalid = uint.MaxValue;
    uint node = invalid;
    uint rangeStart = invalid;
    uint rangeEnd = invalid;
    uint element;
    uint local;
    uint start;
    uint previousElement;
    uint k;
    bool found = false;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    faceNodes.clear();
    // One 3-node column per pipe face, kept in step with the pipe entries.
    faceNodes.resize(3u, count);
    uint column = faceNodes.begin();
    for (k = 0u; k < count; k++)
    {
      uint code = pipe.getAt(k);
      element = code / nodesPerElement;
      local = code % nodesPerElement;
      start = this.mesher.GetElementOffset(element);
      column = TetraNodeSet.CollectFaceNodesCopy(local, start, (devDept.Meshing.dense2D_uint)this.mesher.Connectivity, column, faceNodes);
    }
    while (true)
    {
      VectorKernels.CopyRange(faceNodes.seg(0u), face.GetIndices());
      found = false;
      rangeStart = rangeEnd = invalid;
      for (uint corner = 0u; corner < 3u && !found; corner++)
      {
        node = face.GetNodeAt(corner);
        found = this.TryRemoveNodeFromPipe(node, first, pipe, ref rangeStart, ref rangeEnd, false, ring, elements, built, qualities, created);
      }
      if (!found)
      {
        break;
      }
      for (k = rangeStart; k < rangeEnd; k++)
      {
        VectorKernels.CopyRange(faceNodes.seg(k), face.GetIndices());
        if (!face.HasNode(node))
        {
          break;
        }
      }
      // Every pipe face held the collapsed node, so the pipe is cleared and the expansion reports
      // success.
      if (k == count)
      {
        pipe.clear();
        return 1;
      }
      // The new front face comes from the element FindSwapVertex picks among the created ones,
      // coded by its slot of the first node.
      element = this.mesher.FindSwapVertex(face, created);
      start = this.mesher.GetElementOffset(element);
      local = TetraNodeSet.IndexOfValueIn2D(first, start, (devDept.Meshing.dense2D_uint)this.mesher.Connectivity);
      uint newCode = element * nodesPerElement + local;
      pipe.insert(k, newCode);
      ArrayAlgorithms.RotateBlocks(faceNodes.begin(), faceNodes.begin() + 3u * k, faceNodes.end(), (devDept.Meshing.dense1D_uint)faceNodes);
      faceNodes.pop_back(k);
      ArrayAlgorithms.RotateBlocks(pipe.begin(), pipe.begin() + k, pipe.end(), pipe);
      pipe.pop_back(k);
      count -= k;
    }
    for (k = 1u; k < count; k++)
    {
      uint code = pipe.getAt(k);
      element = code / nodesPerElement;
      local = code % nodesPerElement;
      start = this.mesher.GetElementOffset(element);
      uint otherNode = this.mesher.Connectivity.getAt(start + local);
      previousElement = pipe.getAt(k - 1u) / nodesPerElement;
      uint cornerIndex = this.mesher.FindNeighborSlot(element, previousElement);
      node = this.mesher.Connectivity.getAt(start + cornerIndex);
      found = this.TryRemoveNodeFromPipe(node, otherNode, pipe, ref rangeStart, ref rangeEnd, true, ring, elements, built, qualities, created);
      if (!found)
      {
        continue;
      }
      ArrayAlgorithms.ReplaceMatchingValues(faceNodes.begin() + 3u * rangeStart, faceNodes.begin() + 3u * rangeEnd, (devDept.Meshing.dense1D_uint)faceNodes, node, otherNode);
      for (uint p = rangeStart; p < rangeEnd; p++)
      {
        face = new Triangle(faceNodes.begin() + 3u * p, faceNodes);
        this.mesher.FindSwapCandidates(face, ref element, ref previousElement, created);
        local = this.mesher.FindNeighborSlot(element, previousElement);
        uint replacement = element * nodesPerElement + local;
        pipe.insert(p, replacement);
      }
      // Duplicate codes produced by the rewrite are removed together with their face columns.
      for (uint p = rangeStart; p < rangeEnd; p++)
      {
        uint current = pipe.getAt(p);
        if (p <= 0u || current == pipe.getAt(p - 1u))
        {
          ArrayAlgorithms.RotateBlocks(faceNodes.begin() + 3u * p, faceNodes.begin() + 3u * p + 3u, faceNodes.end(), (devDept.Meshing.dense1D_uint)faceNodes);
          faceNodes.pop_back();
          ArrayAlgorithms.RotateBlocks(pipe.begin() + p, pipe.begin() + p + 1u, pipe.end(), pipe);
          pipe.pop_back();
          count--;
          rangeEnd = Math.Min(rangeEnd, count);
        }
      }
      // Recheck the same index after a successful collapse.
      k--;
    }
    if (count == 0u)
    {
      return 1;
    }
    return 0;
  }

  /// <summary>
  /// Collapses node onto other when its ball covers a contiguous run of pipe faces. It marks the
  /// ball, records the run as [rangeStart, rangeEnd) and fails on a gap. With checkEdge, every
  /// covered face must meet the node along the same side edge. Example: faces 2, 3 and 4 give [2,
  /// 5); faces 2 and 4 fail.
  /// </summary>
  public bool TryRemoveNodeFromPipe(uint node, uint other, devDept.Meshing.dense1D_uint pipe, ref uint rangeStart, ref uint rangeEnd, bool checkEdge, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense2D_uint elements, devDept.Meshing.dense2D_uint built, devDept.Meshing.dense1D qualities, devDept.Meshing.dense1D_uint created)
  {
    devDept.Meshing.dense1D_uint unused = new devDept.Meshing.dense1D_uint();
    uint count = pipe.size();
    CapacityTracker marks = this.mesher.Capacity;
    Triangle face = new Triangle();
    uint invalid = uint.MaxValue;
    EdgeKey sharedEdge = new EdgeKey(invalid);
    bool closed = false;
    double quality = 0.0;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    // Invalid nodes and open balls cannot be collapsed.
    if (!this.IsNodeValid(node))
    {
      return false;
    }
    this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
    if (!closed)
    {
      return false;
    }
    marks.Reset();
    marks.MarkRange(ring.begin(), ring.end(), ring);
    rangeStart = 0u;
    rangeEnd = 0u;
    for (uint k = 0u; k < count; k++)
    {
      uint code = pipe.getAt(k);
      uint element = code / nodesPerElement;
      uint faceLocal = code % nodesPerElement;
      if (!marks.IsMarked(element))
      {
        continue;
      }
      if (rangeEnd == rangeStart)
      {
        rangeStart = k;
        rangeEnd = k + 1u;
      }
      else
      {
        uint expected = rangeEnd;
        rangeEnd = expected + 1u;
        if (k != expected)
        {
          return false;
        }
      }
      if (!checkEdge)
      {
        continue;
      }
      this.mesher.GetElementVertices(element).StoreFace(faceLocal, face);
      uint local = face.IndexOfNode(node);
      if (local <= 2u)
      {
        if (sharedEdge.First() == invalid)
        {
          sharedEdge = face.GetNeighbors(local);
        }
        else if (!this.edgeSet.Comparer.Equals(sharedEdge, face.GetNeighbors(local)))
        {
          return false;
        }
      }
    }
    elements.clear();
    this.mesher.BuildElementAdjacency(ring, elements);
    return this.moveSelector.TryCollapse(node, other, other, unused, 1e-12, elements, built, qualities, ref quality) && this.mesher.TryReplaceElements(ring, built, qualities, created);
  }

  /// <summary>
  /// Validates a pipe: the first face is opposite the first node, each code's element is the
  /// neighbour reached through the previous face, all elements share the first element's colour and
  /// none is fixed, and the last neighbour's slot across the final face holds the second node.
  /// Returns 0 when valid or empty, -1, -2, -3 or -9 for those failures, and -30 listing marked
  /// facets on the pipe.
  /// </summary>
  public int CheckPipe(EdgeKey edge, devDept.Meshing.dense1D_uint pipe, List<Triangle> faces)
  {
    uint boundaries = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
    uint first = edge.First();
    uint second = edge.Second();
    uint count = pipe.size();
    Triangle face = new Triangle();
    faces.Clear();
    if (pipe.empty())
    {
      return 0;
    }
    uint firstCode = pipe.getAt(0u);
    uint element = firstCode / boundaries;
    uint next = element;
    uint local = firstCode % boundaries;
    uint start = this.mesher.GetElementOffset(element);
    if (this.mesher.Connectivity.getAt(start + local) != first)
    {
      return -1;
    }
    int level = this.mesher.GetColor(element);
    for (uint k = 0u; k < count; k++)
    {
      uint code = pipe.getAt(k);
      element = code / boundaries;
      local = code % boundaries;
      if (element != next)
      {
        return -2;
      }
      next = this.mesher.FindNeighborIndex(element, local);
      start = this.mesher.GetElementOffset(element);
      if (this.mesher.GetColor(element) != level || this.IsFixed(element))
      {
        return -9;
      }
      face = new Triangle();
      TetraNodeSet.CollectFaceNodesCasted(local, start, (devDept.Meshing.dense2D_uint)this.mesher.Connectivity, 0u, face.GetIndices());
      if (this.mesher.IsFacetMarked(face))
      {
        faces.Add(face);
      }
    }
    uint back = this.mesher.FindNeighborSlot(next, element);
    if (this.mesher.GetColor(next) != level || this.IsFixed(next))
    {
      return -9;
    }
    uint nextStart = this.mesher.GetElementOffset(next);
    if (this.mesher.Connectivity.getAt(nextStart + back) != second)
    {
      return -3;
    }
    if (faces.Count > 0)
    {
      return -30;
    }
    return 0;
  }

  /// <summary>
  /// Collapses listed nodes into neighbours and compacts the list to those that remain. Inactive
  /// nodes leave the list and count as removed; invalid nodes stay. With restrictToSet, targets
  /// must be listed nodes, so a single node cannot go. Thorough mode allows 12 collapse iterations
  /// instead of 4 and repeats sweeps while one removes over a twentieth of the list. Returns the
  /// drop in list length.
  /// </summary>
  public uint RemoveNodes(devDept.Meshing.dense1D_uint nodes, bool restrictToSet, bool deleteNode, bool thorough, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D_uint aux)
  {
    uint maxIterations = (uint)(thorough ? 12 : 4);
    uint maxBall = uint.MaxValue;
    CapacityTracker marks = this.mesher.Capacity;
    // candidates and created share aux: the candidates are used up before TryReplaceElements
    // writes created.
    devDept.Meshing.dense1D_uint candidates = aux;
    devDept.Meshing.dense1D_uint created = aux;
    devDept.Meshing.dense2D_uint elements = this.scratchElements;
    devDept.Meshing.dense2D_uint built = this.newElements;
    devDept.Meshing.dense1D qualities = this.newQualities;
    double quality = 1e-12;
    double tolerance = 1e-12;
    uint moves = 0u;
    uint initial = nodes.size();
    uint before;
    bool closed = false;
    if (nodes.empty() || this.IsCancelRequested())
    {
      return 0u;
    }
    if (restrictToSet && nodes.size() == 1u)
    {
      return 0u;
    }
    do
    {
      before = nodes.size();
      uint read;
      uint write;
      uint end;
      for (read = write = nodes.begin(), end = nodes.end(); read != end; read++)
      {
        uint node = nodes.getAt(read);
        if (!this.mesher.IsVertexActive(node))
        {
          continue;
        }
        if (!this.IsNodeValid(node))
        {
          uint kept = node;
          nodes.insert(write, kept);
          write++;
          continue;
        }
        this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
        // A node with an empty ball counts as removed.
        bool removed = ring.empty();
        if (!removed && ring.size() <= maxBall)
        {
          elements.clear();
          candidates.clear();
          this.mesher.BuildElementAdjacency(ring, elements);
          ArrayAlgorithms.CollectNonMatching(elements.begin(), elements.end(), elements, candidates, node);
          marks.Reset();
          candidates.resize(MeshUtils.CompactUnmarked(candidates.begin(), candidates.end(), candidates, marks) - candidates.begin());
          if (restrictToSet)
          {
            marks.Reset();
            marks.MarkRange(nodes.begin(), nodes.end(), nodes);
            candidates.resize(ConnectivityBuilder.PartitionIndices(candidates.begin(), candidates.end(), candidates, marks) - candidates.begin());
          }
          if (!thorough)
          {
            // Outside thorough mode the quality floor is a tenth of the ball's worst quality when
            // that exceeds 1e-10, and the worst quality itself otherwise.
            tolerance = this.mesher.GetMinQualityInRange(ring.begin(), ring.end(), ring);
            if (tolerance > 1e-10)
            {
              tolerance = 0.1 * tolerance;
            }
          }
          quality = 1e-12;
          removed = this.moveSelector.TryCollapse(node, candidates, maxIterations, tolerance, elements, built, qualities, ref quality, ref moves) && this.mesher.TryReplaceElements(ring, built, qualities, created);
        }
        if (removed)
        {
          if (deleteNode)
          {
            this.mesher.DropNode(node);
          }
          continue;
        }
        uint remaining = node;
        nodes.insert(write, remaining);
        write++;
      }
      // Example for thorough mode: 100 nodes down to 94 gives 20·6 = 120 > 100, so another sweep
      // runs.
      nodes.resize(write - nodes.begin());
    }
    while (thorough && 20u * (before - Convert.ToUInt32(nodes.size())) > before);
    return initial - nodes.size();
  }

  /// <summary>
  /// Smooths each active, valid node, accepting a move only if the ball's qualities stay at about
  /// the old minimum or better (factor 1.000000000001). Returns the number moved.
  /// </summary>
  public uint RelaxNodes(devDept.Meshing.dense1D_uint nodes)
  {
    if (nodes.empty() || this.IsCancelRequested())
    {
      return 0u;
    }
    devDept.Meshing.dense1D_uint ring = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint faces = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D qualities = new devDept.Meshing.dense1D();
    uint moved = 0u;
    uint end = nodes.end();
    for (uint k = nodes.begin(); k != end; k++)
    {
      uint node = nodes.getAt(k);
      if (this.mesher.IsVertexActive(node) && this.IsNodeValid(node) && this.TryMoveNode(node, 0.0, 1.000000000001, ring, faces, qualities))
      {
        moved++;
      }
    }
    return moved;
  }

  /// <summary>
  /// Moves a node to the position ComputeOptimalPosition gives from the faces opposite it in its
  /// ball. shift is compared with minShift squared; the move is kept only if
  /// EvaluateIndicesThreshold accepts the ball at max(1e-12, relax × old minimum), otherwise the
  /// old coordinates are written back.
  /// </summary>
  public bool TryMoveNode(uint node, double minShift, double relax, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D_uint faces, devDept.Meshing.dense1D qualities)
  {
    double[] original = this.mesher.GetVertexCoordinates(node);
    double[] target = ArrayFactory.CreateColumnVector(0u, original);
    double shift = 0.0;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    bool closed = false;
    this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
    double size = this.mesher.GetMinQualityInRange(ring.begin(), ring.end(), ring);
    faces.clear();
    for (uint k = 0u; k < ring.size(); k++)
    {
      uint element = ring.getAt(k);
      uint local = this.mesher.GetElementVertices(element).IndexOfNode(node);
      uint code = element * nodesPerElement + local;
      faces.push_back(code);
    }
    this.ComputeOptimalPosition(faces, ref target, ref shift);
    if (shift < minShift * minShift)
    {
      return false;
    }
    this.mesher.WriteVertex(node, target);
    bool ok = this.mesher.EvaluateIndicesThreshold(ring, qualities, Math.Max(1e-12, relax * size));
    if (ok)
    {
      this.mesher.AssignQualities(ring, qualities);
      return ok;
    }
    this.mesher.WriteVertex(node, original);
    return ok;
  }

  /// <summary>
  /// Moves a node so it clears an edge. It needs a single-colour ball without fixed elements; the
  /// faces opposite the node, their sorted unique nodes and copies of the ball elements feed
  /// SearchNodePosition, and qualities are assigned only on success.
  /// </summary>
  public bool MoveNodeAwayFromEdge(uint node, EdgeKey edge, double tolerance, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D_uint neighbors, devDept.Meshing.dense1D_uint faces, devDept.Meshing.dense1D qualities)
  {
    TetraNodeSet tet = new TetraNodeSet();
    Triangle face = new Triangle();
    bool closed = false;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
    if (!this.mesher.SameColorRange(ring.begin(), ring.end(), ring) || this.HasFixedNode(ring))
    {
      return false;
    }
    uint count = ring.size();
    this.newElements.clear();
    faces.clear();
    neighbors.clear();
    for (uint k = 0u; k < count; k++)
    {
      uint element = ring.getAt(k);
      tet = this.mesher.GetElementVertices(element);
      uint local = tet.IndexOfNode(node);
      face = new Triangle();
      tet.StoreFace(local, face);
      uint code = element * nodesPerElement + local;
      faces.push_back(code);
      VectorKernels.AppendArray(face.GetIndices(), neighbors);
      this.newElements.__push_back(tet.GetIndices(), 1u);
    }
    ArrayAlgorithms.SortUintRange(neighbors.begin(), neighbors.end(), neighbors);
    neighbors.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(neighbors.begin(), neighbors.end(), neighbors) - neighbors.begin());
    bool ok = this.SearchNodePosition(node, faces, neighbors, edge, tolerance, this.newElements, qualities);
    if (ok)
    {
      this.mesher.AssignQualities(ring, qualities);
    }
    return ok;
  }

  /// <summary>
  /// Random search for a node position far from an edge. It starts at the smoothing target and
  /// keeps the best position, scored by the smallest squared distance from the edge to
  /// node–neighbour segments and by signed squared heights above the surrounding faces. Steps grow
  /// by 1.5 after an improvement and shrink by 0.8 otherwise. The result is kept only if its score
  /// exceeds clearance² and the elements stay valid.
  /// </summary>
  public bool SearchNodePosition(uint node, devDept.Meshing.dense1D_uint faces, devDept.Meshing.dense1D_uint neighbors, EdgeKey edge, double clearance, devDept.Meshing.dense2D_uint elements, devDept.Meshing.dense1D qualities)
  {
    uint first = edge.First();
    uint second = edge.Second();
    int maxIterations = 40;
    double[] original = this.mesher.GetVertexCoordinates(node);
    double clearanceSquared = clearance * clearance;
    double[] position = ArrayFactory.CreateColumnVector(0u, original);
    double[] bestPosition = ArrayFactory.CreateColumnVector(0u, original);
    double[] closest = new double[3];
    double[] direction = new double[3];
    EdgeKey probe = new EdgeKey(node, uint.MaxValue);
    Triangle face = new Triangle();
    double initialShift = 0.0;
    double bestDistance = 0.0;
    double scale = 0.5;
    double distance;
    uint iterations = (uint)maxIterations;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    this.ComputeOptimalPosition(faces, ref position, ref initialShift);
    // If smoothing itself moves less than the clearance, give up at once.
    if (initialShift < clearanceSquared)
    {
      return false;
    }
    double length = Math.Sqrt(initialShift);
    ArrayFactory.CreateColumnVector(bestPosition, position);
    if (!neighbors.empty())
    {
      // The pre-decrement gives 39 trials from 40.
      while ((iterations -= 1u) != 0u)
      {
        this.mesher.WriteVertex(node, position);
        double minimum = double.MaxValue;
        for (uint cursor = neighbors.begin(); cursor != neighbors.end(); cursor++)
        {
          // Early exit once this trial already scores worse than the best.
          if (minimum < bestDistance)
          {
            break;
          }
          uint neighbor = neighbors.getAt(cursor);
          if (first != neighbor && second != neighbor)
          {
            probe.SetValueAt(1u, neighbor);
            distance = probe.Project((devDept.Meshing.dense2D)this.geometry, edge, closest);
            minimum = Math.Min(minimum, distance);
          }
        }
        for (uint cursor = faces.begin(); cursor != faces.end(); cursor++)
        {
          if (minimum < bestDistance)
          {
            break;
          }
          uint code = faces.getAt(cursor);
          uint element = code / nodesPerElement;
          uint local = code % nodesPerElement;
          this.mesher.GetElementVertices(element).StoreFace(local, face);
          double height = Triangle.ComputeMinDistance((devDept.Meshing.dense2D)this.geometry, 0u, face.GetIndices(), position);
          distance = height * height;
          // A negative height keeps its sign, so a position on the wrong side of a face scores
          // below 0 and, with the best starting at 0, is never taken.
          if (height < 0.0)
          {
            distance = -distance;
          }
          minimum = Math.Min(minimum, distance);
        }
        if (minimum > bestDistance)
        {
          bestDistance = minimum;
          ArrayFactory.CreateColumnVector(bestPosition, position);
          scale *= 1.5;
        }
        else
        {
          scale *= 0.8;
        }
        // Stop once the score reaches 80 % of the smoothing shift and twice the clearance².
        if (bestDistance > 0.8 * initialShift && bestDistance > 2.0 * clearanceSquared)
        {
          break;
        }
        ArrayFactory.CreateColumnVector(direction, 0.0);
        // Next trial: best position plus noise in [-1, 1] per axis, scaled by scale times the
        // smoothing distance.
        ConnectivityBuilder.AddInterpolatedNoise(direction, -1.0, 1.0, this.convergence);
        position = ArrayFactory.CreateColumnVector(0u, bestPosition);
        VectorKernels.ScaleRangeAdd(scale * length, 0u, direction, 0u, position);
      }
    }
    else
    {
      // No neighbours to test: the smoothing shift is the score.
      bestDistance = initialShift;
    }
    bool ok = bestDistance > clearanceSquared;
    if (ok)
    {
      this.mesher.WriteVertex(node, bestPosition);
      ok = this.mesher.EvaluateColumnsThreshold(elements, qualities, 1e-12);
    }
    if (!ok)
    {
      this.mesher.WriteVertex(node, original);
    }
    return ok;
  }

  /// <summary>
  /// Turns face codes into triangles and asks Smoothing, with parameter 0.01, for a new position
  /// and its squared shift.
  /// </summary>
  public void ComputeOptimalPosition(devDept.Meshing.dense1D_uint faces, ref double[] position, ref double shift)
  {
    uint count = faces.size();
    Smoothing smoothing = new Smoothing(0.01);
    List<Triangle> list = new List<Triangle>();
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    list.Capacity = Convert.ToInt32(count);
    for (uint k = 0u; k < count; k++)
    {
      Triangle face = new Triangle();
      uint code = faces.getAt(k);
      uint element = code / nodesPerElement;
      uint local = code % nodesPerElement;
      this.mesher.GetElementVertices(element).StoreFace(local, face);
      list.Add(face);
    }
    smoothing.MovePosition((devDept.Meshing.dense2D)this.geometry, list, ref position, ref shift);
  }

  /// <summary>
  /// Replaces an edge shell with two elements per ring segment, both holding apex: (apex, first,
  /// r_i, r_i+1) and (second, apex, r_i, r_i+1). The ring's first node is appended temporarily to
  /// close the loop. Example: ring a, b, c gives segments ab, bc, ca and six elements. Returns -199
  /// if storage cannot grow.
  /// </summary>
  public int BuildPipeElements(EdgeKey edge, devDept.Meshing.dense1D_uint ring, uint apex, devDept.Meshing.dense2D_uint output)
  {
    uint first = edge.First();
    uint second = edge.Second();
    uint count = ring.size();
    output.clear();
    if (!output.resize(4u, 2 * count))
    {
      return -199;
    }
    if (!ring.push_back(ring.front()))
    {
      return -199;
    }
    uint slot = output.begin();
    uint cursor = ring.begin();
    for (uint k = 0u; k < count; k++)
    {
      uint top = apex;
      output.insert(slot, top);
      slot++;
      uint start = first;
      output.insert(slot, start);
      slot++;
      output.insert(slot, ring.getAt(cursor));
      slot++;
      output.insert(slot, ring.getAt(cursor + 1u));
      slot++;
      uint end = second;
      output.insert(slot, end);
      slot++;
      uint top2 = apex;
      output.insert(slot, top2);
      slot++;
      output.insert(slot, ring.getAt(cursor));
      slot++;
      output.insert(slot, ring.getAt(cursor + 1u));
      slot++;
      cursor++;
    }
    ring.pop_back();
    return 0;
  }

  /// <summary>
  /// Swaps edges whose direction points against the normal, so afterwards each runs from its first
  /// node toward the positive side.
  /// </summary>
  public void OrientEdges(double[] normal, List<EdgeKey> edges)
  {
    uint count = (uint)edges.Count;
    uint index = 0u;
    double[] direction = new double[3];
    uint k = 0u;
    while (k < count)
    {
      edges[Convert.ToInt32(index)].FillDistances((devDept.Meshing.dense2D)this.geometry, direction);
      if (VectorKernels.DotAll(direction, normal) < 0.0)
      {
        edges[Convert.ToInt32(index)].Swap();
      }
      k++;
      index++;
    }
  }

  /// <summary>
  /// distance = (p − center)·normal, a true distance times the normal's length.
  /// </summary>
  public void ComputeSignedDistances(double[] center, double[] normal, devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D distances)
  {
    uint count = nodes.size();
    uint cursor = nodes.begin();
    distances.resize(count);
    uint index = distances.begin();
    uint k = 0u;
    while (k < count)
    {
      uint node = nodes.getAt(cursor);
      distances.insert(index, VectorKernels.DifferenceDotAll(this.mesher.GetVertexCoordinates(node), center, normal));
      index++;
      k++;
      cursor++;
    }
  }

  /// <summary>
  /// Splits edges into first and second endpoint lists, then drops the triangle's corners and
  /// duplicates using the Capacity marks.
  /// </summary>
  public void CollectEdgeEndpoints(Triangle face, List<EdgeKey> edges, devDept.Meshing.dense1D_uint firstNodes, devDept.Meshing.dense1D_uint secondNodes)
  {
    uint count = (uint)edges.Count;
    uint index = 0u;
    CapacityTracker marks = this.mesher.Capacity;
    firstNodes.clear();
    secondNodes.clear();
    if (edges.Count == 0)
    {
      return;
    }
    uint k = 0u;
    while (k < count)
    {
      firstNodes.push_back(edges[Convert.ToInt32(index)].First());
      secondNodes.push_back(edges[Convert.ToInt32(index)].Second());
      k++;
      index++;
    }
    marks.Reset();
    marks.MarkRange(0u, (uint)face.GetIndices().Length, face.GetIndices());
    firstNodes.resize(MeshUtils.CompactUnmarked(firstNodes.begin(), firstNodes.end(), firstNodes, marks) - firstNodes.begin());
    secondNodes.resize(MeshUtils.CompactUnmarked(secondNodes.begin(), secondNodes.end(), secondNodes, marks) - secondNodes.begin());
  }

  /// <summary>
  /// Keeps nodes beyond the threshold (above it if positive, below it otherwise), compacting nodes
  /// and distances together, and appends the rest to rejected. Example: threshold -0.1 keeps
  /// distance -0.3 and rejects -0.05.
  /// </summary>
  public void SplitByDistance(devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D distances, double threshold, devDept.Meshing.dense1D_uint rejected)
  {
    uint count = nodes.size();
    uint read = nodes.begin();
    uint write = read;
    uint distanceRead = distances.begin();
    uint distanceWrite = distanceRead;
    if (threshold > 0.0)
    {
      for (uint k = 0u; k < count; k++)
      {
        if (distances.getAt(distanceRead) > threshold)
        {
          nodes.insert(write, nodes.getAt(read));
          write++;
          distances.insert(distanceWrite, distances.getAt(distanceRead));
          distanceWrite++;
        }
        else
        {
          rejected.push_back(nodes.getAt(read));
        }
        read++;
        distanceRead++;
      }
    }
    else
    {
      for (uint k = 0u; k < count; k++)
      {
        if (distances.getAt(distanceRead) < threshold)
        {
          nodes.insert(write, nodes.getAt(read));
          write++;
          distances.insert(distanceWrite, distances.getAt(distanceRead));
          distanceWrite++;
        }
        else
        {
          rejected.push_back(nodes.getAt(read));
        }
        read++;
        distanceRead++;
      }
    }
    nodes.resize(write - nodes.begin());
    distances.resize(distanceWrite - distances.begin());
  }

  /// <summary>
  /// Counts the nodes PushNode moved.
  /// </summary>
  public uint PushNodes(devDept.Meshing.dense1D_uint nodes, double[] direction, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D qualities, devDept.Meshing.dense1D_uint faces)
  {
    uint moved = 0u;
    for (uint k = nodes.begin(); k != nodes.end(); k++)
    {
      uint node = nodes.getAt(k);
      if (this.PushNode(node, direction, ring, qualities, faces))
      {
        moved++;
      }
    }
    return moved;
  }

  /// <summary>
  /// Moves a node along direction halfway to the nearest face plane of its ball ahead of it,
  /// keeping the move only if EvaluateIndicesThreshold accepts the ball at 1e-12.
  /// </summary>
  public bool PushNode(uint node, double[] direction, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D qualities, devDept.Meshing.dense1D_uint faces)
  {
    double[] original = this.mesher.GetVertexCoordinates(node);
    double[] position = ArrayFactory.CreateColumnVector(0u, original);
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    bool closed = false;
    this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
    faces.clear();
    for (uint k = 0u; k < Convert.ToUInt32(ring.size()); k++)
    {
      uint element = ring.getAt(k);
      uint local = this.mesher.GetElementVertices(element).IndexOfNode(node);
      uint code = element * nodesPerElement + local;
      faces.push_back(code);
    }
    double ratio = this.MinEdgeRatio(position, faces, direction);
    if (ratio == 0.0)
    {
      return false;
    }
    VectorKernels.ScaleRangeAdd(0.5 * ratio, 0u, direction, 0u, position);
    this.mesher.WriteVertex(node, position);
    if (this.mesher.EvaluateIndicesThreshold(ring, qualities, 1e-12))
    {
      this.mesher.AssignQualities(ring, qualities);
      return true;
    }
    this.mesher.WriteVertex(node, original);
    return false;
  }

  /// <summary>
  /// Pushes near-plane endpoints off the plane. seen holds the crossing edges; a node that starts
  /// at least as many as it ends is pushed up first, otherwise down first, then the other way.
  /// Pushed up, it joins above, its starting edges leave seen and its ending edges are added back;
  /// down mirrors this. If any moved, edges is rebuilt from seen, sorted by NodeComparer. Returns
  /// the number moved.
  /// </summary>
  public uint PushEdgeEndpoints(List<EdgeKey> edges, devDept.Meshing.dense1D_uint above, devDept.Meshing.dense1D_uint below, devDept.Meshing.dense1D_uint nearNodes, double[] normal, double[] reversed, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D qualities, devDept.Meshing.dense1D_uint faces, HashSet<EdgeKey> seen)
  {
    if (nearNodes.empty())
    {
      return 0u;
    }
    uint count = nearNodes.size();
    uint read = nearNodes.begin();
    uint write = read;
    List<EdgeKey> startingEdges = new List<EdgeKey>();
    List<EdgeKey> endingEdges = new List<EdgeKey>();
    seen.Clear();
    ConnectivityBuilder.VisitNodeRange(0u, (uint)edges.Count, edges, new ConnectivityBuilder.NodeSetVisitor(seen));
    for (uint k = 0u; k < count; k++)
    {
      uint node = nearNodes.getAt(read);
      read++;
      startingEdges.Clear();
      endingEdges.Clear();
      foreach (EdgeKey item in seen)
      {
        uint first = item.First();
        uint second = item.Second();
        if (node == first)
        {
          startingEdges.Add(item);
        }
        else if (node == second)
        {
          endingEdges.Add(item);
        }
      }
      bool preferUp = startingEdges.Count >= endingEdges.Count;
      uint kept = node;
      if (preferUp && this.PushNode(node, normal, ring, qualities, faces))
      {
        ConnectivityBuilder.RemoveListItemsFromSet(startingEdges, seen);
        ConnectivityBuilder.VisitNodeRange(0u, (uint)endingEdges.Count, endingEdges, new ConnectivityBuilder.NodeSetVisitor(seen));
        kept = node;
        above.push_back(kept);
      }
      else if (this.PushNode(node, reversed, ring, qualities, faces))
      {
        ConnectivityBuilder.RemoveListItemsFromSet(endingEdges, seen);
        ConnectivityBuilder.VisitNodeRange(0u, (uint)startingEdges.Count, startingEdges, new ConnectivityBuilder.NodeSetVisitor(seen));
        kept = node;
        below.push_back(kept);
      }
      else if (!preferUp && this.PushNode(node, normal, ring, qualities, faces))
      {
        ConnectivityBuilder.RemoveListItemsFromSet(startingEdges, seen);
        ConnectivityBuilder.VisitNodeRange(0u, (uint)endingEdges.Count, endingEdges, new ConnectivityBuilder.NodeSetVisitor(seen));
        kept = node;
        above.push_back(kept);
      }
      else
      {
        kept = node;
        nearNodes.insert(write, kept);
        write++;
      }
    }
    if (write == read)
    {
      return 0u;
    }
    nearNodes.resize(write - nearNodes.begin());
    edges.Clear();
    ConnectivityBuilder.CopyNodesToList(seen, edges, new TetraNodeSet());
    seen.Clear();
    edges.Sort(0, edges.Count, new EdgeKey.NodeComparer());
    return count - nearNodes.size();
  }

  /// <summary>
  /// Moves each node along the normal toward level target, measured as distance × scale, limited to
  /// half the room to the nearest face plane in that direction. Example: scale 1/4 and distance 2
  /// give level 0.5; target 0.3 moves it down by at most 0.2. Only one round runs, since rounds is
  /// 1.
  /// </summary>
  public uint PushNodesToOffset(devDept.Meshing.dense1D_uint nodes, double[] center, double[] normal, double scale, double target, devDept.Meshing.dense1D_uint ring, devDept.Meshing.dense1D qualities, devDept.Meshing.dense1D_uint faces)
  {
    uint rounds = 1u;
    uint count = nodes.size();
    uint moved = 0u;
    bool changed = true;
    bool closed = false;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    if (nodes.empty())
    {
      return 0u;
    }
    double[] reversed = ArrayFactory.CreateColumnVector(0u, normal);
    VectorKernels2.NegateArrayRange(reversed);
    for (uint round = 0u; round < rounds & changed; round++)
    {
      changed = false;
      for (uint k = 0u; k < count; k++)
      {
        uint node = nodes.getAt(k);
        this.mesher.CollectCavityFresh(node, ring, ref closed, uint.MaxValue);
        faces.clear();
        for (uint e = 0u; e < Convert.ToUInt32(ring.size()); e++)
        {
          uint element = ring.getAt(e);
          uint local = this.mesher.GetElementVertices(element).IndexOfNode(node);
          uint code = element * nodesPerElement + local;
          faces.push_back(code);
        }
        double[] position = this.mesher.GetVertexCoordinates(node);
        double[] saved = ArrayFactory.CreateColumnVector(0u, position);
        double distance = VectorKernels.DifferenceDotAll(saved, center, normal);
        double scaled = scale * distance;
        double room;
        double shift;
        if (target > scaled)
        {
          room = this.MinEdgeRatio(saved, faces, normal);
          shift = Math.Min(target - scaled, 0.5 * room);
        }
        else
        {
          room = this.MinEdgeRatio(saved, faces, reversed);
          shift = -Math.Min(scaled - target, 0.5 * room);
        }
        if (shift != 0.0)
        {
          VectorKernels.ScaleRangeAdd(shift, 0u, normal, 0u, position);
          this.mesher.WriteVertex(node, position);
          if (this.mesher.EvaluateIndicesThreshold(ring, qualities, 1e-12))
          {
            this.mesher.AssignQualities(ring, qualities);
            changed = true;
            moved++;
          }
          else
          {
            this.mesher.WriteVertex(node, saved);
          }
        }
      }
    }
    return moved;
  }

  /// <summary>
  /// Creates a vertex where the edge meets the plane through point with the given normal. t =
  /// (point − start)·n / (delta·n); only 1e-12 &lt; t &lt; 1 − 1e-12 creates a node, so endpoint
  /// hits and parallel edges give uint.MaxValue. Example: start at level 0, end at level 4 and the
  /// plane at level 1 give t = 0.25.
  /// </summary>
  public uint SplitEdgeAtPlane(EdgeKey edge, double[] normal, double[] point)
  {
    uint first = edge.First();
    uint second = edge.Second();
    double[] start = this.mesher.GetVertexCoordinates(first);
    double[] end = this.mesher.GetVertexCoordinates(second);
    double[] delta = new double[3];
    double t = double.MaxValue;
    uint node = uint.MaxValue;
    VectorKernels.Difference(end, start, delta);
    double denominator = VectorKernels.DotAll(delta, normal);
    double numerator = VectorKernels.DifferenceDotAll(point, start, normal);
    if (denominator != 0.0)
    {
      t = numerator / denominator;
    }
    if (t > 1e-12 && t < 0.999999999999)
    {
      VectorKernels2.ScaleArray(t, delta);
      VectorKernels.ScaleCopy(start, delta);
      node = this.mesher.AddVertex(delta, new Complex());
    }
    return node;
  }

  /// <summary>
  /// Walks from the first node toward the second through faces the edge crosses, storing face codes
  /// in pipe and the first node's ball in ring. Returns 2 if a face opposite the first node already
  /// holds the second, -1 when no starting face is crossed, the walk hits the boundary or revisits
  /// an element, and 1 when the walk stops; CheckPipe then confirms it ends at the second node.
  /// </summary>
  public int FindPipe(EdgeKey edge, double tolerance, devDept.Meshing.dense1D_uint pipe, devDept.Meshing.dense1D_uint ring)
  {
    uint first = edge.First();
    uint second = edge.Second();
    CapacityTracker marks = this.mesher.Capacity;
    uint code = uint.MaxValue;
    TetraNodeSet tet = new TetraNodeSet();
    Triangle face = new Triangle();
    bool closed = false;
    uint boundaries = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
    pipe.clear();
    this.mesher.CollectCavityFresh(first, ring, ref closed, uint.MaxValue);
    for (uint cursor = ring.begin(); cursor != ring.end(); cursor++)
    {
      uint element = ring.getAt(cursor);
      tet = this.mesher.GetElementVertices(element);
      uint local = tet.IndexOfNode(first);
      tet.StoreFace(local, face);
      if (face.IndexOfNode(second) != uint.MaxValue)
      {
        return 2;
      }
      if (face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, edge, tolerance, false))
      {
        code = element * boundaries + local;
        break;
      }
    }
    if (code == uint.MaxValue)
    {
      return -1;
    }
    marks.Reset();
    marks.Mark(code / boundaries);
    while (code != uint.MaxValue)
    {
      uint element = code / boundaries;
      uint local = code % boundaries;
      uint neighbor = this.mesher.FindNeighborIndex(element, local);
      if (neighbor == uint.MaxValue)
      {
        return -1;
      }
      uint added = code;
      pipe.push_back(added);
      if (marks.IsMarked(neighbor))
      {
        return -1;
      }
      marks.Mark(neighbor);
      tet = this.mesher.GetElementVertices(neighbor);
      if (tet.IndexOfNode(second) != uint.MaxValue)
      {
        break;
      }
      uint back = this.mesher.FindNeighborSlot(neighbor, element);
      code = uint.MaxValue;
      for (uint side = 0u; side < boundaries; side++)
      {
        if (side == back)
        {
          continue;
        }
        tet.StoreFace(side, face);
        if (face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, edge, tolerance, false))
        {
          code = neighbor * boundaries + side;
          break;
        }
      }
    }
    return 1;
  }

  /// <summary>
  /// Flood fill over faces the edge crosses, starting from faces opposite the first node in its
  /// ball. Returns 2 if such a face already holds the second node, -1 if none is crossed, else 1.
  /// Each newly reached element is expanded once through its other crossed faces; boundary faces
  /// are skipped, and with skipExisting marked facets are neither stored nor crossed.
  /// </summary>
  public int CollectCrossedFaces(EdgeKey edge, double tolerance, devDept.Meshing.dense1D_uint faces, bool skipExisting)
  {
    devDept.Meshing.dense1D_uint ring = new devDept.Meshing.dense1D_uint();
    devDept.Meshing.dense1D_uint stack = new devDept.Meshing.dense1D_uint();
    Triangle face = new Triangle();
    TetraNodeSet tet = new TetraNodeSet();
    uint first = edge.First();
    uint second = edge.Second();
    CapacityTracker marks = this.mesher.Capacity;
    bool closed = false;
    uint nodesPerElement = (uint)ElementSize.NBR_NODES;
    faces.clear();
    this.mesher.CollectCavityFresh(first, ring, ref closed, uint.MaxValue);
    for (uint cursor = ring.begin(); cursor != ring.end(); cursor++)
    {
      uint element = ring.getAt(cursor);
      tet = this.mesher.GetElementVertices(element);
      uint local = tet.IndexOfNode(first);
      tet.StoreFace(local, face);
      if (face.IndexOfNode(second) != uint.MaxValue)
      {
        return 2;
      }
      if (face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, edge, tolerance, false))
      {
        stack.push_back(element * nodesPerElement + local);
      }
    }
    if (stack.empty())
    {
      return -1;
    }
    marks.Reset();
    // Ball elements start marked, so the search does not re-enter them.
    marks.MarkRange(ring.begin(), ring.end(), ring);
    while (!stack.empty())
    {
      uint code = stack.back();
      stack.pop_back();
      uint element = code / nodesPerElement;
      uint local = code % nodesPerElement;
      uint neighbor = this.mesher.FindNeighborIndex(element, local);
      if (neighbor == uint.MaxValue)
      {
        continue;
      }
      if (skipExisting)
      {
        this.mesher.GetElementVertices(element).StoreFace(local, face);
        if (this.mesher.IsFacetMarked(face))
        {
          continue;
        }
      }
      uint added = code;
      faces.push_back(added);
      if (!marks.IsMarked(neighbor))
      {
        marks.Mark(neighbor);
        tet = this.mesher.GetElementVertices(neighbor);
        uint back = this.mesher.FindNeighborSlot(neighbor, element);
        uint baseCode = neighbor * nodesPerElement;
        for (uint side = 0u; side < nodesPerElement; side++)
        {
          if (side == back)
          {
            continue;
          }
          tet.StoreFace(side, face);
          if (face.TestEdgeCrossing((devDept.Meshing.dense2D)this.geometry, edge, tolerance, false))
          {
            stack.push_back(baseCode + side);
          }
        }
      }
    }
    return 1;
  }

  /// <summary>
  /// Guards a 2-3 flip: when neither apex is on the edge, the new apex-to-apex segment must stay
  /// farther than tolerance from it, compared squared.
  /// </summary>
  public bool TryBuildFaceVertices(uint element, uint local, uint otherElement, uint otherLocal, EdgeKey edge, double tolerance, devDept.Meshing.dense2D_uint output, devDept.Meshing.dense1D qualities)
  {
    TetraNodeSet tet = this.mesher.GetElementVertices(element);
    TetraNodeSet other = this.mesher.GetElementVertices(otherElement);
    uint apex = tet.GetNode(local);
    uint otherApex = other.GetNode(otherLocal);
    double[] closest = new double[3];
    bool ok = true;
    if (edge.IndexOf(apex) == uint.MaxValue && edge.IndexOf(otherApex) == uint.MaxValue)
    {
      ok = edge.Project((devDept.Meshing.dense2D)this.geometry, new EdgeKey(apex, otherApex), closest) > tolerance * tolerance;
    }
    if (ok)
    {
      ok = this.BuildFaceVertices(element, local, otherElement, otherLocal, output, qualities);
    }
    return ok;
  }

  /// <summary>
  /// Replaces an element by three joining apex to each of its faces except skipLocal; fails if any
  /// volume is 1e-12 or less, and appends output only on success.
  /// </summary>
  public bool BuildFanElements(uint element, uint skipLocal, uint apex, devDept.Meshing.dense2D_uint output, devDept.Meshing.dense1D qualities)
  {
    TetraNodeSet tet = this.mesher.GetElementVertices(element);
    TetraNodeSet[] tets = BufferPool.CreateElements(3u);
    double[] volumes = new double[3];
    uint slot = 0u;
    bool ok = true;
    for (uint local = 0u; ok && local < 4u; local++)
    {
      if (local != skipLocal)
      {
        tets[(int)slot].SetNode(0u, apex);
        tet.RemapFace(local, 1u, tets[(int)slot].GetIndices());
        volumes[(int)slot] = this.mesher.EvaluateElementNodes(tets[(int)slot]);
        ok = volumes[(int)slot] > 1e-12;
        slot++;
      }
    }
    for (slot = 0u; ok && slot < 3u; slot++)
    {
      output.__push_back(tets[(int)slot].GetIndices(), 1u);
      double volume = volumes[(int)slot];
      qualities.push_back(volume);
    }
    return ok;
  }

  /// <summary>
  /// Five-element fan: apex joined to the two faces other than skipLocal and faceLocal, plus three
  /// elements joining apex and otherApex to each edge of face faceLocal; output is appended only
  /// when all five volumes exceed 1e-12.
  /// </summary>
  public bool BuildFanElements(uint element, uint skipLocal, uint faceLocal, uint apex, uint otherApex, devDept.Meshing.dense2D_uint output, devDept.Meshing.dense1D qualities)
  {
    TetraNodeSet tet = this.mesher.GetElementVertices(element);
    TetraNodeSet[] tets = BufferPool.CreateElements(5u);
    double[] volumes = new double[5];
    Triangle face = new Triangle();
    uint slot = 0u;
    bool ok = true;
    for (uint local = 0u; ok && local < 4u; local++)
    {
      if (local != skipLocal && local != faceLocal)
      {
        tets[(int)slot].SetNode(0u, apex);
        tet.RemapFace(local, 1u, tets[(int)slot].GetIndices());
        volumes[(int)slot] = this.mesher.EvaluateElementNodes(tets[(int)slot]);
        ok = volumes[(int)slot] > 1e-12;
        slot++;
      }
    }
    face = new Triangle();
    tet.RemapFace(faceLocal, 0u, face.GetIndices());
    for (uint corner = 0u; ok && corner < 3u; corner++)
    {
      tets[(int)slot].SetNode(0u, apex);
      tets[(int)slot].SetNode(1u, otherApex);
      tets[(int)slot].SetNode(2u, face.GetNodeAt(corner));
      tets[(int)slot].SetNode(3u, face.GetNodeAt((corner + 1u) % 3u));
      volumes[(int)slot] = this.mesher.EvaluateElementNodes(tets[(int)slot]);
      ok = volumes[(int)slot] > 1e-12;
      slot++;
    }
    for (slot = 0u; ok && slot < 5u; slot++)
    {
      output.__push_back(tets[(int)slot].GetIndices(), 1u);
      double volume = volumes[(int)slot];
      qualities.push_back(volume);
    }
    return ok;
  }

  /// <summary>
  /// Looks for the triangle among elements around its nodes. Returns false if a corner is inactive,
  /// the first two nodes share no element, or no element of the first node holds the third; true
  /// with exists when a shared element of the first two holds the third. Otherwise the shared run
  /// is merged with the second node's elements and the answer is whether that range holds the
  /// third. Overwrites shell and newIds.
  /// </summary>
  public bool FindFace(Triangle face, ref bool exists)
  {
    uint first = face.GetNodeAt(0u);
    uint second = face.GetNodeAt(1u);
    uint third = face.GetNodeAt(2u);
    uint cursor;
    bool closed = false;
    exists = false;
    if (!this.mesher.IsVertexActive(first) || !this.mesher.IsVertexActive(second) || !this.mesher.IsVertexActive(third))
    {
      return false;
    }
    this.mesher.CollectCavityFresh(first, this.shell, ref closed, uint.MaxValue);
    this.mesher.CollectCavityFresh(second, this.newIds, ref closed, uint.MaxValue);
    ArrayAlgorithms.SortUintRange(this.shell.begin(), this.shell.end(), this.shell);
    ArrayAlgorithms.SortUintRange(this.newIds.begin(), this.newIds.end(), this.newIds);
    uint intersectionEnd = MeshUtils.IntersectSortedRuns(this.shell.begin(), this.shell.end(), this.shell, this.newIds.begin(), this.newIds.end(), this.newIds);
    if (intersectionEnd == this.shell.begin())
    {
      return false;
    }
    for (cursor = this.shell.begin(); cursor < this.shell.end(); cursor++)
    {
      uint element = this.shell.getAt(cursor);
      uint start = this.mesher.GetElementOffset(element);
      uint node = third;
      if (ArrayAlgorithms.FindFirstIndex2D((devDept.Meshing.dense2D_uint)this.mesher.Connectivity, Convert.ToInt32(start), Convert.ToInt32(start + 4u), node) < start + 4u)
      {
        break;
      }
    }
    if (cursor < intersectionEnd)
    {
      exists = true;
      return true;
    }
    if (cursor == this.shell.end())
    {
      return false;
    }
    intersectionEnd = MeshUtils.MergeSortedRuns(this.newIds.begin(), this.newIds.end(), this.newIds, this.shell.cbegin(), intersectionEnd, this.shell);
    for (cursor = this.newIds.begin(); cursor < intersectionEnd; cursor++)
    {
      uint element = this.newIds.getAt(cursor);
      uint start = this.mesher.GetElementOffset(element);
      uint node = third;
      if (ArrayAlgorithms.FindFirstIndex2D((devDept.Meshing.dense2D_uint)this.mesher.Connectivity, (int)start, (int)start + 4, node) < start + 4u)
      {
        break;
      }
    }
    return cursor < intersectionEnd;
  }

  /// <summary>
  /// Gives each node the index of the first required item that uses it: triangles are 0 to T−1,
  /// edges T to T+E−1, listed nodes from T+E. Unused nodes keep uint.MaxValue. Example: with 10
  /// triangles, a node first used by edge 2 gets 12. Returns -199 if the array cannot be sized.
  /// </summary>
  public int BuildNodeOrigins(devDept.Meshing.dense2D_uint triangles, devDept.Meshing.dense2D_uint edges, devDept.Meshing.dense1D_uint nodes, devDept.Meshing.dense1D_uint origins)
  {
    uint triangleCount = triangles.cols();
    uint edgeCount = edges.cols();
    uint nodeCount = nodes.size();
    uint column;
    uint k;
    origins.clear();
    if (!origins.resize(this.geometry.cols(), uint.MaxValue))
    {
      return -199;
    }
    column = triangles.begin();
    k = 0u;
    while (k < triangleCount)
    {
      for (uint corner = 0u; corner < 3u; corner++)
      {
        uint node = triangles.getAt(column + corner);
        if (origins[node] == uint.MaxValue)
        {
          uint origin = k;
          origins.insert(node, origin);
        }
      }
      k++;
      column += triangles.ld();
    }
    column = edges.begin();
    k = 0u;
    while (k < edgeCount)
    {
      for (uint end = 0u; end < 2u; end++)
      {
        uint node = edges.getAt(column + end);
        if (origins[node] == uint.MaxValue)
        {
          uint origin = triangleCount + k;
          origins.insert(node, origin);
        }
      }
      k++;
      column += edges.ld();
    }
    uint cursor = nodes.begin();
    k = 0u;
    while (k < nodeCount)
    {
      uint node = nodes.getAt(cursor);
      if (origins.getAt(node) == uint.MaxValue)
      {
        uint origin = triangleCount + edgeCount + k;
        origins.insert(node, origin);
      }
      k++;
      cursor++;
    }
    return 0;
  }
}

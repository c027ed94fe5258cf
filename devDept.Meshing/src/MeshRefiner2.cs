/*
 * Proposes and inserts new mesh vertices in rounds, and keeps its state between calls to
 * TryRefine. Each round, CollectNewNodes compares element touch stamps with the stamp saved by the
 * previous round and flags the changed elements in NodeFlags. It then gathers candidate faces,
 * encoded as element*boundaryCount+side, and, when enabled, over-long edges in SizeMap. Faces go
 * through RunRefinement (BuildTriangulation, optional InsertPoints, SmoothVertices,
 * TrimCandidates); when no faces remain but long edges do, SelectSeeds splits those edges instead.
 * The vertices actually added come back as seeds, are subtracted from NodesLimit and are passed
 * into the next call, where they can drive metric gradation through EvaluateCandidates.
 */
using devDept.Meshing;
internal sealed class MeshRefiner2 {
    /// <summary>
    /// When false, CollectNewNodes skips CollectSizes, so SizeMap gets no new entries and the
    /// long-edge branch of TryRefine has nothing new to split.
    /// </summary>
    protected bool UseSizeField;

    /// <summary>
    /// Gates the InsertPoints clustering step in RunRefinement; SetFlags changes it and Reset
    /// leaves it as it is.
    /// </summary>
    protected bool UseSmoothing;

    /// <summary>
    /// Reset sets it true. CollectFlaggedPairs rewrites it to whether that pass found any marked
    /// facet, so once a pass finds none, later passes skip the IsFacetMarked test until the next
    /// Reset.
    /// </summary>
    protected bool SearchEnabled;

    /// <summary>
    /// Minimum metric length for an edge to enter SizeMap and to be split by SelectSeeds; it is
    /// also the distance handed to DistanceCriterion in ClearSharedNodeFlags.
    /// </summary>
    protected double LengthUpperBound;

    /// <summary>
    /// Radius used to merge proposals in InsertPoints and to space seeds in SelectSeeds; it is half
    /// of LengthUpperBound under both the Reset defaults and the settings constructor.
    /// </summary>
    protected double QualityThreshold;

    protected double ShapeQualityWeight;

    protected Complex TargetMetric = new Complex();

    protected double MaxGradation;

    /// <summary>
    /// Remaining budget of vertices to add. uint.MaxValue means unlimited and is never decremented;
    /// any other value shrinks by the seed count after each TryRefine.
    /// </summary>
    protected uint NodesLimit;

    /// <summary>
    /// Number of completed TryRefine calls; zero makes CollectNewNodes do its one-time reservations
    /// and stamp setup.
    /// </summary>
    protected uint CallCount;

    /// <summary>
    /// Touch stamp current at the end of the previous TryRefine; only elements touched with a later
    /// stamp count as new.
    /// </summary>
    protected uint LastStamp;

    /// <summary>
    /// One flag per element, grown with true for elements that appeared since the last call.
    /// Touched elements and candidates are set true, ClearSharedNodeFlags clears elements on short
    /// unmarked edges, and faces are collected only from unflagged elements that border flagged
    /// ones.
    /// </summary>
    protected System.Collections.Generic.List<bool> NodeFlags = new System.Collections.Generic.List<bool>();

    /// <summary>
    /// Output of CollectNewNodes: face codes element*boundaryCount+side, ordered by SortPairs, that
    /// drive RunRefinement.
    /// </summary>
    protected devDept.Meshing.dense1D_uint ChangedNodes = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint EdgeOffsets = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint EdgeIndices = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint FaceOffsets = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint FaceIndices = new devDept.Meshing.dense1D_uint();

    /// <summary>
    /// Elements touched since LastStamp; after CollectNewNodes it can also hold the elements around
    /// frozen vertices.
    /// </summary>
    protected devDept.Meshing.dense1D_uint NewNodes = new devDept.Meshing.dense1D_uint();

    /// <summary>
    /// Previously existing elements that are unflagged and active and have at least one flagged
    /// neighbor.
    /// </summary>
    protected devDept.Meshing.dense1D_uint CandidateNodes = new devDept.Meshing.dense1D_uint();

    /// <summary>
    /// As the calls below use them, NeighborOffsets acts as the list of distinct global vertices of
    /// the touched elements, and NeighborIndices maps a global vertex to its position in that list.
    /// </summary>
    protected devDept.Meshing.dense1D_uint NeighborOffsets = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint NeighborIndices = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense1D_uint TempList = new devDept.Meshing.dense1D_uint();

    protected devDept.Meshing.dense2D_uint Triangulation = new devDept.Meshing.dense2D_uint();

    /// <summary>
    /// Over-long edges with their metric length. An existing key is never overwritten, and Reset is
    /// the only place the map is cleared.
    /// </summary>
    protected System.Collections.Generic.SortedDictionary<EdgeKey, double> SizeMap = new System.Collections.Generic.SortedDictionary<EdgeKey, double>(new EdgeKey.NodeOrderComparer());

    /// <summary>
    /// Vertices whose metric is pinned to TargetMetric during gradation; EvaluateCandidates narrows
    /// the set to the vertices of the current patch.
    /// </summary>
    protected System.Collections.Generic.HashSet<uint> FrozenNodes = new System.Collections.Generic.HashSet<uint>();

    protected CoordinateSolver Surface;

    /// <summary>
    /// Random source for the shuffle in InsertPoints; Reset reseeds it with 1, so repeated runs
    /// shuffle the same way.
    /// </summary>
    protected ConvergenceTracker Topology = new ConvergenceTracker((uint)1);

    protected IterationControl BoundaryMap;

    protected System.Collections.Generic.List<System.Tuple<uint, uint>> SortedPairs = new System.Collections.Generic.List<System.Tuple<uint, uint>>();

    protected QualityEvaluator MetricSource;

    /// <summary>
    /// Reset supplies the tuning defaults, and NodesLimit starts unlimited.
    /// </summary>
    public MeshRefiner2(TetraNodeSet nodes, CoordinateSolver surface, NeighborSearcher searcher, SegmentMath segments, QualityEvaluator evaluator) {
        this.UseSizeField = true;
        this.UseSmoothing = true;
        this.NodesLimit = uint.MaxValue;
        this.Topology = new ConvergenceTracker(1U);
        // BoundaryMap shares the Topology tracker and is sized by the per-element boundary count.
        this.BoundaryMap = new IterationControl(this.Topology, System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));
        this.MetricSource = evaluator;
        this.Surface = surface;
        this.Reset();
    }

    /// <summary>
    /// Reset runs first so that the settings applied after it override its defaults.
    /// </summary>
    public MeshRefiner2(devDept.Meshing.Tetramesh.settings_type settings, TetraNodeSet nodes, CoordinateSolver surface, NeighborSearcher searcher, SegmentMath segments, QualityEvaluator evaluator) {
        this.UseSizeField = true;
        this.UseSmoothing = true;
        this.NodesLimit = uint.MaxValue;
        this.Topology = new ConvergenceTracker(1U);
        this.BoundaryMap = new IterationControl(this.Topology, System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));
        this.MetricSource = evaluator;
        this.Surface = surface;
        this.Reset();
        this.LengthUpperBound = settings.length_upper_bound;
        // The threshold follows the length bound; for example, a bound of 2.0 gives a merge radius
        // of 1.0.
        this.QualityThreshold = 0.5 * this.LengthUpperBound;
        this.ShapeQualityWeight = settings.shape_quality_weight;
        this.TargetMetric = new Complex(settings.target_metric);
        this.MaxGradation = settings.max_gradation;
        // Without a target metric, gradation is switched off, which keeps EvaluateCandidates from
        // running in CollectNewNodes.
        if (!this.TargetMetric.IsSet()) {
            this.MaxGradation = double.MaxValue;
        }

        this.NodesLimit = settings.nodes_limit;
    }

    /// <summary>
    /// Returns all tuning values and accumulated state to their defaults but keeps UseSizeField,
    /// UseSmoothing and NodesLimit as they are. The length bound becomes the square root of 2 and
    /// the threshold half of it. CallCount 0 makes the next CollectNewNodes redo its first-call
    /// setup.
    /// </summary>
    public void Reset() {
        this.SearchEnabled = true;
        this.LengthUpperBound = 1.4142135623730951;
        this.QualityThreshold = 0.7071067811865476;
        this.ShapeQualityWeight = 0.6;
        this.TargetMetric.Set(0.0);
        this.MaxGradation = double.MaxValue;
        this.CallCount = 0U;
        this.LastStamp = 0U;
        this.NodeFlags.Clear();
        this.ChangedNodes.clear();
        this.EdgeOffsets.clear();
        this.EdgeIndices.clear();
        this.FaceOffsets.clear();
        this.FaceIndices.clear();
        this.NewNodes.clear();
        this.CandidateNodes.clear();
        this.TempList.clear();
        this.NeighborOffsets.clear();
        this.NeighborIndices.clear();
        this.Triangulation.clear();
        this.SizeMap.Clear();
        this.FrozenNodes.Clear();
        this.Topology.Reseed((uint)1);
        this.BoundaryMap.Reset(this.Topology);
    }

    public void SetFlags(bool useSizeField, bool useSmoothing) {
        this.UseSizeField = useSizeField;
        this.UseSmoothing = useSmoothing;
    }

    /// <summary>
    /// Replaces the frozen set with the distinct entries of the given list.
    /// </summary>
    public void SetFrozenNodes(devDept.Meshing.dense1D_uint nodes) {
        this.FrozenNodes.Clear();
        ConnectivityBuilder.WriteIndicesFromMesh(nodes.begin(), nodes.end(), nodes, new MeshUtils.UniqueIndexFilter(this.FrozenNodes));
    }

    public void SetNodesLimit(uint limit) {
        this.NodesLimit = limit;
    }

    public uint GetNodesLimit() {
        return this.NodesLimit;
    }

    /// <summary>
    /// Runs one refinement round and returns true if it found faces to refine. Seeds carries the
    /// vertices added by the previous round in and the vertices added now out, and it is emptied on
    /// every early exit. The touch stamp is recorded and then advanced at the end, so the next call
    /// sees only elements changed after this one.
    /// </summary>
    public bool TryRefine(MeshRefiner refiner, devDept.Meshing.dense1D_uint seeds, Logger logger) {
        if (this.NodesLimit == 0) {
            seeds.clear();
            return false;
        }

        // A negative status comes from failed adjacency building (-199), from failed pattern
        // building, or from gradation.
        if (this.CollectNewNodes(refiner, seeds, this.ChangedNodes) < 0) {
            seeds.clear();
            return false;
        }

        seeds.clear();
        if (!this.ChangedNodes.empty()) {
            this.RunRefinement(refiner, this.ChangedNodes, this.NodesLimit, this.QualityThreshold, seeds);
        }
        else if (this.SizeMap.Count > 0) {
            this.SelectSeeds(refiner, this.SizeMap, this.LengthUpperBound, this.QualityThreshold, this.NodesLimit / (uint)this.SizeMap.Count, this.NodesLimit, seeds);
        }

        // RunRefinement receives the limit by value, so the field is reduced here.
        if (this.NodesLimit < uint.MaxValue) {
            this.NodesLimit -= seeds.size();
        }

        this.CallCount += 1U;
        this.LastStamp = refiner.GetTouchedFlags().Stamp();
        refiner.GetTouchedFlags().NextStamp();
        return !this.ChangedNodes.empty();
    }

    /// <summary>
    /// Finds what changed since the last round, writes it as face codes into facets, and returns 0
    /// or a negative status. The steps run in order: resize NodeFlags, gather touched elements,
    /// gather their unflagged neighbors, build the connectivity of the touched elements, clear
    /// flags around short edges, collect and sort faces, and finally spread the target metric from
    /// the given seeds.
    /// </summary>
    protected int CollectNewNodes(MeshRefiner refiner, devDept.Meshing.dense1D_uint seeds, devDept.Meshing.dense1D_uint facets) {
        System.UInt32 element;
        System.Int32 status;
        System.UInt32 side, elementCount;
        System.Int32 index;
        System.UInt32 position;
        System.Int32 count;
        MeshEditor.IndexList touched = refiner.GetTouchedFlags();
        System.UInt32 neighbor, boundaryCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        System.UInt32 keptCount;
        elementCount = refiner.GetElementCount();
        status = 0;
        facets.clear();
        // On the first call, buffers are reserved and the stamp starts at 1 against a LastStamp of
        // 0, so every element stamped since then counts as touched.
        if (this.CallCount == 0) {
            this.ChangedNodes.reserve(refiner.GetElementCount(), 1U);
            this.NewNodes.reserve(refiner.GetElementCount(), 1U);
            this.NodeFlags.Capacity = System.Convert.ToInt32(refiner.GetElementCapacity());
            this.NeighborIndices.reserve(refiner.GetVertexCapacity(), 1U);
            this.LastStamp = 0U;
            touched.SetStamp(1U);
        }

        // Elements at or beyond the old flag count are new, and keptCount limits the neighbor scan
        // to elements whose flag existed before this call. For example, 10 old flags and 12
        // elements give keptCount 10 and two new true flags.
        keptCount = System.Convert.ToUInt32(System.Math.Min(this.NodeFlags.Count, elementCount));
        for (index = this.NodeFlags.Count - 1; index >= elementCount; index--) {
            this.NodeFlags.RemoveAt(index);
        }

        for (count = this.NodeFlags.Count; count < elementCount; count++) {
            this.NodeFlags.Add(true);
        }

        this.NewNodes.clear();
        for (element = 0U; element < elementCount; element++) {
            // Touched elements are ignored if their color is at or below the excluded color or
            // equal to -1.
            if (touched[element] > this.LastStamp && refiner.GetColor(element) > MeshEditor.GetExcludedColor() && refiner.GetColor(element) != -1) {
                System.UInt32 added = element;
                this.NewNodes.push_back(added);
                this.NodeFlags[System.Convert.ToInt32(element)] = true;
            }
        }

        this.CandidateNodes.clear();
        for (element = 0U; element < keptCount; element++) {
            if (!this.NodeFlags[System.Convert.ToInt32(element)] && refiner.IsElementActive(element)) {
                // The loop breaks at the first flagged neighbor, so side ends below boundaryCount
                // exactly when such a neighbor exists; a neighbor of uint.MaxValue means there is
                // no element across that side.
                for (side = 0U; side < boundaryCount; side++) {
                    neighbor = refiner.FindNeighborIndex(element, side);
                    if (neighbor != uint.MaxValue && this.NodeFlags[System.Convert.ToInt32(neighbor)]) {
                        break;
                    }
                }

                if (side < boundaryCount) {
                    System.UInt32 candidate = element;
                    this.CandidateNodes.push_back(candidate);
                }
            }
        }

        this.Triangulation.clear();
        // Any failure sets a negative status, which skips the later builds and is returned before
        // any flag changes.
        if (!refiner.BuildElementAdjacency(this.NewNodes, this.Triangulation)) {
            status = -199;
        }

        if (status >= 0) {
            status = SparseStructureBuilder.BuildPatternFromIndices(this.Triangulation.as_vector(), this.NeighborOffsets, this.NeighborIndices, false);
        }

        if (status >= 0) {
            status = SparseStructureBuilder.BuildPatternFromMatrix(this.Triangulation, this.EdgeOffsets, this.EdgeIndices, true);
        }

        if (status >= 0) {
            status = SparseStructureBuilder.ComputeConnectivity(this.Triangulation, this.EdgeOffsets, this.EdgeIndices, this.FaceOffsets, this.FaceIndices);
        }

        if (status < 0) {
            return status;
        }

        // The argument order maps NeighborOffsets to the vertex list, EdgeOffsets/EdgeIndices to
        // the per-vertex element lists, and FaceOffsets/FaceIndices to the per-vertex neighbor
        // lists.
        this.ClearSharedNodeFlags(refiner, this.NewNodes, this.NeighborOffsets, this.EdgeOffsets, this.EdgeIndices, this.FaceOffsets, this.FaceIndices, this.LengthUpperBound, this.NodeFlags);
        // Candidates are flagged only after ClearSharedNodeFlags, so they are not cleared in this
        // round; with UseSizeField, their long edges are also recorded.
        for (position = 0U; position < this.CandidateNodes.size(); position++) {
            element = this.CandidateNodes[position];
            this.NodeFlags[System.Convert.ToInt32(element)] = true;
            if (this.UseSizeField) {
                this.CollectSizes(refiner, refiner.GetElementVertices(element), this.LengthUpperBound, this.SizeMap);
            }
        }

        // The collected faces depend on the flags just updated; sorting then orders them through
        // (smallest face vertex, code) pairs.
        this.CollectFlaggedPairs((MeshEditor)refiner, this.NodeFlags, facets);
        status = this.SortPairs((MeshEditor)refiner, facets);
        if (status < 0) {
            return status;
        }

        // Gradation runs only when there are faces to refine, seeds from the previous round, a
        // finite MaxGradation and a target metric.
        if (!facets.empty() && !seeds.empty() && this.MaxGradation < double.MaxValue && this.TargetMetric.IsSet()) {
            status = this.EvaluateCandidates(refiner, this.FaceOffsets, this.FaceIndices, this.NeighborOffsets, this.NeighborIndices, seeds, this.TargetMetric, this.MaxGradation);
            // When the metrics report satisfied, the touched elements are widened by the cavities
            // of frozen vertices, sorted with duplicates removed, and then have their quality
            // range updated.
            if (refiner.GetMetrics().IsSatisfied()) {
                if (this.FrozenNodes.Count != 0) {
                    System.Boolean found = false;
                    foreach (System.UInt32 frozen in this.FrozenNodes) {
                        refiner.CollectElementCavity(frozen, this.NewNodes, ref found, uint.MaxValue);
                    }

                    ArrayAlgorithms.SortUintRange(this.NewNodes.begin(), this.NewNodes.end(), this.NewNodes);
                    this.NewNodes.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(this.NewNodes.begin(), this.NewNodes.end(), this.NewNodes) - this.NewNodes.begin());
                }

                refiner.UpdateQualityRange(this.NewNodes.begin(), this.NewNodes.end(), this.NewNodes);
            }
        }

        return status;
    }

    /// <summary>
    /// Walks each pair of local vertices joined in the neighbor pattern, visiting each pair once
    /// through neighbor &gt;= index. When the pair is not apart under the length criterion and its
    /// edge is not marked, the element lists of both vertices are intersected. Every shared
    /// element, mapped back to a global element through elements, loses its flag.
    /// </summary>
    protected void ClearSharedNodeFlags(MeshRefiner refiner, devDept.Meshing.dense1D_uint elements, devDept.Meshing.dense1D_uint vertices, devDept.Meshing.dense1D_uint elementOffsets, devDept.Meshing.dense1D_uint elementIndices, devDept.Meshing.dense1D_uint neighborOffsets, devDept.Meshing.dense1D_uint neighborIndices, System.Double length, System.Collections.Generic.List<System.Boolean> flags) {
        System.UInt32 index, firstCursor, secondCursor, cursor, neighbor, firstVertex, secondVertex;
        System.Double[] firstPoint, secondPoint;
        Complex firstMetric, secondMetric;
        System.UInt32 firstElement;
        Acceptor acceptor = refiner.GetCurrentMesh();
        DistanceCriterion criterion = new DistanceCriterion(length);
        System.UInt32 cursorEnd, firstEnd, secondEnd, secondElement, shared;
        System.UInt32 neighborBegin, neighborEnd, firstBegin, firstStop, secondBegin, secondStop;
        firstPoint = new System.Double[(int)System.Convert.ToUInt32(MeshConstants.DIM)];
        secondPoint = new System.Double[(int)System.Convert.ToUInt32(MeshConstants.DIM)];
        firstMetric = new Complex();
        secondMetric = new Complex();
        for (index = 0U; index < vertices.size(); index++) {
            firstVertex = vertices.getAt(index);
            refiner.CopyVertexTo(firstVertex, firstPoint);
            refiner.SetMetric(firstVertex, firstMetric);
            neighborBegin = neighborOffsets.getAt(index);
            neighborEnd = neighborOffsets.getAt(index + 1U);
            cursor = neighborIndices.begin() + neighborBegin;
            cursorEnd = neighborIndices.begin() + neighborEnd;
            while (cursor < cursorEnd) {
                neighbor = neighborIndices.getAt(cursor);
                cursor++;
                if (neighbor >= index) {
                    secondVertex = vertices.getAt(neighbor);
                    refiner.CopyVertexTo(secondVertex, secondPoint);
                    refiner.SetMetric(secondVertex, secondMetric);
                    if (!criterion.IsApart(acceptor, firstPoint, secondPoint, firstMetric, secondMetric) && !refiner.IsEdgeMarked(new EdgeKey(firstVertex, secondVertex))) {
                        firstBegin = elementOffsets.getAt(index);
                        firstStop = elementOffsets.getAt(index + 1U);
                        secondBegin = elementOffsets.getAt(neighbor);
                        secondStop = elementOffsets.getAt(neighbor + 1U);
                        firstCursor = elementIndices.begin() + firstBegin;
                        firstEnd = elementIndices.begin() + firstStop;
                        secondCursor = elementIndices.begin() + secondBegin;
                        secondEnd = elementIndices.begin() + secondStop;
                        // Both element lists must be ascending for this walk: the smaller head
                        // advances, and equal heads mark a shared element. For lists {2,5,9} and
                        // {5,7,9}, elements 5 and 9 are cleared.
                        while (firstCursor < firstEnd && secondCursor < secondEnd) {
                            firstElement = elementIndices.getAt(firstCursor);
                            secondElement = elementIndices.getAt(secondCursor);
                            if (firstElement < elementIndices.getAt(secondCursor)) {
                                firstCursor++;
                            }
                            else if (secondElement < elementIndices.getAt(firstCursor)) {
                                secondCursor++;
                            }
                            else {
                                shared = elements.getAt(firstElement);
                                flags[(System.Int32)shared] = false;
                                firstCursor++;
                                secondCursor++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the code element*boundaryCount+side for each side of an unflagged element whose
    /// neighbor across that side is flagged or, while SearchEnabled is set, whose face is marked.
    /// With a boundary count of 4, element 7 side 2 becomes 30. offset walks the Neighbors array
    /// one side at a time, so it must advance even for skipped sides.
    /// </summary>
    protected void CollectFlaggedPairs(MeshEditor editor, System.Collections.Generic.List<System.Boolean> flags, devDept.Meshing.dense1D_uint facets) {
        System.UInt32 element, side;
        System.Boolean flagged;
        System.UInt32 offset;
        Triangle face;
        System.UInt32 neighbor;
        System.Boolean searched;
        System.UInt32 elementCount = editor.GetElementCount();
        face = new Triangle();
        System.UInt32 nodes = 0U, boundaryCount, neighborOffset = 0U, sideCount;
        offset = 0U;
        searched = false;
        sideCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        facets.clear();
        for (element = 0U; element < elementCount; element++) {
            if (!flags[(System.Int32)element] && editor.TryGetElementNodes(element, ref nodes, ref offset)) {
                for (side = 0U; side < sideCount; side++) {
                    neighbor = editor.Neighbors.getAt(offset);
                    // Sides without a valid neighbor element produce no code.
                    if (editor.TryGetElementOffset(neighbor, ref neighborOffset)) {
                        flagged = flags[(System.Int32)neighbor];
                        if (!flagged && this.SearchEnabled) {
                            TetraNodeSet.CollectFaceNodesCasted(side, nodes, editor.Connectivity, 0U, face.GetIndices());
                            flagged = editor.IsFacetMarked(face);
                            if (flagged) {
                                searched = true;
                            }
                        }

                        if (flagged) {
                            boundaryCount = sideCount;
                            facets.push_back(element * boundaryCount + side);
                        }
                    }

                    offset++;
                }
            }
        }

        this.SearchEnabled = searched;
    }

    /// <summary>
    /// Reorders facets by pairing each code with the smallest vertex of its face, sorting the pairs
    /// with TupleComparer, and writing the codes back in that order. Always returns 0.
    /// </summary>
    protected System.Int32 SortPairs(MeshEditor editor, devDept.Meshing.dense1D_uint facets) {
        System.UInt32 cursor, code, index;
        System.UInt32 count = facets.size();
        cursor = facets.begin();
        Triangle face = new Triangle();
        System.UInt32 boundaryCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        System.UInt32 side;
        System.UInt32 minimum, element;
        this.SortedPairs.Clear();
        this.SortedPairs.Capacity = (System.Int32)count;
        for (index = 0U; index < count; index++) {
            code = facets.getAt(cursor);
            element = code / boundaryCount;
            side = code % boundaryCount;
            editor.GetElementVertices(element).LoadFromFace(side, face);
            minimum = VectorKernels2.MinimumValueUIntArray(face.GetIndices());
            code = facets.getAt(cursor);
            this.SortedPairs.Add(new System.Tuple<System.UInt32, System.UInt32>(minimum, code));
            cursor++;
        }

        this.SortedPairs.Sort(new TupleComparer());
        ArrayAlgorithms.CopyTupleItem2Range(0U, (System.UInt32)this.SortedPairs.Count, this.SortedPairs, facets.begin(), facets);
        return 0;
    }

    /// <summary>
    /// Spreads the target metric outward from the previous seeds and the frozen vertices, with
    /// gradation bounded by maxGradation. TempList holds one slot per local vertex, uint.MaxValue
    /// by default and 0 at each active source; it is handed to FindPath and cleared afterwards.
    /// FindPath's status is returned.
    /// </summary>
    protected System.Int32 EvaluateCandidates(MeshRefiner refiner, devDept.Meshing.dense1D_uint faceOffsets, devDept.Meshing.dense1D_uint faceIndices, devDept.Meshing.dense1D_uint vertices, devDept.Meshing.dense1D_uint localIndices, devDept.Meshing.dense1D_uint seeds, Complex targetMetric, System.Double maxGradation) {
        System.UInt32 cursor;
        devDept.Meshing.dense1D_uint frozen;
        System.UInt32 vertex;
        ElementSet metrics;
        System.UInt32 position, node;
        Geometry geometry = refiner.GetPoints();
        metrics = refiner.GetMetrics();
        SmoothingEngine engine = new SmoothingEngine(new ExponentialDistanceMetric(new SegmentMath(System.Convert.ToUInt32(MeshConstants.DIM))), metrics);
        frozen = new devDept.Meshing.dense1D_uint();
        System.UInt32 unset = uint.MaxValue;
        // Frozen vertices outside this patch are dropped from FrozenNodes for good, not just for
        // this call.
        if (this.FrozenNodes.Count != 0) {
            cursor = vertices.begin();
            for (; cursor != vertices.end(); cursor++) {
                node = vertices.getAt(cursor);
                if (this.FrozenNodes.Contains(node)) {
                    frozen.push_back(node);
                }
            }

            this.FrozenNodes.Clear();
            ConnectivityBuilder.WriteIndicesFromMesh(frozen.begin(), frozen.end(), frozen, new MeshUtils.UniqueIndexFilter(this.FrozenNodes));
        }

        metrics.SetAll(seeds, (System.Double)targetMetric);
        metrics.SetAll(frozen, (System.Double)targetMetric);
        this.TempList.clear();
        // faceOffsets has one more entry than there are local vertices, hence the -1.
        this.TempList.resize(faceOffsets.size() - 1, unset);
        cursor = seeds.begin();
        for (; cursor != seeds.end(); cursor++) {
            vertex = seeds.getAt(cursor);
            if (refiner.IsVertexActive(vertex)) {
                // localIndices turns a global vertex into its local slot.
                position = localIndices.getAt(vertex);
                this.TempList.insert(position, 0U);
            }
        }

        cursor = frozen.begin();
        for (; cursor != frozen.end(); cursor++) {
            vertex = frozen.getAt(cursor);
            if (refiner.IsVertexActive(vertex)) {
                position = localIndices.getAt(vertex);
                this.TempList.insert(position, 0U);
            }
        }

        System.Int32 status = engine.FindPath((devDept.Meshing.dense2D)geometry, faceOffsets, faceIndices, vertices, this.TempList, 0, maxGradation, metrics);
        this.TempList.clear();
        return status;
    }

    /// <summary>
    /// Records each edge of the element that is longer than limit in metric length, skipping marked
    /// edges and edges already in sizes. The edge key object is reused for every edge, so a copy is
    /// stored. If TryEvaluate fails, the edge is not recorded.
    /// </summary>
    protected void CollectSizes(MeshRefiner refiner, TetraNodeSet element, System.Double limit, System.Collections.Generic.SortedDictionary<EdgeKey, System.Double> sizes) {
        EdgeKey edge;
        Geometry geometry = refiner.GetPoints();
        System.UInt32 index;
        ElementSet metrics = refiner.GetMetrics();
        System.UInt32 first, second;
        Complex firstMetric, secondMetric;
        System.Double length;
        Acceptor acceptor = refiner.GetCurrentMesh();
        System.UInt32 edgeCount = TetraNodeSet.BoundaryTotal();
        edge = new EdgeKey();
        first = edge.ValueAt(0);
        second = edge.ValueAt(1);
        firstMetric = new Complex();
        secondMetric = new Complex();
        length = 0;
        for (index = 0U; index < edgeCount; index++) {
            element.LoadFromEdge(index, edge);
            first = edge.ValueAt(0);
            second = edge.ValueAt(1);
            if (!refiner.IsEdgeMarked(edge) && !sizes.ContainsKey(edge)) {
                metrics.ReadAt(first, firstMetric);
                metrics.ReadAt(second, secondMetric);
                System.UInt32 firstColumn = geometry.data_col(first);
                System.UInt32 secondColumn = geometry.data_col(second);
                if (acceptor.TryEvaluate(ArrayFactory.CreateColumnVector(firstColumn, (devDept.Meshing.dense1D)geometry, 3U), uint.MaxValue, firstMetric, ArrayFactory.CreateColumnVector(secondColumn, (devDept.Meshing.dense1D)geometry, 3U), uint.MaxValue, secondMetric, ref length) && length > limit) {
                    sizes[new EdgeKey(edge)] = length;
                }
            }
        }
    }

    /// <summary>
    /// Turns face codes into new vertices: propose points per face, optionally merge close
    /// proposals, drop those too close to each other or to the mesh, then insert up to limit.
    /// Nothing happens, and seeds stays empty, when limit is 0 or there are no faces.
    /// </summary>
    protected void RunRefinement(MeshRefiner refiner, devDept.Meshing.dense1D_uint facets, System.UInt32 limit, System.Double threshold, devDept.Meshing.dense1D_uint seeds) {
        devDept.Meshing.dense2D points = new devDept.Meshing.dense2D();
        ElementSet metrics = new ElementSet();
        seeds.clear();
        if (limit == 0U || facets.empty()) {
            return;
        }

        this.BuildTriangulation(refiner, facets, points, metrics);
        if (this.UseSmoothing) {
            this.InsertPoints(refiner, points, metrics, threshold);
        }

        // The spacing radius here is fixed at half the square root of 2 and does not depend on
        // threshold.
        this.SmoothVertices(refiner, points, metrics, 0.7071067811865476, 2);
        this.TrimCandidates((MeshEditor)refiner, points, metrics, ref limit, seeds);
    }

    /// <summary>
    /// For each face code, asks the surface solver to optimize the face. When the result is
    /// positive, each candidate point is located starting from the face's element with tolerance
    /// 1e-12, and it is kept only if it lands in an unflagged element of the same color as that
    /// element. Capacity reserves NBR_NEW_NODES points per face.
    /// </summary>
    protected void BuildTriangulation(MeshRefiner refiner, devDept.Meshing.dense1D_uint facets, devDept.Meshing.dense2D points, ElementSet metrics) {
        System.UInt32 position, node, newNodeCount, dimension;
        System.Double[] point;
        devDept.Meshing.matrix_fixed candidates;
        System.UInt32 located, element, boundaryCount;
        Triangle face;
        Complex[] candidateMetrics;
        Complex metric;
        System.UInt32 capacity;
        Geometry geometry = refiner.GetPoints();
        ElementSet currentMetrics = refiner.GetMetrics();
        Acceptor acceptor = refiner.GetCurrentMesh();
        NearestLocator locator = refiner.GetNodeSet();
        System.UInt32 end = facets.end();
        face = new Triangle();
        System.Double zero = 0.0;
        newNodeCount = System.Convert.ToUInt32(MeshConstants.NBR_NEW_NODES);
        boundaryCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        dimension = System.Convert.ToUInt32(MeshConstants.DIM);
        candidates = new devDept.Meshing.matrix_fixed(zero, dimension, newNodeCount);
        candidateMetrics = new Complex[(System.Int32)newNodeCount];
        point = new System.Double[(System.Int32)dimension];
        metric = new Complex();
        capacity = newNodeCount * facets.size();
        points.clear();
        metrics.clear();
        points.reserve(dimension, capacity, 1U);
        metrics.reserve(capacity, 1U);
        for (position = facets.begin(); position < end; position++) {
            element = facets.getAt(position) / boundaryCount;
            System.UInt32 side = facets.getAt(position) % boundaryCount;
            refiner.GetElementVertices(element).LoadFromFace(side, face);
            // A result of zero or less yields no candidate for this face.
            if (!(this.Surface.Optimize(face, geometry, currentMetrics, candidates, candidateMetrics, acceptor, this.MetricSource, this.ShapeQualityWeight) <= 0.0)) {
                for (node = 0U; node < newNodeCount; node++) {
                    point = ArrayFactory.CreateColumnVector(candidates.data_col(node), candidates, dimension);
                    metric = candidateMetrics[(System.Int32)node];
                    located = element;
                    locator.TryRefineVertex(point, ref located, 1e-12, false, this.BoundaryMap);
                    // The conditional tests (not found or flagged) first, and either one rejects
                    // the point.
                    if (located == uint.MaxValue || this.NodeFlags[System.Convert.ToInt32(located)] ? false : refiner.GetColor(located) == refiner.GetColor(element)) {
                        points.__push_back(point, 1U);
                        metrics.push_back((System.Double)metric);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Greedily merges nearby proposals into centroids. Points are visited in index order, and each
    /// live point tries stars made of its leading live neighbors within radius. A point consumed by
    /// an earlier star is marked uint.MaxValue in clusters and emits nothing later. Finally points
    /// and metrics are replaced by the merged result.
    /// </summary>
    protected void InsertPoints(MeshRefiner refiner, devDept.Meshing.dense2D points, ElementSet metrics, System.Double radius) {
        devDept.Meshing.dense1D_uint clusters, neighbors;
        System.UInt32 found, position, index, cursor, size, sentinel, neighbor;
        System.UInt32 pointCount = points.cols();
        System.Double[] point, best;
        Complex metric, bestMetric;
        System.Double bestScore;
        CubeSearch tracker;
        devDept.Meshing.dense2D merged;
        ElementSet mergedMetrics;
        System.Double score;
        devDept.Meshing.dense1D distances;
        System.Double[] candidate;
        Complex candidateMetric;
        System.Double radiusSquared = radius * radius;
        SegmentMath segments = new SegmentMath(System.Convert.ToUInt32(MeshConstants.DIM));
        NeighborSearcher searcher = new NeighborSearcher(radius, 1.0, segments);
        tracker = new CubeSearch(points, System.Convert.ToUInt32(MeshConstants.DIM));
        clusters = new devDept.Meshing.dense1D_uint(pointCount);
        neighbors = new devDept.Meshing.dense1D_uint();
        distances = new devDept.Meshing.dense1D();
        merged = new devDept.Meshing.dense2D();
        mergedMetrics = new ElementSet();
        point = new System.Double[(System.Int32)System.Convert.ToUInt32(MeshConstants.DIM)];
        candidate = new System.Double[(System.Int32)System.Convert.ToUInt32(MeshConstants.DIM)];
        best = new System.Double[(System.Int32)System.Convert.ToUInt32(MeshConstants.DIM)];
        metric = new Complex();
        candidateMetric = new Complex();
        bestMetric = new Complex();
        score = 0.0;
        merged.reserve(System.Convert.ToUInt32(MeshConstants.DIM), pointCount, 1U);
        mergedMetrics.reserve(pointCount, 1U);
        neighbors.reserve(64U, 1U);
        distances.reserve(64U, 1U);
        ArrayAlgorithms.FillSequentialRange(clusters, 0U, clusters.size());
        // Topology is reseeded by Reset, so the shuffle repeats from one run to the next.
        MeshChecks.Shuffle(clusters, this.Topology);
        tracker.TrySetIndex(clusters.size());
        found = tracker.CountInRange(clusters.begin(), clusters.end(), clusters);
        sentinel = uint.MaxValue;
        for (index = 0U; index < pointCount; index++) {
            if (clusters.getAt(index) != sentinel) {
                VectorKernels.CopyRange2(points.seg(index), point);
                metrics.ReadAt(index, metric);
                searcher.CollectNeighborDistances(index, metrics, tracker, neighbors, distances);
                found = neighbors.size();
                position = 0U;
                cursor = neighbors.begin();
                // Only the neighbors before the first consumed one can join the star.
                for (; position < found; position++) {
                    neighbor = neighbors.getAt(cursor);
                    if (clusters.getAt(neighbor) == sentinel) {
                        break;
                    }

                    cursor++;
                }

                System.UInt32 available = position;
                // bestScore starts at 1.0, the score of the point alone, so a star is taken only
                // if it beats that.
                bestScore = 1.0;
                best = ArrayFactory.CreateColumnVector(0U, point);
                bestMetric.CopyFrom(metric);
                System.UInt32 unset = sentinel;
                found = 0U;
                // Stars grow one neighbor at a time, and growth stops at the first size whose
                // score does not improve.
                for (size = 1U; size <= available; size++) {
                    this.ComputeStarQuality(refiner, points, metrics, radiusSquared, point, metric, neighbors, size, ref score, candidate, candidateMetric, unset);
                    if (!(score > bestScore)) {
                        break;
                    }

                    found = size;
                    bestScore = score;
                    best = ArrayFactory.CreateColumnVector(0U, candidate);
                    bestMetric.CopyFrom(candidateMetric);
                }

                // A star of found+1 points scores at most found+1. Below half of that, the point
                // stays as it is; above 0.85 of it, the star is committed and its members
                // consumed; in between, the centroid is used but the neighbors stay live. With
                // found=2, a score under 1.5 keeps the point and one over 2.55 merges all three
                // points.
                if (bestScore < 0.5 * (found + 1U)) {
                    best = ArrayFactory.CreateColumnVector(0U, point);
                    bestMetric.CopyFrom(metric);
                }
                else if (found > 0 && bestScore > (0.85 * (found + 1U))) {
                    clusters.insert(index, sentinel);
                    cursor = neighbors.begin();
                    position = 0U;
                    while (position < found) {
                        neighbor = neighbors.getAt(cursor);
                        clusters.insert(neighbor, sentinel);
                        position++;
                        cursor++;
                    }
                }

                HouseholderOps.AppendColumn(best, merged);
                mergedMetrics.push_back((System.Double)bestMetric);
            }
        }

        points.copy(merged);
        metrics.copy(mergedMetrics);
    }

    /// <summary>
    /// The sum is scaled by 1/(count+1), the size of the star counting the center, and the centroid
    /// is located in the mesh. Each member is then scored r²/(r²+d²) from its metric distance d to
    /// the centroid. A term is 1 at d=0 and 0.5 at d=r and must exceed 0.5, so every member lies
    /// strictly within the radius. score sums the terms and is 0 on any failure.
    /// </summary>
    protected void ComputeStarQuality(MeshRefiner refiner, devDept.Meshing.dense2D points, ElementSet metrics, System.Double radiusSquared, System.Double[] center, Complex centerMetric, devDept.Meshing.dense1D_uint neighbors, System.UInt32 count, ref System.Double score, System.Double[] centroid, Complex centroidMetric, System.UInt32 element) {
        System.Boolean accepted;
        System.UInt32 index;
        System.UInt32 cursor;
        Acceptor acceptor = refiner.GetCurrentMesh();
        System.Double distance;
        System.Double[] neighborPoint = new System.Double[(System.Int32)System.Convert.ToUInt32(MeshConstants.DIM)];
        Complex neighborMetric = new Complex();
        System.UInt32 unset = uint.MaxValue;
        distance = 0;
        System.Double quality;
        System.UInt32 neighbor;
        System.UInt32 neighborElement = unset;
        System.Array.Copy(center, centroid, centroid.Length);
        index = 0U;
        cursor = neighbors.begin();
        while (index < count) {
            System.UInt32 member = neighbors.getAt(cursor);
            VectorKernels.CopyRange(points.seg(member), centroid);
            index++;
            cursor++;
        }

        VectorKernels2.ScaleArray(1.0 / (count + 1), centroid);
        accepted = acceptor.TryStep(centroid, ref element, centroidMetric);
        score = 0.0;
        if (accepted) {
            accepted = acceptor.TryEvaluate(centroid, element, centroidMetric, center, unset, centerMetric, ref distance);
            score = radiusSquared / (radiusSquared + distance * distance);
            accepted &= score > 0.5;
            index = 0U;
            cursor = neighbors.begin();
            while (index < count && accepted) {
                neighbor = neighbors.getAt(cursor);
                metrics.ReadAt(neighbor, neighborMetric);
                VectorKernels.CopyRange2(points.seg(neighbor), neighborPoint);
                // neighborElement carries the last located element forward as the starting element
                // for the next neighbor.
                acceptor.UpdateIndex(neighborPoint, ref neighborElement);
                accepted = acceptor.TryEvaluate(centroid, element, centroidMetric, neighborPoint, neighborElement, neighborMetric, ref distance);
                quality = radiusSquared / (radiusSquared + distance * distance);
                accepted &= quality > 0.5;
                index++;
                cursor++;
                score += quality;
            }
        }

        if (!accepted) {
            score = 0.0;
        }
    }

    /// <summary>
    /// Splits recorded long edges into seed points, and returns with no seeds if sizes is empty,
    /// perEdge is 1 or less, or limit is 0. Edges shorter than minimumLength or without an ancestor
    /// are skipped. Endpoints are stored in ascending order with the length negated, then the list
    /// is sorted. Each edge yields points from ApplyTransform, whose metrics are re-solved from the
    /// mesh unless it is the initial mesh. All points are then spaced by radius and inserted up to
    /// limit.
    /// </summary>
    protected void SelectSeeds(MeshRefiner refiner, System.Collections.Generic.SortedDictionary<EdgeKey, System.Double> sizes, System.Double minimumLength, System.Double radius, System.UInt32 perEdge, System.UInt32 limit, devDept.Meshing.dense1D_uint seeds) {
        System.Collections.Generic.List<WeightedEdge> edges;
        System.Int32 index;
        System.Double length;
        System.UInt32 column;
        devDept.Meshing.dense2D edgePoints, allPoints;
        ElementSet allMetrics;
        EdgeKey edge;
        System.UInt32 first, second;
        ElementSet edgeMetrics;
        Complex metric;
        System.UInt32 dimension;
        System.Double[] point;
        Geometry geometry = refiner.GetPoints();
        ElementSet metrics = refiner.GetMetrics();
        Acceptor acceptor = refiner.GetCurrentMesh();
        edgePoints = new devDept.Meshing.dense2D();
        allPoints = new devDept.Meshing.dense2D();
        edgeMetrics = new ElementSet();
        allMetrics = new ElementSet();
        metric = new Complex();
        edges = new System.Collections.Generic.List<WeightedEdge>();
        length = 0.0;
        edge = new EdgeKey();
        first = edge.ValueAt(0);
        second = edge.ValueAt(1);
        dimension = System.Convert.ToUInt32(MeshConstants.DIM);
        seeds.clear();
        if (sizes.Count == 0 || perEdge <= 1U || limit == 0U) {
            return;
        }

        edges.Capacity = sizes.Count;
        System.UInt32 pointColumn;
        foreach (System.Collections.Generic.KeyValuePair<EdgeKey, System.Double> entry in sizes) {
            edge = entry.Key;
            first = edge.ValueAt(0);
            second = edge.ValueAt(1);
            length = entry.Value;
            if (!(length < minimumLength) && refiner.HasEdgeAncestor(edge)) {
                if (first > second) {
                    ArrayAlgorithms.SwapValues<System.UInt32>(ref first, ref second);
                }

                edges.Add(new WeightedEdge(-length, first, second));
            }
        }

        edges.Sort();
        allPoints.reserve(dimension, (System.UInt32)edges.Count, 1U);
        allMetrics.reserve((System.UInt32)edges.Count, 1U);
        for (index = 0; index != edges.Count; index++) {
            length = edges[index].Length;
            first = edges[index].First;
            second = edges[index].Second;
            // -length restores the positive length that was negated for sorting.
            metrics.ApplyTransform((devDept.Meshing.dense2D)geometry, first, second, -length, false, 2U, perEdge, edgePoints, edgeMetrics);
            if (!refiner.IsInitialMesh()) {
                for (column = 0U; column < edgePoints.cols(); column++) {
                    point = new System.Double[(System.Int32)dimension];
                    pointColumn = edgePoints.data_col(column);
                    ArrayFactory.CreateColumnVector(point, (System.Double)pointColumn);
                    if (acceptor.TrySolve(point, metric)) {
                        edgeMetrics.SetAt(column, (System.Double)metric);
                    }
                }
            }

            allPoints.push_back(edgePoints);
            allMetrics.MatchesVector(edgeMetrics);
        }

        this.SmoothVertices(refiner, allPoints, allMetrics, radius, 2);
        this.TrimCandidates((MeshEditor)refiner, allPoints, allMetrics, ref limit, seeds);
    }

    /// <summary>
    /// Compacts points and metrics in place, keeping only points that pass the neighborhood tests,
    /// in order, so earlier points win. Mode above 0 tests each point against points already kept;
    /// mode other than 1 tests against existing mesh vertices and, when the id pool is not empty,
    /// against the pool with factor 4.0 before restoring 1.5. So mode 1 checks candidates only,
    /// mode 0 the mesh only, and mode 2 both.
    /// </summary>
    protected void SmoothVertices(MeshRefiner refiner, devDept.Meshing.dense2D points, ElementSet metrics, System.Double radius, System.Int32 mode) {
        System.UInt32 kept;
        System.Boolean accepted;
        System.UInt32 index, dimension;
        NeighborSearcher searcher;
        System.Double[] point;
        Complex metric;
        CubeSearch grid;
        ElementSet currentMetrics = refiner.GetMetrics();
        Acceptor acceptor;
        CubeSearch pool;
        System.UInt32 pointCount = points.cols();
        acceptor = refiner.GetCurrentMesh();
        NearestLocator locator = refiner.GetNodeSet();
        pool = refiner.GetIdPool();
        dimension = System.Convert.ToUInt32(MeshConstants.DIM);
        grid = new CubeSearch(points, dimension);
        searcher = new NeighborSearcher(radius, 1.5, new SegmentMath(dimension));
        point = new System.Double[(System.Int32)dimension];
        metric = new Complex();
        accepted = true;
        if (mode > 0) {
            grid.SetBounds(refiner.SpanVectorA, refiner.SpanVectorB);
        }

        for (index = kept = 0U; index < pointCount; index++) {
            VectorKernels.CopyRange2(points.seg(index), point);
            metrics.ReadAt(index, metric);
            accepted = true;
            if (mode > 0) {
                accepted = searcher.TestNeighborhoodWith(point, metric, metrics, (NearestLocator)grid, acceptor);
            }

            if (accepted && mode != 1) {
                accepted = searcher.TestNeighborhoodWith(point, metric, currentMetrics, locator, acceptor);
                if (accepted && !pool.IsEmpty()) {
                    searcher.SetParameters(radius, 4.0);
                    accepted = searcher.TestNeighborhood(point, metric, currentMetrics, pool);
                    searcher.SetParameters(radius, 1.5);
                }
            }

            if (accepted) {
                // The copy happens before grid.Add so that the grid index points at the compacted
                // slot. For example, if the second of five points is rejected, the last three move
                // down one slot and kept ends at 4.
                if (kept < index) {
                    VectorKernels.copy_n(0U, point, points.data_col(kept), points, dimension);
                    metrics.SetAt(kept, (System.Double)metric);
                }

                if (mode > 0) {
                    grid.Add(kept);
                }

                kept++;
            }
        }

        points.resize(dimension, kept);
        metrics.Initialize(kept);
    }

    /// <summary>
    /// Adds up to min(limit, point count) vertices in order and stops at the first AddVertex that
    /// returns uint.MaxValue. The new vertex ids go into seeds, and a finite limit is reduced by
    /// how many were added.
    /// </summary>
    protected void TrimCandidates(MeshEditor editor, devDept.Meshing.dense2D points, ElementSet metrics, ref System.UInt32 limit, devDept.Meshing.dense1D_uint seeds) {
        System.UInt32 index, dimension;
        System.Double[] point;
        Complex metric;
        System.UInt32 vertex;
        System.UInt32 count = System.Math.Min(limit, points.cols());
        dimension = System.Convert.ToUInt32(MeshConstants.DIM);
        point = new System.Double[(System.Int32)dimension];
        metric = new Complex();
        seeds.clear();
        System.UInt32 invalid = uint.MaxValue;
        for (index = 0U; index < count; index++) {
            point = ArrayFactory.CreateColumnVector(points.data_col(index), (devDept.Meshing.dense1D)points, dimension);
            metrics.ReadAt(index, metric);
            vertex = editor.AddVertex(point, metric);
            if (vertex == invalid) {
                break;
            }

            System.UInt32 added = vertex;
            seeds.push_back(added);
        }

        if (limit < uint.MaxValue) {
            limit = limit - seeds.size();
        }
    }

    /// <summary>
    /// DIM is the length of each point column; NBR_NEW_NODES is how many candidates
    /// BuildTriangulation takes per face from the surface solver.
    /// </summary>
    protected enum MeshConstants : int {
        NBR_ELFE_NODES = 4,
        DIM = 3,
        NBR_NEW_NODES = 1
    }
}

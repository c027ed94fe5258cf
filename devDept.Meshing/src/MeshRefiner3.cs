/*
 * Shrinks a set of tetrahedra held in the workspace by taking elements out one at a time.
 * RefineMesh first removes duplicates from the element indices and marks them. It then lists every
 * face of a set element whose neighbour is missing or outside the set, as a face id element*4 +
 * local, in ranks. A score for each face goes at the same position in values. The loop prunes
 * faces scoring at or below tolerance, looks for an edge (only when layers is 2) or else a node,
 * and removes one element that touches it. UpdateActiveSet keeps indices, ranks, values and
 * scratch in step after each removal. The tracker marks set elements, except inside
 * FindCollapsibleNode, where it briefly marks nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Meshing;

/// <summary> Helper Class for Tetrahedon Contraction. </summary>
sealed class MeshRefiner3
{
    /// <summary> Tetrahedron specific constants. </summary>
    public enum MeshConstants
    {
        /// <summary> Dimension. </summary>
        DIM = 3,

        /// <summary> Number of nodes. </summary>
        NBR_NODES = 4,

        /// <summary> Number of boundaries. </summary>
        NBR_BOUNDARIES = 4,

        /// <summary> Number of edges. </summary>
        NBR_EDGES = 6
    }

    #region Fields

    /// <summary>
    /// Scratch set shared by FindCollapsibleEdge and CountDistinctEdges; every return path of both
    /// leaves it empty, so it carries nothing from one call to the next. Edge equality is whatever
    /// EdgeKey.EdgeComparer decides.
    /// </summary>
    HashSet<EdgeKey> edgeSet = new HashSet<EdgeKey>((IEqualityComparer<EdgeKey>)new EdgeKey.EdgeComparer(8));
    #endregion

    #region Methods
    /// <summary> Contract. </summary>
    ///
    /// <param name="workspace">    [in,out] The working sets. </param>
    /// <param name="geometry">     The coordinates. </param>
    /// <param name="topology">     The element nodes. </param>
    /// <param name="neighbours">   The element neighbours. </param>
    /// <param name="elements">     The elements. </param>
    /// <param name="evaluator">    The quality evaluator. </param>
    /// <param name="boundary">     The boundary faces. </param>
    /// <param name="layers">       The number of layers. </param>
    /// <param name="tracker">      [in,out] The marked elements. </param>
    /// <param name="convergence">  The start index source. </param>
    /// <param name="tolerance">    The quality tolerance. </param>
    public void RefineMesh(MeshWorkspace workspace, Geometry geometry, SparseColumnMatrix topology, SparseColumnMatrix neighbours, ElementSet elements, QualityEvaluator evaluator, FaceCollector boundary, uint layers, CapacityTracker tracker, ConvergenceTracker convergence, double tolerance)
    {
        uint selected;
        bool edgeMode, nodeMode;
        dense1D_uint indices;

        TetraNodeSet nodeSet = new TetraNodeSet();

        indices = workspace.GetIndices();

        // Node mode starts on, and edge mode starts on only for layers 2; the DIM test always
        // holds because DIM is 3. Once a mode turns off it stays off, since each flag is
        // reassigned only inside a branch that requires it to be on.
        nodeMode = true;
        edgeMode = layers == 2u && Convert.ToInt32(MeshConstants.DIM) == 3;

        // An empty set returns at once, with the tracker and workspace untouched.
        if (indices.empty())
        {
            return;
        }


        // The tracker is reset before marking so that afterwards it marks exactly this set's
        // elements, which CollectBoundaryFaces and every later step rely on.
        tracker.Reset();

        MarkUniqueIndices(indices, tracker);
        CollectBoundaryFaces(workspace, neighbours, tracker);
        ComputeFaceQualities(workspace, geometry, topology, elements, evaluator);

        if (layers > 0u && boundary.PrimaryFaceSet().Count != 0)
        {
            // The paired boundary faces are added only when layers is above 0 and the boundary's
            // primary face set is non-empty.
            AddBoundaryFacePairs(workspace, geometry, topology, neighbours, elements, evaluator, boundary, tracker);
        }


        // Each pass prunes first and then removes at most one element. The loop ends when nothing
        // was selected or the set has become empty.
        do
        {
            PruneByTolerance(workspace, geometry, topology, neighbours, elements, evaluator, tracker, tolerance);

            // selected stays uint.MaxValue when neither mode finds a target, and that ends the
            // loop.
            selected = uint.MaxValue;

            uint node;

            if (edgeMode)
            {
                EdgeKey edge = new EdgeKey();

                // Edge mode turns off for good the first time no edge is found, after which node
                // mode is tried.
                edgeMode = (this).FindCollapsibleEdge(workspace, topology, neighbours, boundary, tracker, ref edge, nodeSet);

                if (edgeMode)
                {
                    selected = SelectElementAtEdge(workspace, edge, geometry, topology, elements, evaluator, convergence);
                }
            }

            if (nodeMode && !edgeMode)
            {
                node = (this).FindCollapsibleNode(workspace, topology, tracker, nodeSet);

                // Only uint.MaxValue turns node mode off. A 0xfffffffe result leaves it on, and
                // that value is passed to SelectElementAtNode as the node.
                nodeMode = !(node == uint.MaxValue);

                if (nodeMode)
                {
                    selected = SelectElementAtNode(workspace, node, geometry, topology, elements, evaluator, convergence);
                }
            }

            // If a target was found but no element matched it, the workspace is reset and the loop
            // ends. Otherwise the chosen element is unmarked, and UpdateActiveSet drops it from
            // the set and lists its marked neighbours' faces toward it.
            if (edgeMode | nodeMode)
            {
                if (selected != uint.MaxValue)
                {
                    tracker.Unmark(selected);
                    UpdateActiveSet(workspace, geometry, topology, neighbours, elements, evaluator, tracker);
                }
                else
                {
                    workspace.Reset();
                }
            }

        } while (selected != uint.MaxValue && !indices.empty());

    }

    /// <summary>
    /// Repeatedly drops every element that owns a face whose value is not above tolerance. The
    /// workspace is updated after each sweep, because removals expose new faces with new values.
    /// Since the test is !(value &gt; tolerance), a NaN value also drops its element. Stops when a
    /// sweep removes nothing or no faces remain.
    /// </summary>
    private static void PruneByTolerance(MeshWorkspace workspace, Geometry geometry, SparseColumnMatrix topology, SparseColumnMatrix neighbours, ElementSet elements, QualityEvaluator evaluator, CapacityTracker tracker, double tolerance)
    {
        dense1D_uint ranks = workspace.GetRanks();

        uint rank, valueIndex;

        bool removed;

        dense1D values = workspace.GetValues();

        uint rankEnd;

        int nodeCount = Convert.ToInt32(MeshConstants.NBR_NODES);

        do
        {

            removed = false;

            rankEnd = ranks.end();

            rank = ranks.begin();
            valueIndex = values.begin();

            while (rank < rankEnd)
            {
                if (!(values.getAt(valueIndex) > tolerance))
                {
                    // A face id divided by 4 gives its owning element; face 30 belongs to element
                    // 7. An element with several failing faces is unmarked once per face, and the
                    // single update after the sweep handles them together.
                    uint element = Convert.ToUInt32(ranks.getAt(rank) / nodeCount);

                    tracker.Unmark(element);

                    removed = true;
                }

                rank++;
                valueIndex++;
            }

            if (removed)
            {
                UpdateActiveSet(workspace, geometry, topology, neighbours, elements, evaluator, tracker);
            }
        } while (removed && !ranks.empty());

    }

    /// <summary>
    /// Compacts indices in place, keeping the first occurrence of each value that was not already
    /// marked and marking it. With a freshly reset tracker, [5, 3, 5, 9] becomes [5, 3, 9]. The
    /// write position never passes the read position, and the resize trims whatever lies beyond the
    /// kept entries.
    /// </summary>
    private static void MarkUniqueIndices(dense1D_uint indices, CapacityTracker tracker)
    {
        uint read, write, value;

        uint first = indices.begin();
        uint last = indices.end();

        read = first;
        write = read;

        for (; read < last; read++)
        {
            value = indices.getAt(read);

            if (!tracker.IsMarked(value))
            {
                tracker.Mark(value);
                indices.insert(write, value);
                write++;
            }
        }

        indices.resize(write - first);
    }

    /// <summary>
    /// Brings the workspace in line with the tracker after elements are unmarked, in three passes.
    /// First ranks and values are compacted together, keeping the entries whose owning element is
    /// still marked, so the two lists stay index-aligned. Then scratch is compacted the same way.
    /// Last, indices is compacted, and each dropped element's marked neighbours get their face
    /// toward it added to ranks and values, unless that face id is already in scratch.
    /// </summary>
    private static void UpdateActiveSet(MeshWorkspace workspace, Geometry geometry, SparseColumnMatrix topology, SparseColumnMatrix neighbours, ElementSet elements, QualityEvaluator evaluator, CapacityTracker tracker)
    {
        uint rank, write, valueIndex;
        dense1D_uint indices = workspace.GetIndices(), ranks, scratch;
        ranks = workspace.GetRanks();
        dense1D values = workspace.GetValues();
        scratch = workspace.Scratch;

        uint indexEnd = indices.end(), indexWrite, rankEnd = ranks.end(), element, index, valueWrite, neighbour, nodeCount, column, neighbourColumn, faceIndex, current, local, key;

        index = indices.begin();
        rank = ranks.begin();
        valueIndex = values.begin();
        nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        write = rank;
        valueWrite = valueIndex;
        while (rank < rankEnd)
        {
            // The owning element of each face decides whether it stays: face 30 stays only while
            // element 7 is marked.
            element = ranks.getAt(rank) / nodeCount;
            if (tracker.IsMarked(element))
            {
                ranks.insert(write, ranks.getAt(rank));
                write++;

                values.insert(valueWrite, values.getAt(valueIndex));
                valueWrite++;
            }
            rank++;
            valueIndex++;
        }

        // Both lists are cut to their kept counts, which are equal because ranks and values
        // advance together.
        ranks.resize(write - ranks.begin());
        values.resize(valueWrite - values.begin());

        rank = write = scratch.begin();
        rankEnd = scratch.end();

        write = rank;
        while (rank < rankEnd)
        {
            element = scratch.getAt(rank) / nodeCount;
            if (tracker.IsMarked(element))
            {
                scratch.insert(write, scratch.getAt(rank));
                write++;
            }
            rank++;
        }
        scratch.resize(write - scratch.begin());

        indexWrite = index;

        for (; index < indexEnd; index++)
        {
            current = indices.getAt(index);
            element = current;
            if (tracker.IsMarked(element))
            {
                indices.insert(indexWrite, current);
                indexWrite++;
            }
            else
            {
                // Entry local of the dropped element's neighbour column is the element across its
                // face local; uint.MaxValue means there is none.
                column = neighbours.data_col(element);
                local = 0u;
                while (local < nodeCount)
                {
                    neighbour = neighbours.getAt(column);
                    if (neighbour != uint.MaxValue && tracker.IsMarked(neighbour))
                    {
                        neighbourColumn = neighbours.data_col(neighbour);
                        // position is where the dropped element appears in the neighbour's own
                        // list, which is the neighbour's local face touching it. The face id is
                        // neighbour*4 + position; for example, neighbour 12 with position 1 gives
                        // 49.
                        uint position = (uint)ArrayAlgorithms.FindFirstIndex2D((dense2D_uint)neighbours, Convert.ToInt32(neighbourColumn), Convert.ToInt32(neighbourColumn) + Convert.ToInt32(MeshConstants.NBR_NODES), current) - neighbourColumn;
                        faceIndex = neighbour * nodeCount + position;
                        key = faceIndex;
                        // Face ids already in scratch, the pairs added by AddBoundaryFacePairs,
                        // are not added again. A new face is scored with the same apex,
                        // workspace.ElementCount, that ComputeFaceQualities uses.
                        if (ArrayAlgorithms.FindFirstIndex(scratch, Convert.ToInt32(scratch.begin()), Convert.ToInt32(scratch.end()), key) == scratch.end())
                        {
                            double quality = EvaluateFaceQuality(geometry, topology, elements, evaluator, faceIndex, workspace.ElementCount);
                            key = faceIndex;
                            double value = quality;
                            ranks.push_back(key);
                            values.push_back(value);
                        }
                    }
                    local++;
                    column++;
                }
            }
        }

        // indices is resized only after the loop, because the loop still reads it by position
        // while writing kept entries at indexWrite.
        indices.resize(indexWrite - indices.begin());

    }

    /// <summary>
    /// Rebuilds ranks from empty and also clears scratch. Every face of a set element whose
    /// neighbour is uint.MaxValue or unmarked is listed as element*4 + local; for example, element
    /// 7's face with local index 2 is listed as 30.
    /// </summary>
    private static void CollectBoundaryFaces(MeshWorkspace workspace, SparseColumnMatrix neighbours, CapacityTracker tracker)
    {
        uint index, local;
        dense1D_uint indices = workspace.GetIndices();
        uint column;

        dense1D_uint ranks = workspace.GetRanks();
        dense1D_uint scratch = workspace.Scratch;

        uint element, neighbour, nodeCount;

        uint end = indices.end();

        nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        ranks.clear();
        scratch.clear();

        for (index = indices.begin(); index < end; index++)
        {
            element = indices.getAt(index);

            column = neighbours.data_col(element);

            uint faceBase = element * nodeCount;

            local = 0u;

            while (local < nodeCount)
            {
                // Entry local of the element's neighbour column lines up with local face local, so
                // the id below names the face shared with that neighbour.
                neighbour = neighbours.getAt(column);

                if (neighbour == uint.MaxValue || !tracker.IsMarked(neighbour))
                {
                    uint face = faceBase + local;

                    ranks.push_back(face);
                }

                local++;
                column++;
            }
        }
    }

    /// <summary>
    /// Sizes values to match ranks and writes each face's score at the same position, so values[i]
    /// belongs to ranks[i]. PruneByTolerance and UpdateActiveSet walk both lists in step on that
    /// basis.
    /// </summary>
    private static void ComputeFaceQualities(MeshWorkspace workspace, Geometry geometry, SparseColumnMatrix topology, ElementSet elements, QualityEvaluator evaluator)
    {
        dense1D_uint ranks = workspace.GetRanks();

        dense1D values = workspace.GetValues();

        uint rank, valueIndex;

        uint end = ranks.end();

        values.clear();
        values.resize(ranks.size());

        rank = ranks.begin();
        valueIndex = values.begin();

        while (rank < end)
        {
            uint face = ranks.getAt(rank);

            double quality = EvaluateFaceQuality(geometry, topology, elements, evaluator, face, workspace.ElementCount);

            values.insert(valueIndex, quality);
            rank++;
            valueIndex++;
        }

    }

    /// <summary>
    /// Splits the face id into element and local face, puts apex in slot 0 and the face's three
    /// nodes in slots 1..3 (CollectFaceNodesAcc starts at slot 1), then scores those four nodes. At
    /// every call site shown, apex is workspace.ElementCount.
    /// </summary>
    private static double EvaluateFaceQuality(Geometry geometry, SparseColumnMatrix topology, ElementSet elements, QualityEvaluator evaluator, uint face, uint apex)
    {

        uint nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        uint[] nodes = new uint[4];

        uint element = face / nodeCount;
        uint local = face % nodeCount;

        uint column = topology.data_col(element);

        uint first = apex;

        nodes[0] = first;

        TetraNodeSet.CollectFaceNodesAcc(local, column, topology, 1u, nodes);

        return EvaluateNodes(geometry, elements, evaluator, nodes);
    }

    private static double EvaluateNodes(Geometry geometry, ElementSet elements, QualityEvaluator evaluator, uint[] nodes)
    {
        // The four node ids are wrapped starting at position 0 and scored by
        // evaluator.EvaluateNorm against the geometry.
        TetraNodeSet nodeSet = new TetraNodeSet(0u, nodes);

        return evaluator.EvaluateNorm((dense2D)geometry, elements, nodeSet);
    }

    /// <summary>
    /// Finds pairs of set elements that share a face lying in the boundary's face set. For each
    /// pair it lists both sides' face ids in ranks and in scratch, and both sides' scores in
    /// values. Sets with fewer than two elements are skipped. nodes[0] holds the apex throughout,
    /// while slots 1..3 are rewritten for each face.
    /// </summary>
    private static void AddBoundaryFacePairs(MeshWorkspace workspace, Geometry geometry, SparseColumnMatrix topology, SparseColumnMatrix neighbours, ElementSet elements, QualityEvaluator evaluator, FaceCollector boundary, CapacityTracker tracker)
    {
        uint face, faceCount;
        uint[] nodes;
        uint neighbour, corner;
        dense1D_uint indices = workspace.GetIndices();
        uint[] onBoundary;
        uint element;
        double quality;
        Triangle triangle;
        uint nodeCount, index, neighbourColumn, otherColumn, opposite;
        double otherQuality;
        uint first, column, boundaryCount, second;

        dense1D_uint ranks = workspace.GetRanks();
        dense1D values = workspace.GetValues();
        dense1D_uint scratch = workspace.Scratch;

        uint end = indices.end();

        nodes = new uint[4];
        onBoundary = new uint[4];

        triangle = new Triangle();

        nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);
        faceCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        if (indices.size() < 2u)
        {
            return;
        }

        uint apex = workspace.ElementCount;

        nodes[0] = apex;

        for (index = indices.begin(); index < end; index++)
        {
            element = indices.getAt(index);

            column = topology.data_col(element);

            // onBoundary is cleared for each element, then set to 1 for every corner whose node
            // the boundary flags.
            ArrayFactory2.FillArray(onBoundary, 0u);

            for (corner = 0u; corner < nodeCount; corner++)
            {
                uint node = topology.getAt(column + corner);

                if (boundary.IsNodeFlagged(node))
                {
                    onBoundary[corner] = 1u;
                }
            }

            boundaryCount = VectorKernels2.SumUIntArray(onBoundary);

            // Only an element with at least three flagged corners can have a face whose three
            // corners are all flagged.
            if (boundaryCount >= nodeCount - 1u)
            {
                neighbourColumn = neighbours.data_col(element);

                for (face = 0u; face < faceCount; face++)
                {
                    neighbour = neighbours.getAt(neighbourColumn);
                    neighbourColumn++;

                    uint flag = onBoundary[face];

                    // Face f leaves out corner f, so boundaryCount - flag == 3 means all three of
                    // the face's corners are flagged. The test neighbour <= element lists each
                    // shared face once, from the higher-numbered side, and a uint.MaxValue entry
                    // fails it for any smaller element index.
                    if (neighbour <= element && boundaryCount - flag == nodeCount - 1u && tracker.IsMarked(neighbour))
                    {
                        triangle = new Triangle();

                        TetraNodeSet.CollectFaceNodesAcc(face, column, topology, 0u, triangle.GetIndices());
                        if (boundary.ContainsFace(triangle))
                        {
                            otherColumn = neighbours.data_col(neighbour);
                            first = element;
                            second = neighbour;
                            // opposite is where element sits in the neighbour's list, which is the
                            // neighbour's local face on the shared side.
                            opposite = Convert.ToUInt32(ArrayAlgorithms.FindFirstIndex2D((dense2D_uint)neighbours, Convert.ToInt32(otherColumn), Convert.ToInt32(otherColumn + faceCount), first) - otherColumn);
                            ranks.push_back(first * faceCount + face, second * faceCount + opposite);
                            scratch.push_back(first * faceCount + face, second * faceCount + opposite);

                            VectorKernels.copy_n(
                                0u,
                                triangle.GetIndices(),
                                1u,
                                nodes,
                                nodeCount - 1u
                            );

                            quality = EvaluateNodes(geometry, elements, evaluator, nodes);

                            // If this side scores 0, the pair gets (0, -0.0). If the neighbour
                            // side scores 0, this side is set to 0 as well, so scores 0.4 and 0.0
                            // become (0, 0). Otherwise both raw scores are kept.
                            otherQuality = -quality;

                            if (quality != 0d)
                            {
                                TetraNodeSet.CollectFaceNodesAcc(
                                    opposite,
                                    topology.data_col(neighbour),
                                    topology,
                                    1u,
                                    nodes
                                );

                                otherQuality = EvaluateNodes(geometry, elements, evaluator, nodes);

                                if (otherQuality == 0d)
                                {
                                    quality = 0d;
                                }
                            }

                            double firstValue = quality;
                            double secondValue = otherQuality;

                            // Both values are pushed after both face ids, so ranks and values stay
                            // aligned.
                            values.push_back(firstValue, secondValue);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Collects boundary edges that join two flagged corners and are shared by two faces of one set
    /// element whose neighbours across those faces are marked. Any edge lying on a face in ranks is
    /// then removed. Returns true with one remaining edge, chosen by
    /// ConnectivityBuilder.FindExtremeNodeIndex, and false when none is left. edge may be
    /// overwritten even when false is returned.
    /// </summary>
    private bool FindCollapsibleEdge(MeshWorkspace workspace, SparseColumnMatrix topology, SparseColumnMatrix neighbours, FaceCollector boundary, CapacityTracker tracker, ref EdgeKey edge, TetraNodeSet nodeSet)
    {
        uint face, corner, column, other;
        uint[] onBoundary;
        dense1D_uint indices = workspace.GetIndices();
        dense1D_uint ranks = workspace.GetRanks();

        uint element, boundaryCount, index, zero, rank, side, neighbourColumn;
        uint[] candidates;
        Triangle triangle;
        uint nodeCount, secondCorner;

        uint indexCount = indices.size();
        uint rankCount = ranks.size();

        uint indexEnd = indices.end();
        uint rankEnd = ranks.end();

        secondCorner = 0u;

        onBoundary = new uint[4];
        candidates = new uint[4];

        triangle = new Triangle();

        uint neighbour;
        uint cornerCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        // Gives up when ranks holds more than 4*indexCount - 4 faces; for example, 2 elements with
        // 5 faces gives 8 < 9.
        if (4u * indexCount < rankCount + 4u)
        {
            return false;
        }

        for (index = indices.begin(); index < indexEnd; index++)
        {
            element = indices.getAt(index);
            column = topology.data_col(element);

            zero = 0u;
            boundaryCount = 0u;
            ArrayFactory2.FillArray(onBoundary, zero);
            corner = 0u;

            for (; corner < cornerCount; corner++)
            {
                uint node = topology.getAt(column + corner);

                if (boundary.IsNodeFlagged(node))
                {
                    onBoundary[corner] = 1u;
                    boundaryCount++;
                }
            }

            // Fewer than two flagged corners cannot produce an edge between flagged corners.
            if (boundaryCount >= 2u)
            {
                zero = 0u;
                ArrayFactory2.FillArray(candidates, zero);
                neighbourColumn = neighbours.data_col(element);
                face = 0u;

                for (; face < nodeCount; face++)
                {
                    neighbour = neighbours.getAt(neighbourColumn);
                    neighbourColumn++;

                    uint flag = onBoundary[face];

                    // A face becomes a candidate when at least two of its three corners are
                    // flagged and the element across it is marked.
                    if (boundaryCount - flag >= 2u && tracker.IsMarked(neighbour))
                    {
                        candidates[face] = 1u;

                        for (other = 0u; other < face; other++)
                        {
                            if (candidates[other] != zero)
                            {
                                // For each earlier candidate face, ComputeOppositeEdge fills
                                // corner and secondCorner from the two face indices. The edge is
                                // kept only when both corners are flagged and the boundary lists
                                // it; repeats collapse in edgeSet.
                                TetraNodeSet.ComputeOppositeEdge(
                                    face,
                                    other,
                                    ref corner,
                                    ref secondCorner
                                );

                                uint secondFlag = onBoundary[secondCorner];

                                if (onBoundary[corner] + secondFlag >= 2)
                                {
                                    uint firstNode = topology.getAt(column + corner);
                                    uint secondNode = topology.getAt(column + secondCorner);

                                    edge = new EdgeKey(firstNode, secondNode);

                                    if (boundary.ContainsEdge(edge))
                                    {
                                        edgeSet.Add(edge);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every edge of every face in ranks is removed from the set, and the scan stops early once
        // nothing is left.
        for (rank = ranks.begin(); rank < rankEnd; rank++)
        {
            if (edgeSet.Count == 0)
            {
                return false;
            }

            uint faceIndex = ranks.getAt(rank);
            element = faceIndex / nodeCount;
            face = faceIndex % nodeCount;
            column = topology.data_col(element);

            triangle = new Triangle();

            TetraNodeSet.CollectFaceNodesAcc(face, column, topology, 0u, triangle.GetIndices());

            for (side = 0u; side < 3u; side++)
            {
                edgeSet.Remove(triangle.GetNeighbors(side));
            }
        }

        if (edgeSet.Count == 0)
        {
            return false;
        }

        // The chosen edge is copied out before edgeSet is cleared for the next call.
        edge = edgeSet.ElementAt(ConnectivityBuilder.FindExtremeNodeIndex(edgeSet));

        edgeSet.Clear();

        return true;
    }

    /// <summary>
    /// Returns uint.MaxValue when no node qualifies, and 0xfffffffe when a face-count or
    /// surface-count test fails. Otherwise it returns a node of a set element that no listed face
    /// touches. Whichever path is taken after the size checks, the tracker ends up marking the
    /// set's elements again.
    /// </summary>
    private uint FindCollapsibleNode(MeshWorkspace workspace, SparseColumnMatrix topology, CapacityTracker tracker, TetraNodeSet nodeSet)
    {
        dense1D_uint indices = workspace.GetIndices();

        uint faceCount, candidate, index;

        dense1D_uint ranks = workspace.GetRanks();

        uint elementCount, column, local, unmarked, node;

        dense1D values = workspace.GetValues();

        uint end = indices.end();

        elementCount = indices.size();
        faceCount = ranks.size();
        unmarked = 0u;

        candidate = uint.MaxValue;

        uint nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        // With 3 elements and 8 faces, 12 < 14, so uint.MaxValue is returned. With 4 elements and
        // 8 faces all three checks pass (16 ≥ 14, 13 ≥ 8, 10 ≥ 8) and 8 is even.
        if (4u * elementCount < faceCount + 6u)
        {
            return uint.MaxValue;
        }

        if (3u * elementCount + 1u < faceCount)
        {
            return 0xfffffffe;
        }

        if (2u * elementCount + 2u < faceCount)
        {
            return 0xfffffffe;
        }

        if ((faceCount & 1u) == 1u)
        {
            return 0xfffffffe;
        }

        // From here until the reset at the end, the tracker holds node marks, not element marks.
        tracker.Reset();

        unmarked = CountUnmarkedNodes(ranks, topology, tracker);

        double minValue;

        // 2·V = F + 4, and 2·E = 3·F further down, are the counts Euler's formula V - E + F = 2
        // gives for a closed triangle surface. Here V is the number of distinct face nodes and F
        // the number of listed faces; for example, 8 faces need 6 nodes and 12 edges.
        if (2u * unmarked == faceCount + 4u)
        {
            // Takes the first set element that holds a node no listed face touches; if it holds
            // several such nodes, the last one in its column wins.
            for (index = indices.begin(); index < end; index++)
            {

                uint element = indices.getAt(index);
                column = topology.data_col(element);

                local = 0u;
                while (local < nodeCount)
                {
                    node = topology.getAt(column);
                    if (!tracker.IsMarked(node))
                    {
                        candidate = node;
                    }
                    local++;
                    column++;
                }

                if (candidate != uint.MaxValue)
                {
                    break;
                }
            }
        }
        else
        {
            candidate = 0xfffffffe;
        }

        // Edges are counted only when no node was found and some face scores below 1e-10; a count
        // mismatch turns the result into 0xfffffffe.
        minValue = VectorKernels2.MinimumValueDense(values);

        if (candidate == uint.MaxValue && minValue < 1e-10)
        {
            uint edgeCount = (this).CountDistinctEdges(ranks, topology, nodeSet);

            if (2u * edgeCount != 3u * faceCount)
            {
                candidate = 0xfffffffe;
            }
        }

        // Every path past the size checks ends with Reset() and MarkRange over the element indices,
        // after the tracker has held node marks.
        tracker.Reset();

        tracker.MarkRange(indices.begin(), indices.end(), 0u, indices);

        return candidate;
    }

    /// <summary>
    /// Among the set elements containing node, returns the one with the most faces in ranks,
    /// breaking ties by the lower score; uint.MaxValue is returned when none contains it. Scores
    /// below 1e-12 in magnitude count as 0. Because bestFaces starts at 0 and bestQuality at 1, an
    /// element with no listed faces is taken only if it scores below 1.
    /// </summary>
    private static uint SelectElementAtNode(MeshWorkspace workspace, uint node, Geometry geometry, SparseColumnMatrix topology, ElementSet elements, QualityEvaluator evaluator, ConvergenceTracker convergence)
    {
        double quality;

        uint count, offset, bestFaces, faces;
        TetraNodeSet nodeSet;

        uint element, step;

        dense1D_uint indices = workspace.GetIndices();

        count = indices.size();

        nodeSet = new TetraNodeSet();

        offset = 0u;

        uint best = uint.MaxValue;

        bestFaces = 0u;

        quality = 1d;
        double bestQuality = 1d;

        if (count >= 2u)
        {
            // The walk starts at a position from convergence.NextBounded and wraps around. For
            // example, 5 elements from offset 3 visit positions 3, 4, 0, 1, 2, so an exact tie
            // goes to whichever element comes first from that start.
            offset = convergence.NextBounded(count);
        }

        step = 0u;

        while (step < count)
        {
            uint position = offset % count;

            element = indices[position];

            nodeSet = new TetraNodeSet(topology.data_col(element), (dense2D_uint)topology);

            if (nodeSet.ContainsNode(node))
            {
                faces = CountFacesOfElement(element, workspace.GetRanks());

                // Elements with fewer listed faces than the current best are skipped without being
                // scored.
                if (faces >= bestFaces)
                {
                    quality = evaluator.EvaluateNorm((dense2D)geometry, elements, nodeSet);

                    if (Math.Abs(quality) < 1e-12)
                    {
                        quality = 0d;
                    }

                    if (faces > bestFaces || faces == bestFaces && quality < bestQuality)
                    {
                        bestFaces = faces;
                        bestQuality = quality;
                        best = element;
                    }
                }
            }

            step++;
            offset++;
        }

        return best;
    }

    /// <summary>
    /// Makes the same choice as SelectElementAtNode, but tests whether each element contains edge
    /// instead of a node.
    /// </summary>
    private static uint SelectElementAtEdge(MeshWorkspace workspace, EdgeKey edge, Geometry geometry, SparseColumnMatrix topology, ElementSet elements, QualityEvaluator evaluator, ConvergenceTracker convergence)
    {
        double quality;

        uint count, offset, bestFaces, faces;
        TetraNodeSet nodeSet;

        uint element, step;

        dense1D_uint indices = workspace.GetIndices();

        count = indices.size();

        nodeSet = new TetraNodeSet();

        offset = 0u;

        uint best = uint.MaxValue;

        bestFaces = 0u;

        quality = 1d;
        double bestQuality = 1d;

        if (count >= 2u)
        {
            offset = convergence.NextBounded(count);
        }

        step = 0u;

        while (step < count)
        {
            uint position = offset % count;

            element = indices[position];

            nodeSet = new TetraNodeSet(topology.data_col(element), (dense2D_uint)topology);

            if (nodeSet.ContainsEdge(edge))
            {
                faces = CountFacesOfElement(element, workspace.GetRanks());

                if (faces >= bestFaces)
                {
                    quality = evaluator.EvaluateNorm((dense2D)geometry, elements, nodeSet);

                    if (Math.Abs(quality) < 1e-12)
                    {
                        quality = 0d;
                    }

                    if (faces > bestFaces || faces == bestFaces && quality < bestQuality)
                    {
                        bestFaces = faces;
                        bestQuality = quality;
                        best = element;
                    }
                }
            }

            step++;
            offset++;
        }

        return best;
    }

    /// <summary>
    /// Each face contributes its three corners other than its local index. A corner is counted,
    /// then passed to Mark, when the tracker check is false for it.
    /// </summary>
    private static uint CountUnmarkedNodes(dense1D_uint ranks, SparseColumnMatrix topology, CapacityTracker tracker)
    {
        uint index, local, column, count;

        uint nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        uint node;

        uint cornerCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        uint end = ranks.end();

        // The result counts only nodes not yet marked, so it equals the number of distinct corners
        // only if the tracker was reset first, as FindCollapsibleNode does. The marks remain set
        // after return.
        count = 0u;

        for (index = ranks.begin(); index < end; index++)
        {
            uint face = ranks.getAt(index);

            uint element = face / nodeCount;
            uint opposite = face % nodeCount;

            column = topology.data_col(element);

            local = 0u;

            while (local < cornerCount)
            {
                node = topology.getAt(column);

                if (local != opposite && !tracker.IsMarked(node))
                {
                    tracker.Mark(node);
                    count++;
                }

                local++;
                column++;
            }
        }

        return count;
    }

    /// <summary>
    /// A linear scan over ranks that counts face ids owned by element; the result can be 0.
    /// </summary>
    private static uint CountFacesOfElement(uint element, dense1D_uint ranks)
    {
        uint end = ranks.end();

        uint count = 0u;

        uint nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        for (uint index = ranks.begin(); index < end; index++)
        {
            if (ranks.getAt(index) / nodeCount == element)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Adds the three edges of every listed face to edgeSet and returns the set size, so an edge
    /// shared by two faces counts once; for a closed surface of 8 triangles the result is 12.
    /// edgeSet is cleared before returning.
    /// </summary>
    private uint CountDistinctEdges(dense1D_uint ranks, SparseColumnMatrix topology, TetraNodeSet nodeSet)
    {
        uint index, side;
        Triangle triangle;

        uint nodeCount;

        uint end = ranks.end();

        triangle = new Triangle();

        nodeCount = Convert.ToUInt32(MeshConstants.NBR_NODES);

        for (index = ranks.begin(); index < end; index++)
        {
            uint face = ranks.getAt(index);
            uint column;

            uint element = face / nodeCount;
            uint local = face % nodeCount;

            column = topology.data_col(element);

            triangle = new Triangle();

            TetraNodeSet.CollectFaceNodesAcc(
                local,
                column,
                topology,
                0u,
                triangle.GetIndices()
            );

            for (side = 0u; side < 3u; side++)
            {
                edgeSet.Add(triangle.GetNeighbors(side));
            }
        }

        uint count = Convert.ToUInt32(edgeSet.Count);
        edgeSet.Clear();

        return count;
    }
    #endregion
}

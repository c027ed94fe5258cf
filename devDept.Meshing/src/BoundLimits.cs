/*
 * Picks the best way to fill a shell of at most six nodes with tetrahedra, trying the precomputed
 * triangulations from ShellTriangulations and joining every shell face to both firstNode and
 * secondNode. Mesh starts MeshCore with a fresh skip set and a plain NodeMarks. MeshCore walks the
 * candidate indices and has BuildElementNodes expand each one into tetrahedra and new edges. It
 * scores each candidate through StepControl and CostModel and keeps the winner. Every output
 * buffer is twice as wide as needed: the candidate being built goes in the second half and each
 * winner is copied to the first half. The caller's BitArray records rejected candidates across
 * calls, and MeshGeneric runs the same search.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using devDept.Meshing;

internal sealed class BoundLimits
{
    /// <summary>
    /// SOLID_NODES is the row count of every element column, four vertices per tetrahedron.
    /// MAX_SHELL is the largest shell size MeshCore accepts; larger shells produce empty output.
    /// </summary>
    public enum ShellLimits
    {
        SOLID_NODES = 4,
        MAX_SHELL = 6
    }

    /// <summary>
    /// NodeMarks decides through ContainsEdge which candidate edges MeshCore counts as marked.
    /// Marked edges raise a candidate's priority and skip the edge quality check.
    /// </summary>
    internal class NodeMarks
    {
        public NodeMarks()
        {
        }

        /// <summary>A plain set of marks holds no edges; MeshBase keeps the real edge set.</summary>
        public virtual bool ContainsEdge(EdgeKey edge)
        {
            return false;
        }
    }

    public BoundLimits()
    {
    }

    /// <summary>
    /// Returns 6, the MAX_SHELL limit above which MeshCore returns with empty output.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint MaxShellCount() => Convert.ToUInt32(ShellLimits.MAX_SHELL);

    /// <summary>
    /// The count from CountTriangulations is the number of candidate indices MeshCore tries,
    /// counting up from 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint CountNodes(uint count) => ShellTriangulations.CountTriangulations(count);
    /// <summary>
    /// Two element columns per triangle, one tetrahedron toward each apex. MeshCore uses this as
    /// the width of each half of its element and quality buffers.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint EdgeStride(uint count) => 2 * ShellTriangulations.TriangleCount(count);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint NodeStride(uint count) => 2 * ShellTriangulations.NodeCount(count);
    /// <summary>
    /// Number of edge columns reserved in each half of MeshCore's edge buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint LayerCount(uint count) => ShellTriangulations.InnerEdgeCount(count);

    /// <summary>
    /// Starts with no skipped candidates and no marked edges. The 32-bit set limits candidate
    /// indices to below 32.
    /// </summary>
    public void Mesh(uint firstNode, uint secondNode, dense1D_uint shell, StepControl control, CostModel cost, ref uint bestIndex, dense2D_uint elements, dense2D_uint edges, dense1D qualities, ref double bestQuality)
    {
        var skipped = new BitArray(32);
        var marks = new NodeMarks();

        // On entry bestQuality is the threshold that every element quality of a candidate must
        // exceed. On return it holds the winning score, or 0 with bestIndex at uint.MaxValue when
        // no candidate wins.
        MeshCore(firstNode, secondNode, shell, control, cost, skipped, marks, ref bestIndex, elements, edges, qualities, ref bestQuality);
    }

    public void MeshCore(uint firstNode, uint secondNode, dense1D_uint shell, StepControl control, CostModel model, BitArray skipped, NodeMarks marks, ref uint bestIndex, dense2D_uint elements, dense2D_uint edges, dense1D qualities, ref double bestQuality)
    {
        // threshold keeps the caller's bestQuality before it is reset below, so an earlier best
        // score can be passed in to reject weaker candidates early.
        double threshold = bestQuality, edgeQuality, elementQuality, value;
        var shellSize = shell.size();
        var nodeCount = CountNodes(shellSize);
        uint edgeStride = EdgeStride(shellSize), layerCount = LayerCount(shellSize);
        uint innerCount = 0, outerCount = 0, edgeCount = 0;
        uint edgeColumn, elementColumn;
        uint bestMarked = 0, bestElementCount = 0, bestEdgeCount = 0;

        var candidateElements = new dense2D_uint();
        var candidateEdges = new dense2D_uint();

        const uint invalid = uint.MaxValue;
        var solidNodes = Convert.ToUInt32(ShellLimits.SOLID_NODES);

        // The outputs are reset first, so every early return leaves empty matrices, a zero score
        // and bestIndex at uint.MaxValue. This includes the oversized-shell case.
        bestIndex = invalid;
        elements.clear();
        edges.clear();
        qualities.clear();
        bestQuality = default(double);

        if (shellSize > Convert.ToUInt32(ShellLimits.MAX_SHELL))
        {
            return;
        }

        // The second half of each buffer is scratch for the current candidate. The first half
        // holds the best candidate so far and is all that remains after the final resize.
        qualities.resize(2 * edgeStride, default(double));

        elements.resize(solidNodes, 2 * edgeStride, invalid);
        // candidateElements and candidateEdges view the second halves, from column edgeStride and
        // layerCount on. The copy_n calls below read the candidate back from those same halves.
        candidateElements.shallow_copy(elements.sub_matrix(0, edgeStride, solidNodes, edgeStride));

        edges.resize(2, 2 * layerCount, invalid);
        candidateEdges.shallow_copy(edges.sub_matrix(0, layerCount, 2, layerCount));

        for (uint index = 0; index < nodeCount; index++)
        {
            // Indices already flagged in skipped are not rebuilt, whether an earlier call with the
            // same BitArray flagged them or this one did.
            if (skipped.Get((int)index) == false)
            {
                // A failed triangulation lookup ends the whole search, not just this index.
                // Candidates already accepted are kept.
                if (BuildElementNodes(firstNode, secondNode, shell, index, ref innerCount, ref outerCount, ref edgeCount, candidateElements, candidateEdges) == false)
                {
                    break;
                }

                // Two tetrahedra per face, one per apex: for example, 2 inner and 2 outer faces
                // give 8 elements.
                uint elementCount = 2 * (innerCount + outerCount), marked = 0;
                edgeQuality = 1.0;
                elementQuality = edgeQuality;
                // Edges found in marks are only counted. The other edges lower edgeQuality from
                // its starting 1.0 through GetSecondaryValue, but only while control.IsBelowOne()
                // holds; otherwise edge quality stays 1.0.
                for (uint edge = 0; edge < edgeCount; edge++)
                {
                    edgeColumn = candidateEdges.data_col(edge);
                    var edgeStart = candidateEdges.getAt(edgeColumn);
                    var edgeEnd = candidateEdges.getAt(edgeColumn + 1);

                    var edgeKey = new EdgeKey(edgeStart, edgeEnd);

                    if (marks.ContainsEdge(edgeKey))
                    {
                        marked++;
                    }
                    else
                    {
                        if (control.IsBelowOne())
                        {
                            value = control.GetSecondaryValue(edgeKey, true);
                            edgeQuality = Math.Min(edgeQuality, value);
                        }
                    }
                }

                // A candidate with fewer marked edges than the current best is never evaluated,
                // and its skipped bit is left unchanged.
                if (marked >= bestMarked)
                {
                    bool valid = true;

                    // The loop stops at the first tetrahedron that brings the running minimum to
                    // or below threshold. With zero elements the candidate stays valid with
                    // elementQuality 1.0.
                    for (uint element = 0; element < elementCount && valid; element++)
                    {
                        elementColumn = candidateElements.data_col(element);
                        var vertex0 = candidateElements.getAt(elementColumn);
                        var vertex1 = candidateElements.getAt(elementColumn + 1);
                        var vertex2 = candidateElements.getAt(elementColumn + 2);
                        var vertex3 = candidateElements.getAt(elementColumn + 3);

                        var tetra = new TetraNodeSet
                            (vertex0, vertex1, vertex2, vertex3);
                        var quality = control.GetPrimaryValue(tetra);
                        // Each element's quality goes into the scratch half at edgeStride +
                        // element, so it is kept only if this candidate wins.
                        qualities.insert(edgeStride + element, quality);

                        value = control.GetPrimaryValue(tetra);
                        elementQuality = Math.Min(elementQuality, value);

                        valid = elementQuality > threshold;
                    }

                    // The rejection is recorded in the caller's BitArray, so later calls that
                    // share it skip this index. A valid candidate clears its bit.
                    skipped.Set((int)index, !valid);

                    if (valid)
                    {
                        value = control.Blend(edgeQuality, elementQuality);
                        value *= model.Score(candidateElements);

                        // A candidate wins if its score beats the best by more than 1e-12, or if
                        // it has any positive score and more marked edges. For example, a best of
                        // 0.5 with 1 marked edge loses to 0.3 with 2 marked, but not to 0.3 with 1
                        // marked.
                        if (value > (bestQuality + 1e-12)
                            || ((value > 1e-12)
                            && marked > bestMarked))
                        {
                            bestIndex = index;
                            bestQuality = value;

                            // These copies move the scratch halves of qualities, elements and
                            // edges into the front halves, so the winner survives when later
                            // candidates overwrite the scratch.
                            VectorKernels.copy_n(qualities.begin() + edgeStride,
                                                 qualities, qualities.begin(),
                                                 qualities,
                                                 Convert.ToUInt32(edgeStride));

                            VectorKernels.copy_n(elements.begin() + solidNodes * Convert.ToUInt32(edgeStride),
                                                 elements, elements.begin(),
                                                 elements,
                                                 solidNodes * Convert.ToUInt32(edgeStride));

                            VectorKernels.copy_n(edges.begin() + 2 * layerCount,
                                                 edges, edges.begin(),
                                                 edges,
                                                 2 * layerCount);

                            bestElementCount = elementCount;
                            bestEdgeCount = edgeCount;
                            bestMarked = marked;
                        }
                    }
                }
            }
        }

        // Trimming to the winner's counts drops the scratch half and any unused columns. With no
        // winner, all three outputs become empty.
        elements.resize(solidNodes, bestElementCount);
        edges.resize(2, bestEdgeCount);
        qualities.resize(Convert.ToUInt32(bestElementCount));
    }
    
    /// <summary>
    /// Same search as MeshCore, but scores with cost directly instead of casting it to CostModel.
    /// </summary>
    public void MeshGeneric<T>(uint firstNode, uint secondNode, dense1D_uint shell, StepControl control, CostModel cost, BitArray skipped, NodeMarks marks, ref uint bestIndex, dense2D_uint elements, dense2D_uint edges, dense1D qualities, ref double bestQuality)
        where T : new()
    {
        // The steps match MeshCore: the incoming bestQuality is the threshold, and each output
        // keeps the best candidate in its first half and the candidate being built in its second
        // half.
        double threshold = bestQuality, edgeQuality, elementQuality, value;
        var shellSize = shell.size();
        var nodeCount = CountNodes(shellSize);
        uint edgeStride = EdgeStride(shellSize), layerCount = LayerCount(shellSize);
        uint innerCount = 0, outerCount = 0, edgeCount = 0;
        uint edgeColumn, elementColumn;
        uint bestMarked = 0, bestElementCount = 0, bestEdgeCount = 0;

        var candidateElements = new dense2D_uint();
        var candidateEdges = new dense2D_uint();

        const uint invalid = uint.MaxValue;
        var solidNodes = Convert.ToUInt32(ShellLimits.SOLID_NODES);

        bestIndex = invalid;
        elements.clear();
        edges.clear();
        qualities.clear();
        bestQuality = default(double);

        if (shellSize > Convert.ToUInt32(ShellLimits.MAX_SHELL))
        {
            return;
        }

        qualities.resize(2 * edgeStride, default(double));

        elements.resize(solidNodes, 2 * edgeStride, invalid);
        candidateElements.shallow_copy(elements.sub_matrix(0, edgeStride, solidNodes, edgeStride));

        edges.resize(2, 2 * layerCount, invalid);
        candidateEdges.shallow_copy(edges.sub_matrix(0, layerCount, 2, layerCount));

        for (uint index = 0; index < nodeCount; index++)
        {
            if (skipped.Get((int)index) == false)
            {
                // As in MeshCore, a failed lookup stops the search but keeps the best candidate
                // found so far.
                if (BuildElementNodes(firstNode, secondNode, shell, index, ref innerCount, ref outerCount, ref edgeCount, candidateElements, candidateEdges) == false)
                {
                    break;
                }

                uint elementCount = 2 * (innerCount + outerCount), marked = 0;
                edgeQuality = 1.0;
                elementQuality = edgeQuality;
                for (uint edge = 0; edge < edgeCount; edge++)
                {
                    edgeColumn = candidateEdges.data_col(edge);
                    var edgeStart = candidateEdges.getAt(edgeColumn);
                    var edgeEnd = candidateEdges.getAt(edgeColumn + 1);

                    var edgeKey = new EdgeKey(edgeStart, edgeEnd);

                    if (marks.ContainsEdge(edgeKey))
                    {
                        marked++;
                    }
                    else
                    {
                        if (control.IsBelowOne())
                        {
                            value = control.GetSecondaryValue(edgeKey, true);
                            edgeQuality = Math.Min(edgeQuality, value);
                        }
                    }
                }

                // Candidates with fewer marked edges than the best are neither scored nor flagged
                // in skipped.
                if (marked >= bestMarked)
                {
                    bool valid = true;

                    for (uint element = 0; element < elementCount && valid; element++)
                    {
                        elementColumn = candidateElements.data_col(element);
                        var vertex0 = candidateElements.getAt(elementColumn);
                        var vertex1 = candidateElements.getAt(elementColumn + 1);
                        var vertex2 = candidateElements.getAt(elementColumn + 2);
                        var vertex3 = candidateElements.getAt(elementColumn + 3);

                        var tetra = new TetraNodeSet
                            (vertex0, vertex1, vertex2, vertex3);
                        var quality = control.GetPrimaryValue(tetra);
                        qualities.insert(edgeStride + element, quality);

                        value = control.GetPrimaryValue(tetra);
                        elementQuality = Math.Min(elementQuality, value);

                        valid = elementQuality > threshold;
                    }

                    skipped.Set((int)index, !valid);

                    if (valid)
                    {
                        value = control.Blend(edgeQuality, elementQuality);
                        // The blended edge and element quality is weighted by cost.Score over the
                        // candidate's elements before the comparison with the best.
                        value *= cost.Score(candidateElements);

                        if (value > (bestQuality + 1e-12)
                            || ((value > 1e-12)
                            && marked > bestMarked))
                        {
                            bestIndex = index;
                            bestQuality = value;

                            VectorKernels.copy_n(qualities.begin() + edgeStride,
                                                 qualities, qualities.begin(),
                                                 qualities,
                                                 Convert.ToUInt32(edgeStride));

                            VectorKernels.copy_n(elements.begin() + solidNodes * Convert.ToUInt32(edgeStride),
                                                 elements, elements.begin(),
                                                 elements,
                                                 solidNodes * Convert.ToUInt32(edgeStride));

                            VectorKernels.copy_n(edges.begin() + 2 * layerCount,
                                                 edges, edges.begin(),
                                                 edges,
                                                 2 * layerCount);

                            bestElementCount = elementCount;
                            bestEdgeCount = edgeCount;
                            bestMarked = marked;
                        }
                    }
                }
            }
        }

        // With no accepted candidate, all three outputs end empty and bestIndex stays
        // uint.MaxValue.
        elements.resize(solidNodes, bestElementCount);
        edges.resize(2, bestEdgeCount);
        qualities.resize(Convert.ToUInt32(bestElementCount));
    }

    /// <summary>
    /// Fills elements with two tetrahedra per face and edges with the new edges, mapping local
    /// indices through shell. Returns false, with both matrices cleared, when GetTriangulation fails.
    /// </summary>
    public bool BuildElementNodes(uint firstNode, uint secondNode, dense1D_uint shell, uint index, ref uint innerCount, ref uint outerCount, ref uint edgeCount, dense2D_uint elements, dense2D_uint edges)
    {
        var shellSize     = shell.size();
        var start         = shell.begin();
        // GetTriangulation fills tableau with face slots starting at nombre and tableauAretes with
        // edge endpoint pairs starting at numelems. Both hold indices relative to the start of
        // shell.
        var tableau       = new int[256];
        var nombre        = default(int);
        var tableauAretes = new int[256];
        var numelems      = default(int);
        uint position, node, local, stride, total, invalid;

        local      = 0;
        invalid    = uint.MaxValue;
        stride     = Convert.ToUInt32(ShellLimits.SOLID_NODES);

        elements.clear();
        edges.clear();

        if (ShellTriangulations.GetTriangulation(shellSize,
                   index,
                   ref tableau,
                   ref nombre,
                   ref tableauAretes,
                   ref numelems, 
                   ref innerCount,
                   ref outerCount, 
                   ref edgeCount) == false)
        {
            return false;
        }

        total = innerCount + outerCount;

        // Each face gets two adjacent four-row columns, pre-filled with uint.MaxValue.
        elements.resize(stride, 2 * total, invalid);
        edges.resize(2, edgeCount);

        position = elements.data();

        for (uint k = 0; k < total; k++)
        {
            node = 0;

            // Each face takes a fixed slot of ELFE_NBR_NODES entries. A -1 entry, which the
            // unchecked cast turns into uint.MaxValue, ends the face early and leaves node at the
            // number of face nodes read.
            for (; node < Convert.ToInt32(ShellTriangulations.FaceSize.ELFE_NBR_NODES); node++)
            {
                local = unchecked((uint)tableau[nombre + node]);

                if (local == invalid)
                {
                    break;
                }

                // Every face node is written to both the lower column and the upper column one
                // stride later.
                elements[position + node]          = shell.getAt(start + local);
                elements[position + node + stride] = shell.getAt(start + local);
            }

            // isTriangle holds when the face-size constant is 3 or when the face ended after three
            // nodes.
            var isTriangle = ((Convert.ToInt32(ShellTriangulations.FaceSize.ELFE_NBR_NODES) == 3) || (node == 3));

            var lowerApex = firstNode;
            // The apex goes in the row just after the face nodes.
            elements[position + node] = lowerApex;

            // Exactly one of the two columns gets rows 0 and 2 swapped, so the shared face appears
            // with opposite winding. For a triangle with local nodes a, b, c, the lower column
            // becomes a, b, c, firstNode and the upper one c, b, a, secondNode.
            if (!isTriangle)
            {
                var swapFirst = elements.getAt(position);
                var swapSecond = elements.getAt(position + 2);
                elements[position] = swapSecond;
                elements[position + 2] = swapFirst;
            }

            position += stride;

            var upperApex = secondNode;
            elements[position + node] = upperApex;

            if (isTriangle)
            {
                var swapFirst = elements.getAt(position);
                var swapSecond = elements.getAt(position + 2);
                elements[position] = swapSecond;
                elements[position + 2] = swapFirst;
            }

            position += stride;
            // nombre advances by the full slot width even when a face ended early, so the next
            // face starts at its own slot.
            nombre += Convert.ToInt32(ShellTriangulations.FaceSize.ELFE_NBR_NODES);
        }

        var edgePosition = edges.data();

        // tableauAretes is read sequentially, two local indices per edge, starting from where
        // GetTriangulation left numelems.
        for (uint k = 0; k < edgeCount; k++)
        {
            for (node = 0; node < 2; node++)
            {
                local = Convert.ToUInt32(tableauAretes[numelems]);
                numelems++;

                // Each local index is offset by shell.begin() and mapped to a node id, the same
                // way as the face nodes.
                edges[edgePosition] = shell.getAt(start + local);
                edgePosition++;
            }
        }

        return true;
    }
}

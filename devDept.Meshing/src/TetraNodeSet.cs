/*
 * Stores the four node numbers of one tetrahedron and provides static helpers that work on any
 * four consecutive node numbers found at a start offset in arrays, dense containers or sparse
 * matrices. Local face i always omits local node i, and local edges 0–5 are decoded by
 * GetOtherTwo; the FaceIndexFrom… family maps a node pair back to that same edge number.
 * FaceNodeTable and GetFaceVertices list each face's nodes, in opposite cyclic order. The
 * geometric helpers build a 3×3 matrix of node-minus-node-3 differences, then take its determinant
 * as a signed measure or pass it to ComputeCosineMeasure for a shape measure in [-1, 1]. When that
 * measure is near zero, they retry with relabeled orderings. Barycentric solving, a
 * center-stepping routine and a walk around an edge through neighbouring elements build on the
 * same local numbering.
 */
using System;
using devDept.Meshing;

/// <summary>
/// An instance holds one tetrahedron in indices: four node numbers whose array position is the
/// local node number 0–3. Most instance members forward to a static helper with start 0 over that
/// array.
/// </summary>
internal sealed class TetraNodeSet : TetraElementBase
{
    /// <summary>
    /// Fixed counts for a tetrahedron. The code uses NBR_BOUNDARIES (4) as the loop bound over
    /// local nodes and NBR_EDGES (6) as the bound for valid edge numbers. Convert.ToUInt32 on a
    /// member returns its underlying integer value.
    /// </summary>
    public enum ElementCounts
    {
        NBR_BOUNDARIES = 4,
        NBR_FACES      = 4,
        NBR_EDGES      = 6,
        NBR_EX_EDGES   = 6,
        NBR_NODES      = 4
    }

    public TetraNodeSet()
    {
        this.indices = new uint[4];
    }

    /// <summary>
    /// Every slot gets the same node; for example, node 7 gives {7, 7, 7, 7}.
    /// </summary>
    public TetraNodeSet(uint node)
    {
        uint value = node;
        this.indices = new uint[] { value, value, value, value };
    }

    /// <summary>
    /// Argument order becomes local order 0–3, which fixes the sign of the determinant-based
    /// measures.
    /// </summary>
    public TetraNodeSet(uint first, uint second, uint third, uint fourth)
    {
        uint node0 = first;
        uint node1 = second;
        uint node2 = third;
        uint node3 = fourth;
        this.indices = new uint[] { node0, node1, node2, node3 };
    }

    /// <summary>
    /// The first edge's two nodes land in slots 0 and 1, and the second edge's two nodes in slots 2
    /// and 3.
    /// </summary>
    public TetraNodeSet(EdgeKey firstEdge, EdgeKey secondEdge)
    {
        this.indices = new uint[4];
        VectorKernels.CopyPair(0u, firstEdge.GetIndices(), 0u, this.indices);
        VectorKernels.CopyPair(0u, secondEdge.GetIndices(), 2u, this.indices);
    }

    /// <summary>
    /// The face's three nodes fill slots 0–2 and apex goes to slot 3, the node that every Jacobian
    /// helper subtracts from the others.
    /// </summary>
    public TetraNodeSet(Triangle face, uint apex)
    {
        this.indices = new uint[4];
        VectorKernels.CopyTriple(0u, face.GetIndices(), 0u, this.indices);
        this.indices[3] = apex;
    }

    /// <summary>
    /// Takes four consecutive values of source, beginning at offset.
    /// </summary>
    public TetraNodeSet(uint offset, dense1D_uint source)
    {
        this.indices = ArrayFactory2.ExtractArray(offset, source, 4u);
    }

    /// <summary>
    /// Copies four values starting at offset into a fresh array, so later changes to source do not
    /// reach this set.
    /// </summary>
    public TetraNodeSet(uint offset, dense2D_uint source)
    {
        this.indices = new uint[4];
        VectorKernels.copy_n(offset, source, 0u, this.indices, (uint)this.indices.Length);
    }

    public TetraNodeSet(uint offset, uint[] source)
    {
        this.indices = new uint[4];
        VectorKernels.copy_n(offset, source, 0u, this.indices, (uint)this.indices.Length);
    }

    /// <summary>
    /// This member and the four after it return 4, with no other input.
    /// </summary>
    public uint NodeCapacity() => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    public uint VertexCapacity() => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    public static uint BoundaryCount() => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    public static uint BoundaryTotal() => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    public static uint BoundarySlots() => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    /// <summary>
    /// Only the array's own bounds check applies: index outside 0–3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public uint GetNode(uint index) => this.indices[index];

    public void SetNode(uint index, uint node)
    {
        uint value = node;
        this.indices[index] = value;
    }

    /// <summary>
    /// Returns the local position of node, or uint.MaxValue when node is absent.
    /// </summary>
    public uint IndexOfNode(uint node) => TetraNodeSet.IndexOfValue(node, 0u, this.indices);

    /// <summary>
    /// Copies the two nodes of local edge edge (0–5) into output at offset and returns offset + 2.
    /// </summary>
    public uint MapFaceNodes(uint edge, uint offset, uint[] output) => TetraNodeSet.CopyEdgeNodes(edge, 0u, this.indices, offset, output);

    /// <summary>
    /// Writes the edge's two nodes into the array target.GetIndices() returns, starting at position
    /// 0.
    /// </summary>
    public void LoadFromEdge(uint edge, EdgeKey target) => TetraNodeSet.CopyEdgeNodes(edge, 0u, this.indices, 0u, target.GetIndices());

    /// <summary>
    /// True only when both edge nodes occur here at different positions, because only then does the
    /// edge lookup yield a number below 6.
    /// </summary>
    public bool ContainsEdge(EdgeKey edge) => TetraNodeSet.IsEdgeInArray(edge, 0u, this.indices);

    /// <summary>
    /// RemapFace, ReadFaceLocal, LoadFromFace and StoreFace all read face face through
    /// FaceNodeTable; the first two return offset + 3.
    /// </summary>
    public uint RemapFace(uint face, uint offset, uint[] output) => TetraNodeSet.CollectFaceNodesArr(face, 0u, this.indices, offset, output);

    public uint ReadFaceLocal(uint face, uint offset, uint[] output) => TetraNodeSet.CollectFaceNodesArr(face, 0u, this.indices, offset, output);

    public void LoadFromFace(uint face, Triangle target) => TetraNodeSet.CollectFaceNodesArr(face, 0u, this.indices, 0u, target.GetIndices());

    public void StoreFace(uint face, Triangle target) => TetraNodeSet.CollectFaceNodesArr(face, 0u, this.indices, 0u, target.GetIndices());

    /// <summary>
    /// Determinant of the differences from node 3, which is six times the signed volume; it is
    /// positive or negative depending on node order.
    /// </summary>
    public double ComputeShapeMeasure(matrix_fixed points) => TetraNodeSet.TetraVolumeFixed(points, 0u, this.indices);

    public bool ContainsNode(uint node) => TetraNodeSet.ContainsAnyNode(node, 0u, this.indices);

    /// <summary>
    /// Compares value against the four entries from start; repeated node numbers in the set do not
    /// affect the answer.
    /// </summary>
    public static bool ContainsValueIn(uint value, uint start, dense2D_uint nodes)
    {
        uint node0 = nodes[start];
        uint node1 = nodes[start + 1u];
        uint node2 = nodes[start + 2u];
        uint node3 = nodes[start + 3u];
        return value == node0 || value == node1 || value == node2 || value == node3;
    }

    public static bool ContainsAnyNode(uint value, uint start, uint[] nodes)
    {
        uint node0 = nodes[(int)start];
        uint node1 = nodes[(int)start + 1];
        uint node2 = nodes[(int)start + 2];
        uint node3 = nodes[(int)start + 3];
        return value == node0 || value == node1 || value == node2 || value == node3;
    }

    /// <summary>
    /// Both evaluators return the MinimumCosine shape measure, whose sign follows the orientation
    /// of the node order.
    /// </summary>
    public double EvaluateDense(dense2D points) => TetraNodeSet.MinimumCosine(points, 0u, this.indices);

    public double EvaluateFixed(matrix_fixed points) => TetraNodeSet.MinimumCosineFixed(points, 0u, this.indices);

    public double UnitMeasure(dense2D points) => 1.0;

    /// <summary>
    /// Routes the base-class angle query to the dense shape measure.
    /// </summary>
    public override double ComputeAngle(dense2D points) => EvaluateDense(points);

    public static double ToleranceFactor() => 0.2;

    public static double SqrtTwoThirds() => 0.8164965809277261;

    /// <summary>
    /// Cubes length and multiplies by a fixed factor; for example, length 2 gives 8 times that
    /// factor.
    /// </summary>
    public static double ScaleCubeByRootHalf(double length) => length * length * length * 0.7071067811865476;

    public static double PiOverFive() => 0.6283185307179586;

    /// <summary>
    /// Reuses PiOverFive as the angle default.
    /// </summary>
    public static double DefaultAngle() => TetraNodeSet.PiOverFive();

    public static double ComputeWithIterator<NodeIterator>(NodeIterator iterator, uint count) => TetraNodeSet.DefaultAngle();

    /// <summary>
    /// BoundaryCountFor returns 4 and EdgeCountFor returns 6 for any index.
    /// </summary>
    public static uint BoundaryCountFor(uint index) => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    public static uint EdgeCountFor(uint index) => Convert.ToUInt32(ElementCounts.NBR_EDGES);

    public uint BoundaryCountOf(uint index) => Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);

    /// <summary>
    /// Scans four entries from start and stops at the first match, returning the local position or
    /// uint.MaxValue. index and start advance together, so start is the absolute position and index
    /// the local one. Example: value 30 in {10, 20, 30, 40} returns 2.
    /// </summary>
    public static uint IndexOfValue(uint value, uint start, uint[] nodes)
    {
        uint found = uint.MaxValue;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        uint index = 0u;
        while (index < count && found == uint.MaxValue)
        {
            uint node = nodes[(int)start];
            if (value == node)
            {
                found = index;
            }
            index += 1u;
            start += 1u;
        }
        return found;
    }

    /// <summary>
    /// The same first-match scan as IndexOfValue, over a dense2D_uint.
    /// </summary>
    public static uint IndexOfValueIn2D(uint value, uint start, dense2D_uint nodes)
    {
        uint found = uint.MaxValue;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        uint index = 0u;
        while (index < count && found == uint.MaxValue)
        {
            uint node = nodes[start];
            if (value == node)
            {
                found = index;
            }
            index += 1u;
            start += 1u;
        }
        return found;
    }

    /// <summary>
    /// Maps a node pair to a local edge number 0–5 that agrees with GetOtherTwo: positions (1,2)
    /// give 0, (0,2) give 1, (0,1) give 2, (0,3) give 3, (1,3) give 4 and (2,3) give 5. Here the
    /// stored values are doubles, and each is compared with the uint node after conversion.
    /// </summary>
    public static uint FaceIndexFromData2D(uint first, uint second, uint start, dense2D nodes, dense1D_uint work)
    {
        uint invalid = uint.MaxValue;
        uint firstIndex = invalid;
        uint secondIndex = invalid;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        // Each match overwrites the index, and second is tested only when first did not match. So
        // first == second leaves secondIndex at uint.MaxValue and the result is invalid.
        for (uint index = 0u; index < count; index += 1u)
        {
            double data = nodes.getAt(start);
            if (first == data)
            {
                firstIndex = index;
            }
            else if (second == data)
            {
                secondIndex = index;
            }
            start += 1u;
        }
        // Sorting the pair makes the edge number independent of argument order. A missing node
        // stays uint.MaxValue and therefore ends up in secondIndex.
        if (firstIndex > secondIndex)
        {
            ArrayAlgorithms.SwapValues<uint>(ref firstIndex, ref secondIndex);
        }
        uint result;
        // When both positions are below 3, the edge number is the remaining position among 0–2;
        // for example, positions 0 and 2 give 3 - 2 = 1. When one position is 3, the result is 3
        // plus the other; for example, 1 and 3 give 4. Anything else means a node was not found.
        if (secondIndex < 3u)
        {
            result = 3u - (firstIndex + secondIndex);
        }
        else if (secondIndex == 3u)
        {
            result = 3u + firstIndex;
        }
        else
        {
            result = invalid;
        }
        return result;
    }

    /// <summary>
    /// Array form of the same edge lookup. Example: with nodes {10, 20, 30, 40}, first 40 and
    /// second 20 give positions 3 and 1, which are swapped to 1 and 3 for a result of 4;
    /// GetOtherTwo(4) then returns positions 3 and 1 again.
    /// </summary>
    public static uint FaceIndexFromArray(uint first, uint second, uint start, uint[] nodes)
    {
        uint invalid = uint.MaxValue;
        uint firstIndex = invalid;
        uint secondIndex = invalid;
        uint result = invalid;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        for (uint index = 0u; index < count; index += 1u)
        {
            uint node = nodes[(int)start];
            if (first == node)
            {
                firstIndex = index;
            }
            else if (second == node)
            {
                secondIndex = index;
            }
            start += 1u;
        }
        if (firstIndex > secondIndex)
        {
            ArrayAlgorithms.SwapValues<uint>(ref firstIndex, ref secondIndex);
        }
        if (secondIndex < 3u)
        {
            result = 3u - (firstIndex + secondIndex);
        }
        else if (secondIndex == 3u)
        {
            result = 3u + firstIndex;
        }
        return result;
    }

    /// <summary>
    /// Sparse-matrix form of the same edge lookup.
    /// </summary>
    public static uint FaceIndexFromAccessor(uint first, uint second, uint start, SparseColumnMatrix nodes, dense1D_uint work)
    {
        uint invalid = uint.MaxValue;
        uint firstIndex = invalid;
        uint secondIndex = invalid;
        uint result = invalid;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        for (uint index = 0u; index < count; index += 1u)
        {
            uint data = nodes.getAt(start);
            if (first == data)
            {
                firstIndex = index;
            }
            else if (second == data)
            {
                secondIndex = index;
            }
            start += 1u;
        }
        if (firstIndex > secondIndex)
        {
            ArrayAlgorithms.SwapValues<uint>(ref firstIndex, ref secondIndex);
        }
        if (secondIndex < 3u)
        {
            result = 3u - (firstIndex + secondIndex);
        }
        else if (secondIndex == 3u)
        {
            result = 3u + firstIndex;
        }
        return result;
    }

    /// <summary>
    /// This wrapper and the two below it read first and second from the edge key's two slots and
    /// defer to the matching pair lookup.
    /// </summary>
    public static uint FaceIndexFromEdgeRef2D(EdgeKey edge, uint start, dense2D nodes, dense1D_uint work)
    {
        uint first = edge.ValueAt(0u);
        uint second = edge.ValueAt(1u);
        return TetraNodeSet.FaceIndexFromData2D(first, second, start, nodes, work);
    }

    public static uint FaceIndexFromEdgeRefAcc(EdgeKey edge, uint start, SparseColumnMatrix nodes, dense1D_uint work)
    {
        uint first = edge.ValueAt(0u);
        uint second = edge.ValueAt(1u);
        return TetraNodeSet.FaceIndexFromAccessor(first, second, start, nodes, work);
    }

    public static uint FaceIndexFromEdgeRefArr(EdgeKey edge, uint start, uint[] nodes)
    {
        uint first = edge.ValueAt(0u);
        uint second = edge.ValueAt(1u);
        return TetraNodeSet.FaceIndexFromArray(first, second, start, nodes);
    }

    /// <summary>
    /// True when the edge lookup yields a number below 6; a missing or repeated node gives
    /// uint.MaxValue.
    /// </summary>
    public static bool IsEdgeInArray(EdgeKey edge, uint start, uint[] nodes) => TetraNodeSet.FaceIndexFromEdgeRefArr(edge, start, nodes) < Convert.ToUInt32(ElementCounts.NBR_EDGES);

    /// <summary>
    /// Finds the local position of the node opposite face among the four entries at start, or
    /// uint.MaxValue. A position is accepted when the other three nodes have the face's sum,
    /// minimum and maximum; the sets are not compared element by element. Example: nodes {5, 9, 2,
    /// 7} and face {9, 7, 2} give total 23 and face sum 18. Position 0 leaves 18, face 0 collects
    /// {9, 2, 7}, the range 2–9 matches, and the result is 0.
    /// </summary>
    public static uint FindOppositeNode(Triangle face, uint start, dense1D_uint nodes)
    {
        uint index;
        uint[] faceNodes = new uint[3];
        Tuple<uint, uint> faceRange = new Tuple<uint, uint>(uint.MaxValue, 0u);
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        uint total = VectorKernels2.SumRangeUIntDense(start, nodes, Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES));
        uint faceSum = VectorKernels2.SumUIntArray(face.GetIndices());
        VectorKernels2.MinMaxUIntArrayInto(face.GetIndices(), ref faceRange);
        for (index = 0u; index < count; index += 1u)
        {
            uint node = nodes.getAt(start + index);
            if (total - node == faceSum)
            {
                // Face number index omits local node index, so faceNodes holds the other three
                // nodes.
                TetraNodeSet.CollectFaceNodesFrom1D(index, start, nodes, 0u, faceNodes);
                Tuple<uint, uint> range = VectorKernels2.MinMaxUIntArray(faceNodes);
                uint minimum = range.Item1;
                uint maximum = range.Item2;
                if (minimum == faceRange.Item1 && maximum == faceRange.Item2)
                {
                    break;
                }
            }
        }
        // Reaching the end of the loop without a break means no position matched.
        if (index == count)
        {
            index = uint.MaxValue;
        }
        return index;
    }

    /// <summary>
    /// Reads face face's three nodes through FaceNodeTable and returns the offset just past them;
    /// face must be 0–3 or the table lookup throws. Example: nodes {10, 20, 30, 40} with face 1
    /// give 30, 10, 40.
    /// </summary>
    public static uint CollectFaceNodesAcc(uint face, uint start, SparseColumnMatrix nodes, uint offset, uint[] output)
    {
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 0]);
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 1]);
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 2]);
        return offset;
    }

    /// <summary>
    /// The same table lookup, reading from a plain array.
    /// </summary>
    public static uint CollectFaceNodesArr(uint face, uint start, uint[] nodes, uint offset, uint[] output)
    {
        output[(int)offset++] = nodes[(int)(start + TetraNodeSet.FaceNodeTable[(int)face, 0])];
        output[(int)offset++] = nodes[(int)(start + TetraNodeSet.FaceNodeTable[(int)face, 1])];
        output[(int)offset++] = nodes[(int)(start + TetraNodeSet.FaceNodeTable[(int)face, 2])];
        return offset;
    }

    /// <summary>
    /// The same table lookup, placing each node into output through insert at successive offsets.
    /// </summary>
    public static uint CollectFaceNodesInto2D(uint face, uint start, dense2D_uint nodes, uint offset, dense2D_uint output)
    {
        output.insert(offset++, nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 0]));
        output.insert(offset++, nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 1]));
        output.insert(offset++, nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 2]));
        return offset;
    }

    /// <summary>
    /// The same table lookup, reading from a dense1D_uint.
    /// </summary>
    public static uint CollectFaceNodesFrom1D(uint face, uint start, dense1D_uint nodes, uint offset, uint[] output)
    {
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 0]);
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 1]);
        output[(int)offset++] = nodes.getAt(start + TetraNodeSet.FaceNodeTable[(int)face, 2]);
        return offset;
    }

    /// <summary>
    /// Writes the local positions (not the node numbers) whose entry differs from node, and returns
    /// how many there are; output needs room for four. Example: {4, 8, 4, 1} with node 4 gives
    /// positions 1 and 3 and a count of 2.
    /// </summary>
    public static uint ListOtherIndices(uint node, uint start, dense2D_uint nodes, ref uint[] output)
    {
        uint found = 0u;
        uint count = Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES);
        for (uint index = 0u; index < count; index += 1u)
        {
            uint current = nodes.getAt(start);
            if (node != current)
            {
                uint value = index;
                output[(int)found] = value;
                found += 1u;
            }
            start += 1u;
        }
        return found;
    }

    public static uint CollectFaceNodesCasted(uint face, uint start, dense2D_uint nodes, uint offset, uint[] output) => TetraNodeSet.CollectFaceNodesFrom1D(face, start, (dense1D_uint)nodes, offset, output);

    public static uint CollectFaceNodesCopy(uint face, uint start, dense2D_uint nodes, uint offset, dense2D_uint output) => TetraNodeSet.CollectFaceNodesInto2D(face, start, nodes, offset, output);

    /// <summary>
    /// Decodes local edge edge into its two positions. Below 3, the edge joins the other two of
    /// positions 0–2: edge 0 gives 1 and 2, edge 1 gives 2 and 0, edge 2 gives 0 and 1. From 3
    /// upward, it joins position 3 with position edge - 3; for example, edge 5 gives 3 and 2. edge
    /// must be 0–5 for the resulting positions to stay within 0–3.
    /// </summary>
    public static void GetOtherTwo(uint edge, ref uint first, ref uint second)
    {
        if (edge < 3u)
        {
            first = (edge + 1u) % 3u;
            second = (edge + 2u) % 3u;
            return;
        }
        first = 3u;
        second = edge - 3u;
    }

    /// <summary>
    /// Reads the two nodes of local edge edge, writes them at offset and offset + 1, and returns
    /// offset + 2.
    /// </summary>
    public static uint CopyEdgeNodes(uint edge, uint start, uint[] nodes, uint offset, uint[] output)
    {
        uint first = 0u;
        uint second = 0u;
        TetraNodeSet.GetOtherTwo(edge, ref first, ref second);
        uint firstNode = nodes[(int)(start + first)];
        output[(int)offset] = firstNode;
        offset += 1u;
        uint secondNode = nodes[(int)(start + second)];
        output[(int)offset] = secondNode;
        offset += 1u;
        return offset;
    }

    /// <summary>
    /// The same edge copy, reading from a dense2D_uint.
    /// </summary>
    public static uint CopyEdgeNodesFrom2D(uint edge, uint start, dense2D_uint nodes, uint offset, uint[] output)
    {
        uint first = 0u;
        uint second = 0u;
        TetraNodeSet.GetOtherTwo(edge, ref first, ref second);
        uint firstNode = nodes.getAt(start + first);
        output[(int)offset] = firstNode;
        offset += 1u;
        uint secondNode = nodes.getAt(start + second);
        output[(int)offset] = secondNode;
        offset += 1u;
        return offset;
    }

    /// <summary>
    /// Finds the positions of both nodes, then the remaining two positions in the order set by
    /// ComputeOppositeEdge. A missing node leaves third and fourth at uint.MaxValue.
    /// </summary>
    public static void LocateEdgeIndices(uint first, uint second, uint start, dense2D_uint nodes, ref uint firstIndex, ref uint secondIndex, ref uint thirdIndex, ref uint fourthIndex)
    {
        firstIndex = TetraNodeSet.IndexOfValueIn2D(first, start, nodes);
        secondIndex = TetraNodeSet.IndexOfValueIn2D(second, start, nodes);
        TetraNodeSet.ComputeOppositeEdge(firstIndex, secondIndex, ref thirdIndex, ref fourthIndex);
    }

    /// <summary>
    /// table[first][second] gives one of the two remaining positions, and the other follows because
    /// positions 0–3 sum to 6. Example: (0,1) gives 2, then 6 - 0 - 1 - 2 = 3. (1,0) gives 3, then
    /// 2, so swapping the inputs swaps the outputs.
    /// </summary>
    public static void ComputeOppositeEdge(uint first, uint second, ref uint third, ref uint fourth)
    {
        int[][] table = new int[][]
        {
            new int[]
            {
                -1,
                2,
                3,
                1
            },
            new int[]
            {
                3,
                -1,
                0,
                2
            },
            new int[]
            {
                1,
                3,
                -1,
                0
            },
            new int[]
            {
                2,
                0,
                1,
                -1
            }
        };
        ref uint thirdRef = ref third;
        ref uint fourthRef = ref fourth;
        uint invalid = uint.MaxValue;
        // Both outputs start as uint.MaxValue and stay that way for equal or out-of-range
        // positions.
        fourthRef = invalid;
        thirdRef = invalid;
        if (first < 4u && second < 4u && first != second)
        {
            third = (uint)table[(int)first][(int)second];
            fourth = 6u - first - second - third;
        }
    }

    /// <summary>
    /// Lists face face's nodes. The three positions match FaceNodeTable row face and omit position
    /// face, but run in the opposite cyclic order (face 0 is 1, 3, 2 here versus 1, 2, 3 there).
    /// face must be 0–3 or the array index throws.
    /// </summary>
    public static void GetFaceVertices(uint face, ref uint first, ref uint second, ref uint third)
    {
        uint[] vertices = new uint[][]
        {
            new uint[]
            {
                1u,
                3u,
                2u
            },
            new uint[]
            {
                2u,
                3u,
                0u
            },
            new uint[]
            {
                3u,
                1u,
                0u
            },
            new uint[]
            {
                0u,
                1u,
                2u
            }
        }[(int)face];
        first = vertices[0];
        second = vertices[1];
        third = vertices[2];
    }

    /// <summary>
    /// Larger face values write nothing. offset is a local copy, so the caller does not see the
    /// advanced position.
    /// </summary>
    public static void CollectFaceNodesRef(uint face, uint start, dense2D_uint nodes, uint offset, ref uint[] output)
    {
        uint first = 0u;
        uint second = 0u;
        uint third = 0u;
        if (face < Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES))
        {
            TetraNodeSet.GetFaceVertices(face, ref first, ref second, ref third);
            output[(int)offset] = nodes.getAt(start + first);
            offset += 1u;
            output[(int)offset] = nodes.getAt(start + second);
            offset += 1u;
            output[(int)offset] = nodes.getAt(start + third);
            offset += 1u;
        }
    }

    /// <summary>
    /// Same guarded read in GetFaceVertices order, placed into output through insert; returns
    /// output itself.
    /// </summary>
    public static dense2D_uint AppendFaceNodes(uint face, uint start, dense1D_uint nodes, uint offset, dense2D_uint output)
    {
        uint first = 0u;
        uint second = 0u;
        uint third = 0u;
        if (face < Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES))
        {
            TetraNodeSet.GetFaceVertices(face, ref first, ref second, ref third);
            output.insert(offset, nodes.getAt(start + first));
            offset += 1u;
            output.insert(offset, nodes.getAt(start + second));
            offset += 1u;
            output.insert(offset, nodes.getAt(start + third));
            offset += 1u;
        }
        return output;
    }

    /// <summary>
    /// Appends the three nodes at the end of output through push_back, in GetFaceVertices order.
    /// </summary>
    public static dense1D_uint PushFaceNodes(uint face, uint start, dense1D_uint nodes, dense1D_uint output)
    {
        if (face < Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES))
        {
            uint first = 0u;
            uint second = 0u;
            uint third = 0u;
            TetraNodeSet.GetFaceVertices(face, ref first, ref second, ref third);
            output.push_back(nodes.getAt(start + first));
            output.push_back(nodes.getAt(start + second));
            output.push_back(nodes.getAt(start + third));
        }
        return output;
    }

    /// <summary>
    /// Adds the three nodes to selection in GetFaceVertices order; face 4 or above adds nothing.
    /// </summary>
    public static void EmitFaceNodes(uint face, uint start, dense1D_uint nodes, MeshUtils.SelectionState selection)
    {
        if (face < Convert.ToUInt32(ElementCounts.NBR_BOUNDARIES))
        {
            uint first = 0u;
            uint second = 0u;
            uint third = 0u;
            TetraNodeSet.GetFaceVertices(face, ref first, ref second, ref third);
            selection.Add(nodes.getAt(start + first));
            selection.Add(nodes.getAt(start + second));
            selection.Add(nodes.getAt(start + third));
        }
    }

    /// <summary>
    /// Fills jacobian with three differences, nodes 0, 1 and 2 minus node 3, at offsets 0, 3 and 6.
    /// data_col gives the offset where each node's coordinates start in points.
    /// </summary>
    public static void FillJacobianCols(dense2D points, uint start, dense2D_uint nodes, matrix_fixed jacobian)
    {
        uint column0 = points.data_col(nodes.getAt(start));
        uint column1 = points.data_col(nodes.getAt(start + 1u));
        uint column2 = points.data_col(nodes.getAt(start + 2u));
        uint column3 = points.data_col(nodes.getAt(start + 3u));
        VectorKernels.DifferenceTriple(column0, points, column3, points, 0u, jacobian);
        VectorKernels.DifferenceTriple(column1, points, column3, points, 3u, jacobian);
        VectorKernels.DifferenceTriple(column2, points, column3, points, 6u, jacobian);
    }

    public static void FillJacobianColsArr(dense2D points, uint start, uint[] nodes, matrix_fixed jacobian)
    {
        uint column0 = points.data_col(nodes[(int)start]);
        uint column1 = points.data_col(nodes[(int)start + 1]);
        uint column2 = points.data_col(nodes[(int)start + 2]);
        uint column3 = points.data_col(nodes[(int)start + 3]);
        VectorKernels.DifferenceTriple(column0, points, column3, points, 0u, jacobian);
        VectorKernels.DifferenceTriple(column1, points, column3, points, 3u, jacobian);
        VectorKernels.DifferenceTriple(column2, points, column3, points, 6u, jacobian);
    }

    private static void FillJacobianColsFixed(matrix_fixed points, uint start, uint[] nodes, matrix_fixed jacobian)
    {
        uint column0 = points.data_col(nodes[(int)start]);
        uint column1 = points.data_col(nodes[(int)start + 1]);
        uint column2 = points.data_col(nodes[(int)start + 2]);
        uint column3 = points.data_col(nodes[(int)start + 3]);
        VectorKernels.DifferenceTriple(column0, points, column3, points, 0u, jacobian);
        VectorKernels.DifferenceTriple(column1, points, column3, points, 3u, jacobian);
        VectorKernels.DifferenceTriple(column2, points, column3, points, 6u, jacobian);
    }

    /// <summary>
    /// Node 3's column is the base, and points also serves as basePoints; rotation selects a
    /// relabeling as in FillRefinedJacobian.
    /// </summary>
    public static void FillJacobianShifted(dense2D points, uint start, uint[] nodes, uint rotation, matrix_fixed jacobian)
    {
        uint lastNode = nodes[(int)start + 3];
        uint baseColumn = points.data_col(lastNode);
        TetraNodeSet.FillRefinedJacobian(points, start, nodes, baseColumn, points, rotation, jacobian);
    }

    public static void FillJacobianShiftedFixed(matrix_fixed points, uint start, uint[] nodes, uint rotation, matrix_fixed jacobian)
    {
        uint lastNode = nodes[(int)start + 3];
        uint baseColumn = points.data_col(lastNode);
        TetraNodeSet.FillRefinedJacobianM(points, start, nodes, baseColumn, points, rotation, jacobian);
    }

    /// <summary>
    /// Column offsets are held in a double[] so the rotation helpers can act on them. Every uint
    /// value fits exactly in a double, so the casts back lose nothing.
    /// </summary>
    public static void FillRefinedJacobian(dense2D points, uint start, uint[] nodes, uint baseColumn, dense2D basePoints, uint rotation, matrix_fixed jacobian)
    {
        double[] columns = new double[]
        {
            points.data_col(nodes[(int)start]),
            points.data_col(nodes[(int)start + 1]),
            points.data_col(nodes[(int)start + 2]),
            baseColumn
        };
        // rotation / 3 (0–3) is applied across all four entries and rotation % 3 (0–2) across the
        // first three. An odd first amount also swaps entries 0 and 1. Example: rotation 4 applies
        // 1 across four, then 1 across three, then the swap. Zero keeps the given order.
        if (rotation != 0u)
        {
            ArrayAlgorithms.RotateArrayRange(0u, rotation / 3u, 4u, columns);
            ArrayAlgorithms.RotateArrayRange(0u, rotation % 3u, 3u, columns);
            if ((rotation / 3u & 1u) == 1u)
            {
                ArrayAlgorithms.SwapDoubleArrayElements(0u, 1u, columns);
            }
        }
        // The fourth entry is the base, and it is read from basePoints, which need not be points.
        VectorKernels.DifferenceTriple((uint)columns[0], points, (uint)columns[3], basePoints, 0u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[1], points, (uint)columns[3], basePoints, 3u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[2], points, (uint)columns[3], basePoints, 6u, jacobian);
    }

    /// <summary>
    /// Same as FillRefinedJacobian, but the base is an explicit coordinate array indexed from
    /// baseColumn.
    /// </summary>
    public static void FillRefinedJacobianD(dense2D points, uint start, uint[] nodes, uint baseColumn, double[] basePoint, uint rotation, matrix_fixed jacobian)
    {
        double[] columns = new double[]
        {
            points.data_col(nodes[(int)start]),
            points.data_col(nodes[(int)start + 1]),
            points.data_col(nodes[(int)start + 2]),
            baseColumn
        };
        if (rotation != 0u)
        {
            ArrayAlgorithms.RotateArrayRange(0u, rotation / 3u, 4u, columns);
            ArrayAlgorithms.RotateArrayRange(0u, rotation % 3u, 3u, columns);
            if ((rotation / 3u & 1u) == 1u)
            {
                ArrayAlgorithms.SwapDoubleArrayElements(0u, 1u, columns);
            }
        }
        VectorKernels.DifferenceTriple((uint)columns[0], points, (uint)columns[3], basePoint, 0u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[1], points, (uint)columns[3], basePoint, 3u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[2], points, (uint)columns[3], basePoint, 6u, jacobian);
    }

    /// <summary>
    /// Matrix_fixed version of FillRefinedJacobian, with the base read from basePoints.
    /// </summary>
    public static void FillRefinedJacobianM(matrix_fixed points, uint start, uint[] nodes, uint baseColumn, matrix_fixed basePoints, uint rotation, matrix_fixed jacobian)
    {
        double[] columns = new double[]
        {
            points.data_col(nodes[(int)start]),
            points.data_col(nodes[(int)start + 1]),
            points.data_col(nodes[(int)start + 2]),
            baseColumn
        };
        if (rotation != 0u)
        {
            ArrayAlgorithms.RotateArrayRange(0u, rotation / 3u, 4u, columns);
            ArrayAlgorithms.RotateArrayRange(0u, rotation % 3u, 3u, columns);
            if ((rotation / 3u & 1u) == 1u)
            {
                ArrayAlgorithms.SwapDoubleArrayElements(0u, 1u, columns);
            }
        }
        VectorKernels.DifferenceTriple((uint)columns[0], points, (uint)columns[3], basePoints, 0u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[1], points, (uint)columns[3], basePoints, 3u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[2], points, (uint)columns[3], basePoints, 6u, jacobian);
    }

    /// <summary>
    /// Matrix_fixed version with the base read from an explicit coordinate array.
    /// </summary>
    public static void FillRefinedJacobianMD(matrix_fixed points, uint start, uint[] nodes, uint baseColumn, double[] basePoint, uint rotation, matrix_fixed jacobian)
    {
        double[] columns = new double[]
        {
            points.data_col(nodes[(int)start]),
            points.data_col(nodes[(int)start + 1]),
            points.data_col(nodes[(int)start + 2]),
            baseColumn
        };
        if (rotation != 0u)
        {
            ArrayAlgorithms.RotateArrayRange(0u, rotation / 3u, 4u, columns);
            ArrayAlgorithms.RotateArrayRange(0u, rotation % 3u, 3u, columns);
            if ((rotation / 3u & 1u) == 1u)
            {
                ArrayAlgorithms.SwapDoubleArrayElements(0u, 1u, columns);
            }
        }
        VectorKernels.DifferenceTriple((uint)columns[0], points, (uint)columns[3], basePoint, 0u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[1], points, (uint)columns[3], basePoint, 3u, jacobian);
        VectorKernels.DifferenceTriple((uint)columns[2], points, (uint)columns[3], basePoint, 6u, jacobian);
    }

    private static double SignedMeasure(matrix_fixed jacobian) => QualityCalc.Determinant(jacobian);

    /// <summary>
    /// Six times the signed volume of nodes 0–3 from start; swapping any two nodes flips the sign.
    /// </summary>
    public static double TetraVolume(dense2D points, uint start, dense2D_uint nodes)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillJacobianCols(points, start, nodes, jacobian);
        return TetraNodeSet.SignedMeasure(jacobian);
    }

    public static double TetraVolumeFixed(matrix_fixed points, uint start, uint[] nodes)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillJacobianColsFixed(points, start, nodes, jacobian);
        return TetraNodeSet.SignedMeasure(jacobian);
    }

    /// <summary>
    /// Uses nodes 0–2 with point in place of node 3 (base column 0 of point, no rotation), then
    /// negates the determinant.
    /// </summary>
    public static double NegativeVolume(dense2D points, uint start, uint[] nodes, double[] point)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillRefinedJacobianD(points, start, nodes, 0u, point, 0u, jacobian);
        return -TetraNodeSet.SignedMeasure(jacobian);
    }

    /// <summary>
    /// Passes the apex at local position vertex and the three nodes of the face that omits it, in
    /// GetFaceVertices order, to TetraElementBase.ComputeDihedralAngle and returns its value.
    /// </summary>
    public static double EdgeLengthSum(dense2D points, uint start, dense2D_uint nodes, uint vertex)
    {
        uint first = 0u;
        uint second = 0u;
        uint third = 0u;
        uint apexNode = nodes.getAt(start + vertex);
        TetraNodeSet.GetFaceVertices(vertex, ref first, ref second, ref third);
        uint firstNode = nodes.getAt(start + first);
        uint secondNode = nodes.getAt(start + second);
        uint thirdNode = nodes.getAt(start + third);
        return TetraElementBase.ComputeDihedralAngle(points.data_col(apexNode), points.data_col(firstNode), points.data_col(secondNode), points.data_col(thirdNode), points);
    }

    public static double EdgeLengthSumAlt(dense2D points, uint start, dense2D_uint nodes, uint vertex) => TetraNodeSet.EdgeLengthSum(points, start, nodes, vertex);

    /// <summary>
    /// Works on face 0 (local nodes 1, 2, 3), its vector v from ComputeEdgeValues, and its center c
    /// with faceMeasure. It then moves c along v by step t. With offset = p0 - c, the squared
    /// distance |p0 - (c + t v)|² equals |offset|² - 2t·dot + t²|v|². The chosen t reduces this to
    /// faceMeasure + t²|v|², which goes into measure, and the moved point is left in center.
    /// </summary>
    public static void LineSearchStep(dense2D points, uint start, dense2D_uint nodes, ref double measure, double[] center)
    {
        uint firstNode = nodes.getAt(start);
        uint firstColumn = points.data_col(firstNode);
        Triangle face = new Triangle();
        double[] edgeValues = new double[3];
        double[] offset = new double[3];
        double faceMeasure = 0.0;
        TetraNodeSet.CollectFaceNodesFrom1D(0u, start, (dense1D_uint)nodes, 0u, face.GetIndices());
        face.ComputeEdgeValues(points, ref edgeValues);
        face.ComputeBarycentric(points, ref faceMeasure, center);
        VectorKernels.DifferenceTriple(firstColumn, points, 0u, center, 0u, offset);
        double offsetNorm = VectorKernels2.SquaredNormArray(offset);
        double edgeNorm = VectorKernels2.SquaredNormArray(edgeValues);
        double dot = VectorKernels.DotAll(edgeValues, offset);
        // A zero dot would divide by zero. A nonpositive dot, or a faceMeasure of double.MaxValue,
        // sets measure to double.MaxValue instead.
        if (dot > 0.0 && faceMeasure < double.MaxValue)
        {
            double step = (offsetNorm - faceMeasure) / (2.0 * dot);
            measure = faceMeasure + step * step * edgeNorm;
            VectorKernels.ScaleRangeAdd(step, 0u, edgeValues, 0u, center);
            return;
        }
        measure = double.MaxValue;
    }

    /// <summary>
    /// Returns the squared distance from point to the moved center, divided by measure, so values
    /// below 1 mean point is closer than the distance the measure gives. A step result of
    /// double.MaxValue yields 0, and a zero measure yields double.MaxValue.
    /// </summary>
    public static double ProjectedDistance(dense2D points, uint start, dense2D_uint nodes, double[] point)
    {
        double[] center = new double[3];
        double measure = 0.0;
        TetraNodeSet.LineSearchStep(points, start, nodes, ref measure, center);
        double result = VectorKernels.SquaredDistance(center, point);
        if (measure == double.MaxValue)
        {
            result = 0.0;
        }
        else if (measure == 0.0)
        {
            result = double.MaxValue;
        }
        else
        {
            result /= measure;
        }
        return result;
    }

    /// <summary>
    /// jacobian's columns are edge vectors e0, e1, e2 from node 3. From their squared lengths s and
    /// dot products d, the code derives the other three squared edges and the squared cross-product
    /// norms of all four faces. The result is a constant × det / (longest edge × sum of face cross
    /// norms), clamped to [-1, 1] and carrying the determinant's sign.
    /// </summary>
    public static double ComputeCosineMeasure(matrix_fixed jacobian, ref bool degenerate)
    {
        uint column0 = 0u;
        uint column1 = column0 + 3u;
        uint column2 = column0 + 6u;
        double measure = 0.0;
        double square0 = VectorKernels2.SquaredNormTripleMatrix(column0, jacobian);
        double square1 = VectorKernels2.SquaredNormTripleMatrix(column1, jacobian);
        double square2 = VectorKernels2.SquaredNormTripleMatrix(column2, jacobian);
        double dot01 = VectorKernels.DotTriple(column0, jacobian, column1, jacobian);
        double dot02 = VectorKernels.DotTriple(column0, jacobian, column2, jacobian);
        double dot12 = VectorKernels.DotTriple(column1, jacobian, column2, jacobian);
        // |e0 - e1|² = s0 - 2·d01 + s1, and likewise for the other two pairs. mixed is (e0 -
        // e1)·(e0 - e2), used for the face without node 3.
        double square01 = square0 - dot01 + (square1 - dot01);
        double square02 = square0 - dot02 + (square2 - dot02);
        double square12 = square1 - dot12 + (square2 - dot12);
        double mixed = square0 - dot01 + (dot12 - dot02);
        // |a × b|² = |a|²|b|² - (a·b)², which is the squared doubled area of the face spanned by a
        // and b.
        double area12 = square1 * square2 - dot12 * dot12;
        double area02 = square0 * square2 - dot02 * dot02;
        double area01 = square0 * square1 - dot01 * dot01;
        double areaOpposite = square01 * square02 - mixed * mixed;
        // Flags a zero-length edge among the three not touching node 3, or a face whose cross norm
        // is tiny relative to its two edge lengths (ratio 1e-12). The flag is reported to the
        // caller and otherwise only triggers the clamping below.
        degenerate = (square01 <= 0.0 || square02 <= 0.0 || square12 <= 0.0);
        degenerate = (degenerate || area12 < 1E-12 * (square1 * square2));
        degenerate = (degenerate || area02 < 1E-12 * (square0 * square2));
        degenerate = (degenerate || area01 < 1E-12 * (square0 * square1));
        degenerate = (degenerate || areaOpposite < 1E-12 * (square01 * square02));
        // Rounding can make a near-zero squared area slightly negative; clamping keeps Math.Sqrt
        // from returning NaN.
        if (degenerate)
        {
            area12 = Math.Max(area12, 0.0);
            area02 = Math.Max(area02, 0.0);
            area01 = Math.Max(area01, 0.0);
            areaOpposite = Math.Max(areaOpposite, 0.0);
        }
        // Pairwise maxima: square0 ends as the largest of s0, s1, s2 and |e0 - e1|². scale then
        // takes the maximum with |e0 - e2|² and |e1 - e2|², giving the longest of the six edges
        // squared.
        if (square1 > square0)
        {
            square0 = square1;
        }
        if (square01 > square2)
        {
            square2 = square01;
        }
        if (square12 > square02)
        {
            square02 = square12;
        }
        if (square2 > square0)
        {
            square0 = square2;
        }
        double scale = Math.Max(square02, square0);
        scale = Math.Sqrt(scale);
        area12 = Math.Sqrt(area12);
        area02 = Math.Sqrt(area02);
        area01 = Math.Sqrt(area01);
        areaOpposite = Math.Sqrt(areaOpposite);
        double areaSum = area12 + area02 + (area01 + areaOpposite);
        double volume = QualityCalc.Determinant(jacobian);
        scale *= areaSum;
        // A zero scale leaves measure at 0. Example: e0 = (1,0,0), e1 = (0,1,0), e2 = (0,0,1) give
        // cross norms 1, 1, 1 and √3, summing to about 4.732. The longest edge is √2 and det is 1,
        // so measure ≈ 4.899 / 6.692 ≈ 0.732.
        if (scale > 0.0)
        {
            measure = 4.898979485566356 * (volume / scale);
        }
        // Clamping keeps the result within [-1, 1].
        if (measure > 1.0)
        {
            measure = 1.0;
        }
        if (measure < -1.0)
        {
            measure = -1.0;
        }
        return measure;
    }

    /// <summary>
    /// Evaluates the given ordering first. If that is flagged degenerate or its magnitude is below
    /// 1e-10, it tries relabelings 1–11 through FillJacobianShifted. A relabeling whose measure has
    /// the opposite sign, or is zero, forces the result to 0; otherwise the smallest magnitude is
    /// kept.
    /// </summary>
    public static double MinimumCosine(dense2D points, uint start, uint[] nodes)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillJacobianColsArr(points, start, nodes, jacobian);
        bool degenerate = false;
        double measure = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
        double absMeasure = Math.Abs(measure);
        if (degenerate || absMeasure < 1E-10)
        {
            for (uint rotation = 1u; rotation < 12u; rotation += 1u)
            {
                // Stops once the magnitude is at most 1e-12; this check also runs before the first
                // retry.
                if (absMeasure <= 1E-12) break;
                TetraNodeSet.FillJacobianShifted(points, start, nodes, rotation, jacobian);
                double candidate = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
                // Orderings that disagree in sign, or a zero product, set the result to 0.
                if (measure * candidate <= 0.0)
                {
                    measure = (absMeasure = 0.0);
                }
                else if (Math.Abs(candidate) < absMeasure)
                {
                    absMeasure = Math.Abs(candidate);
                    measure = candidate;
                }
            }
        }
        return measure;
    }

    /// <summary>
    /// Same as MinimumCosine, for matrix_fixed coordinates.
    /// </summary>
    public static double MinimumCosineFixed(matrix_fixed points, uint start, uint[] nodes)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillJacobianColsFixed(points, start, nodes, jacobian);
        bool degenerate = false;
        double measure = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
        double absMeasure = Math.Abs(measure);
        if (degenerate || absMeasure < 1E-10)
        {
            for (uint rotation = 1u; rotation < 12u; rotation += 1u)
            {
                if (absMeasure <= 1E-12) break;
                TetraNodeSet.FillJacobianShiftedFixed(points, start, nodes, rotation, jacobian);
                double candidate = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
                if (measure * candidate <= 0.0)
                {
                    measure = (absMeasure = 0.0);
                }
                else if (Math.Abs(candidate) < absMeasure)
                {
                    absMeasure = Math.Abs(candidate);
                    measure = candidate;
                }
            }
        }
        return measure;
    }

    /// <summary>
    /// The first ordering uses point in place of node 3 (base column 0 of point). The retries use
    /// FillJacobianShiftedFixed, which takes its base from node 3's column in points.
    /// </summary>
    public static double IterativeCosine(matrix_fixed points, uint start, uint[] nodes, uint unused, double[] point)
    {
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillRefinedJacobianMD(points, start, nodes, 0u, point, 0u, jacobian);
        bool degenerate = false;
        double measure = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
        double absMeasure = Math.Abs(measure);
        if (degenerate || absMeasure < 1E-10)
        {
            for (uint rotation = 1u; rotation < 12u; rotation += 1u)
            {
                if (absMeasure <= 1E-12) break;
                TetraNodeSet.FillJacobianShiftedFixed(points, start, nodes, rotation, jacobian);
                double candidate = TetraNodeSet.ComputeCosineMeasure(jacobian, ref degenerate);
                if (measure * candidate <= 0.0)
                {
                    measure = (absMeasure = 0.0);
                }
                else if (Math.Abs(candidate) < absMeasure)
                {
                    absMeasure = Math.Abs(candidate);
                    measure = candidate;
                }
            }
        }
        return measure;
    }

    /// <summary>
    /// jacobian's columns are p0 - p3, p1 - p3 and p2 - p3, and coordinates first receives point -
    /// p3 before both go to MatrixSolver.Solve3. For a solution λ, point = p3 + Σλi(pi - p3), so λ
    /// holds the weights of nodes 0–2 and 1 - Σλ is node 3's weight. Solve3's return value is
    /// passed through.
    /// </summary>
    public static double SolveBarycentric(dense2D points, uint start, dense2D_uint nodes, double[] point, double[] coordinates)
    {
        uint baseNode = nodes.getAt(start + 3u);
        matrix_fixed jacobian = new matrix_fixed(3u, 3u);
        TetraNodeSet.FillJacobianCols(points, start, nodes, jacobian);
        VectorKernels.DifferenceRange(point, points.seg(baseNode), coordinates);
        return MatrixSolver.Solve3(jacobian, coordinates, 2u);
    }

    /// <summary>
    /// Returns the position (0–3) of the smallest of the three coordinates and the fourth weight (1
    /// - sum) scaled by a fixed factor. It returns -1 when that smallest value is not below
    /// -tolerance. Example: (0.2, -0.3, 0.5) with tolerance 0.1 has minimum -0.3 at position 1 and
    /// fourth value ≈ 0.6 × 0.577 ≈ 0.346; since -0.3 &lt; -0.1, the result is 1.
    /// </summary>
    public static int ClassifyMinIndex(double[] coordinates, double tolerance)
    {
        int index = 0;
        double minimum = coordinates[0];
        if (coordinates[1] < minimum)
        {
            minimum = coordinates[index = 1];
        }
        if (coordinates[2] < minimum)
        {
            minimum = coordinates[index = 2];
        }
        double last = coordinates[0] + coordinates[1] + coordinates[2];
        last = (1.0 - last) * 0.57735026918962573;
        if (last < minimum)
        {
            minimum = last;
            index = 3;
        }
        // Because the comparison is negated, a NaN minimum also returns -1.
        if (!(minimum < -tolerance))
        {
            return -1;
        }
        return index;
    }

    /// <summary>
    /// Returns true when ClassifyMinIndex finds no weight below -tolerance, and leaves the solved
    /// weights in coordinates.
    /// </summary>
    public static bool IsOutsideSimplex(dense2D points, uint start, dense2D_uint nodes, double[] point, double[] coordinates, double tolerance, bool strict)
    {
        TetraNodeSet.SolveBarycentric(points, start, nodes, point, coordinates);
        return TetraNodeSet.ClassifyMinIndex(coordinates, tolerance) == -1;
    }

    /// <summary>
    /// Walks the elements around edge (first, second) starting at startElement, appending each
    /// element to visited and an apex node to apexNodes; the caller's lists are appended to, never
    /// cleared. Pass 0 steps in one direction. When no neighbor is found (uint.MaxValue), the walk
    /// records the last element's other apex and restarts from startElement in the other direction
    /// for pass 1. Returning to startElement sets closed and stops.
    /// </summary>
    public static void TraverseFaceChain(uint first, uint second, uint startElement, SparseColumnMatrix elements, SparseColumnMatrix neighbors, dense1D_uint visited, dense1D_uint apexNodes, ref bool closed)
    {
        uint current = startElement;
        uint firstIndex = 0u;
        uint secondIndex = 0u;
        uint oppositeA = 0u;
        uint oppositeB = 0u;
        closed = false;
        uint pass = 0u;
        while (pass < 2u && current != uint.MaxValue)
        {
            uint column = elements.data_col(current);
            // oppositeA and oppositeB are the element's two local positions other than the edge
            // nodes, in the order ComputeOppositeEdge sets.
            TetraNodeSet.LocateEdgeIndices(first, second, column, (dense2D_uint)elements, ref firstIndex, ref secondIndex, ref oppositeA, ref oppositeB);
            visited.push_back(current);
            apexNodes.push_back(elements.getAt(column + oppositeB));
            if (pass == 1u)
            {
                // In pass 1 the two are exchanged, so the lookup uses oppositeA, the side from
                // which pass 1 left startElement.
                ArrayAlgorithms.SwapValues<uint>(ref oppositeA, ref oppositeB);
            }
            // The neighbor lookup is keyed by local position oppositeB; the face omitting that
            // position holds first, second and oppositeA.
            current = neighbors.functorMethod(oppositeB, current);
            if (current != uint.MaxValue && current != startElement)
            {
                continue;
            }
            // Arriving back at startElement means the ring of elements around the edge is closed.
            if (current == startElement)
            {
                closed = true;
                return;
            }
            // No neighbor means an open end, so the element's remaining apex is recorded.
            apexNodes.push_back(elements.getAt(column + oppositeA));
            if (pass == 0u)
            {
                // Pass 0 ended open: recompute startElement's positions and step away from it
                // through the oppositeA side.
                column = elements.data_col(startElement);
                TetraNodeSet.LocateEdgeIndices(first, second, column, (dense2D_uint)elements, ref firstIndex, ref secondIndex, ref oppositeA, ref oppositeB);
                current = neighbors.functorMethod(oppositeA, startElement);
            }
            pass += 1u;
        }
    }

    /// <summary>
    /// Row i lists the three local nodes of face i, which omit node i. GetFaceVertices lists the
    /// same sets in the opposite cyclic order.
    /// </summary>
    private static readonly uint[,] FaceNodeTable = new uint[,]
    {
        {
            1u,
            2u,
            3u
        },
        {
            2u,
            0u,
            3u
        },
        {
            1u,
            3u,
            0u
        },
        {
            2u,
            1u,
            0u
        }
    };
}

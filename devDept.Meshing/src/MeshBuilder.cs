/*
 * Builds and extends mesh connectivity stored in dense matrices, where each column of the
 * coordinate matrix is a node and each column of a connectivity matrix is an element.
 * BuildEdgeMesh and BuildWeightedEdgeMesh turn edges into triangles through MeshOps, and
 * BuildRingMesh fills a closed ring of boundary nodes with a structured grid of triangle pairs.
 * The chain BuildSimpleMesh → BuildMeshWithSizes → BuildElementsWithDefaults →
 * BuildElementsByDimension → BuildElementsCore adds nodes along each edge and inside each quad or
 * triangle. A dictionary keyed by EdgeKey holds the first new node index of every edge, so that
 * elements sharing an edge get the same nodes. New coordinates come from linear or bilinear
 * interpolation, and the parameters are bent by ElementSet values when every node involved has
 * one. Methods return 0 on success and negative codes on invalid input (-199 when a resize fails);
 * after resizing, a failing builder shrinks its matrices back to their entry sizes.
 */
using devDept.Meshing;
using System;
using System.Collections.Generic;

internal static class MeshBuilder
{
    /// <summary>
    /// Looked up once from ResourceStrings when the class is first initialized.
    /// </summary>
    public static readonly string DefaultLabel = ResourceStrings.Get(1472305639);

    /// <summary>
    /// Appends triangles built from two-node edges through MeshOps, then accumulates weights into
    /// coords. Returns 0 with nothing changed for empty edges or zero segments, -1 if coords has
    /// neither 2 nor 3 rows, -2 for bad edge connectivity, -5 if option is outside 0..2, -6 if a
    /// non-empty triangles matrix does not have 3 rows, and -199 if coords cannot be padded.
    /// </summary>
    public static int BuildEdgeMesh(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint edges, double[] weights, uint segmentCount, int option, devDept.Meshing.dense2D_uint triangles)
    {
        // Sizes captured before any change so that a failure from MeshOps can restore both
        // matrices.
        uint triangleCount = triangles.cols();
        uint dimension = coords.rows();
        uint nodeCount = coords.cols();
        var nodeMap = new Dictionary<uint, uint>();
        if (edges.empty()) return 0;
        if (segmentCount == 0u) return 0;
        if (coords.rows() is not 2u and not 3u) return -1;
        if (!MeshChecks.CheckConnectivity(edges, ElementFlags.CM2_EDGE2, nodeCount)) return -2;
        if (option is < 0 or > 2) return -5;
        if (!triangles.empty() && triangles.rows() != 3u) return -6;
        // Pads coords to 3 rows, filling new entries with 0.0, so 2D input is handled as 3D with a
        // zero third coordinate.
        if (!coords.resize(3u, nodeCount, 0.0)) return -199;
        // nodeMap is filled here and read by both AppendTriangles and AccumulateWeights, so this
        // call must come first.
        MeshOps.MapVertexIndices(edges, nodeCount, nodeMap);
        int result = MeshOps.AppendTriangles(edges, nodeMap, segmentCount, option, triangles);
        // Weights are only accumulated when triangle creation returned 0.
        if (result == 0) result = MeshOps.AccumulateWeights(nodeMap, weights, segmentCount, 0.0, 0.0, coords);
        if (result != 0)
        {
            // Rollback: drops the appended triangle columns, and resizing coords removes the
            // padded third row from 2D input along with any added nodes.
            triangles.resize(triangles.rows(), triangleCount);
            coords.resize(dimension, nodeCount);
        }
        return result;
    }
    /// <summary>
    /// Same steps as BuildEdgeMesh, but values come from separate start and end arrays through
    /// AccumulateLoads. option is not range-checked here, and a triangles matrix with the wrong row
    /// count returns -7.
    /// </summary>
    public static int BuildWeightedEdgeMesh(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint edges, double[] startWeights, double[] endWeights, uint segmentCount, int option, devDept.Meshing.dense2D_uint triangles)
    {
        uint triangleCount = triangles.cols();
        uint nodeCount = coords.cols();
        uint dimension = coords.rows();
        var nodeMap = new Dictionary<uint, uint>();
        if (segmentCount == 0u) return 0;
        if (edges.empty()) return 0;
        if (coords.rows() is not 2u and not 3u) return -1;
        if (!MeshChecks.CheckConnectivity(edges, ElementFlags.CM2_EDGE2, nodeCount)) return -2;
        if (!triangles.empty() && triangles.rows() != 3u) return -7;
        if (!coords.resize(3u, nodeCount, 0.0)) return -199;
        MeshOps.MapVertexIndices(edges, nodeCount, nodeMap);
        int result = MeshOps.AppendTriangles(edges, nodeMap, segmentCount, option, triangles);
        if (result == 0) result = MeshOps.AccumulateLoads(nodeMap, startWeights, endWeights, segmentCount, 0.0, 0.0, coords);
        if (result != 0)
        {
            triangles.resize(triangles.rows(), triangleCount);
            coords.resize(dimension, nodeCount);
        }
        return result;
    }
    /// <summary>
    /// Fills a closed boundary ring with a grid of columns × layers cells and splits each cell into
    /// two triangles. The ring lists node indices around the perimeter and repeats its first index
    /// at the end, so ringSize - 1 perimeter positions must equal 2 × (columns + layers). The
    /// method appends (columns - 1) × (layers - 1) interior nodes and 2 × columns × layers
    /// triangles.
    /// </summary>
    public static int BuildRingMesh(devDept.Meshing.dense2D coords, devDept.Meshing.dense1D_uint ring, uint layers, int pattern, devDept.Meshing.dense2D_uint triangles)
    {
        uint triangleCount = triangles.cols();
        uint nodeCount = coords.cols();
        uint dimension = coords.rows();
        uint ringSize = ring.size();
        // Example: ringSize 13 with layers 2 gives columns (13 - 1 - 4) / 2 = 4, which adds 3 × 1
        // = 3 interior nodes and 16 triangles.
        uint columns = (ringSize - 1u - 2u * layers) / 2u;
        // An empty ring or zero layers leaves everything unchanged and returns 0.
        if (ringSize * layers == 0u) return 0;
        if (dimension is not 2u and not 3u) return -1;
        // At least four distinct perimeter nodes plus the closing repeat are needed.
        if (ringSize < 5u) return -2;
        if (ring.front() != ring.back()) return -2;
        if (!MeshChecks.AreIndicesInRange(ring, nodeCount)) return -2;
        // Layers must leave room for at least one column on each side.
        if (2u * layers >= ringSize - 1u) return -3;
        // Rejects an odd perimeter count that the integer division above truncated; for example,
        // ringSize 12 with layers 2 gives columns 3, and 2 × 5 = 10 differs from 11.
        if (2u * (columns + layers) != ringSize - 1u) return -3;
        if (pattern is < 0 or > 2) return -4;
        if (!triangles.empty() && triangles.rows() != 3u) return -5;
        // Grows both matrices in one step; new triangle columns start with a fill value and are
        // all overwritten below. If either resize fails, both are restored.
        if (!coords.resize(dimension, nodeCount + ((columns - 1u) * (layers - 1u)), 0.0) || !triangles.resize(3u, triangleCount + (2u * columns * layers), Convert.ToUInt32(999)))
        {
            coords.resize(dimension, nodeCount);
            triangles.resize(3u, triangleCount);
            return -199;
        }
        // Only interior grid positions (col 1..columns-1, row 1..layers-1) get new coordinates;
        // grid positions on the border map to existing ring nodes.
        for (uint col = 1u; col < columns; col++)
        {
            for (uint row = 1u; row < layers; row++)
            {
                MeshOps.AddElementLoad(col, row, columns, layers, nodeCount, ring, coords, dimension);
            }
        }
        // Next triangle column to write, starting after the triangles already present.
        uint column = triangleCount;
        for (uint col = 0u; col < columns; col++)
        {
            for (uint row = 0u; row < layers; row++)
            {
                // Corners of cell (col, row), taken in order around it: (col,row), (col+1,row),
                // (col+1,row+1), (col,row+1).
                uint corner1 = MeshOps.BoundaryNodeIndex(col, row, columns, layers, nodeCount, ring);
                uint corner2 = MeshOps.BoundaryNodeIndex(col + 1u, row, columns, layers, nodeCount, ring);
                uint corner3 = MeshOps.BoundaryNodeIndex(col + 1u, row + 1u, columns, layers, nodeCount, ring);
                uint corner4 = MeshOps.BoundaryNodeIndex(col, row + 1u, columns, layers, nodeCount, ring);
                // Pattern 0 splits every cell along corner2–corner4, and pattern 1 splits every
                // cell along corner1–corner3. Pattern 2 picks the split per cell from
                // MeshUtils.IsOddValue(col + row).
                bool flag = pattern == 0 || (pattern == 2 && MeshUtils.IsOddValue(col + row));
                uint firstRow = 0u;
                if (flag)
                {
                    triangles.insertAt(firstRow, column, corner1);
                    triangles.insertAt(firstRow + 1u, column, corner2);
                    triangles.insertAt(firstRow + 2u, column, corner4);
                    triangles.insertAt(firstRow, column + 1u, corner2);
                    triangles.insertAt(firstRow + 1u, column + 1u, corner3);
                    triangles.insertAt(firstRow + 2u, column + 1u, corner4);
                }
                else
                {
                    triangles.insertAt(firstRow, column, corner1);
                    triangles.insertAt(firstRow + 1u, column, corner2);
                    triangles.insertAt(firstRow + 2u, column, corner3);
                    triangles.insertAt(firstRow, column + 1u, corner1);
                    triangles.insertAt(firstRow + 1u, column + 1u, corner3);
                    triangles.insertAt(firstRow + 2u, column + 1u, corner4);
                }
                // Each cell fills two triangle columns.
                column += 2u;
            }
        }
        return 0;
    }
    /// <summary>
    /// Swaps the entry at row 0 with the entry at row 2 in every column, which swaps the first and
    /// third node of each triangle. Returns -1 if there are fewer than 3 rows, and 0 with nothing
    /// done if there are no columns.
    /// </summary>
    public static int SwapColumnPairs(devDept.Meshing.dense2D_uint connectivity)
    {
        uint position = connectivity.begin();
        uint columns = connectivity.cols();
        uint rows = connectivity.rows();
        uint ld = connectivity.ld();
        if (columns == 0u) return 0;
        if (rows < 3u) return -1;
        for (uint k = 0u; k < columns; k++)
        {
            ArrayAlgorithms.SwapDense2DElements(position, position + 2u, connectivity);
            // Steps by the leading dimension rather than by the row count, so any padding between
            // columns is skipped.
            position += ld;
        }
        return 0;
    }
    /// <summary>
    /// Entry point for triangles only, with no prescribed edge nodes.
    /// </summary>
    public static int BuildSimpleMesh(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint interiorNodeCount)
    {
        var edges = new devDept.Meshing.dense2D_uint();
        return BuildMeshWithSizes(coords, triangles, edgeNodeCount, interiorNodeCount, edges);
    }
    /// <summary>
    /// Supplies an empty quad matrix and zero quad interior nodes.
    /// </summary>
    public static int BuildMeshWithSizes(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint interiorNodeCount, devDept.Meshing.dense2D_uint edges)
    {
        var quads = new devDept.Meshing.dense2D_uint();
        return BuildElementsWithDefaults(coords, quads, triangles, edgeNodeCount, 0u, interiorNodeCount, edges);
    }
    public static int BuildElementsWithDefaults(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint quads, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint quadInteriorCount, uint triangleInteriorCount, devDept.Meshing.dense2D_uint edges)
    {
        var metrics = new devDept.Meshing.dense1D();
        return BuildElementsByDimension(coords, quads, triangles, edgeNodeCount, quadInteriorCount, triangleInteriorCount, edges, metrics);
    }
    /// <summary>
    /// Builds an ElementSet for 2 or 3 coordinates; any other row count returns -1 without building
    /// anything.
    /// </summary>
    public static int BuildElementsByDimension(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint quads, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint quadInteriorCount, uint triangleInteriorCount, devDept.Meshing.dense2D_uint edges, devDept.Meshing.dense1D metrics)
    {
        uint dimension = coords.rows();
        int result = -1;
        if (dimension == 2u)
        {
            var elementSet2 = new ElementSet(new SegmentMath(2u));
            result = BuildElementsCore(coords, quads, triangles, edgeNodeCount, quadInteriorCount, triangleInteriorCount, edges, elementSet2);
        }
        else if (dimension == 3u)
        {
            var elementSet3 = new ElementSet(new SegmentMath(3u));
            result = BuildElementsCore(coords, quads, triangles, edgeNodeCount, quadInteriorCount, triangleInteriorCount, edges, elementSet3);
        }
        return result;
    }
    /// <summary>
    /// Converts linear quads (4 rows) and triangles (3 rows) into higher-order elements. A quad
    /// column becomes 4 corners, then edgeNodeCount nodes for each of its 4 edges in corner order,
    /// then quadInteriorCount interior nodes; triangles follow the same layout with 3 corners.
    /// Example: edgeNodeCount 2 with quadInteriorCount 4 gives 4 + 8 + 4 = 16 rows per quad.
    /// </summary>
    public static int BuildElementsCore(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint quads, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint quadInteriorCount, uint triangleInteriorCount, devDept.Meshing.dense2D_uint edges, ElementSet elementSet)
    {
        uint quadCount = quads.cols();
        uint triangleCount = triangles.cols();
        uint dimension = coords.rows();
        uint nodeCount = coords.cols();
        // First free node index; it grows as edges receive their node ranges.
        uint nextNode = nodeCount;
        var edgeMap = new Dictionary<EdgeKey, uint>(new EdgeKey.EdgeComparer(8));
        if (quadCount + triangleCount == 0u) return 0;
        if (edgeNodeCount == 0u && quadInteriorCount == 0u && triangleInteriorCount == 0u) return 0;
        if (coords.rows() is not 2u and not 3u) return -1;
        if (!MeshChecks.CheckConnectivity(quads, ElementFlags.CM2_FACEQ4, nodeCount)) return -2;
        if (!MeshChecks.CheckConnectivity(triangles, ElementFlags.CM2_FACET3, nodeCount)) return -3;
        // The quad interior count must be a perfect square so that it fills a side × side grid: 4
        // passes, 3 returns -5.
        if (Math.Sqrt(quadInteriorCount) * Math.Sqrt(quadInteriorCount) != quadInteriorCount) return -5;
        if (triangleInteriorCount != 0u && triangleInteriorCount != 1u && triangleInteriorCount != 3u) return -6;
        if (!edges.empty())
        {
            // Each prescribed edge column holds its two end nodes followed by its edge nodes.
            if (edges.rows() != 2u + edgeNodeCount) return -7;
            if (!MeshChecks.AreIndicesInRange(edges, nodeCount)) return -7;
        }
        // Prescribed edges are entered first, so AssignEdgeIndices skips them and their existing
        // nodes are reused. Their indices are below nodeCount, so InterpolateValues does not move
        // those nodes.
        MapTriangleEdges(edges, edgeMap);
        if (edgeNodeCount > 0u)
        {
            // Each new edge reserves edgeNodeCount consecutive indices. Example: nodeCount 10 and
            // edgeNodeCount 2 give the first new edge nodes 10 and 11, and the next edge 12 and
            // 13. This step must run before the resize below, because AssignEdgeIndices takes the
            // corner count from the current row count.
            AssignEdgeIndices(quads, edgeNodeCount, ref nextNode, edgeMap);
            AssignEdgeIndices(triangles, edgeNodeCount, ref nextNode, edgeMap);
        }
        // Quad interior nodes are placed right after the edge nodes, and triangle interior nodes
        // follow them. On any failed resize all three matrices return to their linear sizes.
        if (!quads.resize(4u + (4u * edgeNodeCount) + quadInteriorCount, quadCount) || !triangles.resize(3u + (3u * edgeNodeCount) + triangleInteriorCount, triangleCount) || !coords.resize(dimension, nextNode + (quadInteriorCount * quadCount) + (triangleInteriorCount * triangleCount), 0.0))
        {
            quads.resize(4u, quadCount);
            triangles.resize(3u, triangleCount);
            coords.resize(dimension, nodeCount);
            return -199;
        }
        if (edgeNodeCount > 0u)
        {
            // Coordinates for new edge nodes are computed before the element columns receive their
            // indices.
            InterpolateValues(coords, edgeNodeCount, nodeCount, edgeMap, elementSet);
            MapBoundaryIndices(edgeMap, edgeNodeCount, triangles, new Triangle());
            // Quad edges run from each corner to the next, wrapping from corner 3 back to 0. Edge
            // corner's nodes go to rows 4 + corner × edgeNodeCount.
            for (uint k = 0u; k < quadCount; k++)
            {
                for (uint corner = 0u; corner < 4u; corner++)
                {
                    var quadKey = new EdgeKey();
                    quadKey.SetValueAt(0u, quads.functorMethod(corner, k));
                    quadKey.SetValueAt(1u, quads.functorMethod((corner + 1u) % 4u, k));
                    MarkEdgeBoundary(quadKey, edgeMap, edgeNodeCount, quads.data_col(k) + 4u + (corner * edgeNodeCount), quads);
                }
            }
        }
        if (quadInteriorCount > 0u) ProcessElements(coords, quads, edgeNodeCount, quadInteriorCount, nextNode, elementSet);
        if (triangleInteriorCount > 0u) ProcessLineElements(coords, triangles, edgeNodeCount, triangleInteriorCount, nextNode + (quadInteriorCount * quadCount), elementSet);
        return 0;
    }
    /// <summary>
    /// Gives every edge not yet in edgeMap a block of step indices, taken from nextIndex.
    /// Consecutive corners of each column form the edges, and the last corner wraps to the first.
    /// </summary>
    public static void AssignEdgeIndices(devDept.Meshing.dense2D_uint elements, uint step, ref uint nextIndex, Dictionary<EdgeKey, uint> edgeMap)
    {
        uint columns = elements.cols();
        uint rows = elements.rows();
        var key = new EdgeKey();
        for (uint col = 0u; col < columns; col++)
        {
            for (uint corner = 0u; corner < rows; corner++)
            {
                key = new EdgeKey();
                key.SetValueAt(0u, elements.functorMethod(corner, col));
                key.SetValueAt(1u, elements.functorMethod((corner + 1u) % rows, col));
                if (!edgeMap.ContainsKey(key))
                {
                    edgeMap[key] = nextIndex;
                    nextIndex += step;
                }
            }
        }
    }
    /// <summary>
    /// Same scheme for tetrahedron edges taken through TetraNodeSet. An edge is also skipped when
    /// nextIndex is already a value in the map, which requires a scan over all values.
    /// </summary>
    public static void AssignFaceIndices(devDept.Meshing.dense2D_uint elements, uint step, ref uint nextIndex, Dictionary<EdgeKey, uint> edgeMap, TetraNodeSet nodeSet)
    {
        uint columns = elements.cols();
        uint edgeCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_EDGES);
        uint k;
        for (k = 0u; k < columns; k++)
        {
            uint column = elements.data_col(k);
            for (uint edge = 0u; edge < edgeCount; edge++)
            {
                var key = new EdgeKey();
                TetraNodeSet.CopyEdgeNodesFrom2D(edge, column, elements, 0u, key.GetIndices());
                if (!edgeMap.ContainsKey(key) && !edgeMap.ContainsValue(nextIndex))
                {
                    edgeMap[key] = nextIndex;
                    nextIndex += step;
                }
            }
        }
    }
    /// <summary>
    /// Maps each prescribed edge (rows 0 and 1) to the index in row 2, its first edge node. A
    /// repeated edge keeps the value from its last column.
    /// </summary>
    public static void MapTriangleEdges(devDept.Meshing.dense2D_uint edges, Dictionary<EdgeKey, uint> edgeMap)
    {
        uint columns = edges.cols();
        var key = new EdgeKey();
        uint value;
        for (uint k = 0u; k < columns; k++)
        {
            key = new EdgeKey();
            key.SetValueAt(0u, edges.functorMethod(0u, k));
            key.SetValueAt(1u, edges.functorMethod(1u, k));
            value = edges.functorMethod(2u, k);
            edgeMap[key] = value;
        }
    }
    /// <summary>
    /// Reads the first edge-node index of each element edge back out of the element columns into
    /// edgeMap. Only EdgeKey and Triangle nodes set a non-zero edge count, so any other type leaves
    /// the map unchanged.
    /// </summary>
    public static void MapElementNodes(devDept.Meshing.dense2D_uint elements, uint step, Dictionary<EdgeKey, uint> edgeMap, ElementNode node)
    {
        var key = new EdgeKey();
        uint position = 0u;
        uint edgeCount = 0u;
        uint offset = 0u;
        if (node.GetType() == typeof(EdgeKey))
        {
            edgeCount = Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_EDGES);
            offset = Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
        }
        else if (node.GetType() == typeof(Triangle))
        {
            edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
            offset = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
        }
        uint k = 0u;
        uint columns = elements.cols();
        while (k < columns)
        {
            position = elements.data_col(k);
            for (uint count = 0u; count < edgeCount; count++)
            {
                if (node.GetType() == typeof(EdgeKey))
                {
                    key = new EdgeKey();
                    EdgeKey.CopyNodes(count, position, elements, 0u, key.GetIndices());
                }
                else if (node.GetType() == typeof(Triangle))
                {
                    key = new EdgeKey();
                    Triangle.CopyEdgeNodes(count, position, elements, 0u, key.GetIndices());
                }
                // Slot of edge count's first node: past the offset, then step slots per earlier
                // edge.
                edgeMap[key] = elements.getAt(position + offset + (count * step));
            }
            k++;
        }
    }
    /// <summary>
    /// Places the count nodes of every edge whose first index is at or above firstNewNode at start
    /// + t × (end - start), with t = (k + 1) / (count + 1). For count 2, t is 1/3 and 2/3. The
    /// nodes use consecutive columns from the edge's first index.
    /// </summary>
    public static void InterpolateValues(devDept.Meshing.dense2D coords, uint count, uint firstNewNode, Dictionary<EdgeKey, uint> edgeMap, ElementSet elementSet)
    {
        // The number of coordinates handled is taken from elementSet.tolerance.
        uint dimension = elementSet.tolerance;
        var key = new EdgeKey();
        uint node1 = 0u;
        uint node2 = 0u;
        uint position = 0u;
        uint index = 0u;
        uint start = 0u;
        var weight1 = new Complex();
        var weight2 = new Complex();
        uint setSize = elementSet.size();
        var delta = new double[dimension];
        uint ld = coords.ld();
        foreach (var current in edgeMap)
        {
            key = current.Key;
            index = current.Value;
            if (index >= firstNewNode)
            {
                node1 = key.ValueAt(0u);
                node2 = key.ValueAt(1u);
                start = coords.data_col(node1);
                uint end = coords.data_col(node2);
                position = coords.data_col(index);
                VectorKernels.DifferenceRange(end, coords, start, coords, 0u, delta, dimension);
                uint step = 0u;
                while (step < count)
                {
                    double t = (step + 1.0) / (count + 1.0);
                    // Weights are read only when both end nodes are inside the set. Unless both
                    // are set, t stays linear.
                    if (setSize > node1 && setSize > node2)
                    {
                        elementSet.ReadAt(node1, weight1);
                        elementSet.ReadAt(node2, weight2);
                        if (weight1.IsSet() && weight2.IsSet())
                        {
                            t = Interpolation.ParameterAt(t, (double)weight1, (double)weight2);
                        }
                    }
                    VectorKernels.copy_n(start, coords, position, coords, dimension);
                    VectorKernels.AddScaledRange(t, 0u, delta, position, (devDept.Meshing.dense1D)coords, dimension);
                    step += 1u;
                    position += ld;
                }
            }
        }
    }
    /// <summary>
    /// For each element edge, copies its end nodes into key and writes that edge's node indices
    /// into the element column through MarkEdgeBoundary. The shape's runtime type selects the edge
    /// count, the slot offset and how end nodes are read; with any other type nothing is written.
    /// </summary>
    public static void MapBoundaryIndices(Dictionary<EdgeKey, uint> edgeMap, uint step, devDept.Meshing.dense2D_uint elements, Triangle shape)
    {
        uint columns = elements.cols();
        var key = new EdgeKey();
        uint position = 0u;
        uint edgeCount = 0u;
        uint offset = 0u;
        if (shape.GetType() == typeof(TetraNodeSet))
        {
            edgeCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_EDGES);
            offset = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
        }
        else if (shape.GetType() == typeof(EdgeKey))
        {
            edgeCount = Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_EDGES);
            offset = Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
        }
        else if (shape.GetType() == typeof(Triangle))
        {
            edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
            offset = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
        }
        uint column = 0u;
        while (column < columns)
        {
            position = elements.data_col(column);
            for (uint count = 0u; count < edgeCount; count++)
            {
                if (shape.GetType() == typeof(TetraNodeSet))
                {
                    TetraNodeSet.CopyEdgeNodesFrom2D(count, position, elements, 0u, key.GetIndices());
                }
                else if (shape.GetType() == typeof(EdgeKey))
                {
                    EdgeKey.CopyNodes(count, position, elements, 0u, key.GetIndices());
                }
                else if (shape.GetType() == typeof(Triangle))
                {
                    Triangle.CopyEdgeNodes(count, position, elements, 0u, key.GetIndices());
                }
                MarkEdgeBoundary(key, edgeMap, step, position + offset + (count * step), elements);
            }
            column += 1u;
        }
    }
    /// <summary>
    /// Fills the count slots from position with the indices that start at the edge's mapped value,
    /// which is 0 if the key is missing. When the comparer's LastKey and key are not in the same
    /// order, the slots are reversed, so shared edge nodes follow this element's direction along
    /// the edge. A single node needs no reversal.
    /// </summary>
    public static void MarkEdgeBoundary(EdgeKey key, Dictionary<EdgeKey, uint> edgeMap, uint count, uint position, devDept.Meshing.dense2D_uint elements)
    {
        uint startPos = 0u;
        edgeMap.TryGetValue(key, out startPos);
        new EdgeKey.KeyHelper();
        bool flag = !EdgeKey.KeyHelper.IsOrdered(((EdgeKey.EdgeComparer)edgeMap.Comparer).LastKey, key);
        ArrayAlgorithms.FillDense2DRange(position, position + count, elements, startPos);
        if ((count > 1u) & flag)
        {
            ArrayAlgorithms.ReverseRangeChecked(position, position + count, (devDept.Meshing.dense1D_uint)elements);
        }
    }
    /// <summary>
    /// side = √interiorCount, and quad k gets side × side interior nodes starting at firstNode + k
    /// × side². Example: interiorCount 4 gives side 2, so quad 3 starts at firstNode + 12.
    /// </summary>
    public static void ProcessElements(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint quads, uint edgeNodeCount, uint interiorCount, uint firstNode, ElementSet elementSet)
    {
        uint columns = quads.cols();
        uint side = (uint)Math.Sqrt(interiorCount);
        for (uint k = 0u; k < columns; k++)
        {
            uint column = quads.data_col(k);
            ProcessElement(coords, column, quads, edgeNodeCount, side, firstNode + (k * side * side), elementSet);
        }
    }
    /// <summary>
    /// Places a side × side grid inside one quad by bilinear interpolation of its four corners. The
    /// parameters are u = (col + 1) / (side + 1) and v = (row + 1) / (side + 1); with side 2 each
    /// takes the values 1/3 and 2/3.
    /// </summary>
    public static void ProcessElement(devDept.Meshing.dense2D coords, uint column, devDept.Meshing.dense2D_uint quads, uint edgeNodeCount, uint side, uint firstNode, ElementSet elementSet)
    {
        uint dimension = elementSet.tolerance;
        uint node1 = quads.getAt(column);
        uint node2 = quads.getAt(column + 1u);
        uint node3 = quads.getAt(column + 2u);
        uint node4 = quads.getAt(column + 3u);
        uint position = coords.data_col(node1);
        uint position2 = coords.data_col(node2);
        uint position3 = coords.data_col(node3);
        uint position4 = coords.data_col(node4);
        uint target = coords.data_col(firstNode);
        var edge1 = new double[dimension];
        var edge2 = new double[dimension];
        var edge3 = new double[dimension];
        var edge4 = new double[dimension];
        var weight1 = new Complex(0.0);
        var weight2 = new Complex(0.0);
        var weight3 = new Complex(0.0);
        var weight4 = new Complex(0.0);
        bool flag = false;
        VectorKernels.DifferenceRange(position2, coords, position, coords, 0u, edge1, dimension);
        VectorKernels.DifferenceRange(position3, coords, position2, coords, 0u, edge2, dimension);
        VectorKernels.DifferenceRange(position3, coords, position4, coords, 0u, edge3, dimension);
        VectorKernels.DifferenceRange(position4, coords, position, coords, 0u, edge4, dimension);
        uint setSize = elementSet.size();
        // The weighted path is used only when every corner weight read is set.
        if (setSize > node1 && setSize > node2 && setSize > node3)
        {
            elementSet.ReadAt(node1, weight1);
            elementSet.ReadAt(node2, weight2);
            elementSet.ReadAt(node3, weight3);
            elementSet.ReadAt(node4, weight4);
            flag = (weight1.IsSet() && weight2.IsSet() && weight3.IsSet() && weight4.IsSet());
        }
        // Skips the corner and edge-node rows to reach the first interior slot of this column.
        column += 4u + (4u * edgeNodeCount);
        uint ld = coords.ld();
        for (uint row = 0u; row < side; row += 1u)
        {
            for (uint col = 0u; col < side; col += 1u)
            {
                quads.insert(column, firstNode);
                column += 1u;
                firstNode += 1u;
                double u = (col + 1.0) / (side + 1.0);
                double v = (row + 1.0) / (side + 1.0);
                if (flag)
                {
                    // Remaps the parameter on each side separately, then takes (u, v) where the
                    // line joining the bottom and top points crosses the line joining the left and
                    // right points. Without weights bottom = top = u and left = right = v, so u
                    // and v stay unchanged.
                    double bottom = Interpolation.ParameterAt(u, (double)weight1, (double)weight2);
                    double top = Interpolation.ParameterAt(u, (double)weight4, (double)weight3);
                    double left = Interpolation.ParameterAt(v, (double)weight1, (double)weight4);
                    double right = Interpolation.ParameterAt(v, (double)weight2, (double)weight3);
                    double denominator = 1.0 - ((bottom - top) * (left - right));
                    u = (bottom - left * (bottom - top)) / denominator;
                    v = (left - bottom * (left - right)) / denominator;
                }
                // Clears the target node, then adds each corner scaled by its bilinear weight; the
                // four weights sum to 1.
                VectorKernels2.copy_n(0.0, target, (devDept.Meshing.dense1D)coords, dimension);
                VectorKernels.AddScaledRange((1.0 - u) * (1.0 - v), position, coords, target, coords, dimension);
                VectorKernels.AddScaledRange(u * (1.0 - v), position2, coords, target, coords, dimension);
                VectorKernels.AddScaledRange(u * v, position3, coords, target, coords, dimension);
                VectorKernels.AddScaledRange((1.0 - u) * v, position4, coords, target, coords, dimension);
                target += ld;
            }
        }
    }
    /// <summary>
    /// Triangle k gets interiorCount interior nodes starting at firstNode + k × interiorCount.
    /// </summary>
    public static void ProcessLineElements(devDept.Meshing.dense2D coords, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint interiorCount, uint firstNode, ElementSet elementSet)
    {
        uint columns = triangles.cols();
        for (uint k = 0u; k < columns; k++)
        {
            uint column = triangles.data_col(k);
            ProcessLineElement(coords, column, triangles, edgeNodeCount, interiorCount, firstNode + (k * interiorCount), elementSet);
        }
    }
    /// <summary>
    /// Places interior nodes at node3 + u × (node1 − node3) + v × (node2 − node3). With
    /// interiorCount 1 the single node sits at the centroid, u = v = 1/3. With interiorCount 3 the
    /// nodes are at (u, v) = (1/6, 1/6), (1/3, 1/6) and (1/6, 1/3). Any other count adds nothing.
    /// </summary>
    public static void ProcessLineElement(devDept.Meshing.dense2D coords, uint column, devDept.Meshing.dense2D_uint triangles, uint edgeNodeCount, uint interiorCount, uint firstNode, ElementSet elementSet)
    {
        uint dimension = elementSet.tolerance;
        uint node1 = triangles.getAt(column);
        uint node2 = triangles.getAt(column + 1u);
        uint node3 = triangles.getAt(column + 2u);
        uint position = coords.data_col(node1);
        uint position2 = coords.data_col(node2);
        uint position3 = coords.data_col(node3);
        uint target = coords.data_col(firstNode);
        var edge1 = new double[dimension];
        var edge2 = new double[dimension];
        var weight1 = new Complex(0.0);
        var weight2 = new Complex(0.0);
        var weight3 = new Complex(0.0);
        bool flag = false;
        VectorKernels.DifferenceRange(position, coords, position3, coords, 0u, edge1, dimension);
        VectorKernels.DifferenceRange(position2, coords, position3, coords, 0u, edge2, dimension);
        uint setSize = elementSet.size();
        // Each parameter is remapped along its own edge from node3 only when every corner weight
        // is set.
        if (setSize > node1 && setSize > node2 && setSize > node3)
        {
            elementSet.ReadAt(node1, weight1);
            elementSet.ReadAt(node2, weight2);
            elementSet.ReadAt(node3, weight3);
            flag = (weight1.IsSet() && weight2.IsSet() && weight3.IsSet());
        }
        // Skips corner and edge-node rows to reach the first interior slot.
        column += 3u + (3u * edgeNodeCount);
        if (interiorCount == 1u)
        {
            triangles.insert(column, firstNode);
            column += 1u;
            firstNode += 1u;
            double u = 1.0 / 3.0;
            double v = 1.0 / 3.0;
            if (flag)
            {
                u = Interpolation.ParameterAt(u, (double)weight3, (double)weight1);
                v = Interpolation.ParameterAt(v, (double)weight3, (double)weight2);
            }
            VectorKernels.copy_n(position3, coords, target, coords, dimension);
            VectorKernels.AddScaledRange(u, 0u, edge1, target, (devDept.Meshing.dense1D)coords, dimension);
            VectorKernels.AddScaledRange(v, 0u, edge2, target, (devDept.Meshing.dense1D)coords, dimension);
            return;
        }
        if (interiorCount == 3u)
        {
            triangles.insert(column, firstNode);
            column += 1u;
            firstNode += 1u;
            double u = 1.0 / 6.0;
            double v = 1.0 / 6.0;
            if (flag)
            {
                u = Interpolation.ParameterAt(u, (double)weight3, (double)weight1);
                v = Interpolation.ParameterAt(v, (double)weight3, (double)weight2);
            }
            VectorKernels.copy_n(position3, coords, target, coords, dimension);
            VectorKernels.AddScaledRange(u, 0u, edge1, target, (devDept.Meshing.dense1D)coords, dimension);
            VectorKernels.AddScaledRange(v, 0u, edge2, target, (devDept.Meshing.dense1D)coords, dimension);
            triangles.insert(column, firstNode);
            column += 1u;
            firstNode += 1u;
            // Each further interior node uses the next coordinate column.
            target += coords.ld();
            u = 1.0 / 3.0;
            v = 1.0 / 6.0;
            if (flag)
            {
                u = Interpolation.ParameterAt(u, (double)weight3, (double)weight1);
                v = Interpolation.ParameterAt(v, (double)weight3, (double)weight2);
            }
            VectorKernels.copy_n(position3, coords, target, coords, dimension);
            VectorKernels.AddScaledRange(u, 0u, edge1, target, (devDept.Meshing.dense1D)coords, dimension);
            VectorKernels.AddScaledRange(v, 0u, edge2, target, (devDept.Meshing.dense1D)coords, dimension);
            triangles.insert(column, firstNode);
            column += 1u;
            firstNode += 1u;
            target += coords.ld();
            u = 1.0 / 6.0;
            v = 1.0 / 3.0;
            if (flag)
            {
                u = Interpolation.ParameterAt(u, (double)weight3, (double)weight1);
                v = Interpolation.ParameterAt(v, (double)weight3, (double)weight2);
            }
            VectorKernels.copy_n(position3, coords, target, coords, dimension);
            VectorKernels.AddScaledRange(u, 0u, edge1, target, (devDept.Meshing.dense1D)coords, dimension);
            VectorKernels.AddScaledRange(v, 0u, edge2, target, (devDept.Meshing.dense1D)coords, dimension);
        }
    }
}

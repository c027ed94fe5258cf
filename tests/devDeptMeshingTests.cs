/*
 * Exercises a meshing library with xUnit facts: tetrahedron conversion to elements with edge
 * nodes, boundary-face ownership, vector kernels that read operands from an offset into flat
 * arrays or matrix columns, triangle refinement with edge nodes, a unique-value list, and private
 * search helpers of MeshRefiner3 reached by reflection. In every builder, rows hold coordinates or
 * local corners and columns hold nodes or elements, so in a 3-row matrix column 1 starts at flat
 * position 3. Each fact builds fresh matrices through the shared helpers, because convert_TH4 and
 * the mesh builders grow their inputs in place.
 */
using System;
using System.Reflection;
using devDept.Meshing;
using Xunit;

public class devDeptMeshingTests
{
    // One tetrahedron: nodes 0..3 at the origin and the unit points on the axes.
    private static dense2D Corners()
    {
        // Only the three nonzero coordinates are inserted: node 1 gets x = 1, node 2 gets y = 1
        // and node 3 gets z = 1, while node 0's column is left as created.
        var pos = new dense2D(3u, 4u);
        pos.insertAt(0u, 1u, 1.0);
        pos.insertAt(1u, 2u, 1.0);
        pos.insertAt(2u, 3u, 1.0);
        return pos;
    }

    private static dense2D_uint OneTetra()
    {
        // One column for the single element, whose local corner i names node i.
        var connect = new dense2D_uint(4u, 1u);
        for (uint i = 0; i < 4u; i++) connect.insertAt(i, 0u, i);
        return connect;
    }

    [Fact]
    public void ConvertTH4_OneTetrahedron_AddsSixMidpointNodes()
    {
        dense2D pos = Corners();
        dense2D_uint connect = OneTetra();

        // The element count 1u matches connect's single column; pos and connect are grown in
        // place, and the asserts below read them afterward.
        int result = GlobalMembers.convert_TH4(pos, connect, 1u, 0u, 0u, new dense2D_uint(), new dense2D_uint());

        Assert.Equal(0, result);
        // Four corners plus one new node for each of a tetrahedron's six edges gives 10 columns,
        // and connect gains the same six rows.
        Assert.Equal(10u, pos.cols());
        Assert.Equal(10u, connect.rows());
        Assert.Equal(1u, connect.cols());
        for (uint i = 0; i < 4u; i++) Assert.Equal(i, connect.functorMethod(i, 0u));
        // Each new node sits halfway along an edge of the tetrahedron, and each edge gets one.
        var seen = new bool[4, 4];
        // Each row 4 to 9 is matched against all six corner pairs c < d; for example, a node at
        // (0.5, 0, 0) matches pair 0-1.
        for (uint k = 4u; k < 10u; k++)
        {
            uint node = connect.functorMethod(k, 0u);
            Assert.InRange(node, 4u, 9u);
            int a = -1, b = -1;
            for (uint c = 0; c < 4u; c++)
                for (uint d = c + 1; d < 4u; d++)
                {
                    bool mid = true;
                    for (uint r = 0; r < 3u; r++)
                        mid &= Math.Abs(pos.functorMethod(r, node) - 0.5 * (pos.functorMethod(r, c) + pos.functorMethod(r, d))) < 1e-12;
                    // If several pairs matched, the last would win; here the six midpoints are all
                    // distinct, so at most one pair matches.
                    if (mid) { a = (int)c; b = (int)d; }
                }
            Assert.True(a >= 0, "node " + node + " is not an edge midpoint");
            // A second row landing on the same edge fails here, so six passing rows cover all six
            // edges exactly once.
            Assert.False(seen[a, b]);
            seen[a, b] = true;
        }
        // The first 4 nodes keep their place.
        Assert.Equal(1.0, pos.functorMethod(0u, 1u));
        // Together with the previous check, node 1's x and node 3's z still read 1, so the
        // appended nodes didn't overwrite the corners.
        Assert.Equal(1.0, pos.functorMethod(2u, 3u));
    }

    [Fact]
    public void ConvertTH4_RejectsBadInput()
    {
        // Only two rows, so each node lacks a z coordinate, and the call reports -1.
        var flat = new dense2D(2u, 4u);
        Assert.Equal(-1, GlobalMembers.convert_TH4(flat, OneTetra(), 1u, 0u, 0u, new dense2D_uint(), new dense2D_uint()));

        dense2D pos = Corners();
        dense2D_uint connect = OneTetra();
        // Same valid mesh as above, but the fourth argument is 2u instead of 0u, which yields -7.
        Assert.Equal(-7, GlobalMembers.convert_TH4(pos, connect, 1u, 2u, 0u, new dense2D_uint(), new dense2D_uint()));
        // A rejected call leaves the mesh as it was.
        Assert.Equal(4u, pos.cols());
        // The second rejected call leaves pos at 4 columns and connect at 4 rows, so nothing is
        // appended before the check fails.
        Assert.Equal(4u, connect.rows());
    }

    [Fact]
    public void ElementsOnBoundaries_OneTetrahedron_OwnsEveryFace()
    {
        // The boundary matrix starts empty (3 rows, 0 columns); connectM and connectB are then
        // filled by CopyFrom.
        var data = new Tetramesh.data_type(Corners(), new dense2D_uint(3u, 0u));
        data.connectM.CopyFrom(OneTetra());
        var faces = new dense2D_uint(3u, 4u);
        // Face f lists the three corners other than corner f, so the four faces cover the
        // tetrahedron's whole surface.
        uint[,] sides = { { 1, 2, 3 }, { 0, 3, 2 }, { 0, 1, 3 }, { 0, 2, 1 } };
        for (uint f = 0; f < 4u; f++)
            for (uint r = 0; r < 3u; r++) faces.insertAt(r, f, sides[f, r]);
        data.connectB.CopyFrom(faces);
        var owners = new dense1D_uint();
        // Passed by ref and set by the call to the number of owners it wrote.
        uint count = 0;

        data.get_elements_on_boundaries(owners, ref count);

        // All four faces belong to the only element, so each owner entry is element 0.
        Assert.Equal(4u, count);
        for (uint f = 0; f < 4u; f++) Assert.Equal(0u, owners.getAt(f));
    }

    [Fact]
    public void CrossProduct_ReadsLeftFromLeftIndex()
    {
        // x × y = z, with x stored at position 3, behind three other values.
        var right = new double[] { 0.0, 1.0, 0.0 };
        var result = new double[3];
        // The leading 3u makes the left operand start at position 3. Reading from 0 instead would
        // take (9, 9, 9), and (9, 9, 9) × (0, 1, 0) = (−9, 0, 9), so the result (0, 0, 1) shows
        // that the offset is used.
        VectorKernels.CrossProduct(3u, new double[] { 9.0, 9.0, 9.0, 1.0, 0.0, 0.0 }, 0u, right, 0u, result);
        Assert.Equal(new[] { 0.0, 0.0, 1.0 }, result);

        // The matrix_fixed form: column 1 of a 3x2 matrix (position 3).
        var columns = new matrix_fixed(3u, 2u);
        // Column 0 is filled with 9s, so a read from offset 0 would give (−9, 0, 9) as above.
        for (uint r = 0; r < 3u; r++) columns.insertAt(r, 0u, 9.0);
        columns.insertAt(0u, 1u, 1.0);
        result = new double[3];
        // The matrix_fixed overload takes the same flat offset: 3 rows per column puts column 1 at
        // position 3.
        VectorKernels.CrossProduct(3u, columns, 0u, right, 0u, result);
        Assert.Equal(new[] { 0.0, 0.0, 1.0 }, result);
    }

    [Fact]
    public void SquaredDistancePair_OfMatrixColumns_ReadsFromTheirOffsets()
    {
        // Column 1 (position 3) holds (1, 2), column 0 holds (0, 0).
        var columns = new matrix_fixed(3u, 2u);
        columns.insertAt(0u, 1u, 1.0);
        columns.insertAt(1u, 1u, 2.0);
        // Column 1 is (1, 2, 0) and column 0 is (0, 0, 0), so the squared distance is 1² + 2² + 0²
        // = 5.
        Assert.Equal(5.0, VectorKernels.SquaredDistancePair(3u, columns, 0u, columns));
    }

    [Fact]
    public void ScaledDifferenceRange_OfThree_ScalesTheDifference()
    {
        // Column 0 is (5, 5, 5) and column 1 is (3, 3, 3), starting at flat positions 0 and 3.
        var points = new dense2D(3u, 2u);
        for (uint r = 0; r < 3u; r++) { points.insertAt(r, 0u, 5.0); points.insertAt(r, 1u, 3.0); }
        var result = new double[3];
        // Each entry is 2.0 × (value at offset 0 − value at offset 3) = 2 × (5 − 3) = 4; the
        // reverse order would give −4.
        VectorKernels.ScaledDifferenceRange(2.0, 0u, points, 3u, points, 0u, result, 3u);
        Assert.Equal(new[] { 4.0, 4.0, 4.0 }, result);
    }

    [Fact]
    public void InterpolateEdge_GivesTheEdgeMidpoint()
    {
        var editor = new MeshEditor();
        editor.Points.AppendColumn(new[] { 2.0, 4.0, 6.0 });
        editor.Points.AppendColumn(new[] { 4.0, 8.0, 10.0 });
        var position = new double[3];
        // Half the sum of the two appended columns: ((2 + 4) / 2, (4 + 8) / 2, (6 + 10) / 2) = (3,
        // 6, 8).
        editor.InterpolateEdge(new EdgeKey(0u, 1u), position);
        Assert.Equal(new[] { 3.0, 6.0, 8.0 }, position);
    }

    [Fact]
    public void Cross2D_ReadsRightFromRightIndex()
    {
        // x × y = 1, with y stored at position 2 of the right array.
        Assert.Equal(1.0, VectorKernels.Cross2D(0u, new[] { 1.0, 0.0 }, 2u, new[] { 9.0, 9.0, 0.0, 1.0 }));
    }

    [Fact]
    public void MultiplyAdd_LeftWithFewerRowsThanRightHasColumns_StaysInsideLeft()
    {
        // 2x4 times 4x5 is 40 multiplications, so only entries with row <= column are updated.
        var left = new matrix_fixed(1.0, 2u, 4u);
        var right = new matrix_fixed(1.0, 4u, 5u);
        var result = new matrix_fixed(2u, 5u);

        // A and B are all ones, so each updated entry gains 1.0 × four products of 1 × 1 = 4.
        AdjacencyOps.MultiplyAdd(1.0, left, right, result, 0u, 0);

        for (uint c = 0; c < 5u; c++)
        {
            Assert.Equal(4.0, result.functorMethod(0u, c));
            // Row 1, column 0 is the one entry with row > column, so it stays at the matrix's
            // starting zero.
            Assert.Equal(c >= 1u ? 4.0 : 0.0, result.functorMethod(1u, c));
        }
    }

    [Fact]
    public void TetraNodeSet_FromFlatArrayWithOffset_TakesFourNodes()
    {
        // Offset 4 into the eight-value array selects the last four values, 4 to 7.
        var tetra = new TetraNodeSet(4u, new uint[] { 0, 1, 2, 3, 4, 5, 6, 7 });
        Assert.Equal(new uint[] { 4, 5, 6, 7 }, tetra.GetIndices());
    }

    [Fact]
    public void Acceptor_ComputeValue_WithoutAPath_ReturnsZero()
    {
        // Positions and both topologies have zero columns, so there is no element for the acceptor
        // to walk through.
        var locator = new NearestLocator(new dense2D(3u, 0u), new dense2D_uint(4u, 0u), new dense2D_uint(4u, 0u), new dense1D_uint());
        var acceptor = new Acceptor(new ElementSet(new SegmentMath(3u)), locator, false, new MeshEditor.ColorFilter(new dense1D_int()));
        Assert.Equal(0.0, acceptor.ComputeValue(new double[3], new[] { 1.0, 0.0, 0.0 }));
    }

    // The unit square's corners 0..3 in coords, and its two triangles 0-1-2 and 1-3-2, which share the side 1-2.
    private static dense2D_uint TwoTriangles(dense2D coords)
    {
        // Corners 0 to 3 sit at (0,0), (1,0), (0,1) and (1,1), so coords needs at least 2 rows and
        // 4 columns.
        double[,] xy = { { 0, 0 }, { 1, 0 }, { 0, 1 }, { 1, 1 } };
        for (uint n = 0; n < 4u; n++) { coords.insertAt(0u, n, xy[n, 0]); coords.insertAt(1u, n, xy[n, 1]); }
        var triangles = new dense2D_uint(3u, 2u);
        uint[,] corners = { { 0, 1, 2 }, { 1, 3, 2 } };
        for (uint t = 0; t < 2u; t++)
            for (uint r = 0; r < 3u; r++) triangles.insertAt(r, t, corners[t, r]);
        return triangles;
    }

    [Fact]
    public void BuildSimpleMesh_SharedEdge_EachTriangleOrdersItsEdgeNodesFromItsOwnCorner()
    {
        // Two triangles share the side 1-2, which the second one walks from 2 to 1.
        var coords = new dense2D(2u, 4u);
        dense2D_uint triangles = TwoTriangles(coords);

        // Returns 0 and grows both inputs. Rows 3 + 2e and 4 + 2e of a triangle then hold the two
        // nodes of its edge e.
        Assert.Equal(0, MeshBuilder.BuildSimpleMesh(coords, triangles, 2u, 0u));

        // Edge e of a triangle runs from corner m[e] to corner m[e + 1]; its first node lies a
        // third of the way along it.
        uint[] m = { 1, 2, 0, 1 };
        for (uint t = 0; t < 2u; t++)
            for (uint e = 0; e < 3u; e++)
            {
                uint from = triangles.functorMethod(m[e], t), to = triangles.functorMethod(m[e + 1], t);
                // Only the first node of each edge's pair is checked, and it must lie nearest that
                // triangle's own start corner even on the shared side.
                uint node = triangles.functorMethod(3u + 2u * e, t);
                for (uint r = 0; r < 2u; r++)
                    Assert.Equal((2.0 * coords.functorMethod(r, from) + coords.functorMethod(r, to)) / 3.0, coords.functorMethod(r, node), 12);
            }
    }

    [Fact]
    public void BuildMeshWithSizes_ReusesTheNodesOfEverySuppliedEdge()
    {
        // Corners 0..3, then the caller's nodes 4,5 on side 0-1 and 6,7 on side 1-2.
        var coords = new dense2D(2u, 8u);
        dense2D_uint triangles = TwoTriangles(coords);
        // Each column holds the side's two end nodes, then the two nodes already placed on it.
        var edges = new dense2D_uint(4u, 2u);
        uint[,] supplied = { { 0, 1, 4, 5 }, { 1, 2, 6, 7 } };
        for (uint k = 0; k < 2u; k++)
            for (uint r = 0; r < 4u; r++) edges.insertAt(r, k, supplied[k, r]);

        Assert.Equal(0, MeshBuilder.BuildMeshWithSizes(coords, triangles, 2u, 0u, edges));

        // Only the three sides not supplied get new nodes: 8 + 3 * 2.
        Assert.Equal(14u, coords.cols());
        // Side 0-1 is edge 2 of the first triangle (rows 7, 8), side 1-2 its edge 0 (rows 3, 4).
        Assert.Equal(4u, triangles.functorMethod(7u, 0u));
        // Triangle 0 walks side 0-1 in the same direction as supplied, so its rows 7 and 8 hold 4
        // then 5 unchanged.
        Assert.Equal(5u, triangles.functorMethod(8u, 0u));
        // Its edge 0 also runs 1 to 2 as supplied, giving 6 then 7.
        Assert.Equal(6u, triangles.functorMethod(3u, 0u));
        Assert.Equal(7u, triangles.functorMethod(4u, 0u));
    }

    [Fact]
    public void UniqueValueList_KeepsItsOwnLookup_AndHoldsTheValuesOfASetOrARange()
    {
        var source = new UniqueValueList();
        source.push_back(1.0);
        source.push_back(2.0);
        var copy = new UniqueValueList();
        // AssignFrom copies the values and reports success; the next lines show the two lists then
        // change independently.
        Assert.True(copy.AssignFrom(source));
        copy.push_back(3.0);
        Assert.False(source.ContainsValue(3.0));
        source.push_back(3.0);
        // The source holds 1, 2 and 3 in insertion order, so 3.0 is at index 2.
        Assert.Equal(2u, source.IndexOfValue(3.0));
        copy.clear();
        // Clearing the copy leaves the source's values and lookup in place.
        Assert.True(source.ContainsValue(1.0));

        var sorted = new UniqueValueList();
        // Whatever order the set yields, the values come back ascending: 3, 5, 9, so 9 sits at
        // index 2.
        Assert.True(sorted.AssignFromSet(new System.Collections.Generic.HashSet<uint> { 5u, 3u, 9u }));
        Assert.Equal(new[] { 3.0, 5.0, 9.0 }, sorted.ToArray());
        Assert.Equal(2u, sorted.IndexOfValue(9.0));

        // Takes the first two values (3 and 5) of the sorted list and indexes them anew; 9 lies
        // outside the range and is absent.
        var part = new UniqueValueList(0u, 2u, sorted);
        Assert.Equal(new[] { 3.0, 5.0 }, part.ToArray());
        Assert.Equal(1u, part.IndexOfValue(5.0));
        Assert.False(part.ContainsValue(9.0));
    }

    [Fact]
    public void Tetramesh_WithoutValidToken_Throws()
    {
        // Both a null token and an arbitrary short string make construction throw.
        Assert.ThrowsAny<Exception>(() => new Tetramesh(null));
        Assert.ThrowsAny<Exception>(() => new Tetramesh("x"));
    }

    [Fact]
    public void ConvertTH4_SharedEdge_EachTetrahedronOrdersItsEdgeNodesFromItsOwnCorner()
    {
        // Two tetrahedra that walk their shared edges 0-1 and 0-2 in opposite directions.
        dense2D pos = Corners();
        // Widens positions to five nodes; column 4 is then set to (1, 1, 1).
        pos.resize(3u, 5u);
        for (uint r = 0; r < 3u; r++) pos.insertAt(r, 4u, 1.0);
        var connect = new dense2D_uint(4u, 2u);
        // The second element lists node 1 before node 0, so it walks edges 0-1 and 0-2 opposite to
        // the first.
        uint[][] tetras = { new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 1u, 0u, 2u, 4u } };
        for (uint k = 0; k < 2u; k++)
            for (uint i = 0; i < 4u; i++) connect.insertAt(i, k, tetras[k][i]);

        Assert.Equal(0, GlobalMembers.convert_TH4(pos, connect, 2u, 0u, 0u, new dense2D_uint(), new dense2D_uint()));

        for (uint k = 0; k < 2u; k++)
            for (uint e = 0; e < 6u; e++)
            {
                uint first = 0u, second = 0u;
                // Fills the local corner pair of edge e; only the first corner is used, as the
                // edge's start.
                TetraNodeSet.GetOtherTwo(e, ref first, ref second);
                uint corner = connect.functorMethod(first, k);
                Func<uint, double> distance = row =>
                {
                    double sum = 0.0;
                    for (uint r = 0; r < 3u; r++) sum += Math.Pow(pos.functorMethod(r, connect.functorMethod(row, k)) - pos.functorMethod(r, corner), 2);
                    return sum;
                };
                // Each edge's first node (row 4 + 2e) must be nearer the element's own start
                // corner than its second node (row 5 + 2e).
                Assert.True(distance(4u + 2u * e) < distance(5u + 2u * e), "element " + k + ", edge " + e);
            }
    }

    // Columns of four: a tetrahedron's nodes or its neighbours, one column per element.
    private static SparseColumnMatrix Columns(params uint[][] columns)
    {
        // Four rows per column; each AddColumn appends one element.
        var matrix = new SparseColumnMatrix(4u);
        foreach (uint[] column in columns) matrix.AddColumn(column);
        return matrix;
    }

    private static MeshWorkspace Workspace(uint[] indices, uint[] ranks)
    {
        var workspace = new MeshWorkspace();
        foreach (uint index in indices) workspace.AddIndex(index);
        foreach (uint rank in ranks)
        {
            // Every rank is pushed together with a value of 1.0, so Ranks and Values keep the same
            // length.
            workspace.Ranks.push_back(rank);
            workspace.Values.push_back(1.0);
        }
        return workspace;
    }

    private static object CallRefiner(MeshRefiner3 refiner, string name, object[] args)
    {
        // Invoke writes ref and out results back into args, which is how args[5] carries the found
        // edge afterward.
        return typeof(MeshRefiner3).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(refiner, args);
    }

    [Fact]
    public void MeshRefiner3_SearchesFromTheFirstElementAndTheFirstFace()
    {
        var refiner = new MeshRefiner3();
        var tracker = new CapacityTracker();
        tracker.Mark(1u);
        var boundary = new FaceCollector(new TetraNodeSet(), false);
        for (uint node = 0; node < 4u; node++) boundary.FlagNode(node);
        // All four nodes of the element are flagged, and 0-1 is added as the only edge.
        boundary.AddEdge(new EdgeKey(0u, 1u), false);

        // The boundary edge 0-1 of the only element is found.
        object[] args = { Workspace(new uint[] { 0u }, new uint[0]), Columns(new uint[] { 0u, 1u, 2u, 3u }),
            Columns(new uint[] { 1u, 1u, 1u, 1u }), boundary, tracker, new EdgeKey(), new TetraNodeSet() };
        Assert.True((bool)CallRefiner(refiner, "FindCollapsibleEdge", args));
        var found = (EdgeKey)args[5];
        // The order of the two ends isn't fixed, so only the smaller and larger end are compared.
        Assert.Equal(0u, Math.Min(found.First(), found.Second()));
        Assert.Equal(1u, Math.Max(found.First(), found.Second()));

        // With face 3 of element 0 (nodes 0, 1, 2) listed first in ranks, edge 0-1 lies on it and is dropped.
        args = new object[] { Workspace(new uint[] { 0u, 1u }, new uint[] { 3u }), Columns(new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 4u, 5u, 6u, 7u }),
            Columns(new uint[] { 1u, 1u, 1u, 1u }, new uint[] { 0u, 0u, 0u, 0u }), boundary, tracker, new EdgeKey(), new TetraNodeSet() };
        Assert.False((bool)CallRefiner(refiner, "FindCollapsibleEdge", args));

        // Node 4 is in no listed face and only in element 0, the first of the set: it is the candidate.
        SparseColumnMatrix topology = Columns(new uint[] { 4u, 1u, 2u, 3u }, new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 0u, 1u, 2u, 3u });
        Assert.Equal(4u, (uint)CallRefiner(refiner, "FindCollapsibleNode",
            new object[] { Workspace(new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 4u, 5u, 6u, 7u }), topology, new CapacityTracker(), new TetraNodeSet() }));

        // Faces 3 (nodes 0, 1, 2 of element 0) and 4 (nodes 2, 3, 4 of element 1) give five nodes and six edges.
        var ranks = new dense1D_uint();
        ranks.push_back(3u);
        ranks.push_back(4u);
        topology = Columns(new uint[] { 0u, 1u, 2u, 3u }, new uint[] { 1u, 2u, 3u, 4u });
        // Face 3 gives nodes 0, 1, 2 and face 4 gives 2, 3, 4; they share node 2, leaving five
        // distinct nodes.
        Assert.Equal(5u, (uint)CallRefiner(refiner, "CountUnmarkedNodes", new object[] { ranks, topology, new CapacityTracker() }));
        // Edges 0-1, 0-2, 1-2 and 2-3, 2-4, 3-4 share none, so the count is 3 + 3 = 6.
        Assert.Equal(6u, (uint)CallRefiner(refiner, "CountDistinctEdges", new object[] { ranks, topology, new TetraNodeSet() }));
    }
}

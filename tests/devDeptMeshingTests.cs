using System;
using devDept.Meshing;
using Xunit;

public class devDeptMeshingTests
{
    // One tetrahedron: nodes 0..3 at the origin and the unit points on the axes.
    private static dense2D Corners()
    {
        var pos = new dense2D(3u, 4u);
        pos.insertAt(0u, 1u, 1.0);
        pos.insertAt(1u, 2u, 1.0);
        pos.insertAt(2u, 3u, 1.0);
        return pos;
    }

    private static dense2D_uint OneTetra()
    {
        var connect = new dense2D_uint(4u, 1u);
        for (uint i = 0; i < 4u; i++) connect.insertAt(i, 0u, i);
        return connect;
    }

    [Fact]
    public void ConvertTH4_OneTetrahedron_AddsSixMidpointNodes()
    {
        dense2D pos = Corners();
        dense2D_uint connect = OneTetra();

        int result = GlobalMembers.convert_TH4(pos, connect, 1u, 0u, 0u, new dense2D_uint(), new dense2D_uint());

        Assert.Equal(0, result);
        Assert.Equal(10u, pos.cols());
        Assert.Equal(10u, connect.rows());
        Assert.Equal(1u, connect.cols());
        for (uint i = 0; i < 4u; i++) Assert.Equal(i, connect.functorMethod(i, 0u));
        // Each new node sits halfway along an edge of the tetrahedron, and each edge gets one.
        var seen = new bool[4, 4];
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
                    if (mid) { a = (int)c; b = (int)d; }
                }
            Assert.True(a >= 0, "node " + node + " is not an edge midpoint");
            Assert.False(seen[a, b]);
            seen[a, b] = true;
        }
        // The first 4 nodes keep their place.
        Assert.Equal(1.0, pos.functorMethod(0u, 1u));
        Assert.Equal(1.0, pos.functorMethod(2u, 3u));
    }

    [Fact]
    public void ConvertTH4_RejectsBadInput()
    {
        var flat = new dense2D(2u, 4u);
        Assert.Equal(-1, GlobalMembers.convert_TH4(flat, OneTetra(), 1u, 0u, 0u, new dense2D_uint(), new dense2D_uint()));

        dense2D pos = Corners();
        dense2D_uint connect = OneTetra();
        Assert.Equal(-7, GlobalMembers.convert_TH4(pos, connect, 1u, 2u, 0u, new dense2D_uint(), new dense2D_uint()));
        // A rejected call leaves the mesh as it was.
        Assert.Equal(4u, pos.cols());
        Assert.Equal(4u, connect.rows());
    }

    [Fact]
    public void ElementsOnBoundaries_OneTetrahedron_OwnsEveryFace()
    {
        var data = new Tetramesh.data_type(Corners(), new dense2D_uint(3u, 0u));
        data.connectM.CopyFrom(OneTetra());
        var faces = new dense2D_uint(3u, 4u);
        uint[,] sides = { { 1, 2, 3 }, { 0, 3, 2 }, { 0, 1, 3 }, { 0, 2, 1 } };
        for (uint f = 0; f < 4u; f++)
            for (uint r = 0; r < 3u; r++) faces.insertAt(r, f, sides[f, r]);
        data.connectB.CopyFrom(faces);
        var owners = new dense1D_uint();
        uint count = 0;

        data.get_elements_on_boundaries(owners, ref count);

        Assert.Equal(4u, count);
        for (uint f = 0; f < 4u; f++) Assert.Equal(0u, owners.getAt(f));
    }

    [Fact]
    public void CrossProduct_ReadsLeftFromLeftIndex()
    {
        // x × y = z, with x stored at position 3, behind three other values.
        var right = new double[] { 0.0, 1.0, 0.0 };
        var result = new double[3];
        VectorKernels.CrossProduct(3u, new double[] { 9.0, 9.0, 9.0, 1.0, 0.0, 0.0 }, 0u, right, 0u, result);
        Assert.Equal(new[] { 0.0, 0.0, 1.0 }, result);

        // The matrix_fixed form: column 1 of a 3x2 matrix (position 3).
        var columns = new matrix_fixed(3u, 2u);
        for (uint r = 0; r < 3u; r++) columns.insertAt(r, 0u, 9.0);
        columns.insertAt(0u, 1u, 1.0);
        result = new double[3];
        VectorKernels.CrossProduct(3u, columns, 0u, right, 0u, result);
        Assert.Equal(new[] { 0.0, 0.0, 1.0 }, result);
    }

    [Fact]
    public void UniqueValueList_KeepsItsOwnLookup_AndHoldsTheValuesOfASetOrARange()
    {
        var source = new UniqueValueList();
        source.push_back(1.0);
        source.push_back(2.0);
        var copy = new UniqueValueList();
        Assert.True(copy.AssignFrom(source));
        copy.push_back(3.0);
        Assert.False(source.ContainsValue(3.0));
        source.push_back(3.0);
        Assert.Equal(2u, source.IndexOfValue(3.0));
        copy.clear();
        Assert.True(source.ContainsValue(1.0));

        var sorted = new UniqueValueList();
        Assert.True(sorted.AssignFromSet(new System.Collections.Generic.HashSet<uint> { 5u, 3u, 9u }));
        Assert.Equal(new[] { 3.0, 5.0, 9.0 }, sorted.ToArray());
        Assert.Equal(2u, sorted.IndexOfValue(9.0));

        var part = new UniqueValueList(0u, 2u, sorted);
        Assert.Equal(new[] { 3.0, 5.0 }, part.ToArray());
        Assert.Equal(1u, part.IndexOfValue(5.0));
        Assert.False(part.ContainsValue(9.0));
    }

    [Fact]
    public void Tetramesh_WithoutValidToken_Throws()
    {
        Assert.ThrowsAny<Exception>(() => new Tetramesh(null));
        Assert.ThrowsAny<Exception>(() => new Tetramesh("x"));
    }
}

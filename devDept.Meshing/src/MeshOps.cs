/*
 * Extrudes an edge list into layered triangles. MapVertexIndices gives each distinct endpoint a
 * new id, and AppendTriangles turns each edge into two triangles per layer. AccumulateWeights then
 * writes node coordinates for each layer as translations, and AccumulateLoads writes them through
 * a lambda-scaled rotation. Layer j's copy of a vertex lives at its mapped id plus j times the set
 * size, so the one map built by MapVertexIndices must be passed to the later calls.
 * BoundaryNodeIndex and the Add*Load methods place the nodes of a structured nx by ny patch by
 * blending its boundary nodes.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;

internal static class MeshOps
{
    /// <summary>
    /// Assigns consecutive ids, starting at n and in first-seen order, to each distinct vertex in
    /// rows 0 and 1 of c. Example: columns (5,7) and (7,9) with n=100 give 5→100, 7→101, 9→102. Set
    /// is cleared first, so its earlier content is lost.
    /// </summary>
    public static void MapVertexIndices(dense2D_uint c, uint n, Dictionary<uint, uint> Set)
    {
        uint j, next_id, p1, p2;
        uint ncols = c.cols();

        next_id = n;
        Set.Clear();
        // Build the find set
        for (j = 0; j < ncols; j++)
        {
            p1 = c.functorMethod(0, j); p2 = c.functorMethod(1, j);
            if (!Set.ContainsKey(p1))
                Set[p1] = next_id++;
            if (!Set.ContainsKey(p2))
                Set[p2] = next_id++;
        }
    }
    /// <summary>
    /// Writes 2·ncols·nlayers triangles starting at the old column count jmesh. Returns -199 if the
    /// resize fails, otherwise 0. Every endpoint must already be a key in Set, or the lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public static int AppendTriangles(dense2D_uint c, Dictionary<uint, uint> Set, uint nlayers, int StartEndEnd, dense2D_uint mesh)
    {
        uint j, n, mp1, mp2, jp1, jp2, jpj;
        uint jmesh = mesh.cols();
        uint ncols = c.cols();
        uint NSet = (uint)Set.Count;
        n = jmesh;

        if (!mesh.resize(3, jmesh + 2 * ncols * nlayers, 0))
            return -199;

        //Linear element triangles which preserve the symmetric property of hexa and quad mesh
        for (j = 0; j < ncols; j++)
        {
            mp1 = c.functorMethod(0, j); mp2 = c.functorMethod(1, j); jp2 = Set[mp2]; jp1 = Set[mp1];

            for (jpj = 0; jpj < nlayers; jpj++)
            {
                // StartEndEnd 0 always splits the quad along mp2–jp1, 2 alternates the diagonal by
                // the parity of j+jpj, and any other value uses mp1–jp2.
                if ((StartEndEnd == 0) || ((StartEndEnd == 2) && ((j + jpj) % 2 == 1)))
                {
                    mesh.insertAt(0, n, mp1); mesh.insertAt(1, n, mp2); mesh.insertAt(2, n, jp1);
                    mesh.insertAt(0, n + 1, mp2); mesh.insertAt(1, n + 1, jp2); mesh.insertAt(2, n + 1, jp1);
                }
                else
                {
                    mesh.insertAt(0, n, mp1); mesh.insertAt(1, n, mp2); mesh.insertAt(2, n, jp2);
                    mesh.insertAt(0, n + 1, mp1); mesh.insertAt(1, n + 1, jp2); mesh.insertAt(2, n + 1, jp1);
                }
                // Moves up one layer: this quad's top becomes the next quad's bottom, with a
                // stride of NSet. Example: edge (5,7) mapped to 100 and 101, NSet=3,
                // StartEndEnd=1; layer 0 gives (5,7,101) and (5,101,100), and layer 1 gives
                // (100,101,104) and (100,104,103).
                mp1 = jp1; mp2 = jp2; jp2 += NSet; jp1 += NSet;
                n += 2;
            }
        }
        return 0;
    }
    /// <summary>
    /// Copies source column Key to column Value+j·NSet and offsets it by lambda·Pt1 through
    /// AddScaledRange. These columns fall inside the resized range only when the Set ids were
    /// numbered from the current node count. An empty set or zero layers returns 0 with nothing
    /// changed.
    /// </summary>
    public static int AccumulateWeights(Dictionary<uint, uint> Set, double[] Pt1, uint nlayers, double beta, double alpha, dense2D nodes)
    {
        uint jmesh = nodes.cols();
        uint j, nn;
        uint NSet = Convert.ToUInt32(Set.Count);
        double lambda; uint k;
        uint NTotal = jmesh + nlayers * NSet;

        if (Set.Count == 0 || nlayers == 0)
            return 0;

        if (!nodes.resize((uint)Pt1.Length, NTotal, 0))
            return -199;

        for (j = 0; j < nlayers; j++)
        {
            // Example: nlayers=4 gives lambda 0.25, 0.5, 0.75 and 1.0, so the last layer gets the
            // full offset. When beta and alpha are both positive, Interpolation.ParameterAt remaps
            // lambda.
            lambda = (j + 1) * (1.0 / nlayers);
            if (beta > 0 && alpha > 0)
            {
                lambda = Interpolation.ParameterAt(lambda, beta, alpha);
            }
            foreach (KeyValuePair<uint, uint> sd in Set)
            {
                k = sd.Key;
                nn = sd.Value + j * NSet;
                uint src = nodes.data_col(k);
                uint dst = nodes.data_col(nn);
                VectorKernels.copy_n(src, nodes, dst, nodes, (uint)Pt1.Length);
                dst = nodes.data_col(nn);
                VectorKernels.AddScaledRange(lambda, 0, Pt1, dst, (dense1D)nodes, (uint)Pt1.Length);
            }
        }
        return 0;
    }
    /// <summary>
    /// Uses the same layering and lambda as AccumulateWeights, but S is set from lambda·Pt2. x2 is
    /// the node minus Pt1, x1 starts as Pt1, and MultiplyFixed combines S.Matrix and x2 into x1.
    /// Rows are always resized to three.
    /// </summary>
    public static int AccumulateLoads(Dictionary<uint, uint> Set, double[] Pt1, double[] Pt2, uint nlayers, double beta, double alpha, dense2D nodes)
    {
        uint jmesh = nodes.cols();
        uint j, n;
        uint NSet = Convert.ToUInt32(Set.Count);
        double lambda;
        uint NTotal = jmesh + nlayers * NSet;
        double[] ci, x2, x1;
        int k, dim = 3;
        uint a;
        ci = new double[dim]; x2 = new double[dim]; x1 = new double[dim];
        CoefficientHolder S = new CoefficientHolder();

        //Cannot map with zero layers.
        if (Set.Count == 0 || nlayers == 0)
            return 0;

        if (!nodes.resize(Convert.ToUInt32(dim), NTotal, 0))
            return -199;

        for (j = 0; j < nlayers; j++)
        {
            lambda = (j + 1) * (1.0 / nlayers);
            if (beta > 0 && alpha > 0)
            {
                lambda = Interpolation.ParameterAt(lambda, beta, alpha);
            }
            VectorKernels.ScaleInto(lambda, Pt2, ci);
            S.SetRotation(ci);

            foreach (KeyValuePair<uint, uint> sd in Set)
            {
                k = Convert.ToInt32(sd.Key);
                n = sd.Value + j * NSet;
                VectorKernels.DifferenceTriple(nodes.data_col((uint)k), nodes, 0, Pt1, 0, x2);
                VectorKernels.CopyRange(Pt1, x1);
                HouseholderOps.MultiplyFixed(S.Matrix, x2, x1, 1);
                a = nodes.data_col(Convert.ToUInt32(n));
                VectorKernels.CopyTriple(0, x1, a, nodes);
            }
        }
        return 0;
    }

    /// <summary>
    /// Maps grid position (number along x, node along y) to a node id. Boundary ids come from idx,
    /// walked counter-clockwise from bottom to right, top and left. Interior nodes are numbered
    /// column by column from N_Inner. The test order fixes the corners: (0,0) takes idx[0], so the
    /// left formula never reaches idx[2(nx+ny)]. Example with nx=4 and ny=3: (0,1)→idx[13], and
    /// (2,1)→N_Inner+2.
    /// </summary>
    public static uint BoundaryNodeIndex(uint number, uint node, uint nx, uint ny, uint N_Inner, dense1D_uint idx)
    {
        uint mt;

        if (node == 0)
        {
            mt = idx[number];
        }
        else if (number == nx)
        {
            mt = idx[nx + node];
        }
        else if (node == ny)
        {
            mt = idx[2 * nx + ny - number];
        }
        else if (number == 0)
        {
            mt = idx[2 * (nx + ny) - node];
        }
        else
        {
            mt = N_Inner + (number - 1) * (ny - 1) + node - 1;
        }

        return mt;
    }
    /// <summary>
    /// Uses transfinite interpolation: the four edge points are weighted by 1-y, x, y and 1-x,
    /// minus the bilinear blend of the corners. Example: at x=y=0.5 each edge point weighs 0.5 and
    /// each corner -0.25. node4 starts at zero, and the result overwrites column mt.
    /// </summary>
    public static void AddTriangleLoad(uint number, uint node, uint nx, uint ny, uint N_Inner, dense1D_uint idx, dense2D Domain_Mesh)
    {
        double[] node4 = new double[3];

        double scale_x = (number) / (double)nx;
        double scale_y = (node) / (double)ny;
        uint mt0, mt1, mt2, mt3, mt4, mt5, mt6, mt7, mt;

        mt0 = BoundaryNodeIndex(0, 0, nx, ny, N_Inner, idx);
        mt1 = BoundaryNodeIndex(nx, 0, nx, ny, N_Inner, idx);
        mt2 = BoundaryNodeIndex(nx, ny, nx, ny, N_Inner, idx);
        mt3 = BoundaryNodeIndex(0, ny, nx, ny, N_Inner, idx);

        mt4 = BoundaryNodeIndex(number, 0, nx, ny, N_Inner, idx);
        mt5 = BoundaryNodeIndex(nx, node, nx, ny, N_Inner, idx);
        mt6 = BoundaryNodeIndex(number, ny, nx, ny, N_Inner, idx);
        mt7 = BoundaryNodeIndex(0, node, nx, ny, N_Inner, idx);

        mt = BoundaryNodeIndex(number, node, nx, ny, N_Inner, idx);

        VectorKernels.AddScaledTriple(1.0 - scale_y, Domain_Mesh.data_col(mt4), Domain_Mesh,  0, node4);
        VectorKernels.AddScaledTriple(scale_x, Domain_Mesh.data_col(mt5), Domain_Mesh, 0, node4);

        VectorKernels.AddScaledTriple(scale_y, Domain_Mesh.data_col(mt6), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledTriple(1.0 - scale_x, Domain_Mesh.data_col(mt7), Domain_Mesh, 0, node4);
        
        VectorKernels.AddScaledTriple(-(1.0 - scale_x) * (1.0 - scale_y), Domain_Mesh.data_col(mt0), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledTriple(-scale_x * (1.0 - scale_y), Domain_Mesh.data_col(mt1), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledTriple(-scale_x * scale_y, Domain_Mesh.data_col(mt2), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledTriple(-(1.0 - scale_x) * scale_y, Domain_Mesh.data_col(mt3), Domain_Mesh, 0, node4);

        VectorKernels.CopyTriple(0, node4, Domain_Mesh.data_col(mt), Domain_Mesh);
    }
    /// <summary>
    /// Applies the same weights as AddTriangleLoad to two components.
    /// </summary>
    public static void AddEdgeLoad(uint number, uint node, uint nx, uint ny, uint N_Inner, dense1D_uint idx, dense2D Domain_Mesh)
    {
        double[] node4 = new double[2];

        double scale_x = (number) / (double)nx;
        double scale_y = (node) / (double)ny;
        uint mt0, mt1, mt2, mt3, mt4, mt5, mt6, mt7, mt;

        mt0 = BoundaryNodeIndex(0, 0, nx, ny, N_Inner, idx);
        mt1 = BoundaryNodeIndex(nx, 0, nx, ny, N_Inner, idx);
        mt2 = BoundaryNodeIndex(nx, ny, nx, ny, N_Inner, idx);
        mt3 = BoundaryNodeIndex(0, ny, nx, ny, N_Inner, idx);

        mt4 = BoundaryNodeIndex(number, 0, nx, ny, N_Inner, idx);
        mt5 = BoundaryNodeIndex(nx, node, nx, ny, N_Inner, idx);
        mt6 = BoundaryNodeIndex(number, ny, nx, ny, N_Inner, idx);
        mt7 = BoundaryNodeIndex(0, node, nx, ny, N_Inner, idx);

        mt = BoundaryNodeIndex(number, node, nx, ny, N_Inner, idx);

        VectorKernels.AddScaledPair(1.0 - scale_y, Domain_Mesh.data_col(mt4), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledPair(scale_x, Domain_Mesh.data_col(mt5), Domain_Mesh, 0, node4);

        VectorKernels.AddScaledPair(scale_y, Domain_Mesh.data_col(mt6), Domain_Mesh, 0, node4);

        VectorKernels.AddScaledPair(1.0 - scale_x, Domain_Mesh.data_col(mt7), Domain_Mesh, 0, node4);

        VectorKernels.AddScaledPair(-(1.0 - scale_x) * (1.0 - scale_y), Domain_Mesh.data_col(mt0), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledPair(-scale_x * (1.0 - scale_y), Domain_Mesh.data_col(mt1), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledPair(-scale_x * scale_y, Domain_Mesh.data_col(mt2), Domain_Mesh, 0, node4);
        VectorKernels.AddScaledPair(-(1.0 - scale_x) * scale_y, Domain_Mesh.data_col(mt3), Domain_Mesh, 0, node4);

        VectorKernels.CopyPair(0, node4, Domain_Mesh.data_col(mt), Domain_Mesh);
    }
    /// <summary>
    /// Any NodesDims other than 2 or 3 leaves the mesh unchanged.
    /// </summary>
    public static void AddElementLoad(uint number, uint node, uint nx, uint ny, uint N_Inner, dense1D_uint idx, dense2D Domain_Mesh, uint NodesDims)
    {
        if (NodesDims == 2)
        {
            AddEdgeLoad(number, node, nx, ny, N_Inner, idx, Domain_Mesh);
        }
        if (NodesDims == 3)
        {
            AddTriangleLoad(number, node, nx, ny, N_Inner, idx, Domain_Mesh);
        }
    }
}

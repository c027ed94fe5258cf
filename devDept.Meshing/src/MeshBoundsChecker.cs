using devDept.Meshing;
internal sealed class MeshBoundsChecker {
    public MeshBoundsChecker() {
    }
    /// <summary>
    /// Treats the three values starting at offset as one x, y, z point, and bounds as the minimum
    /// corner at 0 to 2 followed by the maximum corner at 3 to 5. Both ends are inclusive, so a
    /// point lying exactly on a face of the box counts as inside; for example, offset 6 checks
    /// entries 6, 7 and 8.
    /// </summary>
    public static bool IsWithinBounds(uint offset, devDept.Meshing.dense2D points, double[] bounds) {
        return points.getAt(offset) >= bounds[0] && points.getAt(offset + 1u) >= bounds[1] && points.getAt(offset + 2u) >= bounds[2] && points.getAt(offset) <= bounds[3] && points.getAt(offset + 1u) <= bounds[4] && points.getAt(offset + 2u) <= bounds[5];
    }
}
/// <summary>
/// Thin wrapper over the MersenneTwister base, which is seeded through the constructor and can be
/// reseeded later through Reseed.
/// </summary>
internal sealed class ConvergenceTracker : MersenneTwister {
    public ConvergenceTracker(uint seed = 1u) : base(seed) {
    }
    public ConvergenceTracker(ConvergenceTracker other) : base(other) {
    }
    public static uint GetMaxValue() {
        return uint.MaxValue;
    }
    public void Reseed(uint seed) {
        this.Seed(seed);
    }
    public uint NextValue() {
        return NextUInt32();
    }
    /// <summary>
    /// Reduces a full 32-bit draw with the remainder operator, so a draw of 17 with bound 5 gives
    /// 2. A bound of 0 throws DivideByZeroException.
    /// </summary>
    public uint NextBounded(uint bound) {
        return NextUInt32() % bound;
    }
}
/// <summary>
/// Keys the faces or edges of connectivity rows by a hash of their node indices. The frontier table
/// maps each hash to a combined index built as row times edge count plus face.
/// </summary>
internal sealed class CavityBuffer {
    private devDept.Meshing.dense2D_uint connectivity;
    private ElementNode element;
    public IndexHashTable frontier;
    private ElementNode key;
    public CavityBuffer(ElementNode element, ElementNode key) {
        connectivity = null;
        frontier = new IndexHashTable(16u);
        this.key = key;
        this.element = element;
    }
    public CavityBuffer(devDept.Meshing.dense2D_uint connectivity, ElementNode element, ElementNode key, uint capacity = 16u) {
        this.connectivity = connectivity;
        this.element = element;
        frontier = new IndexHashTable(capacity);
        this.key = key;
    }
    /// <summary>
    /// Rebinds the buffer to a new matrix and resets every slot of key to uint.MaxValue. It returns
    /// whatever the frontier's Reserve reports.
    /// </summary>
    public bool TryInsertInMatrix(devDept.Meshing.dense2D_uint matrix, uint capacity) {
        connectivity = matrix;
        ArrayFactory2.FillArray(key.GetIndices(), uint.MaxValue);
        return frontier.Reserve(capacity);
    }
    /// <summary>
    /// Returns a fresh instance of the same type as key, for one of the three known types; any
    /// other type gives null.
    /// </summary>
    public ElementNode CreateEmptyCopy() {
        System.Type type = key.GetType();
        if (type == typeof(EdgeKey)) {
            return new EdgeKey();
        }
        if (type == typeof(Triangle)) {
            return new Triangle();
        }
        if (type == typeof(TetraNodeSet)) {
            return new TetraNodeSet();
        }
        return null;
    }
    public uint GetCount() {
        return frontier.Count();
    }
    public void Clear() {
        ArrayFactory2.FillArray(key.GetIndices(), uint.MaxValue);
        frontier.Clear();
    }
    /// <summary>
    /// Rows run from 0 to rowCount - 1, and within each row only faces from firstFace on are
    /// inserted.
    /// </summary>
    public void InsertRows(uint rowCount, uint firstFace) {
        for (uint row = 0u; row < rowCount; row++) {
            InsertRowFrom(row, firstFace);
        }
    }
    /// <summary>
    /// Nothing is inserted when the face nodes cannot be gathered.
    /// </summary>
    public void InsertIndex(uint index) {
        uint[] nodes = new uint[key.GetIndices().Length];
        uint row = 0u;
        uint face = 0u;
        this.SplitIndex(index, ref row, ref face);
        if (this.CollectFaceNodes(connectivity.data_col(row), connectivity, face, nodes)) {
            frontier.Insert(HashNodes(nodes), index);
        }
    }
    /// <summary>
    /// Loads the face nodes for index into key itself rather than the frontier, so later
    /// CountMatches calls compare against these nodes.
    /// </summary>
    public void InsertRow(uint index) {
        this.CollectNodesAt(index, key.GetIndices());
    }
    /// <summary>
    /// Gathers the face at index into a fresh copy and compares it with key. It returns 0 when
    /// gathering fails or when key is neither an EdgeKey nor a Triangle.
    /// </summary>
    public int CountMatches(uint index) {
        ElementNode candidate = this.CreateEmptyCopy();
        int result = 0;
        if (this.CollectNodesAt(index, candidate.GetIndices())) {
            System.Type type = key.GetType();
            if (type == typeof(EdgeKey)) {
                result = EdgeKey.NodeCompareHelper.Compare(key, candidate);
            } else if (type == typeof(Triangle)) {
                result = Triangle.TriangleCompare.Compare(key, candidate);
            }
        }
        return result;
    }
    public System.Tuple<IndexHashTable.Entry, IndexHashTable.Entry> GetRange(uint index) {
        return frontier.EqualRange(index);
    }
    public void ResetToSentinel(ref uint value) {
        value = IndexHashTable.Sentinel();
    }
    public static bool IsNotSentinel(uint value) {
        return value != IndexHashTable.Sentinel();
    }
    /// <summary>
    /// With an edge count of 3, index 7 splits into row 2, face 1, and JoinIndex(2, 1) gives back
    /// 7.
    /// </summary>
    public void SplitIndex(uint index, ref uint row, ref uint face) {
        row = index / element.GetEdgeCount();
        face = index % element.GetEdgeCount();
    }
    public uint JoinIndex(uint row, uint face) {
        return row * element.GetEdgeCount() + face;
    }
    private static ulong HashNodes(uint[] nodes) {
        return MeshUtils.HashArrayRange(0u, nodes, (uint)nodes.Length);
    }
    /// <summary>
    /// The last slot is preset to uint.MaxValue, so that if the gatherer fills fewer entries, that
    /// slot still holds a fixed value when hashed. Element types other than Triangle and
    /// TetraNodeSet always yield false.
    /// </summary>
    private bool CollectFaceNodes(uint column, devDept.Meshing.dense2D_uint matrix, uint face, uint[] nodes) {
        nodes[nodes.Length - 1] = uint.MaxValue;
        System.Type type = element.GetType();
        if (type == typeof(Triangle)) {
            return Triangle.GatherEdgeNodes(face, column, matrix, 0u, nodes) != 0u;
        }
        return type == typeof(TetraNodeSet) && TetraNodeSet.CollectFaceNodesFrom1D(face, column, (devDept.Meshing.dense1D_uint)matrix, 0u, nodes) != 0u;
    }
    private bool CollectNodesAt(uint index, uint[] nodes) {
        uint row = 0u;
        uint face = 0u;
        this.SplitIndex(index, ref row, ref face);
        return this.CollectFaceNodes(connectivity.data_col(row), connectivity, face, nodes);
    }
    /// <summary>
    /// The column is looked up once per row and shared by every face in that row.
    /// </summary>
    private void InsertRowFrom(uint row, uint firstFace) {
        uint column = connectivity.data_col(row);
        uint faceCount = element.GetEdgeCount();
        uint[] nodes = new uint[key.GetIndices().Length];
        for (uint face = firstFace; face < faceCount; face++) {
            if (this.CollectFaceNodes(column, connectivity, face, nodes)) {
                frontier.Insert(HashNodes(nodes), JoinIndex(row, face));
            }
        }
    }
}
/// <summary>
/// Records visited indices in a set, so marking the same index twice leaves a single entry.
/// </summary>
internal class ConnectivityState {
    private System.Collections.Generic.HashSet<uint> visited = new System.Collections.Generic.HashSet<uint>();
    public ConnectivityState() {
    }
    public virtual void ClearAll() {
        visited.Clear();
    }
    public virtual void MarkVisited(uint index) {
        visited.Add(index);
    }
    public virtual bool ContainsIndex(uint index) {
        return visited.Contains(index);
    }
}
internal sealed class LimitEvaluator {
    public LimitEvaluator() {
    }
    /// <summary>
    /// Adds alpha times x into y, element by element over count elements. Indices are 1-based and
    /// shifted by offset - 1, so the first element read is x[xOffset]. A count of 0 or less, or an
    /// alpha of 0, leaves y unchanged.
    /// </summary>
    public void AccumulateScaled(int count, double alpha, double[] x, int xOffset, int incX, ref double[] y, int yOffset, int incY) {
        int index = 0;
        int xBase, yBase;
        int xIndex = 0;
        int yIndex = 0;
        int remainder = 0;
        xBase = -1 + xOffset;
        yBase = -1 + yOffset;
        if (count <= 0) {
            return;
        }
        if (alpha == 0d) {
            return;
        }
        if (incX != 1 || incY != 1) {
            xIndex = 1;
            yIndex = 1;
            if (incX < 0) {
                // A negative stride starts at the far end and walks back. For example, count 4
                // with incX of -2 gives a start of 7, then 5, 3 and 1.
                xIndex = (-count + 1) * incX + 1;
            }
            if (incY < 0) {
                yIndex = (-count + 1) * incY + 1;
            }
            for (index = 1; index <= count; index++) {
                y[yIndex + yBase] += alpha * x[xIndex + xBase];
                xIndex += incX;
                yIndex += incY;
            }
            return;
        }
        // The leading remainder elements are handled singly, so the unrolled loop below can step
        // in whole groups of four. For example, count 10 with a remainder of 2 handles elements 1
        // and 2 here, then elements 3 to 6 and 7 to 10 below.
        remainder = StringHelpers.RemainderInt(count, 4);
        if (remainder != 0) {
            for (index = 1; index <= remainder; index++) {
                y[index + yBase] += alpha * x[index + xBase];
            }
            if (count < 4) {
                return;
            }
        }
        for (index = remainder + 1; index <= count; index += 4) {
            y[index + yBase] += alpha * x[index + xBase];
            y[index + 1 + yBase] += alpha * x[index + 1 + xBase];
            y[index + 2 + yBase] += alpha * x[index + 2 + xBase];
            y[index + 3 + yBase] += alpha * x[index + 3 + xBase];
        }
    }
}

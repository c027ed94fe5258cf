/// <summary>
/// Performs one panel step of reducing a symmetric matrix to tridiagonal form with Householder
/// reflectors. For blockSize columns it builds each reflector in place in a, stores the
/// off-diagonal value in e and the scalar in tau, and fills a matching column of w. MultiplyVector
/// and AddBandProduct form the matrix-vector products, GenerateReflector builds each reflector, and
/// ScaleByStride, DotProduct and AccumulateScaled do the vector steps.
/// </summary>
internal sealed class ResultExporter {
    private LimitEvaluator limitEvaluator;
    private BlockWorkspace blockWorkspace;
    private MatrixView matrixView;
    private Configuration configuration;
    private ProgressSink progressSink;
    private MeshData meshData;
    private DoubleStack doubleStack;
    public ResultExporter(LimitEvaluator limitEvaluator, BlockWorkspace blockWorkspace, MatrixView matrixView, Configuration configuration, ProgressSink progressSink, MeshData meshData, DoubleStack doubleStack) {
        this.limitEvaluator = limitEvaluator;
        this.blockWorkspace = blockWorkspace;
        this.matrixView = matrixView;
        this.configuration = configuration;
        this.progressSink = progressSink;
        this.meshData = meshData;
        this.doubleStack = doubleStack;
    }
    /// <summary>
    /// Builds its own helper graph. One MeshData is shared by the block workspace, the progress
    /// sink and the evaluator, one ErrorLogger by the workspace and the sink, and one Workspace by
    /// the copier, adder, scaler and composite setup.
    /// </summary>
    public ResultExporter() {
        MeshData data;
        ErrorLogger logger;
        Configuration config;
        LimitEvaluator limits = new LimitEvaluator();
        data = new MeshData();
        logger = new ErrorLogger();
        Workspace workspace = new Workspace();
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        ElementSet2 elements = new ElementSet2();
        config = new Configuration();
        DoubleStack stack = new DoubleStack();
        BlockWorkspace blocks = new BlockWorkspace(data, logger);
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        MatrixView view = new MatrixView(new Evaluator2(data, setup), hypotenuse, elements, config);
        ProgressSink sink = new ProgressSink(data, logger);
        limitEvaluator = limits;
        blockWorkspace = blocks;
        matrixView = view;
        configuration = config;
        progressSink = sink;
        meshData = data;
        doubleStack = stack;
    }
    public void ApplyTriangularUpdate(string triangle, int order, int blockSize, ref double[] a, int aStart, int lda, ref double[] e, int eStart, ref double[] tau, int tauStart, ref double[] w, int wStart, int ldw) {
        int k = 0;
        int aOffset, wOffset;
        int iw = 0;
        int tauOffset;
        double alpha = 0d;
        // The offsets emulate 1-based column-major indexing: element (i,j) of a sits at a[i +
        // j*lda + aOffset], so (1,1) maps to aStart and (2,1) to aStart+1. e, tau and w follow the
        // same rule.
        aOffset = -1 - lda + aStart;
        int eOffset = -1 + eStart;
        tauOffset = -1 + tauStart;
        wOffset = -1 - ldw + wStart;
        // Only the first letter of triangle is compared. The branch on it chooses between working
        // backward from the last column and working forward from the first.
        triangle = triangle.Substring(0, 1);
        if (order <= 0) {
            return;
        }
        if (meshData.SameLetter(triangle, ResourceStrings.Lookup(1472301065))) {
            k = order;
            // Columns k = order down to order-blockSize+1 map to w columns iw = blockSize down to
            // 1. For example, order 10 and blockSize 3 give k = 10,9,8 and iw = 3,2,1.
            for (; k >= order - blockSize + 1; k += -1) {
                iw = k - order + blockSize;
                // Column k must first absorb the reflectors already taken from later columns, so
                // these two products subtract that contribution using the stored vectors and their
                // w columns.
                if (k < order) {
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), k, order - k, -1d, a, 1 + (k + 1) * lda + aOffset, lda, w, k + (iw + 1) * ldw + wOffset, ldw, 1d, ref a, 1 + k * lda + aOffset, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), k, order - k, -1d, w, 1 + (iw + 1) * ldw + wOffset, ldw, a, k + (k + 1) * lda + aOffset, lda, 1d, ref a, 1 + k * lda + aOffset, 1);
                }
                if (k > 1) {
                    matrixView.GenerateReflector(k - 1, ref a[k - 1 + k * lda + aOffset], ref a, 1 + k * lda + aOffset, 1, ref tau[k - 1 + tauOffset]);
                    // The value GenerateReflector leaves in the leading position is kept in e. It
                    // is then replaced by 1 so the column holds the full reflector vector for the
                    // products below.
                    e[k - 1 + eOffset] = a[k - 1 + k * lda + aOffset];
                    a[k - 1 + k * lda + aOffset] = 1d;
                    progressSink.AddBandProduct(ResourceStrings.Lookup(1472301384), k - 1, 1d, a, aStart, lda, a, 1 + k * lda + aOffset, 1, 0d, ref w, 1 + iw * ldw + wOffset, 1);
                    if (k < order) {
                        // These four products correct w for the earlier reflectors of this panel,
                        // using their stored vectors and w columns.
                        blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), k - 1, order - k, 1d, w, 1 + (iw + 1) * ldw + wOffset, ldw, a, 1 + k * lda + aOffset, 1, 0d, ref w, k + 1 + iw * ldw + wOffset, 1);
                        blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), k - 1, order - k, -1d, a, 1 + (k + 1) * lda + aOffset, lda, w, k + 1 + iw * ldw + wOffset, 1, 1d, ref w, 1 + iw * ldw + wOffset, 1);
                        blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), k - 1, order - k, 1d, a, 1 + (k + 1) * lda + aOffset, lda, a, 1 + k * lda + aOffset, 1, 0d, ref w, k + 1 + iw * ldw + wOffset, 1);
                        blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), k - 1, order - k, -1d, w, 1 + (iw + 1) * ldw + wOffset, ldw, w, k + 1 + iw * ldw + wOffset, 1, 1d, ref w, 1 + iw * ldw + wOffset, 1);
                    }
                    configuration.ScaleByStride(k - 1, tau[k - 1 + tauOffset], ref w, 1 + iw * ldw + wOffset, 1);
                    // w is scaled by tau and then shifted by alpha·v, with alpha = -tau/2 · (w·v).
                    // This is the adjustment that makes the two-sided update expressible as a
                    // rank-2 sum.
                    alpha = -0.5 * tau[k - 1 + tauOffset] * doubleStack.DotProduct(k - 1, w, 1 + iw * ldw + wOffset, 1, a, 1 + k * lda + aOffset, 1);
                    limitEvaluator.AccumulateScaled(k - 1, alpha, a, 1 + k * lda + aOffset, 1, ref w, 1 + iw * ldw + wOffset, 1);
                }
            }
            return;
        }
        // Forward branch: column k is first updated with the k-1 earlier reflectors over rows
        // k..order. The reflector is then built from the entries below the diagonal.
        k = 1;
        for (; k <= blockSize; k++) {
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), order - k + 1, k - 1, -1d, a, k + lda + aOffset, lda, w, k + ldw + wOffset, ldw, 1d, ref a, k + k * lda + aOffset, 1);
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), order - k + 1, k - 1, -1d, w, k + ldw + wOffset, ldw, a, k + lda + aOffset, lda, 1d, ref a, k + k * lda + aOffset, 1);
            if (k < order) {
                // Math.Min keeps the start index inside the column when k = order-1, where the
                // reflector has no entries beyond its leading one.
                matrixView.GenerateReflector(order - k, ref a[k + 1 + k * lda + aOffset], ref a, System.Math.Min(k + 2, order) + k * lda + aOffset, 1, ref tau[k + tauOffset]);
                e[k + eOffset] = a[k + 1 + k * lda + aOffset];
                a[k + 1 + k * lda + aOffset] = 1d;
                progressSink.AddBandProduct(ResourceStrings.Lookup(1472301340), order - k, 1d, a, k + 1 + (k + 1) * lda + aOffset, lda, a, k + 1 + k * lda + aOffset, 1, 0d, ref w, k + 1 + k * ldw + wOffset, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), order - k, k - 1, 1d, w, k + 1 + ldw + wOffset, ldw, a, k + 1 + k * lda + aOffset, 1, 0d, ref w, 1 + k * ldw + wOffset, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), order - k, k - 1, -1d, a, k + 1 + lda + aOffset, lda, w, 1 + k * ldw + wOffset, 1, 1d, ref w, k + 1 + k * ldw + wOffset, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), order - k, k - 1, 1d, a, k + 1 + lda + aOffset, lda, a, k + 1 + k * lda + aOffset, 1, 0d, ref w, 1 + k * ldw + wOffset, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), order - k, k - 1, -1d, w, k + 1 + ldw + wOffset, ldw, w, 1 + k * ldw + wOffset, 1, 1d, ref w, k + 1 + k * ldw + wOffset, 1);
                configuration.ScaleByStride(order - k, tau[k + tauOffset], ref w, k + 1 + k * ldw + wOffset, 1);
                alpha = -0.5 * tau[k + tauOffset] * doubleStack.DotProduct(order - k, w, k + 1 + k * ldw + wOffset, 1, a, k + 1 + k * lda + aOffset, 1);
                limitEvaluator.AccumulateScaled(order - k, alpha, a, k + 1 + k * lda + aOffset, 1, ref w, k + 1 + k * ldw + wOffset, 1);
            }
        }
    }
}

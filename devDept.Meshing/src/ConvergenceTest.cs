/// <summary>
/// Applies the k reflectors held in a and tau to the m-by-n matrix c, from the left or the right,
/// transposed or not, and overwrites c with the result. MultiplyMatrices checks its arguments and
/// answers workspace queries. It then either passes the whole job to errorEstimator.ApplyUnblocked
/// or walks the reflectors in panels. For each panel, columnSolver.FormTriangularFactor builds the
/// panel's triangular factor into the shared triangularFactor buffer, and
/// mainSolver.ApplyTransformCases applies that factor to the affected part of c. The parameterless
/// constructor builds and wires its own set of collaborators around one MeshData and one
/// ErrorLogger.
/// </summary>
internal sealed class ConvergenceTest {
    private MeshData meshData;
    private AssemblyCache assemblyCache;
    private MainSolver mainSolver;
    private ColumnSolver2 columnSolver;
    private ErrorEstimator2 errorEstimator;
    private ErrorLogger errorLogger;
    /// <summary>
    /// Holds one triangular factor with leading dimension 65 and up to 64 columns (65 * 64 = 4160),
    /// which is why the block size is capped at 64.
    /// </summary>
    private double[] triangularFactor = new double[4160];
    public ConvergenceTest(MeshData meshData, AssemblyCache assemblyCache, MainSolver mainSolver, ColumnSolver2 columnSolver, ErrorEstimator2 errorEstimator, ErrorLogger errorLogger) {
        this.meshData = meshData;
        this.assemblyCache = assemblyCache;
        this.mainSolver = mainSolver;
        this.columnSolver = columnSolver;
        this.errorEstimator = errorEstimator;
        this.errorLogger = errorLogger;
    }
    public ConvergenceTest() {
        MeshData data = new MeshData();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        ArrayMath arrayMath = new ArrayMath();
        ErrorLogger logger = new ErrorLogger();
        AssemblyCache cache = new AssemblyCache(patchData, dofMap);
        BasisEvaluator basisEvaluator = new BasisEvaluator(data, logger);
        ColumnSolver baseColumnSolver = new ColumnSolver(data, logger);
        MainSolver solver = new MainSolver(data, arrayMath, basisEvaluator, baseColumnSolver);
        BlockWorkspace blockWorkspace = new BlockWorkspace(data, logger);
        BandFactorizer2 bandFactorizer2 = new BandFactorizer2(data, logger);
        ColumnSolver2 panelSolver = new ColumnSolver2(blockWorkspace, bandFactorizer2, data);
        BlockKernel kernel = new BlockKernel(logger);
        BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, kernel, data);
        ErrorEstimator2 estimator = new ErrorEstimator2(data, bandFactorizer, logger);
        meshData = data;
        assemblyCache = cache;
        mainSolver = solver;
        columnSolver = panelSolver;
        errorEstimator = estimator;
        errorLogger = logger;
    }
    public void MultiplyMatrices(string side, string trans, int m, int n, int k, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int lwork, ref int info) {
        int col = 0;
        int blockSize = 0;
        bool left = false;
        int workDim = 0;
        int reflectorOrder = 0;
        bool noTranspose = false;
        bool query = false;
        int firstCol = 0;
        int lastCol = 0;
        int step = 0;
        int panelSize = 0;
        int rowStart = 0;
        int requiredWork = 0;
        int colStart = 0;
        int workLd = 0;
        int optimalWork = 0;
        int rowCount = 0;
        int minBlock = 0;
        int colCount = 0;
        int innerInfo = 0;
        int tOffset = 0;
        // Each base lets 1-based indices address the arrays directly: element (1,1) of a is 1 +
        // 1*lda + aBase = aOffset.
        int aBase = -1 - lda + aOffset;
        int tauBase = -1 + tauOffset;
        int cBase = -1 - ldc + cOffset;
        int workBase = -1 + workOffset;
        // Only the first character of each option string is compared.
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = meshData.SameLetter(side, ResourceStrings.Lookup(1472301057));
        noTranspose = meshData.SameLetter(trans, ResourceStrings.Lookup(1472301081));
        // An lwork of -1 is a workspace query: the arguments are still checked, the optimal size
        // is written to work's first entry, and the method returns.
        query = lwork == -1;
        if (left) {
            reflectorOrder = m;
            workDim = n;
        } else {
            reflectorOrder = n;
            workDim = m;
        }
        // A failed check sets info to minus the position of the offending argument, counting side
        // as 1 through lwork as 12 and skipping the offset arguments.
        if (!left && !meshData.SameLetter(side, ResourceStrings.Lookup(1472301210))) {
            info = -1;
        } else if (!noTranspose && !meshData.SameLetter(trans, ResourceStrings.Lookup(1472301349))) {
            info = -2;
        } else if (m < 0) {
            info = -3;
        } else if (n < 0) {
            info = -4;
        } else if (k < 0 || k > reflectorOrder) {
            info = -5;
        } else if (lda < System.Math.Max(1, reflectorOrder)) {
            info = -7;
        } else if (ldc < System.Math.Max(1, m)) {
            info = -10;
        } else if (lwork < System.Math.Max(1, workDim) && !query) {
            info = -12;
        }
        if (info == 0) {
            blockSize = System.Math.Min(64, assemblyCache.GetBlockSize(1, ResourceStrings.Lookup(1472301621), side + trans, m, n, k, -1));
            optimalWork = System.Math.Max(1, workDim) * blockSize;
            work[1 + workBase] = optimalWork;
        }
        if (info != 0) {
            errorLogger.Report(ResourceStrings.Lookup(1472301621), -info);
            return;
        }
        if (query) {
            return;
        }
        // Empty input leaves c unchanged and reports a workspace of 1.
        if (m == 0 || n == 0 || k == 0) {
            work[1 + workBase] = 1d;
            return;
        }
        minBlock = 2;
        workLd = workDim;
        // If the workspace is too small for the chosen block, the block shrinks to what fits. For
        // example, workDim 100, block 32 and lwork 1000 give a block of 10.
        if (blockSize > 1 && blockSize < k) {
            requiredWork = workDim * blockSize;
            if (lwork < requiredWork) {
                blockSize = lwork / workLd;
                minBlock = System.Math.Max(2, assemblyCache.GetBlockSize(2, ResourceStrings.Lookup(1472301621), side + trans, m, n, k, -1));
            }
        } else {
            requiredWork = workDim;
        }
        // Falls back to the unblocked path when the block is below the minimum or covers every
        // reflector.
        if (blockSize < minBlock || blockSize >= k) {
            errorEstimator.ApplyUnblocked(side, trans, m, n, k, ref a, aOffset, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, ref innerInfo);
        } else {
            // Panels run forward when the side and transpose flags differ in this way, and
            // backward otherwise. For example, k=10 and block 4 give panel starts 9, 5, 1.
            if (left && !noTranspose || !left && noTranspose) {
                firstCol = 1;
                lastCol = k;
                step = blockSize;
            } else {
                firstCol = (k - 1) / blockSize * blockSize + 1;
                lastCol = 1;
                step = -blockSize;
            }
            if (left) {
                colCount = n;
                colStart = 1;
            } else {
                rowCount = m;
                rowStart = 1;
            }
            for (col = firstCol; step >= 0 ? col <= lastCol : col >= lastCol; col += step) {
                // The last panel may be narrower: with k=10 and a block of 4, the panel at col 9
                // has 2 reflectors.
                panelSize = System.Math.Min(blockSize, k - col + 1);
                // The factor uses the reflectors starting at diagonal entry (col, col), spanning
                // reflectorOrder - col + 1 rows.
                columnSolver.FormTriangularFactor(ResourceStrings.Lookup(1472301545), ResourceStrings.Lookup(1472301567), reflectorOrder - col + 1, panelSize, ref a, col + col * lda + aBase, lda, tau, col + tauBase, ref triangularFactor, tOffset, 65);
                // Applied from the left, the panel touches rows col..m of c; from the right,
                // columns col..n.
                if (left) {
                    rowCount = m - col + 1;
                    rowStart = col;
                } else {
                    colCount = n - col + 1;
                    colStart = col;
                }
                mainSolver.ApplyTransformCases(side, trans, ResourceStrings.Lookup(1472301545), ResourceStrings.Lookup(1472301567), rowCount, colCount, panelSize, a, col + col * lda + aBase, lda, triangularFactor, tOffset, 65, ref c, rowStart + colStart * ldc + cBase, ldc, ref work, workOffset, workLd);
            }
        }
        // work served as scratch space, so the optimal size is written back into its first entry.
        work[1 + workBase] = optimalWork;
    }
}

internal sealed class SolverCoordinator {
    private ArrayMath arrayMath;
    private BasisEvaluator basisEvaluator;
    private ReductionStage reductionStage;
    private PartitionPlanner partitionPlanner;
    private ErrorLogger errorLogger;
    public SolverCoordinator(ArrayMath arrayMath, BasisEvaluator basisEvaluator, ReductionStage reductionStage, PartitionPlanner partitionPlanner, ErrorLogger errorLogger) {
        this.arrayMath = arrayMath;
        this.basisEvaluator = basisEvaluator;
        this.reductionStage = reductionStage;
        this.partitionPlanner = partitionPlanner;
        this.errorLogger = errorLogger;
    }
    public SolverCoordinator() {
        ArrayMath math = new ArrayMath();
        MeshData meshData = new MeshData();
        ErrorLogger logger = new ErrorLogger();
        Workspace workspace = new Workspace();
        IndexMap indexMap = new IndexMap();
        Configuration configuration = new Configuration();
        ElementSet2 elementSet = new ElementSet2();
        PartitionPlanner planner = new PartitionPlanner();
        BasisEvaluator evaluator = new BasisEvaluator(meshData, logger);
        BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
        MatrixUpdater updater = new MatrixUpdater(meshData);
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 parameters = new Evaluator2(meshData, setup);
        Scaler stageScaler = new Scaler(meshData, parameters, logger);
        ReductionStage stage = new ReductionStage(math, blockWorkspace, updater, stageScaler, indexMap, configuration, logger, workspace, elementSet);
        arrayMath = math;
        basisEvaluator = evaluator;
        reductionStage = stage;
        partitionPlanner = planner;
        errorLogger = logger;
    }
    public void ApplyBlockSweep(int job, int blockLimit, int order, int rhsCount, ref double[] b, int bOffset, int ldb, ref double[] work, int workOffset, int ldw, double[] lower, int lowerOffset, int ldd, double[] upper, int upperOffset, int[] stageSizes, int stageSizesOffset, double[] diagA, int diagAOffset, double[] diagB, int diagBOffset, double[] diagC, int diagCOffset, double[] factorD, int factorDOffset, int[] ranks, int ranksOffset, int[] pivotRows, int pivotRowsOffset, int ldp, int[] pivotCols, int pivotColsOffset, double[] factorE, int factorEOffset, double[] scaleA, int scaleAOffset, double[] scaleB, int scaleBOffset, ref double[] scratch, int scratchOffset, ref int[] partition, int partitionOffset, ref int info) {
        int block = 0;
        int level = 0;
        int center = 0;
        int stageIndex = 0;
        int lowerCount = 0;
        int upperCount = 0;
        int levelColumn = 0;
        int start = 0;
        int after = 0;
        int sideIndex = 0;
        int nodeIndex = 0;
        int centerStart = 0;
        int lowerStart = 0;
        int upperStart = 0;
        int firstBlock = 0;
        int lastBlock = 0;
        int blockCount = 0;
        int levelCount = 0;
        int stageMode = 0;
        int lowerSpan = 0;
        int upperSpan = 0;
        // The bases shift the offsets so that element (row, col) of a column-major array sits at
        // row + col * ld + base, with both indices starting at 1. For example, (1, 1) lands on the
        // given offset.
        int bBase = -1 - ldb + bOffset;
        int workBase = -1 - ldw + workOffset;
        int lowerMatBase = -1 - ldd + lowerOffset;
        int upperMatBase = -1 - ldd + upperOffset;
        int stageSizesBase = -1 + stageSizesOffset;
        int diagABase = -1 - ldd + diagAOffset;
        int diagBBase = -1 - ldd + diagBOffset;
        int diagCBase = -1 - ldd + diagCOffset;
        int factorDBase = -1 - ldd + factorDOffset;
        int ranksBase = -1 + ranksOffset;
        int pivotRowsBase = -1 - ldp + pivotRowsOffset;
        int pivotColsBase = -1 - ldp + pivotColsOffset;
        int factorEBase = -1 - ldd + factorEOffset;
        int scaleABase = -1 + scaleAOffset;
        int scaleBBase = -1 + scaleBOffset;
        int partitionBase = -1 + partitionOffset;
        info = 0;
        // A negative info names the position of the first bad argument. It is reported as a
        // positive number and the call returns before any array is touched.
        if (job < 0 || job > 1) {
            info = -1;
        } else if (blockLimit < 3) {
            info = -2;
        } else if (order < blockLimit) {
            info = -3;
        } else if (rhsCount < 1) {
            info = -4;
        } else if (ldb < order) {
            info = -6;
        } else if (ldw < order) {
            info = -8;
        } else if (ldd < order) {
            info = -10;
        } else if (ldp < order) {
            info = -19;
        }
        if (info != 0) {
            errorLogger.Report(ResourceStrings.Lookup(1472302491), -info);
            return;
        }
        // partition holds three consecutive runs of order entries each: block centers, then the
        // count of rows before each center, then the count of rows after it. It needs at least 3 *
        // order entries from partitionOffset.
        centerStart = 1;
        lowerStart = centerStart + order;
        upperStart = lowerStart + order;
        partitionPlanner.BuildPartition(order, ref levelCount, ref blockCount, ref partition, centerStart + partitionBase, ref partition, lowerStart + partitionBase, ref partition, upperStart + partitionBase, blockLimit);
        // Job 0 runs the downward sweep and returns. Job 1 falls through to the upward sweep
        // below.
        if (job != 1) {
            // Only the second half of the blocks gets these products, from (blockCount + 1) / 2 up
            // to blockCount; with 7 blocks that is blocks 4 to 7. Beta 0 overwrites work instead
            // of adding to it.
            for (block = (blockCount + 1) / 2; block <= blockCount; block++) {
                sideIndex = block - 1;
                center = partition[centerStart + sideIndex + partitionBase];
                lowerCount = partition[lowerStart + sideIndex + partitionBase];
                upperCount = partition[upperStart + sideIndex + partitionBase];
                start = center - lowerCount;
                after = center + 1;
                // Rows before the center and rows after it are multiplied separately. The center
                // row is skipped here.
                basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), lowerCount, rhsCount, lowerCount, 1d, lower, start + ldd + lowerMatBase, ldd, b, start + ldb + bBase, ldb, 0d, ref work, start + ldw + workBase, ldw);
                basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), upperCount, rhsCount, upperCount, 1d, lower, after + ldd + lowerMatBase, ldd, b, after + ldb + bBase, ldb, 0d, ref work, after + ldw + workBase, ldw);
            }
            // Center rows go straight from b to work, because the products above never write them.
            for (block = 1; block <= blockCount; block++) {
                center = partition[centerStart + block - 1 + partitionBase];
                arrayMath.CopyStrided(rhsCount, b, center + ldb + bBase, ldb, ref work, center + ldw + workBase, ldw);
            }
            // Every tree node has one stage slot. This sweep starts at 2^levelCount and decrements
            // before each use, so with levelCount 3 it reads slots 7 down to 1. The upward sweep
            // below counts from 1 up to 7 and visits levels and blocks in the opposite order, so
            // each node reaches the same slot in both directions. Changing either loop order
            // breaks that pairing.
            stageIndex = (int)System.Math.Pow(2d, levelCount);
            stageMode = 0;
            for (level = levelCount; level >= 1; level--) {
                // pivotRows, factorE, factorD and diagB use column 2 * level - 1, while pivotCols,
                // diagA and diagC use column level.
                levelColumn = 2 * level - 1;
                if (level == 1) {
                    firstBlock = 1;
                    lastBlock = 1;
                } else {
                    firstBlock = (int)System.Math.Pow(2d, level - 1);
                    lastBlock = 2 * firstBlock - 1;
                }
                for (block = firstBlock; block <= lastBlock; block++) {
                    nodeIndex = block - 1;
                    center = partition[centerStart + nodeIndex + partitionBase];
                    lowerCount = partition[lowerStart + nodeIndex + partitionBase];
                    upperCount = partition[upperStart + nodeIndex + partitionBase];
                    start = center - lowerCount;
                    after = center + 1;
                    stageIndex--;
                    // In this direction work is passed before b; the upward sweep swaps the two.
                    reductionStage.ApplyStage(job, lowerCount, upperCount, stageMode, rhsCount, ref work, start + ldw + workBase, ldw, ref b, start + ldb + bBase, ldb, pivotCols, start + level * ldp + pivotColsBase, ranks[stageIndex + ranksBase], pivotRows, start + levelColumn * ldp + pivotRowsBase, ldp, factorE, start + levelColumn * ldd + factorEBase, ldd, factorD, start + levelColumn * ldd + factorDBase, diagA, start + level * ldd + diagABase, diagB, start + levelColumn * ldd + diagBBase, diagC, start + level * ldd + diagCBase, stageSizes[stageIndex + stageSizesBase], scaleA[stageIndex + scaleABase], scaleB[stageIndex + scaleBBase], ref scratch, scratchOffset, ref info);
                }
            }
            return;
        }
        stageIndex = 0;
        for (level = 1; level <= levelCount; level++) {
            levelColumn = 2 * level - 1;
            if (level == 1) {
                firstBlock = 1;
                lastBlock = 1;
            } else {
                firstBlock = (int)System.Math.Pow(2d, level - 1);
                lastBlock = 2 * firstBlock - 1;
            }
            for (block = lastBlock; block >= firstBlock; block--) {
                nodeIndex = block - 1;
                center = partition[centerStart + nodeIndex + partitionBase];
                lowerCount = partition[lowerStart + nodeIndex + partitionBase];
                upperCount = partition[upperStart + nodeIndex + partitionBase];
                start = center - lowerCount;
                after = center + 1;
                // Only the last block of each level runs with stage mode 0, whereas the downward
                // sweep uses mode 0 throughout.
                if (block == lastBlock) {
                    stageMode = 0;
                } else {
                    stageMode = 1;
                }
                stageIndex++;
                reductionStage.ApplyStage(job, lowerCount, upperCount, stageMode, rhsCount, ref b, start + ldb + bBase, ldb, ref work, start + ldw + workBase, ldw, pivotCols, start + level * ldp + pivotColsBase, ranks[stageIndex + ranksBase], pivotRows, start + levelColumn * ldp + pivotRowsBase, ldp, factorE, start + levelColumn * ldd + factorEBase, ldd, factorD, start + levelColumn * ldd + factorDBase, diagA, start + level * ldd + diagABase, diagB, start + levelColumn * ldd + diagBBase, diagC, start + level * ldd + diagCBase, stageSizes[stageIndex + stageSizesBase], scaleA[stageIndex + scaleABase], scaleB[stageIndex + scaleBBase], ref scratch, scratchOffset, ref info);
            }
        }
        for (block = (blockCount + 1) / 2; block <= blockCount; block++) {
            sideIndex = block - 1;
            center = partition[centerStart + sideIndex + partitionBase];
            lowerCount = partition[lowerStart + sideIndex + partitionBase];
            upperCount = partition[upperStart + sideIndex + partitionBase];
            // The lower span includes the center row. The upper span takes one extra row as well,
            // except in the final block.
            lowerSpan = lowerCount + 1;
            if (block == blockCount) {
                upperSpan = upperCount;
            } else {
                upperSpan = upperCount + 1;
            }
            start = center - lowerCount;
            after = center + 1;
            basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), lowerSpan, rhsCount, lowerSpan, 1d, upper, start + ldd + upperMatBase, ldd, b, start + ldb + bBase, ldb, 0d, ref work, start + ldw + workBase, ldw);
            basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), upperSpan, rhsCount, upperSpan, 1d, upper, after + ldd + upperMatBase, ldd, b, after + ldb + bBase, ldb, 0d, ref work, after + ldw + workBase, ldw);
        }
    }
}
internal sealed class ConvergenceTest {
    private MeshData meshData;
    private AssemblyCache assemblyCache;
    private MainSolver mainSolver;
    private ColumnSolver2 columnSolver;
    private ErrorEstimator2 errorEstimator;
    private ErrorLogger errorLogger;
    /// <summary>
    /// Holds one triangular factor of up to 64 transforms with leading dimension 65, so 65 * 64 =
    /// 4160 entries.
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
        int aBase = -1 - lda + aOffset;
        int tauBase = -1 + tauOffset;
        int cBase = -1 - ldc + cOffset;
        int workBase = -1 + workOffset;
        // Only the first character of side and trans counts, and an empty string throws from
        // Substring.
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = meshData.SameLetter(side, ResourceStrings.Lookup(1472301057));
        noTranspose = meshData.SameLetter(trans, ResourceStrings.Lookup(1472301081));
        // An lwork of -1 is a size query. The arguments are checked, the optimal size is written
        // to the first work entry and nothing else happens.
        query = lwork == -1;
        if (left) {
            // The transforms act on m rows when applied from the left and on n columns from the
            // right. workDim is the other dimension, and work needs workDim entries per panel
            // column.
            reflectorOrder = m;
            workDim = n;
        } else {
            reflectorOrder = n;
            workDim = m;
        }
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
            // Capped at 64 so that every panel's factor fits triangularFactor.
            blockSize = System.Math.Min(64, assemblyCache.GetBlockSize(1, ResourceStrings.Lookup(1472301621), side + trans, m, n, k, -1));
            // For example, workDim 100 and a block size of 32 ask for 3200 work entries.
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
        // With nothing to apply, the first work entry reports 1.
        if (m == 0 || n == 0 || k == 0) {
            work[1 + workBase] = 1d;
            return;
        }
        minBlock = 2;
        workLd = workDim;
        if (blockSize > 1 && blockSize < k) {
            requiredWork = workDim * blockSize;
            // Too little work shrinks the block to what fits: workDim 100 with lwork 1000 gives
            // blockSize 10. If that drops below the minimum from GetBlockSize, the unblocked path
            // runs instead.
            if (lwork < requiredWork) {
                blockSize = lwork / workLd;
                minBlock = System.Math.Max(2, assemblyCache.GetBlockSize(2, ResourceStrings.Lookup(1472301621), side + trans, m, n, k, -1));
            }
        } else {
            requiredWork = workDim;
        }
        // The unblocked path runs when the block is below minBlock or already covers all k
        // transforms.
        if (blockSize < minBlock || blockSize >= k) {
            errorEstimator.ApplyUnblocked(side, trans, m, n, k, ref a, aOffset, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, ref innerInfo);
        } else {
            // Left with transpose and right without go forward from column 1. The other two cases
            // go backward from the start of the last panel; for example, k 10 and blockSize 4 give
            // 9, 5, 1.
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
                // The last panel may be short: k 10 at column 9 gives 2.
                panelSize = System.Math.Min(blockSize, k - col + 1);
                // The panel starts at diagonal entry (col, col) and spans reflectorOrder - col + 1
                // rows.
                columnSolver.FormTriangularFactor(ResourceStrings.Lookup(1472301545), ResourceStrings.Lookup(1472301567), reflectorOrder - col + 1, panelSize, ref a, col + col * lda + aBase, lda, tau, col + tauBase, ref triangularFactor, tOffset, 65);
                // Panel col leaves the rows (left) or columns (right) of c before col untouched.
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
        // work served as scratch, so the optimal size is written back into its first entry on
        // every completed call.
        work[1 + workBase] = optimalWork;
    }
}
internal sealed class MeshBoundsChecker {
    public MeshBoundsChecker() {
    }
    public static bool IsWithinBounds(uint offset, devDept.Meshing.dense2D points, double[] bounds) {
        // bounds holds min x, y, z followed by max x, y, z, and offset is the x of three
        // consecutive coordinates. Both ends are inclusive, and a NaN coordinate always gives
        // false.
        return points.getAt(offset) >= bounds[0] && points.getAt(offset + 1u) >= bounds[1] && points.getAt(offset + 2u) >= bounds[2] && points.getAt(offset) <= bounds[3] && points.getAt(offset + 1u) <= bounds[4] && points.getAt(offset + 2u) <= bounds[5];
    }
}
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
    public uint NextBounded(uint bound) {
        // A bound of 0 throws DivideByZeroException.
        return NextUInt32() % bound;
    }
}
internal sealed class Evaluator2 {
    private MeshData meshData;
    private CompositeSetup setup;
    private bool firstCall;
    private double radix;
    private double maxExponent;
    private double minExponent;
    private double epsilon;
    private double precision;
    private double overflow;
    private double underflow;
    private double rounding;
    private double safeMinimum;
    private double mantissaDigits;
    public Evaluator2(MeshData meshData, CompositeSetup setup) {
        this.meshData = meshData;
        this.setup = setup;
        firstCall = true;
    }
    public Evaluator2() {
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup composite = new CompositeSetup(workspace, copier, adder, scaler);
        meshData = data;
        setup = composite;
        firstCall = true;
    }
    public double QueryParameter(string code) {
        double result = 0d;
        int digits = 0;
        bool rounds = false;
        int radixValue = 0;
        int maxExp = 0;
        int minExp = 0;
        double reciprocal = 0d;
        // Only the first letter selects the parameter. An empty code throws from Substring, and an
        // unrecognised letter returns 0.
        code = code.Substring(0, 1);
        // The parameters are computed once and cached. firstCall is cleared at the end of every
        // call, even for an unrecognised code.
        if (firstCall) {
            setup.GetMachineParameters(ref radixValue, ref digits, ref rounds, ref epsilon, ref minExp, ref underflow, ref maxExp, ref overflow);
            radix = radixValue;
            mantissaDigits = digits;
            // When the machine rounds, epsilon is half a unit in the last place. Radix 2 with 53
            // digits gives 2^-53, and precision below then becomes 2^-52.
            if (rounds) {
                rounding = 1d;
                epsilon = System.Math.Pow(radix, 1 - digits) / 2d;
            } else {
                rounding = 0d;
                epsilon = System.Math.Pow(radix, 1 - digits);
            }
            precision = epsilon * radix;
            minExponent = minExp;
            maxExponent = maxExp;
            safeMinimum = underflow;
            // If 1/overflow is not below the underflow threshold, safeMinimum is raised just above
            // it so that 1/safeMinimum cannot overflow.
            reciprocal = 1d / overflow;
            if (reciprocal >= safeMinimum) {
                safeMinimum = reciprocal * (1d + epsilon);
            }
        }
        if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301226))) {
            result = epsilon;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301257))) {
            result = safeMinimum;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301154))) {
            result = radix;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301073))) {
            result = precision;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301081))) {
            result = mantissaDigits;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301210))) {
            result = rounding;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301124))) {
            result = minExponent;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301065))) {
            result = underflow;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301057))) {
            result = maxExponent;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301233))) {
            result = overflow;
        }
        firstCall = false;
        return result;
    }
}
internal sealed class InverseIterationScaler {
    private Evaluator2 parameters;
    private Configuration configuration;
    private RangeAdjuster rangeAdjuster;
    public InverseIterationScaler(Evaluator2 parameters, Configuration configuration, RangeAdjuster rangeAdjuster) {
        this.parameters = parameters;
        this.configuration = configuration;
        this.rangeAdjuster = rangeAdjuster;
    }
    public InverseIterationScaler() {
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        Configuration config = new Configuration();
        RangeAdjuster adjuster = new RangeAdjuster();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 evaluator = new Evaluator2(meshData, setup);
        parameters = evaluator;
        configuration = config;
        rangeAdjuster = adjuster;
    }
    /// <summary>
    /// Multiplies values by 1/divisor in steps of smallNum or bigNum, so that no single factor
    /// overflows or underflows. The loop ends with the remaining ratio numerator/denominator once
    /// it is representable. A count of 0 or less leaves values untouched.
    /// </summary>
    public void RunScalingLoop(int count, double divisor, ref double[] values, int offset, int stride) {
        double numerator, denominator;
        bool done = false;
        double multiplier, smallNum;
        double bigNum = 0d;
        denominator = 0d;
        double scaledDenominator = 0d;
        numerator = 0d;
        double scaledNumerator = 0d;
        multiplier = 0d;
        smallNum = 0d;
        if (count <= 0) {
            return;
        }
        smallNum = parameters.QueryParameter(ResourceStrings.Lookup(1472301257));
        bigNum = 1d / smallNum;
        rangeAdjuster.Adjust(ref smallNum, ref bigNum);
        denominator = divisor;
        numerator = 1d;
        do {
            scaledDenominator = denominator * smallNum;
            scaledNumerator = numerator / bigNum;
            // A huge divisor is shrunk by smallNum first. The numerator != 0 test stops this
            // branch once the numerator is zero.
            if (System.Math.Abs(scaledDenominator) > System.Math.Abs(numerator) && numerator != 0d) {
                multiplier = smallNum;
                done = false;
                denominator = scaledDenominator;
            } else if (System.Math.Abs(scaledNumerator) > System.Math.Abs(denominator)) {
                multiplier = bigNum;
                done = false;
                numerator = scaledNumerator;
            } else {
                multiplier = numerator / denominator;
                done = true;
            }
            configuration.ScaleByStride(count, multiplier, ref values, offset, stride);
        } while (!done);
    }
}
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
    /// Rebinds the connectivity, resets the key to all uint.MaxValue and returns whether the table
    /// could reserve the capacity.
    /// </summary>
    public bool TryInsertInMatrix(devDept.Meshing.dense2D_uint matrix, uint capacity) {
        connectivity = matrix;
        ArrayFactory2.FillArray(key.GetIndices(), uint.MaxValue);
        return frontier.Reserve(capacity);
    }
    /// <summary>
    /// Returns a blank node of the key's runtime type; any other type gives null.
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
    /// <summary>
    /// The key goes back to all uint.MaxValue, the same state TryInsertInMatrix leaves it in.
    /// </summary>
    public void Clear() {
        ArrayFactory2.FillArray(key.GetIndices(), uint.MaxValue);
        frontier.Clear();
    }
    /// <summary>
    /// Every row is scanned from firstFace on, so firstFace skips the same leading faces in all
    /// rows.
    /// </summary>
    public void InsertRows(uint rowCount, uint firstFace) {
        for (uint row = 0u; row < rowCount; row++) {
            InsertRowFrom(row, firstFace);
        }
    }
    public void InsertIndex(uint index) {
        uint[] nodes = new uint[key.GetIndices().Length];
        uint row = 0u;
        uint face = 0u;
        this.SplitIndex(index, ref row, ref face);
        if (this.CollectFaceNodes(connectivity.data_col(row), connectivity, face, nodes)) {
            frontier.Insert(HashNodes(nodes), index);
        }
    }
    public void InsertRow(uint index) {
        this.CollectNodesAt(index, key.GetIndices());
    }
    /// <summary>
    /// A TetraNodeSet key, or a face whose nodes cannot be gathered, gives 0.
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
    /// A packed index is row * edge count + face. With 4 faces per element, index 9 is row 2, face
    /// 1. JoinIndex is the inverse.
    /// </summary>
    public void SplitIndex(uint index, ref uint row, ref uint face) {
        row = index / element.GetEdgeCount();
        face = index % element.GetEdgeCount();
    }
    public uint JoinIndex(uint row, uint face) {
        return row * element.GetEdgeCount() + face;
    }
    /// <summary>
    /// Equal node lists always share a key. A shared key alone does not prove equal faces, since 64
    /// bits cannot tell every node list apart.
    /// </summary>
    private static ulong HashNodes(uint[] nodes) {
        return MeshUtils.HashArrayRange(0u, nodes, (uint)nodes.Length);
    }
    private bool CollectFaceNodes(uint column, devDept.Meshing.dense2D_uint matrix, uint face, uint[] nodes) {
        // The last slot is reset on every call. nodes is reused across faces in InsertRowFrom, so
        // a node left by the previous face cannot survive in that slot when the gather does not
        // write it.
        nodes[nodes.Length - 1] = uint.MaxValue;
        System.Type type = element.GetType();
        if (type == typeof(Triangle)) {
            return Triangle.GatherEdgeNodes(face, column, matrix, 0u, nodes) != 0u;
        }
        // Element types other than Triangle and TetraNodeSet give false, so their faces are never
        // inserted. For TetraNodeSet the matrix must be a dense1D_uint, or the cast throws.
        return type == typeof(TetraNodeSet) && TetraNodeSet.CollectFaceNodesFrom1D(face, column, (devDept.Meshing.dense1D_uint)matrix, 0u, nodes) != 0u;
    }
    private bool CollectNodesAt(uint index, uint[] nodes) {
        uint row = 0u;
        uint face = 0u;
        this.SplitIndex(index, ref row, ref face);
        return this.CollectFaceNodes(connectivity.data_col(row), connectivity, face, nodes);
    }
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
    /// Computes y += alpha * x over count elements. A count of 0 or less, or an alpha of 0, returns
    /// with y untouched, even if x holds NaN.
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
            // A negative stride starts at the far end: count 5 with incX -2 starts at 9 and visits
            // 9, 7, 5, 3, 1.
            if (incX < 0) {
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
        // For unit stride, the leftover elements go first, then blocks of four. count 10 leaves a
        // remainder of 2, so it does 1 to 2, then 3 to 6 and 7 to 10.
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
internal sealed class MatrixNormCalculator {
    private ModelBuilder builder;
    private MeshData meshData;
    public MatrixNormCalculator(ModelBuilder builder, MeshData meshData) {
        this.builder = builder;
        this.meshData = meshData;
    }
    public MatrixNormCalculator() {
        ModelBuilder modelBuilder = new ModelBuilder();
        MeshData data = new MeshData();
        builder = modelBuilder;
        meshData = data;
    }
    /// <summary>
    /// Norm of the triangular or trapezoidal part of a rowCount by columnCount matrix, with the
    /// first letter of each code string selecting the case. An empty dimension gives 0, and so does
    /// an unmatched norm letter.
    /// </summary>
    public double ComputeMatrixNorm(string norm, string uplo, string diag, int rowCount, int columnCount, double[] a, int aOffset, int lda, ref double[] work, int workOffset) {
        int row, col;
        double value, sum;
        int aBase, workBase;
        double scale;
        bool unitDiagonal = false;
        row = 0;
        col = 0;
        scale = 0d;
        sum = 0d;
        value = 0d;
        // Uses the same 1-based column-major layout as the other kernels, with (1, 1) at aOffset.
        aBase = -1 - lda + aOffset;
        workBase = -1 + workOffset;
        norm = norm.Substring(0, 1);
        uplo = uplo.Substring(0, 1);
        diag = diag.Substring(0, 1);
        if (System.Math.Min(rowCount, columnCount) == 0) {
            value = 0d;
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301124))) {
            // Largest absolute entry. With a unit diagonal the diagonal counts as 1 and is never
            // read from a.
            if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                value = 1d;
                if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col - 1); row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                } else {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = col + 1; row <= rowCount; row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                }
            } else {
                value = 0d;
                if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                } else {
                    for (col = 1; col <= columnCount; col++) {
                        for (row = col; row <= rowCount; row++) {
                            value = System.Math.Max(value, System.Math.Abs(a[row + col * lda + aBase]));
                        }
                    }
                }
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301233)) || norm == ResourceStrings.Lookup(1472302154)) {
            value = 0d;
            unitDiagonal = meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065));
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                for (col = 1; col <= columnCount; col++) {
                    // In a wide upper matrix, columns past rowCount have no diagonal entry, so the
                    // unit 1 is added only when col <= rowCount.
                    if (unitDiagonal && col <= rowCount) {
                        sum = 1d;
                        for (row = 1; row <= col - 1; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    } else {
                        sum = 0d;
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                    value = System.Math.Max(value, sum);
                }
            } else {
                for (col = 1; col <= columnCount; col++) {
                    if (unitDiagonal) {
                        sum = 1d;
                        for (row = col + 1; row <= rowCount; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    } else {
                        sum = 0d;
                        for (row = col; row <= rowCount; row++) {
                            sum += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                    value = System.Math.Max(value, sum);
                }
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301097))) {
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                    for (row = 1; row <= rowCount; row++) {
                        work[row + workBase] = 1d;
                    }
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col - 1); row++) {
                            work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                } else {
                    for (row = 1; row <= rowCount; row++) {
                        work[row + workBase] = 0d;
                    }
                    for (col = 1; col <= columnCount; col++) {
                        for (row = 1; row <= System.Math.Min(rowCount, col); row++) {
                            work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                        }
                    }
                }
            } else if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                for (row = 1; row <= columnCount; row++) {
                    work[row + workBase] = 1d;
                }
                // In a tall lower matrix, rows past columnCount have no diagonal, so they start at
                // 0 rather than 1.
                for (row = columnCount + 1; row <= rowCount; row++) {
                    work[row + workBase] = 0d;
                }
                for (col = 1; col <= columnCount; col++) {
                    for (row = col + 1; row <= rowCount; row++) {
                        work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                    }
                }
            } else {
                for (row = 1; row <= rowCount; row++) {
                    work[row + workBase] = 0d;
                }
                for (col = 1; col <= columnCount; col++) {
                    for (row = col; row <= rowCount; row++) {
                        work[row + workBase] += System.Math.Abs(a[row + col * lda + aBase]);
                    }
                }
            }
            value = 0d;
            for (row = 1; row <= rowCount; row++) {
                value = System.Math.Max(value, work[row + workBase]);
            }
        } else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301202)) || meshData.SameLetter(norm, ResourceStrings.Lookup(1472301226))) {
            if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065))) {
                if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                    // A unit diagonal contributes min(rowCount, columnCount) squares of 1, for
                    // example 3 for a 3 by 3 matrix. Only the entries off the diagonal are read.
                    scale = 1d;
                    sum = System.Math.Min(rowCount, columnCount);
                    // Column 1 has no entries above the diagonal, so the scan starts at column 2.
                    for (col = 2; col <= columnCount; col++) {
                        builder.AccumulateSquares(System.Math.Min(rowCount, col - 1), a, 1 + col * lda + aBase, 1, ref scale, ref sum);
                    }
                } else {
                    scale = 0d;
                    sum = 1d;
                    for (col = 1; col <= columnCount; col++) {
                        builder.AccumulateSquares(System.Math.Min(rowCount, col), a, 1 + col * lda + aBase, 1, ref scale, ref sum);
                    }
                }
            } else if (meshData.SameLetter(diag, ResourceStrings.Lookup(1472301065))) {
                scale = 1d;
                sum = System.Math.Min(rowCount, columnCount);
                for (col = 1; col <= columnCount; col++) {
                    // The min keeps the start row inside the column when col equals rowCount,
                    // where the count is 0.
                    builder.AccumulateSquares(rowCount - col, a, System.Math.Min(rowCount, col + 1) + col * lda + aBase, 1, ref scale, ref sum);
                }
            } else {
                scale = 0d;
                sum = 1d;
                for (col = 1; col <= columnCount; col++) {
                    builder.AccumulateSquares(rowCount - col + 1, a, col + col * lda + aBase, 1, ref scale, ref sum);
                }
            }
            value = scale * System.Math.Sqrt(sum);
        }
        return value;
    }
}

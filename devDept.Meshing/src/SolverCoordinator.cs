/// <summary>
/// Drives a sweep over a tree of row blocks in b and work. PartitionPlanner splits order rows into
/// blocks, each a centre row with lowerCount rows before it and upperCount rows after it. The
/// blocks are arranged in levels, and level l holds blocks 2^(l-1) through 2^l - 1. With job 0 the
/// sweep multiplies side blocks by the lower matrices, copies the centre rows, then calls
/// ReductionStage from the deepest level up to block 1. With job 1 it walks the levels the other
/// way and ends with products by the upper matrices.
/// </summary>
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
    /// <summary>
    /// One MeshData, one ErrorLogger and one Workspace are created once here and shared by every
    /// collaborator that takes them, so errors from any stage reach the same logger.
    /// </summary>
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
        // Element (i, j) of b, counted from 1, is b[i + j*ldb + bBase], so (1, 1) maps to bOffset;
        // the vector bases such as ranksBase give entry k at k + base.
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
        // info gets the negated position of the first bad argument, counting arrays and scalars
        // but not offsets: job is 1, ldb is 6, ldp is 19.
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
        // The three partition tables lie back to back in partition with order entries each: centre
        // rows from position 1, lower counts from 1 + order, upper counts from 1 + 2*order.
        centerStart = 1;
        lowerStart = centerStart + order;
        upperStart = lowerStart + order;
        partitionPlanner.BuildPartition(order, ref levelCount, ref blockCount, ref partition, centerStart + partitionBase, ref partition, lowerStart + partitionBase, ref partition, upperStart + partitionBase, blockLimit);
        if (job != 1) {
            // For job 0 the second half of the blocks (the deepest level when blockCount is
            // 2^levelCount - 1) multiplies the square block of lower that starts at each side
            // range's first row by those rows of b, writing into the same rows of work with
            // factors 1 and 0.
            for (block = (blockCount + 1) / 2; block <= blockCount; block++) {
                sideIndex = block - 1;
                center = partition[centerStart + sideIndex + partitionBase];
                lowerCount = partition[lowerStart + sideIndex + partitionBase];
                upperCount = partition[upperStart + sideIndex + partitionBase];
                start = center - lowerCount;
                after = center + 1;
                basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), lowerCount, rhsCount, lowerCount, 1d, lower, start + ldd + lowerMatBase, ldd, b, start + ldb + bBase, ldb, 0d, ref work, start + ldw + workBase, ldw);
                basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301349), ResourceStrings.Lookup(1472301081), upperCount, rhsCount, upperCount, 1d, lower, after + ldd + lowerMatBase, ldd, b, after + ldb + bBase, ldb, 0d, ref work, after + ldw + workBase, ldw);
            }
            // Centre rows lie outside both side ranges, so they are copied unchanged from b into
            // work.
            for (block = 1; block <= blockCount; block++) {
                center = partition[centerStart + block - 1 + partitionBase];
                arrayMath.CopyStrided(rhsCount, b, center + ldb + bBase, ldb, ref work, center + ldw + workBase, ldw);
            }
            // The stage records ranks, stageSizes, scaleA and scaleB are read at indices counting
            // down from 2^levelCount - 1 to 1 here, and up from 1 in job 1. Both orders give each
            // block the same record: with levelCount 3, block 7 uses record 4 and block 4 uses
            // record 7.
            stageIndex = (int)System.Math.Pow(2d, levelCount);
            stageMode = 0;
            for (level = levelCount; level >= 1; level--) {
                // On each level, pivotCols, diagA and diagC use column level, while pivotRows,
                // factorE, factorD and diagB use column 2*level - 1.
                levelColumn = 2 * level - 1;
                // Level 1 holds only block 1; level 3, for instance, holds blocks 4 to 7.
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
                    // On this path work is passed as the first row block and b as the second, the
                    // reverse of the job-1 call, and stageMode stays 0.
                    reductionStage.ApplyStage(job, lowerCount, upperCount, stageMode, rhsCount, ref work, start + ldw + workBase, ldw, ref b, start + ldb + bBase, ldb, pivotCols, start + level * ldp + pivotColsBase, ranks[stageIndex + ranksBase], pivotRows, start + levelColumn * ldp + pivotRowsBase, ldp, factorE, start + levelColumn * ldd + factorEBase, ldd, factorD, start + levelColumn * ldd + factorDBase, diagA, start + level * ldd + diagABase, diagB, start + levelColumn * ldd + diagBBase, diagC, start + level * ldd + diagCBase, stageSizes[stageIndex + stageSizesBase], scaleA[stageIndex + scaleABase], scaleB[stageIndex + scaleBBase], ref scratch, scratchOffset, ref info);
                }
            }
            return;
        }
        // Job 1 starts at the root level and walks each level's blocks from last to first.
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
                // Only the last block of each level gets stageMode 0; the others get 1.
                if (block == lastBlock) {
                    stageMode = 0;
                } else {
                    stageMode = 1;
                }
                stageIndex++;
                reductionStage.ApplyStage(job, lowerCount, upperCount, stageMode, rhsCount, ref b, start + ldb + bBase, ldb, ref work, start + ldw + workBase, ldw, pivotCols, start + level * ldp + pivotColsBase, ranks[stageIndex + ranksBase], pivotRows, start + levelColumn * ldp + pivotRowsBase, ldp, factorE, start + levelColumn * ldd + factorEBase, ldd, factorD, start + levelColumn * ldd + factorDBase, diagA, start + level * ldd + diagABase, diagB, start + levelColumn * ldd + diagBBase, diagC, start + level * ldd + diagCBase, stageSizes[stageIndex + stageSizesBase], scaleA[stageIndex + scaleABase], scaleB[stageIndex + scaleBBase], ref scratch, scratchOffset, ref info);
            }
        }
        // The closing products use the upper matrices over spans one row longer than the side
        // counts: the lower span takes in the centre row, and the upper span reaches one row past
        // the block. The last block's upper span stays at upperCount.
        for (block = (blockCount + 1) / 2; block <= blockCount; block++) {
            sideIndex = block - 1;
            center = partition[centerStart + sideIndex + partitionBase];
            lowerCount = partition[lowerStart + sideIndex + partitionBase];
            upperCount = partition[upperStart + sideIndex + partitionBase];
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

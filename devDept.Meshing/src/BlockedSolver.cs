/*
 * Factorizes a rows×cols column-major matrix in place with row pivoting, one panel of columns at a
 * time. Each panel goes to PivotedDecomposer. RowPermuter then replays the panel's row swaps on
 * the columns to either side, ColumnUpdater solves the block row to its right, and
 * BasisEvaluator.MultiplyAdd updates the trailing submatrix. AssemblyCache supplies the panel
 * width; a width of one or less, or one that covers the whole matrix, sends everything to a single
 * unblocked call.
 */
using System;

internal sealed class BlockedSolver {

    private BasisEvaluator basis;

    private PivotedDecomposer decomposer;

    private RowPermuter permuter;

    private ColumnUpdater columnUpdater;

    private ErrorLogger logger;

    private AssemblyCache cache;

    public BlockedSolver(BasisEvaluator basis, PivotedDecomposer decomposer, RowPermuter permuter, ColumnUpdater columnUpdater, ErrorLogger logger, AssemblyCache cache) {
        this.basis = basis;

        this.decomposer = decomposer;

        this.permuter = permuter;

        this.columnUpdater = columnUpdater;

        this.logger = logger;

        this.cache = cache;
    }

    /// <summary>
    /// Builds its own set of collaborators, in which the evaluator, the decomposer's kernel and the
    /// updaters share one MeshData, Workspace and ErrorLogger.
    /// </summary>
    public BlockedSolver() {
        MeshData meshData = new MeshData();
        ErrorLogger errorLogger = new ErrorLogger();
        Workspace workspace = new Workspace();
        ColumnSearch columnSearch;
        Configuration configuration;
        LevelCounter levelCounter;
        RowPermuter rowPermuter;
        PatchData patchData;
        DofMap dofMap;
        BasisEvaluator basisEvaluator;
        BlockCopier blockCopier;
        BlockAdder blockAdder;
        BlockScaler blockScaler;
        CompositeSetup compositeSetup;
        Evaluator2 evaluator;
        BlockKernel blockKernel;
        PivotedDecomposer pivotedDecomposer;
        ColumnUpdater newColumnUpdater;
        AssemblyCache assemblyCache;
        columnSearch = new ColumnSearch();
        configuration = new Configuration();
        levelCounter = new LevelCounter();
        rowPermuter = new RowPermuter();
        patchData = new PatchData();
        dofMap = new DofMap();
        basisEvaluator = new BasisEvaluator(meshData, errorLogger);
        blockCopier = new BlockCopier(workspace);
        blockAdder = new BlockAdder(workspace);
        blockScaler = new BlockScaler(workspace);
        compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        evaluator = new Evaluator2(meshData, compositeSetup);
        blockKernel = new BlockKernel(errorLogger);
        pivotedDecomposer = new PivotedDecomposer(evaluator, columnSearch, blockKernel, configuration,
            levelCounter, errorLogger);
        newColumnUpdater = new ColumnUpdater(meshData, errorLogger);
        assemblyCache = new AssemblyCache(patchData, dofMap);
        basis = basisEvaluator;
        decomposer = pivotedDecomposer;
        permuter = rowPermuter;
        columnUpdater = newColumnUpdater;
        logger = errorLogger;
        cache = assemblyCache;
    }

    /// <summary>
    /// On return info is 0, a negative argument code, or the 1-based global index of the first zero
    /// pivot that any panel reported. pivots then holds row indices relative to the whole matrix.
    /// </summary>
    public void ApplyBlockedUpdate(int rows, int cols, ref double[] a, int aOffset, int lda, ref int[] pivots, int pivotOffset, ref int info) {
        int start, blockSize, aBase;
        int row;
        int blockStep, pivotBase;
        int blockInfo = 0;
        start = 0;
        blockSize = 0;
        blockStep = 0;
        aBase = -1 - lda + aOffset;
        pivotBase = -1 + pivotOffset;
        info = 0;
        if (rows < 0) {
            info = -1;
        }
        else if (cols < 0) {
            info = -2;
        }
        else if (lda < Math.Max(1, rows)) {
            info = -4;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472302000), -info);
            return;
        }
        if (rows == 0 || cols == 0) {
            return;
        }
        blockStep = cache.QueryBlockSize(1, ResourceStrings.Lookup(1472302000), ResourceStrings.Lookup(1472301108), rows, cols, -1, -1);
        if ((blockStep <= 1 || (blockStep >= Math.Min(rows, cols)))) {
            decomposer.Factorize(rows, cols, ref a, aOffset, lda, ref pivots, pivotOffset, ref info);
            return;
        }
        start = 1;
        for (; (blockStep >= 0 ? (start <= Math.Min(rows, cols)) : (start >= Math.Min(rows, cols))); start += blockStep) {
            // The last panel may be narrower: with min(rows, cols) 10 and blockStep 4, panels
            // start at 1, 5 and 9, and the last one has width 2.
            blockSize = Math.Min(Math.Min(rows, cols) - start + 1, blockStep);
            decomposer.Factorize(rows - start + 1, blockSize, ref a, start + start * lda + aBase, lda, ref pivots, start + pivotBase, ref blockInfo);
            // Panel results are local, so only the first failure is kept, shifted to a global
            // index: blockInfo 2 in the panel starting at 5 gives info 6.
            if (info == 0 && blockInfo > 0) {
                info = blockInfo + start - 1;
            }
            row = start;
            // Pivot entries come back relative to the panel's first row and must be made global
            // before the swaps below use them.
            for (; row <= Math.Min(rows, start + blockSize - 1); row += 1) {
                pivots[row + pivotBase] = start - 1 + pivots[row + pivotBase];
            }
            // The same swaps must reach columns 1 to start−1, which are already factored, so the
            // earlier factors stay consistent with the permuted rows.
            permuter.ApplyPivots(start - 1, ref a, aOffset, lda, start, start + blockSize - 1, pivots, pivotOffset, 1);
            if (start + blockSize <= cols) {
                // When columns remain to the right, they are swapped too, and then the block row
                // beside the panel is solved against the panel's triangular factor.
                permuter.ApplyPivots(cols - start - blockSize + 1, ref a, 1 + (start + blockSize) * lda + aBase, lda, start, start + blockSize - 1, pivots, pivotOffset, 1);
                columnUpdater.SolveTriangular(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301328), blockSize, cols - start - blockSize + 1, 1.0,
                    a, start + start * lda + aBase, lda, ref a, start + (start + blockSize) * lda + aBase, lda);
                if (start + blockSize <= rows) {
                    // The trailing block loses the product of the panel's lower part and the newly
                    // solved block row (alpha −1, beta 1), and this becomes the input of the next
                    // panel.
                    basis.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), rows - start - blockSize + 1, cols - start - blockSize + 1, blockSize, -1.0, a,
                        start + blockSize + start * lda + aBase, lda, a, start + (start + blockSize) * lda + aBase, lda, 1.0, ref a,
                        start + blockSize + (start + blockSize) * lda + aBase, lda);
                }
            }
        }
    }

}

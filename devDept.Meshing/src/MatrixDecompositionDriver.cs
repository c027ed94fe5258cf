/// <summary>
/// Runs a three-stage solve on a dense column-major matrix. A factorization stage works on the
/// matrix and tau in place, a second stage combines them with the right-hand sides in rhs, and a
/// third solves from rhs into result. The first constructor takes the stage objects ready-made,
/// while the parameterless one builds the whole graph itself. ComputeDecomposition first sizes the
/// workspace from three block-size queries and then checks its arguments. Only after both does it
/// call SymmetricSolver, ConvergenceTest and ReductionSolver, in that order, each sharing work and
/// info.
/// </summary>
internal sealed class MatrixDecompositionDriver
{
    private SymmetricSolver symmetricSolver;
    private ReductionSolver reductionSolver;
    private ConvergenceTest convergenceTest;
    private ErrorLogger errorLogger;
    private AssemblyCache assemblyCache;

    public MatrixDecompositionDriver(SymmetricSolver symmetricSolver, ReductionSolver reductionSolver, ConvergenceTest convergenceTest, ErrorLogger errorLogger, AssemblyCache assemblyCache)
    {
        this.symmetricSolver = symmetricSolver;
        this.reductionSolver = reductionSolver;
        this.convergenceTest = convergenceTest;
        this.errorLogger = errorLogger;
        this.assemblyCache = assemblyCache;
    }

    /// <summary>
    /// Builds every dependency so that each constructor gets only objects made before it. meshData,
    /// logger, workspace, blockWorkspace, bandFactorizer, mainSolver, columnSolver2 and cache are
    /// each handed to several objects, so all stages log to one logger and read one AssemblyCache.
    /// </summary>
    public MatrixDecompositionDriver()
    {
        ErrorLogger logger;
        MeshData meshData = new MeshData();
        logger = new ErrorLogger();
        Workspace workspace = new Workspace();
        AssemblyCache cache;
        BandFactorizer bandFactorizer;
        MainSolver mainSolver;
        ColumnSolver2 columnSolver2;
        BlockWorkspace blockWorkspace;
        MatrixView matrixView;
        HypotenuseCalculator hypotenuseCalculator = new HypotenuseCalculator();
        ElementSet2 elementSet = new ElementSet2();
        Configuration configuration = new Configuration();
        ArrayMath arrayMath = new ArrayMath();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();

        blockWorkspace = new BlockWorkspace(meshData, logger);
        BlockKernel blockKernel = new BlockKernel(logger);
        bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, meshData);
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        matrixView = new MatrixView(new Evaluator2(meshData, compositeSetup), hypotenuseCalculator, elementSet, configuration);
        BlockUpdater blockUpdater = new BlockUpdater(bandFactorizer, matrixView, logger);
        BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, logger);
        ColumnSolver columnSolver = new ColumnSolver(meshData, logger);
        mainSolver = new MainSolver(meshData, arrayMath, basisEvaluator, columnSolver);
        BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, logger);
        columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, meshData);
        cache = new AssemblyCache(patchData, dofMap);
        SymmetricSolver symmetric = new SymmetricSolver(blockUpdater, mainSolver, columnSolver2, logger, cache);
        ReductionSolver reduction = new ReductionSolver(new ColumnScaler(bandFactorizer, matrixView, logger), mainSolver, columnSolver2, logger, cache);
        ErrorEstimator2 errorEstimator = new ErrorEstimator2(meshData, bandFactorizer, logger);
        ConvergenceTest convergence = new ConvergenceTest(meshData, cache, mainSolver, columnSolver2, errorEstimator, logger);

        symmetricSolver = symmetric;
        reductionSolver = reduction;
        convergenceTest = convergence;
        errorLogger = logger;
        assemblyCache = cache;
    }

    /// <summary>
    /// matrix, tau, rhs, result and work are each addressed from their own offset, with lda and ldb
    /// as column strides. On return, work[workOffset] holds a work size: the block-based minimum
    /// when the call stops early, otherwise the largest size the three stages reported.
    /// </summary>
    public void ComputeDecomposition(int rows, int cols, int rhsCount, ref double[] matrix, int matrixOffset, int lda, ref double[] tau, int tauOffset, ref double[] rhs, int rhsOffset, int ldb, ref double[] result, int resultOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int workBase, optimalWork;
        bool isQuery = false;
        optimalWork = 0;
        int minWork = 0;
        int blockSize = 0;
        int applyBlockSize = 0;
        int solveBlockSize = 0;
        // Shifts to 1-based indexing, so work[1 + workBase] is work[workOffset].
        workBase = -1 + workOffset;
        info = 0;
        // Each query asks the cache for one stage's block size, given the dimensions that stage
        // works on, with -1 in the trailing slots.
        int factorBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301606), ResourceStrings.Lookup(1472301108), rows, cols, -1, -1);
        applyBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301759), ResourceStrings.Lookup(1472301108), rows, rhsCount, -1, -1);
        solveBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301621), ResourceStrings.Lookup(1472301108), rows, cols, rhsCount, -1);
        blockSize = System.Math.Max(factorBlockSize, System.Math.Max(applyBlockSize, solveBlockSize));
        // Example: rows 100, cols 50, rhsCount 3 and block sizes 32, 16 and 8 give blockSize 32
        // and minWork 100 * 32 = 3200. It is written before any check, so even a rejected call
        // leaves it in work.
        minWork = System.Math.Max(rows, System.Math.Max(cols, rhsCount)) * blockSize;
        work[1 + workBase] = minWork;
        // A workLength of -1 marks a size query: the arguments are still checked, but no stage
        // runs.
        isQuery = workLength == -1;
        // The checks form one else-if chain, so only the first failing argument sets info. For
        // example, rows -2 with cols -1 gives -1, not -2.
        if (rows < 0)
        {
            info = -1;
        }
        else if (cols < 0)
        {
            info = -2;
        }
        else if (rhsCount < 0)
        {
            info = -3;
        }
        else if (lda < System.Math.Max(1, rows))
        {
            info = -5;
        }
        else if (ldb < System.Math.Max(1, rows))
        {
            info = -8;
        }
        else if (workLength < System.Math.Max(1, System.Math.Max(rows, System.Math.Max(cols, rhsCount))) && !isQuery)
        {
            info = -11;
        }

        if (info != 0)
        {
            // The logger gets the positive code, so -5 is reported as 5.
            errorLogger.Report(ResourceStrings.Lookup(1472302125), -info);
            return;
        }
        else if (isQuery)
        {
            return;
        }

        // Stage order matters: the second stage takes the matrix and tau that the first received
        // by ref, and the third takes the rhs that the second received by ref. info flows from one
        // stage to the next unchecked.
        symmetricSolver.Factorize(rows, cols, ref matrix, matrixOffset, lda, ref tau, tauOffset, ref work, workOffset, workLength, ref info);
        // Each stage rewrites work[workOffset] with its own size, so optimalWork keeps the largest
        // seen so far.
        optimalWork = (int)work[1 + workBase];
        convergenceTest.MultiplyMatrices(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301421), rows, rhsCount, System.Math.Min(rows, cols), ref matrix, matrixOffset, lda, tau, tauOffset, ref rhs, rhsOffset, ldb, ref work, workOffset, workLength, ref info);
        optimalWork = System.Math.Max(optimalWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
        reductionSolver.Solve(rows, rhsCount, ref rhs, rhsOffset, ldb, ref result, resultOffset, ref work, workOffset, workLength, ref info);
        // The slot ends up holding the largest of the three reported sizes, each truncated toward
        // zero.
        work[1 + workBase] = System.Math.Max(optimalWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
    }
}

/*
 * Overwrites B with the result of a factor-and-solve with A, for either of two accepted transpose
 * letters. The steps are: validate the sizes, report the best workspace size in work[offsetWork],
 * and scale A and B into a safe range. A is then factored with symmetricSolver when m >= n, or
 * with lqFactorizer otherwise. The factored A is applied to B through convergenceTest or
 * lqMultiplier and through dispatcher, in an order that depends on the transpose letter. Finally
 * the scalings are undone on the rows of B that hold the result.
 */
using System;

internal sealed class BandedFactorizer
{
    private MeshData meshData;
    private AssemblyCache assemblyCache;
    private RangeGuard rangeGuard;
    private Evaluator2 evaluator;
    private MatrixNormEvaluator normEvaluator;
    private LqFactorizer lqFactorizer;
    private SymmetricSolver symmetricSolver;
    private Scaler scaler;
    private BoundaryData boundaryData;
    private LqMultiplier lqMultiplier;
    private ConvergenceTest convergenceTest;
    private Dispatcher2 dispatcher;
    private ErrorLogger errorLogger;
    /// <summary>
    /// One-element scratch array passed as the work buffer, at offset normOffset (0), to both norm
    /// computations in FactorizeBand.
    /// </summary>
    private double[] normWork = new double[1];

    public BandedFactorizer(MeshData meshData, AssemblyCache assemblyCache, RangeGuard rangeGuard, Evaluator2 evaluator, MatrixNormEvaluator normEvaluator, LqFactorizer lqFactorizer, SymmetricSolver symmetricSolver, Scaler scaler, BoundaryData boundaryData, LqMultiplier lqMultiplier, ConvergenceTest convergenceTest, Dispatcher2 dispatcher, ErrorLogger errorLogger)
    {
        this.meshData = meshData;
        this.assemblyCache = assemblyCache;
        this.rangeGuard = rangeGuard;
        this.evaluator = evaluator;
        this.normEvaluator = normEvaluator;
        this.lqFactorizer = lqFactorizer;
        this.symmetricSolver = symmetricSolver;
        this.scaler = scaler;
        this.boundaryData = boundaryData;
        this.lqMultiplier = lqMultiplier;
        this.convergenceTest = convergenceTest;
        this.dispatcher = dispatcher;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// Builds the full collaborator graph itself. One MeshData and one ErrorLogger are shared by
    /// every component. One BandFactorizer feeds the reflector, the block updater, the banded
    /// solver and the error estimator. The same mainSolver and columnSolver2 go into lqFactorizer,
    /// symmetricSolver, lqMultiplier and convergenceTest. Only the collaborators this class calls
    /// are kept in fields.
    /// </summary>
    public BandedFactorizer()
    {
        MeshData data = new MeshData();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        RangeGuard guard = new RangeGuard();
        Workspace workspace = new Workspace();
        ModelBuilder builder = new ModelBuilder();
        ErrorLogger logger = new ErrorLogger();
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        ElementSet2 elementSet = new ElementSet2();
        Configuration configuration = new Configuration();
        ArrayMath arrayMath = new ArrayMath();
        AssemblyCache cache = new AssemblyCache(patchData, dofMap);
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, blockScaler);
        Evaluator2 parameters = new Evaluator2(data, setup);
        MatrixNormEvaluator norms = new MatrixNormEvaluator(builder, data);
        BlockWorkspace blockWorkspace = new BlockWorkspace(data, logger);
        BlockKernel kernel = new BlockKernel(logger);
        BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, kernel, data);
        MatrixView matrixView = new MatrixView(parameters, hypotenuse, elementSet, configuration);
        BlockReflector reflector = new BlockReflector(bandFactorizer, matrixView, logger);
        BasisEvaluator basis = new BasisEvaluator(data, logger);
        ColumnSolver columnSolver = new ColumnSolver(data, logger);
        MainSolver mainSolver = new MainSolver(data, arrayMath, basis, columnSolver);
        BandFactorizer2 bandFactorizer2 = new BandFactorizer2(data, logger);
        ColumnSolver2 columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, data);
        LqFactorizer lq = new LqFactorizer(reflector, mainSolver, columnSolver2, logger, cache);
        SymmetricSolver qr = new SymmetricSolver(new BlockUpdater(bandFactorizer, matrixView, logger), mainSolver, columnSolver2, logger, cache);
        Scaler matrixScaler = new Scaler(data, parameters, logger);
        BoundaryData boundary = new BoundaryData(data);
        BandedSolver bandedSolver = new BandedSolver(data, bandFactorizer, logger);
        LqMultiplier multiplier = new LqMultiplier(data, cache, mainSolver, columnSolver2, bandedSolver, logger);
        ErrorEstimator2 errorEstimator = new ErrorEstimator2(data, bandFactorizer, logger);
        ConvergenceTest convergence = new ConvergenceTest(data, cache, mainSolver, columnSolver2, errorEstimator, logger);
        ColumnUpdater updater = new ColumnUpdater(data, logger);
        Dispatcher2 dispatch = new Dispatcher2(data, updater, logger);
        meshData = data;
        assemblyCache = cache;
        rangeGuard = guard;
        evaluator = parameters;
        normEvaluator = norms;
        lqFactorizer = lq;
        symmetricSolver = qr;
        scaler = matrixScaler;
        boundaryData = boundary;
        lqMultiplier = multiplier;
        convergenceTest = convergence;
        dispatcher = dispatch;
        errorLogger = logger;
    }

    /// <summary>
    /// A and B are column-major, addressed through 1-based (row, column) indices plus the given
    /// offsets. On return info is 0 on success, minus the position of the first bad argument, or a
    /// positive value passed up from the dispatcher. lwork == -1 only computes the preferred
    /// workspace size into work[offsetWork].
    /// </summary>
    public void FactorizeBand(string trans, int m, int n, int nrhs, ref double[] a, int offsetA, int lda, ref double[] b, int offsetB, int ldb, ref double[] work, int offsetWork, int lwork, ref int info)
    {
        int minDim = 0;
        int blockSize = 0;
        int row = 0;
        int col = 0;
        double normA = 0d;
        int scaleLength = 0;
        double normB = 0d;
        double smallNumber = 0d;
        bool transposed = false;
        double bigNumber = 0d;
        int bRows = 0;
        int scaleA = 0;
        int scaleB = 0;
        int colOffset = 0;
        bool query = false;
        int optimalSize = 0;
        int normOffset = 0;
        // Lets b[row + col * ldb + bBase] address 1-based (row, col). For example, (1, 1) maps to
        // offsetB, and (2, 3) maps to offsetB + 1 + 2 * ldb.
        int bBase = -1 - ldb + offsetB;
        // work[1 + workBase] is work[offsetWork], the slot that returns the workspace size.
        int workBase = -1 + offsetWork;
        // Only the first character of trans is compared. String.Substring throws on an empty
        // string, so trans must not be empty.
        trans = trans.Substring(0, 1);
        info = 0;
        minDim = Math.Min(m, n);
        query = lwork == -1;
        // The checks stop at the first failure, so info names the lowest-numbered bad argument.
        // The lwork check is skipped in query mode.
        if (!meshData.IsSameLetter(trans, ResourceStrings.Lookup(1472301081)) && !meshData.IsSameLetter(trans, ResourceStrings.Lookup(1472301349)))
        {
            info = -1;
        }
        else if (m < 0)
        {
            info = -2;
        }
        else if (n < 0)
        {
            info = -3;
        }
        else if (nrhs < 0)
        {
            info = -4;
        }
        else if (lda < Math.Max(1, m))
        {
            info = -6;
        }
        else if (ldb < Math.Max(1, Math.Max(m, n)))
        {
            info = -8;
        }
        else if (lwork < Math.Max(1, minDim + Math.Max(minDim, nrhs)) && !query)
        {
            info = -10;
        }
        // A too-small lwork still gets the preferred size computed and stored, so the caller
        // learns how much to allocate before the error is reported.
        if (info == 0 || info == -10)
        {
            transposed = true;
            // Only the first of the two accepted letters clears transposed; the other letter
            // leaves it true.
            if (meshData.IsSameLetter(trans, ResourceStrings.Lookup(1472301081)))
            {
                transposed = false;
            }
            // The block size is the largest of the block sizes queried for the factorization and
            // for the multiply. For m < n the roles of m and n swap in the second query.
            if (m >= n)
            {
                blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301606), ResourceStrings.Lookup(1472301108), m, n, -1, -1);
                if (transposed)
                {
                    blockSize = Math.Max(blockSize, assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301621), ResourceStrings.Lookup(1472301640), m, nrhs, n, -1));
                }
                else
                {
                    blockSize = Math.Max(blockSize, assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301621), ResourceStrings.Lookup(1472301635), m, nrhs, n, -1));
                }
            }
            else
            {
                blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301597), ResourceStrings.Lookup(1472301108), m, n, -1, -1);
                if (transposed)
                {
                    blockSize = Math.Max(blockSize, assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301658), ResourceStrings.Lookup(1472301635), n, nrhs, m, -1));
                }
                else
                {
                    blockSize = Math.Max(blockSize, assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301658), ResourceStrings.Lookup(1472301640), n, nrhs, m, -1));
                }
            }
            // Preferred size is minDim + max(minDim, nrhs) * blockSize. For example, m = 5, n = 3,
            // nrhs = 2 and blockSize 32 give 3 + 3 * 32 = 99.
            optimalSize = Math.Max(1, minDim + Math.Max(minDim, nrhs) * blockSize);
            work[1 + workBase] = optimalSize;
        }
        // Runs after work[offsetWork] is written, so an lwork error still returns the preferred
        // size.
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472301673), -info);
            return;
        }
        if (query)
        {
            return;
        }
        // With any dimension zero there is nothing to factor. The max(m, n) by nrhs block of B is
        // filled with both value arguments 0, and A is not touched.
        if (Math.Min(m, Math.Min(n, nrhs)) == 0)
        {
            boundaryData.Fill(ResourceStrings.Lookup(1472301692), Math.Max(m, n), nrhs, 0d, 0d, ref b, offsetB, ldb);
            return;
        }
        // smallNumber is the ratio of two evaluator parameters and bigNumber is its reciprocal.
        // rangeGuard.Adjust may then change both before they are used as scaling limits.
        smallNumber = evaluator.QueryParameter(ResourceStrings.Lookup(1472301257)) / evaluator.QueryParameter(ResourceStrings.Lookup(1472301073));
        bigNumber = 1d / smallNumber;
        rangeGuard.Adjust(ref smallNumber, ref bigNumber);
        normA = normEvaluator.Compute(ResourceStrings.Lookup(1472301124), m, n, a, offsetA, lda, ref normWork, normOffset);
        scaleA = 0;
        // A is scaled up to smallNumber when its norm lies in (0, smallNumber), or down to
        // bigNumber when its norm is above bigNumber. scaleA records which case applied so it can
        // be undone at the end.
        if (normA > 0d && normA < smallNumber)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normA, smallNumber, m, n, ref a, offsetA, lda, ref info);
            scaleA = 1;
        }
        else if (normA > bigNumber)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normA, bigNumber, m, n, ref a, offsetA, lda, ref info);
            scaleA = 2;
        }
        else if (normA == 0d)
        {
            boundaryData.Fill(ResourceStrings.Lookup(1472301202), Math.Max(m, n), nrhs, 0d, 0d, ref b, offsetB, ldb);
            work[1 + workBase] = optimalSize;
            return;
        }
        // B holds m rows of input when not transposed and n rows when transposed, so only those
        // rows are measured and scaled.
        bRows = m;
        if (transposed)
        {
            bRows = n;
        }
        // Unlike A, a zero norm for B does not end the method; B is just left unscaled.
        normB = normEvaluator.Compute(ResourceStrings.Lookup(1472301124), bRows, nrhs, b, offsetB, ldb, ref normWork, normOffset);
        scaleB = 0;
        if (normB > 0d && normB < smallNumber)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normB, smallNumber, bRows, nrhs, ref b, offsetB, ldb, ref info);
            scaleB = 1;
        }
        else if (normB > bigNumber)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normB, bigNumber, bRows, nrhs, ref b, offsetB, ldb, ref info);
            scaleB = 2;
        }
        // In both branches the first minDim entries of work receive the factor data, and the rest
        // of work (length lwork - minDim) serves as workspace for the later calls.
        if (m >= n)
        {
            symmetricSolver.Factorize(m, n, ref a, offsetA, lda, ref work, 1 + workBase, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
            if (!transposed)
            {
                // Not transposed: the factor is first applied to B by the multiply call, then the
                // dispatcher works on the leading n rows. A positive info from the dispatcher
                // returns at once, leaving B scaled and work[offsetWork] not reset.
                convergenceTest.MultiplyMatrices(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301421), m, nrhs, n, ref a, offsetA, lda, work, 1 + workBase, ref b, offsetB, ldb, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
                dispatcher.CheckAndDispatch(ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301404), n, nrhs, a, offsetA, lda, ref b, offsetB, ldb, ref info);
                if (info > 0)
                {
                    return;
                }
                scaleLength = n;
            }
            else
            {
                // Transposed: the dispatcher runs first on the n input rows. Rows n + 1..m are
                // then cleared before the multiply extends the result to m rows.
                dispatcher.CheckAndDispatch(ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301404), n, nrhs, a, offsetA, lda, ref b, offsetB, ldb, ref info);
                if (info > 0)
                {
                    return;
                }
                // For example, m = 5 and n = 3 clear rows 4 and 5 in each of the nrhs columns, so
                // the multiply never reads stale data below the n input rows.
                for (col = 1; col <= nrhs; col++)
                {
                    colOffset = col * ldb + bBase;
                    for (row = n + 1; row <= m; row++)
                    {
                        b[row + colOffset] = 0d;
                    }
                }
                convergenceTest.MultiplyMatrices(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301268), m, nrhs, n, ref a, offsetA, lda, work, 1 + workBase, ref b, offsetB, ldb, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
                scaleLength = m;
            }
        }
        else
        {
            // m < n: A is factored by lqFactorizer into the same work layout. The leading m by m
            // part of A is what the dispatcher uses.
            lqFactorizer.Factorize(m, n, ref a, offsetA, lda, ref work, 1 + workBase, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
            if (!transposed)
            {
                dispatcher.CheckAndDispatch(ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301404), m, nrhs, a, offsetA, lda, ref b, offsetB, ldb, ref info);
                if (info > 0)
                {
                    return;
                }
                // Rows m + 1..n are cleared so that lqMultiplier extends the m-row result to n
                // rows over zeros rather than leftover input.
                for (col = 1; col <= nrhs; col++)
                {
                    colOffset = col * ldb + bBase;
                    for (row = m + 1; row <= n; row++)
                    {
                        b[row + colOffset] = 0d;
                    }
                }
                lqMultiplier.Apply(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301421), n, nrhs, m, ref a, offsetA, lda, work, 1 + workBase, ref b, offsetB, ldb, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
                scaleLength = n;
            }
            else
            {
                // Transposed with m < n: the factor is applied first, then the dispatcher works on
                // the leading m rows, and the result length is m.
                lqMultiplier.Apply(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301268), n, nrhs, m, ref a, offsetA, lda, work, 1 + workBase, ref b, offsetB, ldb, ref work, minDim + 1 + workBase, lwork - minDim, ref info);
                dispatcher.CheckAndDispatch(ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301421), ResourceStrings.Lookup(1472301404), m, nrhs, a, offsetA, lda, ref b, offsetB, ldb, ref info);
                if (info > 0)
                {
                    return;
                }
                scaleLength = m;
            }
        }
        // The same (from, to) pairs used to scale A are applied to the result rows, and the pairs
        // used for B are applied swapped. Only scaleLength rows per column are touched.
        if (scaleA == 1)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normA, smallNumber, scaleLength, nrhs, ref b, offsetB, ldb, ref info);
        }
        else if (scaleA == 2)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, normA, bigNumber, scaleLength, nrhs, ref b, offsetB, ldb, ref info);
        }
        if (scaleB == 1)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, smallNumber, normB, scaleLength, nrhs, ref b, offsetB, ldb, ref info);
        }
        else if (scaleB == 2)
        {
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, bigNumber, normB, scaleLength, nrhs, ref b, offsetB, ldb, ref info);
        }
        // The factorization wrote its factor data over work[offsetWork], so the preferred size is
        // stored again at the end.
        work[1 + workBase] = optimalSize;
    }
}

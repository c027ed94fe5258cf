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
    /// The logger and cache built here are shared by all three stages, so every stage reports
    /// through one ErrorLogger.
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
    /// Factorises matrix, passes the min(rows, cols) factors in tau to MultiplyMatrices on rhs,
    /// then solves into result. The steps run in this order because each consumes the previous
    /// one's output. On return the first work entry holds the largest size any stage asked for;
    /// workLength -1 only queries it.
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
        workBase = -1 + workOffset;
        info = 0;
        int factorBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301606), ResourceStrings.Lookup(1472301108), rows, cols, -1, -1);
        applyBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301759), ResourceStrings.Lookup(1472301108), rows, rhsCount, -1, -1);
        solveBlockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301621), ResourceStrings.Lookup(1472301108), rows, cols, rhsCount, -1);
        blockSize = System.Math.Max(factorBlockSize, System.Math.Max(applyBlockSize, solveBlockSize));
        // The minimum is the largest dimension times the largest block size of the three stages.
        // Example: rows 100, cols 40, rhsCount 3, block size 32 gives 3200.
        minWork = System.Math.Max(rows, System.Math.Max(cols, rhsCount)) * blockSize;
        // Stored before the argument checks so a size query can return it.
        work[1 + workBase] = minWork;
        isQuery = workLength == -1;
        // A failed check stores minus the argument's position, offsets not counted. Only the first
        // failing check is kept.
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
            errorLogger.Report(ResourceStrings.Lookup(1472302125), -info);
            return;
        }
        else if (isQuery)
        {
            return;
        }

        symmetricSolver.Factorize(rows, cols, ref matrix, matrixOffset, lda, ref tau, tauOffset, ref work, workOffset, workLength, ref info);
        // Each stage overwrites the first work entry with its own size, so it is read right after
        // each call to keep the largest.
        optimalWork = (int)work[1 + workBase];
        convergenceTest.MultiplyMatrices(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301421), rows, rhsCount, System.Math.Min(rows, cols), ref matrix, matrixOffset, lda, tau, tauOffset, ref rhs, rhsOffset, ldb, ref work, workOffset, workLength, ref info);
        // Truncate before ToInt32 drops the fraction instead of rounding. ToInt32 throws
        // OverflowException beyond the int range.
        optimalWork = System.Math.Max(optimalWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
        reductionSolver.Solve(rows, rhsCount, ref rhs, rhsOffset, ldb, ref result, resultOffset, ref work, workOffset, workLength, ref info);
        work[1 + workBase] = System.Math.Max(optimalWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
    }
}
internal sealed class EigenpairSolver
{
    private ArrayMath arrayMath;
    private SqrtSolver sqrtSolver;
    private Scaler scaler;
    private Refiner refiner;
    private QuickSorter sorter;
    private ErrorLogger errorLogger;
    private Evaluator2 evaluator;

    public EigenpairSolver(ArrayMath arrayMath, SqrtSolver sqrtSolver, Scaler scaler, Refiner refiner, QuickSorter sorter, ErrorLogger errorLogger, Evaluator2 evaluator)
    {
        this.arrayMath = arrayMath;
        this.sqrtSolver = sqrtSolver;
        this.scaler = scaler;
        this.refiner = refiner;
        this.sorter = sorter;
        this.errorLogger = errorLogger;
        this.evaluator = evaluator;
    }

    public EigenpairSolver()
    {
        Evaluator2 parameterEvaluator;
        ErrorLogger logger;
        MeshData meshData;
        QuickSorter quickSorter;

        ArrayMath math = new ArrayMath();
        SqrtSolver sqrt = new SqrtSolver();
        meshData = new MeshData();
        Workspace workspace = new Workspace();
        logger = new ErrorLogger();
        BoundaryRecurrence boundaryRecurrence = new BoundaryRecurrence();
        ShiftEstimator shiftEstimator = new ShiftEstimator();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        parameterEvaluator = new Evaluator2(meshData, compositeSetup);
        Scaler valueScaler = new Scaler(meshData, parameterEvaluator, logger);
        TridiagonalSolver tridiagonalSolver = new TridiagonalSolver(parameterEvaluator);
        IterationKernel iterationKernel = new IterationKernel(boundaryRecurrence, tridiagonalSolver, shiftEstimator, parameterEvaluator);
        quickSorter = new QuickSorter(meshData, logger);
        AssemblyCache assemblyCache = new AssemblyCache(patchData, dofMap);
        Refiner valueRefiner = new Refiner(iterationKernel, quickSorter, logger, parameterEvaluator, assemblyCache);
        arrayMath = math;
        sqrtSolver = sqrt;
        scaler = valueScaler;
        refiner = valueRefiner;
        sorter = quickSorter;
        errorLogger = logger;
        evaluator = parameterEvaluator;
    }

    /// <summary>
    /// Overwrites diagonal with the singular values of the bidiagonal matrix given by diagonal
    /// (count entries) and offDiagonal (count-1 entries, only read). At least 2·count work entries
    /// from workOffset are written here. If the refinement reports nonzero info, diagonal keeps the
    /// absolute values.
    /// </summary>
    public void ComputeEigenpairs(int count, ref double[] diagonal, int diagonalOffset, double[] offDiagonal, int offDiagonalOffset, ref double[] work, int workOffset, ref int info)
    {
        int index = 0;
        int diagonalBase;
        double maxValue;
        int workBase;
        double scale, safeMinimum;
        int offDiagonalBase;
        double minValue;
        int status = 0;
        scale = 0d;
        safeMinimum = 0d;
        minValue = 0d;
        maxValue = 0d;
        // Offsets are shifted by one so a 1-based index i lands at array[i + base]; with offset 0,
        // index 1 is element 0.
        diagonalBase = -1 + diagonalOffset;
        offDiagonalBase = -1 + offDiagonalOffset;
        workBase = -1 + workOffset;
        info = 0;
        if (count < 0)
        {
            // The negative code is reported to the logger as a positive number.
            info = -2;
            errorLogger.Report(ResourceStrings.Lookup(1472302745), -info);
            return;
        }
        else if (count == 0)
        {
            return;
        }
        else if (count == 1)
        {
            diagonal[1 + diagonalBase] = System.Math.Abs(diagonal[1 + diagonalBase]);
            return;
        }
        else if (count == 2)
        {
            // Solved directly, with the larger value stored first.
            sqrtSolver.SingularValues2x2(diagonal[1 + diagonalBase], offDiagonal[1 + offDiagonalBase], diagonal[2 + diagonalBase], ref minValue, ref maxValue);
            diagonal[1 + diagonalBase] = maxValue;
            diagonal[2 + diagonalBase] = minValue;
            return;
        }

        maxValue = 0d;
        index = 1;
        for (; index <= count - 1; index++)
        {
            diagonal[index + diagonalBase] = System.Math.Abs(diagonal[index + diagonalBase]);
            maxValue = System.Math.Max(maxValue, System.Math.Abs(offDiagonal[index + offDiagonalBase]));
        }

        diagonal[count + diagonalBase] = System.Math.Abs(diagonal[count + diagonalBase]);
        // With every off-diagonal zero, the absolute diagonal entries already are the singular
        // values and only need sorting.
        if (maxValue == 0d)
        {
            sorter.SortPartition(ResourceStrings.Lookup(1472302525), count, ref diagonal, diagonalOffset, ref status);
            return;
        }

        index = 1;
        for (; index <= count; index++)
        {
            maxValue = System.Math.Max(maxValue, diagonal[index + diagonalBase]);
        }

        double epsilon = evaluator.QueryParameter(ResourceStrings.Lookup(1472302146));
        safeMinimum = evaluator.QueryParameter(ResourceStrings.Lookup(1472301193));
        // Scaling the largest magnitude to sqrt(eps/safeMin) puts the largest square at
        // eps/safeMin, inside the double range, before anything is squared.
        scale = System.Math.Sqrt(epsilon / safeMinimum);
        // work holds the matrix interleaved with stride 2: diagonal at odd positions, off-diagonal
        // at even ones. For count 3: d1 e1 d2 e2 d3, then a zero at position 6.
        arrayMath.Copy(count, diagonal, diagonalOffset, 1, ref work, 1 + workBase, 2);
        arrayMath.Copy(count - 1, offDiagonal, offDiagonalOffset, 1, ref work, 2 + workBase, 2);
        scaler.Scale(ResourceStrings.Lookup(1472301148), 0, 0, maxValue, scale, 2 * count - 1, 1, ref work, workOffset, 2 * count - 1, ref status);
        index = 1;
        for (; index <= 2 * count - 1; index++)
        {
            // The refinement works on squared entries; the square roots below undo this.
            work[index + workBase] = System.Math.Pow(work[index + workBase], 2d);
        }

        work[2 * count + workBase] = 0d;
        refiner.Refine(count, ref work, workOffset, ref info);
        if (info == 0)
        {
            index = 1;
            for (; index <= count; index++)
            {
                diagonal[index + diagonalBase] = System.Math.Sqrt(work[index + workBase]);
            }

            // Reverses the earlier scaling, from scale back to maxValue.
            scaler.Scale(ResourceStrings.Lookup(1472301148), 0, 0, scale, maxValue, count, 1, ref diagonal, diagonalOffset, count, ref status);
        }
    }
}
internal sealed class RefinementOptions
{
    private MatrixEvaluator evaluator = new MatrixEvaluator();

    public RefinementOptions()
    {
    }

    public void SetCheckEnabled(bool enabled)
    {
        evaluator.Reset(enabled);
    }

    public double ComputeEntry(MeshRefiner refiner, uint element, uint node, uint reserved)
    {
        return evaluator.Evaluate((devDept.Meshing.dense2D)refiner.GetPoints(), refiner.GetElementOffset(element), (devDept.Meshing.dense2D_uint)refiner.Connectivity, node, refiner.GetMetrics());
    }
}
internal sealed class VisitedSet
{
    private System.Collections.Generic.List<bool> visited;
    private devDept.Meshing.dense1D_uint order;

    public VisitedSet(devDept.Meshing.dense1D_uint order, System.Collections.Generic.List<bool> visited)
    {
        this.order = order;
        this.visited = visited;
    }

    /// <summary>
    /// Appends index to order only on its first visit, so order holds each index once, in
    /// first-visit order. Indices past the visited list are ignored.
    /// </summary>
    public void MarkVisited(uint index)
    {
        if (index < visited.Count && !visited[(int)index])
        {
            visited[(int)index] = true;
            order.push_back(index);
        }
    }
}
internal sealed class BlockTransformer
{
    private BlockWorkspace blockWorkspace;
    private MatrixView matrixView;
    private Configuration configuration;

    public BlockTransformer(BlockWorkspace blockWorkspace, MatrixView matrixView, Configuration configuration)
    {
        this.blockWorkspace = blockWorkspace;
        this.matrixView = matrixView;
        this.configuration = configuration;
    }

    public BlockTransformer()
    {
        MeshData meshData = new MeshData();
        Configuration settings;
        ErrorLogger logger = new ErrorLogger();
        Workspace workspace = new Workspace();
        HypotenuseCalculator hypotenuseCalculator = new HypotenuseCalculator();
        ElementSet2 elementSet = new ElementSet2();
        settings = new Configuration();

        BlockWorkspace blocks = new BlockWorkspace(meshData, logger);
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        MatrixView view = new MatrixView(new Evaluator2(meshData, compositeSetup), hypotenuseCalculator, elementSet, settings);

        blockWorkspace = blocks;
        matrixView = view;
        configuration = settings;
    }

    /// <summary>
    /// Reduces the first blockSize rows and columns of the column-major rows×cols matrix to
    /// bidiagonal form. Writes diagonal, offDiagonal and the reflector factors tauQ and tauP, and
    /// builds X and Y. Only row and column step are written in matrix, so the trailing part is left
    /// without the update X and Y describe.
    /// </summary>
    public void ApplyBlockTransform(int rows, int cols, int blockSize, ref double[] matrix, int matrixOffset, int lda, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] xMatrix, int xOffset, int ldx, ref double[] yMatrix, int yOffset, int ldy)
    {
        int step = 0;
        // The 1-based element (i, j) sits at matrix[i + j·lda + matrixBase]. With offset 0 and lda
        // 5, (2, 3) maps to 11 = (2-1) + (3-1)·5. X and Y follow the same scheme.
        int matrixBase = -1 - lda + matrixOffset;
        int xBase, yBase, tauQBase, tauPBase;
        int diagonalBase = -1 + diagonalOffset;
        int offDiagonalBase = -1 + offDiagonalOffset;
        tauQBase = -1 + tauQOffset;
        tauPBase = -1 + tauPOffset;
        xBase = -1 - ldx + xOffset;
        yBase = -1 - ldy + yOffset;
        // Empty matrices return without writing any output.
        if (rows <= 0 || cols <= 0)
        {
            return;
        }

        // Tall or square input gives an upper bidiagonal: each step takes a column reflector
        // (tauQ, diagonal) and then a row reflector (tauP, offDiagonal).
        if (rows >= cols)
        {
            step = 1;
            for (; step <= blockSize; step++)
            {
                // Column step has not yet received the updates from earlier steps; these two
                // products subtract them using Y and X.
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step + 1, step - 1, -1d, matrix, step + lda + matrixBase, lda, yMatrix, step + ldy + yBase, ldy, 1d, ref matrix, step + step * lda + matrixBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step + 1, step - 1, -1d, xMatrix, step + ldx + xBase, ldx, matrix, 1 + step * lda + matrixBase, 1, 1d, ref matrix, step + step * lda + matrixBase, 1);
                // Min keeps the start index in range when the reflector has length 1 at the last
                // row.
                matrixView.GenerateReflector(rows - step + 1, ref matrix[step + step * lda + matrixBase], ref matrix, System.Math.Min(step + 1, rows) + step * lda + matrixBase, 1, ref tauQ[step + tauQBase]);
                diagonal[step + diagonalBase] = matrix[step + step * lda + matrixBase];
                // The last column of a tall matrix has no row reflector, so only the diagonal
                // entry is produced.
                if (step < cols)
                {
                    // The reflector is applied with a unit leading entry; its value was saved in
                    // diagonal just above. The entry stays 1 on return.
                    matrix[step + step * lda + matrixBase] = 1d;
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, cols - step, 1d, matrix, step + (step + 1) * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, step - 1, 1d, matrix, step + lda + matrixBase, lda, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step - 1, -1d, yMatrix, step + 1 + ldy + yBase, ldy, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, step - 1, 1d, xMatrix, step + ldx + xBase, ldx, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    configuration.ScaleByStride(cols - step, tauQ[step + tauQBase], ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step, -1d, yMatrix, step + 1 + ldy + yBase, ldy, matrix, step + lda + matrixBase, lda, 1d, ref matrix, step + (step + 1) * lda + matrixBase, lda);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, xMatrix, step + ldx + xBase, ldx, 1d, ref matrix, step + (step + 1) * lda + matrixBase, lda);
                    // Min keeps the start column in range when fewer than two columns remain.
                    matrixView.GenerateReflector(cols - step, ref matrix[step + (step + 1) * lda + matrixBase], ref matrix, step + System.Math.Min(step + 2, cols) * lda + matrixBase, lda, ref tauP[step + tauPBase]);
                    offDiagonal[step + offDiagonalBase] = matrix[step + (step + 1) * lda + matrixBase];
                    matrix[step + (step + 1) * lda + matrixBase] = 1d;
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, cols - step, 1d, matrix, step + 1 + (step + 1) * lda + matrixBase, lda, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), cols - step, step, 1d, yMatrix, step + 1 + ldy + yBase, ldy, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step, -1d, matrix, step + 1 + lda + matrixBase, lda, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), step - 1, cols - step, 1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, xMatrix, step + 1 + ldx + xBase, ldx, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    configuration.ScaleByStride(rows - step, tauP[step + tauPBase], ref xMatrix, step + 1 + step * ldx + xBase, 1);
                }
            }

            return;
        }

        // Wide input reverses the order: a row reflector gives the diagonal, then a column
        // reflector below the diagonal gives offDiagonal, forming a lower bidiagonal.
        step = 1;
        for (; step <= blockSize; step++)
        {
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step + 1, step - 1, -1d, yMatrix, step + ldy + yBase, ldy, matrix, step + lda + matrixBase, lda, 1d, ref matrix, step + step * lda + matrixBase, lda);
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step + 1, -1d, matrix, 1 + step * lda + matrixBase, lda, xMatrix, step + ldx + xBase, ldx, 1d, ref matrix, step + step * lda + matrixBase, lda);
            matrixView.GenerateReflector(cols - step + 1, ref matrix[step + step * lda + matrixBase], ref matrix, step + System.Math.Min(step + 1, cols) * lda + matrixBase, lda, ref tauP[step + tauPBase]);
            diagonal[step + diagonalBase] = matrix[step + step * lda + matrixBase];
            // The last row of a wide matrix has no column reflector.
            if (step < rows)
            {
                matrix[step + step * lda + matrixBase] = 1d;
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, cols - step + 1, 1d, matrix, step + 1 + step * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), cols - step + 1, step - 1, 1d, yMatrix, step + ldy + yBase, ldy, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, matrix, step + 1 + lda + matrixBase, lda, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), step - 1, cols - step + 1, 1d, matrix, 1 + step * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, xMatrix, step + 1 + ldx + xBase, ldx, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                configuration.ScaleByStride(rows - step, tauP[step + tauPBase], ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, matrix, step + 1 + lda + matrixBase, lda, yMatrix, step + ldy + yBase, ldy, 1d, ref matrix, step + 1 + step * lda + matrixBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step, -1d, xMatrix, step + 1 + ldx + xBase, ldx, matrix, 1 + step * lda + matrixBase, 1, 1d, ref matrix, step + 1 + step * lda + matrixBase, 1);
                matrixView.GenerateReflector(rows - step, ref matrix[step + 1 + step * lda + matrixBase], ref matrix, System.Math.Min(step + 2, rows) + step * lda + matrixBase, 1, ref tauQ[step + tauQBase]);
                offDiagonal[step + offDiagonalBase] = matrix[step + 1 + step * lda + matrixBase];
                matrix[step + 1 + step * lda + matrixBase] = 1d;
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, cols - step, 1d, matrix, step + 1 + (step + 1) * lda + matrixBase, lda, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, step - 1, 1d, matrix, step + 1 + lda + matrixBase, lda, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step - 1, -1d, yMatrix, step + 1 + ldy + yBase, ldy, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, step, 1d, xMatrix, step + 1 + ldx + xBase, ldx, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                configuration.ScaleByStride(cols - step, tauQ[step + tauQBase], ref yMatrix, step + 1 + step * ldy + yBase, 1);
            }
        }
    }
}
internal sealed class PlaneRotationBuilder
{
    private Evaluator2 evaluator;

    public PlaneRotationBuilder(Evaluator2 evaluator)
    {
        this.evaluator = evaluator;
    }

    public PlaneRotationBuilder()
    {
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        Evaluator2 parameterEvaluator = new Evaluator2(meshData, compositeSetup);

        evaluator = parameterEvaluator;
    }

    /// <summary>
    /// Computes the singular values and the left and right rotations of the upper triangular 2×2
    /// matrix [topLeft, topRight; 0, bottomRight]. Both values come back signed, and their product
    /// keeps the sign of topLeft·bottomRight. Example: 1, 1, 1 gives about 1.618 and 0.618.
    /// </summary>
    public void ComputeRotation(double topLeft, double topRight, double bottomRight, ref double minSingular, ref double maxSingular, ref double sinRight, ref double cosRight, ref double sinLeft, ref double cosLeft)
    {
        double fAbs, relativeDifference, term, hAbs, fValue, ratio, gAbs, gValue, sinRightTemp;
        int pivot;
        double average, cosRightTemp, cosLeftTemp, hValue, sinLeftTemp, signFactor, difference, ratioSquared, rootR;
        bool useGeneralCase = false;
        pivot = 0;
        average = 0d;
        cosLeftTemp = 0d;
        cosRightTemp = 0d;
        difference = 0d;
        fAbs = 0d;
        fValue = 0d;
        gAbs = 0d;
        gValue = 0d;
        hAbs = 0d;
        hValue = 0d;
        relativeDifference = 0d;
        ratio = 0d;
        ratioSquared = 0d;
        rootR = 0d;
        double rootS = 0d;
        sinLeftTemp = 0d;
        sinRightTemp = 0d;
        term = 0d;
        signFactor = 0d;

        fValue = topLeft;
        fAbs = System.Math.Abs(fValue);
        hValue = bottomRight;
        hAbs = System.Math.Abs(bottomRight);
        // pivot names the entry of largest magnitude: 1 for topLeft, 2 for topRight, 3 for
        // bottomRight. It selects which rotation components and which input sign fix the output
        // signs at the end.
        pivot = 1;
        bool swapped = hAbs > fAbs;
        // Swapping keeps |f| >= |h| for every later formula. The swap is undone at the end by
        // exchanging the left and right rotations.
        if (hAbs > fAbs)
        {
            pivot = 3;
            double swapValue = fValue;
            fValue = hValue;
            hValue = swapValue;
            double swapAbs = fAbs;
            fAbs = hAbs;
            hAbs = swapAbs;
        }

        gValue = topRight;
        gAbs = System.Math.Abs(gValue);
        // A zero off-diagonal means the matrix is already diagonal, so the rotations are the
        // identity and the values are the diagonal magnitudes.
        if (gAbs == 0d)
        {
            minSingular = hAbs;
            maxSingular = fAbs;
            cosLeftTemp = 1d;
            cosRightTemp = 1d;
            sinLeftTemp = 0d;
            sinRightTemp = 0d;
        }
        else
        {
            useGeneralCase = true;
            if (gAbs > fAbs)
            {
                pivot = 2;
                // When topRight dwarfs f past the queried threshold, the larger value is |g| to
                // working precision. The smaller one follows from the product of the two being
                // |f·h|. Example: f 2, g 1e20, h 3 gives 1e20 and 6e-20.
                if (fAbs / gAbs < evaluator.QueryParameter(ResourceStrings.Lookup(1472302789)))
                {
                    useGeneralCase = false;
                    maxSingular = gAbs;
                    // Dividing g by h first when |h| exceeds 1, and otherwise multiplying after
                    // the division, keeps the intermediate from overflowing or underflowing.
                    if (hAbs > 1d)
                    {
                        minSingular = fAbs / (gAbs / hAbs);
                    }
                    else
                    {
                        minSingular = fAbs / gAbs * hAbs;
                    }

                    cosLeftTemp = 1d;
                    sinLeftTemp = hValue / gValue;
                    sinRightTemp = 1d;
                    cosRightTemp = fValue / gValue;
                }
            }

            if (useGeneralCase)
            {
                difference = fAbs - hAbs;
                // When h is negligible against f the subtraction returns f unchanged. Forcing
                // exactly 1 avoids a rounded ratio.
                if (difference == fAbs)
                {
                    relativeDifference = 1d;
                }
                else
                {
                    relativeDifference = difference / fAbs;
                }

                // With l = (|f|-|h|)/|f| in [0,1] and m = g/f, s = sqrt((2-l)² + m²) and r =
                // sqrt(l² + m²). Their mean a scales |h| down and |f| up to the two singular
                // values. For f = g = h = 1: l 0, m 1, s ≈ 2.236, r 1, a ≈ 1.618.
                ratio = gValue / fValue;
                term = 2d - relativeDifference;
                ratioSquared = ratio * ratio;
                rootS = System.Math.Sqrt(term * term + ratioSquared);
                // l = 0 means |f| == |h|, and r is then exactly |m| without a square root.
                if (relativeDifference == 0d)
                {
                    rootR = System.Math.Abs(ratio);
                }
                else
                {
                    rootR = System.Math.Sqrt(relativeDifference * relativeDifference + ratioSquared);
                }

                average = 0.5 * (rootS + rootR);
                minSingular = hAbs / average;
                maxSingular = fAbs * average;
                // m² can underflow to zero while m itself does not; these branches build the
                // rotation tangent without it.
                if (ratioSquared == 0d)
                {
                    if (relativeDifference == 0d)
                    {
                        term = StringHelpers.CopySignDouble(2d, fValue) * StringHelpers.CopySignDouble(1d, gValue);
                    }
                    else
                    {
                        term = gValue / StringHelpers.CopySignDouble(difference, fValue) + ratio / term;
                    }
                }
                else
                {
                    term = (ratio / (rootS + term) + ratio / (rootR + relativeDifference)) * (1d + average);
                }

                // relativeDifference is reused as sqrt(t² + 4), which turns the tangent t into
                // cosine 2/that and sine t/that.
                relativeDifference = System.Math.Sqrt(term * term + 4d);
                cosRightTemp = 2d / relativeDifference;
                sinRightTemp = term / relativeDifference;
                cosLeftTemp = (cosRightTemp + sinRightTemp * ratio) / average;
                sinLeftTemp = hValue / fValue * sinRightTemp / average;
            }
        }

        if (swapped)
        {
            cosLeft = sinRightTemp;
            sinLeft = cosRightTemp;
            cosRight = sinLeftTemp;
            sinRight = cosLeftTemp;
        }
        else
        {
            cosLeft = cosLeftTemp;
            sinLeft = sinLeftTemp;
            cosRight = cosRightTemp;
            sinRight = sinRightTemp;
        }

        // The sign of the larger value comes from the pivot entry's sign and the signs of the
        // rotation components that multiply it.
        if (pivot == 1)
        {
            signFactor = StringHelpers.CopySignDouble(1d, cosRight) * StringHelpers.CopySignDouble(1d, cosLeft) * StringHelpers.CopySignDouble(1d, topLeft);
        }

        if (pivot == 2)
        {
            signFactor = StringHelpers.CopySignDouble(1d, sinRight) * StringHelpers.CopySignDouble(1d, cosLeft) * StringHelpers.CopySignDouble(1d, topRight);
        }

        if (pivot == 3)
        {
            signFactor = StringHelpers.CopySignDouble(1d, sinRight) * StringHelpers.CopySignDouble(1d, sinLeft) * StringHelpers.CopySignDouble(1d, bottomRight);
        }

        maxSingular = StringHelpers.CopySignDouble(maxSingular, signFactor);
        // The smaller value takes the extra signs of topLeft and bottomRight, so the sign of the
        // product of the two matches topLeft·bottomRight.
        minSingular = StringHelpers.CopySignDouble(minSingular, signFactor * StringHelpers.CopySignDouble(1d, topLeft) * StringHelpers.CopySignDouble(1d, bottomRight));
    }
}
internal sealed class ScalarHolder
{
    private double storedValue;

    public ScalarHolder()
    {
    }

    public double Value()
    {
        return storedValue;
    }

    public void Value(double value)
    {
        storedValue = value;
    }
}
internal sealed class TriangleLocator
{
    private ElementSet elements;
    private NearestLocator locator;
    private TetraNodeSet nodeSet;
    private MeshEditor.ColorFilter filter;
    private IterationControl control = new IterationControl(new ConvergenceTracker(1u), System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));

    public TriangleLocator(ElementSet elements, NearestLocator locator, MeshEditor.ColorFilter filter)
    {
        this.elements = elements;
        this.locator = locator;
        nodeSet = new TetraNodeSet();
        this.filter = filter;
    }

    public NearestLocator Triangulation()
    {
        return locator;
    }

    public void Triangulation(NearestLocator locator)
    {
        this.locator = locator;
    }

    public MeshEditor.ColorFilter Domain()
    {
        return filter;
    }

    /// <summary>
    /// uint.MaxValue marks an index past the vertex ids. HasIndexAt treats that value as absent, so
    /// a stored id equal to uint.MaxValue also reads as absent.
    /// </summary>
    public uint GetIndexAt(uint index)
    {
        devDept.Meshing.dense1D_uint vertexIds = locator.GetVertexIds();
        uint result = uint.MaxValue;
        if (index < vertexIds.size())
        {
            result = vertexIds.getAt(index);
        }

        return result;
    }

    public bool HasIndexAt(uint index)
    {
        return !(GetIndexAt(index) == uint.MaxValue);
    }

    public bool Locate(double[] point, ref uint element, Complex result)
    {
        double tolerance = 1e-12;
        double[] weights = new double[3];
        bool found = locator.TryProjectVertex(point, ref element, weights, tolerance, false, control);
        // The first search ignores the filter. A hit the filter rejects is searched again within
        // the filter only when ClassifyMinIndex gives a non-negative result for the weights at
        // -tolerance; otherwise the point counts as not found.
        if (found && !filter.IsIndexAllowed(element))
        {
            if (TetraNodeSet.ClassifyMinIndex(weights, -tolerance) >= 0)
            {
                found = locator.TryProjectVertex(point, ref element, weights, tolerance, true, control, (ActiveSet)filter);
            }
            else
            {
                found = false;
            }
        }

        if (found)
        {
            found = Interpolate(locator.GetTriangles().data_col(element), locator.GetTriangles(), weights, result, nodeSet);
        }

        return found;
    }

    private bool Interpolate(uint column, devDept.Meshing.dense2D_uint triangles, double[] weights, Complex result, TetraNodeSet nodes)
    {
        Complex first = new Complex();
        Complex second = new Complex();
        Complex third = new Complex();
        Complex fourth = new Complex();

        // The element's four node indices sit in consecutive entries starting at column.
        uint firstIndex = triangles.getAt(column);
        uint secondIndex = triangles.getAt(column + 1u);
        uint thirdIndex = triangles.getAt(column + 2u);
        uint fourthIndex = triangles.getAt(column + 3u);
        elements.ReadAt(firstIndex, first);
        elements.ReadAt(secondIndex, second);
        elements.ReadAt(thirdIndex, third);
        elements.ReadAt(fourthIndex, fourth);

        if (weights.Length == 3)
        {
            return Complex.InterpolateBarycentric(weights, first, second, third, fourth, result);
        }

        return Complex.InterpolateGeneral(weights, first, second, third, fourth, result);
    }
}

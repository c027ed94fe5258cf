/*
 * Fills the eigenvalues array, and in vector mode also the matrix itself, from a matrix given by
 * one stored triangle, through a chain of collaborators. RunIterativeSolve checks the letters and
 * sizes, reports the work sizes it needs in work[1] and intWork[1], and returns early for a size
 * query or for order 0 or 1. Otherwise it scales the matrix into a norm range set by two
 * Evaluator2 parameters and passes it to OutputWriter.ReduceToTridiagonal. It then calls either
 * SolverStep.TridiagonalEigenvalues, or RefinementSetup.DivideAndConquer followed by
 * StepController.ApplyReflectors and MatrixUpdater.CopyTriangle. Every scratch slice lives in the
 * caller's work array at offsets derived from order, and the eigenvalues are rescaled at the end.
 */
using System;
using devDept.Meshing;

internal sealed class SolverDriver
{
    private MeshData meshData;
    private Evaluator2 evaluator;
    private BlockMatrix blockMatrix;
    private AssemblyCache assemblyCache;
    private MatrixUpdater matrixUpdater;
    private Scaler scaler;
    private StepController stepController;
    private Configuration configuration;
    private RefinementSetup refinementSetup;
    private SolverStep solverStep;
    private OutputWriter outputWriter;
    private ErrorLogger logger;

    public SolverDriver(MeshData data, Evaluator2 eval, BlockMatrix matrix, AssemblyCache cache, MatrixUpdater updater, Scaler scaling, StepController controller, Configuration config, RefinementSetup refinement, SolverStep stepper, OutputWriter writer, ErrorLogger errorLogger)
    {
        meshData = data;
        evaluator = eval;
        blockMatrix = matrix;
        assemblyCache = cache;
        matrixUpdater = updater;
        scaler = scaling;
        stepController = controller;
        configuration = config;
        refinementSetup = refinement;
        solverStep = stepper;
        outputWriter = writer;
        logger = errorLogger;
    }

    /// <summary>
    /// Builds the whole collaborator graph itself from one MeshData, one Workspace and one
    /// ErrorLogger. These are handed to every component that takes them, so all of them share data
    /// and report through the same logger. Objects are built in dependency order because each
    /// constructor takes ones made before it; only the twelve assigned at the end are kept in
    /// fields.
    /// </summary>
    public SolverDriver()
    {
        ErrorLogger errorLogger;
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        Evaluator2 eval;
        ArrayMath arrayMath;
        AssemblyCache cache;
        MatrixUpdater updater;
        Configuration config;
        HypotenuseCalculator hypot;
        BasisEvaluator basis;
        OptionSet options;
        Scaler scaling;
        BlockWorkspace blockWorkspace;
        IndexMap indexMap;
        ElementSet2 elements;
        ConvergenceCheck convergence;
        BoundaryData boundary;
        QuickSorter sorter;
        ModelBuilder builder = new ModelBuilder();
        ColumnSearch search;
        LinearTransform transform;
        LevelCounter levelCounter;
        LimitEvaluator limits;
        DoubleStack stack;
        MainSolver mainSolver;
        ColumnSolver2 columnSolver2;
        BandFactorizer factorizer;
        ConditionChecker conditions;
        CoefficientSolver coefficients;
        SolverStep stepper;
        MatrixView view;
        ProgressSink progress;
        PatchData patches = new PatchData();
        DofMap dofMap = new DofMap();
        errorLogger = new ErrorLogger();
        arrayMath = new ArrayMath();
        config = new Configuration();
        search = new ColumnSearch();
        hypot = new HypotenuseCalculator();
        options = new OptionSet();
        indexMap = new IndexMap();
        elements = new ElementSet2();
        RotationSolver rotation = new RotationSolver();
        transform = new LinearTransform();
        GivensRotation givens = new GivensRotation();
        levelCounter = new LevelCounter();
        limits = new LimitEvaluator();
        stack = new DoubleStack();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, blockScaler);
        eval = new Evaluator2(data, setup);
        BlockMatrix matrix = new BlockMatrix(builder, data);
        cache = new AssemblyCache(patches, dofMap);
        updater = new MatrixUpdater(data);
        scaling = new Scaler(data, eval, errorLogger);
        basis = new BasisEvaluator(data, errorLogger);
        ColumnSolver columnSolver = new ColumnSolver(data, errorLogger);
        mainSolver = new MainSolver(data, arrayMath, basis, columnSolver);
        blockWorkspace = new BlockWorkspace(data, errorLogger);
        BandFactorizer2 factorizer2 = new BandFactorizer2(data, errorLogger);
        columnSolver2 = new ColumnSolver2(blockWorkspace, factorizer2, data);
        BlockKernel kernel = new BlockKernel(errorLogger);
        factorizer = new BandFactorizer(blockWorkspace, kernel, data);
        ResidualChecker residuals = new ResidualChecker(data, factorizer, errorLogger);
        IterationDriver iterations = new IterationDriver(data, cache, mainSolver, columnSolver2, residuals, errorLogger);
        ErrorEstimator2 estimator = new ErrorEstimator2(data, factorizer, errorLogger);
        ConvergenceTest convergenceTest = new ConvergenceTest(data, cache, mainSolver, columnSolver2, estimator, errorLogger);
        StepController controller = new StepController(data, cache, iterations, convergenceTest, errorLogger);
        convergence = new ConvergenceCheck(data, builder);
        EquationSet equations = new EquationSet(search, eval, hypot, arrayMath, updater, options, indexMap, config, errorLogger);
        ObserverHelper observer = new ObserverHelper(eval);
        conditions = new ConditionChecker(eval, rotation, observer);
        boundary = new BoundaryData(data);
        ModelCore core = new ModelCore(workspace, elements, arrayMath, basis, updater, conditions, boundary, errorLogger);
        Dispatcher dispatcher = new Dispatcher(arrayMath, equations, core, options, errorLogger);
        SymmetricEigenSolver eigenSolver = new SymmetricEigenSolver(search, eval, hypot, arrayMath, updater, options, indexMap, config, errorLogger);
        ConstraintSet constraints = new ConstraintSet(workspace, elements, arrayMath, conditions, errorLogger);
        WaveletReconstructor reconstructor = new WaveletReconstructor(arrayMath, blockWorkspace, indexMap, errorLogger);
        LevelSolver levels = new LevelSolver(basis, eigenSolver, constraints, reconstructor, options, errorLogger);
        ContactSolver contact = new ContactSolver(eval);
        DiagnosticSink diagnostics = new DiagnosticSink(data, errorLogger);
        sorter = new QuickSorter(data, errorLogger);
        coefficients = new CoefficientSolver(data, eval, convergence, hypot, transform, givens, contact, scaling, boundary, diagnostics, sorter, levelCounter, errorLogger);
        CurveFitter fitter = new CurveFitter(arrayMath, basis, updater, dispatcher, levels, coefficients, errorLogger, cache);
        stepper = new SolverStep(eval, convergence, hypot, transform, scaling, sorter, errorLogger);
        RefinementSetup refinement = new RefinementSetup(data, cache, eval, convergence, basis, updater, fitter, scaling, boundary, sorter, coefficients, stepper, levelCounter, errorLogger);
        view = new MatrixView(eval, hypot, elements, config);
        progress = new ProgressSink(data, errorLogger);
        ResultExporter exporter = new ResultExporter(limits, blockWorkspace, view, config, progress, data, stack);
        ParamReader reader = new ParamReader(data, errorLogger);
        OutputBuffer buffer = new OutputBuffer(data, errorLogger);
        BalanceWorker balancer = new BalanceWorker(limits, view, progress, buffer, errorLogger, data, stack);
        OutputWriter writer = new OutputWriter(exporter, reader, balancer, errorLogger, data, cache);
        meshData = data;
        evaluator = eval;
        blockMatrix = matrix;
        assemblyCache = cache;
        matrixUpdater = updater;
        scaler = scaling;
        stepController = controller;
        configuration = config;
        refinementSetup = refinement;
        solverStep = stepper;
        outputWriter = writer;
        logger = errorLogger;
    }

    /// <summary>
    /// The first letter of mode chooses eigenvalues only or vectors too, and any other letter gives
    /// info -1. The first letter of triangle chooses the stored half, and any other letter gives
    /// -2. Passing -1 as workLength or intWorkLength makes the call a size query. Once the argument
    /// checks pass, work[1] and intWork[1] hold the preferred sizes. On a bad argument info is the
    /// negated argument position, and the logger gets the positive one.
    /// </summary>
    public void RunIterativeSolve(string mode, string triangle, int order, ref double[] matrix, int matrixOffset, int leadingDimension, ref double[] eigenvalues, int eigenvaluesOffset,
        ref double[] work, int workOffset, int workLength, ref int[] intWork, int intWorkOffset, int intWorkLength, ref int info)
    {
        int workBase, workIndex, optimalWork, minIntWork, minWork;
        double matrixNorm;
        bool wantVectors;
        int offDiagonalIndex, scaled;
        bool query;
        int tauIndex, secondWorkIndex, optimalIntWork;
        double scaleFactor;
        int secondWorkLength;
        double maxNorm, minNorm, smallNumber;
        bool lowerTriangle = false;
        query = false;
        wantVectors = false;
        int workRemaining;
        double precision;
        int matrixBase, intWorkBase, eigenvaluesBase;
        int innerInfo = 0;

        offDiagonalIndex = 0;
        tauIndex = 0;
        secondWorkIndex = 0;
        workIndex = 0;
        scaled = 0;
        optimalIntWork = 0;
        minIntWork = 0;
        workRemaining = 0;
        secondWorkLength = 0;
        optimalWork = 0;
        minWork = 0;
        matrixNorm = 0.0;
        precision = 0.0;
        maxNorm = 0.0;
        minNorm = 0.0;
        scaleFactor = 0.0;
        smallNumber = 0.0;
        // With these bases, matrix element (i, j) is at i + j * leadingDimension + matrixBase and
        // vector entry k is at k + base, so entry 1 of work is work[workOffset].
        matrixBase = -1 - leadingDimension + matrixOffset;
        eigenvaluesBase = -1 + eigenvaluesOffset;
        workBase = -1 + workOffset;
        intWorkBase = -1 + intWorkOffset;

        // Only first letters are compared, and an empty string makes Substring throw.
        mode = mode.Substring(0, 1);
        triangle = triangle.Substring(0, 1);
        wantVectors = meshData.SameLetter(mode, ResourceStrings.Lookup(1472301162));
        lowerTriangle = meshData.SameLetter(triangle, ResourceStrings.Lookup(1472301057));
        query = (workLength == -1) || (intWorkLength == -1);
        info = 0;

        if (!wantVectors && !meshData.SameLetter(mode, ResourceStrings.Lookup(1472301081)))
        {
            info = -1;
        }
        else
        if (!lowerTriangle && !meshData.SameLetter(triangle, ResourceStrings.Lookup(1472301065)))
        {
            info = -2;
        }
        else
        if (order < 0)
        {
            info = -3;
        }
        else
        if (leadingDimension < Math.Max(1, order))
        {
            info = -5;
        }

        if (info == 0)
        {
            // Size rules, traced for order 4: with vectors, intWork needs 3 + 20 = 23 and work
            // needs 1 + 24 + 32 = 57; without vectors, work needs 2 * 4 + 1 = 9 and intWork 1.
            // Orders 0 and 1 need one slot each.
            if (order <= 1)
            {
                minIntWork = 1;
                minWork = 1;
                optimalWork = minWork;
                optimalIntWork = minIntWork;
            }
            else
            {
                if (wantVectors)
                {
                    minIntWork = 3 + 5 * order;
                    minWork = 1 + 6 * order + 2 * ((int)Math.Pow(order, 2));
                }
                else
                {
                    minIntWork = 1;
                    minWork = 2 * order + 1;
                }
                // The preferred size is the larger of the minimum and 2 * order plus the block
                // size that AssemblyCache reports for this triangle and order.
                optimalWork = Math.Max(minWork, 2 * order + assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472303059), triangle, order, -1, -1, -1));
                optimalIntWork = minIntWork;
            }

            // Sizes are stored before the length checks so that a query caller can read them back.
            work[1 + workBase] = optimalWork;
            intWork[1 + intWorkBase] = optimalIntWork;

            // A short work gives -8 and a short intWork gives -10, but never during a query.
            if (workLength < minWork && !query)
            {
                info = -8;
            }
            else if (intWorkLength < minIntWork && !query)
            {
                info = -10;
            }
        }

        if (info != 0)
        {
            logger.Report(ResourceStrings.Lookup(1472303093), -info);
            return;
        }

        // A query returns here with only the two size entries written.
        if (query)
        {
            return;
        }

        if (order == 0)
        {
            return;
        }

        if (order == 1)
        {
            // For order 1 the single entry is the eigenvalue; with vectors it is then replaced by
            // 1.0, the one-by-one vector.
            eigenvalues[1 + eigenvaluesBase] = matrix[1 + leadingDimension + matrixBase];

            if (wantVectors)
            {
                matrix[1 + leadingDimension + matrixBase] = 1.0;
            }

            return;
        }

        // smallNumber is the ratio of the two looked-up parameters and bigNumber its reciprocal;
        // their square roots bound the norm the matrix is allowed to keep.
        double safeMinimum = evaluator.QueryParameter(ResourceStrings.Lookup(1472301193));
        precision = evaluator.QueryParameter(ResourceStrings.Lookup(1472302146));
        smallNumber = safeMinimum / precision;
        double bigNumber = 1.0 / smallNumber;
        minNorm = Math.Sqrt(smallNumber);
        maxNorm = Math.Sqrt(bigNumber);

        matrixNorm = blockMatrix.SymmetricNorm(ResourceStrings.Lookup(1472301124), triangle, order, matrix, matrixOffset, leadingDimension, ref work, workOffset);
        scaled = 0;
        // A zero norm is left alone; a nonzero norm below minNorm is raised to minNorm, and one
        // above maxNorm is lowered to maxNorm. Example: a norm of 4 * maxNorm gives scaleFactor
        // 0.25, and the eigenvalues are multiplied by 4 at the end.
        if ((matrixNorm > 0.0) && (matrixNorm < minNorm))
        {
            scaled = 1;
            scaleFactor = minNorm / matrixNorm;
        }
        else if (matrixNorm > maxNorm)
        {
            scaled = 1;
            scaleFactor = maxNorm / matrixNorm;
        }

        if (scaled == 1)
        {
            scaler.ScaleMatrix(triangle, 0, 0, 1.0, scaleFactor, order, order, ref matrix, matrixOffset, leadingDimension, ref info);
        }

        // Work layout for order n: off-diagonal at 1..n, tau at n+1..2n, an n*n block from 2n+1,
        // and the rest as a second slice. For n = 4 these are 1..4, 5..8, block 9..24, and a
        // second slice starting at 25 with workLength - 24 entries.
        offDiagonalIndex = 1;
        tauIndex = offDiagonalIndex + order;
        workIndex = tauIndex + order;
        workRemaining = workLength - workIndex + 1;
        secondWorkIndex = workIndex + order * order;
        secondWorkLength = workLength - secondWorkIndex + 1;

        outputWriter.ReduceToTridiagonal(triangle, order, ref matrix, matrixOffset, leadingDimension, ref eigenvalues, eigenvaluesOffset,
            ref work, offDiagonalIndex + workBase, ref work, tauIndex + workBase, ref work, workIndex + workBase, workRemaining, ref innerInfo);
        // The reduction leaves a size in the first entry of its own slice, which is read here to
        // update the preferred size.
        optimalWork = 2 * order + (int)work[workIndex + workBase];

        // Without vectors only the eigenvalues and the off-diagonal are passed on, and this step's
        // info reaches the caller.
        if (!wantVectors)
        {
            solverStep.TridiagonalEigenvalues(order, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonalIndex + workBase, ref info);
        }
        else
        {
            // DivideAndConquer gets the n*n block at workIndex with leading dimension n, plus the
            // second slice and intWork. ApplyReflectors then works on that block together with
            // matrix and tau, and CopyTriangle copies the block into matrix.
            refinementSetup.DivideAndConquer(ResourceStrings.Lookup(1472301097), order, ref eigenvalues, eigenvaluesOffset,
                ref work, offDiagonalIndex + workBase, ref work, workIndex + workBase, order,
                ref work, secondWorkIndex + workBase, secondWorkLength, ref intWork, intWorkOffset, intWorkLength, ref info);
            stepController.ApplyReflectors(ResourceStrings.Lookup(1472301057), triangle, ResourceStrings.Lookup(1472301081), order, order,
                ref matrix, matrixOffset, leadingDimension, work, tauIndex + workBase, ref work, workIndex + workBase, order,
                ref work, secondWorkIndex + workBase, secondWorkLength, ref innerInfo);
            matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301132), order, order, work, workIndex + workBase, order,
                ref matrix, matrixOffset, leadingDimension);
            // With vectors the preferred size is at least the minimum 1 + 6n + 2n².
            optimalWork = (int)Math.Max(optimalWork, 1 + 6 * order + 2.0 * Math.Pow(order, 2));
        }

        // Only the eigenvalues need undoing, because scaling a matrix by a constant scales its
        // eigenvalues and leaves its eigenvectors unchanged.
        if (scaled == 1)
        {
            configuration.ScaleByStride(order, 1.0 / scaleFactor, ref eigenvalues, eigenvaluesOffset, 1);
        }

        // work[1] also served as the first off-diagonal slot, so the sizes are written again at
        // the end.
        work[1 + workBase] = optimalWork;
        intWork[1 + intWorkBase] = optimalIntWork;
    }
}

/*
 * Holds the components needed by Solve, which works on a square matrix of which one triangle is
 * referenced, chosen by the triangle letter. Solve checks its arguments, reporting the first
 * failure as a negative info code, answers a workspace-size query, and handles orders 0 and 1
 * directly. For larger orders it rescales the matrix when its norm is outside a safe range,
 * reduces it to tridiagonal form inside work, and then takes either the values-only path or the
 * path that also fills matrix through the inverter and coefficient solver. At the end it undoes
 * the scaling on the values.
 */
using System;
using System.Linq;

internal sealed class SolverHost
{
    private MeshData meshData;
    private AssemblyCache assemblyCache;
    private Evaluator2 evaluator;
    private BlockMatrix blockMatrix;
    private Scaler scaler;
    private TriangularInverter3 triangularInverter;
    private Configuration configuration;
    private CoefficientSolver coefficientSolver;
    private SolverStep solverStep;
    private OutputWriter outputWriter;
    private ErrorLogger errorLogger;

    /// <summary>
    /// Takes ready-made components, so the caller decides which instances are shared.
    /// </summary>
    public SolverHost(MeshData meshData, AssemblyCache assemblyCache, Evaluator2 evaluator, BlockMatrix blockMatrix, Scaler scaler, TriangularInverter3 triangularInverter, Configuration configuration, CoefficientSolver coefficientSolver, SolverStep solverStep, OutputWriter outputWriter, ErrorLogger errorLogger)
    {
        this.meshData = meshData;
        this.assemblyCache = assemblyCache;
        this.evaluator = evaluator;
        this.blockMatrix = blockMatrix;
        this.scaler = scaler;
        this.triangularInverter = triangularInverter;
        this.configuration = configuration;
        this.coefficientSolver = coefficientSolver;
        this.solverStep = solverStep;
        this.outputWriter = outputWriter;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// Builds the whole component graph here, so one MeshData, ErrorLogger, Configuration and
    /// AssemblyCache instance is shared by every component that takes one.
    /// </summary>
    public SolverHost()
    {
        MeshData meshData = new MeshData();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        Workspace workspace = new Workspace();
        ModelBuilder modelBuilder = new ModelBuilder();
        ErrorLogger errorLogger = new ErrorLogger();
        ArrayMath arrayMath = new ArrayMath();
        Configuration configuration = new Configuration();
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        LinearTransform linearTransform = new LinearTransform();
        GivensRotation givensRotation = new GivensRotation();
        LevelCounter levelCounter = new LevelCounter();
        LimitEvaluator limitEvaluator = new LimitEvaluator();
        ElementSet2 elementSet = new ElementSet2();
        DoubleStack doubleStack = new DoubleStack();
        AssemblyCache assemblyCache = new AssemblyCache(patchData, dofMap);
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        Evaluator2 evaluator = new Evaluator2(meshData, compositeSetup);
        BlockMatrix blockMatrix = new BlockMatrix(modelBuilder, meshData);
        Scaler scaler = new Scaler(meshData, evaluator, errorLogger);
        BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
        ColumnSolver columnSolver = new ColumnSolver(meshData, errorLogger);
        MainSolver mainSolver = new MainSolver(meshData, arrayMath, basisEvaluator, columnSolver);
        BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, errorLogger);
        BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, errorLogger);
        ColumnSolver2 columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, meshData);
        BlockKernel blockKernel = new BlockKernel(errorLogger);
        BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, meshData);
        ErrorEstimator3 errorEstimator = new ErrorEstimator3(bandFactorizer, configuration, errorLogger);
        BlockwiseSolver blockwiseSolver = new BlockwiseSolver(mainSolver, columnSolver2, errorEstimator, errorLogger, assemblyCache);
        QrFactorizer qrFactorizer = new QrFactorizer(bandFactorizer, configuration, errorLogger);
        BandedTableFiller bandedTableFiller = new BandedTableFiller(mainSolver, columnSolver2, qrFactorizer, errorLogger, assemblyCache);
        TriangularInverter3 triangularInverter = new TriangularInverter3(meshData, assemblyCache, blockwiseSolver, bandedTableFiller, errorLogger);
        ConvergenceCheck convergenceCheck = new ConvergenceCheck(meshData, modelBuilder);
        ContactSolver contactSolver = new ContactSolver(evaluator);
        BoundaryData boundaryData = new BoundaryData(meshData);
        DiagnosticSink diagnosticSink = new DiagnosticSink(meshData, errorLogger);
        QuickSorter quickSorter = new QuickSorter(meshData, errorLogger);
        CoefficientSolver coefficientSolver = new CoefficientSolver(meshData, evaluator, convergenceCheck, hypotenuse, linearTransform, givensRotation, contactSolver, scaler, boundaryData, diagnosticSink, quickSorter, levelCounter, errorLogger);
        SolverStep solverStep = new SolverStep(evaluator, convergenceCheck, hypotenuse, linearTransform, scaler, quickSorter, errorLogger);
        MatrixView matrixView = new MatrixView(evaluator, hypotenuse, elementSet, configuration);
        ProgressSink progressSink = new ProgressSink(meshData, errorLogger);
        ResultExporter resultExporter = new ResultExporter(limitEvaluator, blockWorkspace, matrixView, configuration, progressSink, meshData, doubleStack);
        ParamReader paramReader = new ParamReader(meshData, errorLogger);
        OutputBuffer outputBuffer = new OutputBuffer(meshData, errorLogger);
        BalanceWorker balanceWorker = new BalanceWorker(limitEvaluator, matrixView, progressSink, outputBuffer, errorLogger, meshData, doubleStack);
        OutputWriter outputWriter = new OutputWriter(resultExporter, paramReader, balanceWorker, errorLogger, meshData, assemblyCache);

        this.meshData = meshData;
        this.assemblyCache = assemblyCache;
        this.evaluator = evaluator;
        this.blockMatrix = blockMatrix;
        this.scaler = scaler;
        this.triangularInverter = triangularInverter;
        this.configuration = configuration;
        this.coefficientSolver = coefficientSolver;
        this.solverStep = solverStep;
        this.outputWriter = outputWriter;
        this.errorLogger = errorLogger;
    }

    public void Solve(string job, string triangle, int order, ref double[] matrix, int matrixOffset, int leadingDimension, ref double[] values, int valuesOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        double sigma = 0d;
        int optimalWork = 0;
        int subInfo = 0;
        // These bases make indices 1-based: element (i, j) lies at matrix[i + j * leadingDimension
        // + matrixBase], so (1, 1) lands on matrixOffset.
        int matrixBase = -1 - leadingDimension + matrixOffset;
        int valuesBase = -1 + valuesOffset;
        int workBase = -1 + workOffset;

        // Only the first character of job and triangle is compared.
        job = job.Substring(0, 1);
        triangle = triangle.Substring(0, 1);
        bool wantVectors = meshData.SameLetter(job, ResourceStrings.Lookup(1472301162));
        bool lowerStored = meshData.SameLetter(triangle, ResourceStrings.Lookup(1472301057));
        // A workLength of -1 asks only for the optimal size, which is written to work[1] and
        // nothing else is computed.
        bool queryOnly = workLength == -1;
        info = 0;
        // The checks run in order and the first one that fails sets info, so a call with several
        // bad arguments reports only one of them.
        if (!wantVectors && !meshData.SameLetter(job, ResourceStrings.Lookup(1472301081)))
        {
            info = -1;
        }
        else if (!lowerStored && !meshData.SameLetter(triangle, ResourceStrings.Lookup(1472301065)))
        {
            info = -2;
        }
        else if (order < 0)
        {
            info = -3;
        }
        else if (leadingDimension < System.Math.Max(1, order))
        {
            info = -5;
        }
        if (info == 0)
        {
            int blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472303059), triangle, order, -1, -1, -1);
            // Example: a block size of 32 with order 10 gives an optimal size of 340, while the
            // minimum accepted length is 3 * 10 - 1 = 29; the optimal size is stored before the
            // length check so a query still receives it.
            optimalWork = System.Math.Max(1, (blockSize + 2) * order);
            work[1 + workBase] = optimalWork;
            if (workLength < System.Math.Max(1, 3 * order - 1) && !queryOnly)
            {
                info = -8;
            }
        }
        if (info != 0)
        {
            // The logger receives the code made positive.
            errorLogger.Report(ResourceStrings.Lookup(1472303078), -info);
            return;
        }
        if (queryOnly)
        {
            return;
        }
        if (order == 0)
        {
            return;
        }
        if (order == 1)
        {
            // For order 1 the single stored entry is the result, work[1] is set to 2, and the
            // vector is just 1 when vectors are wanted.
            values[1 + valuesBase] = matrix[1 + leadingDimension + matrixBase];
            work[1 + workBase] = 2d;
            if (wantVectors)
            {
                matrix[1 + leadingDimension + matrixBase] = 1d;
            }
            return;
        }

        double safeMinimum = evaluator.QueryParameter(ResourceStrings.Lookup(1472301193));
        double precision = evaluator.QueryParameter(ResourceStrings.Lookup(1472302146));
        // The thresholds are square roots of safeMinimum / precision and of its reciprocal; a norm
        // below minRoot or above maxRoot gets a sigma that brings it to that bound, while a zero
        // norm is left unscaled.
        double smallNumber = safeMinimum / precision;
        double bigNumber = 1d / smallNumber;
        double minRoot = System.Math.Sqrt(smallNumber);
        double maxRoot = System.Math.Sqrt(bigNumber);
        double norm = blockMatrix.SymmetricNorm(ResourceStrings.Lookup(1472301124), triangle, order, matrix, matrixOffset, leadingDimension, ref work, workOffset);
        int scaled = 0;
        if (norm > 0d && norm < minRoot)
        {
            scaled = 1;
            sigma = minRoot / norm;
        }
        else if (norm > maxRoot)
        {
            scaled = 1;
            sigma = maxRoot / norm;
        }
        if (scaled == 1)
        {
            // Rescales the stored triangle with 1 and sigma as the two factors, so the following
            // reduction works on a matrix of moderate size.
            scaler.ScaleMatrix(triangle, 0, 0, 1d, sigma, order, order, ref matrix, matrixOffset, leadingDimension, ref info);
        }

        // Work layout: positions 1..order hold the off-diagonal, order+1..2*order hold tau, and
        // the rest is scratch space; with order 4 and workLength 20 these are 1-4, 5-8 and 9-20,
        // which gives 12 scratch values.
        int offDiagonalStart = 1;
        int tauStart = offDiagonalStart + order;
        int workStart = tauStart + order;
        int remainingWork = workLength - workStart + 1;
        outputWriter.ReduceToTridiagonal(triangle, order, ref matrix, matrixOffset, leadingDimension, ref values, valuesOffset, ref work, offDiagonalStart + workBase, ref work, tauStart + workBase, ref work, workStart + workBase, remainingWork, ref subInfo);
        if (!wantVectors)
        {
            solverStep.TridiagonalEigenvalues(order, ref values, valuesOffset, ref work, offDiagonalStart + workBase, ref info);
        }
        else
        {
            // Invert writes into matrix using the tau part, and SolveTridiagonal then gets values,
            // the off-diagonal and matrix, with the tau region reused as its workspace.
            triangularInverter.Invert(triangle, order, ref matrix, matrixOffset, leadingDimension, work, tauStart + workBase, ref work, workStart + workBase, remainingWork, ref subInfo);
            coefficientSolver.SolveTridiagonal(job, order, ref values, valuesOffset, ref work, offDiagonalStart + workBase, ref matrix, matrixOffset, leadingDimension, ref work, tauStart + workBase, ref info);
        }
        if (scaled == 1)
        {
            int valueCount;
            // On a nonzero info only the first info - 1 values are rescaled: info 3 rescales 2
            // values.
            if (info == 0)
            {
                valueCount = order;
            }
            else
            {
                valueCount = info - 1;
            }
            // Multiplying by 1 / sigma returns the values to the scale of the original matrix.
            configuration.ScaleByStride(valueCount, 1d / sigma, ref values, valuesOffset, 1);
        }
        // work[1] was used for the off-diagonal, so the optimal size is written back for the
        // caller.
        work[1 + workBase] = optimalWork;
    }
}

/*
 * Computes the eigenvalues, and optionally the eigenvectors, of a symmetric band matrix kept
 * column by column in a flat array with a caller-given offset and stride. SolveStep validates its
 * arguments and stores the work sizes it needs. It rescales the matrix when its norm lies outside
 * a computed range and hands the band to ReduceToTridiagonal. It then either gets eigenvalues
 * alone from SolverStep, or runs RefinementSetup.DivideAndConquer and multiplies vectors by that
 * result. Arrays use one-based index arithmetic over zero-based storage, and every result, info
 * included, is written into the caller's arrays or ref arguments.
 */
using System;

internal sealed class BandEigenSolver
{
    /// <summary>
    /// Only the collaborators that SolveStep calls directly are kept; the other objects built by
    /// the parameterless constructor are reached through these, chiefly through refinementSetup.
    /// </summary>
    private MeshData meshData;
    private Evaluator2 evaluator;
    private ResultWriter resultWriter;
    private BasisEvaluator basisEvaluator;
    private MatrixUpdater matrixUpdater;
    private Scaler scaler;
    private IntegrationRunner integrationRunner;
    private Configuration configuration;
    private RefinementSetup refinementSetup;
    private SolverStep solverStep;
    private ErrorLogger errorLogger;

    /// <summary>
    /// Takes every collaborator ready-made, so the caller decides which instances are shared, for
    /// example one ErrorLogger for all of them, as the parameterless constructor arranges.
    /// </summary>
    public BandEigenSolver ( MeshData meshData, Evaluator2 evaluator, ResultWriter resultWriter, BasisEvaluator basisEvaluator, MatrixUpdater matrixUpdater, Scaler scaler, IntegrationRunner integrationRunner, Configuration configuration, RefinementSetup refinementSetup, SolverStep solverStep, ErrorLogger errorLogger)
    {
        this.meshData = meshData;
        this.evaluator = evaluator;
        this.resultWriter = resultWriter;
        this.basisEvaluator = basisEvaluator;
        this.matrixUpdater = matrixUpdater;
        this.scaler = scaler;
        this.integrationRunner = integrationRunner;
        this.configuration = configuration;
        this.refinementSetup = refinementSetup;
        this.solverStep = solverStep;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// Builds the whole solver graph by hand: each object is constructed after every local it
    /// takes, so the order of these lines must keep each argument assigned before use. A single
    /// meshData, errorLogger, workspace and evaluator are shared by all objects that take them.
    /// </summary>
    public BandEigenSolver ( )
    {
        ErrorLogger errorLogger;
        MeshData meshData = new MeshData ( );
        Workspace workspace = new Workspace ( );
        Evaluator2 evaluator;
        ArrayMath arrayMath;
        MatrixUpdater matrixUpdater;
        BasisEvaluator basisEvaluator;
        IndexMap indexMap;
        HypotenuseCalculator hypotenuse;
        OptionSet optionSet;
        Scaler scaler;
        BoundaryData boundaryData;
        Configuration configuration;
        ConvergenceCheck convergenceCheck;
        QuickSorter quickSorter;
        ModelBuilder modelBuilder = new ModelBuilder ( );
        errorLogger = new ErrorLogger ( );
        ColumnSearch columnSearch;
        ElementSet2 elementSet;
        LinearTransform linearTransform;
        LevelCounter levelCounter;
        ContactSolver contactSolver;
        AssemblyCache assemblyCache;
        ConditionChecker conditionChecker;
        CoefficientSolver coefficientSolver;
        SolverStep solverStep;
        FaceData faceData = new FaceData ( );
        EdgeData edgeData = new EdgeData ( );
        CellData cellData = new CellData ( );
        indexMap = new IndexMap ( );
        configuration = new Configuration ( );
        PatchData patchData = new PatchData ( );
        DofMap dofMap = new DofMap ( );
        arrayMath = new ArrayMath ( );
        columnSearch = new ColumnSearch ( );
        hypotenuse = new HypotenuseCalculator ( );
        optionSet = new OptionSet ( );
        elementSet = new ElementSet2 ( );
        RotationSolver rotationSolver = new RotationSolver ( );
        linearTransform = new LinearTransform ( );
        GivensRotation givensRotation = new GivensRotation ( );
        levelCounter = new LevelCounter ( );
        // The block copier, adder and scaler, CompositeSetup, and later ModelCore and
        // ConstraintSet all wrap the same workspace instance.
        BlockCopier blockCopier = new BlockCopier (workspace);
        BlockAdder blockAdder = new BlockAdder (workspace);
        BlockScaler blockScaler = new BlockScaler (workspace);
        CompositeSetup compositeSetup = new CompositeSetup (workspace, blockCopier, blockAdder, blockScaler);
        evaluator = new Evaluator2 (meshData, compositeSetup);
        ResultWriter resultWriter = new ResultWriter (modelBuilder, meshData);
        basisEvaluator = new BasisEvaluator (meshData, errorLogger);
        matrixUpdater = new MatrixUpdater (meshData);
        scaler = new Scaler (meshData, evaluator, errorLogger);
        contactSolver = new ContactSolver (evaluator);
        boundaryData = new BoundaryData (meshData);
        IntegrationRunner integrationRunner = new IntegrationRunner (faceData, edgeData, contactSolver, cellData, boundaryData, indexMap, errorLogger, meshData);
        assemblyCache = new AssemblyCache (patchData, dofMap);
        convergenceCheck = new ConvergenceCheck (meshData, modelBuilder);
        EquationSet equationSet = new EquationSet (columnSearch, evaluator, hypotenuse, arrayMath, matrixUpdater, optionSet, indexMap, configuration, errorLogger);
        ObserverHelper observerHelper = new ObserverHelper (evaluator);
        conditionChecker = new ConditionChecker (evaluator, rotationSolver, observerHelper);
        ModelCore modelCore = new ModelCore (workspace, elementSet, arrayMath, basisEvaluator, matrixUpdater, conditionChecker, boundaryData, errorLogger);
        Dispatcher dispatcher = new Dispatcher (arrayMath, equationSet, modelCore, optionSet, errorLogger);
        SymmetricEigenSolver symmetricEigenSolver = new SymmetricEigenSolver (columnSearch, evaluator, hypotenuse, arrayMath, matrixUpdater, optionSet, indexMap, configuration, errorLogger);
        ConstraintSet constraintSet = new ConstraintSet (workspace, elementSet, arrayMath, conditionChecker, errorLogger);
        BlockWorkspace blockWorkspace = new BlockWorkspace (meshData, errorLogger);
        WaveletReconstructor waveletReconstructor = new WaveletReconstructor (arrayMath, blockWorkspace, indexMap, errorLogger);
        LevelSolver levelSolver = new LevelSolver (basisEvaluator, symmetricEigenSolver, constraintSet, waveletReconstructor, optionSet, errorLogger);
        DiagnosticSink diagnosticSink = new DiagnosticSink (meshData, errorLogger);
        quickSorter = new QuickSorter (meshData, errorLogger);
        coefficientSolver = new CoefficientSolver (meshData, evaluator, convergenceCheck, hypotenuse, linearTransform, givensRotation, contactSolver, scaler, boundaryData, diagnosticSink, quickSorter, levelCounter, errorLogger);
        CurveFitter curveFitter = new CurveFitter (arrayMath, basisEvaluator, matrixUpdater, dispatcher, levelSolver, coefficientSolver, errorLogger, assemblyCache);
        solverStep = new SolverStep (evaluator, convergenceCheck, hypotenuse, linearTransform, scaler, quickSorter, errorLogger);
        // RefinementSetup receives the widest set of collaborators, including curveFitter and
        // coefficientSolver, which SolveStep reaches only through its DivideAndConquer call.
        RefinementSetup refinementSetup = new RefinementSetup (meshData, assemblyCache, evaluator, convergenceCheck, basisEvaluator, matrixUpdater, curveFitter, scaler, boundaryData, quickSorter, coefficientSolver, solverStep, levelCounter, errorLogger);
        this.meshData = meshData;
        this.evaluator = evaluator;
        this.resultWriter = resultWriter;
        this.basisEvaluator = basisEvaluator;
        this.matrixUpdater = matrixUpdater;
        this.scaler = scaler;
        this.integrationRunner = integrationRunner;
        this.configuration = configuration;
        this.refinementSetup = refinementSetup;
        this.solverStep = solverStep;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// Entry (i, j) of band sits at band[bandOffset + (i - 1) + (j - 1) * bandStride], and vectors
    /// is addressed the same way with vectorsStride. On return info is 0 on success or a negative
    /// code naming the bad argument: -1 job, -2 triangle, -3 order, -4 bandWidth, -6 bandStride, -9
    /// vectorsStride, -11 workLength, -13 intWorkLength.
    /// </summary>
    public void SolveStep(string job, string triangle, int order, int bandWidth, ref double[] band, int bandOffset, int bandStride, ref double[] eigenvalues, int eigenvaluesOffset, ref double[] vectors, int vectorsOffset, int vectorsStride, ref double[] work, int workOffset, int workLength, ref int[] intWork, int intWorkOffset, int intWorkLength, ref int info)
    {
        int workBase;
        bool wantVectors;
        int minIntWork;
        int minWork;
        double norm;
        int offDiagonalStart;
        int productStart;
        int workStart;
        int scaled;
        double sigma;
        bool queryOnly;
        bool isLower = false;
        queryOnly = false;
        wantVectors = false;
        double maxNorm;
        double minNorm;
        double smallNumber;
        int remainingWork;
        double precision;
        int intWorkBase;
        int bandBase;
        int eigenvaluesBase;
        int vectorsBase;
        int innerInfo = 0;
        offDiagonalStart = 0;
        productStart = 0;
        workStart = 0;
        scaled = 0;
        minIntWork = 0;
        remainingWork = 0;
        minWork = 0;
        norm = 0d;
        precision = 0d;
        maxNorm = 0d;
        minNorm = 0d;
        sigma = 0d;
        smallNumber = 0d;
        // Each base folds the one-based index and the offset together; with bandOffset 0 and
        // bandStride 3, entry (1, 1) maps to 1 + 3 + (-1 - 3 + 0) = 0.
        bandBase = -1 - bandStride + bandOffset;
        eigenvaluesBase = -1 + eigenvaluesOffset;
        vectorsBase = -1 - vectorsStride + vectorsOffset;
        workBase = -1 + workOffset;
        intWorkBase = -1 + intWorkOffset;
        // Only the first character of job and triangle counts; each must be non-empty, because
        // Substring(0, 1) throws on an empty string.
        job = job.Substring(0, 1);
        triangle = triangle.Substring(0, 1);
        wantVectors = this.meshData.IsSame(job, ResourceStrings.GetString(1472301162));
        isLower = this.meshData.IsSame(triangle, ResourceStrings.GetString(1472301057));
        // A length of -1 in either work array makes the call a size query: the minimum sizes are
        // stored and the method returns before touching the matrix.
        queryOnly = workLength == -1 || intWorkLength == -1;
        info = 0;
        // Orders 0 and 1 need one entry of each array, whatever job says.
        if (order <= 1) {
            minIntWork = 1;
            minWork = 1;
        } else if (wantVectors) {
            // With vectors wanted, work must hold the offDiagonalStart region, an order-by-order
            // matrix and the scratch passed to DivideAndConquer; for order 4 that is 1 + 20 + 32 =
            // 53 doubles and 3 + 20 = 23 integers.
            minIntWork = 3 + 5 * order;
            minWork = 1 + 5 * order + 2 * (int) System.Math.Pow ((double) order, 2d);
        } else {
            // Eigenvalues alone need 2 * order doubles and a single integer.
            minIntWork = 1;
            minWork = 2 * order;
        }
        // Checks run in a fixed order and only the first failure is recorded; job must match one
        // of two resource strings and triangle one of two others.
        if (!wantVectors && !this.meshData.IsSame (job, ResourceStrings.GetString(1472301081))) {
            info = -1;
        } else if (!isLower && !this.meshData.IsSame (triangle, ResourceStrings.GetString(1472301065))) {
            info = -2;
        } else if (order < 0) {
            info = -3;
        } else if (bandWidth < 0) {
            info = -4;
        } else if (bandStride < bandWidth + 1) {
            info = -6;
        } else if (vectorsStride < 1 || (wantVectors && vectorsStride < order)) {
            info = -9;
        }
        if (info == 0) {
            // Minimum sizes are stored before the length checks so that a size query, which skips
            // those checks, still receives them.
            work[1 + workBase] = minWork;
            intWork[1 + intWorkBase] = minIntWork;
            if (workLength < minWork && !queryOnly) {
                info = -11;
            } else if (intWorkLength < minIntWork && !queryOnly) {
                info = -13;
            }
        }
        // ReportError gets the positive code, while info stays negative for the caller.
        if (info != 0) {
            this.errorLogger.ReportError (ResourceStrings.GetString(1472302992), -info);
            return;
        }
        if (queryOnly) {
            return;
        }
        if (order == 0) {
            return;
        }
        // The single eigenvalue is read from band[bandOffset] and the single vector entry set to
        // 1; no scaling or work area is used.
        if (order == 1) {
            eigenvalues[1 + eigenvaluesBase] = band[1 + bandStride + bandBase];
            if (wantVectors) {
                vectors[1 + vectorsStride + vectorsBase] = 1d;
            }
            return;
        }
        // Two machine constants come from the evaluator, each selected by a resource string.
        double safeMinimum = this.evaluator.MachineValue (ResourceStrings.GetString(1472301193));
        precision = this.evaluator.MachineValue (ResourceStrings.GetString(1472302146));
        // bigNumber is the reciprocal of smallNumber, so maxNorm equals 1 / minNorm up to
        // rounding.
        smallNumber = safeMinimum / precision;
        double bigNumber = 1d / smallNumber;
        minNorm = System.Math.Sqrt (smallNumber);
        maxNorm = System.Math.Sqrt (bigNumber);
        norm = this.resultWriter.BandNorm (ResourceStrings.GetString(1472301124), triangle, order, bandWidth, band, bandOffset, bandStride, ref work, workOffset);
        scaled = 0;
        // A zero norm is never scaled, which keeps the divisions below away from zero. Example:
        // minNorm 1e-100 and norm 1e-120 give sigma = 1e-100 / 1e-120 = 1e20.
        if (norm > 0d && norm < minNorm) {
            scaled = 1;
            sigma = minNorm / norm;
        } else if (norm > maxNorm) {
            scaled = 1;
            sigma = maxNorm / norm;
        }
        if (scaled == 1) {
            // A different resource string is passed to ScaleMatrix for each triangle; the other
            // arguments, 1 and sigma among them, are the same.
            if (isLower) {
                this.scaler.ScaleMatrix (ResourceStrings.GetString(1472301154), bandWidth, bandWidth, 1d, sigma, order, order, ref band, bandOffset, bandStride, ref info);
            } else {
                this.scaler.ScaleMatrix (ResourceStrings.GetString(1472301735), bandWidth, bandWidth, 1d, sigma, order, order, ref band, bandOffset, bandStride, ref info);
            }
        }
        // Work is split into consecutive one-based regions: order entries at offDiagonalStart, an
        // order-by-order matrix at workStart, and the rest from productStart. For order 4 and
        // workLength 53 they start at 1, 5 and 21, leaving 33 entries.
        offDiagonalStart = 1;
        workStart = offDiagonalStart + order;
        productStart = workStart + order * order;
        remainingWork = workLength - productStart + 1;
        // Eigenvalues, the offDiagonalStart region and vectors are passed by reference, and the
        // next step reads the same eigenvalues and offDiagonalStart region; this call's status
        // goes to innerInfo, not info.
        this.integrationRunner.ReduceToTridiagonal (job, triangle, order, bandWidth, ref band, bandOffset, bandStride, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonalStart + workBase, ref vectors, vectorsOffset, vectorsStride, ref work, workStart + workBase, ref innerInfo);
        if (!wantVectors) {
            this.solverStep.TridiagonalEigenvalues (order, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonalStart + workBase, ref info);
        } else {
            // DivideAndConquer receives the workStart region with leading dimension order, and
            // everything from productStart plus intWork as scratch; the workStart region is then
            // read as the right-hand factor.
            this.refinementSetup.DivideAndConquer (ResourceStrings.GetString(1472301097), order, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonalStart + workBase, ref work, workStart + workBase, order, ref work, productStart + workBase, remainingWork, ref intWork, intWorkOffset, intWorkLength, ref info);
            // The product of vectors and the workStart matrix is written at productStart. With
            // workLength at minWork, remainingWork is order² + 4·order + 1, 33 for order 4, so the
            // order² product fits.
            this.basisEvaluator.MultiplyMatrices (ResourceStrings.GetString(1472301081), ResourceStrings.GetString(1472301081), order, order, order, 1d, vectors, vectorsOffset, vectorsStride, work, workStart + workBase, order, 0d, ref work, productStart + workBase, order);
            // The product is copied back, so vectors ends holding the combined result.
            this.matrixUpdater.CopyMatrix (ResourceStrings.GetString(1472301132), order, order, work, productStart + workBase, order, ref vectors, vectorsOffset, vectorsStride);
        }
        // The matrix was scaled with 1 and sigma, so the eigenvalues are multiplied by 1 / sigma.
        if (scaled == 1) {
            this.configuration.ScaleVector (order, 1d / sigma, ref eigenvalues, eigenvaluesOffset, 1);
        }
        // work[workOffset] was reused as the first entry of the offDiagonalStart region, so the
        // minimum sizes are stored again for the caller.
        work[1 + workBase] = minWork;
        intWork[1 + intWorkBase] = minIntWork;
    }
}

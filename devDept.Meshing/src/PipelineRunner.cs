/*
 * Drives a multi-stage computation on two matrices A and B that share a column count. Execute
 * first checks the job letters and dimensions and derives tolerances for A and B. It then hands
 * the matrices to the block update engine and afterwards to the jacobiSolver stage. Finally it
 * orders a range of the results into descending order and records the swaps in iwork. The only
 * state kept is the seven collaborators in fields, either passed in or built and wired by the
 * parameterless constructor. A bad argument is reported through the logger and ends the call with
 * a negative info.
 */
using System;

internal sealed class PipelineRunner
{
    private MeshData meshData;

    private Evaluator2 evaluator;

    private qw normCalculator;

    private ArrayMath arrayMath;

    private BlockUpdateEngine updateEngine;

    private aj jacobiSolver;

    private ErrorLogger logger;



    public PipelineRunner(MeshData meshData, Evaluator2 evaluator, qw normCalculator, ArrayMath arrayMath, BlockUpdateEngine updateEngine, aj jacobiSolver, ErrorLogger logger)
    {
        this.meshData = meshData;
        this.evaluator = evaluator;
        this.normCalculator = normCalculator;
        this.arrayMath = arrayMath;
        this.updateEngine = updateEngine;
        this.jacobiSolver = jacobiSolver;
        this.logger = logger;
    }

    /// <summary>
    /// Builds the whole collaborator graph itself. One MeshData, one ErrorLogger and one Workspace
    /// are created once and passed to every object here that takes them, so all stages share that
    /// state.
    /// </summary>
    public PipelineRunner()
    {
        MeshData data = new MeshData();
        Workspace tmpState = new Workspace();

        ErrorLogger errorLogger;
        BandFactorizer          bandFactorizer;
        Evaluator2          parameterEvaluator;
        MatrixView          matrixView;
        Configuration          configuration;
        ArrayMath          vectorMath;
        ElementSet2          elementSet;
        BlockUpdater          study;
        ErrorEstimator2          errorEstimator;
        BoundaryData          boundaryData;
        ContactSolver          contactSolver;
        ModelBuilder          modelBuilder = new ModelBuilder();
        vectorMath = new ArrayMath();
        errorLogger = new ErrorLogger();
        HypotenuseCalculator          hypotenuseCalculator = new HypotenuseCalculator();
        elementSet = new ElementSet2();
        configuration = new Configuration();
        LevelCounter          levelCounter = new LevelCounter();
        ColumnSearch          columnSearch = new ColumnSearch();
        PermutationHelper          permutationHelper = new PermutationHelper();
        DoubleStack          doubleStack = new DoubleStack();
        LimitEvaluator          limitEvaluator = new LimitEvaluator();
        SqrtSolver          sqrtSolver = new SqrtSolver();
        IndexMap          indexMap = new IndexMap();

        // The copier, adder and scaler share tmpState with the CompositeSetup that combines them,
        // and that setup backs the parameter evaluator used by several later objects.
        BlockCopier          blockCopier = new BlockCopier(tmpState);
        BlockAdder          blockAdder = new BlockAdder(tmpState);
        BlockScaler          blockScaler = new BlockScaler(tmpState);
        CompositeSetup          compositeSetup = new CompositeSetup(tmpState, blockCopier, blockAdder, blockScaler);
        parameterEvaluator = new Evaluator2(data, compositeSetup);
        qw          matrixNorm = new qw(modelBuilder, data);
        BlockWorkspace          blockWorkspace = new BlockWorkspace(data, errorLogger);
        BlockKernel          blockKernel = new BlockKernel(errorLogger);
        bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, data);
        matrixView = new MatrixView(parameterEvaluator, hypotenuseCalculator, elementSet, configuration);
        study = new BlockUpdater(bandFactorizer, matrixView, errorLogger);
        errorEstimator = new ErrorEstimator2(data, bandFactorizer, errorLogger);
        DenseSolver          denseSolver = new DenseSolver(study, bandFactorizer, matrixView, errorEstimator, levelCounter, errorLogger, columnSearch, parameterEvaluator, elementSet);
        ColumnScaler          columnScaler = new ColumnScaler(bandFactorizer, matrixView, errorLogger);
        MatrixUpdater          matrixUpdater = new MatrixUpdater(data);
        boundaryData = new BoundaryData(data);
        QrFactorizer          qrFactorizer = new QrFactorizer(bandFactorizer, configuration, errorLogger);
        Reflector          reflector = new Reflector(data, bandFactorizer, errorLogger);
        // Most objects built here are reachable only through blockUpdateEngine and jacobi; only
        // the seven assigned below are kept as fields.
        BlockUpdateEngine          blockUpdateEngine = new BlockUpdateEngine(data, denseSolver, study, columnScaler, matrixUpdater, permutationHelper, boundaryData, qrFactorizer, errorEstimator, reflector, errorLogger);
        contactSolver = new ContactSolver(parameterEvaluator);
        PlaneRotationBuilder          rotationBuilder = new PlaneRotationBuilder(parameterEvaluator);
        GeometryCalculator          geometryCalculator = new GeometryCalculator(contactSolver, rotationBuilder);
        mq          pairSolver = new mq(doubleStack, limitEvaluator, matrixView, sqrtSolver);
        aj          jacobi = new aj(data, vectorMath, geometryCalculator, pairSolver, contactSolver, boundaryData, indexMap, configuration, errorLogger);
        meshData = data;
        evaluator = parameterEvaluator;
        normCalculator = matrixNorm;
        arrayMath = vectorMath;
        updateEngine = blockUpdateEngine;
        jacobiSolver = jacobi;
        logger = errorLogger;

    }

    public void Execute(string jobU, string jobV, string jobQ, int rowsA, int cols, int rowsB, ref int k, ref int l, ref double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb, ref double[] alpha, int alphaOffset, ref double[] beta, int betaOffset, ref double[] u, int uOffset, int ldu, ref double[] v, int vOffset, int ldv, ref double[] q, int qOffset, int ldq, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
    {
        int   index,candidateIndex,workBase,maxIndex;
        double maxValue;
        bool  wantQ,wantU,wantV;
        index = 0;
        int count = 0;
        maxIndex = 0;
        candidateIndex = 0;
        double candidate,tolA,tolB,precision,safeMinimum,normA,normB;
        int   iworkBase;
        int   cycleCount = 0;
        wantQ = false;
        wantU = false;
        wantV = false;
        normA = 0.0;
        normB = 0.0;
        maxValue = 0.0;
        candidate = 0.0;
        tolA = 0.0;
        tolB = 0.0;
        precision = 0.0;
        safeMinimum = 0.0;
        // workBase and iworkBase turn the 1-based positions used below into array indices; with
        // workOffset 0, position k+1 maps to work[k].
        workBase = -1 + workOffset;
        iworkBase = -1 + iworkOffset;
        // Only the first character of each job string counts, so each string must be non-empty.
        jobU = jobU.Substring(0, 1);
        jobV = jobV.Substring(0, 1);
        jobQ = jobQ.Substring(0, 1);
        // Each flag is set by its own letter. A job letter that matches neither its own letter nor
        // the shared alternative letter is an argument error.
        wantU = (meshData.SameLetter(jobU, ResourceStrings.Lookup(1472301065)));
        wantV = (meshData.SameLetter(jobV, ResourceStrings.Lookup(1472301162)));
        wantQ = (meshData.SameLetter(jobQ, ResourceStrings.Lookup(1472301735)));
        info = 0;
        // Checks run in a fixed order and only the first failure sets info; a too-small ldb gives
        // -12 even if ldu is also invalid.
        if (!wantU && !meshData.SameLetter(jobU, ResourceStrings.Lookup(1472301081)))
        {
            info = -1;
        }
        else if (!wantV && !meshData.SameLetter(jobV, ResourceStrings.Lookup(1472301081)))
        {
            info = -2;
        }
        else if (!wantQ && !meshData.SameLetter(jobQ, ResourceStrings.Lookup(1472301081)))
        {
            info = -3;
        }
        else if (rowsA < 0)
        {
            info = -4;
        }
        else if (cols < 0)
        {
            info = -5;
        }
        else if (rowsB < 0)
        {
            info = -6;
        }
        else if (lda < Math.Max(1, rowsA))
        {
            info = -10;
        }
        else if (ldb < Math.Max(1, rowsB))
        {
            info = -12;
        }
        else if (ldu < 1 || (wantU && ldu < rowsA))
        {
            info = -16;
        }
        else if (ldv < 1 || (wantV && ldv < rowsB))
        {
            info = -18;
        }
        else if (ldq < 1 || (wantQ && ldq < cols))
        {
            info = -20;
        }
        if (info != 0)
        {
            // Reports the positive code and returns; k, l and the arrays are not written.
            logger.Report(ResourceStrings.Lookup(1472302135), -info);
            return;
        }
        normA = normCalculator.cxk(ResourceStrings.Lookup(1472302154), rowsA, cols, a, aOffset, lda, ref work, workOffset);
        normB = normCalculator.cxk(ResourceStrings.Lookup(1472302154), rowsB, cols, b, bOffset, ldb, ref work, workOffset);
        precision = evaluator.QueryParameter(ResourceStrings.Lookup(1472302146));
        safeMinimum = evaluator.QueryParameter(ResourceStrings.Lookup(1472302162));
        // Each tolerance is the larger dimension times the norm, floored at safeMinimum, times
        // precision. For example, rowsA 4, cols 3 and normA 2 give tolA = 4·2·precision =
        // 8·precision. A normA below safeMinimum is replaced by safeMinimum.
        tolA = Math.Max(rowsA, cols) * Math.Max(normA, safeMinimum) * precision;
        tolB = Math.Max(rowsB, cols) * Math.Max(normB, safeMinimum) * precision;
        // work is passed twice, once at workOffset and once at cols + 1 + workBase, which equals
        // workOffset + cols, so the two regions start cols entries apart. k and l go in by
        // reference and are read afterwards by the next call and the ordering below.
        updateEngine.ApplyPartitionedUpdate(jobU, jobV, jobQ, rowsA, rowsB, cols, ref a, aOffset, lda, ref b, bOffset, ldb, tolA, tolB, ref k, ref l, ref u, uOffset, ldu, ref v, vOffset, ldv, ref q, qOffset, ldq, ref iwork, iworkOffset, ref work, workOffset, ref work, cols + 1 + workBase, ref info);
        jacobiSolver.vi(jobU, jobV, jobQ, rowsA, rowsB, cols, k, l, ref a, aOffset, lda, ref b, bOffset, ldb, tolA, tolB, ref alpha, alphaOffset, ref beta, betaOffset, ref u, uOffset, ldu, ref v, vOffset, ldv, ref q, qOffset, ldq, ref work, workOffset, ref cycleCount, ref info);
        arrayMath.CopyVector(cols, alpha, alphaOffset, 1, ref work, workOffset, 1);
        // Only entries k+1 to k+count of work are ordered, with count = min(l, rowsA - k); for
        // example, rowsA 5, k 2 and l 4 give count 3, and a count of zero or less skips the loop.
        count = Math.Min(l, rowsA - k);
        index = 1;
        // A selection sort into descending order: each position takes the largest remaining value.
        // iwork at that position records the 1-based position it was swapped with, or itself when
        // it already held the largest. For k 0 and values 1, 3, 2, work becomes 3, 2, 1 and iwork
        // gets 2, 3, 3.
        for (; index <= count; index++)
        {
            maxIndex = index;
            maxValue = work[k + index + workBase];
            candidateIndex = index + 1;
            for (; candidateIndex <= count; candidateIndex++)
            {
                candidate = work[k + candidateIndex + workBase];
                // The strict > keeps the first of equal values, so ties cause no swap.
                if (candidate > maxValue)
                {
                    maxIndex = candidateIndex;
                    maxValue = candidate;
                }
            }
            if (maxIndex != index)
            {
                // Values are swapped rather than shifted, so iwork holds a sequence of
                // interchanges to apply in order, not a final permutation.
                work[k + maxIndex + workBase] = work[k + index + workBase];
                work[k + index + workBase] = maxValue;
                iwork[k + index + iworkBase] = k + maxIndex;
            }
            else
            {
                iwork[k + index + iworkBase] = k + index;
            }
        }
    }
}

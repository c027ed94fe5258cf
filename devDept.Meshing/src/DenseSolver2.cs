/*
 * Estimates the reciprocal condition number of a triangular matrix, in one of two accepted norms,
 * without forming its inverse. After validation it computes the norm of A. It then drives
 * estimator.Step as a loop in which each returned kase asks for one triangular solve on the vector
 * held in work. That solve is done by triangularSolver with one of two transpose letters, and the
 * vector is rescaled when the solve reports a scale other than 1. When the estimator returns kase
 * 0, rcond is 1 / norm(A) / the estimated inverse norm.
 */
using System;

internal sealed class DenseSolver2
{
    private MeshData meshData;
    private ColumnSearch columnSearch;
    private Evaluator2 evaluator;
    private MatrixNormCalculator normCalculator;
    private MinimaxApproximator estimator;
    private ScaledTriangularSolver triangularSolver;
    private InverseIterationScaler scaler;
    private ErrorLogger errorLogger;

    public DenseSolver2(MeshData meshData, ColumnSearch columnSearch, Evaluator2 evaluator, MatrixNormCalculator normCalculator, MinimaxApproximator estimator, ScaledTriangularSolver triangularSolver, InverseIterationScaler scaler, ErrorLogger errorLogger)
    {
        this.meshData = meshData;
        this.columnSearch = columnSearch;
        this.evaluator = evaluator;
        this.normCalculator = normCalculator;
        this.estimator = estimator;
        this.triangularSolver = triangularSolver;
        this.scaler = scaler;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// Builds its own collaborators. One MeshData, ColumnSearch, NormCalculator, Configuration and
    /// Evaluator2 are shared among the approximator, the scaled triangular solver and the
    /// inverse-iteration scaler.
    /// </summary>
    public DenseSolver2()
    {
        MeshData data = new MeshData();
        ColumnSearch search = new ColumnSearch();
        Workspace workspace = new Workspace();
        ModelBuilder builder = new ModelBuilder();
        NormCalculator norms = new NormCalculator();
        ArrayMath arrayMath = new ArrayMath();
        DoubleStack stack = new DoubleStack();
        LimitEvaluator limits = new LimitEvaluator();
        Configuration configuration = new Configuration();
        ErrorLogger logger = new ErrorLogger();
        RangeGuard guard = new RangeGuard();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, blockScaler);
        Evaluator2 parameters = new Evaluator2(data, setup);
        MatrixNormCalculator matrixNorms = new MatrixNormCalculator(builder, data);
        MinimaxApproximator approximator = new MinimaxApproximator(search, norms, arrayMath);
        TriangularKernel kernel = new TriangularKernel(data, logger);
        ScaledTriangularSolver solver = new ScaledTriangularSolver(data, search, norms, stack, parameters, limits, configuration, kernel, logger);
        InverseIterationScaler inverseScaler = new InverseIterationScaler(parameters, configuration, guard);
        meshData = data;
        columnSearch = search;
        evaluator = parameters;
        normCalculator = matrixNorms;
        estimator = approximator;
        triangularSolver = solver;
        scaler = inverseScaler;
        errorLogger = logger;
    }

    /// <summary>
    /// work needs at least 3n entries from offsetWork: the vector being solved in the first n,
    /// estimator state in the next n, and solver data from 2n on. iwork holds estimator indices.
    /// info is 0 or minus the position of the first bad argument.
    /// </summary>
    public void EstimateReciprocalCondition(string norm, string uplo, string diag, int n, double[] a, int offsetA, int lda, ref double rcond, ref double[] work, int offsetWork, ref int[] iwork, int offsetIwork, ref int info)
    {
        double scale = 0d;
        int workBase;
        bool oneNorm = false;
        int kase = 0;
        int kase1 = 0;
        double inverseNorm = 0d;
        double matrixNorm = 0d;
        bool nounit = false;
        bool upper = false;
        string normin = new string(' ', 1);
        int maxIndex = 0;
        double smallNumber = 0d;
        double maxValue = 0d;
        workBase = -1 + offsetWork;
        norm = norm.Substring(0, 1);
        uplo = uplo.Substring(0, 1);
        diag = diag.Substring(0, 1);
        info = 0;
        // Only the first character of norm, uplo and diag is compared. norm also matches one
        // specific string exactly before the letter test is tried.
        upper = meshData.IsSameLetter(uplo, ResourceStrings.Lookup(1472301065));
        oneNorm = norm == ResourceStrings.Lookup(1472302154) || meshData.IsSameLetter(norm, ResourceStrings.Lookup(1472301233));
        nounit = meshData.IsSameLetter(diag, ResourceStrings.Lookup(1472301081));
        if (!oneNorm && !meshData.IsSameLetter(norm, ResourceStrings.Lookup(1472301097)))
        {
            info = -1;
        }
        else if (!upper && !meshData.IsSameLetter(uplo, ResourceStrings.Lookup(1472301057)))
        {
            info = -2;
        }
        else if (!nounit && !meshData.IsSameLetter(diag, ResourceStrings.Lookup(1472301065)))
        {
            info = -3;
        }
        else if (n < 0)
        {
            info = -4;
        }
        else if (lda < Math.Max(1, n))
        {
            info = -6;
        }
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472299102), -info);
            return;
        }
        // An empty matrix gets rcond 1 and never reaches the norm computation.
        if (n == 0)
        {
            rcond = 1d;
            return;
        }
        // rcond starts at 0, so every early exit below leaves it 0.
        rcond = 0d;
        // Threshold is an evaluator parameter times n. The scaling check compares the solver's
        // scale against this times the largest entry.
        smallNumber = evaluator.QueryParameter(ResourceStrings.Lookup(1472301193)) * Math.Max(1, n);
        matrixNorm = normCalculator.ComputeMatrixNorm(norm, uplo, diag, n, n, a, offsetA, lda, ref work, offsetWork);
        // A zero matrix norm skips the estimate, so rcond stays 0.
        if (matrixNorm > 0d)
        {
            inverseNorm = 0d;
            StringHelpers.ReplaceFromStart(ref normin, ResourceStrings.Lookup(1472301081));
            // kase1 is the kase value that gets the first transpose letter: 1 for the first
            // accepted norm, 2 for the other. The other kase value gets the opposite letter.
            if (oneNorm)
            {
                kase1 = 1;
            }
            else
            {
                kase1 = 2;
            }
            kase = 0;
            while (true)
            {
                // estimator.Step reads and writes the vector in work[offsetWork..] and keeps its
                // own state from work[n + 1 + workBase]. Setting kase to 0 ends the loop, with
                // inverseNorm holding the estimate.
                estimator.Step(n, ref work, n + 1 + workBase, ref work, offsetWork, ref iwork, offsetIwork, ref inverseNorm, ref kase);
                if (kase == 0)
                {
                    break;
                }
                if (kase == kase1)
                {
                    triangularSolver.Solve(uplo, ResourceStrings.Lookup(1472301268), diag, normin, n, a, offsetA, lda, ref work, offsetWork, ref scale, ref work, 2 * n + 1 + workBase, ref info);
                }
                else
                {
                    triangularSolver.Solve(uplo, ResourceStrings.Lookup(1472301421), diag, normin, n, a, offsetA, lda, ref work, offsetWork, ref scale, ref work, 2 * n + 1 + workBase, ref info);
                }
                // normin is changed after the first solve, so only the first triangularSolver call
                // receives the initial letter.
                StringHelpers.ReplaceFromStart(ref normin, ResourceStrings.Lookup(1472302815));
                if (scale != 1d)
                {
                    // Finds the largest magnitude in the solved vector to test whether the scale
                    // factor has become too small relative to it.
                    maxIndex = columnSearch.IndexOfMaxAbs(n, work, offsetWork, 1);
                    maxValue = Math.Abs(work[maxIndex + workBase]);
                    // A zero scale, or one below maxValue * smallNumber, returns with rcond still
                    // 0, which is treated as a singular-looking matrix.
                    if (scale < maxValue * smallNumber || scale == 0d)
                    {
                        return;
                    }
                    scaler.RunScalingLoop(n, scale, ref work, offsetWork, 1);
                }
            }
            // For example, a matrix norm of 4 and an inverse-norm estimate of 0.5 give rcond = 1 /
            // 4 / 0.5 = 0.5. A zero estimate leaves rcond 0.
            if (inverseNorm != 0d)
            {
                rcond = 1d / matrixNorm / inverseNorm;
            }
        }
    }
}

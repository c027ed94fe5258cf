/// <summary>
/// Turns a diagonal of count entries and the count-1 entries beside it into count nonnegative
/// values, written back over the diagonal. Counts up to two are solved directly. Larger counts are
/// copied into work with the two arrays interleaved, then scaled, squared and handed to refiner. On
/// success the results are rooted and scaled back. Every array is read 1-based through its offset
/// minus one.
/// </summary>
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

    /// <summary>
    /// Builds its own helpers. One MeshData and one Workspace are shared by the helpers that take
    /// them, and the same Evaluator2 serves the scaler, the refiner and this class.
    /// </summary>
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
        // Subtracting one makes index 1 address the given offset: diagonalOffset 5 puts entry 1 at
        // diagonal[5].
        diagonalBase = -1 + diagonalOffset;
        offDiagonalBase = -1 + offDiagonalOffset;
        workBase = -1 + workOffset;
        info = 0;
        // A negative count reports 2, the negated info, and leaves the arrays untouched; a count
        // of zero returns with info 0.
        if (count < 0)
        {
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
            // The two diagonal entries and their one off-diagonal go to sqrtSolver; the larger
            // result is stored first and the smaller second.
            sqrtSolver.SingularValues2x2(diagonal[1 + diagonalBase], offDiagonal[1 + offDiagonalBase], diagonal[2 + diagonalBase], ref minValue, ref maxValue);
            diagonal[1 + diagonalBase] = maxValue;
            diagonal[2 + diagonalBase] = minValue;
            return;
        }

        // Takes absolute values of the diagonal while finding the largest off-diagonal magnitude.
        // The last diagonal entry has no off-diagonal partner, so it is handled after the loop.
        maxValue = 0d;
        index = 1;
        for (; index <= count - 1; index++)
        {
            diagonal[index + diagonalBase] = System.Math.Abs(diagonal[index + diagonalBase]);
            maxValue = System.Math.Max(maxValue, System.Math.Abs(offDiagonal[index + offDiagonalBase]));
        }

        diagonal[count + diagonalBase] = System.Math.Abs(diagonal[count + diagonalBase]);
        // With every off-diagonal zero, the absolute diagonal only needs ordering by sorter. That
        // call's status is not copied into info.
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
        // The scaling target is the square root of the ratio of the two values read into epsilon
        // and safeMinimum.
        scale = System.Math.Sqrt(epsilon / safeMinimum);
        // Destination step 2, starting at work positions 1 and 2, interleaves the arrays as d1,
        // e1, d2, e2, …, dcount in the first 2*count-1 slots.
        arrayMath.Copy(count, diagonal, diagonalOffset, 1, ref work, 1 + workBase, 2);
        arrayMath.Copy(count - 1, offDiagonal, offDiagonalOffset, 1, ref work, 2 + workBase, 2);
        // Passes maxValue, then scale, for the 2*count-1 interleaved entries before they are
        // squared.
        scaler.Scale(ResourceStrings.Lookup(1472301148), 0, 0, maxValue, scale, 2 * count - 1, 1, ref work, workOffset, 2 * count - 1, ref status);
        index = 1;
        for (; index <= 2 * count - 1; index++)
        {
            work[index + workBase] = System.Math.Pow(work[index + workBase], 2d);
        }

        work[2 * count + workBase] = 0d;
        refiner.Refine(count, ref work, workOffset, ref info);
        // Only with info 0 are the first count work entries rooted back into diagonal. With any
        // other info, diagonal keeps the absolute values set above.
        if (info == 0)
        {
            index = 1;
            for (; index <= count; index++)
            {
                diagonal[index + diagonalBase] = System.Math.Sqrt(work[index + workBase]);
            }

            // Uses the same codes as the earlier scaling with maxValue and scale swapped, and
            // covers only the count results.
            scaler.Scale(ResourceStrings.Lookup(1472301148), 0, 0, scale, maxValue, count, 1, ref diagonal, diagonalOffset, count, ref status);
        }
    }
}

/// <summary>
/// Reduces an m-by-n column-major matrix in a flat array to bidiagonal form in place. Each step
/// pairs a column step with a row step: it hands a vector to matrixView.GenerateReflector, then
/// factorizer.ApplyReflector updates the trailing block, using work as scratch. The diagonal goes
/// to d, the off-diagonal to e, and the step scalars to tauq and taup. Bad sizes are passed to the
/// logger and the method returns without touching the arrays.
/// </summary>
internal sealed class BandSolver
{
    private BandFactorizer factorizer;
    private MatrixView matrixView;
    private ErrorLogger logger;

    public BandSolver(BandFactorizer bandFactorizer, MatrixView view, ErrorLogger errorLogger)
    {
        factorizer = bandFactorizer;
        matrixView = view;
        logger = errorLogger;
    }

    /// <summary>
    /// Builds default collaborators. One MeshData goes to BlockWorkspace, BandFactorizer and
    /// Evaluator2. One Workspace goes to the copier, adder, scaler and setup. One ErrorLogger goes
    /// to BlockWorkspace, BlockKernel and this solver.
    /// </summary>
    public BandSolver()
    {
        MeshData data = new MeshData();
        ErrorLogger errorLogger = new ErrorLogger();
        Workspace workspace = new Workspace();
        HypotenuseCalculator hypot = new HypotenuseCalculator();
        ElementSet2 elements = new ElementSet2();
        Configuration config = new Configuration();
        BlockWorkspace blockWorkspace = new BlockWorkspace(data, errorLogger);
        BlockKernel kernel = new BlockKernel(errorLogger);
        BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, kernel, data);
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        MatrixView view = new MatrixView(new Evaluator2(data, setup), hypot, elements, config);
        factorizer = bandFactorizer;
        matrixView = view;
        logger = errorLogger;
    }

    public void ComputeFactors(int m, int n, ref double[] a, int aOffset, int lda, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] tauq, int tauqOffset, ref double[] taup, int taupOffset, ref double[] work, int workOffset, ref int info)
    {
        int i = 0;
        // a[i + j*lda + aShift] addresses the 1-based element (i, j). For example, with lda = 5,
        // aOffset = 0 and (2, 3), the index is 2 + 15 - 6 = 11 = 1 + 2*5.
        int aShift = -1 - lda + aOffset;
        int tauqShift, taupShift;
        int dShift = -1 + dOffset;
        int eShift = -1 + eOffset;
        tauqShift = -1 + tauqOffset;
        taupShift = -1 + taupOffset;
        info = 0;
        if (m < 0)
        {
            info = -1;
        }
        else if (n < 0)
        {
            info = -2;
        }
        else if (lda < System.Math.Max(1, m))
        {
            info = -4;
        }
        // Only the first failing check sets info, and its negation (1, 2 or 4) is what gets
        // reported.
        if (info < 0)
        {
            logger.Report(ResourceStrings.Lookup(1472301447), -info);
            return;
        }
        // The case m >= n gives an upper bidiagonal with e on the superdiagonal; when n = 0 or m =
        // 0, neither loop body runs.
        if (m >= n)
        {
            i = 1;
            for (; i <= n; i++)
            {
                // Min(i + 1, m) keeps the start index inside column i when i = m, where the tail
                // below the diagonal is empty.
                matrixView.GenerateReflector(m - i + 1, ref a[i + i * lda + aShift], ref a, System.Math.Min(i + 1, m) + i * lda + aShift, 1, ref tauq[i + tauqShift]);
                // The diagonal value is kept in d and replaced by 1 while the column is passed to
                // ApplyReflector. It is put back right after, so the order of these steps matters.
                d[i + dShift] = a[i + i * lda + aShift];
                a[i + i * lda + aShift] = 1d;
                if (i < n)
                {
                    factorizer.ApplyReflector(ResourceStrings.Lookup(1472301323), m - i + 1, n - i, a, i + i * lda + aShift, 1, tauq[i + tauqShift], ref a, i + (i + 1) * lda + aShift, lda, ref work, workOffset);
                }
                a[i + i * lda + aShift] = d[i + dShift];
                if (i < n)
                {
                    // The row vector runs along row i with stride lda, starting at the
                    // superdiagonal; Min(i + 2, n) guards the case i = n - 1.
                    matrixView.GenerateReflector(n - i, ref a[i + (i + 1) * lda + aShift], ref a, i + System.Math.Min(i + 2, n) * lda + aShift, lda, ref taup[i + taupShift]);
                    e[i + eShift] = a[i + (i + 1) * lda + aShift];
                    a[i + (i + 1) * lda + aShift] = 1d;
                    factorizer.ApplyReflector(ResourceStrings.Lookup(1472301466), m - i, n - i, a, i + (i + 1) * lda + aShift, lda, taup[i + taupShift], ref a, i + 1 + (i + 1) * lda + aShift, lda, ref work, workOffset);
                    a[i + (i + 1) * lda + aShift] = e[i + eShift];
                }
                else
                {
                    // Column n has nothing to its right, so its row scalar is zero.
                    taup[i + taupShift] = 0d;
                }
            }
            return;
        }
        i = 1;
        for (; i <= m; i++)
        {
            // For m < n the order flips: first a row step from the diagonal, then a column step
            // from the subdiagonal, so e lies below d.
            matrixView.GenerateReflector(n - i + 1, ref a[i + i * lda + aShift], ref a, i + System.Math.Min(i + 1, n) * lda + aShift, lda, ref taup[i + taupShift]);
            d[i + dShift] = a[i + i * lda + aShift];
            a[i + i * lda + aShift] = 1d;
            if (i < m)
            {
                factorizer.ApplyReflector(ResourceStrings.Lookup(1472301466), m - i, n - i + 1, a, i + i * lda + aShift, lda, taup[i + taupShift], ref a, i + 1 + i * lda + aShift, lda, ref work, workOffset);
            }
            a[i + i * lda + aShift] = d[i + dShift];
            if (i < m)
            {
                matrixView.GenerateReflector(m - i, ref a[i + 1 + i * lda + aShift], ref a, System.Math.Min(i + 2, m) + i * lda + aShift, 1, ref tauq[i + tauqShift]);
                e[i + eShift] = a[i + 1 + i * lda + aShift];
                a[i + 1 + i * lda + aShift] = 1d;
                factorizer.ApplyReflector(ResourceStrings.Lookup(1472301323), m - i, n - i, a, i + 1 + i * lda + aShift, 1, tauq[i + tauqShift], ref a, i + 1 + (i + 1) * lda + aShift, lda, ref work, workOffset);
                a[i + 1 + i * lda + aShift] = e[i + eShift];
            }
            else
            {
                // Row m has nothing below its diagonal, so its tauq entry is zero.
                tauq[i + tauqShift] = 0d;
            }
        }
    }
}

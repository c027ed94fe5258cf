/*
 * Applies k elementary reflectors, stored in the columns of a with scalars in tau, to the m by n
 * matrix c from the left or right, optionally transposed. Each reflector is applied by the band
 * factorizer's ApplyReflector. Arguments are validated first, and a bad one is reported to the
 * logger by its position.
 */
using System;

internal sealed class ResidualChecker
{
    private MeshData data;
    private BandFactorizer factorizer;
    private ErrorLogger logger;
    public ResidualChecker(MeshData g, BandFactorizer k, ErrorLogger l)
    {
        (data, factorizer, logger) = (g, k, l);
    }

    /// <summary>
    /// Shares one MeshData and one ErrorLogger between the workspace, the kernel and this checker.
    /// </summary>
    public ResidualChecker()
    {
        MeshData g0 = new MeshData();
        ErrorLogger l0 = new ErrorLogger();
        BlockWorkspace w0 = new BlockWorkspace(g0, l0);
        BlockKernel b0 = new BlockKernel(l0);
        BandFactorizer k0 = new BandFactorizer(w0, b0, g0);
        data = g0;
        factorizer = k0;
        logger = l0;
    }

    /// <summary>
    /// Indices are 1-based and column-major: aShift makes a[row+col·lda+aShift] equal
    /// a[aOffset+(row-1)+(col-1)·lda], and tauShift does the same for tau. Only the first character
    /// of side and trans is compared.
    /// </summary>
    public void ApplyReflectorSequence(string side, string trans, int m, int n, int k, ref double[] a, int aOffset, int lda,
        double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, ref int info)
    {
        int aShift = -1 - lda + aOffset;
        int tauShift = -1 + tauOffset;
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        bool left = data.SameLetter(side, ResourceStrings.Lookup(1472301057));
        bool notran = data.SameLetter(trans, ResourceStrings.Lookup(1472301081));
        int nq = left ? m : n;

        // info becomes minus the position of the first bad argument: 1 side, 2 trans, 3 m, 4 n, 5
        // k, 7 lda, 10 ldc.
        if (!left && !data.SameLetter(side, ResourceStrings.Lookup(1472301210)))
            info = -1;
        else if (!notran && !data.SameLetter(trans, ResourceStrings.Lookup(1472301349)))
            info = -2;
        else if (m < 0)
            info = -3;
        else if (n < 0)
            info = -4;
        else if (k < 0 || k > nq)
            info = -5;
        else if (lda < Math.Max(1, nq))
            info = -7;
        else if (ldc < Math.Max(1, m))
            info = -10;

        if (info != 0)
        {
            logger.Report(ResourceStrings.Lookup(1472302885), -info);
            return;
        }

        // Empty sizes return with info 0 and c unchanged.
        if (m == 0 || n == 0 || k == 0)
            return;

        int first, last, step;
        // Left without transpose, or right with transpose, walks 1..k; the other two combinations
        // walk k..1.
        if ((left && notran) || (!left && !notran))
        {
            first = 1;
            last = k;
            step = 1;
        }
        else
        {
            first = k;
            last = 1;
            step = -1;
        }

        int mi = 0, ni = 0;
        if (left)
            ni = n;
        else
            mi = m;

        for (int i = first; step >= 0 ? i <= last : i >= last; i += step)
        {
            if (left)
                mi = m - k + i;
            else
                ni = n - k + i;

            // Reflector i is column i from row 1 to row nq-k+i. That last entry is set to 1.0 for
            // the call and then restored, since it holds other data.
            int diag = nq - k + i + i * lda + aShift;
            double aii = a[diag];
            a[diag] = 1.0;
            factorizer.ApplyReflector(side, mi, ni, a, 1 + i * lda + aShift, 1, tau[i + tauShift], ref c, cOffset, ldc, ref work, workOffset);
            a[diag] = aii;
        }
    }
}

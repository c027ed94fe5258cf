/*
 * Inverts a triangular matrix in place, one column at a time, upper or lower as uplo selects. The
 * diagonal is either inverted or, for the unit-diagonal letter, taken as 1 and never read. Each
 * off-diagonal column is multiplied by the part of the matrix already inverted and then scaled by
 * minus the new diagonal.
 */
using System;

internal sealed class TriangularInverter2
{
    private MeshData meshData;
    private Configuration configuration;
    private BandFactorizer2 multiplier;
    private ErrorLogger errorLogger;

    public TriangularInverter2(MeshData meshData, Configuration configuration, BandFactorizer2 multiplier, ErrorLogger errorLogger)
    {
        this.meshData = meshData;
        this.configuration = configuration;
        this.multiplier = multiplier;
        this.errorLogger = errorLogger;
    }

    public TriangularInverter2()
    {
        MeshData data = new MeshData();
        Configuration config = new Configuration();
        ErrorLogger logger = new ErrorLogger();
        BandFactorizer2 factorizer = new BandFactorizer2(data, logger);
        meshData = data;
        configuration = config;
        multiplier = factorizer;
        errorLogger = logger;
    }

    /// <summary>
    /// A is column-major and only its triangle named by uplo is read and replaced by the inverse.
    /// info is 0 or minus the position of the first bad argument.
    /// </summary>
    public void InvertTriangular(string uplo, string diag, int n, ref double[] a, int offsetA, int lda, ref int info)
    {
        int j = 0;
        int aBase;
        double ajj = 0d;
        bool nounit = false;
        bool upper = false;
        // a[j + j * lda + aBase] addresses the 1-based diagonal entry (j, j) relative to offsetA.
        aBase = -1 - lda + offsetA;
        uplo = uplo.Substring(0, 1);
        diag = diag.Substring(0, 1);
        info = 0;
        upper = meshData.IsSameLetter(uplo, ResourceStrings.Lookup(1472301065));
        nounit = meshData.IsSameLetter(diag, ResourceStrings.Lookup(1472301081));
        if (!upper && !meshData.IsSameLetter(uplo, ResourceStrings.Lookup(1472301057)))
        {
            info = -1;
        }
        else if (!nounit && !meshData.IsSameLetter(diag, ResourceStrings.Lookup(1472301065)))
        {
            info = -2;
        }
        else if (n < 0)
        {
            info = -3;
        }
        else if (lda < Math.Max(1, n))
        {
            info = -5;
        }
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472299171), -info);
            return;
        }
        if (upper)
        {
            // Upper columns go left to right, because column j needs the leading (j - 1) by (j -
            // 1) block already inverted. For example, [[2, 1], [0, 4]] becomes [[0.5, -0.125], [0,
            // 0.25]]: the 1 is multiplied by 0.5, then scaled by -0.25.
            for (j = 1; j <= n; j++)
            {
                if (nounit)
                {
                    a[j + j * lda + aBase] = 1d / a[j + j * lda + aBase];
                    ajj = -a[j + j * lda + aBase];
                }
                else
                {
                    ajj = -1d;
                }
                // Multiplies the j - 1 entries above the diagonal by the inverted leading block,
                // then scales them by ajj.
                multiplier.MultiplyTriangular(ResourceStrings.Lookup(1472301384), ResourceStrings.Lookup(1472301268), diag, j - 1, a, offsetA, lda, ref a, 1 + j * lda + aBase, 1);
                configuration.ScaleByStride(j - 1, ajj, ref a, 1 + j * lda + aBase, 1);
            }
            return;
        }
        // Lower columns go right to left, because column j needs the trailing (n - j) by (n - j)
        // block, starting at (j + 1, j + 1), already inverted.
        for (j = n; j >= 1; j--)
        {
            if (nounit)
            {
                a[j + j * lda + aBase] = 1d / a[j + j * lda + aBase];
                ajj = -a[j + j * lda + aBase];
            }
            else
            {
                ajj = -1d;
            }
            // The last column has nothing below its diagonal, so only its diagonal is updated.
            if (j < n)
            {
                multiplier.MultiplyTriangular(ResourceStrings.Lookup(1472301340), ResourceStrings.Lookup(1472301268), diag, n - j, a, j + 1 + (j + 1) * lda + aBase, lda, ref a, j + 1 + j * lda + aBase, 1);
                configuration.ScaleByStride(n - j, ajj, ref a, j + 1 + j * lda + aBase, 1);
            }
        }
    }
}

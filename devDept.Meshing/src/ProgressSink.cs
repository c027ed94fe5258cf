/// <summary>
/// Computes y = alpha*A*x + beta*y for a symmetric n-by-n matrix A stored column-major in a flat
/// array, reading only the triangle that uplo selects. Arguments are checked first, and a bad one
/// goes to the logger with a positive code; meshData.SameLetter does the letter comparison. Vectors
/// may have any nonzero stride, with negative strides walking them from the end, and unit strides
/// take separate loops.
/// </summary>
internal sealed class ProgressSink
{
    private MeshData meshData;
    private ErrorLogger logger;

    public ProgressSink(MeshData data, ErrorLogger errorLogger)
    {
        meshData = data;
        logger = errorLogger;
    }

    public ProgressSink()
    {
        MeshData data = new MeshData();
        ErrorLogger errorLogger = new ErrorLogger();
        meshData = data;
        logger = errorLogger;
    }

    public void AddBandProduct(string uplo, int n, double alpha, double[] a, int aOffset, int lda, double[] x, int xOffset, int incx, double beta, ref double[] y, int yOffset, int incy)
    {
        int i, j;
        double temp2;
        int iy, yShift;
        double temp1 = 0d;
        temp2 = 0d;
        i = 0;
        int colBase, jy, jx;
        int info = 0;
        int ix = 0;
        iy = 0;
        j = 0;
        jx = 0;
        jy = 0;
        int aShift, xShift, ky;
        int kx = 0;
        ky = 0;
        colBase = 0;
        aShift = -1 - lda + aOffset;
        xShift = -1 + xOffset;
        yShift = -1 + yOffset;
        // Only the first character of uplo is compared; an empty string makes Substring throw.
        uplo = uplo.Substring(0, 1);
        info = 0;
        if (!meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065)) && !meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301057)))
        {
            info = 1;
        }
        else if (n < 0)
        {
            info = 2;
        }
        else if (lda < System.Math.Max(1, n))
        {
            info = 5;
        }
        else if (incx == 0)
        {
            info = 7;
        }
        else if (incy == 0)
        {
            info = 10;
        }
        // Only the first failing check sets info, and that code is what gets reported.
        if (info != 0)
        {
            logger.Report(ResourceStrings.Lookup(1472299016), info);
            return;
        }
        // When n = 0, or when alpha = 0 and beta = 1, y would not change, so nothing is touched.
        if (n == 0 || alpha == 0d && beta == 1d)
        {
            return;
        }
        if (incx > 0)
        {
            kx = 1;
        }
        else
        {
            // A negative stride puts the first element at the far end. For n = 3 and incx = -2, kx
            // = 5, so x is read at 1-based positions 5, 3 and 1.
            kx = 1 - (n - 1) * incx;
        }
        if (incy > 0)
        {
            ky = 1;
        }
        else
        {
            ky = 1 - (n - 1) * incy;
        }
        if (beta != 1d)
        {
            if (incy == 1)
            {
                // When beta = 0 the code stores zeros rather than multiplying, so any NaN or
                // infinity already in y does not survive.
                if (beta == 0d)
                {
                    i = 1;
                    for (; i <= n; i++)
                    {
                        y[i + yShift] = 0d;
                    }
                }
                else
                {
                    i = 1;
                    for (; i <= n; i++)
                    {
                        y[i + yShift] *= beta;
                    }
                }
            }
            else
            {
                iy = ky;
                if (beta == 0d)
                {
                    i = 1;
                    for (; i <= n; i++)
                    {
                        y[iy + yShift] = 0d;
                        iy += incy;
                    }
                }
                else
                {
                    i = 1;
                    for (; i <= n; i++)
                    {
                        y[iy + yShift] *= beta;
                        iy += incy;
                    }
                }
            }
        }
        // After the scaling, alpha = 0 leaves y = beta*y, so the matrix is never read.
        if (alpha == 0d)
        {
            return;
        }
        // This branch reads rows 1..j of each column j, which covers the diagonal and the part
        // above it.
        if (meshData.SameLetter(uplo, ResourceStrings.Lookup(1472301065)))
        {
            if (incx == 1 && incy == 1)
            {
                j = 1;
                for (; j <= n; j++)
                {
                    // Each stored off-diagonal a(i,j) is used twice: temp1 adds its share to y(i),
                    // and temp2 sums a(i,j)*x(i) for y(j), standing in for the mirrored a(j,i).
                    temp1 = alpha * x[j + xShift];
                    temp2 = 0d;
                    colBase = j * lda + aShift;
                    i = 1;
                    for (; i <= j - 1; i++)
                    {
                        y[i + yShift] += temp1 * a[i + colBase];
                        temp2 += a[i + colBase] * x[i + xShift];
                    }
                    y[j + yShift] += temp1 * a[j + j * lda + aShift] + alpha * temp2;
                }
                return;
            }
            jx = kx;
            jy = ky;
            j = 1;
            for (; j <= n; j++)
            {
                temp1 = alpha * x[jx + xShift];
                temp2 = 0d;
                // ix and iy restart at the first element for each column, because rows 1..j-1 are
                // visited from the top.
                ix = kx;
                iy = ky;
                colBase = j * lda + aShift;
                i = 1;
                for (; i <= j - 1; i++)
                {
                    y[iy + yShift] += temp1 * a[i + colBase];
                    temp2 += a[i + colBase] * x[ix + xShift];
                    ix += incx;
                    iy += incy;
                }
                y[jy + yShift] += temp1 * a[j + j * lda + aShift] + alpha * temp2;
                jx += incx;
                jy += incy;
            }
            return;
        }
        // The remaining branch reads rows j..n of each column j, which covers the diagonal and the
        // part below it.
        if (incx == 1 && incy == 1)
        {
            j = 1;
            for (; j <= n; j++)
            {
                temp1 = alpha * x[j + xShift];
                temp2 = 0d;
                y[j + yShift] += temp1 * a[j + j * lda + aShift];
                colBase = j * lda + aShift;
                i = j + 1;
                for (; i <= n; i++)
                {
                    y[i + yShift] += temp1 * a[i + colBase];
                    temp2 += a[i + colBase] * x[i + xShift];
                }
                y[j + yShift] += alpha * temp2;
            }
            return;
        }
        jx = kx;
        jy = ky;
        j = 1;
        for (; j <= n; j++)
        {
            temp1 = alpha * x[jx + xShift];
            temp2 = 0d;
            y[jy + yShift] += temp1 * a[j + j * lda + aShift];
            // Here ix and iy start at column j's own position and advance before each use, so the
            // first row read is j+1.
            ix = jx;
            iy = jy;
            colBase = j * lda + aShift;
            i = j + 1;
            for (; i <= n; i++)
            {
                ix += incx;
                iy += incy;
                y[iy + yShift] += temp1 * a[i + colBase];
                temp2 += a[i + colBase] * x[ix + xShift];
            }
            y[jy + yShift] += alpha * temp2;
            jx += incx;
            jy += incy;
        }
    }
}

/*
 * Adds alpha times the outer product of vectors x and y into a column-major matrix a in place, and
 * walks both vectors with any nonzero stride. Bad sizes or strides are reported through the shared
 * ErrorLogger with a code, and a is left unchanged.
 */
using System;
using devDept.Meshing;

internal sealed class BlockKernel {

    private ErrorLogger logger;

    public BlockKernel(ErrorLogger logger) {
        this.logger = logger;
    }

    public BlockKernel() {
        ErrorLogger newLogger = new ErrorLogger();
        logger = newLogger;
    }

    /// <summary>
    /// For 1 ≤ i ≤ rows and 1 ≤ j ≤ cols, each a[i,j] gains alpha·x_i·y_j. Columns whose y entry is
    /// zero are skipped, and a, with leading dimension lda, is updated one column at a time.
    /// </summary>
    public void AddScaledProduct(int rows, int cols, double alpha, double[] x, int xOffset, int incX, double[] y, int yOffset, int incY, ref double[] a, int aOffset, int
        lda) {
        int row, col, jy, info, ix;
        double temp;
        temp = 0;
        row = 0;
        info = 0;
        ix = 0;
        col = 0;
        jy = 0;
        int aIndex, yBase, kx = 0;
        aIndex = 0;
        int xBase = -1 + xOffset;
        yBase = -1 + yOffset;
        // All indexing below is 1-based. The bases are shifted back by one, and aBase also by one
        // column, so column col starts at col*lda+aBase; with aOffset 0 and lda 4, row 1 of column
        // 1 is a[1+4-5] = a[0].
        int aBase = -1 + aOffset - lda;
        info = 0;
        if (rows < 0) {
            info = 1;
        }
        else if (cols < 0) {
            info = 2;
        }
        else if (incX == 0) {
            info = 5;
        }
        else if (incY == 0) {
            info = 7;
        }
        else if (lda < Math.Max(1, rows)) {
            info = 9;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472301864), info);
            return;
        }
        if (rows == 0 || cols == 0 || alpha == 0) {
            return;
        }
        if (incY > 0) {
            jy = 1;
        }
        else {
            // A negative stride starts from the far end of y: cols 3 and incY −2 give jy 5, then
            // 3, then 1.
            jy = 1 - (cols - 1) * incY;
        }
        if (incX == 1) {
            col = 1;
            for (; col <= cols; col += 1) {
                if (y[jy + yBase] != 0) {
                    temp = alpha * y[jy + yBase];
                    aIndex = col * lda + aBase;
                    row = 1;
                    for (; row <= rows; row += 1) {
                        a[row + aIndex] = a[row + aIndex] + x[row + xBase] * temp;
                    }
                }
                jy = jy + incY;
            }
        }
        else {
            if (incX > 0) {
                kx = 1;
            }
            else {
                kx = 1 - (rows - 1) * incX;
            }
            col = 1;
            for (; col <= cols; col += 1) {
                if (y[jy + yBase] != 0) {
                    temp = alpha * y[jy + yBase];
                    ix = kx;
                    aIndex = col * lda + aBase;
                    row = 1;
                    for (; row <= rows; row += 1) {
                        a[row + aIndex] = a[row + aIndex] + x[ix + xBase] * temp;
                        ix = ix + incX;
                    }
                }
                jy = jy + incY;
            }
        }
    }

}

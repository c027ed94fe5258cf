/*
 * For each index i, computes a rotation (c, s) and a value r from the pair f = x_i and g = y_i. It
 * writes r into x, s into y and c into c, stepping each array by its own stride.
 */
using System;

internal sealed class EdgeData
{
    public EdgeData()
    {
    }

    public void ApplyGivensRotation(int n, ref double[] x, int offsetX, int incx, ref double[] y, int offsetY, int incy, ref double[] c, int offsetC, int incc)
    {
        int ic = 0;
        int iy = 0;
        int ix = 0;
        double t = 0d;
        double f = 0d;
        double g = 0d;
        double tt = 0d;
        int xBase = -1 + offsetX;
        int yBase = -1 + offsetY;
        int cBase = -1 + offsetC;
        ix = 1;
        iy = 1;
        ic = 1;
        for (int i = 1; i <= n; i++)
        {
            f = x[ix + xBase];
            g = y[iy + yBase];
            if (g == 0d)
            {
                c[ic + cBase] = 1d;
            }
            else if (f == 0d)
            {
                c[ic + cBase] = 0d;
                y[iy + yBase] = 1d;
                x[ix + xBase] = g;
            }
            else if (Math.Abs(f) > Math.Abs(g))
            {
                t = g / f;
                tt = Math.Sqrt(1d + t * t);
                c[ic + cBase] = 1d / tt;
                y[iy + yBase] = t * c[ic + cBase];
                x[ix + xBase] = f * tt;
            }
            else
            {
                t = f / g;
                tt = Math.Sqrt(1d + t * t);
                y[iy + yBase] = 1d / tt;
                c[ic + cBase] = t * y[iy + yBase];
                x[ix + xBase] = g * tt;
            }
            ic += incc;
            iy += incy;
            ix += incx;
        }
    }
}

/*
 * Returns sqrt(a² + b²) without squaring either input directly, by factoring out the larger
 * magnitude.
 */
using System;
using devDept.Meshing;

internal sealed class HypotenuseCalculator
{
    public HypotenuseCalculator()
    {
    }

    public double Hypot(double a, double b)
    {
        double result = 0, larger = 0, absB = 0, smaller = 0, absA;

        absA = Math.Abs(a);
        absB = Math.Abs(b);
        larger = Math.Max(absA, absB);
        smaller = Math.Min(absA, absB);

        // Also covers a = b = 0, where the ratio below would be 0 / 0.
        if (smaller == 0.0)
        {
            result = larger;
        }
        else
        {
            result = larger * Math.Sqrt(1.0 + Math.Pow(smaller / larger, 2));
        }

        return result;
    }
}

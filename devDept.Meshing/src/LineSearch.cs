// Own code written for the missing line search of SmoothingEngine: first the step is halved (at
// most the given number of times) until the residual drops, then a golden-section search inside
// [lower, upper] refines it. The residual at a step comes from SearchContext.Residual.

namespace devDept.Meshing
{
    internal static class LineSearch
    {
        public static void Bracket(ref double lower, ref double step, ref double upper, Minimizer.ElementContext context, uint iterations, ref double residual)
        {
            var search = context as SmoothingEngine.SearchContext;
            if (search == null)
            {
                return;
            }
            double start = residual;
            for (uint k = 0; k < iterations; k++)
            {
                double value = search.Residual(step);
                if (value < start)
                {
                    residual = value;
                    upper = System.Math.Min(upper, 2.0 * step);
                    return;
                }
                upper = step;
                step *= 0.5;
            }
        }

        public static void Refine(ref double lower, ref double step, ref double upper, SmoothingEngine.SearchContext context, double absoluteTolerance, double relativeTolerance, ref double residual)
        {
            const double ratio = 0.6180339887498949;
            double a = lower, b = upper;
            for (int k = 0; k < 64 && b - a > absoluteTolerance + relativeTolerance * System.Math.Abs(b); k++)
            {
                double c = b - ratio * (b - a), d = a + ratio * (b - a);
                if (context.Residual(c) < context.Residual(d)) b = d; else a = c;
            }
            double best = 0.5 * (a + b);
            double value = context.Residual(best);
            if (value < residual)
            {
                step = best;
                residual = value;
            }
        }
    }
}

/*
 * Computes a plane rotation (cosine, sine) and a scalar result from alpha, beta and the dot
 * product of two vectors. Mode 1 and mode 2 use different formulas, and any other mode leaves all
 * three outputs unchanged. Each mode first handles the cases where alpha is zero or where beta,
 * the dot product or alpha is negligible against an epsilon queried from the evaluator. Only then
 * does it solve a scaled quadratic. Values are divided by the largest magnitude before squaring,
 * so intermediate squares stay in range.
 */
using System;
internal sealed class RotationSolver2
{
	private DoubleStack dotProducts;
	private Evaluator2 evaluator;
	public RotationSolver2(DoubleStack stack, Evaluator2 parameterEvaluator)
	{
		dotProducts = stack;
		evaluator = parameterEvaluator;
	}
	public RotationSolver2()
	{
        DoubleStack stack = new DoubleStack();
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 parameterEvaluator = new Evaluator2(meshData, setup);
		dotProducts = stack;
		evaluator = parameterEvaluator;
	}
    public void ComputeGivens(int mode, int count, double[] vectorA, int offsetA, double alpha, double[] vectorB, int offsetB, double beta, ref double result, ref double cosine, ref double sine)
	{
        double ratio;
        double scale;
        double absAlpha;
		double normalizedDot;
        double half;
        double other;
        double normalizedBeta;
        double root;
        double secondComponent;
        double epsilon;
        double firstComponent;
		double absBeta;
        double absDot = 0.00000;
		absAlpha = 0.00000;
		absBeta = 0.00000;
        double dot = 0.00000;
		half = 0.00000;
		secondComponent = 0.00000;
		epsilon = 0.00000;
        double bound = 0.00000;
        scale = 0.00000;
		other = 0.00000;
		firstComponent = 0.00000;
		root = 0.00000;
		ratio = 0.00000;
		normalizedDot = 0.00000;
		normalizedBeta = 0.00000;
		// epsilon sets the threshold below which a magnitude counts as negligible relative to
		// another.
		epsilon = evaluator.QueryParameter(ResourceStrings.Lookup(1472301140));
		// The dot product covers count entries of each vector, with stride 1 from the given
		// offsets.
		dot = dotProducts.DotProduct(count, vectorA, offsetA, 1, vectorB, offsetB, 1);
		absDot = Math.Abs(dot);
		absBeta = Math.Abs(beta);
		absAlpha = Math.Abs(alpha);
		if (mode == 1)
		{
			if (alpha == 0.0)
			{
				scale = Math.Max(absBeta, absDot);
				if (scale == 0.0)
				{
					cosine = 0.0;
					sine = 1.0;
					result = 0.0;
					return;
				}
				// Example: beta 3 and dot 4 give scale 4, then (1, 0.75), then ratio 1.25. The
				// results are cosine 0.8, sine 0.6 and result 5, which is the length of (dot,
				// beta).
				cosine = dot / scale;
				sine = beta / scale;
				ratio = Math.Sqrt(cosine * cosine + sine * sine);
				cosine /= ratio;
				sine /= ratio;
				result = scale * ratio;
				return;
			}
			else
			{
				// Negligible beta: the rotation is the identity, and result is the length of
				// (alpha, dot) computed with scaling. Example: alpha 3 and dot 4 give ratio 4 and
				// result 4 × 1.25 = 5.
				if (absBeta <= epsilon * absAlpha)
				{
					cosine = 1.0;
					sine = 0.0;
					ratio = Math.Max(absAlpha, absDot);
					scale = absAlpha / ratio;
					other = absDot / ratio;
					result = ratio * Math.Sqrt(scale * scale + other * other);
					return;
				}
				// Negligible dot: the rotation picks whichever of alpha or beta is larger in
				// magnitude, and result is that larger magnitude.
				if (absDot <= epsilon * absAlpha)
				{
					scale = absBeta;
					other = absAlpha;
					if (scale <= other)
					{
						cosine = 1.0;
						sine = 0.0;
						result = other;
						return;
					}
					cosine = 0.0;
					sine = 1.0;
					result = scale;
					return;
				}
				else
				{
					// Alpha negligible against dot or beta. Example: beta 3 and dot 4 give ratio
					// 0.75, a temporary cosine of 1.25, result 5, sine 0.6 and cosine 0.8, with
					// signs taken from dot and beta.
					if (absAlpha <= epsilon * absDot || absAlpha <= epsilon * absBeta)
					{
						scale = absBeta;
						other = absDot;
						if (scale <= other)
						{
							ratio = scale / other;
							cosine = Math.Sqrt(1.0 + ratio * ratio);
							result = other * cosine;
                            sine = beta / other / cosine;
							cosine = StringHelpers.CopySignDouble(1.0, dot) / cosine;
							return;
						}
						ratio = other / scale;
						sine = Math.Sqrt(1.0 + ratio * ratio);
						result = scale * sine;
						cosine = dot / scale / sine;
						sine = StringHelpers.CopySignDouble(1.0, beta) / sine;
						return;
					}
					// General case in coordinates scaled by |alpha|. root is the positive solution
					// of r² + 2·half·r − nd² = 0.
					normalizedDot = dot / absAlpha;
					normalizedBeta = beta / absAlpha;
                    half = (1.00 - normalizedDot * normalizedDot - normalizedBeta * normalizedBeta) * 0.500;
					sine = normalizedDot * normalizedDot;
					if (half > 0.0)
					{
                        // This is the same root as the other branch, rewritten to avoid
                        // subtracting nearly equal numbers when half is positive. Example: nd 0.6
                        // and nb 0 give half 0.32 and root 0.36/(0.32 + 0.68) = 0.36. Then result
                        // is sqrt(1.36)·|alpha|, cosine −1 and sine 0.
                        root = sine / (half + Math.Sqrt(half * half + sine));
					}
					else
					{
						root = Math.Sqrt(half * half + sine) - half;
					}
					firstComponent = -normalizedDot / root;
					secondComponent = -normalizedBeta / (1.0 + root);
                    ratio = Math.Sqrt(firstComponent * firstComponent + secondComponent * secondComponent);
                    cosine = firstComponent / ratio;
                    sine = secondComponent / ratio;
                    result = Math.Sqrt(root + 1.0) * absAlpha;
					return;
				}
			}
		}
		else if (mode == 2)
		{
			// With alpha zero, result is 0, and the rotation is the normalised (−beta, dot), or
			// (1, 0) when both are zero.
			if (alpha == 0.0)
			{
				result = 0.0;
				if (Math.Max(absBeta, absDot) == 0.0)
				{
					firstComponent = 1.0;
					secondComponent = 0.0;
				}
				else
				{
					firstComponent = -beta;
					secondComponent = dot;
				}
				scale = Math.Max(Math.Abs(firstComponent), Math.Abs(secondComponent));
				cosine = firstComponent / scale;
				sine = secondComponent / scale;
				ratio = Math.Sqrt(cosine * cosine + sine * sine);
				cosine /= ratio;
				sine /= ratio;
				return;
			}
			// Negligible beta in mode 2 gives the rotation (0, 1) and result |beta|.
			if (absBeta <= epsilon * absAlpha)
			{
				cosine = 0.0;
				sine = 1.0;
				result = absBeta;
				return;
			}
			// Negligible dot: the rotation and result go to the smaller of |alpha| and |beta|, the
			// opposite choice to mode 1.
			if (absDot <= epsilon * absAlpha)
			{
				scale = absBeta;
				other = absAlpha;
				if (scale <= other)
				{
					cosine = 0.0;
					sine = 1.0;
					result = scale;
					return;
				}
				cosine = 1.0;
				sine = 0.0;
				result = other;
				return;
			}
			else
			{
				if (absAlpha <= epsilon * absDot || absAlpha <= epsilon * absBeta)
				{
					scale = absBeta;
					other = absDot;
					if (scale <= other)
					{
						ratio = scale / other;
						sine = Math.Sqrt(1.0 + ratio * ratio);
						result = absAlpha * (ratio / sine);
						cosine = -(beta / other) / sine;
						sine = StringHelpers.CopySignDouble(1.0, dot) / sine;
						return;
					}
					ratio = other / scale;
					cosine = Math.Sqrt(1.0 + ratio * ratio);
					result = absAlpha / cosine;
					sine = dot / scale / cosine;
					cosine = -StringHelpers.CopySignDouble(1.0, beta) / cosine;
					return;
				}
				// The sign test picks the branch whose root formula avoids cancellation. Both
				// branches add a small term, 4·epsilon²·bound, under the square root of result.
				normalizedDot = dot / absAlpha;
				normalizedBeta = beta / absAlpha;
                bound = Math.Max(1.00 + normalizedDot * normalizedDot + Math.Abs(normalizedDot * normalizedBeta), Math.Abs(normalizedDot * normalizedBeta) + normalizedBeta * normalizedBeta);
				if (1.0 + 2.0 * (normalizedDot - normalizedBeta) * (normalizedDot + normalizedBeta) >= 0.0)
				{
                    half = (normalizedDot * normalizedDot + normalizedBeta * normalizedBeta + 1.00) * 0.500;
					sine = normalizedBeta * normalizedBeta;
					root = sine / (half + Math.Sqrt(Math.Abs(half * half - sine)));
					firstComponent = normalizedDot / (1.0 - root);
					secondComponent = -normalizedBeta / root;
					result = Math.Sqrt(root + 4.0 * epsilon * epsilon * bound) * absAlpha;
				}
				else
				{
                    half = (normalizedBeta * normalizedBeta + normalizedDot * normalizedDot - 1.00) * 0.500;
					sine = normalizedDot * normalizedDot;
					if (half >= 0.0)
					{
                        root = -sine / (half + Math.Sqrt(half * half + sine));
					}
					else
					{
						root = half - Math.Sqrt(half * half + sine);
					}
					firstComponent = -normalizedDot / root;
					secondComponent = -normalizedBeta / (1.0 + root);
                    result = Math.Sqrt(1.00 + root + 4.000 * epsilon * epsilon * bound) * absAlpha;
				}
                ratio = Math.Sqrt(firstComponent * firstComponent + secondComponent * secondComponent);
                cosine = firstComponent / ratio;
                sine = secondComponent / ratio;
				return;
			}
		}
    }
}

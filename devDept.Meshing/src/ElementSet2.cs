/*
 * Computes the Euclidean length of a strided vector, rescaling as it goes so that very large or
 * very tiny entries are never squared directly.
 */
using System;

internal sealed class ElementSet2
{
	public ElementSet2()
	{
	}
	public double ScaledNorm(int count, double[] values, int offset, int stride)
	{
		int index = 0;
		double scale, sumSquares;
		double absValue = 0;
		double result = 0;
		scale = 0;
		sumSquares = 0;

		int shift = -1 + offset;

		if ((count < 1) || (stride < 1))
		{
			result = 0.0;
		}
		else if (count == 1)
		{
			result = Math.Abs(values[1 + shift]);
		}
		else
		{
			scale = 0.0;
			sumSquares = 1.0;

			index = 1;
			while (stride >= 0 ? index <= 1 + (count - 1) * stride : index >= 1 + (count - 1) * stride)
			{
				if (values[index + shift] != 0.0)
				{
					absValue = Math.Abs(values[index + shift]);

					// scale holds the largest magnitude so far and sumSquares holds the sum of
					// squares divided by scale squared; e.g. entries 3 then 4 give sumSquares 1
					// with scale 3, then 1 + (3/4)^2 = 1.5625 with scale 4, so the result is 4 *
					// 1.25 = 5.
					if (scale < absValue)
					{
						sumSquares = 1 + sumSquares * Math.Pow(scale / absValue, 2);
						scale = absValue;
					}
					else
					{
						sumSquares = sumSquares + Math.Pow(absValue / scale, 2);
					}
				}
				index = index + stride;
			}

			result = scale * Math.Sqrt(sumSquares);
		}

		return result;
	}
}

/*
 * Estimates a norm by reverse communication. Step hands vector back to the caller with action 1 or
 * 2 and, on the next call, resumes from the phase saved in the instance fields. When action comes
 * back 0, the result is in estimate and the matching vector is in work. Because progress lives in
 * the fields, one instance serves one estimation at a time, and a call with action 0 always
 * restarts it.
 */
using System;

internal sealed class MinimaxApproximator
{
	ColumnSearch columnSearch;
	NormCalculator normCalculator;
	ArrayMath arrayMath;
	/// <summary>
	/// state picks where the next Step resumes, maxIndex and lastIndex are 1-based positions of the
	/// largest-magnitude entry in successive passes, and iteration caps the unit-vector rounds.
	/// </summary>
	int index, iteration, maxIndex, lastIndex, state;
	double altSign, previousEstimate, candidate;

	public MinimaxApproximator(ColumnSearch columnSearch, NormCalculator normCalculator, ArrayMath arrayMath)
	{
		this.columnSearch = columnSearch;
		this.normCalculator = normCalculator;
		this.arrayMath = arrayMath;
	}
	public MinimaxApproximator()
	{
		ColumnSearch search = new ColumnSearch();
		NormCalculator norm = new NormCalculator();
		ArrayMath math = new ArrayMath();

		this.columnSearch = search;
		this.normCalculator = norm;
		this.arrayMath = math;
	}
	public void Step(int size, ref double[] work, int workOffset, ref double[] vector, int vectorOffset, ref int[] signs, int signsOffset, ref double estimate, ref int action)
	{
		// Action 0 restarts from any state: every entry of vector becomes 1/size, and state 1 runs
		// next.
		if (action == 0)
		{
			index = 1;
			while (index <= size)
			{
				vector[index + vectorOffset - 1] = 1.0 / Convert.ToDouble(size);
				++index;
			}

			action = 1;

			state = 1;
			return;
		}

		switch (state)
		{
			case 2:
				maxIndex = columnSearch.IndexOfMaxAbs(size, vector, vectorOffset, 1);
				iteration = 2;

				SetUnitVector(size, vector, vectorOffset);
				action = 1;
				state = 3;
				return;

			case 3:
				arrayMath.CopyVector(size, vector, vectorOffset, 1, ref work, workOffset, 1);
				previousEstimate = estimate;
				estimate = normCalculator.aqm(size, work, workOffset, 1);

				bool signChanged = false;
				index = 1;
				int sign;

				while (index <= size)
				{
					sign = (int)Math.Round(StringHelpers.CopySignDouble(1.0, vector[index + vectorOffset - 1]));

					if (sign != signs[index + signsOffset - 1])
					{
						signChanged = true;
						break;
					}
					++index;
				}

				// Refinement stops when no recorded sign changed or the estimate did not grow;
				// otherwise the new signs are stored and the caller is asked for action 2.
				if (!signChanged || estimate <= previousEstimate)
				{
					SetAlternatingVector(size, vector, vectorOffset);
					action = 1;
					state = 5;
					return;
				}

				StoreSigns(size, vector, vectorOffset, signs, signsOffset);
				action = 2;
				state = 4;
				return;

			case 4:
				lastIndex = maxIndex;
				maxIndex = columnSearch.IndexOfMaxAbs(size, vector, vectorOffset, 1);
				// Another unit-vector round runs only while the entry at the previous peak differs
				// from the new peak magnitude, and only until iteration reaches 5.
				if ((vector[lastIndex + vectorOffset - 1] != Math.Abs(vector[maxIndex + vectorOffset - 1])) && (iteration < 5))
				{
					++iteration;
					SetUnitVector(size, vector, vectorOffset);
					action = 1;
					state = 3;
					return;
				}

				SetAlternatingVector(size, vector, vectorOffset);
				action = 1;
				state = 5;
				return;

			case 5:
				// The alternative estimate is 2 * aqm(vector) / (3 * size); e.g. size 3 and aqm 6
				// give 1.33, which is kept, with vector copied to work, only if it beats the
				// current estimate.
				candidate = 2.0 * (normCalculator.aqm(size, vector, vectorOffset, 1) / Convert.ToDouble(3 * size));
				if (candidate > estimate)
				{
					arrayMath.CopyVector(size, vector, vectorOffset, 1, ref work, workOffset, 1);
					estimate = candidate;
				}

				action = 0;
				return;

			default:
				// A single entry needs no iterations: the estimate is its absolute value, and
				// state is left as it was.
				if (size == 1)
				{
					work[1 + workOffset - 1] = vector[1 + vectorOffset - 1];
					estimate = Math.Abs(work[1 + workOffset - 1]);
					action = 0;
					return;
				}

				estimate = normCalculator.aqm(size, vector, vectorOffset, 1);
				StoreSigns(size, vector, vectorOffset, signs, signsOffset);

				action = 2;
				state = 2;
				return;
		}
	}
	private void StoreSigns(int size, double[] vector, int vectorOffset, int[] signs, int signsOffset)
	{
		index = 1;
		while (index <= size)
		{
			vector[index + vectorOffset - 1] = StringHelpers.CopySignDouble(1.0, vector[index + vectorOffset - 1]);
			signs[index + signsOffset - 1] = (int)Math.Round(vector[index + vectorOffset - 1]);
			++index;
		}
	}
	private void SetUnitVector(int size, double[] vector, int vectorOffset)
	{
		index = 1;
		while (index <= size)
		{
			vector[index + vectorOffset - 1] = 0.0;
			++index;
		}

		vector[maxIndex + vectorOffset - 1] = 1.0;
	}
	/// <summary>
	/// Entries alternate in sign and grow linearly from 1 to 2; e.g. size 3 gives 1, -1.5, 2. Size
	/// 1 completes in the default branch without reaching this.
	/// </summary>
	private void SetAlternatingVector(int size, double[] vector, int vectorOffset)
	{
		altSign = 1.0;
		index = 1;
		while (index <= size)
		{
			vector[index + vectorOffset - 1] = altSign * (1.0 + Convert.ToDouble(index - 1) / Convert.ToDouble(size - 1));
			altSign = -altSign;
			++index;
		}
	}
}

/*
 * For each of up to min(n-kl, k) columns of the column-major array al, moves the column with the
 * largest norm estimate in u into place. It then builds a reflector from row kl+i down and applies
 * it to the columns to the right. Finally it downdates their estimates, recomputing them when too
 * much has cancelled. ip follows the swaps, c keeps the last exactly computed norms and d receives
 * the reflector scalars.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Meshing;
using static System.Math;

internal sealed class FactorUpdater
{
	private BandFactorizer bandFactorizer;
	private MatrixView matrixView;
	private LevelCounter levelCounter;
	private ColumnSearch columnSearch;
	private Evaluator2 evaluator;
	private ElementSet2 elementSet;
	public FactorUpdater(BandFactorizer BLAS1, MatrixView BLAS1U, LevelCounter BLAS1C, ColumnSearch BLAS1Z, Evaluator2 FortranF77Intrinsics, ElementSet2 BlasUtil)
	{
		bandFactorizer = BLAS1;
		matrixView = BLAS1U;
		levelCounter = BLAS1C;
		columnSearch = BLAS1Z;
		evaluator = FortranF77Intrinsics;
		elementSet = BlasUtil;
	}
	public FactorUpdater()
	{
		MeshData meshData = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		Workspace workspace = new Workspace();
		ElementSet2 set;
		Evaluator2 eval;
		HypotenuseCalculator hypot = new HypotenuseCalculator();
		set = new ElementSet2();
		Configuration config = new Configuration();
		LevelCounter counter = new LevelCounter();
		ColumnSearch search = new ColumnSearch();
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		BlockKernel kernel = new BlockKernel(logger);
		BandFactorizer factorizer = new BandFactorizer(blockWorkspace, kernel, meshData);
		BlockCopier copier = new BlockCopier(workspace);
		BlockAdder adder = new BlockAdder(workspace);
		BlockScaler scaler = new BlockScaler(workspace);
		CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
		eval = new Evaluator2(meshData, setup);
		MatrixView view = new MatrixView(eval, hypot, set, config);
		bandFactorizer = factorizer;
		matrixView = view;
		levelCounter = counter;
		columnSearch = search;
		evaluator = eval;
		elementSet = set;
	}
	public void UpdateFactors(int n, int k, int kl, ref double[] al, int ll, int jj, ref int[] ip, int ipoff, ref double[] d, int ipu, ref double[] u, int d2, ref double[] c, int d2v, ref double[] d3, int d3v)
	{
		/* Local variables */
		int jcur;
		int i, j, klm;
		int lineraIndexIntoU;
		double mult = 0;

		// al is read 1-based with leading dimension jj. With ll 0 and jj 10, row 3 of column 2
		// lands at 3 + 20 - 1 - 10 = 12.
		int alOff = -1 - jj + ll;
		int ipOff = -1 + ipoff;
		int dOff = -1 + ipu;
		int uOff = -1 + d2;
		int cOff = -1 + d2v;
		int d3Off = -1 + d3v;
		// Column i's reflector starts at row kl+i, so at most n-kl columns fit; with kl at n or
		// more the loop does nothing.
		int kmax = Math.Min(n - kl, k);
		double damageTolerance = Math.Sqrt(evaluator.QueryParameter(ResourceStrings.Lookup(1472301140)));

		for (i = 1; i <= kmax; i++)
		{
			jcur = kl + i;
			// The search runs over u from slot i to k, and its 1-based result is shifted back to a
			// column index.
			lineraIndexIntoU = i - 1 + columnSearch.IndexOfMaxAbs(k - i + 1, u, i + uOff, 1);

			// swap column i with the pivot column
			if (lineraIndexIntoU != i)
			{
				levelCounter.SwapVectors(n, ref al, 1 + lineraIndexIntoU * jj + alOff, 1, ref al, 1 + i * jj + alOff, 1);
				klm = ip[lineraIndexIntoU + ipOff];
				ip[lineraIndexIntoU + ipOff] = ip[i + ipOff];
				ip[i + ipOff] = klm;
				// u and c are copied, not swapped: slot i is not read again after this step, so
				// only the pivot slot needs column i's values.
				u[lineraIndexIntoU + uOff] = u[i + uOff];
				c[lineraIndexIntoU + cOff] = c[i + cOff];
			}

			// jcur never exceeds n, since i is at most n-kl; when jcur equals n the reflector has
			// length 1.
			if ((jcur) < n)
			{
				matrixView.GenerateReflector(n - jcur + 1, ref al[jcur + i * jj + alOff], ref al, jcur + 1 + i * jj + alOff, 1, ref d[i + dOff]);
			}
			else
			{
				matrixView.GenerateReflector(1, ref al[n + i * jj + alOff], ref al, n + i * jj + alOff, 1, ref d[i + dOff]);
			}

			if (i < k)
			{
				// ApplyReflector must see 1.0 at the head of column i from row jcur on. The stored value is
				// saved here and put back right after the call.
				mult = al[(jcur) + i * jj + alOff];
				al[jcur + i * jj + alOff] = 1.0;
				bandFactorizer.ApplyReflector(ResourceStrings.Lookup(1472301323), n - jcur + 1, k - i, al, jcur + i * jj + alOff, 1, d[i + dOff], ref al, jcur + (i + 1) * jj + alOff, jj, ref d3, 1 + d3Off);
				al[jcur + i * jj + alOff] = mult;
			}
			for (j = i + 1; j <= k; j++)
			{
				// A zero estimate is left alone, which also keeps the division below away from
				// zero.
				if (u[j + uOff] != 0.0)
				{
					// Removes the part of the estimate that the row jcur entry carries. With u 5
					// and entry 3, mult is 0.64, so a kept estimate becomes 4.
					mult = 1.0 - Math.Pow(Math.Abs(al[jcur + j * jj + alOff]) / u[j + uOff], 2);
					mult = Math.Max(mult, 0.0);

					// When the estimate has shrunk too far against c, it is recomputed from the
					// column below jcur and c is reset to it. In the last row nothing remains, so
					// both become 0.
					if (mult * Math.Pow(u[j + uOff] / c[j + cOff], 2) <= damageTolerance)
					{
						if (jcur < n)
						{
							u[j + uOff] = elementSet.ScaledNorm(n - jcur, al, jcur + 1 + j * jj + alOff, 1);
							c[j + cOff] = u[j + uOff];
						}
						else
						{
							u[j + uOff] = 0.0;
							c[j + cOff] = 0.0;
						}
						continue;
					}
					u[j + uOff] *= Math.Sqrt(mult);
				}
			}
		}
	}
}

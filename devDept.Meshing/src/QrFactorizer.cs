/*
 * Builds, in place, the matrix that the elementary reflectors stored below the diagonal of a
 * (scalars in tau) produce together. Columns after the last reflector start as unit columns. The
 * reflectors are then folded in from the last to the first: the band factorizer applies each one
 * to the columns on its right, and then its own column is rewritten. Argument errors go to the
 * logger instead of being thrown.
 */
using System;
using System.Collections.Generic;

internal sealed class QrFactorizer
{
	private BandFactorizer factorizer;

	private Configuration configuration;

	private ErrorLogger logger;

	public QrFactorizer(BandFactorizer factorizer, Configuration configuration, ErrorLogger logger)
	{
		this.factorizer = factorizer;
		this.configuration = configuration;
		this.logger = logger;
	}

	public QrFactorizer()
	{
		MeshData data = new MeshData();
		ErrorLogger errorLogger = new ErrorLogger();
		Configuration config = new Configuration();
		BlockWorkspace workspace = new BlockWorkspace(data, errorLogger);
		BlockKernel kernel = new BlockKernel(errorLogger);
		BandFactorizer band = new BandFactorizer(workspace, kernel, data);
		factorizer = band;
		configuration = config;
		logger = errorLogger;
	}

	public void ApplyQrFactorization(int rows, int columns, int reflectors, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
	{
		int k = 0;
		int row;
		int aBase;
		int column = 0;
		row = 0;
		int tauBase;
		int columnStart = 0;
		int diagonalStart = 0;
		// Element (i, j) of a, counted from 1, lives at a[i + j*lda + aBase], so (1, 1) maps to
		// aOffset; tau[k + tauBase] is likewise the k-th scalar.
		aBase = -1 - lda + aOffset;
		tauBase = -1 + tauOffset;
		info = 0;
		// A failed check stores the negated position of the bad argument among rows, columns,
		// reflectors, a and lda; only the first failure is kept.
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < 0 || columns > rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > columns)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -5;
		}
		if (info != 0)
		{
			logger.Report(ResourceStrings.Lookup(1472302841), -info);
			return;
		}
		if (columns <= 0)
		{
			return;
		}
		// Columns after the reflectors become unit columns e_j, so with reflectors = 0 the result
		// is the leading columns of the identity.
		column = reflectors + 1;
		while (column <= columns)
		{
			columnStart = column * lda + aBase;
			row = 1;
			while (row <= rows)
			{
				a[row + columnStart] = 0.0;
				row++;
			}
			a[column + column * lda + aBase] = 1.0;
			column++;
		}
		k = reflectors;
		// Going from the last reflector down means each step acts on columns to its right that
		// already hold the product of the later reflectors.
		while (k >= 1)
		{
			if (k < columns)
			{
				a[k + k * lda + aBase] = 1.0;
				factorizer.ApplyReflector(ResourceStrings.Lookup(1472301323), rows - k + 1, columns - k, a, k + k * lda + aBase, 1, tau[k + tauBase], ref a, k + (k + 1) * lda + aBase, lda, ref work, workOffset);
			}
			if (k < rows)
			{
				configuration.ScaleByStride(rows - k, 0.0 - tau[k + tauBase], ref a, k + 1 + k * lda + aBase, 1);
			}
			// Column k becomes reflector k applied to e_k: 1 - tau on the diagonal, -tau times the
			// stored vector below it, zeros above.
			a[k + k * lda + aBase] = 1.0 - tau[k + tauBase];
			diagonalStart = k * lda + aBase;
			row = 1;
			while (row <= k - 1)
			{
				a[row + diagonalStart] = 0.0;
				row++;
			}
			k--;
		}
	}
}

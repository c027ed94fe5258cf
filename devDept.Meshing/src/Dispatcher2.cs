/*
 * Checks the arguments of a triangular solve with several right-hand sides. When the diagonal is
 * not unit, it stops at an exactly zero diagonal entry. Otherwise it solves in place in b through
 * ColumnUpdater.SolveTriangular, on the left with scale 1.
 */
using System;

internal sealed class Dispatcher2
{
	private MeshData meshData;
	private ColumnUpdater columnUpdater;
	private ErrorLogger errorLogger;
	public Dispatcher2(MeshData meshData, ColumnUpdater columnUpdater, ErrorLogger errorLogger)
	{
		this.meshData = meshData;
		this.columnUpdater = columnUpdater;
		this.errorLogger = errorLogger;
	}
	/// <summary>
	/// Creates its own MeshData and ErrorLogger and shares them with the ColumnUpdater it builds.
	/// </summary>
	public Dispatcher2()
	{
		MeshData data = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		ColumnUpdater updater = new ColumnUpdater(data, logger);
		meshData = data;
		columnUpdater = updater;
		errorLogger = logger;
	}
	public void CheckAndDispatch(string uplo, string transpose, string diagonal, int order, int rhsCount, double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb, ref int info)
	{
		bool nonUnit = false;
		// a is 1-based column-major, so element (i, j) sits at a[i + j·lda + aBase] and (1, 1)
		// lands on aOffset.
		int aBase = -1 - lda + aOffset;
		uplo = uplo.Substring(0, 1);
		transpose = transpose.Substring(0, 1);
		diagonal = diagonal.Substring(0, 1);
		info = 0;
		nonUnit = meshData.SameLetter(diagonal, "N");
		// The checks run in order and only the first failure is kept; it is reported to the logger
		// as a positive argument position.
		if (!meshData.SameLetter(uplo, "U") && !meshData.SameLetter(uplo, "L"))
		{
			info = -1;
		}
		else if (!meshData.SameLetter(transpose, "N") && !meshData.SameLetter(transpose, "T") && !meshData.SameLetter(transpose, "C"))
		{
			info = -2;
		}
		else if (!nonUnit && !meshData.SameLetter(diagonal, "U"))
		{
			info = -3;
		}
		else if (order < 0)
		{
			info = -4;
		}
		else if (rhsCount < 0)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, order))
		{
			info = -7;
		}
		else if (ldb < Math.Max(1, order))
		{
			info = -9;
		}
		if (info != 0)
		{
			errorLogger.Report("dtrttp", -info);
			return;
		}
		else if (order == 0)
		{
			return;
		}
		if (nonUnit)
		{
			info = 1;
			while (info <= order)
			{
				// On the first zero diagonal, info stays at that 1-based row (for example 3), and
				// b is left unchanged.
				if (a[info + (info * lda) + aBase] == 0)
				{
					return;
				}
				info = info + 1;
			}
		}
		info = 0;
		columnUpdater.SolveTriangular("L", uplo, transpose, diagonal, order, rhsCount, 1.0, a, aOffset, lda, ref b, bOffset, ldb);
	}
}

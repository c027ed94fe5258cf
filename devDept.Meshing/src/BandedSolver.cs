/*
 * Applies a sequence of elementary reflectors to the matrix c, one call to
 * BandFactorizer.ApplyReflector per reflector. Reflector i is stored in column i of a starting at
 * its diagonal, with its scalar in tau. side chooses whether the reflectors act from the left or
 * the right, and trans chooses the order in which they are applied. Indexing is 1-based: the shift
 * values fold the -1 and the leading dimension into each array offset. Bad arguments leave a and c
 * untouched and set info to minus the position of the first bad argument, which is also reported
 * to the logger.
 */
using System;
using devDept.Meshing;

internal sealed class BandedSolver
{
	private MeshData meshData;
	private BandFactorizer factorizer;
	private ErrorLogger logger;
	public BandedSolver(MeshData data, BandFactorizer bandFactorizer, ErrorLogger errorLogger)
	{
        meshData = data;
        factorizer = bandFactorizer;
        logger = errorLogger;
	}
	public BandedSolver()
	{
        MeshData data = new MeshData();
        ErrorLogger errorLogger = new ErrorLogger();
        BlockWorkspace workspace = new BlockWorkspace(data, errorLogger);
        BlockKernel kernel = new BlockKernel(errorLogger);
        BandFactorizer bandFactorizer = new BandFactorizer(workspace, kernel, data);
        meshData = data;
        factorizer = bandFactorizer;
        logger = errorLogger;
	}
    public void SolveBands(string side, string trans, int rows, int cols, int reflectors, ref double[] a, int offsetA, int lda, double[] tau, int offsetTau, ref double[] c, int offsetC, int ldc, ref double[] work, int offsetWork, ref int info)
	{
        int index;
        bool left = false;
        bool notrans = false;
        index = 0;
        int last;
        int step;
        int shiftA;
        int first = 0;
        last = 0;
        step = 0;
        int rowOffset = 0;
        int columnOffset = 0;
        int rowCount = 0;
        int columnCount = 0;
        int order = 0;
        double saved = 0.00000;
        // With 1-based i and j, element (i, j) of a is at a[i + j*lda + shiftA], which equals
        // offsetA + (i-1) + (j-1)*lda.
        shiftA = -1 - lda + offsetA;
        int shiftTau = -1 + offsetTau;
        int shiftC = -1 - ldc + offsetC;
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        // Only the first letter of side and trans is compared, against letters looked up from
        // resources.
        left = meshData.SameLetter(side, ResourceStrings.Lookup(1472301057));
        notrans = meshData.SameLetter(trans, ResourceStrings.Lookup(1472301081));
        if (left)
		{
			order = rows;
		}
		else
		{
			order = cols;
		}
		// The checks run in argument order, so only the first bad argument is reported. For
		// example, a negative rows with a valid side and trans gives info -3.
		if (!left && !meshData.SameLetter(side, ResourceStrings.Lookup(1472301210)))
		{
			info = -1;
		}
		else if (!notrans && !meshData.SameLetter(trans, ResourceStrings.Lookup(1472301349)))
		{
			info = -2;
		}
		else if (rows < 0)
		{
			info = -3;
		}
		else if (cols < 0)
		{
			info = -4;
		}
		else if (reflectors < 0 || reflectors > order)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, reflectors))
		{
			info = -7;
		}
		else if (ldc < Math.Max(1, rows))
		{
			info = -10;
		}
		if (info != 0)
		{
			logger.Report(ResourceStrings.Lookup(1472302927), -info);
			return;
		}
		// An empty matrix or no reflectors means there is nothing to apply, after validation has
		// passed.
		if (rows == 0 || cols == 0 || reflectors == 0)
		{
			return;
		}
		// Example: reflectors 3 with left and no transpose, or right with transpose, gives the
		// order 1, 2, 3. The other two combinations give 3, 2, 1.
		if (left && notrans || (!left && !notrans))
		{
			first = 1;
			last = reflectors;
			step = 1;
		}
		else
		{
			first = reflectors;
			last = 1;
			step = -1;
		}
		// Applied from the left, each reflector acts on rows index..rows across all cols columns.
		// Applied from the right, it acts on columns index..cols across all rows. Example: rows 5
		// on the left at index 2 gives rowCount 4 starting at row 2.
		if (left)
		{
			columnCount = cols;
			columnOffset = 1;
		}
		else
		{
			rowCount = rows;
			rowOffset = 1;
		}
		index = first;
		while ((step >= 0) ? (index <= last) : (index >= last))
		{
			if (left)
			{
				rowCount = rows - index + 1;
				rowOffset = index;
			}
			else
			{
				columnCount = cols - index + 1;
				columnOffset = index;
			}
			// The diagonal entry is set to 1 so that column index of a serves as the full
			// reflector vector. It is restored afterwards, so the caller's a is unchanged on
			// return.
			saved = a[index + index * lda + shiftA];
			a[index + index * lda + shiftA] = 1.00;
            factorizer.ApplyReflector(side, rowCount, columnCount, a, index + index * lda + shiftA, lda, tau[index + shiftTau], ref c, rowOffset + columnOffset * ldc + shiftC, ldc, ref work, offsetWork);
            a[index + index * lda + shiftA] = saved;
			index += step;
        }
    }
}

/// <summary>
/// Prepares an order×order column-major array so that only the block between rows and columns low+1
/// and high is left to a BandedTableFiller. The array is addressed with 1-based indices through
/// aOffset and lda. Columns high down to low+1 are shifted one column right, and the columns
/// outside low+1..high become unit columns. The inner count×count block, with tau starting at its
/// low-th entry, is then passed to FillRecursiveTable. The first work entry reports the work length
/// that the tuned block size calls for.
/// </summary>
internal sealed class CoefficientBuilder
{
	private BandedTableFiller tableFiller;

	private ErrorLogger errorLogger;

	private AssemblyCache assemblyCache;

	public CoefficientBuilder(BandedTableFiller tableFiller, ErrorLogger errorLogger, AssemblyCache assemblyCache)
	{
		this.tableFiller = tableFiller;
		this.errorLogger = errorLogger;
		this.assemblyCache = assemblyCache;
	}

	public CoefficientBuilder()
	{
		MeshData meshData = new MeshData();
		ArrayMath arrayMath = new ArrayMath();
		ErrorLogger logger = new ErrorLogger();
		Configuration configuration = new Configuration();
		PatchData patchData = new PatchData();
		DofMap dofMap = new DofMap();
		BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, logger);
		ColumnSolver columnSolver = new ColumnSolver(meshData, logger);
		MainSolver mainSolver = new MainSolver(meshData, arrayMath, basisEvaluator, columnSolver);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, logger);
		ColumnSolver2 columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, meshData);
		BlockKernel blockKernel = new BlockKernel(logger);
		QrFactorizer qrFactorizer = new QrFactorizer(new BandFactorizer(blockWorkspace, blockKernel, meshData), configuration, logger);
		AssemblyCache cache = new AssemblyCache(patchData, dofMap);
		BandedTableFiller filler = new BandedTableFiller(mainSolver, columnSolver2, qrFactorizer, logger, cache);
		tableFiller = filler;
		errorLogger = logger;
		assemblyCache = cache;
	}

	public void BuildCoefficients(int order, int low, int high, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int row;
		int column;
		int count;
		int columnBase;
		int aBase;
		bool query = false;
		row = 0;
		int optimalLength;
		int workBase;
		int blockSize;
		int previousBase;
		int tauBase;
		int innerInfo = 0;
		column = 0;
		optimalLength = 0;
		blockSize = 0;
		count = 0;
		columnBase = 0;
		previousBase = 0;
		// aBase makes a[row + column * lda + aBase] address 1-based (row, column), so row 1,
		// column 1 maps to aOffset; tauBase and workBase do the same for the vectors.
		aBase = -1 - lda + aOffset;
		tauBase = -1 + tauOffset;
		workBase = -1 + workOffset;
		info = 0;
		count = high - low;
		// A workLength of -1 asks only for the work size: the arguments are still checked and the
		// first work entry is set, then the method returns.
		query = workLength == -1;
		// Each failed check stores minus the position of the bad argument, and the first failure
		// wins.
		if (order < 0)
		{
			info = -1;
		}
		else if (low < 1 || low > System.Math.Max(1, order))
		{
			info = -2;
		}
		else if (high < System.Math.Min(low, order) || high > order)
		{
			info = -3;
		}
		else if (lda < System.Math.Max(1, order))
		{
			info = -5;
		}
		else if (workLength < System.Math.Max(1, count) && !query)
		{
			info = -8;
		}

		if (info == 0)
		{
			// The tuned block size times max(1, count) is the work length reported back; for
			// example, count 3 and block size 4 give 12.
			blockSize = assemblyCache.GetTuningParameter(1, ResourceStrings.Get(1472301891), ResourceStrings.Get(1472301108), count, count, count, -1);
			optimalLength = System.Math.Max(1, count) * blockSize;
			work[1 + workBase] = optimalLength;
		}

		if (info != 0)
		{
			// Invalid input leaves a, tau and work unchanged; the logger receives the positive
			// argument position.
			errorLogger.ReportError(ResourceStrings.Get(1472301488), -info);
			return;
		}

		if (query)
		{
			return;
		}

		if (order == 0)
		{
			work[1 + workBase] = 1;
			return;
		}

		// Columns run from high downward, so each column copies rows column+1..high from its left
		// neighbour before that neighbour is itself shifted. Example: order 5, low 2, high 4 fills
		// column 4 from column 3, then column 3 from column 2.
		column = high;
		for (; column >= low + 1; column += -1)
		{
			columnBase = column * lda + aBase;
			row = 1;
			for (; row <= column - 1; row++)
			{
				a[row + columnBase] = 0d;
			}

			columnBase = column * lda + aBase;
			previousBase = (column - 1) * lda + aBase;
			row = column + 1;
			for (; row <= high; row++)
			{
				a[row + columnBase] = a[row + previousBase];
			}

			columnBase = column * lda + aBase;
			row = high + 1;
			for (; row <= order; row++)
			{
				a[row + columnBase] = 0d;
			}
		}

		// Columns 1..low, and below them high+1..order, are replaced by unit columns, so the outer
		// part becomes identity.
		column = 1;
		for (; column <= low; column++)
		{
			columnBase = column * lda + aBase;
			row = 1;
			for (; row <= order; row++)
			{
				a[row + columnBase] = 0d;
			}

			a[column + column * lda + aBase] = 1;
		}

		column = high + 1;
		for (; column <= order; column++)
		{
			columnBase = column * lda + aBase;
			row = 1;
			for (; row <= order; row++)
			{
				a[row + columnBase] = 0d;
			}

			a[column + column * lda + aBase] = 1;
		}

		// This is skipped when low equals high. The block starts at (low+1, low+1) and tau at its
		// low-th entry, so low 2 uses tau[tauOffset + 1].
		if (count > 0)
		{
			tableFiller.FillRecursiveTable(count, count, count, ref a, low + 1 + (low + 1) * lda + aBase, lda, tau, low + tauBase, ref work, workOffset, workLength, ref innerInfo);
		}

		// The first work entry is set again because the inner call was given the same work array
		// from workOffset.
		work[1 + workBase] = optimalLength;
	}
}

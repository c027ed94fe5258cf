/// <summary>
/// Rearranges the stored vectors in a by one column, leaves a unit row and column at the outer
/// edge, and passes the (order-1) square part with tau to one of two block routines. The letter in
/// uplo picks the branch. One branch shifts columns left and works on the leading block; the other
/// shifts right and works on the trailing block at (2,2). Arguments are checked first and errors go
/// to logger. lwork = -1 only reports the work size, and work[workOffset] ends up holding that
/// size. The two constructors either take the collaborators or build a private set that shares one
/// MeshData and one ErrorLogger.
/// </summary>
internal sealed class TriangularInverter3 {
	private MeshData meshData;

	private AssemblyCache assemblyCache;

	private BlockwiseSolver blockwiseSolver;

	private BandedTableFiller tableFiller;

	private ErrorLogger logger;

	public TriangularInverter3(MeshData meshData, AssemblyCache assemblyCache, BlockwiseSolver blockwiseSolver, BandedTableFiller tableFiller, ErrorLogger logger) {
		this.meshData = meshData;
		this.assemblyCache = assemblyCache;
		this.blockwiseSolver = blockwiseSolver;
		this.tableFiller = tableFiller;
		this.logger = logger;
	}

	public TriangularInverter3() {
		ErrorLogger newLogger;
		MeshData newMeshData = new MeshData();
		PatchData patchData = new PatchData();
		AssemblyCache newAssemblyCache;
		Configuration configuration;
		MainSolver mainSolver;
		ColumnSolver2 columnSolver2;
		DofMap dofMap = new DofMap();
		ArrayMath arrayMath = new ArrayMath();
		newLogger = new ErrorLogger();
		configuration = new Configuration();
		newAssemblyCache = new AssemblyCache(patchData, dofMap);
		BasisEvaluator basisEvaluator = new BasisEvaluator(newMeshData, newLogger);
		ColumnSolver columnSolver = new ColumnSolver(newMeshData, newLogger);
		mainSolver = new MainSolver(newMeshData, arrayMath, basisEvaluator, columnSolver);
		BlockWorkspace blockWorkspace = new BlockWorkspace(newMeshData, newLogger);
		BandFactorizer2 bandFactorizer2 = new BandFactorizer2(newMeshData, newLogger);
		columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, newMeshData);
		BlockKernel blockKernel = new BlockKernel(newLogger);
		BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, newMeshData);
		ErrorEstimator3 errorEstimator = new ErrorEstimator3(bandFactorizer, configuration, newLogger);
		BlockwiseSolver newBlockwiseSolver = new BlockwiseSolver(mainSolver, columnSolver2, errorEstimator, newLogger, newAssemblyCache);
		QrFactorizer qrFactorizer = new QrFactorizer(bandFactorizer, configuration, newLogger);
		BandedTableFiller newTableFiller = new BandedTableFiller(mainSolver, columnSolver2, qrFactorizer, newLogger, newAssemblyCache);
		meshData = newMeshData;
		assemblyCache = newAssemblyCache;
		blockwiseSolver = newBlockwiseSolver;
		tableFiller = newTableFiller;
		logger = newLogger;
	}

	/// <summary>
	/// a is read as a 1-based column-major matrix through aBase, and work[1 + workBase] is
	/// work[workOffset].
	/// </summary>
	public void Invert(string uplo, int order, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int lwork, ref int info) {
		int row;
		int col;
		int aBase;
		bool upper;
		int colBase;
		int prevBase;
		bool queryOnly = false;
		upper = false;
		row = 0;
		int optimalSize;
		int blockSize;
		int workBase;
		int nextBase;
		int lastBase;
		int innerInfo = 0;
		col = 0;
		optimalSize = 0;
		blockSize = 0;
		colBase = 0;
		nextBase = 0;
		lastBase = 0;
		prevBase = 0;
		aBase = -1 - lda + aOffset;
		workBase = -1 + workOffset;
		// Only the first character of uplo is compared; an empty string makes Substring throw
		// before any check runs.
		uplo = uplo.Substring(0, 1);
		info = 0;
		// lwork = -1 asks only for the work size: the checks still run and the size is written,
		// but a is not changed.
		queryOnly = lwork == -1;
		upper = meshData.MatchesLetter(uplo, ResourceStrings.Lookup(1472301065));
		// The codes are -1 for an unmatched uplo letter, -2 for a negative order, -4 for lda below
		// max(1, order), and -7 for lwork below max(1, order - 1) outside a query. The first
		// failing check wins.
		if (!upper && !meshData.MatchesLetter(uplo, ResourceStrings.Lookup(1472301057))) {
			info = -1;
		} else if (order < 0) {
			info = -2;
		} else if (lda < System.Math.Max(1, order)) {
			info = -4;
		} else if (lwork < System.Math.Max(1, order - 1) && !queryOnly) {
			info = -7;
		}
		if (info == 0) {
			if (upper) {
				blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472302851), ResourceStrings.Lookup(1472301108), order - 1, order - 1, order - 1, -1);
			} else {
				blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472301891), ResourceStrings.Lookup(1472301108), order - 1, order - 1, order - 1, -1);
			}
			// For example, order 65 with a block size of 32 gives 64 * 32 = 2048.
			optimalSize = System.Math.Max(1, order - 1) * blockSize;
			work[1 + workBase] = optimalSize;
		}
		if (info != 0) {
			// The error is reported with the positive code, and the method returns before a is
			// touched.
			logger.Report(ResourceStrings.Lookup(1472302870), -info);
			return;
		}
		if (queryOnly) {
			return;
		}
		if (order == 0) {
			// A zero order needs no work, so a size of 1 is reported.
			work[1 + workBase] = 1;
			return;
		}
		if (upper) {
			// Columns run upward from 1, so column col+1 is read before it is overwritten. Column
			// col takes rows 1 to col-1 from column col+1 and gets 0 in row order.
			col = 1;
			for (; col <= order - 1; col++) {
				colBase = col * lda + aBase;
				nextBase = (col + 1) * lda + aBase;
				row = 1;
				for (; row <= col - 1; row++) {
					a[row + colBase] = a[row + nextBase];
				}
				a[order + col * lda + aBase] = 0;
			}
			lastBase = order * lda + aBase;
			row = 1;
			for (; row <= order - 1; row++) {
				a[row + lastBase] = 0;
			}
			// The last column becomes the unit vector with 1 at (order, order), and SolveBlocks
			// then works on the leading (order-1) square.
			a[order + order * lda + aBase] = 1;
			blockwiseSolver.SolveBlocks(order - 1, order - 1, order - 1, ref a, aOffset, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
		} else {
			// Columns run down from the last one, so column col-1 is read before it is
			// overwritten. Column col gets 0 in row 1 and rows col+1 to order from column col-1.
			col = order;
			for (; col >= 2; col += -1) {
				a[1 + col * lda + aBase] = 0;
				colBase = col * lda + aBase;
				prevBase = (col - 1) * lda + aBase;
				row = col + 1;
				for (; row <= order; row++) {
					a[row + colBase] = a[row + prevBase];
				}
			}
			// Column 1 becomes the unit vector with 1 at (1,1).
			a[1 + lda + aBase] = 1;
			prevBase = lda + aBase;
			row = 2;
			for (; row <= order; row++) {
				a[row + prevBase] = 0;
			}
			// For order 1, the 1 at (1,1) is all that is needed; otherwise the trailing block from
			// (2,2) goes to FillRecursiveTable.
			if (order > 1) {
				tableFiller.FillRecursiveTable(order - 1, order - 1, order - 1, ref a, 2 + 2 * lda + aBase, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
			}
		}
		// work was passed to the block routines, so the optimal size is written again at the end.
		work[1 + workBase] = optimalSize;
	}
}

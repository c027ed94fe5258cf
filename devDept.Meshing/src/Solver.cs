/*
 * Computes a solution X of A·X ≈ B in b, keeping only as many columns of A as pass a ratio test
 * against rcond, and reports that count as rank. Compute first checks arguments and answers
 * workspace queries, then scales A and B into a bounded norm range. It factorizes A with a call
 * that also fills pivots, and grows the rank one column at a time. Finally it solves the leading
 * triangle, permutes the result by pivots and undoes the scaling. Collaborators come from the
 * first constructor or are built as one shared graph by the second.
 */
using System;
using devDept.Meshing;

internal sealed class Solver
{
	private AssemblyCache assemblyCache;
	private Evaluator2 evaluator;
	private qw normEvaluator;
	private ArrayMath arrayMath;
	private pn factorizer;
	private bt rangeAdjuster;
	private RotationSolver2 rotationSolver;
	private Scaler scaler;
	private BoundaryData boundaryData;
	private ConvergenceTest convergenceTest;
	private fc triangularApplier;
	private ColumnUpdater columnUpdater;
	private ij blockApplier;
	private ErrorLogger errorLogger;
	public Solver(AssemblyCache assemblyCache, Evaluator2 evaluator, qw normEvaluator, ArrayMath arrayMath, pn factorizer, bt rangeAdjuster, RotationSolver2 rotationSolver, Scaler scaler, BoundaryData boundaryData, ConvergenceTest convergenceTest, fc triangularApplier, ColumnUpdater columnUpdater, ij blockApplier, ErrorLogger errorLogger)
	{
		this.assemblyCache = assemblyCache;
		this.evaluator = evaluator;
		this.normEvaluator = normEvaluator;
		this.arrayMath = arrayMath;
		this.factorizer = factorizer;
		this.rangeAdjuster = rangeAdjuster;
		this.rotationSolver = rotationSolver;
		this.scaler = scaler;
		this.boundaryData = boundaryData;
		this.convergenceTest = convergenceTest;
		this.triangularApplier = triangularApplier;
		this.columnUpdater = columnUpdater;
		this.blockApplier = blockApplier;
		this.errorLogger = errorLogger;
	}
	/// <summary>
	/// Builds the collaborator graph with one MeshData, one ErrorLogger, one AssemblyCache and one
	/// Evaluator2, each shared by every part that takes it, then stores the ones Compute uses.
	/// </summary>
	public Solver()
	{
		MeshData meshData = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		Workspace workspace = new Workspace();
		ArrayMath math = new ArrayMath();
		ElementSet2 elementSet = new ElementSet2();
		LevelCounter levelCounter = new LevelCounter();
		ColumnSearch columnSearch = new ColumnSearch();
		AssemblyCache cache = new AssemblyCache(new PatchData(), new DofMap());
		Evaluator2 evaluator2 = new Evaluator2(meshData, new CompositeSetup(workspace, new BlockCopier(workspace), new BlockAdder(workspace), new BlockScaler(workspace)));
		qw norms = new qw(new ModelBuilder(), meshData);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		BlockKernel blockKernel = new BlockKernel(logger);
		BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, meshData);
		MatrixView matrixView = new MatrixView(evaluator2, new HypotenuseCalculator(), elementSet, new Configuration());
		BlockUpdater blockUpdater = new BlockUpdater(bandFactorizer, matrixView, logger);
		BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, logger);
		ColumnSolver columnSolver = new ColumnSolver(meshData, logger);
		MainSolver mainSolver = new MainSolver(meshData, math, basisEvaluator, columnSolver);
		BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, logger);
		ColumnSolver2 columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, meshData);
		SymmetricSolver symmetricSolver = new SymmetricSolver(blockUpdater, mainSolver, columnSolver2, logger, cache);
		FactorUpdater factorUpdater = new FactorUpdater(bandFactorizer, matrixView, levelCounter, columnSearch, evaluator2, elementSet);
		QrUpdater qrUpdater = new QrUpdater(basisEvaluator, blockWorkspace, matrixView, levelCounter, columnSearch, evaluator2, elementSet);
		ErrorEstimator2 errorEstimator = new ErrorEstimator2(meshData, bandFactorizer, logger);
		ConvergenceTest test = new ConvergenceTest(meshData, cache, mainSolver, columnSolver2, errorEstimator, logger);
		bt adjuster = new bt();
		DoubleStack doubleStack = new DoubleStack();
		LimitEvaluator limitEvaluator = new LimitEvaluator();
		pn qrFactorizer = new pn(symmetricSolver, factorUpdater, qrUpdater, test, levelCounter, logger, cache, elementSet);
		RotationSolver2 rotations = new RotationSolver2(doubleStack, evaluator2);
		Scaler matrixScaler = new Scaler(meshData, evaluator2, logger);
		BoundaryData boundary = new BoundaryData(meshData);
		ng rowSolver = new ng(meshData, math, basisEvaluator, columnSolver, logger);
		po columnReducer = new po(blockWorkspace, bandFactorizer2, logger, meshData);
		Sweeper sweeper = new Sweeper(limitEvaluator, math, blockWorkspace, blockKernel, meshData);
		qs sweepSolver = new qs(meshData, sweeper, logger);
		fc applier = new fc(meshData, cache, rowSolver, columnReducer, sweepSolver, logger);
		ColumnUpdater updater = new ColumnUpdater(meshData, logger);
		RowSweeper rowSweeper = new RowSweeper(matrixView, sweeper);
		ij blocks = new ij(rowSolver, columnReducer, rowSweeper, logger, cache);
		assemblyCache = cache;
		evaluator = evaluator2;
		normEvaluator = norms;
		arrayMath = math;
		factorizer = qrFactorizer;
		rangeAdjuster = adjuster;
		rotationSolver = rotations;
		scaler = matrixScaler;
		boundaryData = boundary;
		convergenceTest = test;
		triangularApplier = applier;
		columnUpdater = updater;
		blockApplier = blocks;
		errorLogger = logger;
	}
	/// <summary>
	/// a is rows×columns and b holds rhsCount columns of max(rows, columns) rows, both 1-based
	/// column-major from their offsets. On return, the first columns rows of b hold the solution,
	/// rank holds the kept column count, and work[1] holds the optimal work length. A workLength of
	/// −1 only asks for that length.
	/// </summary>
	public void Compute(int rows, int columns, int rhsCount, ref double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb, ref int[] pivots, int pivotOffset, double rcond, ref int rank, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int minSize, index, workBase, column;
		double aNorm, smallNumber, bigNumber, bNorm;
		int aBase, aScaled, bScaled, maxIndex, minIndex, minWork, optimalWork;
		double maxSingular, minSingular;
		int bBase, bColumnBase;
		bool workQuery = false;
		int blockSize = 0;
		int lqtBlock = 0;
		int mlqtBlock = 0;
		int ormlqBlock = 0;
		double maxSingularNext = 0;
		double minSingularNext = 0;
		double cosMin = 0;
		double cosMax = 0;
		double sinMin = 0;
		double sinMax = 0;
		minWork = 0;
		optimalWork = 0;
		// The bases make a[i + j·lda + aBase] address element (i, j), with (1, 1) at aOffset;
		// pivots and work are 1-based the same way.
		aBase = (-1 - lda) + aOffset;
		bBase = (-1 - ldb) + bOffset;
		int pivotBase = -1 + pivotOffset;
		workBase = -1 + workOffset;
		minSize = Math.Min(rows, columns);
		// minIndex and maxIndex start two vectors of up to minSize entries each, placed after the
		// first minSize entries of work; the rank loop keeps its estimate vectors there.
		minIndex = minSize + 1;
		maxIndex = (2 * minSize) + 1;
		info = 0;
		workQuery = (workLength == -1);
		// The checks run in order and only the first failure is kept, reported to the logger as a
		// positive position.
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < 0)
		{
			info = -2;
		}
		else if (rhsCount < 0)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -5;
		}
		else if (ldb < Math.Max(1, Math.Max(rows, columns)))
		{
			info = -7;
		}
		if (info == 0)
		{
			// Example: rows 5, columns 3 and rhsCount 2 give minSize 3 and minWork 3 + max(6, 4,
			// 5) = 9. optimalWork also grows with the largest block size returned by
			// QueryBlockSize.
			if ((minSize == 0) || (rhsCount == 0))
			{
				minWork = 1;
				optimalWork = 1;
			}
			else
			{
				int lqBlock = assemblyCache.QueryBlockSize(1, "dgelq", "", rows, columns, -1, -1);
				lqtBlock = assemblyCache.QueryBlockSize(1, "dgelqt", "", rows, columns, -1, -1);
				mlqtBlock = assemblyCache.QueryBlockSize(1, "dgemlqt", "", rows, columns, rhsCount, -1);
				ormlqBlock = assemblyCache.QueryBlockSize(1, "dormlq", "", rows, columns, rhsCount, -1);
				blockSize = Math.Max(lqBlock, Math.Max(lqtBlock, Math.Max(mlqtBlock, ormlqBlock)));
				minWork = minSize + Math.Max(2 * minSize, Math.Max(columns + 1, minSize + rhsCount));
				optimalWork = Math.Max(minWork, Math.Max(minSize + (2 * columns) + (blockSize * (columns + 1)), (2 * minSize) + (blockSize * rhsCount)));
			}
			// The optimal length is stored before the length check, so a query or a short buffer
			// still reports it.
			work[1 + workBase] = optimalWork;
			if ((workLength < minWork) && !workQuery)
			{
				info = -12;
			}
		}
		if (info != 0)
		{
			errorLogger.Report("dgelqf", -info);
			return;
		}
		else if (workQuery)
		{
			return;
		}
		if ((minSize == 0) || (rhsCount == 0))
		{
			rank = 0;
			return;
		}
		// smallNumber is the ratio of two queried parameters and bigNumber is its reciprocal; both
		// pass by ref through rangeAdjuster.aag before use as bounds.
		smallNumber = evaluator.QueryParameter("precision") / evaluator.QueryParameter("rounding");
		bigNumber = 1.0 / smallNumber;
		rangeAdjuster.aag(ref smallNumber, ref bigNumber);
		aNorm = normEvaluator.cxk("dlange", rows, columns, a, aOffset, lda, ref work, workOffset);
		aScaled = 0;
		// A norm below smallNumber or above bigNumber is scaled to that bound, and the choice is
		// recorded in aScaled for the undo at the end. An all-zero A gives a zero b and rank 0.
		if ((aNorm > 0) && (aNorm < smallNumber))
		{
			scaler.ScaleMatrix("dlascl", 0, 0, aNorm, smallNumber, rows, columns, ref a, aOffset, lda, ref info);
			aScaled = 1;
		}
		else if (aNorm > bigNumber)
		{
			scaler.ScaleMatrix("dlascl", 0, 0, aNorm, bigNumber, rows, columns, ref a, aOffset, lda, ref info);
			aScaled = 2;
		}
		else if (aNorm == 0)
		{
			boundaryData.Fill("dlaset", Math.Max(rows, columns), rhsCount, 0.0, 0.0, ref b, bOffset, ldb);
			rank = 0;
			work[1 + workBase] = optimalWork;
			return;
		}
		bNorm = normEvaluator.cxk("dlange", rows, rhsCount, b, bOffset, ldb, ref work, workOffset);
		bScaled = 0;
		// B is scaled by the same rule, independently of A.
		if ((bNorm > 0) && (bNorm < smallNumber))
		{
			scaler.ScaleMatrix("dlascl", 0, 0, bNorm, smallNumber, rows, rhsCount, ref b, bOffset, ldb, ref info);
			bScaled = 1;
		}
		else if (bNorm > bigNumber)
		{
			scaler.ScaleMatrix("dlascl", 0, 0, bNorm, bigNumber, rows, rhsCount, ref b, bOffset, ldb, ref info);
			bScaled = 2;
		}
		// Afterwards the code reads the diagonal of a and uses pivots to permute the result. work
		// from entry 1 and work from entry minSize + 1 are passed as two separate areas.
		factorizer.cqo(rows, columns, ref a, aOffset, lda, ref pivots, pivotOffset, ref work, 1 + workBase, ref work, minSize + 1 + workBase, workLength - minSize, ref info);
		// Both estimate vectors start as the single entry 1, and the first diagonal's magnitude
		// gives both first estimates.
		work[minIndex + workBase] = 1.0;
		work[maxIndex + workBase] = 1.0;
		maxSingular = System.Math.Abs(a[1 + lda + aBase]);
		minSingular = maxSingular;
		// An exactly zero first diagonal gives rank 0 and a zero b.
		if (System.Math.Abs(a[1 + lda + aBase]) == 0)
		{
			rank = 0;
			boundaryData.Fill("dlaset", Math.Max(rows, columns), rhsCount, 0.0, 0.0, ref b, bOffset, ldb);
		}
		else
		{
			rank = 1;
			while (rank < minSize)
			{
				index = rank + 1;
				// The call with 2 updates the small estimate and the call with 1 the large one,
				// each from the next column above the diagonal and its diagonal entry. Each
				// returns the next estimate with a sine and cosine.
				rotationSolver.ComputeGivens(2, rank, work, minIndex + workBase, minSingular, a, 1 + (index * lda) + aBase, a[index + (index * lda) + aBase], ref minSingularNext, ref sinMin, ref cosMin);
				rotationSolver.ComputeGivens(1, rank, work, maxIndex + workBase, maxSingular, a, 1 + (index * lda) + aBase, a[index + (index * lda) + aBase], ref maxSingularNext, ref sinMax, ref cosMax);
				// A column is rejected once maxSingularNext·rcond exceeds minSingularNext.
				// Example: rcond 1e-3 with estimates 10 and 0.005 gives 0.01 > 0.005, so rank
				// stays where it is.
				if (!((maxSingularNext * rcond) <= minSingularNext))
				{
					break;
				}
				// Accepting a column scales each vector by its sine and appends its cosine, so
				// both vectors grow by one entry per accepted column.
				for (index = 1; index <= rank; index++)
				{
					work[minIndex + index - 1 + workBase] = work[minIndex + index - 1 + workBase] * sinMin;
					work[maxIndex + index - 1 + workBase] = work[maxIndex + index - 1 + workBase] * sinMax;
				}
				work[minIndex + rank + workBase] = cosMin;
				work[maxIndex + rank + workBase] = cosMax;
				minSingular = minSingularNext;
				maxSingular = maxSingularNext;
				rank = rank + 1;
			}
			// blockApplier.bfo runs only when columns beyond rank remain.
			if (rank < columns)
			{
				blockApplier.bfo(rank, columns, ref a, aOffset, lda, ref work, minSize + 1 + workBase, ref work, (2 * minSize) + 1 + workBase, workLength - (2 * minSize), ref info);
			}
			// MultiplyMatrices is applied to b on side L, transposed, with the first minSize work
			// entries, before the triangular solve.
			convergenceTest.MultiplyMatrices("L", "T", rows, rhsCount, minSize, ref a, aOffset, lda, work, 1 + workBase, ref b, bOffset, ldb, ref work, (2 * minSize) + 1 + workBase, workLength - (2 * minSize), ref info);
			// Solves against the leading rank×rank upper, non-unit triangle of a, in place in b.
			columnUpdater.SolveTriangular("L", "U", "N", "N", rank, rhsCount, 1.0, a, aOffset, lda, ref b, bOffset, ldb);
			// Rows rank + 1 through columns of each solution column are zeroed before
			// triangularApplier runs.
			for (column = 1; column <= rhsCount; column++)
			{
				bColumnBase = (column * ldb) + bBase;
				for (index = rank + 1; index <= columns; index++)
				{
					b[index + bColumnBase] = 0;
				}
			}
			if (rank < columns)
			{
				triangularApplier.apz("L", "T", columns, rhsCount, rank, columns - rank, a, aOffset, lda, work, minSize + 1 + workBase, ref b, bOffset, ldb, ref work, (2 * minSize) + 1 + workBase, workLength - (2 * minSize), ref info);
			}
			// Scatters through pivots: entry i goes to work[pivots[i]], so pivots (2, 1, 3) move
			// entry 1 to slot 2. Every value in 1..columns must appear once for all slots to be
			// written before the copy back.
			for (column = 1; column <= rhsCount; column++)
			{
				bColumnBase = (column * ldb) + bBase;
				for (index = 1; index <= columns; index++)
				{
					work[pivots[index + pivotBase] + workBase] = b[index + bColumnBase];
				}
				arrayMath.CopyVector(columns, work, 1 + workBase, 1, ref b, 1 + (column * ldb) + bBase, 1);
			}
			// A solution scales inversely with A, so b takes the same from/to pair that was used
			// on A, while the rank×rank triangle of a is scaled back with the pair reversed.
			if (aScaled == 1)
			{
				scaler.ScaleMatrix("dlascl", 0, 0, aNorm, smallNumber, columns, rhsCount, ref b, bOffset, ldb, ref info);
				scaler.ScaleMatrix("U", 0, 0, smallNumber, aNorm, rank, rank, ref a, aOffset, lda, ref info);
			}
			else if (aScaled == 2)
			{
				scaler.ScaleMatrix("dlascl", 0, 0, aNorm, bigNumber, columns, rhsCount, ref b, bOffset, ldb, ref info);
				scaler.ScaleMatrix("U", 0, 0, bigNumber, aNorm, rank, rank, ref a, aOffset, lda, ref info);
			}
			// B's scaling is undone by swapping its from/to pair.
			if (bScaled == 1)
			{
				scaler.ScaleMatrix("dlascl", 0, 0, smallNumber, bNorm, columns, rhsCount, ref b, bOffset, ldb, ref info);
			}
			else if (bScaled == 2)
			{
				scaler.ScaleMatrix("dlascl", 0, 0, bigNumber, bNorm, columns, rhsCount, ref b, bOffset, ldb, ref info);
			}
		}
		// The optimal length is stored again because work served as scratch space during the
		// solve.
		work[1 + workBase] = optimalWork;
	}
}

/// <summary>
/// Splits the tridiagonal problem held in diagonal and offDiagonal into small blocks, solves each
/// block with CoefficientSolver, then merges neighbouring blocks pairwise, level by level, until
/// one block remains. mode picks the output: 0 reorders only the diagonal values, 1 also combines
/// the result with the qRows×order input q through qStore, and 2 builds the full order×order result
/// in q. iwork carries the partition ends, a per-row index map and, outside mode 2, pointer tables
/// that LevelSolver shares across levels. work holds block results and scratch space. info is 0 on
/// success, negative for a bad argument, and positive when a block fails.
/// </summary>
internal sealed class CurveFitter
{
	private ArrayMath arrayMath;

	private BasisEvaluator basisEvaluator;

	private MatrixUpdater matrixUpdater;

	private Dispatcher dispatcher;

	private LevelSolver levelSolver;

	private CoefficientSolver coefficientSolver;

	private ErrorLogger errorLogger;

	private AssemblyCache assemblyCache;

	public CurveFitter(ArrayMath arrayMath, BasisEvaluator basisEvaluator, MatrixUpdater matrixUpdater, Dispatcher dispatcher, LevelSolver levelSolver, CoefficientSolver coefficientSolver, ErrorLogger errorLogger, AssemblyCache assemblyCache)
	{
		this.arrayMath = arrayMath;
		this.basisEvaluator = basisEvaluator;
		this.matrixUpdater = matrixUpdater;
		this.dispatcher = dispatcher;
		this.levelSolver = levelSolver;
		this.coefficientSolver = coefficientSolver;
		this.errorLogger = errorLogger;
		this.assemblyCache = assemblyCache;
	}

	public CurveFitter()
	{
		ArrayMath math = new ArrayMath();
		MeshData meshData = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		ColumnSearch columnSearch = new ColumnSearch();
		Workspace workspace = new Workspace();
		HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
		OptionSet options = new OptionSet();
		IndexMap indexMap = new IndexMap();
		Configuration configuration = new Configuration();
		ElementSet2 elementSet = new ElementSet2();
		RotationSolver rotationSolver = new RotationSolver();
		ModelBuilder modelBuilder = new ModelBuilder();
		LinearTransform linearTransform = new LinearTransform();
		GivensRotation givensRotation = new GivensRotation();
		LevelCounter levelCounter = new LevelCounter();
		PatchData patchData = new PatchData();
		DofMap dofMap = new DofMap();
		BasisEvaluator basis = new BasisEvaluator(meshData, logger);
		MatrixUpdater updater = new MatrixUpdater(meshData);
		BlockCopier blockCopier = new BlockCopier(workspace);
		BlockAdder blockAdder = new BlockAdder(workspace);
		BlockScaler blockScaler = new BlockScaler(workspace);
		CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
		Evaluator2 evaluator = new Evaluator2(meshData, compositeSetup);
		EquationSet equationSet = new EquationSet(columnSearch, evaluator, hypotenuse, math, updater, options, indexMap, configuration, logger);
		ObserverHelper observerHelper = new ObserverHelper(evaluator);
		ConditionChecker conditionChecker = new ConditionChecker(evaluator, rotationSolver, observerHelper);
		BoundaryData boundaryData = new BoundaryData(meshData);
		ModelCore modelCore = new ModelCore(workspace, elementSet, math, basis, updater, conditionChecker, boundaryData, logger);
		Dispatcher mergeDispatcher = new Dispatcher(math, equationSet, modelCore, options, logger);
		SymmetricEigenSolver eigenSolver = new SymmetricEigenSolver(columnSearch, evaluator, hypotenuse, math, updater, options, indexMap, configuration, logger);
		ConstraintSet constraintSet = new ConstraintSet(workspace, elementSet, math, conditionChecker, logger);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		WaveletReconstructor reconstructor = new WaveletReconstructor(math, blockWorkspace, indexMap, logger);
		LevelSolver solver = new LevelSolver(basis, eigenSolver, constraintSet, reconstructor, options, logger);
		ConvergenceCheck convergenceCheck = new ConvergenceCheck(meshData, modelBuilder);
		ContactSolver contactSolver = new ContactSolver(evaluator);
		Scaler scaler = new Scaler(meshData, evaluator, logger);
		DiagnosticSink diagnosticSink = new DiagnosticSink(meshData, logger);
		QuickSorter quickSorter = new QuickSorter(meshData, logger);
		CoefficientSolver coefficients = new CoefficientSolver(meshData, evaluator, convergenceCheck, hypotenuse, linearTransform, givensRotation, contactSolver, scaler, boundaryData, diagnosticSink, quickSorter, levelCounter, logger);
		AssemblyCache cache = new AssemblyCache(patchData, dofMap);
		arrayMath = math;
		basisEvaluator = basis;
		matrixUpdater = updater;
		dispatcher = mergeDispatcher;
		levelSolver = solver;
		coefficientSolver = coefficients;
		errorLogger = logger;
		assemblyCache = cache;
	}

	public void FitCurve(int mode, int qRows, int order, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] q, int qOffset, int ldq, ref double[] qStore, int qStoreOffset, int ldqs, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		int index;
		int k;
		int start = 0;
		int size = 0;
		int subproblems;
		int logN;
		int indexQ;
		int qPointers = 0;
		int current;
		int half;
		int prompts = 0;
		int permutations = 0;
		int givensPointers = 0;
		int givensColumns = 0;
		int givensNumbers = 0;
		int qWork = 0;
		int remaining = 0;
		int levels;
		int level;
		int problem = 0;
		int smallSize;
		int lastSplit;
		int previous;
		int lastPair;
		int counter;
		// Each base makes x[i + base] address 1-based element i; the q bases also subtract a
		// leading dimension so that column j starts at j * ld.
		int diagonalBase = -1 + diagonalOffset;
		int offDiagonalBase = -1 + offDiagonalOffset;
		int qBase = -1 - ldq + qOffset;
		int qStoreBase = -1 - ldqs + qStoreOffset;
		int workBase = -1 + workOffset;
		int iworkBase = -1 + iworkOffset;
		info = 0;
		// Codes -1, -2, -3, -7 and -9 name the first bad argument; qRows is checked only in mode
		// 1.
		if (mode < 0 || mode > 2)
		{
			info = -1;
		}
		else if (mode == 1 && qRows < System.Math.Max(0, order))
		{
			info = -2;
		}
		else if (order < 0)
		{
			info = -3;
		}
		else if (ldq < System.Math.Max(1, order))
		{
			info = -7;
		}
		else if (ldqs < System.Math.Max(1, order))
		{
			info = -9;
		}

		if (info != 0)
		{
			errorLogger.ReportError(ResourceStrings.Get(1472302228), -info);
			return;
		}

		if (order == 0)
		{
			return;
		}

		// smallSize is the largest block size solved directly, and blocks keep halving until the
		// last one fits.
		smallSize = assemblyCache.GetTuningParameter(9, ResourceStrings.Get(1472302228), ResourceStrings.Get(1472301108), 0, 0, 0, 0);
		// iwork[1..subproblems] holds block sizes, which are later turned into end rows.
		iwork[1 + iworkBase] = order;
		subproblems = 1;
		levels = 0;
		while (true)
		{
			// Only the last entry is tested, because halving puts the ceiling half in the even
			// slot, which makes the last entry the largest size.
			if (iwork[subproblems + iworkBase] <= smallSize)
			{
				break;
			}

			k = subproblems;
			// Descending k writes slots 2k-1 and 2k, all at or above k, so no size still to be
			// read is overwritten. Example: order 10 with smallSize 3 goes [10], then [5,5], then
			// [2,3,2,3], giving levels 2 and subproblems 4.
			for (; k >= 1; k += -1)
			{
				iwork[2 * k + iworkBase] = (iwork[k + iworkBase] + 1) / 2;
				iwork[2 * k - 1 + iworkBase] = iwork[k + iworkBase] / 2;
			}

			levels++;
			subproblems *= 2;
		}

		k = 2;
		// Prefix sums turn sizes into end rows; for example, [2,3,2,3] becomes [2,5,7,10].
		for (; k <= subproblems; k++)
		{
			iwork[k + iworkBase] += iwork[k - 1 + iworkBase];
		}

		lastSplit = subproblems - 1;
		index = 1;
		// At each split, the magnitude of the coupling entry offDiagonal[previous] is taken from
		// the diagonal entries on both sides, so the blocks can be solved apart. That same entry
		// is later passed to the merge of this boundary.
		for (; index <= lastSplit; index++)
		{
			start = iwork[index + iworkBase] + 1;
			previous = start - 1;
			diagonal[previous + diagonalBase] -= System.Math.Abs(offDiagonal[previous + offDiagonalBase]);
			diagonal[start + diagonalBase] -= System.Math.Abs(offDiagonal[previous + offDiagonalBase]);
		}

		// indexQ is the 1-based start, inside iwork, of an order-long map from each row to its
		// position within its current block.
		indexQ = 4 * order + 3;
		if (mode != 2)
		{
			// logN is the ceiling of log2(order): it is truncated, then raised, at most twice,
			// while 2^logN is still below order. Example: order 10 gives 3.32, truncated to 3,
			// then raised to 4.
			logN = System.Convert.ToInt32(System.Math.Truncate(System.Math.Log(System.Convert.ToDouble(order)) / System.Math.Log(2)));
			if (System.Math.Pow(2, logN) < order)
			{
				logN++;
			}

			if (System.Math.Pow(2, logN) < order)
			{
				logN++;
			}

			// These offsets lay out, one after another in iwork, the prompts, permutations,
			// qPointers, givensPointers and givensColumns tables, each sized by order or
			// order*logN. givensNumbers, qWork and remaining are offsets into work, and qWork is
			// followed by order² entries for block results.
			prompts = indexQ + order + 1;
			permutations = prompts + order * logN;
			qPointers = permutations + order * logN;
			givensPointers = qPointers + order + 2;
			givensColumns = givensPointers + order * logN;
			givensNumbers = 1;
			qWork = givensNumbers + 2 * order * logN;
			remaining = qWork + (int)System.Math.Pow(order, 2) + 1;
			index = 0;
			// Entries 0..subproblems of prompts and givensPointers start at 1, as does the first
			// qPointers entry, so the first block's data begins at the start of each table.
			for (; index <= subproblems; index++)
			{
				iwork[prompts + index + iworkBase] = 1;
				iwork[givensPointers + index + iworkBase] = 1;
			}

			iwork[qPointers + iworkBase] = 1;
		}

		current = 0;
		index = 0;
		for (; index <= lastSplit; index++)
		{
			// Block 0 starts at row 1; any other block starts right after end row iwork[index].
			if (index == 0)
			{
				start = 1;
				size = iwork[1 + iworkBase];
			}
			else
			{
				start = iwork[index + iworkBase] + 1;
				size = iwork[index + 1 + iworkBase] - iwork[index + iworkBase];
			}

			if (mode == 2)
			{
				// In mode 2, each block's result goes straight into its diagonal block of q, at
				// row and column start.
				coefficientSolver.SolveTridiagonal(ResourceStrings.Get(1472301097), size, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref q, start + start * ldq + qBase, ldq, ref work, workOffset, ref info);
				if (info != 0)
				{
					// A failed block encodes its start and size into info; for example, start 3,
					// size 2 and order 10 give 3*11 + 3 + 1 = 37.
					info = start * (order + 1) + start + size - 1;
					return;
				}
			}
			else
			{
				// Otherwise the size×size result goes into work after qWork, at the offset held in
				// the current qPointers entry, with leading dimension size.
				coefficientSolver.SolveTridiagonal(ResourceStrings.Get(1472301097), size, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref work, qWork - 1 + iwork[qPointers + current + iworkBase] + workBase, size, ref work, workOffset, ref info);
				if (info != 0)
				{
					info = start * (order + 1) + start + size - 1;
					return;
				}

				if (mode == 1)
				{
					// Mode 1 multiplies this block's qRows×size columns of q by the block result
					// and writes the matching columns of qStore.
					basisEvaluator.MultiplyMatrices(ResourceStrings.Get(1472301081), ResourceStrings.Get(1472301081), qRows, size, size, 1d, q, 1 + start * ldq + qBase, ldq, work, qWork - 1 + iwork[qPointers + current + iworkBase] + workBase, size, 0d, ref qStore, 1 + start * ldqs + qStoreBase, ldqs);
				}

				// The next pointer moves past size² entries, so block results are stored back to
				// back.
				iwork[qPointers + current + 1 + iworkBase] = iwork[qPointers + current + iworkBase] + (int)System.Math.Pow(size, 2);
				current++;
			}

			counter = 1;
			k = start;
			// Rows start..end get the local numbers 1..size, which is the starting map before any
			// merge.
			for (; k <= iwork[index + 1 + iworkBase]; k++)
			{
				iwork[indexQ + k + iworkBase] = counter;
				counter++;
			}
		}

		level = 1;
		while (true)
		{
			// Each pass merges blocks 2i and 2i+1 (0-based), halving the count until one block
			// spans all rows.
			if (subproblems <= 1)
			{
				break;
			}

			lastPair = subproblems - 2;
			index = 0;
			for (; index <= lastPair; index += 2)
			{
				// For the first pair, half is the first end row; for later pairs, half is taken as
				// size / 2 of the merged size.
				if (index == 0)
				{
					start = 1;
					size = iwork[2 + iworkBase];
					half = iwork[1 + iworkBase];
					problem = 0;
				}
				else
				{
					start = iwork[index + iworkBase] + 1;
					size = iwork[index + 2 + iworkBase] - iwork[index + iworkBase];
					half = size / 2;
					problem++;
				}

				if (mode == 2)
				{
					// The coupling entry at row start+half-1, torn off earlier, is passed by
					// reference together with the split point half.
					dispatcher.MergeSubproblems(size, ref diagonal, start + diagonalBase, ref q, start + start * ldq + qBase, ldq, ref iwork, indexQ + start + iworkBase, ref offDiagonal[start + half - 1 + offDiagonalBase], half, ref work, workOffset, ref iwork, subproblems + 1 + iworkBase, ref info);
				}
				else
				{
					// LevelSolver gets the level and problem numbers so that it can find its slots
					// in the shared pointer tables; it writes into qStore.
					levelSolver.ComputeLevel(mode, size, qRows, levels, level, problem, ref diagonal, start + diagonalBase, ref qStore, 1 + start * ldqs + qStoreBase, ldqs, ref iwork, indexQ + start + iworkBase, ref offDiagonal[start + half - 1 + offDiagonalBase], half, ref work, qWork + workBase, ref iwork, qPointers + iworkBase, ref iwork, prompts + iworkBase, ref iwork, permutations + iworkBase, ref iwork, givensPointers + iworkBase, ref iwork, givensColumns + iworkBase, ref work, givensNumbers + workBase, ref work, remaining + workBase, ref iwork, subproblems + 1 + iworkBase, ref info);
				}

				if (info != 0)
				{
					info = start * (order + 1) + start + size - 1;
					return;
				}

				// The merged block's end row is packed into slot index/2+1, so after the pass
				// iwork[1..subproblems/2] again lists end rows.
				iwork[index / 2 + 1 + iworkBase] = iwork[index + 2 + iworkBase];
			}

			subproblems /= 2;
			level++;
		}

		// After the last merge, indexQ gives for each final position the row whose value belongs
		// there. The values are gathered in work and then copied back into diagonal.
		if (mode == 1)
		{
			index = 1;
			for (; index <= order; index++)
			{
				k = iwork[indexQ + index + iworkBase];
				work[index + workBase] = diagonal[k + diagonalBase];
				// Mode 1 gathers the qStore columns into q in the same order.
				arrayMath.CopyVector(qRows, qStore, 1 + k * ldqs + qStoreBase, 1, ref q, 1 + index * ldq + qBase, 1);
			}

			arrayMath.CopyVector(order, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
			return;
		}

		if (mode == 2)
		{
			index = 1;
			for (; index <= order; index++)
			{
				k = iwork[indexQ + index + iworkBase];
				work[index + workBase] = diagonal[k + diagonalBase];
				// Mode 2 stages the reordered columns in work after the first order entries, then
				// copies that order×order block back into q.
				arrayMath.CopyVector(order, q, 1 + k * ldq + qBase, 1, ref work, order * index + 1 + workBase, 1);
			}

			arrayMath.CopyVector(order, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
			matrixUpdater.CopyMatrix(ResourceStrings.Get(1472301132), order, order, work, order + 1 + workBase, order, ref q, qOffset, ldq);
			return;
		}

		// Mode 0 reorders only the values.
		index = 1;
		for (; index <= order; index++)
		{
			k = iwork[indexQ + index + iworkBase];
			work[index + workBase] = diagonal[k + diagonalBase];
		}

		arrayMath.CopyVector(order, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
	}
}

/// <summary>
/// Merges two adjacent blocks for one level of CurveFitter's split-and-merge when mode is not 2. It
/// finds the problem's slot in tables indexed by level and rebuilds this level's inputs with
/// WaveletReconstructor. SymmetricEigenSolver's Givens sweep then yields a rank and records
/// rotations and a permutation. ConstraintSet solves the reduced problem into qStore, and in mode 1
/// that result is multiplied into q. Each call sets the prompts, qPointers and givensPointers
/// entries after its problem from its own entries, and the next call at that level reads them.
/// indexQ ends up holding the merged order.
/// </summary>
internal sealed class LevelSolver
{
	private BasisEvaluator basisEvaluator;

	private SymmetricEigenSolver eigenSolver;

	private ConstraintSet constraintSet;

	private WaveletReconstructor reconstructor;

	private OptionSet optionSet;

	private ErrorLogger errorLogger;

	public LevelSolver(BasisEvaluator basisEvaluator, SymmetricEigenSolver eigenSolver, ConstraintSet constraintSet, WaveletReconstructor reconstructor, OptionSet optionSet, ErrorLogger errorLogger)
	{
		this.basisEvaluator = basisEvaluator;
		this.eigenSolver = eigenSolver;
		this.constraintSet = constraintSet;
		this.reconstructor = reconstructor;
		this.optionSet = optionSet;
		this.errorLogger = errorLogger;
	}

	public LevelSolver()
	{
		MeshData meshData = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		ColumnSearch columnSearch = new ColumnSearch();
		Workspace workspace = new Workspace();
		HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
		ArrayMath arrayMath = new ArrayMath();
		OptionSet options = new OptionSet();
		IndexMap indexMap = new IndexMap();
		Configuration configuration = new Configuration();
		ElementSet2 elementSet = new ElementSet2();
		RotationSolver rotationSolver = new RotationSolver();
		BasisEvaluator basis = new BasisEvaluator(meshData, logger);
		BlockCopier blockCopier = new BlockCopier(workspace);
		BlockAdder blockAdder = new BlockAdder(workspace);
		BlockScaler blockScaler = new BlockScaler(workspace);
		CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
		Evaluator2 evaluator = new Evaluator2(meshData, compositeSetup);
		MatrixUpdater matrixUpdater = new MatrixUpdater(meshData);
		SymmetricEigenSolver solver = new SymmetricEigenSolver(columnSearch, evaluator, hypotenuse, arrayMath, matrixUpdater, options, indexMap, configuration, logger);
		ObserverHelper observerHelper = new ObserverHelper(evaluator);
		ConditionChecker conditionChecker = new ConditionChecker(evaluator, rotationSolver, observerHelper);
		ConstraintSet constraints = new ConstraintSet(workspace, elementSet, arrayMath, conditionChecker, logger);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		WaveletReconstructor waveletReconstructor = new WaveletReconstructor(arrayMath, blockWorkspace, indexMap, logger);
		basisEvaluator = basis;
		eigenSolver = solver;
		constraintSet = constraints;
		reconstructor = waveletReconstructor;
		optionSet = options;
		errorLogger = logger;
	}

	public void ComputeLevel(int mode, int size, int qRows, int levels, int currentLevel, int currentProblem, ref double[] diagonal, int diagonalOffset, ref double[] q, int qOffset, int ldq, ref int[] indexQ, int indexQOffset, ref double rho, int cut, ref double[] qStore, int qStoreOffset, ref int[] qPointers, int qPointersOffset, ref int[] prompts, int promptsOffset, ref int[] permutations, int permutationsOffset, ref int[] givensPointers, int givensPointersOffset, ref int[] givensColumns, int givensColumnsOffset, ref double[] givensNumbers, int givensNumbersOffset, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		int problem = 0;
		int index = 0;
		int rank;
		int workBase;
		int qPointersBase;
		int givensPointersBase;
		int zOffset;
		int rowCount;
		int lambdaOffset = 0;
		int q2Offset;
		int weightOffset;
		int pointer;
		int promptsBase;
		int sortOffset = 0;
		int permutationOffset = 0;
		q2Offset = 0;
		int secularOffset = 0;
		weightOffset = 0;
		zOffset = 0;
		rank = 0;
		rowCount = 0;
		int firstSize = 0;
		int secondSize = 0;
		pointer = 0;
		int qStoreBase;
		int iworkBase;
		// Each base makes x[i + base] address 1-based element i; givensColumns and givensNumbers
		// use -3, so pointer p reaches 1-based entries 2p-1 and 2p.
		int indexQBase = -1 + indexQOffset;
		qStoreBase = -1 + qStoreOffset;
		qPointersBase = -1 + qPointersOffset;
		promptsBase = -1 + promptsOffset;
		int permutationsBase = -1 + permutationsOffset;
		givensPointersBase = -1 + givensPointersOffset;
		int givensColumnsBase = -3 + givensColumnsOffset;
		int givensNumbersBase = -3 + givensNumbersOffset;
		workBase = -1 + workOffset;
		iworkBase = -1 + iworkOffset;
		info = 0;
		// cut must lie in 1..size when size is positive; when size is 0, only cut 0 passes.
		if (mode < 0 || mode > 1)
		{
			info = -1;
		}
		else if (size < 0)
		{
			info = -2;
		}
		else if (mode == 1 && qRows < size)
		{
			info = -4;
		}
		else if (ldq < System.Math.Max(1, size))
		{
			info = -9;
		}
		else if (System.Math.Min(1, size) > cut || size < cut)
		{
			info = -12;
		}

		if (info != 0)
		{
			errorLogger.ReportError(ResourceStrings.Get(1472302312), -info);
			return;
		}

		if (size == 0)
		{
			return;
		}

		// rowCount is the row count of the q2 scratch block: qRows in mode 1, otherwise size.
		if (mode == 1)
		{
			rowCount = qRows;
		}
		else
		{
			rowCount = size;
		}

		// Starting at workOffset, work holds z, lambda and weight (size entries each), then q2
		// (size×rowCount), then the secular workspace; iwork holds a 3×size sort area followed by
		// the permutation area.
		zOffset = 1;
		lambdaOffset = zOffset + size;
		weightOffset = lambdaOffset + size;
		q2Offset = weightOffset + size;
		secularOffset = q2Offset + size * rowCount;
		sortOffset = 1;
		permutationOffset = sortOffset + size + size + size;
		// pointer skips the 2^levels leaf slots and every earlier level i, each of which has
		// 2^(levels-i) slots. Example: levels 2 gives 5 at level 1 and 7 at level 2, and problem
		// then adds currentProblem.
		pointer = 1 + (int)System.Math.Pow(2, levels);
		index = 1;
		for (; index <= currentLevel - 1; index++)
		{
			pointer += (int)System.Math.Pow(2, levels - index);
		}

		problem = pointer + currentProblem;
		// The rebuilt inputs land in work in the z and lambda slots.
		reconstructor.ReconstructLevel(size, levels, currentLevel, currentProblem, prompts, promptsOffset, permutations, permutationsOffset, givensPointers, givensPointersOffset, givensColumns, givensColumnsOffset, givensNumbers, givensNumbersOffset, qStore, qStoreOffset, qPointers, qPointersOffset, ref work, zOffset + workBase, ref work, zOffset + size + workBase, ref info);
		// At the last level, this problem's slots are reset to 1, so its data starts at the
		// beginning of each table.
		if (currentLevel == levels)
		{
			qPointers[problem + qPointersBase] = 1;
			prompts[problem + promptsBase] = 1;
			givensPointers[problem + givensPointersBase] = 1;
		}

		// The sweep reports rank, which is used below as the reduced size, and stores its rotation
		// count in givensPointers[problem+1]; rotations are written from the pair addressed by
		// givensPointers[problem].
		eigenSolver.ApplyGivensSweep(mode, ref rank, size, qRows, ref diagonal, diagonalOffset, ref q, qOffset, ldq, ref indexQ, indexQOffset, ref rho, cut, ref work, zOffset + workBase, ref work, lambdaOffset + workBase, ref work, q2Offset + workBase, rowCount, ref work, weightOffset + workBase, ref permutations, prompts[problem + promptsBase] + permutationsBase, ref givensPointers[problem + 1 + givensPointersBase], ref givensColumns, 1 + givensPointers[problem + givensPointersBase] * 2 + givensColumnsBase, ref givensNumbers, 1 + givensPointers[problem + givensPointersBase] * 2 + givensNumbersBase, ref iwork, permutationOffset + iworkBase, ref iwork, sortOffset + iworkBase, ref info);
		// Turning the counts into running totals lets the next problem start after this problem's
		// permutation and rotation data.
		prompts[problem + 1 + promptsBase] = prompts[problem + promptsBase] + size;
		givensPointers[problem + 1 + givensPointersBase] += givensPointers[problem + givensPointersBase];
		if (rank != 0)
		{
			// The rank×rank result goes to qStore at qPointers[problem].
			constraintSet.SolveSecularEquation(rank, 1, rank, size, ref diagonal, diagonalOffset, ref work, secularOffset + workBase, rank, rho, ref work, lambdaOffset + workBase, ref work, weightOffset + workBase, ref qStore, qPointers[problem + qPointersBase] + qStoreBase, rank, ref info);
			// A nonzero info skips the updates below and is returned to the caller.
			if (info == 0)
			{
				if (mode == 1)
				{
					// Mode 1 multiplies the rowCount×rank part of q2 by that result and writes q.
					basisEvaluator.MultiplyMatrices(ResourceStrings.Get(1472301081), ResourceStrings.Get(1472301081), qRows, rank, rank, 1d, work, q2Offset + workBase, rowCount, qStore, qPointers[problem + qPointersBase] + qStoreBase, rank, 0d, ref q, qOffset, ldq);
				}

				// The next problem's qStore data starts rank² entries later.
				qPointers[problem + 1 + qPointersBase] = qPointers[problem + qPointersBase] + (int)System.Math.Pow(rank, 2);
				firstSize = rank;
				secondSize = size - rank;
				// Merges the first rank values with the remaining size-rank values, the second run
				// read with stride -1, into indexQ.
				optionSet.MergePermutation(firstSize, secondSize, diagonal, diagonalOffset, 1, -1, ref indexQ, indexQOffset);
				return;
			}
		}
		else
		{
			// With rank 0, nothing is solved: the qStore pointer does not move, and indexQ becomes
			// the identity.
			qPointers[problem + 1 + qPointersBase] = qPointers[problem + qPointersBase];
			index = 1;
			for (; index <= size; index++)
			{
				indexQ[index + indexQBase] = index;
			}
		}
	}
}

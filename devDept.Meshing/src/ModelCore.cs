/*
 * Rebuilds rank columns of vectors from poles and weights, then maps them through the blocks
 * stored in deflated. SolveInterpolation validates its sizes and lets conditionChecker.bwl produce
 * each column and its eigenvalue. It then recomputes the weights from those columns, normalizes
 * each column with ElementSet2.ScaledNorm and reorders it by permutation. Finally, it multiplies
 * the upper and lower row ranges by the deflated blocks through BasisEvaluator.MultiplyAdd. All
 * arrays are addressed by 1-based positions plus offsets, and work and weights double as scratch
 * space.
 */
using System;

internal sealed class ModelCore
{
	Workspace workspace;
	ElementSet2 elementSet;
	ArrayMath arrayMath;
	BasisEvaluator basisEvaluator;
	MatrixUpdater matrixUpdater;
	ConditionChecker conditionChecker;
	BoundaryData boundaryData;
	ErrorLogger errorLogger;

	public ModelCore(Workspace workspace, ElementSet2 elementSet, ArrayMath arrayMath, BasisEvaluator basisEvaluator, MatrixUpdater matrixUpdater, ConditionChecker conditionChecker, BoundaryData boundaryData, ErrorLogger errorLogger)
	{
		this.workspace = workspace;
		this.elementSet = elementSet;
		this.arrayMath = arrayMath;
		this.basisEvaluator = basisEvaluator;
		this.matrixUpdater = matrixUpdater;
		this.conditionChecker = conditionChecker;
		this.boundaryData = boundaryData;
		this.errorLogger = errorLogger;
	}
	/// <summary>
	/// Builds the default collaborators; meshData and logger are shared by several of them, and
	/// newWorkspace backs the block copier, adder and scaler.
	/// </summary>
	public ModelCore()
	{
		Workspace newWorkspace = new Workspace();
		ElementSet2 newElementSet = new ElementSet2();
		ArrayMath newArrayMath = new ArrayMath();

		MeshData meshData = new MeshData();
		ErrorLogger logger = new ErrorLogger();
		RotationSolver rotationSolver = new RotationSolver();

		BasisEvaluator evaluator = new BasisEvaluator(meshData, logger);

		MatrixUpdater updater = new MatrixUpdater(meshData);
		BlockCopier copier = new BlockCopier(newWorkspace);
		BlockAdder adder = new BlockAdder(newWorkspace);
		BlockScaler scaler = new BlockScaler(newWorkspace);
		CompositeSetup composite = new CompositeSetup(newWorkspace, copier, adder, scaler);
		Evaluator2 evaluator2 = new Evaluator2(meshData, composite);

		ObserverHelper observer = new ObserverHelper(evaluator2);
		ConditionChecker checker = new ConditionChecker(evaluator2, rotationSolver, observer);
		BoundaryData boundary = new BoundaryData(meshData);

		this.workspace = newWorkspace;
		this.elementSet = newElementSet;
		this.arrayMath = newArrayMath;
		this.basisEvaluator = evaluator;
		this.matrixUpdater = updater;
		this.conditionChecker = checker;
		this.boundaryData = boundary;
		this.errorLogger = logger;
	}
	public void SolveInterpolation(int rank, int size, int firstSize, ref double[] eigenvalues, int eigenvaluesOffset, ref double[] vectors, int vectorsOffset, int vectorsLd, double rho, ref double[] poles, int polesOffset, double[] deflated, int deflatedOffset, int[] permutation, int permutationOffset, int[] columnCounts, int columnCountsOffset, ref double[] weights, int weightsOffset, ref double[] work, int workOffset, ref int info)
	{
		int row = 0;
		int column = 0;
		int columnBase = 0;
		int permuted = 0;
		int secondSize = 0;
		int firstBlock = 0;
		int secondBlock = 0;
		int deflatedStart = 0;
		double norm = 0;
		int eigenvaluesShift = -1 + eigenvaluesOffset;
		// vectors is column-major with leading dimension vectorsLd, so (row, col) sits at row +
		// col * vectorsLd + vectorsShift; e.g. offset 0 and ld 4 put (2,3) at index 9.
		int vectorsShift = -1 - vectorsLd + vectorsOffset;
		int polesShift = -1 + polesOffset;
		int deflatedShift = -1 + deflatedOffset;
		int permutationShift = -1 + permutationOffset;
		int countsShift = -1 + columnCountsOffset;
		int weightsShift = -1 + weightsOffset;
		int workShift = -1 + workOffset;
		info = 0;
		// The checks stop at the first failure; the error is reported to errorLogger as the
		// positive argument position, and nothing is changed.
		if (rank < 0)
		{
			info = -1;
		}
		else if (size < rank)
		{
			info = -2;
		}
		else if (vectorsLd < Math.Max(1, size))
		{
			info = -6;
		}

		if (info != 0)
		{
			errorLogger.Report(ResourceStrings.Lookup(1472302285), -info);
			return;
		}

		if (rank == 0)
		{
			return;
		}

		// Each pole becomes workspace.Add(p, p) - p in place, before any bwl call reads the array.
		for (row = 1; row <= rank; ++row)
		{
			poles[row + polesShift] = workspace.Add(poles[row + polesShift], poles[row + polesShift]) - poles[row + polesShift];
		}

		for (column = 1; column <= rank; ++column)
		{
			// bwl produces column `column` of vectors and its eigenvalue; the first nonzero info
			// ends the method and leaves later columns untouched.
			conditionChecker.bwl(rank, column, poles, polesOffset, weights, weightsOffset, ref vectors, 1 + column * vectorsLd + vectorsShift, rho, ref eigenvalues[column + eigenvaluesShift], ref info);

			if (info != 0)
			{
				return;
			}
		}

		if (rank != 1)
		{
			if (rank == 2)
			{
				// With rank 2, weights[1..2] hold a copy of the column so that entry r can be
				// replaced by old entry permutation[r], which must be 1 or 2.
				for (column = 1; column <= rank; ++column)
				{
					weights[1 + weightsShift] = vectors[1 + column * vectorsLd + vectorsShift];
					weights[2 + weightsShift] = vectors[2 + column * vectorsLd + vectorsShift];
					permuted = permutation[1 + permutationShift];
					vectors[1 + column * vectorsLd + vectorsShift] = weights[permuted + weightsShift];
					permuted = permutation[2 + permutationShift];
					vectors[2 + column * vectorsLd + vectorsShift] = weights[permuted + weightsShift];
				}
			}
			else
			{
				// The original weights are saved in work for their signs, and weights is seeded
				// with the diagonal of vectors, read with stride vectorsLd + 1.
				arrayMath.CopyVector(rank, weights, weightsOffset, 1, ref work, workOffset, 1);
				arrayMath.CopyVector(rank, vectors, vectorsOffset, vectorsLd + 1, ref weights, weightsOffset, 1);

				for (column = 1; column <= rank; ++column)
				{
					columnBase = column * vectorsLd + vectorsShift;
					for (row = 1; row <= column - 1; ++row)
					{
						// weights[row] is multiplied by vectors(row, column) / (poles[row] -
						// poles[column]) for every column other than row; the diagonal factor came
						// from the seeding above.
						weights[row + weightsShift] = weights[row + weightsShift] * (vectors[row + columnBase] / (poles[row + polesShift] - poles[column + polesShift]));
					}

					columnBase = column * vectorsLd + vectorsShift;
					for (row = column + 1; row <= rank; ++row)
					{
						weights[row + weightsShift] = weights[row + weightsShift] * (vectors[row + columnBase] / (poles[row + polesShift] - poles[column + polesShift]));
					}
				}

				for (row = 1; row <= rank; ++row)
				{
					// The magnitude is the square root of the negated product, and the sign is
					// copied from the saved original weight.
					weights[row + weightsShift] = StringHelpers.CopySignDouble(Math.Sqrt(-weights[row + weightsShift]), work[row + workShift]);
				}

				for (column = 1; column <= rank; ++column)
				{
					columnBase = column * vectorsLd + vectorsShift;
					for (row = 1; row <= rank; ++row)
					{
						// Column entries become weights[row] / vectors(row, column), are scaled to
						// unit length by ScaledNorm, and are written back with row r taking entry
						// permutation[r].
						work[row + workShift] = weights[row + weightsShift] / vectors[row + columnBase];
					}

					norm = elementSet.ScaledNorm(rank, work, workOffset, 1);

					columnBase = column * vectorsLd + vectorsShift;
					for (row = 1; row <= rank; ++row)
					{
						permuted = permutation[row + permutationShift];
						vectors[row + columnBase] = work[permuted + workShift] / norm;
					}
				}
			}
		}

		secondSize = size - firstSize;

		// columnCounts[1..3] size the column groups: firstBlock is counts 1 + 2 and secondBlock is
		// counts 2 + 3, the widths used for the top and bottom row ranges.
		firstBlock = columnCounts[1 + countsShift] + columnCounts[2 + countsShift];
		secondBlock = columnCounts[2 + countsShift] + columnCounts[3 + countsShift];
		// Rows columnCounts[1] + 1 onward of the new columns are copied into work first, because
		// MultiplyAdd writes its result over vectors while reading from work.
		matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301132), secondBlock, rank, vectors, columnCounts[1 + countsShift] + 1 + vectorsLd + vectorsShift, vectorsLd, ref work, workOffset, secondBlock);
		// The lower block of deflated follows the firstSize by firstBlock upper block; e.g.
		// firstSize 3 and firstBlock 2 make it start at position 7.
		deflatedStart = firstSize * firstBlock + 1;

		// Rows firstSize + 1 through size become deflated's lower block times work, or zeros when
		// that block has no columns.
		if (secondBlock != 0)
		{
			basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301081), ResourceStrings.Lookup(1472301081), secondSize, rank, secondBlock, 1.0, deflated, deflatedStart + deflatedShift, secondSize, work, workOffset, secondBlock, 0.0, ref vectors, firstSize + 1 + vectorsLd + vectorsShift, vectorsLd);
		}
		else
		{
			boundaryData.Fill(ResourceStrings.Lookup(1472301132), secondSize, rank, 0.0, 0.0, ref vectors, firstSize + 1 + vectorsLd + vectorsShift, vectorsLd);
		}

		// The top firstBlock rows go to work the same way and produce rows 1 through firstSize.
		matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301132), firstBlock, rank, vectors, vectorsOffset, vectorsLd, ref work, workOffset, firstBlock);

		if (firstBlock != 0)
		{
			basisEvaluator.MultiplyAdd(ResourceStrings.Lookup(1472301081), ResourceStrings.Lookup(1472301081), firstSize, rank, firstBlock, 1.0, deflated, deflatedOffset, firstSize, work, workOffset, firstBlock, 0.0, ref vectors, vectorsOffset, vectorsLd);
		}
		else
		{
			boundaryData.Fill(ResourceStrings.Lookup(1472301132), firstSize, rank, 0.0, 0.0, ref vectors, 1 + vectorsLd + vectorsShift, vectorsLd);
		}
	}
}

/// <summary>
/// Swaps two adjacent diagonal blocks, each of order 1 or 2, of an upper quasi-triangular matrix T.
/// T is stored column-major and indexed from 1. The swap is a similarity transform made of plane
/// rotations and three-entry reflectors, and when updateQ is set the same transforms are
/// accumulated into Q. Two 1x1 blocks are swapped directly by one rotation. Larger cases copy the
/// combined block into a 4x4 scratch array, solve a Sylvester equation for the coupling block,
/// build reflectors from its solution, and test them on the copy before T is touched. Any 2x2 block
/// left afterwards is passed to the standardizer and then rotated into place. The scratch arrays
/// are instance fields reused by every call, so one instance serves one ReduceBlock at a time.
/// </summary>
internal sealed class BlockSweeper {
	private Evaluator2 evaluator;

	private NormCalculator normCalculator;

	private MatrixUpdater matrixUpdater;

	private SchurStandardizer schurStandardizer;

	private MatrixView matrixView;

	private ReflectorApplier reflectorApplier;

	private ContactSolver contactSolver;

	private SylvesterSolver sylvesterSolver;

	private IndexMap indexMap;

	/// <summary>
	/// Column-major copy of the combined block with leading dimension 4, which fits only because
	/// both block orders are 1 or 2. Through blockShift, entry (row, col) sits at row + 4*col - 5,
	/// so (1,1) is index 0 and (4,4) is index 15.
	/// </summary>
	private double[] blockWork = new double[16];

	/// <summary>
	/// Three reflector entries for the single-reflector cases; after generation the pivot entry is
	/// overwritten with 1, so the array holds the full reflector vector.
	/// </summary>
	private double[] reflector = new double[3];

	/// <summary>
	/// First of the two reflectors used when both blocks are 2x2.
	/// </summary>
	private double[] firstReflector = new double[3];

	/// <summary>
	/// Second reflector for the 2+2 case; it is built from values that already include the first
	/// reflector.
	/// </summary>
	private double[] secondReflector = new double[3];

	/// <summary>
	/// The 2x2 Sylvester solution, column-major with leading dimension 2. Index 3, 4, 5 or 6 plus
	/// solutionShift reads X11, X21, X12 or X22 in turn.
	/// </summary>
	private double[] solution = new double[4];

	public BlockSweeper(Evaluator2 evaluator, NormCalculator normCalculator, MatrixUpdater matrixUpdater, SchurStandardizer schurStandardizer, MatrixView matrixView, ReflectorApplier reflectorApplier, ContactSolver contactSolver, SylvesterSolver sylvesterSolver, IndexMap indexMap) {
		this.evaluator = evaluator;
		this.normCalculator = normCalculator;
		this.matrixUpdater = matrixUpdater;
		this.schurStandardizer = schurStandardizer;
		this.matrixView = matrixView;
		this.reflectorApplier = reflectorApplier;
		this.contactSolver = contactSolver;
		this.sylvesterSolver = sylvesterSolver;
		this.indexMap = indexMap;
	}

	/// <summary>
	/// Builds a private set of collaborators. meshData, workspace, hypotenuse, logger and
	/// newEvaluator are each handed to several components, so those components share one instance.
	/// </summary>
	public BlockSweeper() {
		MeshData meshData = new MeshData();
		Workspace workspace = new Workspace();
		Evaluator2 newEvaluator;
		HypotenuseCalculator hypotenuse;
		ErrorLogger logger;
		ModelBuilder modelBuilder = new ModelBuilder();
		hypotenuse = new HypotenuseCalculator();
		ElementSet2 elementSet = new ElementSet2();
		Configuration configuration = new Configuration();
		logger = new ErrorLogger();
		ColumnSearch columnSearch = new ColumnSearch();
		ArrayMath arrayMath = new ArrayMath();
		LevelCounter levelCounter = new LevelCounter();
		IndexMap newIndexMap = new IndexMap();
		BlockCopier blockCopier = new BlockCopier(workspace);
		BlockAdder blockAdder = new BlockAdder(workspace);
		BlockScaler blockScaler = new BlockScaler(workspace);
		CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
		newEvaluator = new Evaluator2(meshData, compositeSetup);
		NormCalculator newNormCalculator = new NormCalculator(modelBuilder, meshData);
		MatrixUpdater newMatrixUpdater = new MatrixUpdater(meshData);
		SchurStandardizer newSchurStandardizer = new SchurStandardizer(newEvaluator, hypotenuse);
		MatrixView newMatrixView = new MatrixView(newEvaluator, hypotenuse, elementSet, configuration);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		BlockKernel blockKernel = new BlockKernel(logger);
		ReflectorApplier newReflectorApplier = new ReflectorApplier(meshData, blockWorkspace, blockKernel);
		ContactSolver newContactSolver = new ContactSolver(newEvaluator);
		SylvesterSolver newSylvesterSolver = new SylvesterSolver(columnSearch, newEvaluator, arrayMath, levelCounter);
		evaluator = newEvaluator;
		normCalculator = newNormCalculator;
		matrixUpdater = newMatrixUpdater;
		schurStandardizer = newSchurStandardizer;
		matrixView = newMatrixView;
		reflectorApplier = newReflectorApplier;
		contactSolver = newContactSolver;
		sylvesterSolver = newSylvesterSolver;
		indexMap = newIndexMap;
	}

	/// <summary>
	/// Swaps the size1 block that starts at row and column first with the size2 block that follows
	/// it. first is 1-based and work is scratch for the norm and reflector calls. info stays 0 on
	/// success and also when there is nothing to do. It becomes 1 when the trial transform leaves
	/// an off-block entry above threshold, and in that case T and Q are returned unchanged.
	/// </summary>
	public void ReduceBlock(bool updateQ, int order, ref double[] t, int tOffset, int ldt, ref double[] q, int qOffset, int ldq, int first, int size1, int size2, ref double[] work, int workOffset, ref int info) {
		int tBase;
		int j2 = 0;
		int j3 = 0;
		int j4 = 0;
		int qBase;
		int combined = 0;
		int blockCase = 0;
		int sylvesterInfo = 0;
		double cs = 0d;
		double sn = 0d;
		double temp = 0d;
		double t11 = 0d;
		double t22 = 0d;
		double t33 = 0d;
		double tau = 0d;
		double tau1 = 0d;
		double tau2 = 0d;
		double norm = 0d;
		double eps = 0d;
		double smallNumber = 0d;
		double threshold = 0d;
		double scale = 0d;
		double solutionNorm = 0d;
		double wr1 = 0d;
		double wi1 = 0d;
		double wr2 = 0d;
		double wi2 = 0d;
		int blockOffset = 0;
		int blockShift = -5;
		int reflectorOffset = 0;
		int reflectorShift = -1;
		int firstOffset = 0;
		int firstShift = -1;
		int secondOffset = 0;
		int secondShift = -1;
		int solutionOffset = 0;
		int solutionShift = -3;
		// With these bases, element (row, col) is t[row + col*ldt + tBase]. For example, (1,1)
		// gives 1 + ldt - 1 - ldt + tOffset = tOffset.
		tBase = -1 - ldt + tOffset;
		qBase = -1 - ldq + qOffset;
		info = 0;
		// An empty matrix or an empty block leaves nothing to swap, so the method returns with
		// info 0.
		if (order == 0 || size1 == 0 || size2 == 0) {
			return;
		}
		// The first block would run past the last row, so the method returns without change and
		// info is still 0.
		if (first + size1 > order) {
			return;
		}
		// j2 to j4 are the positions after first; j3 and j4 are reassigned later for the trailing
		// 2x2 block.
		j2 = first + 1;
		j3 = first + 2;
		j4 = first + 3;
		// For two 1x1 blocks, a rotation built from T(first, j2) and t22 - t11 is applied to the
		// rows right of the pair, the columns above it and Q, and the two diagonal values are then
		// written swapped.
		if (size1 == 1 && size2 == 1) {
			t11 = t[first + first * ldt + tBase];
			t22 = t[j2 + j2 * ldt + tBase];
			contactSolver.ComputeRotation(t[first + j2 * ldt + tBase], t22 - t11, ref cs, ref sn, ref temp);
			// Columns right of the pair exist only when j3 <= order; the count order - first - 1
			// covers columns j3 through order.
			if (j3 <= order) {
				indexMap.ApplyRotation(order - first - 1, ref t, first + j3 * ldt + tBase, ldt, ref t, j2 + j3 * ldt + tBase, ldt, cs, sn);
			}
			// Rotates the first - 1 entries above the pair in columns first and j2; when first is
			// 1 the count is zero.
			indexMap.ApplyRotation(first - 1, ref t, 1 + first * ldt + tBase, 1, ref t, 1 + j2 * ldt + tBase, 1, cs, sn);
			t[first + first * ldt + tBase] = t22;
			t[j2 + j2 * ldt + tBase] = t11;
			if (updateQ) {
				indexMap.ApplyRotation(order, ref q, 1 + first * ldq + qBase, 1, ref q, 1 + j2 * ldq + qBase, 1, cs, sn);
			}
			return;
		}
		combined = size1 + size2;
		// Copies the combined block, of order size1 + size2, into blockWork so that a rejected
		// swap leaves T untouched.
		matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301692), combined, combined, t, first + first * ldt + tBase, ldt, ref blockWork, blockOffset, 4);
		norm = normCalculator.MatrixNorm(ResourceStrings.Lookup(1472302356), combined, combined, blockWork, blockOffset, 4, ref work, workOffset);
		// eps and smallNumber come from two evaluator parameters. threshold is ten times eps times
		// the block norm, but never below smallNumber; for example, eps 1e-16 with norm 5 gives
		// 5e-15 unless smallNumber is larger.
		eps = evaluator.QueryParameter(ResourceStrings.Lookup(1472301073));
		smallNumber = evaluator.QueryParameter(ResourceStrings.Lookup(1472301257)) / eps;
		threshold = System.Math.Max(10.0 * eps * norm, smallNumber);
		// Solves for the coupling block. The leading size1 block at blockWork (1,1) and the
		// trailing size2 block at (size1+1, size1+1) are the coefficients, and the off-diagonal
		// block at (1, size1+1) is the right-hand side. The result goes to solution and its scale
		// factor to scale.
		sylvesterSolver.SolveSylvester(false, false, -1, size1, size2, blockWork, blockOffset, 4, blockWork, size1 + 1 + ((size1 + 1) * 4) + blockShift, 4, blockWork, 1 + ((size1 + 1) * 4) + blockShift, 4, ref scale, ref solution, solutionOffset, 2, ref solutionNorm, ref sylvesterInfo);
		// The case is 2*size1 + size2 - 3: sizes (1,2) give 1 and take the else branch, (2,1) give
		// 2, and (2,2) give 3.
		blockCase = size1 + size1 + size2 - 3;
		if (blockCase == 2) {
			// The reflector input is (-X11, -X21, scale); GenerateReflector turns all three
			// entries into the reflector and tau.
			reflector[1 + reflectorShift] = -solution[3 + solutionShift];
			reflector[2 + reflectorShift] = -solution[4 + solutionShift];
			reflector[3 + reflectorShift] = scale;
			matrixView.GenerateReflector(3, ref reflector[1 + reflectorShift], ref reflector, 2 + reflectorShift, 1, ref tau);
			reflector[1 + reflectorShift] = 1;
			t33 = t[j3 + j3 * ldt + tBase];
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, 3, reflector, reflectorOffset, tau, ref blockWork, blockOffset, 4, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), 3, 3, reflector, reflectorOffset, tau, ref blockWork, blockOffset, 4, ref work, workOffset);
			// On the transformed copy, (2,1) and (3,1) must be negligible and (1,1) must equal the
			// old T(j3,j3); indices 6, 7 and 5 plus blockShift are those positions.
			if (System.Math.Max(System.Math.Abs(blockWork[6 + blockShift]), System.Math.Max(System.Math.Abs(blockWork[7 + blockShift]), System.Math.Abs(blockWork[5 + blockShift] - t33))) > threshold) {
				info = 1;
				return;
			}
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), j3, 3, reflector, reflectorOffset, tau, ref t, 1 + first * ldt + tBase, ldt, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, order - first, reflector, reflectorOffset, tau, ref t, first + j2 * ldt + tBase, ldt, ref work, workOffset);
			// These entries were checked within threshold on the copy, so they are written as
			// exact values: t33 on the diagonal and zeros below it.
			t[first + first * ldt + tBase] = t33;
			t[j2 + first * ldt + tBase] = 0;
			t[j3 + first * ldt + tBase] = 0;
			if (updateQ) {
				reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), order, 3, reflector, reflectorOffset, tau, ref q, 1 + first * ldq + qBase, ldq, ref work, workOffset);
			}
		} else if (blockCase == 3) {
			// The first reflector comes from the first solution column, (-X11, -X21, scale).
			firstReflector[1 + firstShift] = -solution[3 + solutionShift];
			firstReflector[2 + firstShift] = -solution[4 + solutionShift];
			firstReflector[3 + firstShift] = scale;
			matrixView.GenerateReflector(3, ref firstReflector[1 + firstShift], ref firstReflector, 2 + firstShift, 1, ref tau1);
			firstReflector[1 + firstShift] = 1;
			// temp combines tau1, the first reflector and the second solution column, so the
			// second reflector is built from data already transformed by the first.
			temp = -tau1 * (solution[5 + solutionShift] + (firstReflector[2 + firstShift] * solution[6 + solutionShift]));
			secondReflector[1 + secondShift] = (-temp * firstReflector[2 + firstShift]) - solution[6 + solutionShift];
			secondReflector[2 + secondShift] = -temp * firstReflector[3 + firstShift];
			secondReflector[3 + secondShift] = scale;
			matrixView.GenerateReflector(3, ref secondReflector[1 + secondShift], ref secondReflector, 2 + secondShift, 1, ref tau2);
			secondReflector[1 + secondShift] = 1;
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, 4, firstReflector, firstOffset, tau1, ref blockWork, blockOffset, 4, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), 4, 3, firstReflector, firstOffset, tau1, ref blockWork, blockOffset, 4, ref work, workOffset);
			// The second reflector acts one row and one column further in: offsets 6 and 9 plus
			// blockShift are blockWork (2,1) and (1,2).
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, 4, secondReflector, secondOffset, tau2, ref blockWork, 6 + blockShift, 4, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), 4, 3, secondReflector, secondOffset, tau2, ref blockWork, 9 + blockShift, 4, ref work, workOffset);
			// The swap is accepted only if the lower-left 2x2 of the copy, entries (3,1), (3,2),
			// (4,1) and (4,2), are all within threshold.
			if (System.Math.Max(System.Math.Abs(blockWork[7 + blockShift]), System.Math.Max(System.Math.Abs(blockWork[11 + blockShift]), System.Math.Max(System.Math.Abs(blockWork[8 + blockShift]), System.Math.Abs(blockWork[12 + blockShift])))) > threshold) {
				info = 1;
				return;
			}
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, order - first + 1, firstReflector, firstOffset, tau1, ref t, first + first * ldt + tBase, ldt, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), j4, 3, firstReflector, firstOffset, tau1, ref t, 1 + first * ldt + tBase, ldt, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, order - first + 1, secondReflector, secondOffset, tau2, ref t, j2 + first * ldt + tBase, ldt, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), j4, 3, secondReflector, secondOffset, tau2, ref t, 1 + j2 * ldt + tBase, ldt, ref work, workOffset);
			// These are the four lower-left entries just tested, now set to exact zeros in T.
			t[j3 + first * ldt + tBase] = 0;
			t[j3 + j2 * ldt + tBase] = 0;
			t[j4 + first * ldt + tBase] = 0;
			t[j4 + j2 * ldt + tBase] = 0;
			if (updateQ) {
				reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), order, 3, firstReflector, firstOffset, tau1, ref q, 1 + first * ldq + qBase, ldq, ref work, workOffset);
				reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), order, 3, secondReflector, secondOffset, tau2, ref q, 1 + j2 * ldq + qBase, ldq, ref work, workOffset);
			}
		} else {
			// For sizes (1,2), the input is (scale, X11, X12). It is generated with the third
			// entry as pivot and the vector taken from offset 0, and that pivot is then set to 1.
			reflector[1 + reflectorShift] = scale;
			reflector[2 + reflectorShift] = solution[3 + solutionShift];
			reflector[3 + reflectorShift] = solution[5 + solutionShift];
			matrixView.GenerateReflector(3, ref reflector[3 + reflectorShift], ref reflector, reflectorOffset, 1, ref tau);
			reflector[3 + reflectorShift] = 1;
			t11 = t[first + first * ldt + tBase];
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, 3, reflector, reflectorOffset, tau, ref blockWork, blockOffset, 4, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), 3, 3, reflector, reflectorOffset, tau, ref blockWork, blockOffset, 4, ref work, workOffset);
			// On the copy, (3,1) and (3,2) must be negligible and (3,3) must equal the old
			// T(first,first).
			if (System.Math.Max(System.Math.Abs(blockWork[7 + blockShift]), System.Math.Max(System.Math.Abs(blockWork[11 + blockShift]), System.Math.Abs(blockWork[15 + blockShift] - t11))) > threshold) {
				info = 1;
				return;
			}
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301057), 3, order - first + 1, reflector, reflectorOffset, tau, ref t, first + first * ldt + tBase, ldt, ref work, workOffset);
			reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), j2, 3, reflector, reflectorOffset, tau, ref t, 1 + first * ldt + tBase, ldt, ref work, workOffset);
			// The old 1x1 value t11 moves to T(j3,j3), and the entries left of it in row j3 become
			// exact zeros.
			t[j3 + first * ldt + tBase] = 0;
			t[j3 + j2 * ldt + tBase] = 0;
			t[j3 + j3 * ldt + tBase] = t11;
			if (updateQ) {
				reflectorApplier.ApplyReflector(ResourceStrings.Lookup(1472301210), order, 3, reflector, reflectorOffset, tau, ref q, 1 + first * ldq + qBase, ldq, ref work, workOffset);
			}
		}
		// When a 2x2 block has moved to first, Standardize rewrites its four entries in place and
		// returns a rotation. That rotation is applied to the rest of the two rows, the columns
		// above the block, and Q.
		if (size2 == 2) {
			schurStandardizer.Standardize(ref t[first + (first * ldt + tBase)], ref t[first + (j2 * ldt + tBase)], ref t[j2 + (first * ldt + tBase)], ref t[j2 + (j2 * ldt + tBase)], ref wr1, ref wi1, ref wr2, ref wi2, ref cs, ref sn);
			// The rotation count order - first - 1 covers the columns from first + 2 to the end.
			indexMap.ApplyRotation(order - first - 1, ref t, first + ((first + 2) * ldt + tBase), ldt, ref t, j2 + ((first + 2) * ldt + tBase), ldt, cs, sn);
			indexMap.ApplyRotation(first - 1, ref t, 1 + first * ldt + tBase, 1, ref t, 1 + j2 * ldt + tBase, 1, cs, sn);
			if (updateQ) {
				indexMap.ApplyRotation(order, ref q, 1 + first * ldq + qBase, 1, ref q, 1 + j2 * ldq + qBase, 1, cs, sn);
			}
		}
		if (size1 == 2) {
			// The old leading 2x2 block now starts at first + size2, which is first + 1 when size2
			// is 1.
			j3 = first + size2;
			j4 = j3 + 1;
			schurStandardizer.Standardize(ref t[j3 + (j3 * ldt + tBase)], ref t[j3 + (j4 * ldt + tBase)], ref t[j4 + (j3 * ldt + tBase)], ref t[j4 + (j4 * ldt + tBase)], ref wr1, ref wi1, ref wr2, ref wi2, ref cs, ref sn);
			// Columns right of this block exist only when j3 + 2 <= order.
			if (j3 + 2 <= order) {
				indexMap.ApplyRotation(order - j3 - 1, ref t, j3 + ((j3 + 2) * ldt + tBase), ldt, ref t, j4 + ((j3 + 2) * ldt + tBase), ldt, cs, sn);
			}
			indexMap.ApplyRotation(j3 - 1, ref t, 1 + j3 * ldt + tBase, 1, ref t, 1 + j4 * ldt + tBase, 1, cs, sn);
			if (updateQ) {
				indexMap.ApplyRotation(order, ref q, 1 + j3 * ldq + qBase, 1, ref q, 1 + j4 * ldq + qBase, 1, cs, sn);
			}
		}
	}
}

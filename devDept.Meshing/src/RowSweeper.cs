/// <summary>
/// Reduces the first rows of a rows×columns array, addressed 1-based through aOffset and lda, with
/// one reflector per row, from the last row up. For row index, MatrixView builds the reflector from
/// the diagonal entry and the last trailing columns of that row, storing its scalar in tau[index].
/// Sweeper then applies it to rows 1..index-1 over columns index..columns, which are reduced later.
/// When rows equals columns, tau is zeroed and the array is left unchanged.
/// </summary>
internal sealed class RowSweeper
{
	private MatrixView matrixView;

	private Sweeper sweeper;

	public RowSweeper(MatrixView matrixView, Sweeper sweeper)
	{
		this.matrixView = matrixView;
		this.sweeper = sweeper;
	}

	public RowSweeper()
	{
		MeshData meshData = new MeshData();
		Workspace workspace = new Workspace();
		HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
		ElementSet2 elementSet = new ElementSet2();
		Configuration configuration = new Configuration();
		LimitEvaluator limitEvaluator = new LimitEvaluator();
		ArrayMath arrayMath = new ArrayMath();
		ErrorLogger logger = new ErrorLogger();
		BlockCopier blockCopier = new BlockCopier(workspace);
		BlockAdder blockAdder = new BlockAdder(workspace);
		BlockScaler blockScaler = new BlockScaler(workspace);
		CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
		MatrixView view = new MatrixView(new Evaluator2(meshData, compositeSetup), hypotenuse, elementSet, configuration);
		BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, logger);
		BlockKernel blockKernel = new BlockKernel(logger);
		Sweeper rowSweeper = new Sweeper(limitEvaluator, arrayMath, blockWorkspace, blockKernel, meshData);
		matrixView = view;
		sweeper = rowSweeper;
	}

	public void ApplyRows(int rows, int columns, int trailing, ref double[] a, int aOffset, int lda, ref double[] tau, int tauOffset, ref double[] work, int workOffset)
	{
		int index = 0;
		int aBase = -1 - lda + aOffset;
		int tauBase = -1 + tauOffset;
		if (rows == 0)
		{
			return;
		}

		if (rows == columns)
		{
			index = 1;
			for (; index <= columns; index++)
			{
				tau[index + tauBase] = 0d;
			}

			return;
		}

		index = rows;
		for (; index >= 1; index += -1)
		{
			matrixView.GenerateReflector(trailing + 1, ref a[index + index * lda + aBase], ref a, index + (columns - trailing + 1) * lda + aBase, lda, ref tau[index + tauBase]);
			sweeper.ApplyReflector(ResourceStrings.Get(1472301466), index - 1, columns - index + 1, trailing, a, index + (columns - trailing + 1) * lda + aBase, lda, tau[index + tauBase], ref a, 1 + index * lda + aBase, lda, ref work, workOffset);
		}
	}
}

/*
 * Checks the order and the low and high limits, then, for each column from low to high - 1, has
 * MatrixView generate a reflector from that column's entries below the diagonal and has
 * BandFactorizer apply it twice to the matrix. ErrorLogger reports the first bad argument.
 */
using System;

internal sealed class SolverFacade
     {
		private BandFactorizer factorizer;
		private MatrixView matrixView;
		private ErrorLogger logger;

		public SolverFacade(BandFactorizer factorizer, MatrixView matrixView, ErrorLogger logger)
		{
			this.factorizer = factorizer;
			this.matrixView = matrixView;
			this.logger = logger;
		}

		/// <summary>
		/// Builds the default helper chain; only the band factorizer, the matrix view and the
		/// logger are kept.
		/// </summary>
		public SolverFacade()
		{
			var meshData = new MeshData();
			var errorLogger = new ErrorLogger();
			var workspace = new Workspace();
			var hypotenuse = new HypotenuseCalculator();
			var elementSet = new ElementSet2();
			var configuration = new Configuration();
			var blockWorkspace = new BlockWorkspace(meshData, errorLogger);
			var blockKernel = new BlockKernel(errorLogger);
			var bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, meshData);
			var blockCopier = new BlockCopier(workspace);
			var blockAdder = new BlockAdder(workspace);
			var blockScaler = new BlockScaler(workspace);
			var compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
			var view = new MatrixView(new Evaluator2(meshData, compositeSetup), hypotenuse, elementSet, configuration);

			factorizer = bandFactorizer;
			matrixView = view;
			logger = errorLogger;
		}

		/// <summary>
		/// Arguments are checked in order and only the first failure counts: info becomes -1, -2,
		/// -3 or -5 for order, low, high or leadingDim, and Report receives the positive position.
		/// For example, low 0 with order 4 reports 2. When high equals low, no column is processed.
		/// </summary>
		public void ComputeReflectors(int order, int low, int high, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
		{
			int column = 0;
			double saved = 0d;
			int matrixShift = -1 - leadingDim + matrixOffset;
			int tauShift = -1 + tauOffset;
			info = 0;
			if (order < 0)
			{
				info = -1;
			}
			else if (low < 1 || low > Math.Max(1, order))
			{
				info = -2;
			}
			else if (high < Math.Min(low, order) || high > order)
			{
				info = -3;
			}
			else if (leadingDim < Math.Max(1, order))
			{
				info = -5;
			}

			if (info != 0)
			{
				this.logger.Report(ResourceStrings.Lookup(1472301530), -info);
				return;
			}

			column = low;
			for (; column <= high - 1; column++)
			{
				// The reflector covers high - column entries, (column + 1, column) and then the
				// rest from row min(column + 2, order), so for the last column the start index
				// stays inside the matrix.
				this.matrixView.GenerateReflector(high - column, ref matrix[column + 1 + column * leadingDim + matrixShift], ref matrix, Math.Min(column + 2, order) + column * leadingDim + matrixShift, 1, ref tau[column + tauShift]);
				// Entry (column + 1, column) is saved after GenerateReflector has written it, set to 1
				// for both ApplyReflector calls, then restored. Both calls therefore read 1 there,
				// while the value GenerateReflector left stays in the matrix.
				saved = matrix[column + 1 + column * leadingDim + matrixShift];
				matrix[column + 1 + column * leadingDim + matrixShift] = 1d;
				// First update: rows 1 to high of columns column + 1 to high.
				this.factorizer.ApplyReflector(ResourceStrings.Lookup(1472301466), high, high - column, matrix, column + 1 + column * leadingDim + matrixShift, 1, tau[column + tauShift], ref matrix, 1 + (column + 1) * leadingDim + matrixShift, leadingDim, ref work, workOffset);
				// Second update: rows column + 1 to high of columns column + 1 to order.
				this.factorizer.ApplyReflector(ResourceStrings.Lookup(1472301323), high - column, order - column, matrix, column + 1 + column * leadingDim + matrixShift, 1, tau[column + tauShift], ref matrix, column + 1 + (column + 1) * leadingDim + matrixShift, leadingDim, ref work, workOffset);
				matrix[column + 1 + column * leadingDim + matrixShift] = saved;
			}
		}
	}

/// <summary>
/// Factors a rows-by-columns column-major matrix in place, one column at a time, as an LU
/// decomposition with partial pivoting. For each column, it picks the largest-magnitude entry at or
/// below the diagonal as pivot, records it in pivots, and swaps that row with the diagonal row. It
/// then scales the entries below the diagonal by the pivot and updates the trailing block. The
/// helper objects supply the max search, row swap, scaling, update kernel, a machine parameter and
/// error reporting, and the parameterless constructor wires up default instances of them.
/// </summary>
internal sealed class PivotedDecomposer {
    private Evaluator2 evaluator;

    private ColumnSearch columnSearch;

    private BlockKernel blockKernel;

    private Configuration configuration;

    private LevelCounter levelCounter;

    private ErrorLogger errorLogger;

    public PivotedDecomposer(Evaluator2 evaluator, ColumnSearch columnSearch, BlockKernel blockKernel, Configuration configuration, LevelCounter levelCounter, ErrorLogger errorLogger) {
        this.evaluator = evaluator;
        this.columnSearch = columnSearch;
        this.blockKernel = blockKernel;
        this.configuration = configuration;
        this.levelCounter = levelCounter;
        this.errorLogger = errorLogger;
    }

    public PivotedDecomposer() {
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        ColumnSearch search = new ColumnSearch();
        ErrorLogger logger = new ErrorLogger();
        Configuration config = new Configuration();
        LevelCounter counter = new LevelCounter();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 eval = new Evaluator2(data, setup);
        BlockKernel kernel = new BlockKernel(logger);
        this.evaluator = eval;
        this.columnSearch = search;
        this.blockKernel = kernel;
        this.configuration = config;
        this.levelCounter = counter;
        this.errorLogger = logger;
    }

    /// <summary>
    /// Indexing is 1-based: element (i, j) lives at offset + (i-1) + (j-1)*leadingDimension, so
    /// (1,1) is matrix[offset] and, with leadingDimension 5, (2,3) is matrix[offset+11]. info ends
    /// as -1, -2 or -4 for a bad argument, as the first column with a zero pivot, or as 0.
    /// </summary>
    public void Factorize(System.Int32 rows, System.Int32 columns, ref System.Double[] matrix, System.Int32 offset, System.Int32 leadingDimension, ref System.Int32[] pivots, System.Int32 pivotOffset, ref System.Int32 info) {
        System.Int32 column, baseIndex, row, pivot;
        System.Double safeMinimum = 0.0;
        row = 0;
        column = 0;
        pivot = 0;
        System.Int32 columnOffset = 0;
        baseIndex = -1 - leadingDimension + offset;
        System.Int32 pivotBase = -1 + pivotOffset;
        info = 0;
        if (rows < 0) {
            info = -1;
        }
        else if (columns < 0) {
            info = -2;
        }
        else if (leadingDimension < System.Math.Max(1, rows)) {
            info = -4;
        }

        if (info != 0) {
            this.errorLogger.Report(ResourceStrings.Lookup(1472302013), -info);
            return;
        }

        // Empty matrices are valid input and return with info 0.
        if (rows == 0 || columns == 0) {
            return;
        }

        safeMinimum = this.evaluator.QueryParameter(ResourceStrings.Lookup(1472301257));
        for (column = 1; column <= System.Math.Min(rows, columns); column++) {
            // pivot is a 1-based row index; pivots stores it starting at pivotOffset.
            pivot = column - 1 + this.columnSearch.IndexOfMaxAbs(rows - column + 1, matrix, column + column * leadingDimension + baseIndex, 1);
            pivots[column + pivotBase] = pivot;
            // A zero pivot skips the swap and the scaling, records the first such column in info,
            // and the loop continues.
            if (matrix[pivot + column * leadingDimension + baseIndex] != 0) {
                if (pivot != column) {
                    // Whole rows are swapped across all columns, so earlier multipliers move with
                    // their rows.
                    this.levelCounter.SwapVectors(columns, ref matrix, column + leadingDimension + baseIndex, leadingDimension, ref matrix, pivot + leadingDimension + baseIndex, leadingDimension);
                }

                if (column < rows) {
                    // The reciprocal is used only when the pivot magnitude is at least
                    // safeMinimum; smaller pivots divide each entry directly, since their
                    // reciprocal could overflow.
                    if (System.Math.Abs(matrix[column + column * leadingDimension + baseIndex]) >= safeMinimum) {
                        this.configuration.ScaleByStride(rows - column, 1 / matrix[column + column * leadingDimension + baseIndex], ref matrix, column + 1 + column * leadingDimension + baseIndex, 1);
                    }
                    else {
                        columnOffset = column * leadingDimension + baseIndex;
                        for (row = 1; row <= rows - column; row++) {
                            matrix[column + row + columnOffset] /= matrix[column + column * leadingDimension + baseIndex];
                        }
                    }
                }
            }
            else if (info == 0) {
                info = column;
            }

            // After the last column there is no trailing block. Otherwise the kernel gets alpha
            // -1.0, the column below the pivot, the row right of it, and the block starting at
            // (column+1, column+1).
            if (column < System.Math.Min(rows, columns)) {
                this.blockKernel.brv(rows - column, columns - column, -1.0, matrix, column + 1 + column * leadingDimension + baseIndex, 1, matrix, column + (column + 1) * leadingDimension + baseIndex, leadingDimension, ref matrix, column + 1 + (column + 1) * leadingDimension + baseIndex, leadingDimension);
            }
        }
    }
}

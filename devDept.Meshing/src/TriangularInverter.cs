/// <summary>
/// Overwrites a rows-by-columns column-major matrix, whose first reflectorCount rows hold
/// elementary reflectors with their scales in scales, with the explicit matrix those reflectors
/// produce. Rows past reflectorCount start as unit rows. The reflectors are then applied from last
/// to first through BandFactorizer.ApplyReflector, with Configuration scaling each row tail.
/// Argument errors are reported through ErrorLogger as a positive code and stop the call.
/// </summary>
internal sealed class TriangularInverter
{
    private BandFactorizer factorizer;
    private Configuration configuration;
    private ErrorLogger errorLogger;


    public TriangularInverter(BandFactorizer bandFactorizer, Configuration config, ErrorLogger logger)
    {
        factorizer = bandFactorizer;
        configuration = config;
        errorLogger = logger;
    }


    public TriangularInverter()
    {
        var meshData = new MeshData();
        var logger = new ErrorLogger();
        var config = new Configuration();
        var workspace = new BlockWorkspace(meshData, logger);
        var kernel = new BlockKernel(logger);
        var bandFactorizer = new BandFactorizer(workspace, kernel, meshData);
        factorizer = bandFactorizer;
        configuration = config;
        errorLogger = logger;
    }


    public void InvertTriangularFactor(int rows, int columns, int reflectorCount, ref double[] matrix, int matrixOffset, int stride,
                    double[] scales, int scalesOffset, ref double[] work, int workOffset, ref int info)
    {
        int index = 0;
        int row;
        int column = 0;
        row = 0;
        int matrixBase, scalesBase;
        int columnBase = 0;
        // 1-based column-major addressing: entry (r, c) is matrix[r + c * stride + matrixBase],
        // and scales is 1-based too.
        matrixBase = -1 - stride + matrixOffset;
        scalesBase = -1 + scalesOffset;
        info = 0;
        if (rows < 0)
        {
            info = -1;
        }
        else if (columns < rows)
        {
            info = -2;
        }
        else if (reflectorCount < 0 || reflectorCount > rows)
        {
            info = -3;
        }
        else if (stride < System.Math.Max(1, rows))
        {
            info = -5;
        }
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472302860), -info);
            return;
        }
        if (rows <= 0)
        {
            return;
        }
        // In every column, rows reflectorCount + 1 to rows are cleared and given a 1 on the
        // diagonal, so those rows start as unit rows.
        if (reflectorCount < rows)
        {
            column = 1;
            for (; column <= columns; column++)
            {
                columnBase = column * stride + matrixBase;
                row = reflectorCount + 1;
                for (; row <= rows; row++)
                {
                    matrix[row + columnBase] = 0d;
                }
                if (column > reflectorCount && column <= rows)
                {
                    matrix[column + column * stride + matrixBase] = 1d;
                }
            }
        }
        index = reflectorCount;
        // Going from the last reflector to the first lets each one act on rows that are already
        // built below it.
        for (; index >= 1; index += -1)
        {
            if (index < columns)
            {
                if (index < rows)
                {
                    // A temporary 1 on the diagonal makes row index the full reflector vector,
                    // which ApplyReflector applies to the rows beneath it, from column index
                    // onward.
                    matrix[index + index * stride + matrixBase] = 1d;
                    factorizer.ApplyReflector(ResourceStrings.Lookup(1472301466), rows - index, columns - index + 1, matrix,
                            index + index * stride + matrixBase, stride, scales[index + scalesBase], ref matrix,
                            index + 1 + index * stride + matrixBase, stride, ref work, workOffset);
                }
                // Row index becomes the unit row minus tau times the reflector: entries right of
                // the diagonal are scaled by -tau, the diagonal is set to 1 - tau, and entries
                // left of it are zeroed. With tau 0 the row becomes a unit row.
                configuration.ScaleByStride(columns - index, -scales[index + scalesBase], ref matrix, index + (index + 1) * stride + matrixBase, stride);
            }
            matrix[index + index * stride + matrixBase] = 1d - scales[index + scalesBase];
            row = 1;
            for (; row <= index - 1; row++)
            {
                matrix[index + row * stride + matrixBase] = 0d;
            }
        }
    }
}

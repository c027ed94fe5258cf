internal sealed class BlockTransformer
{
    private BlockWorkspace blockWorkspace;
    private MatrixView matrixView;
    private Configuration configuration;

    public BlockTransformer(BlockWorkspace blockWorkspace, MatrixView matrixView, Configuration configuration)
    {
        this.blockWorkspace = blockWorkspace;
        this.matrixView = matrixView;
        this.configuration = configuration;
    }

    public BlockTransformer()
    {
        MeshData meshData = new MeshData();
        Configuration settings;
        ErrorLogger logger = new ErrorLogger();
        Workspace workspace = new Workspace();
        HypotenuseCalculator hypotenuseCalculator = new HypotenuseCalculator();
        ElementSet2 elementSet = new ElementSet2();
        settings = new Configuration();

        BlockWorkspace blocks = new BlockWorkspace(meshData, logger);
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        MatrixView view = new MatrixView(new Evaluator2(meshData, compositeSetup), hypotenuseCalculator, elementSet, settings);

        blockWorkspace = blocks;
        matrixView = view;
        configuration = settings;
    }

    /// <summary>
    /// Reduces the first blockSize rows and columns of the column-major rows×cols matrix to
    /// bidiagonal form. Writes diagonal, offDiagonal and the reflector factors tauQ and tauP, and
    /// builds X and Y. Only row and column step are written in matrix, so the trailing part is left
    /// without the update X and Y describe.
    /// </summary>
    public void ApplyBlockTransform(int rows, int cols, int blockSize, ref double[] matrix, int matrixOffset, int lda, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] xMatrix, int xOffset, int ldx, ref double[] yMatrix, int yOffset, int ldy)
    {
        int step = 0;
        // The 1-based element (i, j) sits at matrix[i + j·lda + matrixBase]. With offset 0 and lda
        // 5, (2, 3) maps to 11 = (2-1) + (3-1)·5. X and Y follow the same scheme.
        int matrixBase = -1 - lda + matrixOffset;
        int xBase, yBase, tauQBase, tauPBase;
        int diagonalBase = -1 + diagonalOffset;
        int offDiagonalBase = -1 + offDiagonalOffset;
        tauQBase = -1 + tauQOffset;
        tauPBase = -1 + tauPOffset;
        xBase = -1 - ldx + xOffset;
        yBase = -1 - ldy + yOffset;
        // Empty matrices return without writing any output.
        if (rows <= 0 || cols <= 0)
        {
            return;
        }

        // Tall or square input gives an upper bidiagonal: each step takes a column reflector
        // (tauQ, diagonal) and then a row reflector (tauP, offDiagonal).
        if (rows >= cols)
        {
            step = 1;
            for (; step <= blockSize; step++)
            {
                // Column step has not yet received the updates from earlier steps; these two
                // products subtract them using Y and X.
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step + 1, step - 1, -1d, matrix, step + lda + matrixBase, lda, yMatrix, step + ldy + yBase, ldy, 1d, ref matrix, step + step * lda + matrixBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step + 1, step - 1, -1d, xMatrix, step + ldx + xBase, ldx, matrix, 1 + step * lda + matrixBase, 1, 1d, ref matrix, step + step * lda + matrixBase, 1);
                // Min keeps the start index in range when the reflector has length 1 at the last
                // row.
                matrixView.GenerateReflector(rows - step + 1, ref matrix[step + step * lda + matrixBase], ref matrix, System.Math.Min(step + 1, rows) + step * lda + matrixBase, 1, ref tauQ[step + tauQBase]);
                diagonal[step + diagonalBase] = matrix[step + step * lda + matrixBase];
                // The last column of a tall matrix has no row reflector, so only the diagonal
                // entry is produced.
                if (step < cols)
                {
                    // The reflector is applied with a unit leading entry; its value was saved in
                    // diagonal just above. The entry stays 1 on return.
                    matrix[step + step * lda + matrixBase] = 1d;
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, cols - step, 1d, matrix, step + (step + 1) * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, step - 1, 1d, matrix, step + lda + matrixBase, lda, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step - 1, -1d, yMatrix, step + 1 + ldy + yBase, ldy, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step + 1, step - 1, 1d, xMatrix, step + ldx + xBase, ldx, matrix, step + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    configuration.ScaleByStride(cols - step, tauQ[step + tauQBase], ref yMatrix, step + 1 + step * ldy + yBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step, -1d, yMatrix, step + 1 + ldy + yBase, ldy, matrix, step + lda + matrixBase, lda, 1d, ref matrix, step + (step + 1) * lda + matrixBase, lda);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, xMatrix, step + ldx + xBase, ldx, 1d, ref matrix, step + (step + 1) * lda + matrixBase, lda);
                    // Min keeps the start column in range when fewer than two columns remain.
                    matrixView.GenerateReflector(cols - step, ref matrix[step + (step + 1) * lda + matrixBase], ref matrix, step + System.Math.Min(step + 2, cols) * lda + matrixBase, lda, ref tauP[step + tauPBase]);
                    offDiagonal[step + offDiagonalBase] = matrix[step + (step + 1) * lda + matrixBase];
                    matrix[step + (step + 1) * lda + matrixBase] = 1d;
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, cols - step, 1d, matrix, step + 1 + (step + 1) * lda + matrixBase, lda, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), cols - step, step, 1d, yMatrix, step + 1 + ldy + yBase, ldy, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step, -1d, matrix, step + 1 + lda + matrixBase, lda, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), step - 1, cols - step, 1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, matrix, step + (step + 1) * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                    blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, xMatrix, step + 1 + ldx + xBase, ldx, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                    configuration.ScaleByStride(rows - step, tauP[step + tauPBase], ref xMatrix, step + 1 + step * ldx + xBase, 1);
                }
            }

            return;
        }

        // Wide input reverses the order: a row reflector gives the diagonal, then a column
        // reflector below the diagonal gives offDiagonal, forming a lower bidiagonal.
        step = 1;
        for (; step <= blockSize; step++)
        {
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step + 1, step - 1, -1d, yMatrix, step + ldy + yBase, ldy, matrix, step + lda + matrixBase, lda, 1d, ref matrix, step + step * lda + matrixBase, lda);
            blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step - 1, cols - step + 1, -1d, matrix, 1 + step * lda + matrixBase, lda, xMatrix, step + ldx + xBase, ldx, 1d, ref matrix, step + step * lda + matrixBase, lda);
            matrixView.GenerateReflector(cols - step + 1, ref matrix[step + step * lda + matrixBase], ref matrix, step + System.Math.Min(step + 1, cols) * lda + matrixBase, lda, ref tauP[step + tauPBase]);
            diagonal[step + diagonalBase] = matrix[step + step * lda + matrixBase];
            // The last row of a wide matrix has no column reflector.
            if (step < rows)
            {
                matrix[step + step * lda + matrixBase] = 1d;
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, cols - step + 1, 1d, matrix, step + 1 + step * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), cols - step + 1, step - 1, 1d, yMatrix, step + ldy + yBase, ldy, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, matrix, step + 1 + lda + matrixBase, lda, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), step - 1, cols - step + 1, 1d, matrix, 1 + step * lda + matrixBase, lda, matrix, step + step * lda + matrixBase, lda, 0d, ref xMatrix, 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, xMatrix, step + 1 + ldx + xBase, ldx, xMatrix, 1 + step * ldx + xBase, 1, 1d, ref xMatrix, step + 1 + step * ldx + xBase, 1);
                configuration.ScaleByStride(rows - step, tauP[step + tauPBase], ref xMatrix, step + 1 + step * ldx + xBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step - 1, -1d, matrix, step + 1 + lda + matrixBase, lda, yMatrix, step + ldy + yBase, ldy, 1d, ref matrix, step + 1 + step * lda + matrixBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - step, step, -1d, xMatrix, step + 1 + ldx + xBase, ldx, matrix, 1 + step * lda + matrixBase, 1, 1d, ref matrix, step + 1 + step * lda + matrixBase, 1);
                matrixView.GenerateReflector(rows - step, ref matrix[step + 1 + step * lda + matrixBase], ref matrix, System.Math.Min(step + 2, rows) + step * lda + matrixBase, 1, ref tauQ[step + tauQBase]);
                offDiagonal[step + offDiagonalBase] = matrix[step + 1 + step * lda + matrixBase];
                matrix[step + 1 + step * lda + matrixBase] = 1d;
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, cols - step, 1d, matrix, step + 1 + (step + 1) * lda + matrixBase, lda, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, step - 1, 1d, matrix, step + 1 + lda + matrixBase, lda, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - step, step - 1, -1d, yMatrix, step + 1 + ldy + yBase, ldy, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - step, step, 1d, xMatrix, step + 1 + ldx + xBase, ldx, matrix, step + 1 + step * lda + matrixBase, 1, 0d, ref yMatrix, 1 + step * ldy + yBase, 1);
                blockWorkspace.MultiplyVector(ResourceStrings.Lookup(1472301421), step, cols - step, -1d, matrix, 1 + (step + 1) * lda + matrixBase, lda, yMatrix, 1 + step * ldy + yBase, 1, 1d, ref yMatrix, step + 1 + step * ldy + yBase, 1);
                configuration.ScaleByStride(cols - step, tauQ[step + tauQBase], ref yMatrix, step + 1 + step * ldy + yBase, 1);
            }
        }
    }
}

/*
 * Validates arguments for a column-major matrix, answers workspace-size queries, and splits the
 * work between one call to blockFactorizer.bwp on the leading part and a loop over trailing column
 * blocks. The leading (rowCount - blockedCount) by (columnCount - blockedCount) part is handled
 * first. Then each block of up to blockSize columns on the right goes through
 * FormTriangularFactor, ApplyTransformCases on the columns to its left, bwp on the block itself,
 * and zeroing of its lower rows. Block sizes come from assemblyCache.QueryBlockSize, and the first
 * entry of work carries back the workspace size.
 */
using devDept.Meshing;

internal sealed class BlockwiseSolver
{
    private MainSolver mainSolver;
    private ColumnSolver2 columnSolver;
    private lw blockFactorizer;
    private ErrorLogger logger;
    private AssemblyCache assemblyCache;
    public BlockwiseSolver(MainSolver mainSolver, ColumnSolver2 columnSolver, lw blockFactorizer, ErrorLogger logger, AssemblyCache assemblyCache)
    {
        this.mainSolver = mainSolver;
        this.columnSolver = columnSolver;
        this.blockFactorizer = blockFactorizer;
        this.logger = logger;
        this.assemblyCache = assemblyCache;
    }

    /// <summary>
    /// Builds every collaborator itself and gives all of them one shared ErrorLogger and one
    /// MeshData; this solver reports argument errors through that same logger.
    /// </summary>
    public BlockwiseSolver()
    {
        MeshData meshData = new MeshData();
        ArrayMath arrayMath = new ArrayMath();
        ErrorLogger sharedLogger = new ErrorLogger();
        Configuration configuration = new Configuration();
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, sharedLogger);
        ColumnSolver firstColumnSolver = new ColumnSolver(meshData, sharedLogger);
        BlockWorkspace workspace = new BlockWorkspace(meshData, sharedLogger);
        BandFactorizer2 bandFactorizer = new BandFactorizer2(meshData, sharedLogger);
        BlockKernel blockKernel = new BlockKernel(sharedLogger);
        mainSolver = new MainSolver(meshData, arrayMath, basisEvaluator, firstColumnSolver);
        columnSolver = new ColumnSolver2(workspace, bandFactorizer, meshData);
        blockFactorizer = new lw(new BandFactorizer(workspace, blockKernel, meshData), configuration, sharedLogger);
        logger = sharedLogger;
        assemblyCache = new AssemblyCache(patchData, dofMap);
    }

    public void SolveBlocks(int rowCount, int columnCount, int reflectorCount, ref double[] matrix, int matrixOffset, int leadingDimension, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int row, blockSize, blockWidth, column, blockedCount, workRows, zeroRow, crossover, matrixBase, optimalWork, columnBase;
        bool query = false;
        row = blockSize = blockWidth = column = blockedCount = workRows = zeroRow = crossover = optimalWork = columnBase = 0;
        int workSize, minBlock, workBase, tauBase;

        int innerInfo = 0;

        // Arrays are addressed 1-based through these bases: element (r, c) is matrix[r + c *
        // leadingDimension + matrixBase], so (1, 1) maps to matrixOffset, and work[1 + workBase]
        // is work[workOffset].
        matrixBase = -1 - leadingDimension + matrixOffset;
        tauBase = -1 + tauOffset;
        workBase = -1 + workOffset;

        info = 0;

        // A workLength of -1 only asks for the workspace size: arguments are still checked and
        // work[workOffset] is filled, but nothing is computed.
        query = (workLength == -1);
        // The checks are chained with else-if, so only the first failure is recorded; the
        // workLength check below runs only when all of these pass.
        if (rowCount < 0)
        {
            info = -1;
        }
        else if (columnCount < 0 || columnCount > rowCount)
        {
            info = -2;
        }
        else if (reflectorCount < 0 || reflectorCount > columnCount)
        {
            info = -3;
        }
        else if (leadingDimension < System.Math.Max(1, rowCount))
        {
            info = -5;
        }

        if (info == 0)
        {
            if (columnCount == 0)
            {
                workSize = 1;
            }
            else
            {
                // The preferred workspace is columnCount * blockSize, e.g. 100 columns with block
                // size 32 give 3200; it is written out before the workLength check, so a call
                // failing with -8 still returns it.
                blockSize = assemblyCache.QueryBlockSize(1, ResourceStrings.Lookup(1472302851), ResourceStrings.Lookup(1472301108), rowCount, columnCount, reflectorCount, -1);
                workSize = columnCount * blockSize;
            }

            work[1 + workBase] = workSize;
            if (workLength < System.Math.Max(1, columnCount) && !query)
            {
                info = -8;
            }
        }

        if (info != 0)
        {
            // Report receives the positive argument position, e.g. 5 when leadingDimension is too
            // small.
            logger.Report(ResourceStrings.Lookup(1472302851), -info);
            return;
        }

        if (query)
            return;

        if (columnCount <= 0)
            return;

        // Defaults: blocking needs a block of at least 2, crossover 0 lets every reflector be
        // blocked, and optimalWork falls back to columnCount, the smallest accepted workLength.
        minBlock = 2;
        crossover = 0;
        optimalWork = columnCount;
        // Blocking is considered only for a block size above 1 and below reflectorCount;
        // QueryBlockSize with 3 gives the crossover, clamped to at least 0.
        if (blockSize > 1 && blockSize < reflectorCount)
        {
            crossover = System.Math.Max(0, assemblyCache.QueryBlockSize(3, ResourceStrings.Lookup(1472302851), ResourceStrings.Lookup(1472301108), rowCount, columnCount, reflectorCount, -1));
            if (crossover < reflectorCount)
            {
                workRows = columnCount;
                optimalWork = workRows * blockSize;
                // With too little workspace the block shrinks to what fits, e.g. workLength 1000
                // over 100 work rows gives blockSize 10; QueryBlockSize with 2 sets the smallest
                // size, at least 2, below which blocking is dropped.
                if (workLength < optimalWork)
                {
                    blockSize = workLength / workRows;
                    minBlock = System.Math.Max(2, assemblyCache.QueryBlockSize(2, ResourceStrings.Lookup(1472302851), ResourceStrings.Lookup(1472301108), rowCount, columnCount, reflectorCount, -1));
                }
            }
        }

        if (blockSize >= minBlock && blockSize < reflectorCount && crossover < reflectorCount)
        {
            // Rounds reflectorCount - crossover up to a multiple of blockSize, capped at
            // reflectorCount: with 10 reflectors, crossover 3 and blockSize 4, (7 + 3) / 4 * 4 =
            // 8, so 8 reflectors go to blocks and 2 to the first bwp call.
            blockedCount = System.Math.Min(reflectorCount, (reflectorCount - crossover + blockSize - 1) / blockSize * blockSize);
            // The bottom blockedCount rows of the leading columns lie outside the rowCount -
            // blockedCount rows passed to bwp, so they are cleared here.
            for (column = 1; column <= columnCount - blockedCount; column++)
            {
                columnBase = column * leadingDimension + matrixBase;
                for (row = rowCount - blockedCount + 1; row <= rowCount; row++)
                {
                    matrix[row + columnBase] = 0.0;
                }
            }
        }
        else
        {
            blockedCount = 0;
        }

        // With blockedCount 0 this single call covers the whole matrix.
        blockFactorizer.bwp(rowCount - blockedCount, columnCount - blockedCount, reflectorCount - blockedCount, ref matrix, matrixOffset, leadingDimension, tau, tauOffset, ref work, workOffset, ref innerInfo);

        if (blockedCount > 0)
        {
            // Blocks run left to right; in the example above row takes 3 and then 7, and the loop
            // stops at 11. blockSize is at least minBlock here, so the loop always counts upward.
            row = reflectorCount - blockedCount + 1;
            while (blockSize >= 0 ? row <= reflectorCount : row >= reflectorCount)
            {
                blockWidth = System.Math.Min(blockSize, reflectorCount - row + 1);
                // Runs only when columns lie left of the block. FormTriangularFactor writes into
                // work with leading dimension workRows, which equals columnCount on this path.
                // ApplyTransformCases then updates the columnCount - reflectorCount + row - 1
                // columns to the left, using work past its first blockWidth rows as scratch.
                if ((columnCount - reflectorCount + row) > 1)
                {
                    columnSolver.FormTriangularFactor(ResourceStrings.Lookup(1472301874), ResourceStrings.Lookup(1472301567), rowCount - reflectorCount + row + blockWidth - 1, blockWidth, ref matrix, 1 + (columnCount - reflectorCount + row) * leadingDimension + matrixBase, leadingDimension, tau, row + tauBase, ref work, workOffset, workRows);
                    mainSolver.ApplyTransformCases(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301874), ResourceStrings.Lookup(1472301567), rowCount - reflectorCount + row + blockWidth - 1, columnCount - reflectorCount + row - 1, blockWidth, matrix, 1 + (columnCount - reflectorCount + row) * leadingDimension + matrixBase, leadingDimension, work, workOffset, workRows, ref matrix, matrixOffset, leadingDimension, ref work, blockWidth + 1 + workBase, workRows);
                }
                // The block has rowCount - reflectorCount + row + blockWidth - 1 active rows, and
                // its tau entries start at position row.
                blockFactorizer.bwp(rowCount - reflectorCount + row + blockWidth - 1, blockWidth, blockWidth, ref matrix, 1 + (columnCount - reflectorCount + row) * leadingDimension + matrixBase, leadingDimension, tau, row + tauBase, ref work, workOffset, ref innerInfo);
                // Rows from rowCount - reflectorCount + row + blockWidth down to rowCount are
                // cleared in each of the block's columns.
                for (column = columnCount - reflectorCount + row; column <= columnCount - reflectorCount + row + blockWidth - 1; column++)
                {
                    columnBase = column * leadingDimension + matrixBase;
                    for (zeroRow = rowCount - reflectorCount + row + blockWidth; zeroRow <= rowCount; zeroRow++)
                    {
                        matrix[zeroRow + columnBase] = 0.0;
                    }
                }

                row = row + blockSize;
            }
        }

        // Reports the workspace the chosen block size needed, or columnCount when blocking was
        // never considered.
        work[1 + workBase] = optimalWork;
    }

}

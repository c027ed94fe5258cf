/*
 * Works on the columns of a column-major matrix a, using 1-based indices, together with the
 * scalars in tau, by a blocked scheme. A cache query picks a block size, and the part past the
 * last full block is handed to the factorizer in one call. Earlier blocks are then processed from
 * last to first: each forms a triangular factor in work, applies it to the columns to its right,
 * and finishes its own columns with the factorizer. Argument errors go to the logger and leave
 * info negative, and workLength == -1 only reports the needed work size in work[workOffset].
 */
using System;
using System.Linq;

internal sealed class BandedTableFiller
{

  /// <summary>
  /// Collaborators used by FillRecursiveTable: cache supplies block sizes, blockSolver forms each
  /// block's triangular factor, mainSolver applies it, factorizer handles each block and the
  /// trailing part, and logger receives argument errors.
  /// </summary>
  private MainSolver mainSolver;
  private ColumnSolver2 blockSolver;
  private QrFactorizer factorizer;
  private ErrorLogger logger;
  private AssemblyCache cache;

  public BandedTableFiller(MainSolver mainSolver, ColumnSolver2 blockSolver, QrFactorizer factorizer, ErrorLogger logger, AssemblyCache cache)
  {
    this.mainSolver = mainSolver;
    this.blockSolver = blockSolver;
    this.factorizer = factorizer;
    this.logger = logger;
    this.cache = cache;
  }

  /// <summary>
  /// Builds its own set of collaborators. One MeshData and one ErrorLogger are shared by every
  /// component that takes them, and one BlockWorkspace serves both ColumnSolver2 and the
  /// BandFactorizer inside QrFactorizer.
  /// </summary>
  public BandedTableFiller()
  {
    MeshData meshData = new MeshData();
    ArrayMath arrayMath = new ArrayMath();
    ErrorLogger errorLogger = new ErrorLogger();
    Configuration configuration = new Configuration();
    PatchData patchData = new PatchData();
    DofMap dofMap = new DofMap();
    BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
    ColumnSolver columnSolver = new ColumnSolver(meshData, errorLogger);
    MainSolver solver = new MainSolver(meshData, arrayMath, basisEvaluator, columnSolver);
    BlockWorkspace workspace = new BlockWorkspace(meshData, errorLogger);
    BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, errorLogger);
    ColumnSolver2 columnSolver2 = new ColumnSolver2(workspace, bandFactorizer2, meshData);
    BlockKernel blockKernel = new BlockKernel(errorLogger);
    QrFactorizer qrFactorizer = new QrFactorizer(new BandFactorizer(workspace, blockKernel, meshData), configuration, errorLogger);
    AssemblyCache assemblyCache = new AssemblyCache(patchData, dofMap);
    this.mainSolver = solver;
    this.blockSolver = columnSolver2;
    this.factorizer = qrFactorizer;
    this.logger = errorLogger;
    this.cache = assemblyCache;
  }

  /// <summary>
  /// Element (i, j) of a is a[i + j*lda + aShift], so (1, 1) is a[aOffset]; tau and work are
  /// shifted the same way. On return work[workOffset] holds the work size relied on. info is 0, or
  /// the negative position of the first bad argument: -1 rows, -2 columns, -3 reflectors, -5 lda,
  /// -8 workLength.
  /// </summary>
  public void FillRecursiveTable(int rows, int columns, int reflectors, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
  {
    int row, blockSize, kk, block, column, aShift, ldWork, inner, crossover, workspace, columnOffset, workShift;
    bool query = false;
    row = 0;
    block = 0;
    int ki, minBlock, tauShift, optimal;
    int innerInfo = 0;
    workspace = 0;
    column = 0;
    ki = 0;
    kk = 0;
    inner = 0;
    ldWork = 0;
    optimal = 0;
    blockSize = 0;
    minBlock = 0;
    crossover = 0;
    columnOffset = 0;
    aShift = -1 - lda + aOffset;
    tauShift = -1 + tauOffset;
    workShift = -1 + workOffset;
    info = 0;

    // Query kind 1 gives the preferred block size. The optimal work size, max(1, columns) times
    // that block size, is written before validation so a size query can read it.
    blockSize = cache.QueryBlockSize(1, ResourceStrings.Lookup(1472301891), ResourceStrings.Lookup(1472301108), rows, columns, reflectors, -1);
    optimal = Math.Max(1, columns) * blockSize;
    work[1 + workShift] = (double)optimal;
    query = (workLength == -1);
    if (rows < 0)
    {
      info = -1;
    }
    else if (columns < 0 || columns > rows)
    {
      info = -2;
    }
    else if (reflectors < 0 || reflectors > columns)
    {
      info = -3;
    }
    else if (lda < Math.Max(1, rows))
    {
      info = -5;
    }
    else if (workLength < Math.Max(1, columns) && !query)
    {
      info = -8;
    }
    // The logger receives the positive argument position.
    if (info != 0)
    {
      logger.Report(ResourceStrings.Lookup(1472301891), -info);
      return;
    }
    if (query)
    {
      return;
    }
    // columns can only be 0 here, so the minimal work size 1 is reported and a is left untouched.
    if (columns <= 0)
    {
      work[1 + workShift] = 1.0;
      return;
    }
    // The defaults mean the unblocked path, where workspace stays columns. Query kind 3 gives the
    // crossover below which blocking stops. When work is shorter than columns*blockSize, blockSize
    // shrinks to what fits, and query kind 2 gives the smallest block still used, at least 2.
    minBlock = 2;
    crossover = 0;
    workspace = columns;
    if (blockSize > 1 && blockSize < reflectors)
    {
      crossover = Math.Max(0, cache.QueryBlockSize(3, ResourceStrings.Lookup(1472301891), ResourceStrings.Lookup(1472301108), rows, columns, reflectors, -1));
      if (crossover < reflectors)
      {
        ldWork = columns;
        workspace = ldWork * blockSize;
        if (workLength < workspace)
        {
          blockSize = workLength / ldWork;
          minBlock = Math.Max(2, cache.QueryBlockSize(2, ResourceStrings.Lookup(1472301891), ResourceStrings.Lookup(1472301108), rows, columns, reflectors, -1));
        }
      }
    }
    // ki rounds reflectors - crossover - 1 down to a multiple of blockSize. Example: reflectors
    // 10, crossover 2 and blockSize 3 give ki = 6 and kk = 9, so blocks start at rows 7, 4 and 1,
    // and one reflector is left to the trailing call.
    if (blockSize >= minBlock && blockSize < reflectors && crossover < reflectors)
    {
      ki = (reflectors - crossover - 1) / blockSize * blockSize;
      kk = Math.Min(reflectors, ki + blockSize);
      column = kk + 1;
      // Rows 1..kk are zeroed in the columns to the right of the blocked part before the trailing
      // call.
      for (; column <= columns; column++)
      {
        columnOffset = column * lda + aShift;
        row = 1;
        for (; row <= kk; row++)
        {
          a[row + columnOffset] = 0.0;
        }
      }
    }
    else
    {
      kk = 0;
    }
    // The trailing (rows-kk) by (columns-kk) submatrix at element (kk+1, kk+1) is processed in one
    // call with reflectors-kk reflectors; when kk = 0 this is the whole matrix.
    if (kk < columns)
    {
      factorizer.ApplyQrFactorization(rows - kk, columns - kk, reflectors - kk, ref a, kk + 1 + (kk + 1) * lda + aShift, lda, tau, kk + 1 + tauShift, ref work, workOffset, ref innerInfo);
    }
    if (kk > 0)
    {
      // blockSize is at least 2 here, so the step is negative and block starts run from ki+1 down
      // to 1.
      for (row = ki + 1; -blockSize >= 0 ? row <= 1 : row >= 1; row += -blockSize)
      {
        // Only the first block can be short. For example, reflectors 10, crossover 0 and blockSize
        // 3 start at row 10 with a block of 1.
        block = Math.Min(blockSize, reflectors - row + 1);
        // Only blocks that have columns to their right form the factor in work, with leading
        // dimension ldWork, and apply it to columns row+block..columns. a is passed both as source
        // and target at different offsets, and work is passed from entry block+1 on.
        if (row + block <= columns)
        {
          blockSolver.FormTriangularFactor(ResourceStrings.Lookup(1472301545), ResourceStrings.Lookup(1472301567), rows - row + 1, block, ref a, row + row * lda + aShift, lda, tau, row + tauShift, ref work, workOffset, ldWork);
          mainSolver.ApplyTransformCases(ResourceStrings.Lookup(1472301323), ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301545), ResourceStrings.Lookup(1472301567), rows - row + 1, columns - row - block + 1, block, a, row + row * lda + aShift, lda, work, workOffset, ldWork, ref a, row + (row + block) * lda + aShift, lda, ref work, block + 1 + workShift, ldWork);
        }
        factorizer.ApplyQrFactorization(rows - row + 1, block, block, ref a, row + row * lda + aShift, lda, tau, row + tauShift, ref work, workOffset, ref innerInfo);
        // In the block's own columns, the rows above the block are zeroed.
        column = row;
        for (; column <= row + block - 1; column++)
        {
          columnOffset = column * lda + aShift;
          inner = 1;
          for (; inner <= row - 1; inner++)
          {
            a[inner + columnOffset] = 0.0;
          }
        }
      }
    }
    // Reports the work size actually relied on: columns, or columns*blockSize on the blocked path.
    work[1 + workShift] = (double)workspace;
  }
}

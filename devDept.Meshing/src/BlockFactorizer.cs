using devDept.Meshing; // mesh
using System;

/** @class BlockFactorizer
 *  Blocked reduction of a general matrix
 */
internal sealed class BlockFactorizer
{
  // Class members
  private BandSolver bandSolver;          // required class
  private BasisEvaluator basis;           // required class
  private BlockTransformer transformer;   // required class
  private ErrorLogger logger;             // required pointer
  private AssemblyCache cache;            // required pointer
  // Constructor
  public BlockFactorizer(BandSolver lu1, BasisEvaluator io1, BlockTransformer ma1, ErrorLogger le1, AssemblyCache so1)
  {
    this.bandSolver = lu1;
    this.basis = io1;
    this.transformer = ma1;
    this.logger = le1;
    this.cache = so1;
  }

  // Base constructor
  public BlockFactorizer()
  {

    ErrorLogger errorLogger = new ErrorLogger();    // Error handler

    MeshData meshData = new MeshData();
    Workspace space = new Workspace();
    BlockCopier copier = new BlockCopier(space);
    BlockAdder adder = new BlockAdder(space);
    BlockScaler scaler = new BlockScaler(space);

    Configuration config = new Configuration();

    MatrixView view = new MatrixView(new Evaluator2(meshData, new CompositeSetup(space, copier, adder, scaler)), new HypotenuseCalculator(), new ElementSet2(), config);

    PatchData patch = new PatchData();
    DofMap dofMap = new DofMap();
    AssemblyCache assemblyCache = new AssemblyCache(patch, dofMap);

    // Required classes
    BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
    BlockWorkspace workspace = new BlockWorkspace(meshData, errorLogger);
    BlockKernel kernel = new BlockKernel(errorLogger);
    BandFactorizer bandFactorizer = new BandFactorizer(workspace, kernel, meshData);
    BandSolver solver = new BandSolver(bandFactorizer, view, errorLogger);
    BlockTransformer blockTransformer = new BlockTransformer(workspace, view, config);

    this.bandSolver = solver;
    this.basis = basisEvaluator;
    this.transformer = blockTransformer;
    this.logger = errorLogger;
    this.cache = assemblyCache;
  }

  /** @brief Reduces a m by n matrix A blockwise
   *  @param m [in] first dimension of A
   *  @param n [in] second dimension of A
   *  @param a [in,out] matrix
   *  @param lda [in] leading dimension of A
   *  @param d [out] diagonal terms
   *  @param e [out] off-diagonal terms
   *  @param tauq [out] scalar factors of the left reflections
   *  @param taup [out] scalar factors of the right reflections
   *  @param work [in,out] workspace, on exit work[0] holds the size used
   *  @param lwork [in] size of the workspace, -1 for a size query only
   *  @param info [out] error code
   */
  public void FactorizeBlocked(int m, int n, ref double[] a, int aOffset, int lda, ref double[] d, int dOffset, ref double[] e, int eOffset, ref double[] tauq, int tauqOffset, ref double[] taup, int taupOffset, ref double[] work, int workOffset, int lwork, ref int info)
  {
    bool test;
    int i, j, bdim, cdim, mst2, nbmin, ldwrkx, ldwrky, lwkopt;
    int iinfo = 0;
    double ws;
    int aBase = -1 - lda + aOffset;
    int dBase = -1 + dOffset;
    int eBase = -1 + eOffset;
    int tauqBase = -1 + tauqOffset;
    int taupBase = -1 + taupOffset;
    int workBase = -1 + workOffset;
    //!***************************************************************
    //!**** CHECK INPUT ARGUMENTS
    //!***************************************************************
    info = 0;
    // The block size comes from a tuning query and is at least 1.
    bdim = Math.Max(1, this.cache.QueryBlockSize(1, ResourceStrings.Lookup(1472301486), ResourceStrings.Lookup(1472301108), m, n, -1, -1));
    // Optimal workspace size. For example m = 100, n = 80 and bdim = 32 give 5760. It is written
    // before the checks so a size query can read it.
    lwkopt = (m + n) * bdim;
    work[1 + workBase] = Convert.ToDouble(lwkopt);
    // lwork = -1 asks only for the size, and it skips the workspace-length check.
    test = lwork == -1;
    if (m < 0)
    {
      info = -1;
    }
    else if (n < 0)
    {
      info = -2;
    }
    else if (lda < Math.Max(1, m))
    {
      info = -4;
    }
    else if (lwork < Math.Max(1, Math.Max(m, n)) && !test)
    {
      info = -10;
    }
    if (info < 0)
    {
      this.logger.Report(ResourceStrings.Lookup(1472301486), -info);
      return;
    }
    if (test)
    {
      //!***************************************************************
      //!**** RETURN TO THE CALLING PROGRAM IF ONLY MEMORY REQUIREMENT
      //!***************************************************************
      return;
    }
    mst2 = Math.Min(m, n);
    if (mst2 == 0)
    {
      // For an empty matrix, work[1] reports 1.
      work[1 + workBase] = 1d;
      return;
    }
    // Default for the unblocked path: one vector of length max(m, n).
    ws = Math.Max(m, n);
    ldwrkx = m;
    ldwrky = n;
    // Blocking is used only when 1 < bdim < min(m, n); cdim is the crossover point where the
    // unblocked code takes over.
    if (bdim > 1 && bdim < mst2)
    {
      cdim = Math.Max(bdim, this.cache.QueryBlockSize(3, ResourceStrings.Lookup(1472301486), ResourceStrings.Lookup(1472301108), m, n, -1, -1));
      if (cdim < mst2)
      {
        ws = (m + n) * bdim;
        // If lwork is short, bdim shrinks to lwork/(m+n) while that is at least nbmin. Otherwise
        // bdim = 1 and cdim = mst2 make the loop run zero times.
        if (lwork < ws)
        {
          nbmin = this.cache.QueryBlockSize(2, ResourceStrings.Lookup(1472301486), ResourceStrings.Lookup(1472301108), m, n, -1, -1);
          if (lwork >= (m + n) * nbmin)
          {
            bdim = lwork / (m + n);
          }
          else
          {
            bdim = 1;
            cdim = mst2;
          }
        }
      }
    }
    else
    {
      cdim = mst2;
    }
    //!***************************************************************
    //!**** MAIN LOOP - REDUCTION (BLOCKWISE)
    //!***************************************************************
    i = 1;
    // bdim is at least 1 here, so only the test i <= mst2 - cdim applies.
    while (bdim >= 0 ? i <= mst2 - cdim : i >= mst2 - cdim)
    {
      //!***************************************************************
      //!** REDUCE THE PRESENT BLOCK AND BUILD THE UPDATE MATRICES
      //!***************************************************************
      this.transformer.ApplyBlockTransform(m - i + 1, n - i + 1, bdim, ref a, i + i * lda + aBase, lda, ref d, i + dBase, ref e, i + eBase, ref tauq, i + tauqBase, ref taup, i + taupBase, ref work, workOffset, ldwrkx, ref work, ldwrkx * bdim + 1 + workBase, ldwrky);
      //!***************************************************************
      //!** UPDATE THE TRAILING SUBMATRIX
      //!***************************************************************
      this.basis.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), m - i - bdim + 1, n - i - bdim + 1, bdim, -1d, a, i + bdim + i * lda + aBase, lda, work, ldwrkx * bdim + bdim + 1 + workBase, ldwrky, 1d, ref a, i + bdim + (i + bdim) * lda + aBase, lda);

      this.basis.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301268), m - i - bdim + 1, n - i - bdim + 1, bdim, -1d, work, bdim + 1 + workBase, ldwrkx, a, i + (i + bdim) * lda + aBase, lda, 1d, ref a, i + bdim + (i + bdim) * lda + aBase, lda);
      //!***************************************************************
      //!** COPY THE DIAGONAL AND OFF-DIAGONAL TERMS BACK INTO A
      //!***************************************************************
      if (m >= n)
      {
        // Puts d and e back into A: e goes on the superdiagonal when m >= n, and on the
        // subdiagonal otherwise.
        for (j = i; j <= i + bdim - 1; j++)
        {
          a[j + j * lda + aBase] = d[j + dBase];
          a[j + (j + 1) * lda + aBase] = e[j + eBase];
        }
      }
      else
      {
        for (j = i; j <= i + bdim - 1; j++)
        {
          a[j + j * lda + aBase] = d[j + dBase];
          a[j + 1 + j * lda + aBase] = e[j + eBase];
        }
      }
      i += bdim;
    }
    //!***************************************************************
    //!**** LAST BLOCK
    //!***************************************************************
    this.bandSolver.ComputeFactors(m - i + 1, n - i + 1, ref a, i + i * lda + aBase, lda, ref d, i + dBase, ref e, i + eBase, ref tauq, i + tauqBase, ref taup, i + taupBase, ref work, workOffset, ref iinfo);
    // Reports ws. On the blocked path it is (m+n) times the block size from before any shrinking
    // for a short workspace.
    work[1 + workBase] = ws;
    return;
  }
} // end of BlockFactorizer

using System;
using devDept.Meshing;

/** @class QrUpdater
 *  Blocked QR step with column pivoting on a trailing submatrix
 */
internal sealed class QrUpdater
{
  // Class members
  private BasisEvaluator basis;        // required class
  private BlockWorkspace workspace;    // required class
  private MatrixView matrixView;       // required class
  private LevelCounter counter;        // required class
  private ColumnSearch search;         // required class
  private Evaluator2 evaluator;        // required class
  private ElementSet2 normSet;         // required class
  // Constructor
  public QrUpdater(BasisEvaluator basis1, BlockWorkspace workspace1, MatrixView matrixView1, LevelCounter counter1, ColumnSearch search1, Evaluator2 evaluator1, ElementSet2 normSet1)
  {
    this.basis = basis1;
    this.workspace = workspace1;
    this.matrixView = matrixView1;
    this.counter = counter1;
    this.search = search1;
    this.evaluator = evaluator1;
    this.normSet = normSet1;
  }

  // Base constructor
  public QrUpdater()
  {
    MeshData meshData = new MeshData();
    ErrorLogger errorLogger = new ErrorLogger();    // Error handler
    Workspace space = new Workspace();
    HypotenuseCalculator hypot = new HypotenuseCalculator();
    ElementSet2 elements = new ElementSet2();
    Configuration config = new Configuration();
    LevelCounter levelCounter = new LevelCounter();
    ColumnSearch columnSearch = new ColumnSearch();
    BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
    BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, errorLogger);
    BlockCopier copier = new BlockCopier(space);
    BlockAdder adder = new BlockAdder(space);
    BlockScaler scaler = new BlockScaler(space);
    CompositeSetup setup = new CompositeSetup(space, copier, adder, scaler);
    Evaluator2 evaluator2 = new Evaluator2(meshData, setup);
    MatrixView view = new MatrixView(evaluator2, hypot, elements, config);

    this.basis = basisEvaluator;
    this.workspace = blockWorkspace;
    this.matrixView = view;
    this.counter = levelCounter;
    this.search = columnSearch;
    this.evaluator = evaluator2;
    this.normSet = elements;
  }

  /** @brief Factorizes up to blockSize pivoted columns of the trailing submatrix
   *  @param rows [in] number of rows of A
   *  @param cols [in] number of columns of A
   *  @param offset [in] number of rows already factorized
   *  @param blockSize [in] number of columns to factorize
   *  @param rank [out] number of columns actually factorized
   *  @param a [in,out] matrix A
   *  @param ierr values are not produced here
   */
  public void UpdateFactorization(int rows, int cols, int offset, int blockSize, ref int rank, ref double[] a, int aOffset, int lda, ref int[] jpvt, int jpvtOffset, ref double[] tau, int tauOffset, ref double[] vn1, int vn1Offset, ref double[] vn2, int vn2Offset, ref double[] auxv, int auxvOffset, ref double[] f, int fOffset, int ldf)
  {
    // One-based indexing: each *Base shifts an offset so that x[i + xBase] is element i. For A,
    // a[i + j*lda + aBase] is (i,j), and (1,1) lands on aOffset.
    int k = 0;
    int rk = 0;
    int jj;
    int pvt;
    int itemp;
    int fColBase;
    int lsticc = 0;
    double temp;
    double akk;
    double tol3z;
    int aBase = -1 - lda + aOffset;
    int jpvtBase = -1 + jpvtOffset;
    int tauBase = -1 + tauOffset;
    int vn1Base = -1 + vn1Offset;
    int vn2Base = -1 + vn2Offset;
    int auxvBase = -1 + auxvOffset;
    int fBase = -1 - ldf + fOffset;
    // Column norms are downdated only while rk is below min(rows, cols + offset).
    int lastrk = Math.Min(rows, cols + offset);
    // tol3z is the square root of a queried parameter; it is the threshold below which a downdated
    // norm is recomputed.
    tol3z = Math.Sqrt(this.evaluator.QueryParameter(ResourceStrings.Lookup(1472301140)));
    //!***************************************************************
    //!**** MAIN LOOP - ONE COLUMN AT A TIME
    //!***************************************************************
    while (k < blockSize && lsticc == 0)
    {
      k++;
      rk = offset + k;
      // Pivot column
      pvt = k - 1 + this.search.IndexOfMaxAbs(cols - k + 1, vn1, k + vn1Base, 1);
      if (pvt != k)
      {
        // Swaps whole columns of A and the first k-1 entries of the matching rows of F. vn1 and
        // vn2 at k are not kept, because column k is consumed in this step.
        this.counter.SwapVectors(rows, ref a, 1 + pvt * lda + aBase, 1, ref a, 1 + k * lda + aBase, 1);
        this.counter.SwapVectors(k - 1, ref f, pvt + ldf + fBase, ldf, ref f, k + ldf + fBase, ldf);
        itemp = jpvt[pvt + jpvtBase];
        jpvt[pvt + jpvtBase] = jpvt[k + jpvtBase];
        jpvt[k + jpvtBase] = itemp;
        vn1[pvt + vn1Base] = vn1[k + vn1Base];
        vn2[pvt + vn2Base] = vn2[k + vn2Base];
      }
      // Apply previous reflections to the current column
      if (k > 1)
      {
        // The trailing matrix is updated only at the end of the block, so column k first needs the
        // k-1 earlier reflections applied through F.
        this.workspace.MultiplyVector(ResourceStrings.Lookup(1472301268), rows - rk + 1, k - 1, -1d, a, rk + lda + aBase, lda, f, k + ldf + fBase, ldf, 1d, ref a, rk + k * lda + aBase, 1);
      }
      // Generate the reflection
      if (rk < rows)
      {
        this.matrixView.GenerateReflector(rows - rk + 1, ref a[rk + k * lda + aBase], ref a, rk + 1 + k * lda + aBase, 1, ref tau[k + tauBase]);
      }
      else
      {
        // On the last row the reflector has length 1.
        this.matrixView.GenerateReflector(1, ref a[rk + k * lda + aBase], ref a, rk + k * lda + aBase, 1, ref tau[k + tauBase]);
      }
      akk = a[rk + k * lda + aBase];
      // Sets the diagonal to 1 so the column serves as the full reflector vector in the products
      // below; akk is restored at the end of the step.
      a[rk + k * lda + aBase] = 1d;
      // Compute the k-th column of F
      if (k < cols)
      {
        this.workspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - rk + 1, cols - k, tau[k + tauBase], a, rk + (k + 1) * lda + aBase, lda, a, rk + k * lda + aBase, 1, 0d, ref f, k + 1 + k * ldf + fBase, 1);
      }
      fColBase = k * ldf + fBase;
      // Entries 1..k of F's column k are zeroed before the correction is added.
      for (jj = 1; jj <= k; jj++)
      {
        f[jj + fColBase] = 0d;
      }
      if (k > 1)
      {
        this.workspace.MultiplyVector(ResourceStrings.Lookup(1472301421), rows - rk + 1, k - 1, -tau[k + tauBase], a, rk + lda + aBase, lda, a, rk + k * lda + aBase, 1, 0d, ref auxv, 1 + auxvBase, 1);
        this.workspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols, k - 1, 1d, f, 1 + ldf + fBase, ldf, auxv, 1 + auxvBase, 1, 1d, ref f, 1 + k * ldf + fBase, 1);
      }
      // Update the current row of A
      if (k < cols)
      {
        // Only row rk of the trailing columns is updated now; the remaining rows wait for the
        // block update.
        this.workspace.MultiplyVector(ResourceStrings.Lookup(1472301268), cols - k, k, -1d, f, k + 1 + ldf + fBase, ldf, a, rk + lda + aBase, lda, 1d, ref a, rk + (k + 1) * lda + aBase, lda);
      }
      // Update the partial column norms
      if (rk < lastrk)
      {
        for (jj = k + 1; jj <= cols; jj++)
        {
          if (vn1[jj + vn1Base] != 0d)
          {
            // Downdate: vn1 *= sqrt(1 - (|a|/vn1)^2). For example |a| = 0.6 and vn1 = 1 give temp
            // = 0.64, and vn1 becomes 0.8.
            temp = Math.Abs(a[rk + jj * lda + aBase]) / vn1[jj + vn1Base];
            temp = Math.Max(0d, (1d + temp) * (1d - temp));
            // If too little of the norm is left relative to the reference vn2, the column is
            // flagged for a direct recomputation instead.
            if (temp * Math.Pow(vn1[jj + vn1Base] / vn2[jj + vn2Base], 2d) <= tol3z)
            {
              // Flagged columns form a list threaded through vn2: vn2 holds the previous head,
              // lsticc the new head, and 0 ends the list.
              vn2[jj + vn2Base] = Convert.ToDouble(lsticc);
              lsticc = jj;
            }
            else
            {
              vn1[jj + vn1Base] *= Math.Sqrt(temp);
            }
          }
        }
      }
      a[rk + k * lda + aBase] = akk;
    }
    rank = k;
    rk = offset + rank;
    //!***************************************************************
    //!**** UPDATE THE TRAILING SUBMATRIX
    //!***************************************************************
    if (rank < Math.Min(cols, rows - offset))
    {
      // The remaining trailing block gets A -= A(panel) * F' in one call, only when columns and
      // rows remain.
      this.basis.MultiplyAdd(ResourceStrings.Lookup(1472301268), ResourceStrings.Lookup(1472301421), rows - rk, cols - rank, rank, -1d, a, rk + 1 + lda + aBase, lda, f, rank + 1 + ldf + fBase, ldf, 1d, ref a, rk + 1 + (rank + 1) * lda + aBase, lda);
    }
    // Recompute the norms of the flagged columns
    while (lsticc > 0)
    {
      // The link was stored as a double, so it is rounded back to an index.
      itemp = (int)Math.Round(vn2[lsticc + vn2Base]);
      // The norm is recomputed from the rows below rk, and vn2 is reset to it as the new
      // reference.
      vn1[lsticc + vn1Base] = this.normSet.ScaledNorm(rows - rk, a, rk + 1 + lsticc * lda + aBase, 1);
      vn2[lsticc + vn2Base] = vn1[lsticc + vn1Base];
      lsticc = itemp;
    }
    return;
  }
} // end of QrUpdater

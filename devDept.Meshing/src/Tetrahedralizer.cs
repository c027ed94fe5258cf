/*
 * Validates the size and dimension arguments of a two-stage computation, then runs a MeshPipeline
 * step followed by a MeshRefiner4 step on the same arrays. The integer passed by reference as tau
 * carries the status: the argument checks set it negative, the pipeline may set it, and the
 * refiner runs only while it is still zero. The parameterless constructor builds both stages from
 * shared helper objects, including one ErrorLogger that every part reports to.
 */
using devDept.Meshing;  // mesh
using System;

/** @class Tetrahedralizer
 *  Checks the arguments and drives the pipeline and the refiner
 */
internal sealed class Tetrahedralizer
{
  // Class members
  private MeshPipeline pipeline;    // required class
  private MeshRefiner4 refiner;     // required class
  private ErrorLogger logger;       // required pointer
  // Constructor
  public Tetrahedralizer(MeshPipeline pipeline1, MeshRefiner4 refiner1, ErrorLogger logger1)
  {
    this.pipeline = pipeline1;
    this.refiner = refiner1;
    this.logger = logger1;
  }

  // Base constructor
  public Tetrahedralizer()
  {
    ColumnSearch search = new ColumnSearch();
    PatchData patch = new PatchData();
    DofMap dofMap = new DofMap();
    ArrayMath arrayMath = new ArrayMath();
    // This single logger is handed to the kernels, the pipeline and the refiner, so all their
    // reports go to the same handler as Generate's own.
    ErrorLogger errorLogger = new ErrorLogger();        // Error handler
    Configuration config = new Configuration();
    LevelCounter counter = new LevelCounter();
    MeshData meshData = new MeshData();
    RowPermuter permuter = new RowPermuter();
    AssemblyCache cache = new AssemblyCache(patch, dofMap);
    BlockKernel kernel = new BlockKernel(errorLogger);

    // Required classes
    KernelSet kernels = new KernelSet(search, kernel, config, counter, errorLogger);
    BasisEvaluator basis = new BasisEvaluator(meshData, errorLogger);
    ColumnUpdater updater = new ColumnUpdater(meshData, errorLogger);
    MeshPipeline meshPipeline = new MeshPipeline(search, cache, arrayMath, kernels, basis, kernel, permuter, config, counter, updater, errorLogger);
    BlockWorkspace workspace = new BlockWorkspace(meshData, errorLogger);
    ScaleKernel scale = new ScaleKernel(meshData, errorLogger);
    MeshRefiner4 meshRefiner = new MeshRefiner4(meshData, workspace, kernel, counter, scale, errorLogger);

    this.pipeline = meshPipeline;
    this.refiner = meshRefiner;
    this.logger = errorLogger;
  }

  public void Generate(int m, int n, int m1, int m2, ref double[] a, int mat1, int mat2, ref int[] ia, int s1, ref double[] rdiag, int s6, int s7, ref int tau)
  {
    // Cleared first so that a value left over from an earlier call cannot skip the stages.
    tau = 0;
    //!***************************************************************
    //!**** CHECK INPUT ARGUMENTS
    //!***************************************************************
    if (m < 0)
    {
      tau = -1;  // M must be >= 0
    }
    else if (n < 0)
    {
      tau = -2;  // N must be >= 0
    }
    else if (m1 < 0)
    {
      tau = -3;  // MAT1 must be >= 0
    }
    else if (m2 < 0)
    {
      tau = -4;  // MAT2 must be >= 0
    }
    else if (mat2 < (2 * n + m1 + 1))
    {
      tau = -6;  // MAT2 insufficient columns allocated
    }
    else if (s7 < Math.Max(m, 1))
    {
      tau = -9;  // LRDIAG must be >= Math.Max(M,1)
    }
    // Only the first failed check is recorded; the logger receives its position as a positive
    // number, for example 6 for the mat2 check.
    if (tau != 0)
    {
      this.logger.Report(ResourceStrings.Lookup(1472301249), -tau);
      return;
    }
    // bdr can change tau, and that result decides whether the refinement step runs.
    this.pipeline.bdr(m, m, n, m1, ref a, mat1, mat2, ref ia, s1, ref tau);
    if (tau == 0)
    {
      // Only rdiag and tau are passed by reference here; a, ia and the sizes are passed unchanged
      // from the pipeline step.
      this.refiner.cam(ResourceStrings.Lookup(1472301268), m, n, m1, m2, a, mat1, mat2, ia, s1, ref rdiag, s6, s7, ref tau);
    }
    return;
  }
} // end of Tetrahedralizer

/*
 * Runs a driver on an order-by-order matrix h stored column-major with leading dimension ldh,
 * writing results into wr and wi and optionally into z. After the argument checks it takes rows
 * outside the active range ilo..ihi straight from the diagonal. It then hands the active block to
 * blockSolver when order exceeds a queried block size, and to denseSolver otherwise. When
 * denseSolver reports a positive info, it retries through blockSolver. work[1] always ends at
 * least max(1, order).
 */
using System;

namespace devDept.Meshing {

internal sealed class SolverPipeline {
    private AssemblyCache    cache;
    private MeshData         mesh;
    private MatrixUpdater    updater;
    private qn               denseSolver;
    private kh               blockSolver;
    private BoundaryData     boundary;
    private ErrorLogger      logger;
    /// <summary>
    /// paddedMatrix is a 49 by 49 column-major scratch matrix (7^4 = 2401 doubles) and paddedWork
    /// holds 49 doubles; both are used when a small matrix is retried at size 49, and both persist
    /// between calls.
    /// </summary>
    private double[] paddedMatrix = new double[7 * 7 * 7 * 7];
    private double[] paddedWork = new double[7 * 7];
    public SolverPipeline(AssemblyCache assemblyCache, MeshData meshData, MatrixUpdater matrixUpdater, qn qnSolver, 
              kh khSolver, BoundaryData boundaryData, ErrorLogger errorLogger) {
        cache = assemblyCache;
        mesh = meshData;
        updater = matrixUpdater;
        denseSolver = qnSolver;
        blockSolver = khSolver;
        boundary = boundaryData;
        logger = errorLogger;
    }
    /// <summary>
    /// Builds the whole solver graph from fresh instances, sharing one MeshData, ErrorLogger,
    /// evaluator and other helpers among the stages. Only seven of the objects are kept in fields;
    /// the others are reached only through the objects that received them.
    /// </summary>
    public SolverPipeline() {
        PatchData patchData = new PatchData();
        DofMap dofMap = new DofMap();
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        ArrayMath arrayMath = new ArrayMath();
        bt btStage = new bt();
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        ElementSet2 elementSet = new ElementSet2();
        Configuration configuration = new Configuration();
        IndexMap indexMap = new IndexMap();
        LimitEvaluator limitEvaluator = new LimitEvaluator();
        ErrorLogger errorLogger = new ErrorLogger();
        ModelBuilder modelBuilder = new ModelBuilder();
        ColumnSearch columnSearch = new ColumnSearch();
        LevelCounter levelCounter = new LevelCounter();
        hw hwStage = new hw();
        // Each stage is built after everything its constructor takes, so kh, which takes most of
        // the earlier stages, comes last.
        AssemblyCache assemblyCache = new AssemblyCache(patchData, dofMap);
        MatrixUpdater matrixUpdater = new MatrixUpdater(meshData);
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup composite = new CompositeSetup(workspace, 
                           copier, 
                           adder, 
                           scaler);
        Evaluator2 evaluator = new Evaluator2(meshData, composite);
        hq hqStage = new hq(evaluator, hypotenuse);
        MatrixView matrixView = new MatrixView(evaluator, hypotenuse, elementSet, configuration);
        qn qnSolver = new qn(evaluator, arrayMath, btStage, hqStage, matrixView, indexMap);
        BlockWorkspace blockWorkspace = new BlockWorkspace(meshData, errorLogger);
        BlockKernel blockKernel = new BlockKernel(errorLogger);
        BandFactorizer bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, meshData);
        ia iaStage = new ia(bandFactorizer, matrixView, errorLogger);
        BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
        ColumnSolver columnSolver = new ColumnSolver(meshData, errorLogger);
        BandFactorizer2 bandFactorizer2 = new BandFactorizer2(meshData, errorLogger);
        ch chStage = new ch(limitEvaluator, arrayMath, basisEvaluator, blockWorkspace, matrixUpdater, matrixView, configuration, columnSolver, bandFactorizer2);
        MainSolver mainSolver = new MainSolver(meshData, arrayMath, basisEvaluator, columnSolver);
        na naStage = new na(limitEvaluator, iaStage, basisEvaluator, chStage, mainSolver, columnSolver, errorLogger, assemblyCache);
        BoundaryData boundaryData = new BoundaryData(meshData);
        ColumnSolver2 columnSolver2 = new ColumnSolver2(blockWorkspace, bandFactorizer2, meshData);
        QrFactorizer qrFactorizer = new QrFactorizer(bandFactorizer, configuration, errorLogger);
        CoefficientBuilder coefficientBuilder = new CoefficientBuilder(new BandedTableFiller(mainSolver, columnSolver2, qrFactorizer, errorLogger, assemblyCache), errorLogger, assemblyCache);
        qw qwStage = new qw(modelBuilder, meshData);
        an anStage = new an(meshData, blockWorkspace, blockKernel);
        ContactSolver contactSolver = new ContactSolver(evaluator);
        ls lsStage = new ls(columnSearch, evaluator, arrayMath, levelCounter);
        jm jmStage = new jm(evaluator, qwStage, matrixUpdater, hqStage, matrixView, anStage, contactSolver, lsStage, indexMap);
        kn knStage = new kn(meshData, jmStage, errorLogger);
        mw mwStage = new mw(evaluator, arrayMath, naStage, basisEvaluator, btStage, matrixUpdater, qnSolver, hqStage, bandFactorizer, matrixView, boundaryData, coefficientBuilder, knStage);
        dl dlStage = new dl(evaluator, 
                              basisEvaluator, 
                              btStage, 
                              matrixUpdater, 
                              hwStage, 
                              matrixView, 
                              boundaryData, columnSolver);
        ai aiStage = new ai(assemblyCache, 
                          matrixUpdater, qnSolver, hqStage, 
                          mwStage, 
                          dlStage);
        pb pbStage = new pb(evaluator, assemblyCache, arrayMath, naStage, basisEvaluator, btStage, matrixUpdater, qnSolver, hqStage, aiStage, 
                        bandFactorizer, matrixView, boundaryData, coefficientBuilder, 
                        knStage);
        kh khSolver = new kh(assemblyCache, 
                         matrixUpdater, 
                         qnSolver, hqStage, 
                         pbStage, 
                         aiStage, 
                         dlStage);
        cache = assemblyCache; mesh = meshData; updater = matrixUpdater; denseSolver = qnSolver; blockSolver = khSolver; boundary = boundaryData; logger = errorLogger;
        }
    public void SolveBanded(String job, String compz, int order, int ilo, int ihi, ref double[] h, 
               int hOffset, int ldh, ref double[] wr, int wrOffset, ref double[] wi, int wiOffset,
               ref double[] z, int zOffset, int ldz, ref double[] work, int workOffset, int lwork, ref int 
               info) {
        int k;
        bool wantT, wantZ;
        int workBase, nmin, hBase;
        int paddedOffset = 0;
        int kbot;
        bool initZ, workQuery;
        int wrBase, wiBase;
        int paddedBase = -50;
        int paddedWorkOffset = 0;
        k = 0;
        kbot = 0;
        nmin = 0;
        initZ = workQuery = wantT = wantZ = false;
        // The Base offsets turn 1-based indices into array positions, so h[i + j * ldh + hBase]
        // addresses row i, column j, which is h[hOffset + (i - 1) + (j - 1) * ldh].
        hBase = -1 - ldh + hOffset;
        wrBase = -1 + wrOffset;
        wiBase = -1 + wiOffset;
        workBase = -1 + workOffset;
        job = job.Substring(0, 1);
        compz = compz.Substring(0, 1);
        // Only the first letter of job and compz matters. initZ implies wantZ, and only with initZ
        // does this method fill z itself.
        wantT = mesh.SameLetter(job, ResourceStrings.Lookup(1472301257));
        initZ = mesh.SameLetter(compz, ResourceStrings.Lookup(1472301097));
        wantZ = initZ || mesh.SameLetter(compz, ResourceStrings.Lookup(1472301162));
        // work[1] is set before validation, so even a rejected call leaves max(1, order) there.
        work[1 + workBase] = System.Convert.ToDouble(System.Math.Max(1, order));
        workQuery = (lwork == -1);
        info = 0;
        // The checks run in argument order and stop at the first failure. info is minus the
        // argument's position when the offset parameters are not counted, e.g. -7 for ldh and -13
        // for lwork, and the logger gets the positive number.
        if (!mesh.SameLetter(job, ResourceStrings.Lookup(1472301226)) && !wantT) {
            info = -1;
        } else if (!mesh.SameLetter(compz, ResourceStrings.Lookup(1472301081)) && !wantZ) {
            info = -2;
        } else if (order < 0) {
            info = -3;
        } else if (ilo < 1 || ilo > System.Math.Max(1, order)) {
            // ilo must lie in 1..max(1, order) and ihi in min(ilo, order)..order, so order 0
            // accepts ilo = 1 and ihi = 0.
            info = -4;
        } else if (ihi < System.Math.Min(ilo, order) || ihi > order) {
            info = -5;
        } else if (ldh < System.Math.Max(1, order)) {
            info = -7;
        } else if (ldz < 1 || wantZ && ldz < System.Math.Max(1, order)) {
            info = -11;
        } else if (lwork < System.Math.Max(1, order) && !workQuery) {
            info = -13;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472302209), -info);
            return;
        }
        // An empty matrix needs no work beyond the checks.
        if (order == 0) {
            return;
        }
        // A query only asks blockSolver for its workspace need and returns max(max(1, order), that
        // value) in work[1], before the loops below fill wr and wi.
        if (workQuery) {
            blockSolver.bom(wantT, wantZ, order, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi,
                ref z, zOffset, ldz, ref work, workOffset, lwork, ref
                info);
            work[1 + workBase] = System.Math.Max(System.Convert.ToDouble(System.Math.Max(
                1, order)), work[1 + workBase]);
            return;
        }
        // Rows outside ilo..ihi take their diagonal entry with a zero in wi, e.g. order 6, ilo 2
        // and ihi 4 fill entries 1, 5 and 6.
        for (k = 1; k <= ilo - 1; k++) {
            wr[k + wrBase] = h[k + (k * ldh) + hBase];
            wi[k + wiBase] = 0.0D;
        }
        for (k = ihi + 1; k <= order; k++) {
            wr[k + wrBase] = h[k + (k * ldh) + hBase];
            wi[k + wiBase] = 0.0D;
        }
        // z is filled before the single-row shortcut, so with initZ the ilo == ihi case still
        // returns a filled z.
        if (initZ) {
            boundary.Fill(ResourceStrings.Lookup(1472301132), order, order, 0.0D, 1.0D, ref z, zOffset, ldz);
        }
        // With one active row, the diagonal entry is the whole answer for that row.
        if (ilo == ihi) {
            wr[ilo + wrBase] = h[ilo + (ilo * ldh) + hBase];
            wi[ilo + wiBase] = 0.0D;
            return;
        }
        nmin = cache.QueryBlockSize(12, ResourceStrings.Lookup(1472302209), 
                     nw.cfd(job, 1, 1) + nw.cfd(compz, 1, 1), order, ilo, ihi, lwork);
        // nmin is floored at 11, so a query answer of 75 stays 75 while -1 or 5 becomes 11; only
        // an order above nmin goes straight to blockSolver.
        nmin = System.Math.Max(11, nmin);
        if (order > nmin) {
            blockSolver.bom(wantT, wantZ, order, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi,
                ref z, zOffset, ldz, ref work, workOffset, lwork, ref
                info);
        } else {
            denseSolver.cvz(wantT, wantZ, order, ilo, ihi, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, 
                ref z, zOffset, ldz, ref info);
            // A positive info from denseSolver is kept as kbot and becomes the upper row bound of
            // the retry, while the later ilo and ihi arguments stay unchanged.
            if (info > 0) {
                kbot = info;
                // Orders of 49 and above retry in place; smaller ones are copied into the 49 by 49
                // scratch matrix so the retry runs at size 49.
                if (order >= 7 * 7) {
                    blockSolver.bom(wantT, wantZ, order, ilo, kbot, ref h, hOffset, ldh, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref work, workOffset, lwork, ref info);
                } else {
                    updater.CopyTriangle(ResourceStrings.Lookup(1472301132), order, order, h, hOffset, ldh, ref paddedMatrix, paddedOffset, 7 * 7);
                    // Entry (order + 1, order) is zeroed, e.g. (21, 20) at index 20 + 19 * 49 =
                    // 951 for order 20. Fill then writes zeros into columns order + 1 through 49
                    // across all 49 rows.
                    paddedMatrix[order + 1 + (order * 7 * 7) + paddedBase] = 0.0D;
                    boundary.Fill(ResourceStrings.Lookup(1472301132), 
                            7 * 7, 
                            7 * 7 - order, 0.0D, 
                            0.0D,
                            ref paddedMatrix, 1 + ((order + 1) * 7 * 7) + paddedBase, 7 * 7);
                    // The retry uses paddedWork, of length 49, as its workspace instead of the
                    // caller's work array.
                    blockSolver.bom(wantT, wantZ, 7 * 7, ilo, kbot, ref paddedMatrix, paddedOffset, 7 * 7, ref wr, wrOffset, ref wi, wiOffset, ilo, ihi, ref z, zOffset, ldz, ref paddedWork, paddedWorkOffset, 7 * 7, ref info);
                    // Results are copied back into h only when wantT is set or the retry failed,
                    // which is the same condition as the final fill below.
                    if (wantT || info != 0) {
                        updater.CopyTriangle(ResourceStrings.Lookup(1472301132), order, order, paddedMatrix, paddedOffset, 7 * 7, ref h, hOffset, ldh);
                    }
                }
            }
        }
        // When order exceeds 2, Fill writes zeros over the (order - 2)-square block starting at
        // row 3, column 1, whose diagonal is h's second subdiagonal, in the mode chosen by its
        // first argument.
        if (wantT || info != 0) {
            if (order > 2) {
                boundary.Fill(ResourceStrings.Lookup(1472301057), 
                        order - 2, 
                        order - 2, 
                        0.0D, 0.0D, 
                        ref h, 3 + ldh + hBase, ldh);
                }
            }
        // Ends with work[1] at least max(1, order), keeping any larger value the solver stored.
        work[1 + workBase] = System.Math.Max(Convert.ToDouble(System.Math.Max(1, order)), work[1 + workBase]);
    }
}
}

/*
 * Validates three job letters and the matrix sizes, then reduces a pair of column-major matrices A
 * (rowsA × columns) and B (rowsB × columns) that share their columns. B is processed first with
 * column pivoting, and the same pivots are applied to A. B's numerical rank then splits the
 * columns, and A's leading columns - rankB columns go through the same steps. Each step can carry
 * its result into leftMatrix, rightMatrix and the column matrix vectorMatrix. Every array is
 * addressed with 1-based (row, column) indices through per-array shift values. The default
 * constructor builds the whole collaborator graph around one band factorizer.
 */
using devDept.Meshing;
using System;

sealed class BlockUpdateEngine
{
    /// <summary>
    /// Collaborators set only by the constructors and read by ApplyPartitionedUpdate; meshData is
    /// used there only to compare job letters, and errorLogger only to report a bad argument.
    /// </summary>
    private MeshData meshData;
    private DenseSolver denseSolver;
    private BlockUpdater blockUpdater;
    private ColumnScaler columnScaler;
    private MatrixUpdater matrixUpdater;
    private PermutationHelper permutationHelper;
    private BoundaryData boundaryData;
    private QrFactorizer qrFactorizer;
    private ErrorEstimator2 errorEstimator;
    private Reflector reflector;
    private ErrorLogger errorLogger;

    #region Constructors
    /// <summary> Constructor. </summary>
    public BlockUpdateEngine (MeshData data, DenseSolver solver, BlockUpdater updater, ColumnScaler scaler, MatrixUpdater copier, PermutationHelper permutation, BoundaryData boundary, QrFactorizer factorizer, ErrorEstimator2 estimator, Reflector reflectorInstance, ErrorLogger logger)
    {
        // Stores the given instances as they are; nothing is checked for null here, so each one
        // must be usable before ApplyPartitionedUpdate runs.
        meshData = data;
        denseSolver = solver;
        blockUpdater = updater;
        columnScaler = scaler;
        matrixUpdater = copier;
        permutationHelper = permutation;
        boundaryData = boundary;
        qrFactorizer = factorizer;
        errorEstimator = estimator;
        reflector = reflectorInstance;
        errorLogger = logger;
    }
    /// <summary> Default constructor. </summary>
    public BlockUpdateEngine()
    {
        ErrorLogger logger;
        // One MeshData and one ErrorLogger are created and handed to every collaborator that takes
        // them, so all of them share the same data object and log to the same logger.
        MeshData data = new MeshData();
        logger = new ErrorLogger();

        // workspace backs the block copier, adder and scaler, which CompositeSetup combines for
        // Evaluator2.
        Workspace workspace = new Workspace();
        BandFactorizer bandFactorizer;
        MatrixView matrixView;
        ElementSet2 elementSet;
        Configuration configuration;
        Evaluator2 evaluator;
        BlockUpdater updater;
        ErrorEstimator2 estimator;
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();

        elementSet = new ElementSet2();

        configuration = new Configuration();
        LevelCounter levelCounter = new LevelCounter();
        ColumnSearch columnSearch = new ColumnSearch();

        PermutationHelper permutation = new PermutationHelper();
        BlockWorkspace blockWorkspace = new BlockWorkspace(data, logger);
        BlockKernel blockKernel = new BlockKernel(logger);
        // This single bandFactorizer instance goes to BlockUpdater, ErrorEstimator2, DenseSolver,
        // ColumnScaler, QrFactorizer and Reflector, so they all work against one object.
        bandFactorizer = new BandFactorizer(blockWorkspace, blockKernel, data);

        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        evaluator = new Evaluator2(data, setup);

        // matrixView is shared by the updater, the solver and the scaler built below.
        matrixView = new MatrixView(evaluator, hypotenuse, elementSet, configuration);

        updater = new BlockUpdater(bandFactorizer, matrixView, logger);

        estimator = new ErrorEstimator2(data, bandFactorizer, logger);


        // DenseSolver takes the updater, estimator, evaluator, elementSet and counters built
        // above, so it has to be constructed after all of them.
        DenseSolver solver = new DenseSolver(updater, bandFactorizer, matrixView, estimator, levelCounter, logger, columnSearch, evaluator, elementSet);
        ColumnScaler scaler = new ColumnScaler(bandFactorizer, matrixView, logger);
        MatrixUpdater copier = new MatrixUpdater(data);
        BoundaryData boundary = new BoundaryData(data);
        QrFactorizer factorizer = new QrFactorizer(bandFactorizer, configuration, logger);
        Reflector reflectorInstance = new Reflector(data, bandFactorizer, logger);

        // The fields take the same roles as in the other constructor.
        meshData = data;
        denseSolver = solver;
        blockUpdater = updater;
        columnScaler = scaler;
        matrixUpdater = copier;
        permutationHelper = permutation;
        boundaryData = boundary;
        qrFactorizer = factorizer;
        errorEstimator = estimator;
        reflector = reflectorInstance;
        errorLogger = logger;
    }
    #endregion
    #region Methods
    /// <summary> Reduces two matrices sharing their columns to upper triangular form and optionally accumulates the transformations. </summary>
    public void ApplyPartitionedUpdate (
            string leftJob
        ,
            string rightJob
        ,
            string vectorJob
        ,
            int rowsA
        ,
            int rowsB
        ,
            int columns
        ,
            ref double[] matrixA
        ,
            int offsetA
        ,
            int strideA
        ,
            ref double[] matrixB
        ,
            int offsetB
        ,
            int strideB
        ,
            double toleranceA
        ,
            double toleranceB
        ,
            ref int rankA
        ,
            ref int rankB
        ,
            ref double[] leftMatrix
        ,
            int leftOffset
        ,
            int leftStride
        ,
            ref double[] rightMatrix
        ,
            int rightOffset
        ,
            int rightStride
        ,
            ref double[] vectorMatrix
        ,
            int vectorOffset
        ,
            int vectorStride
        ,
            ref int[] pivots
        ,
            int pivotOffset
        ,
            ref double[] tau
        ,
            int tauOffset
        ,
            ref double[] work
        ,
            int workOffset
        ,
            ref int info
    )
    {
        // tau and work are passed to each step in turn. Every call that reads tau by value comes
        // after the ref call that last received tau, with no other ref call in between, and any
        // reordering of the steps must keep that.
        int row, col, shiftA;

        bool wantVectors;

        int columnA;

        bool wantLeft;

        int shiftB;

        bool forward;

        forward = false;

        wantVectors = false;

        wantLeft = false;

        bool wantRight = false;

        row = 0;

        col = 0;

        int columnB = 0;

        columnA = 0;

        // shiftA turns 1-based (row i, column j) into a position: matrixA[i + j*strideA + shiftA]
        // is matrixA[offsetA + (i-1) + (j-1)*strideA]. For strideA 4 and offsetA 0, element (2, 3)
        // is at 1 + 8 = 9. The other shift values work the same way for their own arrays.
        shiftA = -1 - strideA + offsetA;
        shiftB = -1 - strideB + offsetB;

        int shiftLeft = -1 - leftStride + leftOffset;

        int shiftPivots;

        int shiftRight = -1 - rightStride + rightOffset;

        // With shiftPivots, pivots[k + shiftPivots] is the k-th pivot counted from 1, so k = 1
        // maps to pivotOffset.
        shiftPivots = -1 + pivotOffset;

        // Only the first character of each job string is compared. Substring(0, 1) throws on an
        // empty string, and that happens before any argument check, so the job strings must be
        // non-empty.
        leftJob = leftJob.Substring(0, 1);
        rightJob = rightJob.Substring(0, 1);
        vectorJob = vectorJob.Substring(0, 1);

        // Each want flag is true when its job letter matches the letter looked up for it, as
        // decided by meshData.SameLetter.
        wantLeft = meshData.SameLetter(leftJob, ResourceStrings.Lookup(1472301065));
        wantRight = meshData.SameLetter(rightJob, ResourceStrings.Lookup(1472301162));
        wantVectors = meshData.SameLetter(vectorJob, ResourceStrings.Lookup(1472301735));

        forward = true;

        info = 0;

        // A job letter that matches neither its own letter nor the shared letter from
        // Lookup(1472301081) is rejected. Checks run in order and only the first failure is kept.
        // The negative code is the failing argument's place in the list when offset arguments are
        // not counted; for example strideA is eighth and gives -8.
        if (!wantLeft && !meshData.SameLetter(leftJob, ResourceStrings.Lookup(1472301081)))
        {
            info = -1;
        }
        else if (!wantRight && !meshData.SameLetter(rightJob, ResourceStrings.Lookup(1472301081)))
        {
            info = -2;
        }
        else if (!wantVectors && !meshData.SameLetter(vectorJob, ResourceStrings.Lookup(1472301081)))
        {
            info = -3;
        }
        else if (rowsA < 0)
        {
            info = -4;
        }
        else if (rowsB < 0)
        {
            info = -5;
        }
        else if (columns < 0)
        {
            info = -6;
        }
        else if (strideA < Math.Max(1, rowsA))
        {
            info = -8;
        }
        else if (strideB < Math.Max(1, rowsB))
        {
            info = -10;
        }
        else if (leftStride < 1 || (wantLeft && leftStride < rowsA))
        {
            info = -16;
        }
        else if (rightStride < 1 || (wantRight && rightStride < rowsB))
        {
            info = -18;
        }
        else if (vectorStride < 1 || (wantVectors && vectorStride < columns))
        {
            info = -20;
        }

        // On a bad argument the magnitude of the code is reported and the method returns with info
        // still negative, before pivots, ranks or any matrix is written.
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472302207), -info);

            return;
        }

        // All columns' pivots are zeroed before wy receives B, so it starts from an all-zero pivot
        // array.
        row = 1;

        for (; row <= columns; row++)
        {
            pivots[row + shiftPivots] = 0;
        }


        // wy is called even when rowsB or columns is 0; the rank loop below then yields rankB 0.
        denseSolver.wy(rowsB, columns, ref matrixB, offsetB, strideB, ref pivots, pivotOffset, ref tau, tauOffset, ref work, workOffset, ref info);

        // A is handed the pivots just produced for B, so both matrices are processed under one
        // column order, over all rowsA rows and all columns of A.
        permutationHelper.ApplyPermutation(
                (forward)
            ,
                rowsA
            ,
                columns
            ,
                ref matrixA
            ,
                offsetA
            ,
                strideA
            ,
                ref pivots
            ,
                pivotOffset
        );

        // rankB counts the diagonal entries of B (1..min(rowsB, columns)) whose magnitude exceeds
        // toleranceB, wherever they sit. For example, diagonals 5, 1e-10 and 0.3 with toleranceB
        // 1e-8 give rankB 2. rankB can never exceed min(rowsB, columns).
        rankB = 0;

        row = 1;
        for (; row <= Math.Min(rowsB, columns); row++)
        {
            if (Math.Abs(matrixB[row + row * strideB + shiftB]) > toleranceB)
            {
                rankB = rankB + 1;
            }
        }


        // rightMatrix is built from B before B is cleared below its diagonal further down. The
        // order is a rowsB × rowsB Fill, then a copy of B's below-diagonal part, then
        // ApplyQrFactorization with tau.
        if (wantRight)
        {
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rowsB
                ,
                    rowsB
                ,
                    0.0
                ,
                    0.0
                ,
                    ref rightMatrix
                ,
                    rightOffset
                ,
                    rightStride
            );

            if (rowsB > 1)
            {
                // Source and target offsets both name element (2, 1), since 2 + strideB + shiftB
                // equals offsetB + 1. Rows 2..rowsB are copied, so with rowsB 1 there is nothing
                // to copy.
                matrixUpdater.CopyTriangle(
                        ResourceStrings.Lookup(1472301340)
                    ,
                        rowsB - 1
                    ,
                        columns
                    ,
                        matrixB
                    ,
                        (2 + strideB + shiftB)
                    ,
                        strideB
                    ,
                        ref rightMatrix
                    ,
                        (2 + rightStride + shiftRight)
                    ,
                        rightStride
                );
            }


            // min(rowsB, columns) tau entries take part; this call runs before bfw, which also
            // receives tau by ref.
            qrFactorizer.ApplyQrFactorization(
                    rowsB
                ,
                    rowsB
                ,
                    Math.Min(rowsB, columns)
                ,
                    ref rightMatrix
                ,
                    rightOffset
                ,
                    rightStride
                ,
                    tau
                ,
                    tauOffset
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );
        }

        // Clears the entries below the diagonal of B's leading rankB × rankB block. For rankB 3
        // these are (2,1), (3,1) and (3,2).
        col = 1;

        for (; col <= rankB - 1; col++)
        {
            columnB = col * strideB + shiftB;

            row = col + 1;
            for (; row <= rankB; row++)
            {
                matrixB[row + columnB] = 0.0;
            }
        }

        // Rows rankB+1..rowsB of B, across all columns, go through Fill with 0.0; the offset rankB
        // + 1 + strideB + shiftB names element (rankB+1, 1).
        if (rowsB > rankB)
        {
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rowsB - rankB
                ,
                    columns
                ,
                    0.0
                ,
                    0.0
                ,
                    ref matrixB
                ,
                    (rankB + 1 + strideB + shiftB)
                ,
                    strideB
            );
        }

        // vectorMatrix is columns × columns. Fill gets 0.0 and 1.0 here, unlike the other calls,
        // and then B's pivots go to ApplyPermutation on it.
        if (wantVectors)
        {
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    columns
                ,
                    columns
                ,
                    0.0
                ,
                    1.0
                ,
                    ref vectorMatrix
                ,
                    vectorOffset
                ,
                    vectorStride
            );

            permutationHelper.ApplyPermutation(
                    (forward)
                ,
                    columns
                ,
                    columns
                ,
                    ref vectorMatrix
                ,
                    vectorOffset
                ,
                    vectorStride
                ,
                    ref pivots
                ,
                    pivotOffset
            );
        }


        // rankB is at most min(rowsB, columns), so the first test always holds. This block runs
        // exactly when columns > rankB.
        if (rowsB >= rankB && columns != rankB)
        {
            // bfw works on B's top rankB rows across all columns. cig then uses those rows and tau
            // to update the whole of A (rowsA × columns), with rankB as the count.
            columnScaler.bfw(
                    rankB
                ,
                    columns
                ,
                    ref matrixB
                ,
                    offsetB
                ,
                    strideB
                ,
                    ref tau
                ,
                    tauOffset
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );

            reflector.cig(
                    ResourceStrings.Lookup(1472301466)
                ,
                    ResourceStrings.Lookup(1472301421)
                ,
                    rowsA
                ,
                    columns
                ,
                    rankB
                ,
                    ref matrixB
                ,
                    offsetB
                ,
                    strideB
                ,
                    tau
                ,
                    tauOffset
                ,
                    ref matrixA
                ,
                    offsetA
                ,
                    strideA
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );


            // The same cig update is applied to vectorMatrix (columns × columns), so it follows
            // every change made to A's columns.
            if (wantVectors)
            {
                reflector.cig(
                        ResourceStrings.Lookup(1472301466)
                    ,
                        ResourceStrings.Lookup(1472301421)
                    ,
                        columns
                    ,
                        columns
                    ,
                        rankB
                    ,
                        ref matrixB
                    ,
                        offsetB
                    ,
                        strideB
                    ,
                        tau
                    ,
                        tauOffset
                    ,
                        ref vectorMatrix
                    ,
                        vectorOffset
                    ,
                        vectorStride
                    ,
                        ref work
                    ,
                        workOffset
                    ,
                        ref info
                );
            }


            // The first columns - rankB columns of B's top rankB rows go through Fill with 0.0,
            // which leaves B's nonzero part in its last rankB columns.
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rankB
                ,
                    columns - rankB
                ,
                    0.0
                ,
                    0.0
                ,
                    ref matrixB
                ,
                    offsetB
                ,
                    strideB
            );

            // Clears below a shifted diagonal in B's last rankB columns, where the diagonal row of
            // column col is col - columns + rankB. For columns 5 and rankB 2, column 4 clears row
            // 2 and column 5 clears nothing, so rows 1..2 × columns 4..5 are upper triangular.
            col = columns - rankB + 1;

            for (; col <= columns; col++)
            {
                columnB = col * strideB + shiftB;

                row = col - columns + rankB + 1;
                for (; row <= rankB; row++)
                {
                    matrixB[row + columnB] = 0.0;
                }
            }
        }

        // Only the first columns - rankB pivots are reset, because the second pass works on A's
        // leading columns - rankB columns only.
        row = 1;
        for (; row <= columns - rankB; row++)
        {
            pivots[row + shiftPivots] = 0;
        }

        // The trailing rankB columns of A, paired with B's block, get the same reflections through
        // ApplyUnblocked, starting at column columns - rankB + 1.
        denseSolver.wy(rowsA, columns - rankB, ref matrixA, offsetA, strideA, ref pivots, pivotOffset, ref tau, tauOffset, ref work, workOffset, ref info);

        // rankA is counted like rankB, but over A's leading columns - rankB columns and with
        // toleranceA, so rankA ≤ min(rowsA, columns - rankB).
        rankA = 0;

        row = 1;
        for (; row <= Math.Min(rowsA, columns - rankB); row++)
        {
            if (Math.Abs(matrixA[row + row * strideA + shiftA]) > toleranceA)
            {
                rankA = rankA + 1;
            }
        }


        // The target offset 1 + (columns - rankB + 1)*strideA + shiftA names element (1, columns -
        // rankB + 1); for columns 5 and rankB 2 that is column 4. The reflector count min(rowsA,
        // columns - rankB) is read from A's leading columns.
        errorEstimator.ApplyUnblocked(
                ResourceStrings.Lookup(1472301323)
            ,
                ResourceStrings.Lookup(1472301421)
            ,
                rowsA
            ,
                rankB
            ,
                Math.Min(rowsA, columns - rankB)
            ,
                ref matrixA
            ,
                offsetA
            ,
                strideA
            ,
                tau
            ,
                tauOffset
            ,
                ref matrixA
            ,
                (1 + (columns - rankB + 1) * strideA + shiftA)
            ,
                strideA
            ,
                ref work
            ,
                workOffset
            ,
                ref info
        );

        // leftMatrix is built the same way as rightMatrix: a rowsA × rowsA Fill, a below-diagonal
        // copy from A's leading columns - rankB columns, then ApplyQrFactorization. The copy has
        // to come before A is cleared below its diagonal further down.
        if (wantLeft)
        {
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rowsA
                ,
                    rowsA
                ,
                    0.0
                ,
                    0.0
                ,
                    ref leftMatrix
                ,
                    leftOffset
                ,
                    leftStride
            );

            if (rowsA > 1)
            {
                matrixUpdater.CopyTriangle(
                        ResourceStrings.Lookup(1472301340)
                    ,
                        rowsA - 1
                    ,
                        columns - rankB
                    ,
                        matrixA
                    ,
                        2 + strideA + shiftA
                    ,
                        strideA
                    ,
                        ref leftMatrix
                    ,
                        2 + leftStride + shiftLeft
                    ,
                        leftStride
                );
            }

            qrFactorizer.ApplyQrFactorization(
                    rowsA
                ,
                    rowsA
                ,
                    Math.Min(rowsA, columns - rankB)
                ,
                    ref leftMatrix
                ,
                    leftOffset
                ,
                    leftStride
                ,
                    tau
                ,
                    tauOffset
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );
        }

        // Only the first columns - rankB columns of vectorMatrix get A's pivots; its trailing
        // rankB columns keep the order set from B.
        if (wantVectors)
        {
            permutationHelper.ApplyPermutation(
                    (forward)
                ,
                    columns
                ,
                    columns - rankB
                ,
                    ref vectorMatrix
                ,
                    vectorOffset
                ,
                    vectorStride
                ,
                    ref pivots
                ,
                    pivotOffset
            );
        }

        // Clears below the diagonal of A's leading rankA × rankA block, as was done for B.
        col = 1;

        for (; col <= rankA - 1; col++)
        {
            columnA = col * strideA + shiftA;

            row = col + 1;
            for (; row <= rankA; row++)
            {
                matrixA[row + columnA] = 0.0;
            }
        }

        // Rows rankA+1..rowsA of A's leading columns - rankB columns go through Fill with 0.0,
        // starting at element (rankA+1, 1).
        if (rowsA > rankA)
        {
            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rowsA - rankA
                ,
                    columns - rankB
                ,
                    0.0
                ,
                    0.0
                ,
                    ref matrixA
                ,
                    rankA + 1 + strideA + shiftA
                ,
                    strideA
            );
        }

        // Runs when A's leading part has columns beyond rankA, and mirrors the B block. The steps
        // are bfw on A's top rankA rows, cig onto vectorMatrix, a Fill of the first columns -
        // rankB - rankA columns, and then clearing below a shifted diagonal.
        if (columns - rankB > rankA)
        {
            columnScaler.bfw(
                    rankA
                ,
                    columns - rankB
                ,
                    ref matrixA
                ,
                    offsetA
                ,
                    strideA
                ,
                    ref tau
                ,
                    tauOffset
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );

            if (wantVectors)
            {
                reflector.cig(
                        ResourceStrings.Lookup(1472301466)
                    ,
                        ResourceStrings.Lookup(1472301421)
                    ,
                        columns
                    ,
                        columns - rankB
                    ,
                        rankA
                    ,
                        ref matrixA
                    ,
                        offsetA
                    ,
                        strideA
                    ,
                        tau
                    ,
                        tauOffset
                    ,
                        ref vectorMatrix
                    ,
                        vectorOffset
                    ,
                        vectorStride
                    ,
                        ref work
                    ,
                        workOffset
                    ,
                        ref info
                );
            }

            boundaryData.Fill(
                    ResourceStrings.Lookup(1472301692)
                ,
                    rankA
                ,
                    columns - rankB - rankA
                ,
                    0.0
                ,
                    0.0
                ,
                    ref matrixA
                ,
                    offsetA
                ,
                    strideA
            );

            // For columns 6, rankB 2 and rankA 2, columns 3..4 are walked: column 3 clears row 2
            // and column 4 clears nothing.
            col = columns - rankB - rankA + 1;

            for (; col <= columns - rankB; col++)
            {
                columnA = col * strideA + shiftA;

                row = col - columns + rankB + rankA + 1;
                for (; row <= rankA; row++)
                {
                    matrixA[row + columnA] = 0.0;
                }
            }
        }

        // When A has rows below rankA, the block starting at (rankA+1, columns - rankB + 1), of
        // size rowsA - rankA rows by rankB columns, goes to aiv together with tau.
        if (rowsA > rankA)
        {
            blockUpdater.aiv(
                    rowsA - rankA
                ,
                    rankB
                ,
                    ref matrixA
                ,
                    (rankA + 1 + (columns - rankB + 1) * strideA + shiftA)
                ,
                    strideA
                ,
                    ref tau
                ,
                    tauOffset
                ,
                    ref work
                ,
                    workOffset
                ,
                    ref info
            );

            // leftMatrix columns rankA+1..rowsA are updated with min(rowsA - rankA, rankB)
            // reflectors taken from that block. The offset 1 + (rankA+1)*leftStride + shiftLeft
            // names element (1, rankA+1).
            if (wantLeft)
            {
                errorEstimator.ApplyUnblocked(
                        ResourceStrings.Lookup(1472301466)
                    ,
                        ResourceStrings.Lookup(1472301268)
                    ,
                        rowsA
                    ,
                        rowsA - rankA
                    ,
                        Math.Min(rowsA - rankA, rankB)
                    ,
                        ref matrixA
                    ,
                        (rankA + 1 + (columns - rankB + 1) * strideA + shiftA)
                    ,
                        strideA
                    ,
                        tau
                    ,
                        tauOffset
                    ,
                        ref leftMatrix
                    ,
                        (1 + (rankA + 1) * leftStride + shiftLeft)
                    ,
                        leftStride
                    ,
                        ref work
                    ,
                        workOffset
                    ,
                        ref info
                );
            }


            // In A's last rankB columns, entries from row col - columns + rankA + rankB + 1 down
            // to rowsA are cleared, which leaves an upper triangle starting at row rankA+1. For
            // columns 5, rankB 2, rankA 1 and rowsA 4, column 4 clears rows 3..4 and column 5
            // clears row 4.
            col = columns - rankB + 1;

            for (; col <= columns; col++)
            {
                columnA = col * strideA + shiftA;

                row = col - columns + rankA + rankB + 1;
                for (; row <= rowsA; row++)
                {
                    matrixA[row + columnA] = 0.0;
                }
            }
        }
    }
    #endregion
}

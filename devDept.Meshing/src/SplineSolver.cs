/*
 * Checks the problem sizes, scales the point array and both tolerances into a unit range, runs a
 * stepping pass and then a correction pass, and finally scales results back to the caller's units.
 * The parameterless constructor builds the whole collaborator graph itself. In that graph one
 * evaluator, one mesh data object, one workspace and one error logger are each shared by every
 * part that takes them. In akr the point, ind_x and work arrays are read with 1-based indices plus
 * an offset. The dwork and iwork arrays are split into consecutive slices that are handed to both
 * the stepper and the corrector.
 */
using System;

internal sealed class SplineSolver
{

    ArrayMath arrayMath;
    OptionSet optionSet;
    Scaler scaler;
    Stepper stepper;
    Corrector corrector;
    ErrorLogger errorLogger;


    public SplineSolver(ArrayMath arrayMath, OptionSet optionSet, Scaler scaler, Stepper stepper, Corrector corrector,
            ErrorLogger errorLogger)
    {
        this.arrayMath = arrayMath;
        this.optionSet = optionSet;
        this.scaler = scaler;
        this.stepper = stepper;
        this.corrector = corrector;
        this.errorLogger = errorLogger;
    }

    /// <summary>
    /// The same evaluator goes to the scaler, the stepper and the error estimator. The same
    /// workspace backs the block copier, adder and scaler and is also given to the corrector, so
    /// changing one instance here affects all of its users.
    /// </summary>
    public SplineSolver()
    {
        ArrayMath math = new ArrayMath();
        OptionSet options = new OptionSet();
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        ErrorLogger logger = new ErrorLogger();
        IndexMap indexMap = new IndexMap();
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        Bounds bounds = new Bounds();
        DoubleStack stack = new DoubleStack();
        ElementSet2 elements = new ElementSet2();
        CompositeSetup setup = new CompositeSetup(workspace, new BlockCopier(workspace),
            new BlockAdder(workspace), new BlockScaler(workspace));
        Evaluator2 evaluator = new Evaluator2(meshData, setup);
        Scaler scale = new Scaler(meshData, evaluator, logger);
        Stepper step = new Stepper(math, options, indexMap, logger, evaluator, hypotenuse);
        ErrorEstimator estimator = new ErrorEstimator(new ObserverHelper(evaluator), bounds, evaluator);
        BoundaryData boundary = new BoundaryData(meshData);
        Corrector correct = new Corrector(math, scale, estimator, boundary, logger, stack, workspace, elements);

        arrayMath = math;
        optionSet = options;
        scaler = scale;
        stepper = step;
        corrector = correct;
        errorLogger = logger;
    }

    /// <summary>
    /// On return info is 0 when the argument checks pass, or the negated position of the first bad
    /// argument. key and numbnd must each be 0 or 1, and lwork and npmax must each be at least n +
    /// maxfun + 1.
    /// </summary>
    public void akr(int key, int n, int maxfun,
                    int numbnd, ref double[] pts, int dim_num_pts, ref double[] fpts,
                    int dim_num_fpts,
                    ref double[] c__, int dim_num_c,
                    ref double dittol, ref double epstol,
                    ref int[] ipiv, int dim_num_ipiv, ref int[] ind_hist,
                    int dim_num_ind_hist,
                    ref int ierror, ref int[] it_hist, int dim_num_it_hist,
                    int lwork, ref double[] z__pts, int dim_num_z__pts,
                    int npmax, ref double[] ind_x, int dim_num_ind_x,
                    ref double[] yfit, int dim_num_yfit, ref double[] y,
                    int dim_num_y,
                    ref double[] bl, int dim_num_bl, ref int neval, ref double timef,
                    ref double time0, ref double[] dwork, int dim_num_dwork,
                    ref int[] iwork, int dim_num_iwork, ref int info)
    {
        double big;
        int neval_max;
        int ldy;
        int lc;
        int lb;
        int ub;
        int kc;
        int pl;
        int pu;
        int i__;
        int t;
        int l;
        int pts_off;
        int dwork_off;
        int iwork_off;
        int ind_x_off;

        big = 0.0;
        i__ = 0;
        // Each offset turns a 1-based index into a position past the caller's base index; with
        // dim_num_pts = 5, pts[1 + pts_off] is pts[5]. For ind_x the offset also subtracts npmax,
        // so column 2 starts exactly at dim_num_ind_x.
        pts_off = -1 + dim_num_pts;
        ind_x_off = -1 - npmax + dim_num_ind_x;
        dwork_off = -1 + dim_num_dwork;
        iwork_off = -1 + dim_num_iwork;

        //
        //  Check input.
        //
        info = 0;

        //
        //  Overall workspace requirements.
        //
        neval_max = n + maxfun + 1;
        // One row is added per bound slot, so ldy is neval_max when numbnd is 0 and neval_max + 1
        // when it is 1.
        ldy = neval_max + numbnd;

        // The checks run in order and only the first failure is recorded, so a bad key hides any
        // later bad size.
        if (key < 0 || key > 1)
        {
            info = -1;
        }
        else if (n < 1)
        {
            info = -2;
        }
        else if (maxfun < 1)
        {
            info = -3;
        }
        else if (numbnd < 0 || numbnd > 1)
        {
            info = -4;
        }
        else if (lwork < neval_max)
        {
            info = -14;
        }
        else if (npmax < neval_max)
        {
            info = -16;
        }

        //
        //  If there's been an error in the calling arguments,
        //  write a message and terminate.
        //
        if (info != 0)
        {
            // The message receives the positive argument position, and nothing is scaled or run.
            errorLogger.Report(ResourceStrings.Lookup(1472302686), -info);
            return;
        }

        // Example: with n = 2, maxfun = 3 and numbnd = 1, neval_max is 6 and ldy is 7. The dwork
        // slices then start at lc = 1, lb = 7, ub = 14 and kc = 21, and the iwork slices start at
        // pl = 1 and pu = 13.
        lc = 1;
        lb = lc + neval_max;
        ub = lb + ldy;
        kc = ub + ldy;
        pl = 1;
        pu = pl + neval_max + neval_max;

        //
        //  Initialisation
        //
        big = System.Math.Max(System.Math.Abs(dittol), System.Math.Abs(epstol));
        // This entry is cleared before the magnitude scan, so whatever it held does not enter big.
        pts[n + 1 + pts_off] = 0.0;
        for (i__ = 1; i__ <= neval_max; ++i__)
        {
            if (System.Math.Abs(pts[i__ + pts_off]) > big)
            {
                big = System.Math.Abs(pts[i__ + pts_off]);
            }
        }

        //
        //  Scale points and tolerances by the largest magnitude found
        //
        scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, big, 1.0, neval_max, 1, ref pts, dim_num_pts,
                   neval_max, ref info);
        // The tolerances are divided by the same big as the points, so their size relative to the
        // points is kept.
        dittol /= big;
        epstol /= big;

        //
        //  Main algorithm.
        //
        stepper.awo(key, n, maxfun, numbnd, ref neval, ref pts, dim_num_pts,
                   ref bl, dim_num_bl, ref dwork, lb + dwork_off, ref fpts, dim_num_fpts,
                   ref dwork, ub + dwork_off, ref c__, dim_num_c, ref dwork, kc + dwork_off,
                   dittol, epstol, ref dwork, lc + dwork_off, ref iwork, pl + iwork_off,
                   ref iwork, pu + iwork_off, ref ipiv, dim_num_ipiv, ref ind_hist,
                   dim_num_ind_hist, ref ierror, ref it_hist, dim_num_it_hist, lwork,
                   ref z__pts, dim_num_z__pts, npmax, ref timef, ref time0, ref info);

        // The corrector works only on the neval points that the stepper reported.
        corrector.bsu(key, neval, ref pts, dim_num_pts, ref bl, dim_num_bl,
                   ref fpts, dim_num_fpts, ref c__, dim_num_c, ref yfit, dim_num_yfit,
                   ref y, dim_num_y, npmax, ref dwork, lc + dwork_off,
                   ref dwork, lb + dwork_off, ref info);

        //
        //  Transform points back if returning to original variables
        //
        if (key == 1)
        {
            // With key == 1, the points and the lc workspace are copied into the second and third
            // columns of ind_x and returned there to the original variables.
            arrayMath.CopyVector(neval, pts, dim_num_pts, 1, ref ind_x, 1 + npmax + ind_x_off,
                       1);
            arrayMath.CopyVector(neval, dwork, lc + dwork_off, 1, ref ind_x,
                      1 + 2 * npmax + ind_x_off, 1);
            scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, 1.0, big, neval, 2, ref ind_x,
                       1 + npmax + ind_x_off, npmax, ref info);
        }

        // The factors are swapped from the first scaling, which undoes it over all neval_max
        // entries.
        scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, 1.0, big, neval_max, 1, ref pts, dim_num_pts,
                   neval_max, ref info);

        // t is the count of evaluated points and l the unused remainder; with neval_max = 6 and
        // neval = 4, l is 2.
        t = neval;
        l = neval_max - neval;
        optionSet.MergePermutation(t, l, pts, dim_num_pts, 1, -1, ref ipiv, dim_num_ipiv);
    }


} // class SplineSolver

/*
 * Recomputes the values d from dsigma and a vector z with one ErrorEstimator.cru call per index,
 * and stores in difl and difr the negated entries that cru writes into work. It then rebuilds z
 * from products of those results, forms one normalized vector per index, and projects it onto vf
 * and vl. Scaling, norms, dot products and copies go through the injected ArrayMath, Scaler,
 * ElementSet2, DoubleStack and Workspace helpers.
 */
using System;

internal sealed class Corrector {

    private ArrayMath arrayMath;

    private Scaler scaler;

    private ErrorEstimator estimator;

    private BoundaryData boundary;

    private ErrorLogger logger;

    private DoubleStack stack;

    private Workspace workspace;

    private ElementSet2 norms;

    public Corrector(ArrayMath arrayMath, Scaler scaler, ErrorEstimator estimator, BoundaryData boundary, ErrorLogger logger, DoubleStack stack, Workspace workspace, ElementSet2 norms) {
        this.arrayMath = arrayMath;

        this.scaler = scaler;

        this.estimator = estimator;

        this.boundary = boundary;

        this.logger = logger;

        this.stack = stack;

        this.workspace = workspace;

        this.norms = norms;
    }

    public Corrector() {
        Workspace newWorkspace;
        ErrorLogger errorLogger;
        Evaluator2 evaluator;
        ArrayMath newArrayMath;
        MeshData meshData = new MeshData();
        newWorkspace = new Workspace();
        errorLogger = new ErrorLogger();
        Bounds bounds = new Bounds();
        Scaler newScaler;
        DoubleStack doubleStack = new DoubleStack();
        ElementSet2 elementNorms = new ElementSet2();
        BlockCopier blockCopier = new BlockCopier(newWorkspace);
        BlockAdder blockAdder = new BlockAdder(newWorkspace);
        BlockScaler blockScaler = new BlockScaler(newWorkspace);
        CompositeSetup compositeSetup = new CompositeSetup(newWorkspace, blockCopier, blockAdder, blockScaler);
        evaluator = new Evaluator2(meshData, compositeSetup);
        newScaler = new Scaler(meshData, evaluator, errorLogger);
        ErrorEstimator errorEstimator = new ErrorEstimator(new ObserverHelper(evaluator), bounds, evaluator);
        BoundaryData boundaryData = new BoundaryData(meshData);
        newArrayMath = new ArrayMath();
        arrayMath = newArrayMath;
        scaler = newScaler;
        estimator = errorEstimator;
        boundary = boundaryData;
        logger = errorLogger;
        stack = doubleStack;
        workspace = newWorkspace;
        norms = elementNorms;
    }

    /// <summary>
    /// mode must be 0 or 1, count at least 1, and lddifr at least count; otherwise info is −1, −2
    /// or −9. With mode 1 the second column of difr also receives each vector's norm.
    /// </summary>
    public void ComputeDerivatives(int mode, int count, ref double[] d, int dOffset, ref double[] z, int zOffset, ref double[] vf, int vfOffset, ref double[] vl, int
        vlOffset, ref double[] difl, int
        diflOffset, ref double[] difr, int
        difrOffset, int lddifr, ref double[] dsigma, int
        dsigmaOffset, ref double[] work, int
        workOffset, ref int info) {
        int i = 0;
        int workBase, j, dsigmaBase, iwk3i;
        double diflj;
        int zBase, iwk2, iwk2i, iwk3;
        double dj, dsigj, difrj, dsigjp, rho, temp;
        int dBase, diflBase, difrBase, difrColumn;
        int iwk1 = 0;
        iwk2 = 0;
        iwk3 = 0;
        iwk2i = 0;
        iwk3i = 0;
        j = 0;
        dj = 0; dsigj = 0; difrj = 0; dsigjp = 0;
        diflj = 0;
        temp = 0;
        rho = 0;
        difrColumn = 0;
        dBase = -1 + dOffset;
        zBase = -1 + zOffset;
        diflBase = -1 + diflOffset;
        difrBase = -1 - lddifr + difrOffset;
        dsigmaBase = -1 + dsigmaOffset;
        workBase = -1 + workOffset;
        info = 0;
        if (mode < 0 || mode > 1) {
            info = -1;
        }
        else if (count < 1) {
            info = -2;
        }
        else if (lddifr < count) {
            info = -9;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472302688), -info);
            return;
        }
        // A single value needs no solve: d1 is |z1| and difl1 copies it.
        if (count == 1) {
            d[1 + dBase] = Math.Abs(z[1 + zBase]);
            difl[1 + diflBase] = d[1 + dBase];
            if (mode == 1) {
                difl[2 + diflBase] = 1;
                difr[1 + 2 * lddifr + difrBase] = 1;
            }
            return;
        }
        i = 1;
        for (; i <= count; i += 1) {
            dsigma[i + dsigmaBase] = workspace.Add(dsigma[i + dsigmaBase], dsigma[i + dsigmaBase]) - dsigma[i + dsigmaBase];
        }
        // work is split into three segments of count entries at 1, 1+count and 1+2·count; count 4
        // puts them at 1, 5 and 9, so work needs at least 3·count entries. iwk2i and iwk3i sit one
        // before their segment, so adding j reaches its j-th entry.
        iwk1 = 1;
        iwk2 = iwk1 + count;
        iwk3 = iwk2 + count;
        iwk2i = iwk2 - 1;
        iwk3i = iwk3 - 1;
        // z is rescaled through Scaler.ScaleMatrix using its norm rho, and rho is squared before
        // it is passed to cru.
        rho = norms.ScaledNorm(count, z, zOffset, 1);
        scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, rho, 1.0, count, 1, ref z, zOffset, count, ref info);
        rho = rho * rho;
        // Every entry of the third segment starts at 1.0 and then gathers, over all j, one factor
        // per index.
        boundary.Fill(ResourceStrings.Lookup(1472301132), count, 1, 1.0, 1.0, ref work, iwk3 + workBase, count);
        difrColumn = lddifr + difrBase;
        j = 1;
        for (; j <= count; j += 1) {
            // cru fills d[j] and the first two segments for index j. Any nonzero info stops the
            // method with vf and vl unchanged.
            estimator.cru(count, j, dsigma, dsigmaOffset, z, zOffset, ref work, iwk1 + workBase, rho, ref d[j + dBase], ref work, iwk2 + workBase,
                ref info);
            if (info != 0) {
                return;
            }
            work[iwk3i + j + workBase] = work[iwk3i + j + workBase] * work[j + workBase] * work[iwk2i + j + workBase];
            // difl[j] and difr[j,1] take the negated j-th and (j+1)-th entries of the first
            // segment.
            difl[j + diflBase] = -work[j + workBase];
            difr[j + difrColumn] = -work[j + 1 + workBase];
            i = 1;
            for (; i <= j - 1; i += 1) {
                work[iwk3i + i + workBase] = work[iwk3i + i + workBase] * work[i + workBase] * work[iwk2i + i + workBase] / (dsigma[i + dsigmaBase] - dsigma[j + dsigmaBase]) /
                    (dsigma[i + dsigmaBase] + dsigma[j + dsigmaBase]);
            }
            i = j + 1;
            for (; i <= count; i += 1) {
                work[iwk3i + i + workBase] = work[iwk3i + i + workBase] * work[i + workBase] * work[iwk2i + i + workBase] / (dsigma[i + dsigmaBase] - dsigma[j + dsigmaBase]) /
                    (dsigma[i + dsigmaBase] + dsigma[j + dsigmaBase]);
            }
        }
        i = 1;
        for (; i <= count; i += 1) {
            // Each new z keeps the sign of the old one, and its magnitude is the square root of
            // the product gathered for that index.
            z[i + zBase] = StringHelpers.CopySignDouble(Math.Sqrt(Math.Abs(work[iwk3i + i + workBase])), z[i + zBase]);
        }
        j = 1;
        for (; j <= count; j += 1) {
            diflj = difl[j + diflBase];
            dj = d[j + dBase];
            dsigj = -dsigma[j + dsigmaBase];
            // For j = count the neighbour terms keep stale values, but the loop over i > j is then
            // empty and never reads them.
            if (j < count) {
                difrj = -difr[j + lddifr + difrBase];
                dsigjp = -dsigma[j + 1 + dsigmaBase];
            }
            work[j + workBase] = -z[j + zBase] / diflj / (dsigma[j + dsigmaBase] + dj);
            i = 1;
            for (; i <= j - 1; i += 1) {
                work[i + workBase] = z[i + zBase] / (workspace.Add(dsigma[i + dsigmaBase], dsigj) - diflj) / (dsigma[i + dsigmaBase] + dj);
            }
            i = j + 1;
            for (; i <= count; i += 1) {
                work[i + workBase] = z[i + zBase] / (workspace.Add(dsigma[i + dsigmaBase], dsigjp) + difrj) / (dsigma[i + dsigmaBase] + dj);
            }
            // Each vector is normalized by its ScaledNorm temp before its dot products with vf and
            // vl are stored in the second and third segments.
            temp = norms.ScaledNorm(count, work, workOffset, 1);
            work[iwk2i + j + workBase] = stack.DotProduct(count, work, workOffset, 1, vf, vfOffset, 1) / temp;
            work[iwk3i + j + workBase] = stack.DotProduct(count, work, workOffset, 1, vl, vlOffset, 1) / temp;
            if (mode == 1) {
                difr[j + 2 * lddifr + difrBase] = temp;
            }
        }
        // vf and vl are overwritten only after every j is done, because each pass still reads
        // their original entries.
        arrayMath.CopyVector(count, work, iwk2 + workBase, 1, ref vf, vfOffset, 1);
        arrayMath.CopyVector(count, work, iwk3 + workBase, 1, ref vl, vlOffset, 1);
    }

}

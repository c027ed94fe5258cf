/*
 * Works on diag, of length upper+lower+1, together with the coupling values alpha and beta. It
 * scales all of them by their largest magnitude and lets Balancer.bgh produce a count and fill the
 * workspaces. Refiner2.ced then updates diag, left and right from them. Finally it restores the
 * scale and has OptionSet.MergePermutation build permutation from the two parts of diag, split at
 * that count. Both workspaces are divided into fixed regions shared by the two calls.
 */
using System;

internal sealed class PolynomialRootFinder {

    private OptionSet options;

    private Scaler scaler;

    private Balancer balancer;

    private Refiner2 refiner;

    private ErrorLogger logger;

    public PolynomialRootFinder(OptionSet options, Scaler scaler, Balancer balancer, Refiner2 refiner, ErrorLogger logger) {
        this.options = options;

        this.scaler = scaler;

        this.balancer = balancer;

        this.refiner = refiner;

        this.logger = logger;
    }

    public PolynomialRootFinder() {
        Workspace workspace;
        ErrorLogger errorLogger;
        Evaluator2 evaluator;
        OptionSet optionSet = new OptionSet();
        MeshData meshData = new MeshData();
        workspace = new Workspace();
        errorLogger = new ErrorLogger();
        ArrayMath arrayMath;
        Scaler newScaler;
        MatrixUpdater matrixUpdater;
        HypotenuseCalculator hypotenuse = new HypotenuseCalculator();
        arrayMath = new ArrayMath();
        IndexMap indexMap = new IndexMap();
        ElementSet2 norms = new ElementSet2();
        Bounds bounds = new Bounds();
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        evaluator = new Evaluator2(meshData, compositeSetup);
        newScaler = new Scaler(meshData, evaluator, errorLogger);
        matrixUpdater = new MatrixUpdater(meshData);
        BoundaryData boundaryData = new BoundaryData(meshData);
        Balancer newBalancer = new Balancer(evaluator, hypotenuse, arrayMath, matrixUpdater, optionSet, boundaryData, indexMap, errorLogger);
        BasisEvaluator basisEvaluator = new BasisEvaluator(meshData, errorLogger);
        ErrorEstimator estimator = new ErrorEstimator(new ObserverHelper(evaluator), bounds, evaluator);
        Refiner2 newRefiner = new Refiner2(workspace, norms, arrayMath, basisEvaluator, matrixUpdater, newScaler, estimator, errorLogger);
        options = optionSet;
        scaler = newScaler;
        balancer = newBalancer;
        refiner = newRefiner;
        logger = errorLogger;
    }

    /// <summary>
    /// upper and lower must be at least 1, and extra must be 0 or 1; otherwise info is −1, −2 or −3
    /// and nothing is modified.
    /// </summary>
    public void ComputeRoots(int upper, int lower, int extra, ref double[] diag, int diagOffset, ref double alpha, ref double beta, ref double[] left, int leftOffset, int
        leftStride, ref double[] right, int rightOffset, int
        rightStride, ref int[] permutation, int permutationOffset, ref int[] intWork, int
        intWorkOffset, ref double[] work, int
        workOffset, ref int info) {
        int size, workBase;
        double scale;
        int index, intWorkBase;
        int coltypIndex = 0;
        index = 0;
        int idxcIndex, sigmaIndex, u2Index, vt2Index, zIndex, deflatedCount, ldu2, ldvt2, extendedSize;
        int idxIndex = 0;
        idxcIndex = 0;
        int diagBase;
        int idxpIndex = 0;
        int qIndex = 0;
        sigmaIndex = 0;
        u2Index = 0;
        vt2Index = 0;
        zIndex = 0;
        deflatedCount = 0;
        int deflatedCopy = 0;
        ldu2 = 0;
        ldvt2 = 0;
        extendedSize = 0;
        size = 0;
        int firstCount = 0;
        int secondCount = 0;
        scale = 0;
        diagBase = -1 + diagOffset;
        intWorkBase = -1 + intWorkOffset;
        workBase = -1 + workOffset;
        info = 0;
        if (upper < 1) {
            info = -1;
        }
        else if (lower < 1) {
            info = -2;
        }
        else if (extra < 0 || extra > 1) {
            info = -3;
        }
        if (info != 0) {
            logger.Report(ResourceStrings.Lookup(1472302625), -info);
            return;
        }
        // extra adds one column to the extended size: upper 2, lower 3 and extra 1 give size 6 and
        // extendedSize 7.
        size = upper + lower + 1;
        extendedSize = size + extra;
        ldu2 = size;
        ldvt2 = extendedSize;
        // Double work layout: z (extendedSize), sigma (size), u2 (ldu2·size), vt2
        // (ldvt2·extendedSize), then q. The example above places them at 1, 8, 14, 50 and 99.
        zIndex = 1;
        sigmaIndex = zIndex + extendedSize;
        u2Index = sigmaIndex + size;
        vt2Index = u2Index + ldu2 * size;
        qIndex = vt2Index + ldvt2 * extendedSize;
        // The int work holds four regions of size entries, idx, idxc, coltyp and idxp, at 1,
        // 1+size, 1+2·size and 1+3·size.
        idxIndex = 1;
        idxcIndex = idxIndex + size;
        coltypIndex = idxcIndex + size;
        idxpIndex = coltypIndex + size;
        scale = Math.Max(Math.Abs(alpha), Math.Abs(beta));
        // Entry upper+1 is zeroed before the maximum scan, so it never affects scale: alpha −3,
        // beta 2 and a largest |diag| of 5 give scale 5 and alpha −0.6.
        diag[upper + 1 + diagBase] = 0;
        index = 1;
        for (; index <= size; index += 1) {
            if (Math.Abs(diag[index + diagBase]) > scale) {
                scale = Math.Abs(diag[index + diagBase]);
            }
        }
        scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, scale, 1.0, size, 1, ref diag, diagOffset, size, ref info);
        alpha = alpha / scale;
        beta = beta / scale;
        balancer.bgh(upper, lower, extra, ref deflatedCount, ref diag, diagOffset, ref work, zIndex + workBase, alpha, beta,
            ref left, leftOffset, leftStride, ref right, rightOffset, rightStride, ref work, sigmaIndex + workBase, ref work, u2Index + workBase, ldu2, ref work, vt2Index + workBase, ldvt2, ref intWork, idxpIndex + intWorkBase, ref intWork,
            idxIndex + intWorkBase, ref intWork, idxcIndex + intWorkBase, ref permutation, permutationOffset, ref intWork, coltypIndex + intWorkBase, ref info);
        // bgh returns the count by reference; ced receives it twice, once as a separate copy.
        deflatedCopy = deflatedCount;
        refiner.ced(upper, lower, extra, deflatedCount, ref diag, diagOffset, ref work, qIndex + workBase, deflatedCopy, ref work, sigmaIndex + workBase,
            ref left, leftOffset, leftStride, work, u2Index + workBase, ldu2, ref right, rightOffset, rightStride, ref work, vt2Index + workBase, ldvt2, intWork, idxcIndex + intWorkBase, intWork, coltypIndex + intWorkBase, ref
                    work, zIndex + workBase, ref info);
        // A nonzero info from ced returns with diag still scaled.
        if (info != 0) {
            return;
        }
        // Swapping the two factors reverses the earlier scaling.
        scaler.ScaleMatrix(ResourceStrings.Lookup(1472301148), 0, 0, 1.0, scale, size, 1, ref diag, diagOffset, size, ref info);
        firstCount = deflatedCount;
        secondCount = size - deflatedCount;
        // The first deflatedCount entries and the remaining size − deflatedCount are merged into
        // permutation with strides 1 and −1.
        options.MergePermutation(firstCount, secondCount, diag, diagOffset, 1, -1, ref permutation, permutationOffset);
    }

}

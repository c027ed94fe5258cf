/// <summary>
/// Runs one pass of an unshifted differential quotient-difference transform over entries
/// first..last of z, which holds four values per entry. pingPong selects which two slots of each
/// group are read and which are written. Along the way it tracks the smallest d and the smallest
/// new e. Through the ref outputs it returns the last three d values and the minimum reached before
/// each of the last two steps. A threshold read from the evaluator decides when a ratio may be
/// formed directly.
/// </summary>
internal sealed class TridiagonalSolver {
    private Evaluator2 evaluator;
    public TridiagonalSolver(Evaluator2 evaluator) {
        this.evaluator = evaluator;
    }
    /// <summary>
    /// Builds its own evaluator from a fresh MeshData and a workspace-based setup.
    /// </summary>
    public TridiagonalSolver() {
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 created = new Evaluator2(data, setup);
        evaluator = created;
    }
    public void SolveTridiagonalBlock(int first, int last, ref double[] z, int zStart, int pingPong, ref double dMin, ref double dMin1, ref double dMin2, ref double dN, ref double dNm1, ref double dNm2) {
        int zOffset;
        int j4 = 0;
        int j4p2 = 0;
        double d = 0d;
        double temp;
        double eMin = 0d;
        double safeMin = 0d;
        temp = 0d;
        // z is addressed 1-based: position j is z[j + zOffset], so j = 1 maps to zStart.
        zOffset = -1 + zStart;
        // Fewer than three entries (last - first < 2) return at once, leaving every ref output
        // unchanged.
        if (last - first - 1 <= 0) {
            return;
        }
        safeMin = evaluator.QueryParameter(ResourceStrings.Lookup(1472301193));
        // The starting d is the first entry's value at 4·first + pingPong - 3, and eMin starts
        // from the slot four positions further on.
        j4 = 4 * first + pingPong - 3;
        eMin = z[j4 + 4 + zOffset];
        d = z[j4 + zOffset];
        dMin = d;
        if (pingPong == 0) {
            j4 = 4 * first;
            // The loop stops two entries short of last. The last two steps are written out below
            // so that dNm2, dNm1, dN and the matching minima can be captured.
            for (; j4 <= 4 * (last - 3); j4 += 4) {
                z[j4 - 2 + zOffset] = d + z[j4 - 1 + zOffset];
                // A zero new value breaks the chain: the written e becomes 0, d restarts from the
                // next stored value, and dMin and eMin restart as well.
                if (z[j4 - 2 + zOffset] == 0d) {
                    z[j4 + zOffset] = 0d;
                    d = z[j4 + 1 + zOffset];
                    dMin = d;
                    eMin = 0d;
                } else if (safeMin * z[j4 + 1 + zOffset] < z[j4 - 2 + zOffset] && safeMin * z[j4 - 2 + zOffset] < z[j4 + 1 + zOffset]) {
                    temp = z[j4 + 1 + zOffset] / z[j4 - 2 + zOffset];
                    z[j4 + zOffset] = z[j4 - 1 + zOffset] * temp;
                    d *= temp;
                } else {
                    z[j4 + zOffset] = z[j4 + 1 + zOffset] * (z[j4 - 1 + zOffset] / z[j4 - 2 + zOffset]);
                    d = z[j4 + 1 + zOffset] * (d / z[j4 - 2 + zOffset]);
                }
                dMin = System.Math.Min(dMin, d);
                eMin = System.Math.Min(eMin, z[j4 + zOffset]);
            }
        } else {
            j4 = 4 * first;
            for (; j4 <= 4 * (last - 3); j4 += 4) {
                z[j4 - 3 + zOffset] = d + z[j4 + zOffset];
                if (z[j4 - 3 + zOffset] == 0d) {
                    z[j4 - 1 + zOffset] = 0d;
                    d = z[j4 + 2 + zOffset];
                    dMin = d;
                    eMin = 0d;
                } else if (safeMin * z[j4 + 2 + zOffset] < z[j4 - 3 + zOffset] && safeMin * z[j4 - 3 + zOffset] < z[j4 + 2 + zOffset]) {
                    temp = z[j4 + 2 + zOffset] / z[j4 - 3 + zOffset];
                    z[j4 - 1 + zOffset] = z[j4 + zOffset] * temp;
                    d *= temp;
                } else {
                    z[j4 - 1 + zOffset] = z[j4 + 2 + zOffset] * (z[j4 + zOffset] / z[j4 - 3 + zOffset]);
                    d = z[j4 + 2 + zOffset] * (d / z[j4 - 3 + zOffset]);
                }
                dMin = System.Math.Min(dMin, d);
                eMin = System.Math.Min(eMin, z[j4 - 1 + zOffset]);
            }
        }
        dNm2 = d;
        dMin2 = dMin;
        j4 = 4 * (last - 2) - pingPong;
        // j4p2 points the tail at the same slots the loops use: pingPong 0 gives j4 - 1 and
        // pingPong 1 gives j4 + 1. This arithmetic expects pingPong to be 0 or 1.
        j4p2 = j4 + 2 * pingPong - 1;
        z[j4 - 2 + zOffset] = dNm2 + z[j4p2 + zOffset];
        if (z[j4 - 2 + zOffset] == 0d) {
            z[j4 + zOffset] = 0d;
            dNm1 = z[j4p2 + 2 + zOffset];
            dMin = dNm1;
            eMin = 0d;
        } else if (safeMin * z[j4p2 + 2 + zOffset] < z[j4 - 2 + zOffset] && safeMin * z[j4 - 2 + zOffset] < z[j4p2 + 2 + zOffset]) {
            temp = z[j4p2 + 2 + zOffset] / z[j4 - 2 + zOffset];
            z[j4 + zOffset] = z[j4p2 + zOffset] * temp;
            dNm1 = dNm2 * temp;
        } else {
            z[j4 + zOffset] = z[j4p2 + 2 + zOffset] * (z[j4p2 + zOffset] / z[j4 - 2 + zOffset]);
            dNm1 = z[j4p2 + 2 + zOffset] * (dNm2 / z[j4 - 2 + zOffset]);
        }
        dMin = System.Math.Min(dMin, dNm1);
        dMin1 = dMin;
        j4 += 4;
        j4p2 = j4 + 2 * pingPong - 1;
        z[j4 - 2 + zOffset] = dNm1 + z[j4p2 + zOffset];
        if (z[j4 - 2 + zOffset] == 0d) {
            z[j4 + zOffset] = 0d;
            dN = z[j4p2 + 2 + zOffset];
            dMin = dN;
            eMin = 0d;
        } else if (safeMin * z[j4p2 + 2 + zOffset] < z[j4 - 2 + zOffset] && safeMin * z[j4 - 2 + zOffset] < z[j4p2 + 2 + zOffset]) {
            temp = z[j4p2 + 2 + zOffset] / z[j4 - 2 + zOffset];
            z[j4 + zOffset] = z[j4p2 + zOffset] * temp;
            dN = dNm1 * temp;
        } else {
            z[j4 + zOffset] = z[j4p2 + 2 + zOffset] * (z[j4p2 + zOffset] / z[j4 - 2 + zOffset]);
            dN = z[j4p2 + 2 + zOffset] * (dNm1 / z[j4 - 2 + zOffset]);
        }
        dMin = System.Math.Min(dMin, dN);
        // The final d is stored after the last written value, and eMin is stored at position
        // 4·last - pingPong.
        z[j4 + 2 + zOffset] = dN;
        z[4 * last - pingPong + zOffset] = eMin;
    }
}

/// <summary>
/// Answers parameter queries by the first letter of a code. The first query fills the cached values
/// from setup, later queries reuse them, and a letter that matches no branch gives 0.
/// </summary>
internal sealed class Evaluator2 {
    private MeshData meshData;
    private CompositeSetup setup;
    /// <summary>
    /// True until the first QueryParameter call, which is the only call that asks setup for the
    /// machine values.
    /// </summary>
    private bool firstCall;
    private double radix;
    private double maxExponent;
    private double minExponent;
    private double epsilon;
    private double precision;
    private double overflow;
    private double underflow;
    private double rounding;
    private double safeMinimum;
    private double mantissaDigits;
    public Evaluator2(MeshData meshData, CompositeSetup setup) {
        this.meshData = meshData;
        this.setup = setup;
        firstCall = true;
    }
    public Evaluator2() {
        MeshData data = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup composite = new CompositeSetup(workspace, copier, adder, scaler);
        meshData = data;
        setup = composite;
        firstCall = true;
    }
    public double QueryParameter(string code) {
        double result = 0d;
        int digits = 0;
        bool rounds = false;
        int radixValue = 0;
        int maxExp = 0;
        int minExp = 0;
        double reciprocal = 0d;
        // Only the first character is compared, so code must hold at least one character; an empty
        // or null string throws.
        code = code.Substring(0, 1);
        if (firstCall) {
            setup.GetMachineParameters(ref radixValue, ref digits, ref rounds, ref epsilon, ref minExp, ref underflow, ref maxExp, ref overflow);
            radix = radixValue;
            mantissaDigits = digits;
            // The epsilon returned by setup is replaced by one computed from radix and digits.
            // With radix 2 and 53 digits it is 2^-53 when rounding and 2^-52 otherwise, and
            // precision is that value times radix.
            if (rounds) {
                rounding = 1d;
                epsilon = System.Math.Pow(radix, 1 - digits) / 2d;
            } else {
                rounding = 0d;
                epsilon = System.Math.Pow(radix, 1 - digits);
            }
            precision = epsilon * radix;
            minExponent = minExp;
            maxExponent = maxExp;
            // safeMinimum starts at the underflow value. It is raised just above 1/overflow when
            // that reciprocal is not smaller, so the reciprocal of safeMinimum stays below
            // overflow.
            safeMinimum = underflow;
            reciprocal = 1d / overflow;
            if (reciprocal >= safeMinimum) {
                safeMinimum = reciprocal * (1d + epsilon);
            }
        }
        // Branches are tried in order, and the first letter that SameLetter matches picks the
        // cached field.
        if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301226))) {
            result = epsilon;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301257))) {
            result = safeMinimum;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301154))) {
            result = radix;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301073))) {
            result = precision;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301081))) {
            result = mantissaDigits;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301210))) {
            result = rounding;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301124))) {
            result = minExponent;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301065))) {
            result = underflow;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301057))) {
            result = maxExponent;
        } else if (meshData.SameLetter(code, ResourceStrings.Lookup(1472301233))) {
            result = overflow;
        }
        // Cleared after any query, even one whose letter matched nothing, so every later call
        // reuses the cached fields.
        firstCall = false;
        return result;
    }
}

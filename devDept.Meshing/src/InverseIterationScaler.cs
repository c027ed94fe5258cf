/// <summary>
/// Multiplies count strided entries of values by 1/divisor in one or more passes. Each pass
/// multiplies by smallNum, by bigNum or by the final ratio, so no single factor goes past those
/// limits. The numerator or the denominator absorbs a limit on each pass until their ratio can be
/// applied directly.
/// </summary>
internal sealed class InverseIterationScaler {
    private Evaluator2 parameters;
    private Configuration configuration;
    private RangeAdjuster rangeAdjuster;
    public InverseIterationScaler(Evaluator2 parameters, Configuration configuration, RangeAdjuster rangeAdjuster) {
        this.parameters = parameters;
        this.configuration = configuration;
        this.rangeAdjuster = rangeAdjuster;
    }
    public InverseIterationScaler() {
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        Configuration config = new Configuration();
        RangeAdjuster adjuster = new RangeAdjuster();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler scaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, scaler);
        Evaluator2 evaluator = new Evaluator2(meshData, setup);
        parameters = evaluator;
        configuration = config;
        rangeAdjuster = adjuster;
    }
    public void RunScalingLoop(int count, double divisor, ref double[] values, int offset, int stride) {
        double numerator, denominator;
        bool done = false;
        double multiplier, smallNum;
        double bigNum = 0d;
        denominator = 0d;
        double scaledDenominator = 0d;
        numerator = 0d;
        double scaledNumerator = 0d;
        multiplier = 0d;
        smallNum = 0d;
        if (count <= 0) {
            return;
        }
        // bigNum starts as the reciprocal of the queried value, and rangeAdjuster may change both
        // limits before the loop.
        smallNum = parameters.QueryParameter(ResourceStrings.Lookup(1472301257));
        bigNum = 1d / smallNum;
        rangeAdjuster.Adjust(ref smallNum, ref bigNum);
        denominator = divisor;
        numerator = 1d;
        do {
            scaledDenominator = denominator * smallNum;
            scaledNumerator = numerator / bigNum;
            // If the scaled denominator still exceeds the numerator, one pass multiplies by
            // smallNum and the denominator absorbs it. The nonzero test keeps a zero numerator out
            // of this branch.
            if (System.Math.Abs(scaledDenominator) > System.Math.Abs(numerator) && numerator != 0d) {
                multiplier = smallNum;
                done = false;
                denominator = scaledDenominator;
            } else if (System.Math.Abs(scaledNumerator) > System.Math.Abs(denominator)) {
                multiplier = bigNum;
                done = false;
                numerator = scaledNumerator;
            } else {
                // With ordinary limits, divisor 4 fires neither branch on the first pass, so one
                // multiplication by 0.25 finishes the loop.
                multiplier = numerator / denominator;
                done = true;
            }
            configuration.ScaleByStride(count, multiplier, ref values, offset, stride);
        } while (!done);
    }
}

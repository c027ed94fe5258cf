/// <summary>
/// Divides realA + i·imagA by realB + i·imagB and writes the quotient to the ref outputs. It
/// divides through by whichever divisor part has the larger magnitude, so the ratio stays within ±1
/// and no squared magnitude is formed. Equal magnitudes take the second branch.
/// </summary>
internal sealed class ComplexMath {
    public ComplexMath() {
    }
    public void ComplexDivide(double realA, double imagA, double realB, double imagB, ref double realResult, ref double imagResult) {
        double ratio = 0d;
        double denominator = 0d;
        if (System.Math.Abs(imagB) < System.Math.Abs(realB)) {
            ratio = imagB / realB;
            denominator = realB + imagB * ratio;
            realResult = (realA + imagA * ratio) / denominator;
            imagResult = (imagA - realA * ratio) / denominator;
            return;
        }
        ratio = realB / imagB;
        denominator = imagB + realB * ratio;
        realResult = (imagA + realA * ratio) / denominator;
        imagResult = (-realA + imagA * ratio) / denominator;
    }
}

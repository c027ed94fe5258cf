/*
 * Stores one threshold at construction and uses it to compare two candidates through an Acceptor.
 */
using devDept.Meshing;

internal sealed class ThresholdHolder
{
    private double threshold;

    public ThresholdHolder(double value)
    {
        threshold = value;
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public bool IsConverged(Acceptor acceptor, double[] first, double[] second, Complex firstValue, Complex secondValue)
    {
        uint firstIndex;
        // Both indices are uint.MaxValue; the result is converged when the first candidate is not
        // judged better.
        uint secondIndex = firstIndex = uint.MaxValue;
        return !acceptor.IsBetterThan(first, firstIndex, firstValue, second, secondIndex, secondValue, threshold);
    }
}

// Own code written for the missing criterion of ClearSharedNodeFlags: two vertices are accepted as
// apart when the metric length of the segment between them (SegmentMath, from their sizes) is at
// least the given length.

namespace devDept.Meshing
{
    internal sealed class DistanceCriterion
    {
        private readonly double length;

        public DistanceCriterion(double length)
        {
            this.length = length;
        }

        public bool IsApart(Acceptor acceptor, double[] first, double[] second, Complex firstMetric, Complex secondMetric)
        {
            return SegmentMath.ComputeMeasure(first, second, (double)firstMetric, (double)secondMetric, false) >= length;
        }
    }
}

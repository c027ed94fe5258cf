// Own code written for the missing type LocalProjector of Evaluator: gives the metric at a trial
// position of a node that is being moved. How the kernel extrapolates it is not in the sources;
// the plainest rule is used: the trial keeps the metric that the node has now.
namespace devDept.Meshing
{
    internal sealed class LocalProjector
    {
        private readonly Geometry points;
        private readonly ElementSet metrics;
        private uint node = uint.MaxValue;
        private double[] origin;

        public LocalProjector(Geometry points, ElementSet metrics)
        {
            this.points = points;
            this.metrics = metrics;
        }

        public void Initialize(uint node, dense2D_uint incidence)
        {
            this.node = node;
        }

        public void SetOrigin(double[] position)
        {
            origin = (double[])position.Clone();
        }

        public bool Project(double scale, Complex metric)
        {
            if (node >= metrics.size())
            {
                return false;
            }
            metric.Set(metrics.getAt(node));
            return metric.IsSet();
        }
    }
}

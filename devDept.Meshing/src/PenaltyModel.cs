// Own code written for the missing type PenaltyModel: the penalty range that MeshOptimizer sets
// for its smoothing passes (Set(0, 0) when smoothing is off). How the kernel turns the range into
// a factor is not in the sources; the plainest rule is used: 1 when no checkpoint is open or no
// penalty is set, else 1 / (1 + lower end of the range).
namespace devDept.Meshing
{
    internal sealed class PenaltyModel
    {
        private readonly StateSaver checkpoint;
        private double low;
        private double high;

        public PenaltyModel(StateSaver checkpoint)
        {
            this.checkpoint = checkpoint;
        }

        public void SetRange(double low, double high)
        {
            this.low = low;
            this.high = high;
        }

        public double Factor()
        {
            if (!checkpoint.IsActive() || low <= 0.0)
            {
                return 1.0;
            }
            return 1.0 / (1.0 + low);
        }
    }
}

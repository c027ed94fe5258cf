// Own code written for the missing type WeightTable: the weight that MeshOptimizer gives its
// smoothing passes (1 when smoothing is off).
namespace devDept.Meshing
{
    internal sealed class WeightTable
    {
        private readonly TetrameshMesher mesher;
        private double weight;

        public WeightTable(TetrameshMesher mesher, double weight)
        {
            this.mesher = mesher;
            this.weight = weight;
        }

        public void SetWeight(double value)
        {
            weight = value;
        }

        public double GetWeight()
        {
            return weight;
        }
    }
}

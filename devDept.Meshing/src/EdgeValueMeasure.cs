// Own code written for the missing function object that StepControl holds as its secondary
// measure: the metric length of an edge of the mesher, through MeshEditor.GetEdgeValue.

namespace devDept.Meshing
{
    internal sealed class EdgeValueMeasure
    {
        private readonly TetrameshMesher mesher;
        private readonly bool flag;

        public EdgeValueMeasure(TetrameshMesher mesher, bool flag)
        {
            this.mesher = mesher;
            this.flag = flag;
        }

        public double Evaluate(EdgeKey edge, bool flag)
        {
            return mesher.GetEdgeValue(edge, flag);
        }
    }
}

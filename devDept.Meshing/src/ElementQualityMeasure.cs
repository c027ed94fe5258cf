// Own code written for the missing function object that StepControl holds as its primary
// measure: the shape quality of a tetrahedron of the mesher, through MeshEditor.EvaluateElementNodes.

namespace devDept.Meshing
{
    internal sealed class ElementQualityMeasure
    {
        private readonly TetrameshMesher mesher;

        public ElementQualityMeasure(TetrameshMesher mesher)
        {
            this.mesher = mesher;
        }

        public double Evaluate(TetraNodeSet nodes)
        {
            return mesher.EvaluateElementNodes(nodes);
        }
    }
}

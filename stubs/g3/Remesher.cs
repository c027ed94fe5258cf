// Stand-in for g3.Remesher: the edge-length remeshing engine of geometry3Sharp is not rebuilt; a
// pass keeps the mesh as it is.
namespace g3
{
    public class Remesher
    {
        public Remesher(DMesh3 mesh) { Mesh = mesh; }

        public DMesh3 Mesh { get; }
        public bool PreventNormalFlips { get; set; }
        public double TargetEdgeLength { get; private set; }

        public void SetTargetEdgeLength(double length) => TargetEdgeLength = length;

        public void BasicRemeshPass() { }
    }
}

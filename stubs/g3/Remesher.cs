// Stand-in for g3.Remesher: the edge-length remeshing engine of geometry3Sharp is not rebuilt; a
// pass keeps the mesh as it is.
namespace g3
{
    public class Remesher
    {
        public Remesher(DMesh3 mesh) { Mesh = mesh; }

        public DMesh3 Mesh { get; }
        public bool PreventNormalFlips { get; set; }

        public void SetTargetEdgeLength(double length) { }

        public void BasicRemeshPass() { }
    }
}

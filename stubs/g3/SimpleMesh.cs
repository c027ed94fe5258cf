// Stand-in for g3.SimpleMesh: a mesh as flat arrays, three coordinates per vertex and three
// vertex indices per triangle.
namespace g3
{
    public class SimpleMesh
    {
        public DVector<double> Vertices = new DVector<double>();
        public DVector<int> Triangles = new DVector<int>();
    }
}

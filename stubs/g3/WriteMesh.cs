// Stand-in for g3.WriteMesh: a mesh to write, with its name.
namespace g3
{
    public class WriteMesh
    {
        public WriteMesh(DMesh3 mesh, string name = "") { Mesh = mesh; Name = name; }

        public DMesh3 Mesh;
        public string Name;
    }
}

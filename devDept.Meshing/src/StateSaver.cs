// Own code written for the missing type StateSaver: MeshOptimizer's checkpoint around its
// smoothing passes. Save marks the start of the passes on a mesh and Restore their end; while a
// checkpoint is open the penalty model applies its penalty.
namespace devDept.Meshing
{
    internal sealed class StateSaver
    {
        public TetrameshMesher Mesh;

        public bool IsActive()
        {
            return Mesh != null;
        }

        public void Save(TetrameshMesher mesh)
        {
            Mesh = mesh;
        }

        public void Restore()
        {
            Mesh = null;
        }
    }
}

// Own code written for the missing type IPointFilter (a class, as its callers construct it): lets
// through the nodes that belong to the mesh, those whose ancestor element is set.
namespace devDept.Meshing
{
    internal sealed class IPointFilter : ActiveSet
    {
        private readonly dense1D_uint ancestors;

        public IPointFilter(dense1D_uint ancestors)
        {
            this.ancestors = ancestors;
        }

        public override bool IsIndexAllowed(uint index)
        {
            return index < ancestors.size() && ancestors.getAt(index) != uint.MaxValue;
        }
    }
}

// Own code written for the missing type IndexCursor: receives the faces that the face pairing of
// CavityOps leaves without a partner and appends their packed indices to a list.

namespace devDept.Meshing
{
    internal sealed class IndexCursor
    {
        private readonly dense1D_uint target;

        public IndexCursor(dense1D_uint target)
        {
            this.target = target;
        }

        public bool Open(uint index)
        {
            return target.push_back(index);
        }
    }
}

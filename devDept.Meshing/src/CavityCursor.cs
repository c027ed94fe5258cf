// Own code written for the missing type CavityCursor: receives the pairs of matching faces that the
// face pairing of CavityOps finds and writes them as neighbours (column = row, entry = face) in the
// local neighbour matrix. A face left without a partner keeps uint.MaxValue.

namespace devDept.Meshing
{
    internal sealed class CavityCursor
    {
        private readonly dense2D_uint neighbors;
        private readonly CavityBuffer buffer;

        public CavityCursor(dense2D_uint neighbors, CavityBuffer buffer)
        {
            this.neighbors = neighbors;
            this.buffer = buffer;
        }

        public bool Pair(uint first, uint second)
        {
            uint faces = neighbors.rows();
            if (first >= neighbors.size() || second >= neighbors.size())
            {
                return false;
            }
            neighbors.insert(first, second / faces);
            neighbors.insert(second, first / faces);
            return true;
        }
    }
}

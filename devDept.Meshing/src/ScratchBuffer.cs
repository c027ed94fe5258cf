// Own code written for the missing type ScratchBuffer of TrialRunner: splits a tetrahedron that
// holds an edge at a new node on that edge, giving two tetrahedra (columns of four nodes): one
// with the edge's first node replaced by the new node, one with its second. A tetrahedron that
// does not hold the edge is given back unchanged.
namespace devDept.Meshing
{
    internal sealed class ScratchBuffer
    {
        public void SplitElement(TetraNodeSet element, EdgeKey edge, uint node, dense2D_uint result)
        {
            uint[] nodes = element.GetIndices();
            uint first = edge.First();
            uint second = edge.Second();
            if (result.empty())
            {
                result.resize(4u, 0u);
            }
            if (!element.ContainsNode(first) || !element.ContainsNode(second))
            {
                result.__push_back((uint[])nodes.Clone(), 1u);
                return;
            }
            uint[] a = (uint[])nodes.Clone();
            uint[] b = (uint[])nodes.Clone();
            for (int k = 0; k < nodes.Length; k++)
            {
                if (a[k] == first) a[k] = node;
                if (b[k] == second) b[k] = node;
            }
            result.__push_back(a, 1u);
            result.__push_back(b, 1u);
        }
    }
}

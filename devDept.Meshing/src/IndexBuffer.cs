// Own code written for the missing type IndexBuffer: a growable list of Index entries.
namespace devDept.Meshing
{
    internal sealed class IndexBuffer : DenseArray<Index>
    {
    }
}

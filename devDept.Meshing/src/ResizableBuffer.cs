// Own code written for the missing type ResizableBuffer: a growable list of edge keys.
namespace devDept.Meshing
{
    internal sealed class ResizableBuffer : DenseArray<EdgeKey>
    {
    }
}

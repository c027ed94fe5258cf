// Stand-in for g3.MeshResult: the outcome of a mesh edit.
namespace g3
{
    public enum MeshResult { Ok, Failed_NotAVertex, Failed_NotATriangle, Failed_NotAnEdge, Failed_InvalidNeighbourhood }
}

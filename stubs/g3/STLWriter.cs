// Stand-in for g3.STLWriter: the STL writer (StandardMeshWriter picks it by the file's extension).
namespace g3
{
    public class STLWriter
    {
    }
}

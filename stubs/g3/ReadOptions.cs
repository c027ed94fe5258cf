// Stand-in for g3.ReadOptions: options of StandardMeshReader.
namespace g3
{
    public class ReadOptions
    {
    }
}

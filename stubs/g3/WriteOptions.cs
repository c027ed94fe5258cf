// Stand-in for g3.WriteOptions: options of StandardMeshWriter (binary STL or not).
namespace g3
{
    public struct WriteOptions
    {
        public bool bWriteBinary;
    }
}

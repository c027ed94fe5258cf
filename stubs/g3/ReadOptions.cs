// Stand-in for g3.ReadOptions: options of StandardMeshReader.
namespace g3
{
    public class ReadOptions
    {
        public bool ReadMaterials { get; set; }
        public static ReadOptions Defaults => new ReadOptions();
    }
}

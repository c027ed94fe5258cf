// Stand-in for IxMilia.Stl.StlNormal: the normal of an STL triangle.
namespace IxMilia.Stl
{
    public struct StlNormal
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public StlNormal(float x, float y, float z) { X = x; Y = y; Z = z; }
    }
}

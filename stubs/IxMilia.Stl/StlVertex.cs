// Stand-in for IxMilia.Stl.StlVertex: a corner of an STL triangle.
namespace IxMilia.Stl
{
    public struct StlVertex
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public StlVertex(float x, float y, float z) { X = x; Y = y; Z = z; }
    }
}

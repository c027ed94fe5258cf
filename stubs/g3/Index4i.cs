// Stand-in for g3.Index4i: four indices (an edge: its two vertices and two triangles).
namespace g3
{
    public struct Index4i
    {
        public int a, b, c, d;

        public Index4i(int a, int b, int c, int d) { this.a = a; this.b = b; this.c = c; this.d = d; }

        public void Set(int a, int b, int c, int d) { this.a = a; this.b = b; this.c = c; this.d = d; }

        public int this[int i] => i == 0 ? a : i == 1 ? b : i == 2 ? c : d;
    }
}

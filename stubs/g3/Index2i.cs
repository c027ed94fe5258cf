// Stand-in for g3.Index2i: a pair of indices (an edge's vertices).
namespace g3
{
    public struct Index2i
    {
        public int a, b;

        public Index2i(int a, int b) { this.a = a; this.b = b; }

        public int this[int i] => i == 0 ? a : b;
        public int[] array => new[] { a, b };
    }
}

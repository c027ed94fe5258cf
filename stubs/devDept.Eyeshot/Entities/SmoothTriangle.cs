// Stand-in for devDept.Eyeshot.Entities.SmoothTriangle: a triangle that also names its three normals.
using System;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class SmoothTriangle : IndexTriangle
    {
        public int N1 { get; set; }
        public int N2 { get; set; }
        public int N3 { get; set; }

        public SmoothTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3) { }
        public SmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3) : base(v1, v2, v3) { N1 = n1; N2 = n2; N3 = n3; }

        public override object Clone() => new SmoothTriangle(V1, V2, V3, N1, N2, N3);
    }
}

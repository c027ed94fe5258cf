// Stand-in for devDept.Eyeshot.Entities.IndexTriangle: a triangle of a mesh, by vertex indices.
using System;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class IndexTriangle : ICloneable
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }

        public void Flip() { int t = V2; V2 = V3; V3 = t; }

        public virtual object Clone() => new IndexTriangle(V1, V2, V3);
    }
}

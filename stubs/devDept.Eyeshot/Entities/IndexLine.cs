// Stand-in for devDept.Eyeshot.Entities.IndexLine: an edge of a mesh, by vertex indices.
using System;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class IndexLine
    {
        public int V1 { get; set; }
        public int V2 { get; set; }

        public IndexLine(int v1, int v2) { V1 = v1; V2 = v2; }
    }
}

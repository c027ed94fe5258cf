// Stand-in for devDept.Eyeshot.Entities.Solid: a closed body held as its triangle boundary.
// Eyeshot's boolean and splitting kernel is not rebuilt here (see Difference and SplitBy).
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Solid : Entity
    {
        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];

        public static Solid FromTriangles(IList<Point3D> vertices, IList<IndexTriangle> triangles) =>
            new Solid { Vertices = vertices.Select(p => (Point3D)p.Clone()).ToArray(), Triangles = triangles.Select(t => (IndexTriangle)t.Clone()).ToArray() };

        public Mesh ConvertToMesh(bool weld = false, Mesh.natureType nature = Mesh.natureType.Plain)
        {
            Mesh m = new Mesh(Copy(Vertices), Triangles.Select(t => (IndexTriangle)t.Clone()), nature);
            if (weld) m.Weld();
            CopyTo(m);
            return m;
        }

        /// <summary>Reverses the orientation of each boundary triangle.</summary>
        public void FlipNormal()
        {
            foreach (IndexTriangle t in Triangles) t.Flip();
        }

        /// <summary>Boolean difference a - b: Eyeshot's solid kernel is not rebuilt; no solid results (null).</summary>
        public static Solid[] Difference(Solid a, Solid b) => null;

        /// <summary>Splitting by a plane: Eyeshot's solid kernel is not rebuilt; both sides come out empty.</summary>
        public void SplitBy(Plane plane, out Solid[] above, out Solid[] below)
        {
            above = new Solid[0];
            below = new Solid[0];
        }

        public override object Clone()
        {
            Solid s = FromTriangles(Vertices, Triangles);
            CopyTo(s);
            return s;
        }
    }
}

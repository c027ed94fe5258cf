// Stand-in for devDept.Eyeshot.Entities.Solid: a closed body held as its triangle boundary.
// Eyeshot's boolean kernel is not rebuilt here: Difference returns a copy of its first solid,
// unchanged (the second is not subtracted). SplitBy cuts the boundary by the plane (Mesh.CutBy);
// the two halves are left open at the cut.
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

        /// <summary>Boolean difference a - b: Eyeshot's solid kernel is not rebuilt; a copy of a, b not subtracted.</summary>
        public static Solid[] Difference(Solid a, Solid b) => new[] { (Solid)a.Clone() };

        /// <summary>Splits the body by the plane: above is the part on the side that the plane's normal
        /// points to, below the other; a side with nothing on it gives no solid. The halves are open at the cut.</summary>
        public void SplitBy(Plane plane, out Solid[] above, out Solid[] below)
        {
            Solid Half(bool flip)
            {
                Mesh m = ConvertToMesh();
                m.CutBy(plane, flip);
                return m.Triangles.Length == 0 ? null : FromTriangles(m.Vertices, m.Triangles);
            }
            Solid up = Half(false), down = Half(true);
            above = up == null ? new Solid[0] : new[] { up };
            below = down == null ? new Solid[0] : new[] { down };
        }

        public override object Clone()
        {
            Solid s = FromTriangles(Vertices, Triangles);
            CopyTo(s);
            return s;
        }
    }
}

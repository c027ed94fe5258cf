// Stand-in for devDept.Eyeshot.Entities.Surface: a ruled surface between two rows of points (an
// outline and its moved copy), with its triangles and the closed body that its two ends cap.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Surface : Entity
    {
        private readonly Point3D[] lower, upper;

        private Surface(Point3D[] lower, Point3D[] upper)
        {
            this.lower = lower; this.upper = upper;
            Vertices = lower.Concat(upper).ToArray();
        }

        /// <summary>The surface of straight lines joining the two curves point by point (the second is
        /// resampled when their point counts differ).</summary>
        public static Surface Ruled(ICurve first, ICurve second)
        {
            Point3D[] a = Copy(((Entity)first).Vertices), b = Copy(((Entity)second).Vertices);
            if (b.Length != a.Length) b = Enumerable.Range(0, a.Length).Select(i => (Point3D)b[(int)Math.Round((double)i * (b.Length - 1) / Math.Max(1, a.Length - 1))].Clone()).ToArray();
            return new Surface(a, b);
        }

        /// <summary>The outline moved along direction, each point pushed sideways (perpendicular to
        /// direction, away from the outline's inside) by tan(-draftAngle) times the length of
        /// direction: a positive draft narrows the section.</summary>
        internal static Surface Extrude(Point3D[] outline, Vector3D direction, double draftAngle)
        {
            int n = outline.Length;
            bool closed = n > 2 && outline[0].Equals(outline[n - 1]);
            int m = closed ? n - 1 : n;
            Vector3D dir = (Vector3D)direction.Clone();
            dir.Normalize();
            Vector3D area = new Vector3D();
            for (int i = 0; i < m; i++) area = area + Vector3D.Cross(outline[i].AsVector, outline[(i + 1) % m].AsVector);
            double orientation = Vector3D.Dot(area, dir) >= 0 ? 1 : -1;
            double offset = -Math.Tan(draftAngle) * direction.Length;
            Point3D[] top = new Point3D[n];
            for (int i = 0; i < m; i++)
            {
                Point3D prev = outline[closed ? (i - 1 + m) % m : Math.Max(i - 1, 0)], next = outline[closed ? (i + 1) % m : Math.Min(i + 1, m - 1)];
                Vector3D side = Vector3D.Cross(next - prev, dir) * orientation;
                if (!side.Normalize()) side = new Vector3D();
                top[i] = outline[i] + direction + side * offset;
            }
            if (closed) top[n - 1] = (Point3D)top[0].Clone();
            return new Surface(Copy(outline), top);
        }

        /// <summary>The triangles between the two rows, as a mesh.</summary>
        public Mesh ConvertToMesh(double chordalErr = 0, double angularTol = 0, Mesh.natureType nature = Mesh.natureType.Plain, bool weld = true)
        {
            int n = lower.Length;
            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i + 1 < n; i++)
            {
                tris.Add(new IndexTriangle(i, i + 1, n + i + 1));
                tris.Add(new IndexTriangle(i, n + i + 1, n + i));
            }
            Mesh m = new Mesh(Copy(Vertices), tris, nature);
            if (weld) m.Weld();
            CopyTo(m);
            return m;
        }

        /// <summary>The closed body: the ruled wall with both (closed) ends filled flat.</summary>
        public Solid ConvertToSolid()
        {
            Mesh wall = ConvertToMesh(weld: false);
            Vector3D axis = Centroid(upper) - Centroid(lower);
            // The wall faces outwards when the lower outline turns counter-clockwise about the axis.
            if (Vector3D.Dot(Normal(Mesh.CreatePlanar(lower)), axis) < 0) wall.FlipNormal();
            foreach (Point3D[] end in new[] { lower, upper })
            {
                Mesh cap = Mesh.CreatePlanar(end);
                if (ReferenceEquals(end, upper) == (Vector3D.Dot(Normal(cap), axis) < 0)) cap.FlipNormal();
                wall.MergeWith(cap);
            }
            wall.Weld();
            Solid s = Solid.FromTriangles(wall.Vertices, wall.Triangles);
            CopyTo(s);
            return s;
        }

        private static Point3D Centroid(Point3D[] p) => new Point3D(p.Average(q => q.X), p.Average(q => q.Y), p.Average(q => q.Z));

        private static Vector3D Normal(Mesh m)
        {
            Vector3D n = new Vector3D();
            foreach (IndexTriangle t in m.Triangles) n = n + Vector3D.Cross(m.Vertices[t.V2] - m.Vertices[t.V1], m.Vertices[t.V3] - m.Vertices[t.V1]);
            return n;
        }

        public override object Clone()
        {
            Surface s = new Surface(Copy(lower), Copy(upper));
            CopyTo(s);
            return s;
        }
    }
}

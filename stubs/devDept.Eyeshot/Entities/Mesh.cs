// Stand-in for devDept.Eyeshot.Entities.Mesh: a triangle mesh (vertices and index triangles) with
// its area, centroid, volume, merging, normals flip and the primitive shapes that the code makes.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Mesh : Entity
    {
        public enum natureType { Plain, Smooth, RichPlain, RichSmooth, ColorPlain, ColorSmooth, MulticolorPlain, MulticolorSmooth, Natural }
        public enum edgeStyleType { NoEdgeStyle, Free, Sharp, Boundary }
        public enum normalAveragingType { None, Averaged, AveragedByAngle }

        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
        public natureType MeshNature { get; set; }
        public edgeStyleType EdgeStyle { get; set; } = edgeStyleType.Sharp;
        public normalAveragingType NormalAveragingMode { get; set; } = normalAveragingType.Averaged;
        /// <summary>Asks for a lighter display copy; the stand-in keeps the mesh as it is.</summary>
        public bool LightWeight { get; set; }

        private IndexLine[] edges;
        /// <summary>The mesh's edges, each once (worked out from the triangles when not set).</summary>
        public IndexLine[] Edges
        {
            get => edges ?? Triangles.SelectMany(t => new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                .Select(e => e.Item1 < e.Item2 ? e : (e.Item2, e.Item1)).Distinct().Select(e => new IndexLine(e.Item1, e.Item2)).ToArray();
            set => edges = value;
        }

        public Mesh() : this(natureType.Plain) { }
        public Mesh(natureType nature) { MeshNature = nature; }

        public Mesh(int vertexCount, int triangleCount, natureType nature)
        {
            MeshNature = nature;
            Vertices = new Point3D[vertexCount];
            Triangles = new IndexTriangle[triangleCount];
        }

        public Mesh(IEnumerable<Point3D> vertices, IEnumerable<IndexTriangle> triangles, natureType nature = natureType.Plain)
        {
            MeshNature = nature;
            Vertices = vertices.ToArray();
            Triangles = triangles.ToArray();
        }

        /// <summary>The area of the mesh, and its area-weighted centroid.</summary>
        public double GetArea(out Point3D centroid)
        {
            double area = 0, cx = 0, cy = 0, cz = 0;
            foreach (IndexTriangle t in Triangles)
            {
                Point3D a = Vertices[t.V1], b = Vertices[t.V2], c = Vertices[t.V3];
                double ta = Vector3D.Cross(b - a, c - a).Length / 2;
                area += ta;
                cx += ta * (a.X + b.X + c.X) / 3; cy += ta * (a.Y + b.Y + c.Y) / 3; cz += ta * (a.Z + b.Z + c.Z) / 3;
            }
            centroid = area > 0 ? new Point3D(cx / area, cy / area, cz / area)
                : Vertices.Length > 0 ? new Point3D(Vertices.Average(p => p.X), Vertices.Average(p => p.Y), Vertices.Average(p => p.Z)) : Point3D.Origin;
            return area;
        }

        public double GetArea() => GetArea(out _);

        /// <summary>Reverses the orientation of each triangle.</summary>
        public void FlipNormal()
        {
            foreach (IndexTriangle t in Triangles) t.Flip();
        }

        /// <summary>Appends the other mesh's vertices and triangles; with weld, vertices that stand at the same place are joined.</summary>
        public void MergeWith(Mesh other, bool weld = false, bool sort = false)
        {
            int offset = Vertices.Length;
            Vertices = Vertices.Concat(Copy(other.Vertices)).ToArray();
            Triangles = Triangles.Concat(other.Triangles.Select(t => new IndexTriangle(t.V1 + offset, t.V2 + offset, t.V3 + offset))).ToArray();
            if (weld) Weld();
        }

        /// <summary>Joins the vertices that stand at the same place, and drops the triangles that collapse.</summary>
        public void Weld()
        {
            Dictionary<(long, long, long), int> index = new Dictionary<(long, long, long), int>();
            List<Point3D> kept = new List<Point3D>();
            int[] map = new int[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                Point3D p = Vertices[i];
                var key = ((long)Math.Round(p.X * 1e6), (long)Math.Round(p.Y * 1e6), (long)Math.Round(p.Z * 1e6));
                if (!index.TryGetValue(key, out int k))
                {
                    k = kept.Count;
                    index[key] = k;
                    kept.Add(p);
                }
                map[i] = k;
            }
            Vertices = kept.ToArray();
            Triangles = Triangles.Select(t => new IndexTriangle(map[t.V1], map[t.V2], map[t.V3]))
                .Where(t => t.V1 != t.V2 && t.V2 != t.V3 && t.V1 != t.V3).ToArray();
        }

        /// <summary>Gives the mesh the named material of its scene.</summary>
        public void ApplyMaterial(string materialName, textureMappingType mapping = textureMappingType.Plate, double scaleU = 1, double scaleV = 1)
        {
            MaterialName = materialName;
        }

        public void RemoveMaterial() => MaterialName = null;

        /// <summary>The edges that only one triangle holds, in that triangle's direction.</summary>
        private List<(int, int)> BoundaryEdges()
        {
            Dictionary<(int, int), int> count = new Dictionary<(int, int), int>();
            foreach (IndexTriangle t in Triangles)
                foreach (var e in new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                {
                    var key = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1);
                    count[key] = count.TryGetValue(key, out int c) ? c + 1 : 1;
                }
            return Triangles.SelectMany(t => new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) })
                .Where(e => count[e.Item1 < e.Item2 ? e : (e.Item2, e.Item1)] == 1).ToList();
        }

        /// <summary>Extrudes the surface by the vector (dx, dy, dz) into a closed body: the surface, a copy
        /// moved by the vector with its triangles reversed, and walls along the open border.</summary>
        public void ExtrudePlanar(double dx, double dy, double dz)
        {
            int n = Vertices.Length;
            List<(int, int)> border = BoundaryEdges();
            List<IndexTriangle> tris = Triangles.ToList();
            tris.AddRange(Triangles.Select(t => new IndexTriangle(t.V1 + n, t.V3 + n, t.V2 + n)));
            foreach (var (a, b) in border)
            {
                tris.Add(new IndexTriangle(b, a, a + n));
                tris.Add(new IndexTriangle(b, a + n, b + n));
            }
            Vertices = Vertices.Concat(Vertices.Select(p => new Point3D(p.X + dx, p.Y + dy, p.Z + dz))).ToArray();
            Triangles = tris.ToArray();
            edges = null;
        }

        /// <summary>Cuts the mesh by the plane and keeps the part on the side that the plane's normal
        /// points to (the other side when flip is true). The cut is left open; its new vertices lie
        /// exactly on the plane. Returns false when nothing was cut away.</summary>
        public bool CutBy(Plane plane, bool flip = false)
        {
            double sign = flip ? -1 : 1;
            double[] d = Vertices.Select(p => sign * plane.DistanceTo(p)).ToArray();
            if (d.All(x => x >= 0)) return false;
            List<Point3D> v = Vertices.ToList();
            Dictionary<(int, int), int> cut = new Dictionary<(int, int), int>();
            int OnPlane(int a, int b)
            {
                var key = a < b ? (a, b) : (b, a);
                if (cut.TryGetValue(key, out int k)) return k;
                double t = d[a] / (d[a] - d[b]);
                Point3D p = Vertices[a] + (Vertices[b] - Vertices[a]) * t;
                p = p - plane.AxisZ * plane.DistanceTo(p);
                for (int i = 0; i < 3; i++)
                    if (Math.Abs(plane.AxisZ[i]) == 1) p[i] = plane.Origin[i];
                v.Add(p);
                return cut[key] = v.Count - 1;
            }
            List<IndexTriangle> tris = new List<IndexTriangle>();
            foreach (IndexTriangle t in Triangles)
            {
                int[] c = { t.V1, t.V2, t.V3 };
                List<int> poly = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    int a = c[i], b = c[(i + 1) % 3];
                    if (d[a] >= 0) poly.Add(a);
                    if ((d[a] >= 0) != (d[b] >= 0) && d[a] != 0 && d[b] != 0) poly.Add(OnPlane(a, b));
                }
                for (int i = 1; i + 1 < poly.Count; i++) tris.Add(new IndexTriangle(poly[0], poly[i], poly[i + 1]));
            }
            int[] map = new int[v.Count];
            List<Point3D> kept = new List<Point3D>();
            HashSet<int> used = new HashSet<int>(tris.SelectMany(t => new[] { t.V1, t.V2, t.V3 }));
            for (int i = 0; i < v.Count; i++)
                if (used.Contains(i)) { map[i] = kept.Count; kept.Add(v[i]); }
            Vertices = kept.ToArray();
            Triangles = tris.Where(t => t.V1 != t.V2 && t.V2 != t.V3 && t.V1 != t.V3).Select(t => new IndexTriangle(map[t.V1], map[t.V2], map[t.V3])).ToArray();
            edges = null;
            return true;
        }

        public Solid ConvertToSolid() => Solid.FromTriangles(Vertices.ToList(), Triangles.ToList());

        public override object Clone()
        {
            Mesh m = new Mesh(Copy(Vertices), Triangles.Select(t => (IndexTriangle)t.Clone()), MeshNature) { EdgeStyle = EdgeStyle, NormalAveragingMode = NormalAveragingMode };
            CopyTo(m);
            return m;
        }

        /// <summary>A sphere of the radius about the origin, of slices meridians and stacks parallels.</summary>
        public static Mesh CreateSphere(double radius, int slices, int stacks, natureType nature = natureType.Plain)
        {
            List<Point3D> v = new List<Point3D>();
            List<IndexTriangle> t = new List<IndexTriangle>();
            for (int i = 0; i <= stacks; i++)
            {
                double phi = Math.PI * i / stacks;
                for (int j = 0; j < slices; j++)
                {
                    double theta = 2 * Math.PI * j / slices;
                    v.Add(new Point3D(radius * Math.Sin(phi) * Math.Cos(theta), radius * Math.Sin(phi) * Math.Sin(theta), radius * Math.Cos(phi)));
                }
            }
            for (int i = 0; i < stacks; i++)
                for (int j = 0; j < slices; j++)
                {
                    int a = i * slices + j, b = i * slices + (j + 1) % slices, c = a + slices, d = b + slices;
                    if (i > 0) t.Add(new IndexTriangle(a, c, b));
                    if (i < stacks - 1) t.Add(new IndexTriangle(b, c, d));
                }
            Mesh m = new Mesh(v, t, nature);
            m.Weld();
            return m;
        }

        /// <summary>A closed box of the sizes, from the origin to (width, depth, height).</summary>
        public static Mesh CreateBox(double width, double depth, double height, natureType nature = natureType.Plain)
        {
            List<Point3D> v = new List<Point3D>();
            for (int i = 0; i < 8; i++) v.Add(new Point3D((i & 1) * width, ((i >> 1) & 1) * depth, ((i >> 2) & 1) * height));
            int[] f = { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
            List<IndexTriangle> t = new List<IndexTriangle>();
            for (int i = 0; i < f.Length; i += 3) t.Add(new IndexTriangle(f[i], f[i + 1], f[i + 2]));
            return new Mesh(v, t, nature);
        }

        /// <summary>A closed cylinder of the radius and height, standing on the XY plane about the Z axis.</summary>
        public static Mesh CreateCylinder(double radius, double height, int slices, natureType nature = natureType.Plain)
        {
            List<Point3D> v = new List<Point3D> { new Point3D(0, 0, 0), new Point3D(0, 0, height) };
            List<IndexTriangle> t = new List<IndexTriangle>();
            for (int j = 0; j < slices; j++)
            {
                double a = 2 * Math.PI * j / slices;
                v.Add(new Point3D(radius * Math.Cos(a), radius * Math.Sin(a), 0));
                v.Add(new Point3D(radius * Math.Cos(a), radius * Math.Sin(a), height));
            }
            for (int j = 0; j < slices; j++)
            {
                int b0 = 2 + 2 * j, t0 = b0 + 1, b1 = 2 + 2 * ((j + 1) % slices), t1 = b1 + 1;
                t.Add(new IndexTriangle(0, b1, b0));
                t.Add(new IndexTriangle(1, t0, t1));
                t.Add(new IndexTriangle(b0, b1, t1));
                t.Add(new IndexTriangle(b0, t1, t0));
            }
            return new Mesh(v, t, nature);
        }

        /// <summary>An arrow from the origin along the direction: a shaft cylinder and a cone head.</summary>
        public static Mesh CreateArrow(Point3D origin, Vector3D direction, double shaftRadius, double shaftLength, double headRadius, double headLength, int slices, natureType nature = natureType.Plain, edgeStyleType edgeStyle = edgeStyleType.Sharp)
        {
            Mesh shaft = CreateCylinder(shaftRadius, shaftLength, slices, nature);
            List<Point3D> v = new List<Point3D> { new Point3D(0, 0, shaftLength), new Point3D(0, 0, shaftLength + headLength) };
            List<IndexTriangle> t = new List<IndexTriangle>();
            for (int j = 0; j < slices; j++)
            {
                double a = 2 * Math.PI * j / slices;
                v.Add(new Point3D(headRadius * Math.Cos(a), headRadius * Math.Sin(a), shaftLength));
            }
            for (int j = 0; j < slices; j++)
            {
                int b0 = 2 + j, b1 = 2 + (j + 1) % slices;
                t.Add(new IndexTriangle(0, b1, b0));
                t.Add(new IndexTriangle(1, b0, b1));
            }
            shaft.MergeWith(new Mesh(v, t, nature));
            Vector3D dir = (Vector3D)direction.Clone();
            dir.Normalize();
            Vector3D axis = Vector3D.Cross(Vector3D.AxisZ, dir);
            double angle = Vector3D.AngleBetween(Vector3D.AxisZ, dir);
            if (axis.Length > 1e-12) shaft.Rotate(angle, axis);
            else if (dir.Z < 0) shaft.Rotate(Math.PI, Vector3D.AxisX);
            shaft.Translate(origin.X, origin.Y, origin.Z);
            shaft.EdgeStyle = edgeStyle;
            return shaft;
        }

        /// <summary>A flat mesh filling the closed outline (ear clipping on the outline's plane).</summary>
        public static Mesh CreatePlanar(IList<Point3D> outline, natureType nature = natureType.Plain)
        {
            List<Point3D> pts = outline.Select(p => (Point3D)p.Clone()).ToList();
            if (pts.Count > 1 && pts[0].Equals(pts[pts.Count - 1])) pts.RemoveAt(pts.Count - 1);
            return new Mesh(pts, Triangulation.EarClip(pts), nature);
        }

        public static Mesh CreatePlanar(Point3D[] outline, natureType nature = natureType.Plain) => CreatePlanar((IList<Point3D>)outline, nature);
    }
}

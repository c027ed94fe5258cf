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

        /// <summary>The volume that a closed mesh bounds (divergence theorem).</summary>
        public double GetVolume()
        {
            double v = 0;
            foreach (IndexTriangle t in Triangles)
            {
                Point3D a = Vertices[t.V1], b = Vertices[t.V2], c = Vertices[t.V3];
                v += Vector3D.Dot(a.AsVector, Vector3D.Cross(b.AsVector, c.AsVector)) / 6;
            }
            return Math.Abs(v);
        }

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

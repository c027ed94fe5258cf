// Stand-in for devDept.Eyeshot.Entities.Region: a flat area bounded by a closed outline on a plane.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Region : PlanarEntity
    {
        public Region(ICurve contour) : this(contour, null) { }

        public Region(ICurve contour, Plane plane)
        {
            Vertices = Outline(contour);
            Plane = plane ?? (Vertices.Length >= 3 ? new Plane(Vertices[0], Normal(Vertices)) : Plane.XY);
        }

        private static Point3D[] Outline(ICurve contour)
        {
            Point3D[] v = ((Entity)contour).Vertices;
            if (v.Length > 1 && v[0].Equals(v[v.Length - 1])) v = v.Take(v.Length - 1).ToArray();
            return v;
        }

        public static Region CreatePolygon(params Point3D[] points) => new Region(new LinearPath(points.Concat(new[] { points[0] })));
        public static Region CreatePolygon(Plane plane, params Point2D[] points) => CreatePolygon(points.Select(p => plane.PointAt(p)).ToArray());
        public static Region CreatePolygon(params Point2D[] points) => CreatePolygon(Plane.XY, points);

        private static Vector3D Normal(Point3D[] v)
        {
            Vector3D n = new Vector3D();
            for (int i = 0; i < v.Length; i++)
            {
                Point3D a = v[i], b = v[(i + 1) % v.Length];
                n.X += (a.Y - b.Y) * (a.Z + b.Z); n.Y += (a.Z - b.Z) * (a.X + b.X); n.Z += (a.X - b.X) * (a.Y + b.Y);
            }
            return n.Normalize() ? n : Vector3D.AxisZ;
        }

        /// <summary>The area of the outline, and its centroid.</summary>
        public double GetArea(out Point3D centroid) => ConvertToMesh().GetArea(out centroid);

        /// <summary>The outline filled with triangles.</summary>
        public override Mesh ConvertToMesh(double tol = 0, Mesh.natureType nature = Mesh.natureType.Plain)
        {
            Mesh m = Mesh.CreatePlanar(Vertices.ToList(), nature);
            CopyTo(m);
            return m;
        }

        public override object Clone()
        {
            Region r = new Region(new LinearPath(Vertices.Concat(new[] { Vertices[0] })), Plane);
            CopyTo(r);
            return r;
        }
    }
}

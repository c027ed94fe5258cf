// Stand-in for devDept.Eyeshot.UtilityEx: triangulation of a region (evenly spaced points inside
// it) and of a point cloud seen from above, both by the stand-in's Delaunay triangulation (see
// Entities/Triangulation.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public static class UtilityEx
    {
        /// <summary>The region filled with triangles of about maxEdge: its outline resampled every
        /// maxEdge and a grid of that step inside it. smoothingSteps is not used.</summary>
        public static Mesh Triangulate(Region region, double maxEdge, int smoothingSteps)
        {
            Plane plane = region.Plane;
            List<Point3D> outline = region.Vertices.Concat(new[] { region.Vertices[0] }).ToList();
            List<Point2D> polygon = region.Vertices.Select(p => plane.Project(p)).ToList();
            List<Point2D> pts = Curve.Sample(outline.ToArray(), maxEdge).Select(p => plane.Project(p)).ToList();
            pts.RemoveAt(pts.Count - 1);
            List<Point2D> border = pts.ToList();
            double minX = polygon.Min(p => p.X), maxX = polygon.Max(p => p.X), minY = polygon.Min(p => p.Y), maxY = polygon.Max(p => p.Y);
            for (double x = minX + maxEdge / 2; x < maxX; x += maxEdge)
                for (double y = minY + maxEdge / 2; y < maxY; y += maxEdge)
                {
                    Point2D p = new Point2D(x, y);
                    if (Triangulation.InPolygon(p, polygon) && border.All(q => Point2D.Distance(p, q) > maxEdge / 3)) pts.Add(p);
                }
            List<IndexTriangle> tris = Triangulation.Delaunay(pts)
                .Where(t => Triangulation.InPolygon(new Point2D((pts[t.V1].X + pts[t.V2].X + pts[t.V3].X) / 3, (pts[t.V1].Y + pts[t.V2].Y + pts[t.V3].Y) / 3), polygon)).ToList();
            return new Mesh(pts.Select(p => plane.PointAt(p)), tris);
        }

        /// <summary>The points joined into triangles as seen from above (Delaunay in XY).</summary>
        public static Mesh Triangulate(IList<Point3D> points, Mesh.natureType nature = Mesh.natureType.Plain)
        {
            List<Point3D> v = points.Select(p => (Point3D)p.Clone()).ToList();
            return new Mesh(v, Triangulation.Delaunay(v.Select(p => new Point2D(p.X, p.Y)).ToList()), nature);
        }
    }
}

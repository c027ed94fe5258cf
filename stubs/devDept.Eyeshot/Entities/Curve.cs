// Stand-in for devDept.Eyeshot.Entities.Curve: a curve through its points. Degree 1 is the
// polyline of its control points; a cubic interpolation passes through the given points (a
// Catmull-Rom spline, sampled into Vertices).
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Curve : Entity, ICurve
    {
        public int Degree { get; }
        public Point3D[] ControlPoints { get; private set; }

        /// <summary>
        /// Unlike Eyeshot, where this builds a NURBS curve that in general only passes near its
        /// inner control points, any degree but 1 here gives a curve through every control point.
        /// </summary>
        public Curve(int degree, IEnumerable<Point3D> controlPoints)
        {
            Degree = degree;
            ControlPoints = controlPoints.Select(p => (Point3D)p.Clone()).ToArray();
            Vertices = degree == 1 ? ControlPoints : Spline(ControlPoints, false);
        }

        private Curve(int degree, Point3D[] controlPoints, Point3D[] vertices)
        {
            Degree = degree; ControlPoints = controlPoints; Vertices = vertices;
        }

        /// <summary>A smooth curve through the points.</summary>
        public static Curve CubicSplineInterpolation(IList<Point3D> points, bool closed = false)
        {
            Point3D[] cp = points.Select(p => (Point3D)p.Clone()).ToArray();
            return new Curve(3, cp, Spline(cp, closed));
        }

        public static Curve CubicSplineInterpolation(Point3D[] points, bool closed = false) => CubicSplineInterpolation((IList<Point3D>)points, closed);

        private static Point3D[] Spline(Point3D[] p, bool closed, int steps = 16)
        {
            int n = p.Length;
            if (n < 3) return p.Select(q => (Point3D)q.Clone()).ToArray();
            List<Point3D> result = new List<Point3D>();
            int segments = closed ? n : n - 1;
            for (int i = 0; i < segments; i++)
            {
                Point3D p0 = p[closed ? (i - 1 + n) % n : Math.Max(i - 1, 0)], p1 = p[i], p2 = p[(i + 1) % n], p3 = p[closed ? (i + 2) % n : Math.Min(i + 2, n - 1)];
                for (int s = 0; s < steps; s++)
                {
                    double t = (double)s / steps, t2 = t * t, t3 = t2 * t;
                    result.Add(new Point3D(
                        0.5 * (2 * p1.X + (-p0.X + p2.X) * t + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t2 + (-p0.X + 3 * p1.X - 3 * p2.X + p3.X) * t3),
                        0.5 * (2 * p1.Y + (-p0.Y + p2.Y) * t + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t2 + (-p0.Y + 3 * p1.Y - 3 * p2.Y + p3.Y) * t3),
                        0.5 * (2 * p1.Z + (-p0.Z + p2.Z) * t + (2 * p0.Z - 5 * p1.Z + 4 * p2.Z - p3.Z) * t2 + (-p0.Z + 3 * p1.Z - 3 * p2.Z + p3.Z) * t3)));
                }
            }
            result.Add((Point3D)p[closed ? 0 : n - 1].Clone());
            return result.ToArray();
        }

        public Point3D StartPoint => Vertices[0];
        public Point3D EndPoint => Vertices[Vertices.Length - 1];

        public double Length()
        {
            double l = 0;
            for (int i = 1; i < Vertices.Length; i++) l += Point3D.Distance(Vertices[i - 1], Vertices[i]);
            return l;
        }

        /// <summary>Points along the polyline every length units, the first and last included.</summary>
        internal static Point3D[] Sample(Point3D[] v, double length)
        {
            List<Point3D> result = new List<Point3D> { (Point3D)v[0].Clone() };
            double carry = 0;
            for (int i = 1; i < v.Length; i++)
            {
                double seg = Point3D.Distance(v[i - 1], v[i]);
                double d = length - carry;
                while (d <= seg && length > 0)
                {
                    result.Add(v[i - 1] + (v[i] - v[i - 1]) * (d / seg));
                    d += length;
                }
                carry = seg - (d - length);
            }
            if (!result[result.Count - 1].Equals(v[v.Length - 1])) result.Add((Point3D)v[v.Length - 1].Clone());
            return result.ToArray();
        }

        /// <summary>The curve moved along direction with the draft angle (radians), as a surface.</summary>
        public Surface[] ExtrudeAsSurface(Vector3D direction, double draftAngle, double tol) => new[] { Surface.Extrude(Vertices, direction, draftAngle) };

        /// <summary>The curve extruded by the vector (x, y, z) into a closed body (its ends capped).</summary>
        public Solid ExtrudeAsBrep(double x, double y, double z, double tol) => Surface.Extrude(Vertices, new Vector3D(x, y, z), 0).ConvertToSolid();

        public override void TransformBy(Transformation t)
        {
            base.TransformBy(t);
            if (!ReferenceEquals(ControlPoints, Vertices)) foreach (Point3D p in ControlPoints) p.TransformBy(t);
        }

        public override object Clone()
        {
            Point3D[] cp = Copy(ControlPoints);
            Curve c = new Curve(Degree, cp, Degree == 1 ? cp : Copy(Vertices));
            CopyTo(c);
            return c;
        }
    }
}

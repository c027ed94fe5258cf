// Stand-in for devDept.Geometry.Plane: a plane through Origin with the axes AxisX, AxisY and the
// normal AxisZ.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Plane
    {
        public Point3D Origin { get; set; }
        public Vector3D AxisX { get; set; }
        public Vector3D AxisY { get; set; }
        public Vector3D AxisZ { get; set; }
        public Vector3D Normal => AxisZ;

        public Plane() : this(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY) { }

        /// <summary>The plane through the origin of space with the normal.</summary>
        public Plane(Vector3D normal) : this(Point3D.Origin, normal) { }

        /// <summary>The plane through origin with the normal.</summary>
        public Plane(Point3D origin, Vector3D normal)
        {
            Vector3D n = (Vector3D)normal.Clone();
            n.Normalize();
            Vector3D helper = Math.Abs(n.Z) < 0.9 ? Vector3D.AxisZ : Vector3D.AxisX;
            Vector3D x = Vector3D.Cross(helper, n);
            if (Math.Abs(n.Z) >= 0.9) x = Vector3D.Cross(Vector3D.AxisY, n) * -1;
            x.Normalize();
            if (Math.Abs(n.X) < 1e-12 && Math.Abs(n.Y) < 1e-12) x = n.Z > 0 ? Vector3D.AxisX : Vector3D.AxisY;
            Set(origin, x, Vector3D.Cross(n, x), n);
        }

        /// <summary>The plane through origin with the axes xAxis and yAxis.</summary>
        public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
        {
            Vector3D x = (Vector3D)xAxis.Clone();
            x.Normalize();
            Vector3D z = Vector3D.Cross(xAxis, yAxis);
            z.Normalize();
            Set(origin, x, Vector3D.Cross(z, x), z);
        }

        /// <summary>The plane through three points, its origin at the first.</summary>
        public Plane(Point3D p1, Point3D p2, Point3D p3) : this(p1, new Vector3D(p1, p2), new Vector3D(p1, p3)) { }

        private void Set(Point3D origin, Vector3D x, Vector3D y, Vector3D z)
        {
            Origin = (Point3D)origin.Clone();
            AxisX = x; AxisY = y; AxisZ = z;
        }

        public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);
        public static Plane YX => new Plane(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX);
        public static Plane XZ => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);

        /// <summary>The signed distance of p from the plane, along the normal.</summary>
        public double DistanceTo(Point3D p) => Vector3D.Dot(new Vector3D(Origin, p), AxisZ);

        /// <summary>The coordinates of p on the plane, along AxisX and AxisY.</summary>
        public Point2D Project(Point3D p)
        {
            Vector3D v = new Vector3D(Origin, p);
            return new Point2D(Vector3D.Dot(v, AxisX), Vector3D.Dot(v, AxisY));
        }

        /// <summary>The point of space at plane coordinates p.</summary>
        public Point3D PointAt(Point2D p) => Origin + AxisX * p.X + AxisY * p.Y;
        public Point3D PointAt(double u, double v) => Origin + AxisX * u + AxisY * v;

        public void Translate(double dx, double dy, double dz) => Origin = new Point3D(Origin.X + dx, Origin.Y + dy, Origin.Z + dz);

        public void TransformBy(Transformation t)
        {
            Origin = t * Origin;
            AxisX = t.Apply(AxisX); AxisY = t.Apply(AxisY); AxisZ = t.Apply(AxisZ);
            AxisX.Normalize(); AxisY.Normalize(); AxisZ.Normalize();
        }

        /// <summary>Turns the plane by angle radians about the axis through the origin of space.</summary>
        public void Rotate(double angle, Vector3D axis) => TransformBy(new Rotation(angle, axis));

        public void Flip()
        {
            AxisY = -AxisY; AxisZ = -AxisZ;
        }

        public object Clone() => new Plane { Origin = (Point3D)Origin.Clone(), AxisX = (Vector3D)AxisX.Clone(), AxisY = (Vector3D)AxisY.Clone(), AxisZ = (Vector3D)AxisZ.Clone() };
    }
}

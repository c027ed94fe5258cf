// Stand-in for devDept.Geometry.Point3D: a point of space.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Point3D : Point2D
    {
        public double Z { get; set; }

        public Point3D() { }
        public Point3D(double x, double y) : base(x, y) { }
        public Point3D(double x, double y, double z) : base(x, y) { Z = z; }

        public static new Point3D Origin => new Point3D(0, 0, 0);

        public static double Distance(Point3D a, Point3D b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
        public double DistanceTo(Point3D other) => Distance(this, other);

        public static Point3D MidPoint(Point3D a, Point3D b) => new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);

        /// <summary>Whether the point lies in the box from min to max (bounds included).</summary>
        public bool IsInside(Point3D min, Point3D max) =>
            X >= min.X && X <= max.X && Y >= min.Y && Y <= max.Y && Z >= min.Z && Z <= max.Z;

        public Vector3D AsVector => new Vector3D(X, Y, Z);

        public new double this[int i]
        {
            get => i == 0 ? X : i == 1 ? Y : Z;
            set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; }
        }

        /// <summary>Moves this point by the transformation.</summary>
        public virtual void TransformBy(Transformation t)
        {
            Point3D p = t * this;
            X = p.X; Y = p.Y; Z = p.Z;
        }

        public static Point3D operator +(Point3D a, Vector3D v) => new Point3D(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3D operator -(Point3D a, Vector3D v) => new Point3D(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator -(Point3D a) => new Point3D(-a.X, -a.Y, -a.Z);
        public static Point3D operator *(Point3D a, double d) => new Point3D(a.X * d, a.Y * d, a.Z * d);
        public static Point3D operator *(double d, Point3D a) => new Point3D(a.X * d, a.Y * d, a.Z * d);
        public static Point3D operator /(Point3D a, double d) => new Point3D(a.X / d, a.Y / d, a.Z / d);

        public override object Clone() => new Point3D(X, Y, Z);
        public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => X + ", " + Y + ", " + Z;
    }
}

// Stand-in for devDept.Geometry.Vector3D: a vector of space.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Vector3D : Point3D
    {
        public Vector3D() { }
        public Vector3D(double x, double y) : base(x, y, 0) { }
        public Vector3D(double x, double y, double z) : base(x, y, z) { }
        public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool Normalize()
        {
            double l = Length;
            if (l == 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }

        public static double Dot(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3D Cross(Vector3D a, Vector3D b) => new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3D Subtract(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D Add(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>The angle between a and b in radians, 0..pi.</summary>
        public static double AngleBetween(Vector3D a, Vector3D b)
        {
            double la = a.Length, lb = b.Length;
            if (la == 0 || lb == 0) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, Dot(a, b) / (la * lb))));
        }

        /// <summary>The angle from a to b in radians about the axis that points to the viewer, in (-pi, pi].</summary>
        public static double SignedAngleBetween(Vector3D a, Vector3D b, Vector3D axis)
        {
            double angle = AngleBetween(a, b);
            return Dot(Cross(a, b), axis) < 0 ? -angle : angle;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double d) => new Vector3D(a.X * d, a.Y * d, a.Z * d);
        public static Vector3D operator *(double d, Vector3D a) => new Vector3D(a.X * d, a.Y * d, a.Z * d);
        public static Vector3D operator /(Vector3D a, double d) => new Vector3D(a.X / d, a.Y / d, a.Z / d);

        public override object Clone() => new Vector3D(X, Y, Z);
    }
}

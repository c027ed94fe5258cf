// Stand-in for devDept.Geometry.Vector2D: a vector of the plane.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Vector2D : Point2D
    {
        public Vector2D(double x, double y) : base(x, y) { }
        public Vector2D(Point2D from, Point2D to) : base(to.X - from.X, to.Y - from.Y) { }

        public static Vector2D AxisX => new Vector2D(1, 0);
        public static Vector2D AxisY => new Vector2D(0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>The angle from the X axis in degrees, counter-clockwise positive (its caller turns it
        /// with Utility.DegToRad).</summary>
        public double Angle => Math.Atan2(Y, X) * 180 / Math.PI;

        public bool Normalize()
        {
            double l = Length;
            if (l == 0) return false;
            X /= l; Y /= l;
            return true;
        }

        /// <summary>The angle from a to b in radians, counter-clockwise positive, in (-pi, pi].</summary>
        public static double SignedAngleBetween(Vector2D a, Vector2D b) => Math.Atan2(a.X * b.Y - a.Y * b.X, a.X * b.X + a.Y * b.Y);

        public static Vector2D operator +(Vector2D a, Vector2D b) => new Vector2D(a.X + b.X, a.Y + b.Y);
        public static Vector2D operator -(Vector2D a, Vector2D b) => new Vector2D(a.X - b.X, a.Y - b.Y);
        public static Vector2D operator *(Vector2D a, double d) => new Vector2D(a.X * d, a.Y * d);
        public static Vector2D operator *(double d, Vector2D a) => new Vector2D(a.X * d, a.Y * d);
        public static Vector2D operator -(Vector2D a) => new Vector2D(-a.X, -a.Y);

        public override object Clone() => new Vector2D(X, Y);
    }
}

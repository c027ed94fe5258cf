// Stand-in for devDept.Geometry.Point2D: a point of the plane.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Point2D : ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D() { }
        public Point2D(double x, double y) { X = x; Y = y; }

        public static Point2D Origin => new Point2D(0, 0);

        public static double Distance(Point2D a, Point2D b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        public double DistanceTo(Point2D other) => Distance(this, other);

        public static Point2D operator +(Point2D a, Vector2D v) => new Point2D(a.X + v.X, a.Y + v.Y);
        public static Point2D operator -(Point2D a, Vector2D v) => new Point2D(a.X - v.X, a.Y - v.Y);
        public static Vector2D operator -(Point2D a, Point2D b) => new Vector2D(a.X - b.X, a.Y - b.Y);
        public static Point2D operator *(Point2D a, double d) => new Point2D(a.X * d, a.Y * d);
        public static Point2D operator /(Point2D a, double d) => new Point2D(a.X / d, a.Y / d);

        public double this[int i]
        {
            get => i == 0 ? X : Y;
            set { if (i == 0) X = value; else Y = value; }
        }

        public virtual object Clone() => new Point2D(X, Y);
        public override string ToString() => X + ", " + Y;
    }
}

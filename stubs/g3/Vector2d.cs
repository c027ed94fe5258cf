// Stand-in for g3.Vector2d: a vector of the plane.
using System;

namespace g3
{
    public struct Vector2d
    {
        public double x, y;

        public Vector2d(double x, double y) { this.x = x; this.y = y; }

        public double Length => Math.Sqrt(x * x + y * y);
        public double Distance(Vector2d v) => Math.Sqrt((x - v.x) * (x - v.x) + (y - v.y) * (y - v.y));

        /// <summary>
        /// Any positive length is normalized; g3 instead zeroes vectors below its epsilon and
        /// returns 0.
        /// </summary>
        public double Normalize()
        {
            double l = Length;
            if (l > 0) { x /= l; y /= l; }
            return l;
        }

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);
        public static Vector2d operator *(Vector2d a, double d) => new Vector2d(a.x * d, a.y * d);
    }
}

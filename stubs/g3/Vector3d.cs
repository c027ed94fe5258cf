// Stand-in for g3.Vector3d: a vector of space (a value type with public fields).
using System;

namespace g3
{
    public struct Vector3d
    {
        public double x, y, z;

        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public double this[int i]
        {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public double LengthSquared => x * x + y * y + z * z;
        public double Length => Math.Sqrt(LengthSquared);

        public Vector3d Normalized { get { Vector3d v = this; v.Normalize(); return v; } }

        /// <summary>
        /// Any positive length is normalized; g3 instead zeroes vectors below its epsilon and
        /// returns 0.
        /// </summary>
        public double Normalize()
        {
            double l = Length;
            if (l > 0) { x /= l; y /= l; z /= l; }
            return l;
        }

        public double Dot(Vector3d v) => x * v.x + y * v.y + z * v.z;
        public Vector3d Cross(Vector3d v) => new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        public double DistanceSquared(Vector3d v) => (this - v).LengthSquared;
        public double Distance(Vector3d v) => (this - v).Length;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.x, -a.y, -a.z);
        public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);
        public static Vector3d operator *(double d, Vector3d a) => new Vector3d(a.x * d, a.y * d, a.z * d);
        public static Vector3d operator /(Vector3d a, double d) => new Vector3d(a.x / d, a.y / d, a.z / d);

        /// <summary>
        /// Uses default number formatting, where g3 writes each component with eight decimals (F8).
        /// </summary>
        public override string ToString() => x + " " + y + " " + z;
    }
}

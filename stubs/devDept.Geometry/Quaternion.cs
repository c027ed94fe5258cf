// Stand-in for devDept.Geometry.Quaternion: a rotation as a unit quaternion.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Quaternion
    {
        public double X, Y, Z, W;

        public Quaternion() { W = 1; }

        public Quaternion(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }

        /// <summary>The angle of the rotation in radians.</summary>
        public double Angle => 2 * Math.Acos(Math.Max(-1, Math.Min(1, W)));

        public Vector3D Axis
        {
            get
            {
                double s = Math.Sqrt(Math.Max(0, 1 - W * W));
                return s < 1e-12 ? Vector3D.AxisZ : new Vector3D(X / s, Y / s, Z / s);
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);

        public Point3D Rotate(Point3D p) => new Rotation(this, Point3D.Origin) * p;
    }
}

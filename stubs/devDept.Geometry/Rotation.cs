// Stand-in for devDept.Geometry.Rotation: a turn about an axis through a centre.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Rotation : Transformation
    {
        /// <summary>A rotation of angle radians about the axis through the origin.</summary>
        public Rotation(double angle, Vector3D axis) : this(angle, axis, Point3D.Origin) { }

        /// <summary>A rotation of angle radians about the axis through center (right-hand rule).</summary>
        public Rotation(double angle, Vector3D axis, Point3D center)
        {
            Vector3D u = (Vector3D)axis.Clone();
            u.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            double[,] r =
            {
                { t * x * x + c, t * x * y - s * z, t * x * z + s * y },
                { t * x * y + s * z, t * y * y + c, t * y * z - s * x },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c },
            };
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) Matrix[i, j] = r[i, j];
                Matrix[i, 3] = center[i] - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
            }
        }

        /// <summary>The rotation that the quaternion stands for, about center.</summary>
        public Rotation(Quaternion q, Point3D center) : this(q.Angle, q.Axis, center) { }
    }
}

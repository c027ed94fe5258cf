// Stand-in for devDept.Geometry.Scaling: a scale about a centre, per axis.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Scaling : Transformation
    {
        public Scaling(double s) : this(Point3D.Origin, s, s, s) { }
        public Scaling(double sx, double sy, double sz) : this(Point3D.Origin, sx, sy, sz) { }
        public Scaling(Point3D center, double s) : this(center, s, s, s) { }

        public Scaling(Point3D center, double sx, double sy, double sz)
        {
            Matrix[0, 0] = sx; Matrix[1, 1] = sy; Matrix[2, 2] = sz;
            Matrix[0, 3] = center.X * (1 - sx); Matrix[1, 3] = center.Y * (1 - sy); Matrix[2, 3] = center.Z * (1 - sz);
        }
    }
}

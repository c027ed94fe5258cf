// Stand-in for devDept.Geometry.Translation: a move by a vector.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz = 0)
        {
            Matrix[0, 3] = dx; Matrix[1, 3] = dy; Matrix[2, 3] = dz;
        }

        public Translation(Vector3D v) : this(v.X, v.Y, v.Z) { }
    }
}

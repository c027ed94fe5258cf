// Stand-in for devDept.Geometry.Transformation: an affine transformation of space as a 4x4 matrix
// (row-major, points as columns).
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Transformation
    {
        public double[,] Matrix = new double[4, 4];

        public Transformation() { Identity(); }

        public Transformation(double[,] matrix) { Matrix = (double[,])matrix.Clone(); }

        public void Identity()
        {
            Matrix = new double[4, 4];
            for (int i = 0; i < 4; i++) Matrix[i, i] = 1;
        }

        public double this[int row, int col]
        {
            get => Matrix[row, col];
            set => Matrix[row, col] = value;
        }

        public Point3D Apply(Point3D p) => this * p;

        public Vector3D Apply(Vector3D v) => new Vector3D(
            Matrix[0, 0] * v.X + Matrix[0, 1] * v.Y + Matrix[0, 2] * v.Z,
            Matrix[1, 0] * v.X + Matrix[1, 1] * v.Y + Matrix[1, 2] * v.Z,
            Matrix[2, 0] * v.X + Matrix[2, 1] * v.Y + Matrix[2, 2] * v.Z);

        public static Point3D operator *(Transformation t, Point3D p)
        {
            double[,] m = t.Matrix;
            double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
            if (w == 0) w = 1;
            return new Point3D(
                (m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3]) / w,
                (m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3]) / w,
                (m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]) / w);
        }

        /// <summary>a * b: b first, then a.</summary>
        public static Transformation operator *(Transformation a, Transformation b)
        {
            Transformation r = new Transformation();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a.Matrix[i, k] * b.Matrix[k, j];
                    r.Matrix[i, j] = s;
                }
            return r;
        }

        public Transformation Clone() => new Transformation(Matrix);
    }
}

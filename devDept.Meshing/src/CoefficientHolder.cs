// Own code written for the missing type CoefficientHolder: a 3x3 rotation matrix (Matrix), built
// from a rotation vector (axis times angle in radians) by Rodrigues' formula.
using System;

namespace devDept.Meshing
{
    internal sealed class CoefficientHolder
    {
        public matrix_fixed Matrix = new matrix_fixed(3u, 3u);

        public CoefficientHolder()
        {
            SetRotation(new double[3]);
        }

        public CoefficientHolder(double[] rotation)
        {
            SetRotation(rotation);
        }

        public void SetRotation(double[] v)
        {
            double angle = Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
            double[] k = angle > 0.0 ? new[] { v[0] / angle, v[1] / angle, v[2] / angle } : new double[3];
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1.0 - c;
            Matrix[0u, 0u] = c + k[0] * k[0] * t;
            Matrix[0u, 1u] = k[0] * k[1] * t - k[2] * s;
            Matrix[0u, 2u] = k[0] * k[2] * t + k[1] * s;
            Matrix[1u, 0u] = k[1] * k[0] * t + k[2] * s;
            Matrix[1u, 1u] = c + k[1] * k[1] * t;
            Matrix[1u, 2u] = k[1] * k[2] * t - k[0] * s;
            Matrix[2u, 0u] = k[2] * k[0] * t - k[1] * s;
            Matrix[2u, 1u] = k[2] * k[1] * t + k[0] * s;
            Matrix[2u, 2u] = c + k[2] * k[2] * t;
        }
    }
}

// Own code written for the missing helper QualityCalc: the determinant of a 3x3 Jacobian whose
// columns are the edges p0-p3, p1-p3, p2-p3 of a tetrahedron, six times its signed volume. The
// mesh's elements are oriented so that it is positive (see MeshRefiner.InitializeQuad).
namespace devDept.Meshing
{
    internal static class QualityCalc
    {
        public static double Determinant(matrix_fixed jacobian)
        {
            double a = jacobian[0u, 0u], b = jacobian[0u, 1u], c = jacobian[0u, 2u];
            double d = jacobian[1u, 0u], e = jacobian[1u, 1u], f = jacobian[1u, 2u];
            double g = jacobian[2u, 0u], h = jacobian[2u, 1u], i = jacobian[2u, 2u];
            return a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
        }
    }
}

// Own code written for the missing solver MatrixSolver: small dense systems. Solve3 solves
// J c = x in place for a 3x3 Jacobian (Cramer's rule) and returns its determinant; Solve2 solves
// [[e, g], [f, h]] (l, m) = (j, k) given the inverse of the determinant.

namespace devDept.Meshing
{
    internal static class MatrixSolver
    {
        public static double Solve3(matrix_fixed jacobian, double[] x, uint mode)
        {
            double det = QualityCalc.Determinant(jacobian);
            if (det == 0.0)
            {
                return 0.0;
            }
            double[] b = { x[0], x[1], x[2] };
            var column = new matrix_fixed(3u, 3u);
            for (uint k = 0; k < 3u; k++)
            {
                column.copy(jacobian);
                for (uint r = 0; r < 3u; r++)
                {
                    column[r, k] = b[r];
                }
                x[k] = QualityCalc.Determinant(column) / det;
            }
            return det;
        }

        public static void Solve2(double e, double f, double g, double h, double inverseDeterminant, double j, double k, ref double l, ref double m, uint mode)
        {
            l = inverseDeterminant * (h * j - g * k);
            m = inverseDeterminant * (e * k - f * j);
        }
    }
}

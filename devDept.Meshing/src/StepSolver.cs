// Own code written for the missing solver StepSolver: solves the symmetric 2x2 system
// [[a, b], [b, c]] (x, y) = (r1, r2) given the inverse of its determinant (the circumcentre
// equations of a triangle).

namespace devDept.Meshing
{
    internal static class StepSolver
    {
        public static void Solve(double a, double b, double c, double inverseDeterminant, double r1, double r2, ref double x, ref double y, uint mode)
        {
            x = inverseDeterminant * (c * r1 - b * r2);
            y = inverseDeterminant * (a * r2 - b * r1);
        }
    }
}

/*
 * Computes both eigenvalues of the symmetric 2x2 matrix [[a, b], [b, c]] while avoiding squares
 * that could overflow. The eigenvalue of larger magnitude is returned first, and the second is
 * obtained from the determinant.
 */
using System;

internal sealed class LinearTransform
{

	//costruttori

	public LinearTransform()
	{
	}

	//metodi

	public void ComputeEigenvalues2x2(double a, double b, double c, ref double firstEigenvalue, ref double secondEigenvalue)
    {
        double twoB = 0.0;
        double root, diffAbs, sum, smallerDiag, largerDiag;
        diffAbs = 0.0;
        root = 0.0;
        sum = 0.0;
        sum = a + c;
        diffAbs = Math.Abs(a - c);
        twoB = Math.Abs(b + b);
        if (Math.Abs(a) > Math.Abs(c))
        {
            largerDiag = a;
            smallerDiag = c;
        }
        else
        {
            largerDiag = c;
            smallerDiag = a;
        }
        // root is sqrt((a - c)^2 + 4b^2), factored by the larger of |a - c| and |2b|. For example,
        // a 2, b 1, c 2 gives root 2 and eigenvalues 3 and 1.
        if (diffAbs > twoB)
            root = diffAbs * Math.Sqrt(1.0 + Math.Pow(twoB / diffAbs, 2.0));
        else if (diffAbs < twoB)
            root = twoB * Math.Sqrt(1.0 + Math.Pow(diffAbs / twoB, 2.0));
        else
            root = twoB * Math.Sqrt(2.0);
        if (sum < 0.0)
        {
            firstEigenvalue = 0.5 * (sum - root);
            // The second eigenvalue is det / first, dividing before multiplying. first is nonzero
            // here, since |first| >= |sum| / 2.
            secondEigenvalue = largerDiag / firstEigenvalue * smallerDiag - b / firstEigenvalue * b;
        }
        else if (sum > 0.0)
        {
            firstEigenvalue = 0.5 * (sum + root);
            secondEigenvalue = largerDiag / firstEigenvalue * smallerDiag - b / firstEigenvalue * b;
        }
        else
        {
            // A zero trace gives plus and minus root / 2. For example, a 1, c -1, b 0 gives 1 and
            // -1.
            firstEigenvalue = 0.5 * root;
            secondEigenvalue = -0.5 * root;
        }
    }
}

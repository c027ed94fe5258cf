/*
 * Computes the eigendecomposition of the symmetric 2×2 matrix [[first, offDiagonal], [offDiagonal,
 * second]]: eigenvalue1 is the eigenvalue of larger magnitude, eigenvalue2 is the other, and
 * (cosine, sine) is a unit eigenvector for eigenvalue1.
 */
using System;

internal sealed class GivensRotation
{
  public void ComputeRotationParameters(double first, double offDiagonal, double second, ref double eigenvalue1, ref double eigenvalue2, ref double cosine, ref double sine)
  {
    double absDoubled;
    double root;
    double absDifference;
    double tangent;
    double cosineTerm;
    double difference;
    double sum;
    int sign1 = 0;

    double smaller;
    double larger;
    double cotangent;
    double doubled;
    int sign2 = 0;

    sum = first + second;
    difference = first - second;
    absDifference = Math.Abs(difference);
    doubled = offDiagonal + offDiagonal;
    absDoubled = Math.Abs(doubled);
    if (Math.Abs(first) > Math.Abs(second))
    {
      larger = first; smaller = second;
    }
    else
    {
      larger = second; smaller = first;
    }
    // root is sqrt(difference² + doubled²), computed through the larger of the two terms so that
    // squaring cannot overflow; equal terms give absDoubled·√2.
    if (absDifference > absDoubled)
    {
      root = absDifference * Math.Sqrt(1.0 + Math.Pow(absDoubled / absDifference, 2));
    }
    else if (absDifference < absDoubled)
      root = absDoubled * Math.Sqrt(1.0 + Math.Pow(absDifference / absDoubled, 2));
    else
      root = absDoubled * Math.Sqrt(2);
    // eigenvalue1 takes root with the sign of sum, which gives the larger magnitude without
    // cancellation. eigenvalue2 is the determinant divided by eigenvalue1, with each product
    // pre-divided. Example: first = second = 2 and offDiagonal = 1 give root 2, eigenvalue1 3 and
    // eigenvalue2 1.
    if (sum < 0.0)
    {
      eigenvalue1 = 0.5 * (sum - root); sign1 = -1;

      eigenvalue2 = (larger / eigenvalue1) * smaller - (offDiagonal / eigenvalue1) * offDiagonal;

    }
    else if (sum > 0.0)
    {
      eigenvalue1 = 0.5 * (sum + root); sign1 = +1;
      eigenvalue2 = (larger / eigenvalue1) * smaller - (offDiagonal / eigenvalue1) * offDiagonal;
    }
    else
    {
      // When sum is 0 the eigenvalues are ±root/2.
      eigenvalue1 = 0.5 * root; eigenvalue2 = -0.5 * root; sign1 = +1;
    }
    // cosineTerm adds root with the sign of difference, which avoids cancellation.
    if (difference >= 0.0)
    {
      cosineTerm = difference + root; sign2 = +1;
    }
    else
    {
      cosineTerm = difference - root; sign2 = -1;
    }
    // Normalizes through the larger of cosineTerm and doubled; a zero off-diagonal gives cosine 1
    // and sine 0.
    if (Math.Abs(cosineTerm) > absDoubled)
    {
      cotangent = -(doubled) / cosineTerm;
      sine = 1.0 / Math.Sqrt(1.0 + cotangent * cotangent);
      cosine = cotangent * sine;
    }
    else if (absDoubled == 0.0)
    {
      cosine = 1.0; sine = 0.0;
    }
    else
    {
      tangent = -(cosineTerm) / doubled;
      cosine = 1.0 / Math.Sqrt(1.0 + tangent * tangent);
      sine = tangent * cosine;
    }
    // When the two signs agree, the pair is turned by 90 degrees. In the example, tangent -1 gives
    // (0.707, -0.707), which becomes (0.707, 0.707).
    if (sign1 == sign2)
    {
      tangent = cosine; cosine = -(sine); sine = tangent;
    }
  }
}

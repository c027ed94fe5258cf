/// <summary>
/// Computes the singular value decomposition of the 2x2 upper triangular matrix [[topLeft,
/// topRight], [0, bottomRight]]: two signed singular values and the sine and cosine of a left and a
/// right plane rotation. ComputeRotation puts the larger-magnitude diagonal entry in f, swapping
/// the diagonal when needed and swapping the rotations back at the end. pivot records which entry
/// has the largest magnitude (1 top-left, 2 top-right, 3 bottom-right), and that entry fixes the
/// output signs. The evaluator supplies only a threshold that picks a shortcut when the
/// off-diagonal entry dominates.
/// </summary>
internal sealed class PlaneRotationBuilder
{
    /// <summary>
    /// Only read in ComputeRotation, for the threshold parameter.
    /// </summary>
    private Evaluator2 evaluator;

    public PlaneRotationBuilder(Evaluator2 evaluator)
    {
        this.evaluator = evaluator;
    }

    /// <summary>
    /// Builds its own evaluator over a new MeshData, with the copy, add and scale blocks sharing
    /// one Workspace.
    /// </summary>
    public PlaneRotationBuilder()
    {
        MeshData meshData = new MeshData();
        Workspace workspace = new Workspace();
        BlockCopier blockCopier = new BlockCopier(workspace);
        BlockAdder blockAdder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup compositeSetup = new CompositeSetup(workspace, blockCopier, blockAdder, blockScaler);
        Evaluator2 parameterEvaluator = new Evaluator2(meshData, compositeSetup);

        evaluator = parameterEvaluator;
    }

    /// <summary>
    /// Inputs are left unchanged; all results go out through the ref parameters.
    /// </summary>
    public void ComputeRotation(double topLeft, double topRight, double bottomRight, ref double minSingular, ref double maxSingular, ref double sinRight, ref double cosRight, ref double sinLeft, ref double cosLeft)
    {
        double fAbs, relativeDifference, term, hAbs, fValue, ratio, gAbs, gValue, sinRightTemp;
        int pivot;
        double average, cosRightTemp, cosLeftTemp, hValue, sinLeftTemp, signFactor, difference, ratioSquared, rootR;
        bool useGeneralCase = false;
        pivot = 0;
        average = 0d;
        cosLeftTemp = 0d;
        cosRightTemp = 0d;
        difference = 0d;
        fAbs = 0d;
        fValue = 0d;
        gAbs = 0d;
        gValue = 0d;
        hAbs = 0d;
        hValue = 0d;
        relativeDifference = 0d;
        ratio = 0d;
        ratioSquared = 0d;
        rootR = 0d;
        double rootS = 0d;
        sinLeftTemp = 0d;
        sinRightTemp = 0d;
        term = 0d;
        signFactor = 0d;

        fValue = topLeft;
        fAbs = System.Math.Abs(fValue);
        hValue = bottomRight;
        hAbs = System.Math.Abs(bottomRight);
        pivot = 1;
        // Example: topLeft 3, topRight 0, bottomRight 4 swaps, so f is 4, h is 3 and pivot is 3.
        bool swapped = hAbs > fAbs;
        if (hAbs > fAbs)
        {
            pivot = 3;
            double swapValue = fValue;
            fValue = hValue;
            hValue = swapValue;
            double swapAbs = fAbs;
            fAbs = hAbs;
            hAbs = swapAbs;
        }

        gValue = topRight;
        gAbs = System.Math.Abs(gValue);
        // With no off-diagonal entry the matrix is already diagonal: no rotation, and the singular
        // values are the diagonal magnitudes.
        if (gAbs == 0d)
        {
            minSingular = hAbs;
            maxSingular = fAbs;
            cosLeftTemp = 1d;
            cosRightTemp = 1d;
            sinLeftTemp = 0d;
            sinRightTemp = 0d;
        }
        else
        {
            useGeneralCase = true;
            if (gAbs > fAbs)
            {
                pivot = 2;
                // When |f|/|g| is below the threshold, g dominates: the larger value is |g| and
                // the smaller is |f|·|h|/|g|.
                if (fAbs / gAbs < evaluator.QueryParameter(ResourceStrings.Lookup(1472302789)))
                {
                    useGeneralCase = false;
                    maxSingular = gAbs;
                    // Both branches form the same product; dividing by gAbs/hAbs first when hAbs
                    // exceeds 1 keeps the intermediate from growing.
                    if (hAbs > 1d)
                    {
                        minSingular = fAbs / (gAbs / hAbs);
                    }
                    else
                    {
                        minSingular = fAbs / gAbs * hAbs;
                    }

                    cosLeftTemp = 1d;
                    sinLeftTemp = hValue / gValue;
                    sinRightTemp = 1d;
                    cosRightTemp = fValue / gValue;
                }
            }

            if (useGeneralCase)
            {
                difference = fAbs - hAbs;
                // When hAbs is zero or too small to change fAbs, the relative difference is taken
                // as exactly 1.
                if (difference == fAbs)
                {
                    relativeDifference = 1d;
                }
                else
                {
                    relativeDifference = difference / fAbs;
                }

                ratio = gValue / fValue;
                term = 2d - relativeDifference;
                ratioSquared = ratio * ratio;
                rootS = System.Math.Sqrt(term * term + ratioSquared);
                if (relativeDifference == 0d)
                {
                    rootR = System.Math.Abs(ratio);
                }
                else
                {
                    rootR = System.Math.Sqrt(relativeDifference * relativeDifference + ratioSquared);
                }

                // Example: [[1, 1], [0, 1]] gives relativeDifference 0, ratio 1, rootS √5 ≈ 2.236,
                // rootR 1, average 1.618, so maxSingular 1.618 and minSingular 0.618.
                average = 0.5 * (rootS + rootR);
                minSingular = hAbs / average;
                maxSingular = fAbs * average;
                // When ratio squared underflows to zero, term is built from g and the difference
                // directly instead of the general formula.
                if (ratioSquared == 0d)
                {
                    if (relativeDifference == 0d)
                    {
                        term = StringHelpers.CopySignDouble(2d, fValue) * StringHelpers.CopySignDouble(1d, gValue);
                    }
                    else
                    {
                        term = gValue / StringHelpers.CopySignDouble(difference, fValue) + ratio / term;
                    }
                }
                else
                {
                    term = (ratio / (rootS + term) + ratio / (rootR + relativeDifference)) * (1d + average);
                }

                // Scaling by √(term² + 4) makes cosRight and sinRight a unit pair; the left pair
                // then follows from the right one and average.
                relativeDifference = System.Math.Sqrt(term * term + 4d);
                cosRightTemp = 2d / relativeDifference;
                sinRightTemp = term / relativeDifference;
                cosLeftTemp = (cosRightTemp + sinRightTemp * ratio) / average;
                sinLeftTemp = hValue / fValue * sinRightTemp / average;
            }
        }

        // Undoes the diagonal swap by trading left for right and sine for cosine; for 3, 0, 4 this
        // gives cosLeft 0, sinLeft 1, cosRight 0, sinRight 1.
        if (swapped)
        {
            cosLeft = sinRightTemp;
            sinLeft = cosRightTemp;
            cosRight = sinLeftTemp;
            sinRight = cosLeftTemp;
        }
        else
        {
            cosLeft = cosLeftTemp;
            sinLeft = sinLeftTemp;
            cosRight = cosRightTemp;
            sinRight = sinRightTemp;
        }

        // The sign of the largest entry times the signs of the rotation parts that multiply it
        // fixes the sign of maxSingular.
        if (pivot == 1)
        {
            signFactor = StringHelpers.CopySignDouble(1d, cosRight) * StringHelpers.CopySignDouble(1d, cosLeft) * StringHelpers.CopySignDouble(1d, topLeft);
        }

        if (pivot == 2)
        {
            signFactor = StringHelpers.CopySignDouble(1d, sinRight) * StringHelpers.CopySignDouble(1d, cosLeft) * StringHelpers.CopySignDouble(1d, topRight);
        }

        if (pivot == 3)
        {
            signFactor = StringHelpers.CopySignDouble(1d, sinRight) * StringHelpers.CopySignDouble(1d, sinLeft) * StringHelpers.CopySignDouble(1d, bottomRight);
        }

        // minSingular gets the extra signs of topLeft and bottomRight, so the product of the two
        // signed values has the sign of topLeft·bottomRight, the determinant.
        maxSingular = StringHelpers.CopySignDouble(maxSingular, signFactor);
        minSingular = StringHelpers.CopySignDouble(minSingular, signFactor * StringHelpers.CopySignDouble(1d, topLeft) * StringHelpers.CopySignDouble(1d, bottomRight));
    }
}

/*
 * Computes a norm of a symmetric tridiagonal matrix held as count diagonal values and count - 1
 * off-diagonal values. Both arrays are addressed one-based from the given offsets. The first
 * letter of norm, compared against looked-up resource strings through MeshData, chooses among
 * three formulas: the largest absolute entry, the largest absolute row sum, or a square root of a
 * scaled sum of squares that the ModelBuilder accumulates.
 */
using System;

sealed class ConvergenceCheck
{
    private MeshData meshData;
    private ModelBuilder builder;

    public ConvergenceCheck(MeshData data, ModelBuilder modelBuilder)
    {
        meshData = data; builder = modelBuilder;
    }

    /// <summary>
    /// Without arguments, the check creates its own MeshData and ModelBuilder.
    /// </summary>
    public ConvergenceCheck()
    {
        MeshData data = new MeshData();
        ModelBuilder modelBuilder = new ModelBuilder();
        meshData = data;
        builder = modelBuilder;
    }

    public double ComputeNorm(string norm, int count, double[] diagonal, int diagonalOffset, double[] offDiagonal, int offDiagonalOffset)
    {
        int index = 0;
        double result = 0;

        int diagonalShift, offDiagonalShift;
        double sum;

        double scale = 0;
        
        sum = 0;
        diagonalShift = -1 + diagonalOffset;
        offDiagonalShift = -1 + offDiagonalOffset;

        // Only the first character of norm takes part in the comparisons. A letter matching no
        // branch leaves the result at 0.
        norm = norm.Substring(0, 1);

        if (count <= 0)
        {
            result = 0;
        }
        else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301124)))
        {
            // Largest absolute entry: the scan starts at the last diagonal value, because the loop
            // below covers only indices 1 to count - 1 of both arrays.
            result = Math.Abs(diagonal[count + diagonalShift]);
            index = 1;

            for (; index <= count - 1; index++)
            {
                result = Math.Max(result, Math.Abs(diagonal[index + diagonalShift]));
                result = Math.Max(result, Math.Abs(offDiagonal[index + offDiagonalShift]));
            }
        }
        else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301233)) || norm == ResourceStrings.Lookup(1472302154) || meshData.SameLetter(norm, ResourceStrings.Lookup(1472301097)))
        {
            if (count == 1)
            {
                result = Math.Abs(diagonal[1 + diagonalShift]);
            }
            else
            {
                // Largest absolute row sum: the end rows have one off-diagonal neighbour and the
                // inner rows have two. For example, diagonal 1, -4, 2 with off-diagonal 3, 1 gives
                // row sums 4, 8 and 3, so the result is 8.
                result = Math.Max(Math.Abs(diagonal[1 + diagonalShift]) + Math.Abs(offDiagonal[1 + offDiagonalShift]),
                    Math.Abs(offDiagonal[count - 1 + offDiagonalShift]) + Math.Abs(diagonal[count + diagonalShift]));
                index = 2;

                for (; index <= count - 1; index++)
                {
                    result = Math.Max(result, Math.Abs(diagonal[index + diagonalShift]) + Math.Abs(offDiagonal[index + offDiagonalShift]) + Math.Abs(offDiagonal[index - 1 + offDiagonalShift]));
                }
            }
        }
        else if (meshData.SameLetter(norm, ResourceStrings.Lookup(1472301202)) || meshData.SameLetter(norm, ResourceStrings.Lookup(1472301226)))
        {
            scale = 0;
            sum = 1;

            if (count > 1)
            {
                builder.AccumulateSquares(count - 1, offDiagonal, offDiagonalOffset, 1, ref scale, ref sum);
                // Doubling sum after the off-diagonal pass counts each off-diagonal entry once for
                // each side of the diagonal.
                sum *= 2;
            }

            builder.AccumulateSquares(count, diagonal, diagonalOffset, 1, ref scale, ref sum);

            result = scale * Math.Sqrt(sum);
        }

        return result;
    }
}

/// <summary>
/// Permutes the columns of a column-major block in place, addressing the matrix and the permutation
/// 1-based through their offsets, and does nothing for fewer than two columns. Every permutation
/// entry is first negated to mark it unvisited, and each cycle flips its entries back while rows
/// are swapped, so the array holds its original values on return. With forward set, column k ends
/// up holding old column permutation[k]: for [2,3,1], A,B,C becomes B,A,C and then B,C,A. Otherwise
/// old column k moves to position permutation[k], so A,B,C becomes C,A,B, which undoes the forward
/// case.
/// </summary>
internal sealed class PermutationHelper
{
    public void ApplyPermutation(bool forward, int rowCount, int columnCount, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] permutation, int permutationOffset)
    {
        int column = 0;
        int row = 0;
        int current = 0;
        int next = 0;
        int currentStart = 0;
        int nextStart = 0;
        int columnStart = 0;
        double temp = 0;

        int matrixBase = -1 - leadingDimension + matrixOffset;
        int permutationBase = -1 + permutationOffset;
        if (columnCount <= 1)
        {
            return;
        }
        for (column = 1; column <= columnCount; column++)
        {
            permutation[column + permutationBase] = -permutation[column + permutationBase];
        }
        if (forward)
        {
            for (column = 1; column <= columnCount; column++)
            {
                if (permutation[column + permutationBase] <= 0)
                {
                    current = column;
                    permutation[current + permutationBase] = -permutation[current + permutationBase];
                    next = permutation[current + permutationBase];
                    while (permutation[next + permutationBase] <= 0)
                    {
                        currentStart = current * leadingDimension + matrixBase;
                        nextStart = next * leadingDimension + matrixBase;
                        for (row = 1; row <= rowCount; row++)
                        {
                            temp = matrix[row + currentStart];
                            matrix[row + currentStart] = matrix[row + nextStart];
                            matrix[row + nextStart] = temp;
                        }
                        permutation[next + permutationBase] = -permutation[next + permutationBase];
                        current = next;
                        next = permutation[next + permutationBase];
                    }
                }
            }
            return;
        }
        for (column = 1; column <= columnCount; column++)
        {
            if (permutation[column + permutationBase] <= 0)
            {
                permutation[column + permutationBase] = -permutation[column + permutationBase];
                current = permutation[column + permutationBase];
                while (current != column)
                {
                    columnStart = column * leadingDimension + matrixBase;
                    currentStart = current * leadingDimension + matrixBase;
                    for (row = 1; row <= rowCount; row++)
                    {
                        temp = matrix[row + columnStart];
                        matrix[row + columnStart] = matrix[row + currentStart];
                        matrix[row + currentStart] = temp;
                    }
                    permutation[current + permutationBase] = -permutation[current + permutationBase];
                    current = permutation[current + permutationBase];
                }
            }
        }
    }
}

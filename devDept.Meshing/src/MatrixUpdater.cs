/*
 * Copies a column-major block of doubles from one array into another, each with its own offset and
 * leading dimension. The copy covers either the whole block or only its part on and above, or on
 * and below, the diagonal. The first letter of part, compared through MeshData.SameLetter with two
 * looked-up letters, picks the region.
 */
using System;

internal sealed class MatrixUpdater
{
    private MeshData meshData;

    public MatrixUpdater(MeshData data)
    {
        meshData = data;
    }

    public MatrixUpdater()
    {
        MeshData data = new MeshData();
        meshData = data;
    }

    public void CopyTriangle(string part, int rows, int cols, double[] source, int sourceOffset, int sourceLd, ref double[] target, int targetOffset, int targetLd)
    {
        int row = 0;
        int column = 0;
        int targetIndex = 0;
        int sourceIndex = 0;
        // The bases make (row, column) 1-based, so an element sits at offset + (row-1) +
        // (column-1)·ld. For example, offset 0, ld 4, row 2 and column 3 give index 9.
        int sourceBase = -1 - sourceLd + sourceOffset;
        int targetBase = -1 - targetLd + targetOffset;
        // part must be non-empty, since Substring(0, 1) throws otherwise; only its first character
        // is compared.
        part = part.Substring(0, 1);
        if (meshData.SameLetter(part, ResourceStrings.Lookup(1472301065)))
        {
            column = 1;
            for (; column <= cols; column++)
            {
                targetIndex = column * targetLd + targetBase;
                sourceIndex = column * sourceLd + sourceBase;
                row = 1;
                // Rows 1 to min(column, rows) cover the part on and above the diagonal, clipped
                // when the block is wider than tall.
                for (; row <= Math.Min(column,rows); row++)
                {
                    target[row + targetIndex] = source[row + sourceIndex];
                }
            }
        }
        else if (meshData.SameLetter(part, ResourceStrings.Lookup(1472301057)))
        {
            column = 1;
            for (; column <= cols; column++)
            {
                targetIndex = column * targetLd + targetBase;
                sourceIndex = column * sourceLd + sourceBase;
                // Rows column to rows cover the part on and below the diagonal; columns past rows
                // copy nothing.
                row = column;
                for (; row <= rows; row++)
                {
                    target[row + targetIndex] = source[row + sourceIndex];
                }
            }
        }
        else
        {
            column = 1;
            for (; column <= cols; column++)
            {
                targetIndex = column * targetLd + targetBase;
                sourceIndex = column * sourceLd + sourceBase;
                row = 1;
                for (; row <= rows; row++)
                {
                    target[row + targetIndex] = source[row + sourceIndex];
                }
            }
        }
    }
}

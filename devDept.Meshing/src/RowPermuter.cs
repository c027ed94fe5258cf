/// <summary>
/// Applies a sequence of row swaps to a column-major matrix. For each step from firstRow to
/// lastRow, taken in reverse when increment is negative, that row is exchanged with the row named
/// by the current pivot entry across all columnCount columns. Swaps run over 32-column strips and
/// then a final partial strip, and each strip sees the whole swap sequence in order, since later
/// swaps may move rows that earlier ones touched.
/// </summary>
internal sealed class RowPermuter
{

	public RowPermuter()
	{
	}
	public void ApplyPivots(int columnCount, ref double[] matrix, int matrixOffset, int leadingDim, int firstRow, int lastRow, int[] pivots, int pivotOffset, int increment)
	{
		int row = 0;
		int column = 0;
		int pivot = 0;
		int pivotIndex = 0;
		int blockStart = 0;
		int blockEnd = 0;
		int startPivot = 0;
		int startRow = 0;
		int endRow = 0;
		int rowStep = 0;
		double temp = 0;
		int matrixShift = -1 - leadingDim + matrixOffset;
		int pivotShift = -1 + pivotOffset;

		// With increment 1 the pivot for row r is pivots[r]; an increment of 0 returns with the
		// matrix unchanged.
		if (increment > 0)
		{
			startPivot = firstRow;
			startRow = firstRow;
			endRow = lastRow;
			rowStep = 1;
		}
		else if (increment < 0)
		{
			// A negative increment walks from lastRow down to firstRow, starting the pivot index
			// at 1 + (1 - lastRow) * increment; e.g. lastRow 4 with increment -1 starts at 4 and
			// counts down.
			startPivot = 1 + (1 - lastRow) * increment;
			startRow = lastRow;
			endRow = firstRow;
			rowStep = -1;
		}
		else return;

		// For example, 70 columns are swapped in strips 1-32 and 33-64, and then columns 65-70 in
		// the remainder pass below.
		blockEnd = columnCount / 32 * 32;

		if (blockEnd != 0)
		{
			blockStart = 1;
			while (blockStart <= blockEnd)
			{
				pivotIndex = startPivot;
				row = startRow;
				while ((rowStep >= 0) ? (row <= endRow) : (row >= endRow))
				{
					pivot = pivots[pivotIndex + pivotShift];

					if (pivot != row)
					{
						column = blockStart;
						while (column <= blockStart + 31)
						{
							temp = matrix[row + column * leadingDim + matrixShift];
							matrix[row + column * leadingDim + matrixShift] = matrix[pivot + column * leadingDim + matrixShift];
							matrix[pivot + column * leadingDim + matrixShift] = temp;
							++column;
						}
					}
					pivotIndex = pivotIndex + increment;
					row = row + rowStep;
				}
				blockStart = blockStart + 32;
			}
		}
		if (blockEnd != columnCount)
		{
			++blockEnd;
			pivotIndex = startPivot;
			row = startRow;
			while ((rowStep >= 0) ? (row <= endRow) : (row >= endRow))
			{
				pivot = pivots[pivotIndex + pivotShift];
				if (pivot != row)
				{
					column = blockEnd;
					while (column <= columnCount)
					{
						temp = matrix[row + column * leadingDim + matrixShift];
						matrix[row + column * leadingDim + matrixShift] = matrix[pivot + column * leadingDim + matrixShift];
						matrix[pivot + column * leadingDim + matrixShift] = temp;
						++column;
					}
				}
				pivotIndex = pivotIndex + increment;
				row = row + rowStep;
			}
		}
	}
}

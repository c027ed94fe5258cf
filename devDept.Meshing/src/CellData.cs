/// <summary>
/// Rotates count pairs of entries in place: each x becomes c·x + s·y and each y becomes c·y − s·x,
/// with c and s read per pair from cosines and sines, and each array stepping by its own increment.
/// </summary>
internal sealed class CellData
{
	public void ApplyRotation(int count, ref double[] x, int xOffset, int incX, ref double[] y, int yOffset, int incY, double[] cosines, int cosOffset, double[] sines, int sinOffset, int incC)
	{
		int index = 0;
		int rotationIndex = 0;
		int xIndex = 0;
		int yIndex = 0;
		double xValue = 0;
		double yValue = 0;
		// The bases shift 1-based indices so that index 1 lands on the given offset: with xOffset
		// 4, x[4] is read first, then x[4 + incX].
		int xBase = -1 + xOffset;
		int yBase = -1 + yOffset;
		int cosBase = -1 + cosOffset;
		int sinBase = -1 + sinOffset;
		xIndex = 1;
		yIndex = 1;
		rotationIndex = 1;
		index = 1;
		while (index <= count)
		{
			xValue = x[xIndex + xBase];
			yValue = y[yIndex + yBase];
			x[xIndex + xBase] = (cosines[rotationIndex + cosBase] * xValue) + (sines[rotationIndex + sinBase] * yValue);
			y[yIndex + yBase] = (cosines[rotationIndex + cosBase] * yValue) - (sines[rotationIndex + sinBase] * xValue);
			xIndex = xIndex + incX;
			yIndex = yIndex + incY;
			rotationIndex = rotationIndex + incC;
			index = index + 1;
		}
	}
}

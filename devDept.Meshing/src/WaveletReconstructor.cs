/*
 * Builds a vector of length size for one node of a binary tree whose blocks sit in flat arrays,
 * then carries it up depth - 1 levels. At the start node it places one row from each of two square
 * blocks around position half and zeroes the rest. At each higher level it applies that node's
 * stored rotations through indexMap, gathers entries through permutation into work, and multiplies
 * both parts by that level's blocks through workspace. All arrays are 1-based through base
 * offsets, and levelStart tracks where the current level begins.
 */
using devDept.Meshing;

internal sealed class WaveletReconstructor
{
    private ArrayMath arrayMath;
    private BlockWorkspace workspace;
    private IndexMap indexMap;
    private ErrorLogger logger;
    public WaveletReconstructor(ArrayMath arrayMath, BlockWorkspace workspace, IndexMap indexMap, ErrorLogger logger)
    {
        this.arrayMath = arrayMath;
        this.workspace = workspace;
        this.indexMap = indexMap;
        this.logger = logger;
    }

    public WaveletReconstructor()
    {
        ErrorLogger sharedLogger = new ErrorLogger();
        arrayMath = new ArrayMath();
        workspace = new BlockWorkspace(new MeshData(), sharedLogger);
        indexMap = new IndexMap();
        logger = sharedLogger;
    }

    /// <summary>
    /// status is 0 on success and -1 for a negative size, which is also reported; size 0 returns at
    /// once.
    /// </summary>
    public void ReconstructLevel(int size, int levels, int depth, int offset, int[] blockStarts, int blockStartsOffset, int[] permutation, int permutationOffset, int[] rotationStarts, int rotationStartsOffset, int[] rotationPairs, int rotationPairsOffset, double[] coefficients, int coefficientsOffset, double[] blockMatrices, int blockMatricesOffset, int[] matrixStarts, int matrixStartsOffset, ref double[] values, int valuesOffset, ref double[] work, int workOffset, ref int status)
    {
        int node, rotation, step;
        int firstDimension = 0;
        int secondDimension = 0;
        int half = 0;
        int firstCount = 0;
        int secondCount = 0;
        int levelStart, firstStart;

        int blockStartsBase = -1 + blockStartsOffset;
        int permutationBase = -1 + permutationOffset;
        int rotationStartsBase = -1 + rotationStartsOffset;
        // Pairs and coefficients hold two entries per rotation, so base -3 puts rotation r at
        // offsets 2r - 2 and 2r - 1; rotation 1 uses the first two entries.
        int rotationPairsBase = -3 + rotationPairsOffset;
        int coefficientsBase = -3 + coefficientsOffset;
        int matricesBase = -1 + blockMatricesOffset;
        int matrixStartsBase = -1 + matrixStartsOffset;
        int valuesBase = -1 + valuesOffset;
        int workBase = -1 + workOffset;

        status = 0;
        if (size < 0)
            status = -1;
        if (status != 0)
        {
            logger.Report(ResourceStrings.Lookup(1472302337), -status);
            return;
        }
        if (size == 0)
            return;

        // half splits the vector: size 10 gives 6, so the first part ends at position 5 and the
        // second starts at 6.
        half = size / 2 + 1;
        levelStart = 1;

        // Start node in the first level: with depth 3 and offset 1 it is 1 + 8 + 4 - 1 = 12.
        node = (int)(levelStart + offset * System.Math.Pow(2.0, (double)depth) + System.Math.Pow(2.0, (double)(depth - 1)) - 1.0);

        // Each block is square, so its dimension is the square root of its entry count rounded to
        // the nearest integer; 9 entries give 3.
        firstDimension = System.Convert.ToInt32(System.Math.Truncate(0.5 + System.Math.Sqrt(System.Convert.ToDouble(matrixStarts[node + 1 + matrixStartsBase] - matrixStarts[node + matrixStartsBase]))));
        secondDimension = System.Convert.ToInt32(System.Math.Truncate(0.5 + System.Math.Sqrt(System.Convert.ToDouble(matrixStarts[node + 2 + matrixStartsBase] - matrixStarts[node + 1 + matrixStartsBase]))));

        // With size 10 and dimensions 2 and 3, positions 1 to 3 are zeroed, 4 and 5 take every
        // second entry of the first block from its second entry, 6 to 8 take every third entry of
        // the second block from its first, and 9 and 10 are zeroed.
        for (step = 1; step <= half - firstDimension - 1; step++)
        {
            values[step + valuesBase] = 0.0;
        }

        arrayMath.CopyVector(firstDimension, blockMatrices, matrixStarts[node + matrixStartsBase] + firstDimension - 1 + matricesBase, firstDimension, ref values, half - firstDimension + valuesBase, 1);
        arrayMath.CopyVector(secondDimension, blockMatrices, matrixStarts[node + 1 + matrixStartsBase] + matricesBase, secondDimension, ref values, half + valuesBase, 1);

        for (step = half + secondDimension; step <= size; step++)
        {
            values[step + valuesBase] = 0.0;
        }

        // levelStart moves past the first level's 2^levels entries.
        levelStart = (int)System.Math.Pow(2.0, (double)levels) + 1;

        for (step = 1; step <= depth - 1; step++)
        {
            node = (int)(levelStart + offset * System.Math.Pow(2.0, (double)(depth - step)) + System.Math.Pow(2.0, (double)(depth - step - 1)) - 1.0);
            firstCount = blockStarts[node + 1 + blockStartsBase] - blockStarts[node + blockStartsBase];
            secondCount = blockStarts[node + 2 + blockStartsBase] - blockStarts[node + 1 + blockStartsBase];
            firstStart = half - firstCount;

            // Each rotation acts on one pair of entries, with pair numbers counted from 1: the
            // first node's pairs from firstStart and the second node's from half.
            for (rotation = rotationStarts[node + rotationStartsBase]; rotation <= rotationStarts[node + 1 + rotationStartsBase] - 1; rotation++)
            {
                indexMap.ApplyRotation(1, ref values, firstStart + rotationPairs[1 + rotation * 2 + rotationPairsBase] - 1 + valuesBase, 1, ref values, firstStart + rotationPairs[2 + rotation * 2 + rotationPairsBase] - 1 + valuesBase, 1, coefficients[1 + rotation * 2 + coefficientsBase], coefficients[2 + rotation * 2 + coefficientsBase]);
            }
            for (rotation = rotationStarts[node + 1 + rotationStartsBase]; rotation <= rotationStarts[node + 2 + rotationStartsBase] - 1; rotation++)
            {
                indexMap.ApplyRotation(1, ref values, half - 1 + rotationPairs[1 + rotation * 2 + rotationPairsBase] + valuesBase, 1, ref values, half - 1 + rotationPairs[2 + rotation * 2 + rotationPairsBase] + valuesBase, 1, coefficients[1 + rotation * 2 + coefficientsBase], coefficients[2 + rotation * 2 + coefficientsBase]);
            }

            firstCount = blockStarts[node + 1 + blockStartsBase] - blockStarts[node + blockStartsBase];
            secondCount = blockStarts[node + 2 + blockStartsBase] - blockStarts[node + 1 + blockStartsBase];

            // work receives the first part's entries in permuted order, then the second's. values
            // is rebuilt from work below, so the gather must finish first.
            for (rotation = 0; rotation <= firstCount - 1; rotation++)
            {
                work[rotation + 1 + workBase] = values[firstStart + permutation[blockStarts[node + blockStartsBase] + rotation + permutationBase] - 1 + valuesBase];
            }

            for (rotation = 0; rotation <= secondCount - 1; rotation++)
            {
                work[firstCount + rotation + 1 + workBase] = values[half + permutation[blockStarts[node + 1 + blockStartsBase] + rotation + permutationBase] - 1 + valuesBase];
            }

            firstDimension = System.Convert.ToInt32(System.Math.Truncate(0.5 + System.Math.Sqrt(System.Convert.ToDouble(matrixStarts[node + 1 + matrixStartsBase] - matrixStarts[node + matrixStartsBase]))));
            secondDimension = System.Convert.ToInt32(System.Math.Truncate(0.5 + System.Math.Sqrt(System.Convert.ToDouble(matrixStarts[node + 2 + matrixStartsBase] - matrixStarts[node + 1 + matrixStartsBase]))));
            // Only the leading firstDimension entries go through the block; the other firstCount -
            // firstDimension entries are copied back unchanged.
            if (firstDimension > 0)
            {
                workspace.MultiplyVector(ResourceStrings.Lookup(1472301349), firstDimension, firstDimension, 1.0, blockMatrices, matrixStarts[node + matrixStartsBase] + matricesBase, firstDimension, work, 1 + workBase, 1, 0.0, ref values, firstStart + valuesBase, 1);
            }

            arrayMath.CopyVector(firstCount - firstDimension, work, firstDimension + 1 + workBase, 1, ref values, firstStart + firstDimension + valuesBase, 1);

            if (secondDimension > 0)
            {
                workspace.MultiplyVector(ResourceStrings.Lookup(1472301349), secondDimension, secondDimension, 1.0, blockMatrices, matrixStarts[node + 1 + matrixStartsBase] + matricesBase, secondDimension, work, firstCount + 1 + workBase, 1, 0.0, ref values, half + valuesBase, 1);
            }

            arrayMath.CopyVector(secondCount - secondDimension, work, firstCount + secondDimension + 1 + workBase, 1, ref values, half + secondDimension + valuesBase, 1);

            // Advances by 2^(levels - step), half the previous increment.
            levelStart = levelStart + (int)System.Math.Pow(2.0, (double)(levels - step));
        }

    }
}

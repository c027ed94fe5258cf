/// <summary>
/// Deflation step that merges two ascending lists of diagonal values, split at cutPoint, under a
/// rank-one update rho * z * z^T. Values are merged into one order with their weights z. Components
/// with a negligible weight, and pairs of close values that a plane rotation can decouple, are
/// moved to the back. The remaining values are compacted to the front, and nonDeflatedCount reports
/// how many there are. Outputs are the reordered values and weights, a permutation to original
/// columns, the list of applied rotations and, when mode is 1, the reordered columns of vectors.
/// </summary>
internal sealed class SymmetricEigenSolver
{
    private ColumnSearch columnSearch;
    private Evaluator2 evaluator;
    private HypotenuseCalculator hypotenuse;
    private ArrayMath arrayMath;
    private MatrixUpdater matrixUpdater;
    private OptionSet options;
    private IndexMap indexMap;
    private Configuration configuration;
    private ErrorLogger errorLogger;


    public SymmetricEigenSolver(ColumnSearch search, Evaluator2 evaluator2, HypotenuseCalculator hypot, ArrayMath math, MatrixUpdater updater, OptionSet optionSet, IndexMap map, Configuration config, ErrorLogger logger)
    {
        columnSearch = search;
        evaluator = evaluator2;
        hypotenuse = hypot;
        arrayMath = math;
        matrixUpdater = updater;
        options = optionSet;
        indexMap = map;
        configuration = config;
        errorLogger = logger;
    }


    /// <summary>
    /// Builds its own collaborators; the workspace and block helpers are created only to construct
    /// the Evaluator2 and MatrixUpdater it keeps.
    /// </summary>
    public SymmetricEigenSolver()
    {
        var search = new ColumnSearch();
        var meshData = new MeshData();
        var workspace = new Workspace();
        var hypot = new HypotenuseCalculator();
        var math = new ArrayMath();
        var optionSet = new OptionSet();
        var map = new IndexMap();
        var config = new Configuration();
        var logger = new ErrorLogger();
        var copier = new BlockCopier(workspace);
        var adder = new BlockAdder(workspace);
        var scaler = new BlockScaler(workspace);
        var setup = new CompositeSetup(workspace, copier, adder, scaler);
        var evaluator2 = new Evaluator2(meshData, setup);
        var updater = new MatrixUpdater(meshData);
        columnSearch = search;
        evaluator = evaluator2;
        hypotenuse = hypot;
        arrayMath = math;
        matrixUpdater = updater;
        options = optionSet;
        indexMap = map;
        configuration = config;
        errorLogger = logger;
    }


    public void ApplyGivensSweep(int mode, ref int nonDeflatedCount, int size, int vectorLength, ref double[] values, int valuesOffset,
                    ref double[] vectors, int vectorsOffset, int vectorsStride, ref int[] sortIndices, int sortIndicesOffset,
                    ref double rho, int cutPoint, ref double[] updateVector, int updateVectorOffset,
                    ref double[] deflatedValues, int deflatedValuesOffset, ref double[] vectorsCopy, int vectorsCopyOffset,
                    int vectorsCopyStride, ref double[] weights, int weightsOffset, ref int[] permutation, int permutationOffset,
                    ref int rotationCount, ref int[] rotationColumns, int rotationColumnsOffset, ref double[] rotationValues,
                    int rotationValuesOffset, ref int[] deflationOrder, int deflationOrderOffset, ref int[] mergeOrder,
                    int mergeOrderOffset, ref int info)
    {
        int column;
        int row;
        int previous = 0;
        int tail;
        int current;
        double cosine;
        double sine;
        double temp;
        double radius;
        double tolerance;
        double epsilon;
        int maxUpdateIndex;
        int maxValueIndex;
        int firstSize;
        int secondSize;
        bool allDeflated = false;
        // Arrays are addressed 1-based through base = offset - 1, minus the stride for
        // column-major matrices, so entry (r, c) of vectors is vectors[r + c * vectorsStride +
        // vectorsBase]. Mode 0 handles values only; mode 1 also moves columns of vectors, each
        // vectorLength long.
        int valuesBase = -1 + valuesOffset;
        int vectorsBase = -1 - vectorsStride + vectorsOffset;
        int sortBase = -1 + sortIndicesOffset;
        int updateBase = -1 + updateVectorOffset;
        int deflatedBase = -1 + deflatedValuesOffset;
        int copyBase = -1 - vectorsCopyStride + vectorsCopyOffset;
        int weightsBase = -1 + weightsOffset;
        int permutationBase = -1 + permutationOffset;
        // Rotations take two slots each; with base offset - 3, rotation k occupies offset + 2k - 2
        // and offset + 2k - 1.
        int rotationColumnsBase = -3 + rotationColumnsOffset;
        int rotationValuesBase = -3 + rotationValuesOffset;
        int deflationBase = -1 + deflationOrderOffset;
        int mergeBase = -1 + mergeOrderOffset;
        // Invalid arguments set a negative info (-1 mode, -3 size, -4 vectorLength, -7
        // vectorsStride, -10 cutPoint, -14 vectorsCopyStride), which is reported as positive and
        // ends the call before any array is written.
        info = 0;
        if (mode < 0 || mode > 1)
        {
            info = -1;
        }
        else if (size < 0)
        {
            info = -3;
        }
        else if (mode == 1 && vectorLength < size)
        {
            info = -4;
        }
        else if (vectorsStride < System.Math.Max(1, size))
        {
            info = -7;
        }
        else if (cutPoint < System.Math.Min(1, size) || cutPoint > size)
        {
            info = -10;
        }
        else if (vectorsCopyStride < System.Math.Max(1, size))
        {
            info = -14;
        }
        if (info != 0)
        {
            errorLogger.Report(ResourceStrings.Lookup(1472302335), -info);
            return;
        }
        if (size == 0)
        {
            return;
        }
        firstSize = cutPoint;
        secondSize = size - firstSize;
        // When rho is negative, the second half of the weights is negated so that the update can
        // proceed with |rho|.
        if (rho < 0d)
        {
            configuration.ScaleByStride(secondSize, -1d, ref updateVector, firstSize + 1 + updateBase, 1);
        }
        // Scaling every weight by 1/√2 while doubling |rho| keeps the update the same:
        // (z/√2)(z/√2)^T * 2|rho| = |rho| z z^T.
        temp = 1d / System.Math.Sqrt(2d);
        for (column = 1; column <= size; column++)
        {
            mergeOrder[column + mergeBase] = column;
        }
        configuration.ScaleByStride(size, temp, ref updateVector, updateVectorOffset, 1);
        rho = System.Math.Abs(2d * rho);
        // Indices in the second list are local to their half; adding cutPoint turns them into
        // positions in the whole array.
        for (row = cutPoint + 1; row <= size; row++)
        {
            sortIndices[row + sortBase] += cutPoint;
        }
        // Gathers values and weights in each half's sorted order so that MergePermutation can
        // combine the two runs into mergeOrder.
        for (row = 1; row <= size; row++)
        {
            deflatedValues[row + deflatedBase] = values[sortIndices[row + sortBase] + valuesBase];
            weights[row + weightsBase] = updateVector[sortIndices[row + sortBase] + updateBase];
        }
        options.MergePermutation(firstSize, secondSize, deflatedValues, deflatedValuesOffset, 1, 1, ref mergeOrder, mergeOrderOffset);
        // After this loop, values and updateVector are in merged order. mergeOrder followed by
        // sortIndices maps a merged position back to an original column.
        for (row = 1; row <= size; row++)
        {
            values[row + valuesBase] = deflatedValues[mergeOrder[row + mergeBase] + deflatedBase];
            updateVector[row + updateBase] = weights[mergeOrder[row + mergeBase] + weightsBase];
        }
        maxUpdateIndex = columnSearch.IndexOfMaxAbs(size, updateVector, updateVectorOffset, 1);
        maxValueIndex = columnSearch.IndexOfMaxAbs(size, values, valuesOffset, 1);
        epsilon = evaluator.QueryParameter(ResourceStrings.Lookup(1472301140));
        // Threshold of 8 times the parameter queried from evaluator, times the largest |value|. A
        // weight is negligible when rho * |weight| does not exceed it.
        tolerance = 8d * epsilon * System.Math.Abs(values[maxValueIndex + valuesBase]);
        // If even the largest weight is negligible, every value deflates: none is kept, the
        // permutation is the merged order, and in mode 1 the vector columns are gathered through
        // vectorsCopy and copied back in that order.
        if (rho * System.Math.Abs(updateVector[maxUpdateIndex + updateBase]) <= tolerance)
        {
            nonDeflatedCount = 0;
            if (mode == 0)
            {
                for (column = 1; column <= size; column++)
                {
                    permutation[column + permutationBase] = sortIndices[mergeOrder[column + mergeBase] + sortBase];
                }
                return;
            }
            for (column = 1; column <= size; column++)
            {
                permutation[column + permutationBase] = sortIndices[mergeOrder[column + mergeBase] + sortBase];
                arrayMath.CopyVector(vectorLength, vectors, 1 + permutation[column + permutationBase] * vectorsStride + vectorsBase, 1,
                              ref vectorsCopy, 1 + column * vectorsCopyStride + copyBase, 1);
            }
            matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301132), vectorLength, size, vectorsCopy, 1 + vectorsCopyStride + copyBase, vectorsCopyStride,
                              ref vectors, 1 + vectorsStride + vectorsBase, vectorsStride);
            return;
        }
        // deflationOrder fills from both ends: kept columns from the front as nonDeflatedCount
        // grows, and deflated ones from the back as tail shrinks from size + 1.
        nonDeflatedCount = 0;
        rotationCount = 0;
        tail = size + 1;
        // Finds the first column with a non-negligible weight; it becomes previous, the candidate
        // that is paired with the next such column.
        for (column = 1; column <= size; column++)
        {
            if (rho * System.Math.Abs(updateVector[column + updateBase]) <= tolerance)
            {
                tail--;
                deflationOrder[tail + deflationBase] = column;
                if (column == size)
                {
                    allDeflated = true;
                }
                continue;
            }
            previous = column;
            break;
        }
        if (!allDeflated)
        {
            while (true)
            {
                column++;
                if (column > size)
                {
                    break;
                }
                if (rho * System.Math.Abs(updateVector[column + updateBase]) <= tolerance)
                {
                    tail--;
                    deflationOrder[tail + deflationBase] = column;
                }
                else
                {
                    // Plane rotation that would zero the weight at previous: cosine = z[column]/r
                    // and sine = -z[previous]/r, with r from Hypot. If the coupling it would
                    // leave, (d[column] - d[previous]) * c * s, is within tolerance, the two
                    // values are close enough to decouple.
                    sine = updateVector[previous + updateBase];
                    cosine = updateVector[column + updateBase];
                    radius = hypotenuse.Hypot(cosine, sine);
                    temp = values[column + valuesBase] - values[previous + valuesBase];
                    cosine /= radius;
                    sine = -sine / radius;
                    if (System.Math.Abs(temp * cosine * sine) <= tolerance)
                    {
                        // The whole weight moves to column and previous becomes deflated. The
                        // rotation is recorded with both columns mapped back to original indices,
                        // and in mode 1 the same rotation is applied to their vector columns.
                        updateVector[column + updateBase] = radius;
                        updateVector[previous + updateBase] = 0d;
                        rotationCount = rotationCount + 1;
                        rotationColumns[1 + rotationCount * 2 + rotationColumnsBase] = sortIndices[mergeOrder[previous + mergeBase] + sortBase];
                        rotationColumns[2 + rotationCount * 2 + rotationColumnsBase] = sortIndices[mergeOrder[column + mergeBase] + sortBase];
                        rotationValues[1 + rotationCount * 2 + rotationValuesBase] = cosine;
                        rotationValues[2 + rotationCount * 2 + rotationValuesBase] = sine;
                        if (mode == 1)
                        {
                            indexMap.ApplyRotation(vectorLength, ref vectors, 1 + sortIndices[mergeOrder[previous + mergeBase] + sortBase] * vectorsStride + vectorsBase,
                                         1, ref vectors, 1 + sortIndices[mergeOrder[column + mergeBase] + sortBase] * vectorsStride + vectorsBase, 1, cosine, sine);
                        }
                        // Rotates the 2x2 diagonal block: previous gets d_p c² + d_c s², and
                        // column gets d_p s² + d_c c². temp holds the first result so that
                        // d_previous is still unchanged when column's value is computed.
                        temp = values[previous + valuesBase] * cosine * cosine + values[column + valuesBase] * sine * sine;
                        values[column + valuesBase] = values[previous + valuesBase] * sine * sine + values[column + valuesBase] * cosine * cosine;
                        values[previous + valuesBase] = temp;
                        // Inserts previous into the deflated tail, shifting it past entries with
                        // larger values so that the tail stays in descending order of value.
                        tail--;
                        row = 1;
                        while (tail + row <= size && values[previous + valuesBase] < values[deflationOrder[tail + row + deflationBase] + valuesBase])
                        {
                            deflationOrder[tail + row - 1 + deflationBase] = deflationOrder[tail + row + deflationBase];
                            deflationOrder[tail + row + deflationBase] = previous;
                            row++;
                        }
                        deflationOrder[tail + row - 1 + deflationBase] = previous;
                        previous = column;
                    }
                    else
                    {
                        // previous cannot be deflated against column, so it is kept, and its
                        // weight and value go to the front of the work arrays.
                        nonDeflatedCount = nonDeflatedCount + 1;
                        weights[nonDeflatedCount + weightsBase] = updateVector[previous + updateBase];
                        deflatedValues[nonDeflatedCount + deflatedBase] = values[previous + valuesBase];
                        deflationOrder[nonDeflatedCount + deflationBase] = previous;
                        previous = column;
                    }
                }
            }
            // The last surviving previous is never compared with a later column, so it is kept
            // here.
            nonDeflatedCount = nonDeflatedCount + 1;
            weights[nonDeflatedCount + weightsBase] = updateVector[previous + updateBase];
            deflatedValues[nonDeflatedCount + deflatedBase] = values[previous + valuesBase];
            deflationOrder[nonDeflatedCount + deflationBase] = previous;
        }
        // Writes values into deflatedValues in deflationOrder (kept first, then deflated) and
        // records the original column for each slot. Mode 1 also gathers the matching vector
        // columns into vectorsCopy.
        if (mode == 0)
        {
            for (column = 1; column <= size; column++)
            {
                current = deflationOrder[column + deflationBase];
                deflatedValues[column + deflatedBase] = values[current + valuesBase];
                permutation[column + permutationBase] = sortIndices[mergeOrder[current + mergeBase] + sortBase];
            }
        }
        else
        {
            for (column = 1; column <= size; column++)
            {
                current = deflationOrder[column + deflationBase];
                deflatedValues[column + deflatedBase] = values[current + valuesBase];
                permutation[column + permutationBase] = sortIndices[mergeOrder[current + mergeBase] + sortBase];
                arrayMath.CopyVector(vectorLength, vectors, 1 + permutation[column + permutationBase] * vectorsStride + vectorsBase, 1,
                              ref vectorsCopy, 1 + column * vectorsCopyStride + copyBase, 1);
            }
        }
        // Only the deflated tail is written back: its values and, in mode 1, its vector columns
        // from vectorsCopy go to positions nonDeflatedCount + 1 to size. The front slots of values
        // and vectors are not written here.
        if (nonDeflatedCount < size)
        {
            if (mode == 0)
            {
                arrayMath.CopyVector(size - nonDeflatedCount, deflatedValues, nonDeflatedCount + 1 + deflatedBase,
                              1, ref values, nonDeflatedCount + 1 + valuesBase, 1);
                return;
            }
            arrayMath.CopyVector(size - nonDeflatedCount, deflatedValues, nonDeflatedCount + 1 + deflatedBase, 1, ref values, nonDeflatedCount + 1 + valuesBase, 1);
            matrixUpdater.CopyTriangle(ResourceStrings.Lookup(1472301132), vectorLength, size - nonDeflatedCount, vectorsCopy, 1 + (nonDeflatedCount + 1) * vectorsCopyStride + copyBase,
                              vectorsCopyStride, ref vectors, 1 + (nonDeflatedCount + 1) * vectorsStride + vectorsBase, vectorsStride);
        }
    }
}

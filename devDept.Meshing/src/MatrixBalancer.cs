/*
 * Balances a square column-major matrix in place so that each row and its matching column end up
 * with comparable off-diagonal sums, and reports the range it worked on through low and high.
 * BalanceMatrix first checks the job letter and the sizes. The letter then selects one of four
 * paths: only reset the scale array, only permute, only scale, or permute and then scale.
 * Permuting moves rows and columns with no off-diagonal entries to the bottom and top, and scaling
 * multiplies the remaining block by powers of two. One scale array records both: entries outside
 * low..high hold the index that was swapped in, and entries inside hold the product of the applied
 * factors. Swaps go through LevelCounter.SwapVectors and scaling through
 * Configuration.ScaleByStride.
 */
using System;
using System.Linq;
using devDept.Meshing;

internal sealed class MatrixBalancer
{
    private MeshData meshData;
    private ColumnSearch columnSearch;
    private Evaluator2 evaluator;
    private Configuration configuration;
    private LevelCounter levelCounter;
    private ErrorLogger logger;

    public MatrixBalancer(MeshData data, ColumnSearch search, Evaluator2 eval, Configuration config, LevelCounter counter, ErrorLogger errorLogger)
    {
        meshData = data;
        columnSearch = search;
        evaluator = eval;
        configuration = config;
        levelCounter = counter;
        logger = errorLogger;
    }

    /// <summary>
    /// Builds its own collaborators, with Evaluator2 getting a fresh MeshData and a composite setup
    /// over one fresh Workspace, so nothing is shared with other instances.
    /// </summary>
    public MatrixBalancer()
    {
        MeshData data = new MeshData();
        ColumnSearch search = new ColumnSearch();
        Workspace workspace = new Workspace();
        Configuration config = new Configuration();
        LevelCounter counter = new LevelCounter();
        ErrorLogger errorLogger = new ErrorLogger();
        BlockCopier copier = new BlockCopier(workspace);
        BlockAdder adder = new BlockAdder(workspace);
        BlockScaler blockScaler = new BlockScaler(workspace);
        CompositeSetup setup = new CompositeSetup(workspace, copier, adder, blockScaler);
        Evaluator2 eval = new Evaluator2(data, setup);
        meshData = data;
        columnSearch = search;
        evaluator = eval;
        configuration = config;
        levelCounter = counter;
        logger = errorLogger;
    }

    /// <summary>
    /// order is the matrix size and leadingDimension the column stride; indices are 1-based through
    /// the offset bases. On success info is 0, and low and high bound the block that was not
    /// isolated. On a bad argument info is the negated argument position (-1 job, -2 order, -4
    /// leadingDimension) and low and high are left unchanged.
    /// </summary>
    public void BalanceMatrix(string job, int order, ref double[] matrix, int matrixOffset, int leadingDimension,
        ref int low, ref int high,
        ref double[] scale, int scaleOffset, ref int info)
    {
        int index, other, first, last;
        double columnNorm, factor, rowNorm;
        int matrixBase, scaleBase;
        double half;
        double columnMax, rowMax;
        int target;
        double minFactor, minFactor2;
        bool changed = false;
        bool finished = false;

        index = 0;
        double maxFactor2;
        int columnMaxIndex = 0;
        int rowMaxIndex = 0;
        other = 0;
        first = 0;
        last = 0;
        target = 0;
        columnNorm = 0.0;
        columnMax = 0.0;
        factor = 0.0;
        half = 0.0;
        rowNorm = 0.0;
        rowMax = 0.0;
        double normSum = 0.0, maxFactor = 0.0;
        maxFactor2 = 0.0;
        minFactor = 0.0;
        minFactor2 = 0.0;

        // Element (i, j), both 1-based, sits at i + j * leadingDimension + matrixBase, that is
        // matrixOffset + (i - 1) + (j - 1) * leadingDimension; with offset 0 and leadingDimension
        // 5, element (2, 3) is at index 11.
        matrixBase = -1 - leadingDimension + matrixOffset;
        scaleBase = -1 + scaleOffset;

        // Only the first character of job is compared, and an empty job makes Substring throw.
        job = job.Substring(0, 1);

        info = 0;
        if ((!meshData.SameLetter(job, ResourceStrings.Lookup(1472301081))) &&
            (!meshData.SameLetter(job, ResourceStrings.Lookup(1472301073))) &&
            (!meshData.SameLetter(job, ResourceStrings.Lookup(1472301257))) && (!meshData.SameLetter(job, ResourceStrings.Lookup(1472301154))))
        {
            info = -1;
        }
        else if (order < 0)
        {
            info = -2;
        }
        else if (leadingDimension < Math.Max(1, order))
        {
            info = -4;
        }

        if (info != 0)
        {
            // The logger receives the positive argument position, for example 4 when
            // leadingDimension is too small.
            logger.Report(ResourceStrings.Lookup(1472301424), -info);
            return;
        }

        // With order 0 nothing below runs, so low is 1 and high is 0, an empty range.
        first = 1;
        last = order;

        if (order != 0)
        {
            // This letter only resets every scale entry to 1; no permutation or scaling follows.
            if (meshData.SameLetter(job, ResourceStrings.Lookup(1472301081)))
            {
                for (index = 1; index <= order; index++)
                {
                    scale[index + scaleBase] = 1.0;
                }
            }
            else
            {
                // Under this letter the permutation search is skipped and only scaling follows.
                if (!meshData.SameLetter(job, ResourceStrings.Lookup(1472301257)))
                {
                    // Searches rows from last upward for one whose entries in columns 1..last are
                    // zero apart from the diagonal. That row is moved to position last, its
                    // original index is stored in scale[last], and the search restarts with last
                    // reduced by one.
                    bool searching = true;
                    while (searching)
                    {
                        searching = false;
                        for (other = last; other >= 1; other--)
                        {
                            for (index = 1; index <= last; index++)
                            {
                                if ((index != other) && (matrix[other + index * leadingDimension + matrixBase] != 0.0))
                                {
                                    break;
                                }
                            }

                            // The inner loop ran past last without a break, so the row has no
                            // off-diagonal nonzero.
                            if (index > last)
                            {
                                target = last;
                                scale[target + scaleBase] = other;
                                if (other != target)
                                {
                                    // The column swap covers rows 1..last and the row swap covers
                                    // columns first..order with stride leadingDimension, so the
                                    // same index pair is exchanged in both rows and columns of the
                                    // part still in play.
                                    levelCounter.SwapVectors(last, ref matrix, 1 + other * leadingDimension + matrixBase, 1, ref matrix,
                                        1 + target * leadingDimension + matrixBase, 1);
                                    levelCounter.SwapVectors(order - first + 1, ref matrix, other + first * leadingDimension + matrixBase, leadingDimension, ref matrix,
                                        target + first * leadingDimension + matrixBase, leadingDimension);
                                }

                                // When last reaches 1 every row has been isolated; finished then
                                // skips the column search and the scaling.
                                if (last == 1)
                                {
                                    finished = true;
                                }
                                else
                                {
                                    last = last - 1;
                                    searching = true;
                                }
                                break;
                            }
                        }
                    }

                    searching = !finished;
                    while (searching)
                    {
                        searching = false;
                        // Second search: a column in first..last whose entries in rows first..last
                        // are zero apart from the diagonal is swapped to position first. Its
                        // original index goes into scale[first], and first grows by one before the
                        // search restarts.
                        for (other = first; other <= last; other++)
                        {
                            for (index = first; index <= last; index++)
                            {
                                if ((index != other) && (matrix[index + other * leadingDimension + matrixBase] != 0.0))
                                {
                                    break;
                                }
                            }

                            if (index > last)
                            {
                                target = first;
                                scale[target + scaleBase] = other;
                                if (other != target)
                                {
                                    levelCounter.SwapVectors(last, ref matrix, 1 + other * leadingDimension + matrixBase, 1, ref matrix,
                                        1 + target * leadingDimension + matrixBase, 1);
                                    levelCounter.SwapVectors(order - first + 1, ref matrix, other + first * leadingDimension + matrixBase, leadingDimension, ref matrix,
                                        target + first * leadingDimension + matrixBase, leadingDimension);
                                }

                                first++;
                                searching = true;
                                break;
                            }
                        }
                    }
                }

                // Entries first..last start at 1 so the factors found below can be multiplied into
                // them.
                if (!finished)
                {
                    for (index = first; index <= last; index++)
                    {
                        scale[index + scaleBase] = 1.0;
                    }

                    if (!meshData.SameLetter(job, ResourceStrings.Lookup(1472301073)))
                    {
                        // minFactor is the ratio of two parameters from Evaluator2 and maxFactor
                        // is its reciprocal. The doubled pair limits each single factor search,
                        // while minFactor and maxFactor limit the accumulated scale entry.
                        minFactor = evaluator.QueryParameter(ResourceStrings.Lookup(1472301257)) / evaluator.QueryParameter(ResourceStrings.Lookup(1472301073));
                        maxFactor = 1.0 / minFactor;
                        minFactor2 = minFactor * 2.0;
                        maxFactor2 = 1.0 / minFactor2;

                        // Sweeps over the active block repeat until one full sweep applies no
                        // factor.
                        do
                        {
                            changed = false;
                            for (index = first; index <= last; index++)
                            {
                                columnNorm = 0.0;
                                rowNorm = 0.0;
                                for (other = first; other <= last; other++)
                                {
                                    if (other != index)
                                    {
                                        columnNorm = columnNorm + Math.Abs(matrix[other + index * leadingDimension + matrixBase]);
                                        rowNorm = rowNorm + Math.Abs(matrix[index + other * leadingDimension + matrixBase]);
                                    }
                                }

                                // columnMax and rowMax are the largest magnitudes in the column
                                // (rows 1..last) and in the row (columns first..order). The
                                // returned position is used as 1-based from the start of each run,
                                // hence the first - 1 shift for the row.
                                columnMaxIndex = columnSearch.IndexOfMaxAbs(last, matrix, 1 + index * leadingDimension + matrixBase, 1);
                                columnMax = Math.Abs(matrix[columnMaxIndex + index * leadingDimension + matrixBase]);

                                rowMaxIndex = columnSearch.IndexOfMaxAbs(order - first + 1, matrix, index + first * leadingDimension + matrixBase, leadingDimension);
                                rowMax = Math.Abs(matrix[index + (rowMaxIndex + first - 1) * leadingDimension + matrixBase]);

                                // A row or column with a zero off-diagonal sum is left unscaled.
                                if ((columnNorm != 0.0) && (rowNorm != 0.0))
                                {
                                    half = rowNorm / 2.0;
                                    factor = 1.0;
                                    normSum = columnNorm + rowNorm;
                                    // Doubles factor while the column sum stays below half the row
                                    // sum, and stops early if a growing value would reach
                                    // maxFactor2 or a shrinking one minFactor2. Example without
                                    // those limits: columnNorm 1 and rowNorm 16 go to 2 and 8
                                    // (half 4), then to 4 and 4 (half 2), and the loop stops with
                                    // factor 4.
                                    while (!((columnNorm >= half) ||
                                             (Math.Max(factor, Math.Max(columnNorm, columnMax)) >= maxFactor2) ||
                                             (Math.Min(rowNorm, Math.Min(half, rowMax)) <= minFactor2)))
                                    {
                                        factor = factor * 2.0;
                                        columnNorm = columnNorm * 2.0;
                                        columnMax = columnMax * 2.0;
                                        rowNorm = rowNorm / 2.0;
                                        half = half / 2.0;
                                        rowMax = rowMax / 2.0;
                                    }

                                    // The opposite search halves factor while half the column sum
                                    // is still at least the row sum; in the example half is 2,
                                    // below rowNorm 4, so factor stays 4.
                                    half = columnNorm / 2.0;
                                    while (!((half < rowNorm) || (Math.Max(rowNorm, rowMax) >= maxFactor2) ||
                                             (Math.Min(factor, Math.Min(columnNorm, Math.Min(half, columnMax))) <= minFactor2)))
                                    {
                                        factor = factor / 2.0;
                                        columnNorm = columnNorm / 2.0;
                                        half = half / 2.0;
                                        columnMax = columnMax / 2.0;
                                        rowNorm = rowNorm * 2.0;
                                        rowMax = rowMax * 2.0;
                                    }

                                    // A factor is applied only if it brings the combined sum below
                                    // 95 percent of its starting value; in the example 4 + 4 = 8
                                    // is under 0.95 * 17, so it is applied.
                                    if (!(columnNorm + rowNorm >= 0.95 * normSum))
                                    {
                                        // These two checks refuse a factor that would push an
                                        // already small scale entry to minFactor or below, or an
                                        // already large one to maxFactor or above.
                                        if (!((factor < 1.0) && (scale[index + scaleBase] < 1.0) &&
                                              (factor * scale[index + scaleBase] <= minFactor)))
                                        {
                                            if (!((factor > 1.0) && (scale[index + scaleBase] > 1.0) &&
                                                  (scale[index + scaleBase] >= maxFactor / factor)))
                                            {
                                                half = 1.0 / factor;
                                                scale[index + scaleBase] = scale[index + scaleBase] * factor;

                                                changed = true;

                                                // Row index is divided by factor over columns
                                                // first..order and column index is multiplied by it
                                                // over rows 1..last. The diagonal entry lies in both
                                                // ranges, so the two scalings cancel on it.
                                                configuration.ScaleByStride(order - first + 1, half, ref matrix, index + first * leadingDimension + matrixBase, leadingDimension);

                                                configuration.ScaleByStride(last, factor, ref matrix, 1 + index * leadingDimension + matrixBase, 1);
                                            }
                                        }
                                    }
                                }
                            }
                        } while (changed);
                    }
                }
            }
        }

        // low and high mark the block first..last that the scaling sweep worked on.
        low = first;
        high = last;
    }
}

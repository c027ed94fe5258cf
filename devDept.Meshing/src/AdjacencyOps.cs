/*
 * Grows and fills column-major dense matrices, and accumulates small matrix products. Each
 * operation comes in a double (dense2D) and a uint (dense2D_uint) version. The AppendColumns pair
 * adds all of one matrix's columns to the right of another. The AppendColumnsByIndex pair adds
 * only the columns named in an index vector. Both grow the target's capacity before resizing, so
 * the copies land in allocated storage. CopyIfNotEmpty, CopyMatrixAt and CopyMatrix all lead to
 * CopyEntries, which copies either one flat block or storage segments in step. MultiplyAdd adds
 * factor·left·right into result and picks a full or a row-limited kernel by the size of the
 * product.
 */
using System;

using devDept.Meshing;

internal static class AdjacencyOps
{
    /// <summary>
    /// Appends every column of source after target's existing columns and returns false if target
    /// could not grow; on false nothing is copied. Positions are column-major offsets in which each
    /// column starts ld entries after the previous one.
    /// </summary>
    public static bool AppendColumns(dense2D source, dense2D target)
    {
        uint rows;
        uint sourceCols = source.cols();
        uint targetCols = target.cols();
        bool ok;
        uint sourcePos, targetPos, targetLd, column;
        uint sourceLd = source.ld();
        uint sourceRows = source.rows();
        uint targetRows = target.rows();
        // The result takes the taller row count, so a 5-row source appended to a 3-row target
        // gives a 5-row target.
        rows = Math.Max(sourceRows, targetRows);
        sourcePos = source.begin();
        targetLd = 0U;
        ok = true;
        // Capacity grows to targetCols plus the larger of the two widths, which at least doubles
        // the width. Appending 2 columns to 3 reserves 6 rather than 5, leaving room for later
        // appends.
        if (targetCols + sourceCols > target.cols_capacity())
        {
            ok = target.reserve(rows, targetCols + Math.Max(sourceCols, targetCols), 1U);
        }
        // ok is ANDed here, so a failed reserve still yields false even when resize succeeds.
        ok &= target.resize(rows, targetCols + sourceCols);
        if (ok)
        {
            // Read after resize, so the stride is that of the storage as it stands after growing.
            targetLd = target.ld();
            targetPos = target.begin() + targetLd * targetCols;
            // When both strides equal the row count, the columns sit back to back with no padding
            // and one copy of rows*sourceCols entries does the work. For example, 4 rows and 3
            // columns copy 12 entries at once.
            if (sourceLd == rows && targetLd == rows)
            {
                VectorKernels.copy_n(sourcePos, source, targetPos, target, rows * sourceCols);
            }
            else
            {
                // Otherwise each column is copied on its own with sourceRows entries, and the two
                // positions advance by their own strides, which skips any padding between columns.
                column = 0U;
                while (column < sourceCols)
                {
                    VectorKernels.copy_n(sourcePos, source, targetPos, target, Convert.ToUInt32(sourceRows));
                    column++;
                    sourcePos += sourceLd;
                    targetPos += targetLd;
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Same steps as the double overload above, for uint entries.
    /// </summary>
    public static bool AppendColumns(dense2D_uint source, dense2D_uint target)
    {
        uint rows;
        uint sourceCols = source.cols();
        uint targetCols = target.cols();
        bool ok;
        uint sourcePos, targetPos, targetLd, column;
        uint sourceLd = source.ld();
        uint sourceRows = source.rows();
        uint targetRows = target.rows();
        rows = Math.Max(sourceRows, targetRows);
        sourcePos = source.begin();
        targetLd = 0U;
        ok = true;
        if (targetCols + sourceCols > target.cols_capacity())
        {
            ok = target.reserve(rows, targetCols + Math.Max(sourceCols, targetCols), 1U);
        }
        ok &= target.resize(rows, targetCols + sourceCols);
        if (ok)
        {
            targetLd = target.ld();
            targetPos = target.begin() + targetLd * targetCols;
            if (sourceLd == rows && targetLd == rows)
            {
                VectorKernels.copy_n(sourcePos, source, targetPos, target, rows * sourceCols);
            }
            else
            {
                column = 0U;
                while (column < sourceCols)
                {
                    VectorKernels.copy_n(sourcePos, source, targetPos, target, Convert.ToUInt32(sourceRows));
                    column++;
                    sourcePos += sourceLd;
                    targetPos += targetLd;
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Appends the source columns listed in columns, in list order, after target's existing
    /// columns. A duplicate in the list is copied twice, and each listed index must be a valid
    /// source column.
    /// </summary>
    public static bool AppendColumnsByIndex(dense2D source, dense1D_uint columns, dense2D target)
    {
        uint targetCols;
        uint count = columns.size();
        targetCols = target.cols();
        uint sourceRows = source.rows();
        uint index, rows, targetPos;
        bool ok;
        uint targetLd;
        uint targetRows = target.rows();
        rows = Math.Max(sourceRows, targetRows);
        if (targetCols + count > target.cols_capacity())
        {
            // Unlike AppendColumns, ok below comes from resize alone.
            target.reserve(rows, targetCols + Math.Max(count, targetCols), 1U);
        }
        ok = target.resize(rows, targetCols + count);
        if (ok)
        {
            targetLd = target.ld();
            targetPos = target.begin() + targetLd * targetCols;
            index = 0U;
            while (index < count)
            {
                uint column = columns[index];
                // data_col gives the start of the requested source column, so the list can pick
                // columns in any order; for example, {2, 0} places source column 2 before column
                // 0.
                VectorKernels.copy_n(source.data_col(column), source, targetPos, target, sourceRows);
                index++;
                targetPos += targetLd;
            }
        }
        return ok;
    }

    /// <summary>
    /// uint version of the index-driven append above.
    /// </summary>
    public static bool AppendColumnsByIndex(dense2D_uint source, dense1D_uint columns, dense2D_uint target)
    {
        uint targetCols;
        uint count = columns.size();
        targetCols = target.cols();
        uint sourceRows = source.rows();
        uint index, rows, targetPos;
        bool ok;
        uint targetLd;
        uint targetRows = target.rows();
        rows = Math.Max(sourceRows, targetRows);
        if (targetCols + count > target.cols_capacity())
        {
            target.reserve(rows, targetCols + Math.Max(count, targetCols), 1U);
        }
        ok = target.resize(rows, targetCols + count);
        if (ok)
        {
            targetLd = target.ld();
            targetPos = target.begin() + targetLd * targetCols;
            index = 0U;
            while (index < count)
            {
                uint column = columns[index];
                VectorKernels.copy_n(source.data_col(column), source, targetPos, target, sourceRows);
                index++;
                targetPos += targetLd;
            }
        }
        return ok;
    }

    /// <summary>
    /// Copies source entries into target, which must already hold at least as much storage; nothing
    /// here resizes target.
    /// </summary>
    public static void CopyEntries(dense2D source, dense2D target)
    {
        // When both matrices are contiguous, one bulk copy of entries() values is enough.
        // Otherwise storage is walked segment by segment with the source and target iterators
        // advancing together, so the two segment layouts must match.
        if (source.has_contiguous_storage() && target.has_contiguous_storage())
        {
            VectorKernels.copy_n(source,target,source.entries());
        }
        else
        {
            dense2D.segment_type end, current, destination;
            end = source.seg_end();
            current = source.seg_begin();
            destination = target.seg_begin();
            while (current.lessThan(end))
            {
                VectorKernels.CopyRange(current, destination);
                current.plusPlus();
                destination.plusPlus();
            }
        }
    }

    /// <summary>
    /// uint counterpart of CopyEntries, with the same contiguous and segmented paths.
    /// </summary>
    public static void CopyEntriesUint(dense2D_uint source, dense2D_uint target)
    {
        if (source.has_contiguous_storage() && target.has_contiguous_storage())
        {
            VectorKernels.copy_n(source, target, source.entries());
        }
        else
        {
            dense2D_uint.segment_type end, current, destination;
            end = source.seg_end();
            current = source.seg_begin();
            destination = target.seg_begin();
            while (current.lessThan(end))
            {
                VectorKernels.CopyRange(current, destination);
                current.plusPlus();
                destination.plusPlus();
            }
        }
    }

    public static void CopyMatrix(dense2D source, dense2D target)
    {
        CopyEntries(source, target);
    }

    public static void CopyMatrix(dense2D_uint source, dense2D_uint target)
    {
        CopyEntriesUint(source, target);
    }

    public static void CopyMatrixAt(dense2D source, uint offset, dense2D target)
    {
        CopyMatrix(source, target);
    }

    public static void CopyMatrixAt(dense2D_uint source, uint offset, dense2D_uint target)
    {
        CopyMatrix(source, target);
    }

    public static void CopyIfNotEmpty(dense2D source, dense2D target)
    {
        // An empty source leaves target untouched.
        if (source.empty())
        {
            return;
        }
        CopyMatrixAt(source, 0U, target);
    }

    public static void CopyIfNotEmpty(dense2D_uint source, dense2D_uint target)
    {
        if (source.empty())
        {
            return;
        }
        CopyMatrixAt(source, 0U, target);
    }

    /// <summary>
    /// Adds factor·left·right to result in place. A zero factor or an empty right operand returns
    /// at once and leaves result unchanged.
    /// </summary>
    public static void MultiplyAdd(double factor, matrix_fixed left, matrix_fixed right, matrix_fixed result, uint option, int mode)
    {
        if (factor == 0d || right.empty())
        {
            return;
        }
        // Products with at most 32 multiply steps use the full kernel. A 2×4 left by a 4×4 right
        // gives 2·4·4 = 32 and updates every entry. A 3×4 by 4×4 gives 48 and goes to
        // MultiplyLowerTriangular, which skips entries below the diagonal.
        if (left.rows() * left.cols() * right.cols() <= 32U)
        {
            MultiplyAddGeneral(factor, left, right, result);
            return;
        }
        MultiplyLowerTriangular(factor, left, right, result);
    }

    public static void MultiplyAdd(matrix_fixed left, matrix_fixed right, matrix_fixed result, uint option, int mode)
    {
        // Shorthand with factor 1.
        MultiplyAdd(1d, left, right, result, option, mode);
    }

    /// <summary>
    /// For each result entry, sums left(row, inner)·right(inner, column) over left's columns and
    /// adds factor times that sum to the value already there. result must therefore be pre-sized to
    /// left.rows by right.cols, and it ends up holding an accumulation, not a fresh product.
    /// </summary>
    public static void MultiplyAddGeneral(double factor, matrix_fixed left, matrix_fixed right, matrix_fixed result)
    {
        uint column, row, inner;
        double sum;
        uint innerCount = left.cols();
        uint rowCount = left.rows();
        {
            uint columnCount = right.cols();
            column = 0U;
            for (; column < columnCount; column++)
            {
                for (row = 0U; row < rowCount; row++)
                {
                    sum = 0d;
                    double scale;
                    for (inner = 0U; inner < innerCount; inner++)
                    {
                        double leftValue = left.functorMethod(row, inner);
                        double rightValue = right.functorMethod(inner, column);
                        sum += leftValue * rightValue;
                    }
                    scale = factor;
                    // Read-modify-write keeps the old entry and adds the scaled dot product; for
                    // example, old 1, sum 3 and factor 2 give 7.
                    result.insertAt(row, column, result.functorMethod(row, column) + scale * sum);
                }
            }
        }
    }

    /// <summary>
    /// Updates only entries with row &lt;= column, taking rows 0 up to column but no further than
    /// left.rows.
    /// </summary>
    public static void MultiplyLowerTriangular(double factor, matrix_fixed left, matrix_fixed right, matrix_fixed result)
    {
        uint column, row, inner;
        double sum;
        uint innerCount = left.cols();
        {
            uint columnCount = right.cols();
            column = 0U;
            for (; column < columnCount; column++)
            {
                // Column 0 updates only row 0, and column 2 updates rows 0 to 2; with a 2-row
                // left, column 2 stops after row 1.
                for (row = 0U; row <= column && row < left.rows(); row++)
                {
                    sum = 0d;
                    double scale;
                    for (inner = 0U; inner < innerCount; inner++)
                    {
                        double leftValue = left.functorMethod(row, inner);
                        double rightValue = right.functorMethod(inner, column);
                        sum += leftValue * rightValue;
                    }
                    scale = factor;
                    result.insertAt(row, column, result.functorMethod(row, column) + scale * sum);
                }
            }
        }
    }
}

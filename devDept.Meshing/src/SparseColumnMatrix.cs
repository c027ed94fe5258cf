/*
 * Keeps a matrix of uint columns, each rowCount values long and stored one after another, where
 * single columns can be released and reused without moving the others. Released indices go onto a
 * free list (freeColumns) with a per-column flag list (freeFlags). AddColumn reuses the most
 * recently released index below cols() or else appends, and ReleaseColumn marks an index free.
 * CompactColumns slides live columns down, returns the new count and fills an old-to-new mapping.
 * Clearing or copying storage also resets or copies the free list.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;

internal sealed class SparseColumnMatrix : devDept.Meshing.dense2D_uint
{
    private uint rowCount;
    private System.Collections.Generic.List<bool> freeFlags = new System.Collections.Generic.List<bool>();
    private devDept.Meshing.dense1D_uint freeColumns = new devDept.Meshing.dense1D_uint();

    public SparseColumnMatrix(uint rows)
    {
        rowCount = rows;
    }

    public void CopyFrom(devDept.Meshing.dense2D_uint source, uint rows)
    {
        rowCount = rows;
        // The copy shares storage with the source. The free list is not copied; it is emptied and
        // given room for the source's column capacity.
        base.shallow_copy(source);
        ResetFreeList();
        ReserveFlags(source.cols_capacity());
    }

    public uint GetRowCount()
    {
        return rowCount;
    }

    public uint GetSize()
    {
        return base.size();
    }

    /// <summary>
    /// cols() still counts released columns, so the free count is subtracted.
    /// </summary>
    public uint GetActiveColumnCount()
    {
        return cols() - CountFreeColumns();
    }

    public uint CountFreeColumns()
    {
        return ArrayAlgorithms.CountBelowThresholdKeyed(freeColumns.begin(), freeColumns.end(), freeColumns, ResourceStrings.Lookup(1472305476), cols());
    }

    public bool EnsureColumn(uint columns)
    {
        return ReserveColumns(rowCount, columns);
    }

    public bool ReserveColumns(uint rows, uint columns)
    {
        ReserveFlags(columns);
        return base.reserve(rows, columns, 1u);
    }

    /// <summary>
    /// The free list is dropped with the storage so no stale index points into a cleared matrix.
    /// </summary>
    public override void clear()
    {
        base.clear();
        ResetFreeList();
    }

    public override void clear_hard()
    {
        base.clear_hard();
        ResetFreeList();
    }

    public void AssignFrom(SparseColumnMatrix source)
    {
        base.shallow_copy(source);
        CopyFreeListFrom(source);
    }

    /// <summary>
    /// A full copy of the storage, unlike the shallow sharing in CopyFrom and AssignFrom; assigning
    /// a matrix to itself returns at once.
    /// </summary>
    public void CopyFromMatrix(SparseColumnMatrix source)
    {
        if (source == this)
        {
            return;
        }

        base.copy(source);
        CopyFreeListFrom(source);
    }

    /// <summary>
    /// Only writing at index cols() grows the matrix by one column. When full, capacity becomes
    /// twice the count and at least 8; for example, 8 columns at capacity 8 reserve 16. If the
    /// resize fails, nothing is copied and false is returned.
    /// </summary>
    public bool WriteColumn(uint column, uint[] values)
    {
        var count = cols();
        var ok = true;

        if (column == count)
        {
            if (column >= cols_capacity())
            {
                reserve(rowCount, Math.Max(8u, 2 * count), 1u);
            }

            ok = resize(rowCount, count + 1);
        }

        if (ok)
        {
            VectorKernels.copy_n(0u, values, data_col(column), this, rowCount);
        }

        return ok;
    }

    /// <summary>
    /// A failed write is reported as uint.MaxValue instead of a column index.
    /// </summary>
    public uint AddColumn(uint[] values)
    {
        var column = TakeFreeColumn();

        if (!WriteColumn(column, values))
        {
            column = uint.MaxValue;
        }

        return column;
    }

    public void ReleaseColumn(uint column)
    {
        MarkFree(column);
    }

    public devDept.Meshing.dense1D_uint ToDense()
    {
        var result = new devDept.Meshing.dense1D_uint(cols() + freeColumns.size());
        var split = result.begin() + cols();

        ArrayAlgorithms.FillSequentialRange(result, 0u, split);
        ArrayAlgorithms.CopyRangeIntoDense1D(freeColumns.begin(), freeColumns.end(), freeColumns, split, result.size(), result);
        ArrayAlgorithms.SortUintRange(split, split + freeColumns.size(), result);

        split = ArrayAlgorithms.MergeSortedRanges(result.begin(), split, result, split, split + freeColumns.size(), result);

        result.resize(split - result.begin());
        return result;
    }

    public devDept.Meshing.dense1D_uint CloneFreeList()
    {
        var copy = new devDept.Meshing.dense1D_uint();
        copy.copy(freeColumns);
        return copy;
    }

    /// <summary>
    /// mapping starts as count copies of uint.MaxValue, and each kept source's position gets its
    /// new index through insert. Example: with 5 columns and 1 and 3 free, columns 2 and 4 are
    /// copied to 1 and 2, and 3 is returned.
    /// </summary>
    public uint CompactColumns(devDept.Meshing.dense1D_uint mapping)
    {
        uint target, source;
        uint count = cols();
        uint freeCursor, mapCursor;
        uint freeCount = CountFreeColumns();
        uint start = begin();

        mapping.clear();
        mapping.resize(count, uint.MaxValue);
        if (freeCount == 0)
        {
            ArrayAlgorithms.FillSequentialRange(mapping, 0u, mapping.size());
            return count;
        }

        // All columns are free: the matrix is cleared, 0 is returned and every mapping entry stays
        // uint.MaxValue.
        if (freeCount == count)
        {
            clear();
            return 0;
        }

        // Sorting lets one cursor follow the free indices. The pushed uint.MaxValue keeps that
        // cursor from running off the end, since every source compares below it.
        ArrayAlgorithms.SortUintRange(freeColumns.begin(), freeColumns.end(), freeColumns);
        freeColumns.push_back(uint.MaxValue);
        freeCursor = freeColumns.begin();
        mapCursor = mapping.begin();
        source = target = 0;
        while (source < count)
        {
            if (source < freeColumns.getAt(freeCursor))
            {
                // target never passes source, so columns only move toward lower indices and no
                // column is overwritten before it is read.
                if (target < source)
                {
                    VectorKernels.copy_n(start + rowCount * source, this, start + rowCount * target, this, rowCount);
                }

                uint newIndex = target;
                mapping.insert(mapCursor, newIndex);
                target++;
            }
            else
            {
                freeCursor++;
            }

            source++;
            mapCursor++;
        }

        resize(rowCount, target);

        // No free columns remain after compaction.
        ResetFreeList();
        return target;
    }

    public bool is_valid_col(uint column)
    {
        return column < cols() && !IsFree(column);
    }

    private bool IsFree(uint column)
    {
        return column < freeFlags.Count ? freeFlags[(int)column] : false;
    }

    /// <summary>
    /// Grows the flag list with false entries up to index column before setting it.
    /// </summary>
    private void MarkFree(uint column)
    {
        freeColumns.push_back(column);

        if (column >= freeFlags.Count)
        {
            for (var k = freeFlags.Count - 1; k >= column + 1; k--)
            {
                freeFlags.RemoveAt(k);
            }

            for (var k = freeFlags.Count; k < column + 1; k++)
            {
                freeFlags.Insert(k, false);
            }
        }

        freeFlags[(int)column] = true;
    }

    /// <summary>
    /// Pops from the back until it finds an index below cols(), dropping entries at or past the
    /// end. With an empty list it returns cols(), which WriteColumn treats as an append.
    /// </summary>
    private uint TakeFreeColumn()
    {
        var count = cols();
        var column = count;
        while (freeColumns.size() != 0 && column >= count)
        {
            column = freeColumns.back();
            freeColumns.pop_back();
        }

        if (column < freeFlags.Count)
        {
            freeFlags[(int)column] = false;
        }

        return column;
    }

    private void ResetFreeList()
    {
        freeColumns.clear();
        freeFlags.Clear();
    }

    private void CopyFreeListFrom(SparseColumnMatrix source)
    {
        freeColumns.clear();
        freeColumns.push_back(source.freeColumns, true);

        freeFlags = new List<bool>(source.freeFlags);
    }

    /// <summary>
    /// Only raises the capacity; flags themselves are added by MarkFree.
    /// </summary>
    private void ReserveFlags(uint capacity)
    {
        if (capacity > freeFlags.Capacity)
        {
            freeFlags.Capacity = ((int)capacity);
        }
    }
}

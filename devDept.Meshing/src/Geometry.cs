/*
 * Keeps a dense matrix of columns, each leadingDimension values long, whose columns can be deleted
 * and later refilled without shifting the others. A deleted column is recorded twice: as a true
 * entry in deletedFlags for quick lookup, and as an index pushed on deletedColumns, which
 * AppendColumn pops to reuse a slot before it grows the matrix. CompactColumns moves the surviving
 * columns down, reports each old column's new index, and empties both records, as clear and
 * clear_hard also do.
 */
using devDept.Meshing;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Geometry : devDept.Meshing.dense2D
{
    private uint leadingDimension;
    /// <summary>
    /// May be shorter than cols(); a column past its end reads as not deleted in IsDeleted.
    /// </summary>
    private System.Collections.Generic.List<bool> deletedFlags = new List<bool>();
    /// <summary>
    /// Used as a stack: TakeFreeColumn pops from its end, so the most recently deleted column is
    /// the first one reused.
    /// </summary>
    private devDept.Meshing.dense1D_uint deletedColumns = new devDept.Meshing.dense1D_uint();

    public Geometry(uint leadingDimension)
    {
        this.leadingDimension = leadingDimension;
    }

    public void AssignFrom(devDept.Meshing.dense2D source, uint leadingDimension)
    {
        this.leadingDimension = leadingDimension;
        shallow_copy(source);
        // Flag capacity follows the source's column capacity so that later deletions need not
        // reallocate the list.
        ReserveFlags(source.cols_capacity());
    }

    public uint GetLeadingDimension()
    {
        return leadingDimension;
    }

    public uint ElementCount()
    {
        return base.size();
    }

    public uint ActiveColumnCount()
    {
        // The deleted count is taken from deletedColumns with cols() passed as the bound, and is
        // subtracted from the current column count.
        return cols() - CountDeletedColumns();
    }

    public uint CountDeletedColumns()
    {
        return ArrayAlgorithms.CountBelowThresholdKeyed(deletedColumns.begin(), deletedColumns.end(), deletedColumns, ResourceStrings.Lookup(1472305476), (double)cols());
    }

    public bool ReserveRows(uint columns)
    {
        return ReserveRowsAndColumns(leadingDimension, columns);
    }

    public bool ReserveRowsAndColumns(uint rows, uint columns)
    {
        ReserveFlags(columns);
        return reserve(rows, columns, 1u);
    }

    public override void clear()
    {
        base.clear();
        ResetDeletionState();
    }

    public override void clear_hard()
    {
        base.clear_hard();
        ResetDeletionState();
    }

    public void AssignFromMatrix(Geometry other)
    {
        shallow_copy(other);
        CopyDeletionState(other);
    }

    public void CopyFrom(Geometry other)
    {
        // Without this guard CopyDeletionState would clear deletedColumns before reading the same
        // list back, leaving it empty.
        if (ReferenceEquals(this, other))
        {
            return;
        }
        copy(other);
        CopyDeletionState(other);
    }

    public bool AppendColumnAt(uint column, double[] values)
    {
        uint m = cols();
        bool n = true;

        // Only an index equal to cols() grows the matrix; a smaller index overwrites an existing
        // column, which is how a freed slot is refilled.
        if (column == m)
        {
            if (column >= cols_capacity())
            {
                // Capacity at least doubles with a floor of 8: from 0 columns it reserves 8, from
                // 8 it reserves 16.
                reserve(leadingDimension, System.Math.Max(8u, 2u * m), 1u);
            }
            n = resize(leadingDimension, m + 1u);
        }
        if (n)
        {
            VectorKernels.copy_n(0u, values, data_col(column), this, leadingDimension);
        }
        return n;
    }

    public uint AppendColumn(double[] values)
    {
        uint j = TakeFreeColumn();
        if (!AppendColumnAt(j, values))
        {
            // uint.MaxValue tells the caller that no column was written.
            j = uint.MaxValue;
        }
        return j;
    }

    public bool is_valid_col(uint column)
    {
        return column < cols() && !IsDeleted(column);
    }

    public void DeleteColumn(uint column)
    {
        MarkDeleted(column);
    }

    public devDept.Meshing.dense1D_uint BuildColumnMap()
    {
        // The first cols() entries are filled with 0..cols()-1 and the sorted deleted indices are
        // placed after them; MergeSortedRanges combines the two sorted ranges and returns the end,
        // to which the result is trimmed.
        devDept.Meshing.dense1D_uint i = new devDept.Meshing.dense1D_uint(cols() + deletedColumns.size());
        uint j = i.begin() + cols();
        ArrayAlgorithms.FillSequentialRange(i, 0u, j);
        ArrayAlgorithms.CopyRangeIntoDense1D(deletedColumns.begin(), deletedColumns.end(), deletedColumns, j, i.size(), i);
        ArrayAlgorithms.SortUintRange(j, j + deletedColumns.size(), i);
        j = ArrayAlgorithms.MergeSortedRanges(i.begin(), j, i, j, j + deletedColumns.size(), i);
        i.resize(j - i.begin());
        return i;
    }

    public devDept.Meshing.dense1D_uint GetDeletedColumns()
    {
        devDept.Meshing.dense1D_uint i = new devDept.Meshing.dense1D_uint();
        // Returns a copy, so changes made by the caller do not reach the internal list.
        i.copy(deletedColumns);
        return i;
    }

    public uint CompactColumns(devDept.Meshing.dense1D_uint map)
    {
        uint j, m;
        uint n = cols();
        uint p, s;
        uint v = CountDeletedColumns();
        uint x = begin();
        map.clear();
        // Every entry starts at uint.MaxValue, and that value stays on the positions of deleted
        // columns.
        map.resize(n, uint.MaxValue);
        if (v == 0u)
        {
            ArrayAlgorithms.FillSequentialRange(map, 0u, map.size());
            return n;
        }
        if (v == n)
        {
            // With every column deleted the matrix is emptied, the map keeps only uint.MaxValue
            // entries, and 0 is returned.
            clear();
            return 0u;
        }

        ArrayAlgorithms.SortUintRange(deletedColumns.begin(), deletedColumns.end(), deletedColumns);
        // The uint.MaxValue sentinel is larger than any column, so comparing against the entry at
        // p never reads past the last deleted index.
        deletedColumns.push_back(uint.MaxValue);
        p = deletedColumns.begin();
        s = map.begin();
        m = j = 0u;
        // Example: with n = 5 and deleted {1, 3}, column 0 stays at 0, column 2 moves to 1 and
        // column 4 moves to 2, and 3 is returned.
        while (m < n)
        {
            if (m < deletedColumns.getAt(p))
            {
                // Until the first deleted column is passed, j equals m and nothing is moved.
                if (j < m)
                {
                    VectorKernels.copy_n(x + leadingDimension * m, this, x + leadingDimension * j, this, leadingDimension);
                }
                uint @as = j;
                map.insert(s, @as);
                j++;
            }
            else
            {
                p++;
            }
            m++;
            s++;
        }
        resize(leadingDimension, j);
        // The old indices no longer match the compacted layout, so both deletion records are
        // dropped.
        ResetDeletionState();
        return j;
    }

    private bool IsDeleted(uint column)
    {
        if (column >= deletedFlags.Count)
        {
            return false;
        }
        return deletedFlags[System.Convert.ToInt32(column)];
    }

    private void MarkDeleted(uint column)
    {
        if (IsDeleted(column))
        {
            return;
        }
        deletedColumns.push_back(column);
        // The flag list is extended with false entries up to the column: with 2 flags, deleting
        // column 4 gives 5 flags, of which only the last is true.
        if (column >= deletedFlags.Count)
        {
            for (int j = deletedFlags.Count - 1; j >= column + 1u; j--)
            {
                deletedFlags.RemoveAt(j);
            }
            for (int m = deletedFlags.Count; m < column + 1u; m++)
            {
                deletedFlags.Insert(m, false);
            }
        }
        deletedFlags[System.Convert.ToInt32(column)] = true;
    }

    private uint TakeFreeColumn()
    {
        uint i = cols();
        uint j = i;
        // Entries at or past cols() are popped and discarded: with cols() = 5 and the stack [1,
        // 7], 7 is dropped and 1 is returned with its flag cleared.
        while (!deletedColumns.empty() && j >= i)
        {
            j = deletedColumns.back();
            deletedColumns.pop_back();
        }
        if (j < deletedFlags.Count)
        {
            deletedFlags[System.Convert.ToInt32(j)] = false;
        }
        return j;
    }

    private void ResetDeletionState()
    {
        deletedColumns.clear();
        deletedFlags.Clear();
    }

    private void CopyDeletionState(Geometry other)
    {
        deletedColumns.clear();
        deletedColumns.push_back(other.deletedColumns, true);
        deletedFlags = new System.Collections.Generic.List<bool>(other.deletedFlags);
    }

    private void ReserveFlags(uint capacity)
    {
        // The capacity is only ever raised, never lowered.
        if (capacity > deletedFlags.Capacity)
        {
            deletedFlags.Capacity = System.Convert.ToInt32(capacity);
        }
    }
}

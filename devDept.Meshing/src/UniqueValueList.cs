/*
 * Keeps a list of doubles in which each value appears once, with a dictionary from value to
 * position for hash lookups. Appends through AddValue or push_back skip values already present.
 * Lookups return uint.MaxValue, or end() for FindValue, when a value is missing. Every operation
 * that rebuilds the list also rebuilds or copies the dictionary, so the recorded positions stay in
 * step with the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Meshing;

internal sealed class UniqueValueList : devDept.Meshing.dense1D
{
    private System.Collections.Generic.Dictionary<double, uint> indexByValue =
        new System.Collections.Generic.Dictionary<double, uint>();

    public UniqueValueList()
    {
    }

    /// <summary>
    /// Copies the values at positions first..last - 1 of source; Dictionary.Add throws if that
    /// range holds the same value twice.
    /// </summary>
    public UniqueValueList(uint first, uint last, UniqueValueList source)
    {
        uint count = (last) - (first);

        base.resize(count);
        ArrayAlgorithms.CopyVectorListRange(first, last, source, begin(), this);
        for (uint index = 0; index < count; index++)
        {
            indexByValue.Add(this.getAt(index), index);
        }
    }

    public override void clear()
    {
        base.clear();
        indexByValue.Clear();
    }

    public bool AssignFrom(UniqueValueList source)
    {
        clear();

        if (!base.copy(source))
        {
            return false;
        }

        // The lookup dictionary is copied, not shared, so later additions to or clearing of either
        // list leave the other's lookup as it was.
        indexByValue = new System.Collections.Generic.Dictionary<double, uint>(source.indexByValue);

        return true;
    }

    /// <summary>
    /// Values are written in the set's enumeration order and then sorted ascending, so the indices
    /// recorded afterwards match the sorted positions; for example, {5, 2, 9} becomes 2, 5, 9 with
    /// indices 0, 1, 2. Returns false if reserving room fails.
    /// </summary>
    public bool AssignFromSet(System.Collections.Generic.HashSet<uint> source)
    {
        uint count = Convert.ToUInt32(source.Count);

        clear();

        if (!reserve(count))
        {
            return false;
        }

        uint cursor = begin();

        ArrayAlgorithms.CopySetRangeToVectorList(0u, (uint)source.Count, source, cursor, this);
        ArrayAlgorithms.SortDoubleRange(cursor, cursor + count, this);

        uint index = 0;
        while (index < count)
        {
            double value = this.getAt(cursor);
            indexByValue[value] = index;
            index++;
            cursor++;
        }

        return true;
    }

    /// <summary>
    /// The index is size() before the push, which is the new value's position; a duplicate leaves
    /// both the list and the dictionary unchanged.
    /// </summary>
    public void AddValue(double value)
    {
        var index = size();
        var entry = new System.Tuple<double, uint>(value, index);

        if (!indexByValue.ContainsKey(entry.Item1))
        {
            indexByValue.Add(entry.Item1, entry.Item2);
            base.push_back(value);
        }
    }

    /// <summary>
    /// Routing push_back through AddValue keeps plain appends from bypassing the uniqueness check;
    /// it returns true even when the value was already present.
    /// </summary>
    public override bool push_back(double value)
    {
        AddValue(value);
        return true;
    }

    public uint IndexOfValue(double value)
    {
        if (indexByValue.ContainsKey(value))
        {
            uint index;
            indexByValue.TryGetValue(value, out index);
            return index;
        }

        return uint.MaxValue;
    }

    public bool ContainsValue(double value)
    {
        return IndexOfValue(value) != uint.MaxValue;
    }

    public uint FindValue(double value)
    {
        uint index = IndexOfValue(value);

        return index == uint.MaxValue ? end() : (begin() + index);
    }

    /// <summary>
    /// Looks up each value of the shorter list in the longer list's dictionary, so the cost follows
    /// the shorter length, and returns true at the first shared value.
    /// </summary>
    public bool Overlaps(UniqueValueList other)
    {
        UniqueValueList smaller = this;
        UniqueValueList larger = other;

        if (larger.size() < smaller.size())
        {
            UniqueValueList swap = smaller;
            smaller = larger;
            larger = swap;
        }

        uint cursor = smaller.begin();
        uint end = smaller.end();
        while (cursor < end)
        {
            if (larger.ContainsValue(smaller.getAt(cursor)))
            {
                return true;
            }

            cursor++;
        }

        return false;
    }
}

/// <summary>
/// Keeps a vector of distinct uint values plus a dictionary that maps each value to its index, so
/// lookups and intersection tests avoid scanning. push_back goes through AddUnique, which skips a
/// value already present; otherwise it records the current size as the value's index, then appends.
/// LoadFromSet sorts before indexing, so indices follow ascending order. IndexOf returns
/// uint.MaxValue when a value is absent, and PositionOf turns that into end().
/// </summary>
internal sealed class GrowableVector : devDept.Meshing.dense1D_uint
{
    private System.Collections.Generic.Dictionary<uint, uint> positions = new System.Collections.Generic.Dictionary<uint, uint>();

    public GrowableVector()
    {
    }

    public GrowableVector(uint first, uint last, GrowableVector source)
    {
        uint count = last - first;
        reserve(count, 1u);
        ArrayAlgorithms.CopyGrowableRange(first, last, source, begin(), this);
    }

    public override void clear()
    {
        base.clear();
        positions.Clear();
    }

    public bool CopyFrom(GrowableVector source)
    {
        clear();
        if (!copy(source))
        {
            return false;
        }
        // The dictionary is copied rather than shared, so later additions to either vector leave
        // the other's index map unchanged.
        positions = new System.Collections.Generic.Dictionary<uint, uint>(source.positions);
        return true;
    }

    public bool LoadFromSet(System.Collections.Generic.HashSet<uint> values)
    {
        uint count = System.Convert.ToUInt32(values.Count);
        // Clearing before the resize means that a failed resize leaves this vector empty.
        clear();
        if (!resize(count))
        {
            return false;
        }
        uint cursor = begin();
        ArrayAlgorithms.CopySetRangeToGrowable(0u, (uint)values.Count, values, cursor, this);
        ArrayAlgorithms.SortUintRange(cursor, cursor + count, this);
        uint index = 0u;
        while (index < count)
        {
            uint value = getAt(cursor);
            // Dictionary.Add throws on a duplicate key; the values come from a HashSet, so each
            // one is distinct.
            positions.Add(value, index);
            index++;
            cursor++;
        }
        return true;
    }

    public void AddUnique(uint value)
    {
        uint index = size();
        System.Tuple<uint, uint> entry = new System.Tuple<uint, uint>(value, index);
        if (!positions.ContainsKey(entry.Item1))
        {
            positions.Add(entry.Item1, entry.Item2);
            base.push_back(value);
        }
    }

    public override bool push_back(uint value)
    {
        AddUnique(value);
        return true;
    }

    public uint IndexOf(uint value)
    {
        if (positions.ContainsKey(value))
        {
            uint index;
            positions.TryGetValue(value, out index);
            return index;
        }
        return uint.MaxValue;
    }

    public bool Contains(uint value)
    {
        return !(IndexOf(value) == uint.MaxValue);
    }

    public uint PositionOf(uint value)
    {
        uint index = IndexOf(value);
        if (index == uint.MaxValue)
        {
            return end();
        }
        return begin() + index;
    }

    public bool Intersects(GrowableVector other)
    {
        GrowableVector smaller = this;
        GrowableVector larger = other;
        if (larger.size() < smaller.size())
        {
            GrowableVector swap = smaller;
            smaller = larger;
            larger = swap;
        }
        // Each element of the smaller vector is looked up in the larger vector's dictionary, so
        // the cost follows the smaller size.
        for (uint cursor = smaller.begin(), last = smaller.end(); cursor < last; cursor++)
        {
            if (larger.Contains(smaller.getAt(cursor)))
            {
                return true;
            }
        }
        return false;
    }
}

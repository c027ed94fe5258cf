/*
 * Builds compressed index structures, each an offsets array plus a values array, together with
 * their inverses. It can renumber a list densely, invert a row-to-values structure into
 * value-to-rows lists, and from both find, for each value, the other values that share a row with
 * it. Matrix inputs are flattened so each column becomes one row of rows entries. uint.MaxValue
 * marks an absent entry and is skipped throughout, and failed resizes return -199.
 */
using System;
using devDept.Meshing;

internal static class SparseStructureBuilder
{
  /// <summary>
  /// Renumbers indices in place to 0, 1, 2 and so on, in order of first appearance. distinct
  /// receives the original values in that order, and lookup maps each original value to its new
  /// number. Example: [5, 2, 5, Max, 7] becomes [0, 1, 0, Max, 2], with distinct [5, 2, 7] and
  /// lookup[5] = 0, lookup[2] = 1, lookup[7] = 2.
  /// </summary>
  public static int BuildPatternFromIndices(dense1D_uint indices, dense1D_uint distinct, dense1D_uint lookup, bool fillLookup)
  {
    uint cursor, mapBase, count, slot;
    uint size = indices.size();
    distinct.clear();
    lookup.clear();
    if (indices.empty())
      return 0;
    // lookup is sized one past the largest value so every value is a valid slot.
    uint lookupSize = MeshUtils.MaxFiniteValue(indices) + 1U;
    if (!lookup.resize(lookupSize))
      return -199;
    // Slots of present values must read uint.MaxValue (not yet numbered) before the second pass.
    // fillLookup sets every slot; otherwise only the slots of values that occur are reset.
    if (fillLookup)
      lookup.CopyFrom(uint.MaxValue);
    else
    {
      cursor = indices.begin();
      mapBase = lookup.begin();
      for (count = 0U; count < size; ++count)
      {
        if (indices.getAt(cursor) != uint.MaxValue)
        {
          uint value = indices.getAt(cursor);
          slot = mapBase + value;
          lookup.insert(slot, uint.MaxValue);
        }
        ++cursor;
      }
    }
    uint next;
    count = next = 0U;
    cursor = indices.begin();
    mapBase = lookup.begin();
    // The first sighting of a value assigns it next, and every occurrence is then overwritten with
    // its new number.
    for (uint index = count; index < size; ++index)
    {
      if (indices.getAt(cursor) != uint.MaxValue)
      {
        slot = mapBase + indices.getAt(cursor);
        if (lookup.getAt(slot) == uint.MaxValue)
        {
          distinct.push_back(indices.getAt(cursor));
          lookup.insert(slot, next);
          ++next;
        }
        indices.insert(cursor, lookup.getAt(slot));
      }
      ++cursor;
    }
    // If the size of distinct differs from the count of numbers handed out, -199 is returned.
    return distinct.size() != next ? -199 : 0;
  }

  /// <summary>
  /// Checks that offsets is a usable prefix-sum array for values: the last offset must equal
  /// values.size(). With empty values, only offsets that are all 0 are accepted.
  /// </summary>
  public static bool IsValidCompressedIndex(dense1D_uint offsets, dense1D_uint values)
  {
    if (offsets.empty())
      return values.empty();
    if (values.empty())
      return VectorKernels2.AllEqualUIntDense(offsets, 0U);
    // Offsets must be non-decreasing so that no row has a negative length.
    if (!MeshChecks.IsSorted(offsets))
      return false;
    return offsets.back() == values.size();
  }

  /// <summary>
  /// Treats each matrix column as one row of rows values, and returns through
  /// ComputeAdjacencyLevels, for each value, the columns that contain it. An empty matrix gives
  /// starts = [0] and no members.
  /// </summary>
  public static int BuildPatternFromMatrix(dense2D_uint matrix, dense1D_uint starts, dense1D_uint members, bool resetCounts)
  {
    dense1D_uint values;
    uint rows = matrix.rows();
    uint columns = matrix.cols();
    uint column;
    dense1D_uint offsets;
    uint target;
    uint leading = matrix.ld();
    offsets = new dense1D_uint(columns + 1U);
    values = new dense1D_uint();
    starts.clear();
    members.clear();
    if (matrix.empty())
    {
      starts.resize(1U, 0U);
      return 0;
    }
    // When ld equals rows, as_vector supplies the values directly. Otherwise the rows entries of
    // each column are gathered and the padding is skipped; for example, rows 3 and ld 4 take
    // entries 0-2, 4-6 and so on.
    if (rows == leading)
      values = matrix.as_vector();
    else
    {
      if (!values.resize(rows * columns))
        return -199;
      uint source = matrix.begin(); target = values.begin();
      for (column = 0U; column < columns; ++column)
      {
        ArrayAlgorithms.AppendRangeWithCursor(source, source + rows, (dense1D_uint)matrix, ref target, values);
        source += leading;
      }
    }
    // offsets become 0, rows, 2*rows, and so on up to columns*rows.
    ArrayAlgorithms.FillSequentialRange(offsets, 0U, offsets.size());
    VectorKernels2.ScaleAllUIntDense(rows, offsets);
    return ComputeAdjacencyLevels(offsets, values, starts, members, resetCounts);
  }

  /// <summary>
  /// Inverts the structure: afterwards starts[v]..starts[v+1] bounds the rows in members that
  /// contain value v, in increasing row order. Only values between positions offsets.front() and
  /// offsets.back() are read, and starts covers every value up to the largest plus one.
  /// </summary>
  public static int ComputeAdjacencyLevels(dense1D_uint offsets, dense1D_uint values, dense1D_uint starts, dense1D_uint members, bool resetCounts)
  {
    dense1D_uint counts;
    uint cursor, row, value, count, rowStart, rowEnd, first, last;
    uint rowCount = offsets.size() - 1U;
    Tuple<uint, uint> range = new Tuple<uint, uint>(uint.MaxValue, 0U);
    counts = new dense1D_uint();
    starts.clear();
    members.clear();
    if (offsets.size() <= 1U)
    {
      starts.resize(1U, 0U);
      return 0;
    }
    first = offsets.front();
    last = offsets.back();
    MeshUtils.ExpandMinMaxRange(values.sub_vector(first, last - first), ref range);
    // starts gets two spare entries. Counts are stored shifted by 2 and turned into prefix sums
    // from the smallest value; filling then reads positions shifted by 1, so each placement
    // advances that value's own start. Example: rows {1, 0} and {1, 2} give counts starts =
    // [0,0,1,2,1], sums [0,0,1,3,4], and finally starts = [0,1,3,4] with members [0,0,1,1].
    if (!starts.resize(range.Item2 + 3U))
      return -199;
    if (resetCounts)
      starts.CopyFrom(0U);
    counts = starts.sub_vector(2U, starts.size() - 2U);
    cursor = values.begin() + first;
    for (uint index = first; index < last; ++index)
    {
      value = values.getAt(cursor);
      if (value != uint.MaxValue)
      {
        count = counts.getAt(value);
        ++count;
        counts.insert(value, count);
      }
      ++cursor;
    }
    MeshChecks.PartialSum(counts.begin() + range.Item1, counts.end(), counts, counts.begin() + range.Item1, counts);
    // The last prefix sum is the number of non-absent entries and becomes the size of members; on
    // failure starts is released as well.
    if (!members.resize(counts.back()))
    {
      starts.clear_hard();
      return -199;
    }
    counts = starts.sub_vector(1U, starts.size() - 1U);
    rowStart = values.begin() + first;
    for (row = 0U; row < rowCount; ++row)
    {
      rowEnd = values.begin() + offsets.getAt(row + 1U);
      for (cursor = rowStart; cursor < rowEnd; ++cursor)
      {
        if (values.getAt(cursor) != uint.MaxValue)
        {
          count = counts.getAt(values.getAt(cursor));
          uint position = count;
          ++count;
          counts.insert(values.getAt(cursor), count);
          // A value that occurs twice in one row lists that row twice.
          members.insert(position, row);
        }
      }
      rowStart = rowEnd;
    }
    // Dropping the spare entry leaves starts[v] as the first position of v.
    starts.pop_back();
    return 0;
  }

  /// <summary>
  /// For each value g, collects the distinct other values that occur in any row containing g.
  /// starts and members must come from ComputeAdjacencyLevels over the same offsets and values. The
  /// same scan runs twice: first to count into graphStarts, then to fill graphAdjacency. Example:
  /// rows {1, 0} and {1, 2} give graphStarts [0, 1, 3, 4] and graphAdjacency [1, 0, 2, 1].
  /// </summary>
  internal static int ComputeComponentGraph(
  dense1D_uint offsets,
  dense1D_uint values,
  dense1D_uint starts,
  dense1D_uint members,
  dense1D_uint graphStarts,
  dense1D_uint graphAdjacency)
  {
    dense1D_uint marks = new dense1D_uint();
    graphStarts.clear();
    graphAdjacency.clear();
    if (values.empty())
    {
      graphStarts.resize(1U, 0U);
      return 0;
    }
    uint groupCount = starts.size() - 1U;
    if (!graphStarts.resize(groupCount + 1U))
      return -199;
    if (!marks.resize(groupCount))
    {
      graphStarts.clear_hard();
      return -199;
    }
    // marks[v] == g means v is already listed for group g. Marking g itself first keeps g out of
    // its own list, and because each group writes its own number, marks needs no reset between
    // groups.
    marks.CopyFrom(uint.MaxValue);
    uint total = 0;
    graphStarts.insert(0U, 0U);
    for (uint group = 0; group < groupCount; ++group)
    {
      marks.insert(group, group);
      uint memberStart = starts.getAt(group);
      uint memberEnd = starts.getAt(group + 1U);
      for (uint memberIndex = memberStart; memberIndex < memberEnd; ++memberIndex)
      {
        uint member = members.getAt(memberIndex);
        uint valueStart = values.begin() + offsets.getAt(member);
        uint valueEnd = values.begin() + offsets.getAt(member + 1U);
        for (uint cursor = valueStart; cursor < valueEnd; ++cursor)
        {
          uint neighbor = values.getAt(cursor);
          // neighbor must be below groupCount, which holds when starts was built from these same
          // values.
          if (neighbor != uint.MaxValue && marks.getAt(neighbor) != group)
          {
            uint mark = group;
            marks.insert(neighbor, mark);
            ++total;
          }
        }
      }
      graphStarts.insert(group + 1U, total);
    }
    if (!graphAdjacency.resize(total))
    {
      graphStarts.clear_hard();
      return -199;
    }
    total = 0U;
    // Marks are reset so the fill pass sees exactly what the counting pass saw.
    marks.CopyFrom(uint.MaxValue);
    for (uint group = 0; group < groupCount; ++group)
    {
      marks.insert(group, group);
      uint memberStart = starts.getAt(group);
      uint memberEnd = starts.getAt(group + 1U);
      for (uint memberIndex = memberStart; memberIndex < memberEnd; ++memberIndex)
      {
        uint member = members.getAt(memberIndex);
        uint valueStart = values.begin() + offsets.getAt(member);
        uint valueEnd = values.begin() + offsets.getAt(member + 1U);
        for (uint cursor = valueStart; cursor < valueEnd; ++cursor)
        {
          uint neighbor = values.getAt(cursor);
          if (neighbor != uint.MaxValue && marks.getAt(neighbor) != group)
          {
            marks.insert(neighbor, group);
            graphAdjacency.insert(total, neighbor);
            ++total;
          }
        }
      }
    }
    return 0;
  }

  /// <summary>
  /// Flattens the matrix the same way as BuildPatternFromMatrix, then builds the value graph from
  /// the given starts and members, which must describe the same matrix.
  /// </summary>
  public static int ComputeConnectivity(dense2D_uint matrix, dense1D_uint starts, dense1D_uint members, dense1D_uint graphStarts, dense1D_uint graphAdjacency)
  {
    dense1D_uint values;
    uint rows = matrix.rows();
    dense1D_uint offsets;
    uint source;
    uint columns = matrix.cols();
    uint column;
    uint leading = matrix.ld();
    offsets = new dense1D_uint(columns + 1U);
    values = new dense1D_uint();
    graphStarts.clear();
    graphAdjacency.clear();
    if (matrix.empty())
    {
      graphStarts.resize(1U, 0U);
      return 0;
    }
    if (rows == leading)
      values = matrix.as_vector();
    else
    {
      if (!values.resize(rows * columns))
        return -199;
      source = matrix.begin();
      uint target = values.begin();
      for (column = 0U; column < columns; ++column)
      {
        ArrayAlgorithms.AppendRangeWithCursor(source, source + rows, (dense1D_uint)matrix, ref target, values);
        source += leading;
      }
    }
    ArrayAlgorithms.FillSequentialRange(offsets, 0U, offsets.size());
    VectorKernels2.ScaleAllUIntDense(rows, offsets);
    return ComputeComponentGraph(offsets, values, starts, members, graphStarts, graphAdjacency);
  }

  /// <summary>
  /// Builds starts and members from matrix with the counts reset, then builds the value graph. A
  /// negative status from the first step skips the second and is returned.
  /// </summary>
  public static int ComputeDefaultConnectivity(dense2D_uint matrix, dense1D_uint graphStarts, dense1D_uint graphAdjacency)
  {
    dense1D_uint starts = new dense1D_uint();
    dense1D_uint members = new dense1D_uint();
    int result = BuildPatternFromMatrix(matrix, starts, members, true);
    if (result >= 0)
      result = ComputeConnectivity(matrix, starts, members, graphStarts, graphAdjacency);
    return result;
  }
}

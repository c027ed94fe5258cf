/*
 * Index-range algorithms over the meshing containers and plain arrays: swaps, searches, min and
 * max, copies, set operations, rotation, reversal, counting, filling and sorting. Ranges are
 * half-open [first, last) of unsigned indices. Elements are read with getAt or an indexer and
 * written with insert, push_back or array assignment. Several methods build on each other:
 * RotateBlocks and both reverse methods swap through SwapDense1DElements, ContainsSortedValue uses
 * LowerBoundUint, and MergeSortedInto ends with AppendRange. Most copy helpers return the advanced
 * position or count so that calls can be chained; AppendRangeWithCursor advances a ref cursor
 * instead.
 */
using devDept.Meshing;
internal static class ArrayAlgorithms
{
    #region Template iter_swap
    /// <summary>
    /// Exchanges two variables through a temporary; both are passed by ref, so the caller's own
    /// storage changes.
    /// </summary>
    public static void SwapValues<T>(ref T first, ref T second)
    {
        T temp = first;
        first = second;
        second = temp;
    }
    #endregion


    #region Method iter_swap
    public static void SwapDense1DElements(uint first, uint second, devDept.Meshing.dense1D_uint values)
    {
        // Saves the value at second before the insert below writes over that slot, then stores it
        // at first, exchanging the two entries.
        uint temp = values.getAt(second);
        values.insert(second, values.getAt(first));
        values.insert(first, temp);
    }


    public static void SwapDense2DElements(uint first, uint second, devDept.Meshing.dense2D_uint values)
    {
        // Same crosswise exchange as the one-dimensional version, addressing the 2D container
        // through its single-index getAt and insert.
        uint temp = values.getAt(second);
        values.insert(second, values.getAt(first));
        values.insert(first, temp);
    }


    public static void SwapUintArrayElements(uint first, uint second, uint[] values)
    {
        // Plain array swap; the uint indices are cast to int for the indexer.
        uint temp = values[(int)second];
        values[(int)second] = values[(int)first];
        values[(int)first] = temp;
    }
    #endregion


    #region Function remove
    /// <summary>
    /// Compacts the range by moving every element not equal to value down to the write cursor
    /// result, keeping their order, and returns the new logical end. Slots from that end up to last
    /// keep their old contents. Example: {1,0,2,0} with value 0 becomes {1,2,2,0} and returns
    /// first+2.
    /// </summary>
    public static uint RemoveMatchingElements(uint first, uint last, SparseColumnMatrix values, double value)
    {
        uint result = first;
        for (; first != last; ++first)
        {
            var item = values.getAt(first);

            if (item != value)
            {
                item = values.getAt(first);
                values.insert(result, item);
                result++;
            }
        }
        return result;
    }
    #endregion


    #region Function lower_bound
    /// <summary>
    /// Binary search for the first index in an ascending range whose value is not less than value;
    /// returns last when every element is smaller. Each pass halves count: a smaller middle moves
    /// first past it, otherwise the upper half is dropped. Example: {1,3,3,5} with value 3 visits
    /// middles 2, 1 and 0 and returns 1.
    /// </summary>
    public static uint LowerBoundDense1D(uint first, uint last, devDept.Meshing.dense1D values, double value)
    {
        uint middle;
        uint count = last - first;
        while (count > 0)
        {
            middle = first;
            uint step = count / 2;
            middle += step;
            if (values.getAt(middle) < value)
            {
                first = middle = middle + 1;
                count -= step + 1;
            }
            else
            {
                count = step;
            }
        }
        return first;
    }
    #endregion


    #region Procedure replace
    /// <summary>
    /// Overwrites in place each element equal to oldValue with newValue; all other elements are
    /// left untouched.
    /// </summary>
    public static void ReplaceMatchingValues(uint first, uint last, devDept.Meshing.dense1D_uint values, uint oldValue, uint newValue)
    {
        for (; first != last; ++first)
        {
            if (values.getAt(first) == oldValue)
            {
                uint replacement = newValue;
                values.insert(first, replacement);
            }
        }
    }
    #endregion


    #region Method iter_swap
    /// <summary>
    /// Array swap used by RotateArrayRange.
    /// </summary>
    public static void SwapDoubleArrayElements(uint first, uint second, double[] values)
    {
        double temp = values[(int)second];
        values[(int)second] = values[(int)first];
        values[(int)first] = temp;
    }
    #endregion


    #region Function count
    /// <summary>
    /// Counts elements exactly equal to value. Each uint is widened to double for the comparison,
    /// so a value with a fractional part never matches.
    /// </summary>
    public static uint CountMatchingValues(uint first, uint last, devDept.Meshing.dense1D_uint values, double value)
    {
        uint count = 0;
        for (; first != last; ++first)
        {
            if (values.getAt(first) == value)
            {
                count++;
            }
        }
        return count;
    }
    #endregion


    #region Function sign
    /// <summary>
    /// Zero, including negative zero, counts as non-negative; NaN fails the comparison and returns
    /// false.
    /// </summary>
    public static bool IsNonNegative(double value)
    {
        if (value >= 0d)
        {
            return true;
        }
        return false;
    }
    #endregion


    #region Procedure copy_n
    /// <summary>
    /// Writes source[first, last) into target starting at position. Because position is passed by
    /// ref, the caller's cursor ends just past the last written slot; position 4 with three
    /// elements leaves it at 7.
    /// </summary>
    public static void AppendRangeWithCursor(uint first, uint last, devDept.Meshing.dense1D_uint source, ref uint position, devDept.Meshing.dense1D_uint target)
    {
        for (uint index = first; index < last; index++)
        {
            target.insert(position, source.getAt(index));
            position++;
        }
    }
    #endregion


    #region Function copy_n
    /// <summary>
    /// Appends each source element to the end of target and returns count plus the number appended,
    /// so a caller can keep a running total across calls.
    /// </summary>
    public static uint AppendRangeToVector(uint first, uint last, devDept.Meshing.dense1D_uint source, uint count, GrowableVector target)
    {
        for (uint index = first; index < last; index++)
        {
            target.push_back(source.getAt(index));
            count++;
        }
        return count;
    }


    /// <summary>
    /// Same running-count append, into a dense1D_uint target.
    /// </summary>
    public static uint AppendRangeToDense1D(uint first, uint last, devDept.Meshing.dense1D_uint source, uint count, devDept.Meshing.dense1D_uint target)
    {
        for (uint index = first; index < last; index++)
        {
            target.push_back(source.getAt(index));
            count++;
        }
        return count;
    }


    /// <summary>
    /// Writes the range at consecutive positions from position and returns the position after the
    /// last write.
    /// </summary>
    public static uint CopyRangeIntoDense1D(uint first, uint last, devDept.Meshing.dense1D_uint source, uint position, uint limit,
                           devDept.Meshing.dense1D_uint target)
    {
        for (uint index = first; index < last; index++)
        {
            target.insert(position, source.getAt(index));
            position++;
        }
        return position;
    }


    /// <summary>
    /// Indices count along the HashSet's enumeration order: each ElementAt call walks the set from
    /// its start, so index i is the i-th element the set yields. Each value is widened to double
    /// before push_back.
    /// </summary>
    public static uint CopySetRangeToVectorList(uint first, uint last, System.Collections.Generic.HashSet<uint> source, uint count, UniqueValueList target)
    {
        for (uint index = first; index < last; index++)
        {
            uint value = System.Linq.Enumerable.ElementAt(source, (int)index);
            target.push_back((double)value);
            count++;
        }
        return count;
    }


    /// <summary>
    /// Reads the Geometry container by index into a plain double array and returns the next free
    /// array position.
    /// </summary>
    public static uint CopyOyRangeToArray(uint first, uint last, Geometry source, uint position, double[] target)
    {
        for (uint index = first; index < last; index++)
        {
            target[(int)position] = source.getAt(index);
            position++;
        }
        return position;
    }


    /// <summary>
    /// Reverse direction: array elements are written into the Geometry container at consecutive
    /// positions.
    /// </summary>
    public static uint CopyArrayRangeToOy(uint first, uint last, double[] source, uint position, Geometry target)
    {
        for (uint index = first; index < last; index++)
        {
            double value = source[(int)index];
            target.insert(position, value);
            position++;
        }
        return position;
    }


    /// <summary>
    /// Same enumeration-order walk as CopySetRangeToVectorList, pushing the uint values without
    /// conversion.
    /// </summary>
    public static uint CopySetRangeToGrowable(uint first, uint last, System.Collections.Generic.HashSet<uint> source, uint count, GrowableVector target)
    {
        for (uint index = first; index < last; index++)
        {
            uint value = System.Linq.Enumerable.ElementAt(source, (int)index);
            target.push_back(value);
            count++;
        }
        return count;
    }


    /// <summary>
    /// Position-based copy between two containers of the same type; returns the position after the
    /// last write.
    /// </summary>
    public static uint CopyVectorListRange(uint first, uint last, UniqueValueList source, uint position, UniqueValueList target)
    {
        for (uint index = first; index < last; index++)
        {
            target.insert(position, source[index]);
            position++;
        }
        return position;
    }


    public static uint CopyGrowableRange(uint first, uint last, GrowableVector source, uint position, GrowableVector target)
    {
        for (uint index = first; index < last; index++)
        {
            target.insert(position, source[index]);
            position++;
        }
        return position;
    }


    /// <summary>
    /// Copies into a uint array, returning the next free array position.
    /// </summary>
    public static uint CopyDense1DRangeToArray(uint first, uint last, devDept.Meshing.dense1D_uint source, uint position, uint[] target)
    {
        for (uint index = first; index < last; index++)
        {
            target[(int)position] = source.getAt(index);
            position++;
        }
        return position;
    }


    /// <summary>
    /// List.Insert shifts later elements of target up instead of overwriting them, so target grows
    /// by last - first elements.
    /// </summary>
    public static int CopyBoolRange(int first, int last, System.Collections.Generic.List<bool> source, int position, System.Collections.Generic.List<bool> target)
    {
        for (int index = first; index < last; index++)
        {
            target.Insert(position, source[index]);
            position++;
        }
        return position;
    }
    #endregion


    #region Function set_difference
    /// <summary>
    /// Keeps only those elements of values that do not occur in other. Both ranges must be
    /// ascending. Survivors are compacted toward first in order, and elements equal to one in other
    /// are skipped. Returns the new end; if either range is empty, it returns last and leaves
    /// values unchanged. Example: values {1,2,4,5} and other {2,5} leave {1,4} at the front and
    /// return first+2.
    /// </summary>
    public static uint MergeSortedRanges(uint first, uint last, devDept.Meshing.dense1D_uint values, uint otherFirst, uint otherLast, devDept.Meshing.dense1D_uint other)
    {
        if (first == last || otherFirst == otherLast)
        {
            return last;
        }
        uint result = first;
        while (first < last && otherFirst < otherLast)
        {
            uint current = values.getAt(first);
            if (current < other.getAt(otherFirst))
            {
                // Writes only once a gap has opened; while nothing has been skipped, result equals
                // first and the element is already in place.
                if (result < first)
                {
                    values.insert(result, current);
                }
                result++;
                first++;
            }
            else if (other.getAt(otherFirst) < current)
            {
                // The head of other has no match in values, so only the cursor into other moves.
                otherFirst++;
            }
            else
            {
                // Equal elements are dropped from values. otherFirst stays put, so further
                // duplicates in values that match the same element are dropped too.
                first++;
            }
        }
        // Once other is exhausted, no remaining element of values can match, and the rest is
        // compacted as is.
        while (first < last)
        {
            uint remaining = values.getAt(first);
            if (result < first)
            {
                values.insert(result, remaining);
            }
            result++;
            first++;
        }

        return result;
    }
    #endregion


    #region Procedure rotate
    /// <summary>
    /// Moves [middle, last) in front of [first, middle) with three reversals: [a b c | d e] becomes
    /// [c b a e d], and reversing the whole range gives [d e a b c]. If either block is empty,
    /// there is nothing to move.
    /// </summary>
    public static void RotateBlocks(uint first, uint middle, uint last, devDept.Meshing.dense1D_uint values)
    {
        if (first == middle)
        {
            return;
        }
        if (middle == last)
        {
            return;
        }
        ReverseRange(first, middle, values);
        ReverseRange(middle, last, values);
        ReverseRange(first, last, values);
    }


    public static void ReverseRange(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        // last is decremented inside the condition so that it points at the final element. The
        // loop stops when the cursors meet or cross, which leaves the middle element of an
        // odd-length range in place.
        while (first != last && first != (last = last - 1))
        {
            SwapDense1DElements(first, last, values);
            first++;
        }
    }
    #endregion


    #region Procedure _cyclic_rotate_step
    /// <summary>
    /// Rotates [first, last) so that [middle, last) moves to the front by swapping blocks. next
    /// walks the second block and wraps back to middle when it reaches last; when first catches up
    /// with middle, middle moves to next. Example: {1,2,3,4,5} with middle 2 passes through
    /// {3,2,1,4,5}, {3,4,1,2,5} and {3,4,5,2,1} and ends at {3,4,5,1,2}.
    /// </summary>
    public static void RotateArrayRange(uint first, uint middle, uint last, double[] values)
    {
        uint next = middle;
        while (first != next)
        {
            SwapDoubleArrayElements(first, next, values);
            first++;
            next++;
            if (next == last)
            {
                next = middle;
            }
            else if (first == middle)
            {
                middle = next;
            }
        }
    }
    #endregion


    #region Procedure reverse
    /// <summary>
    /// Same two-cursor reversal as ReverseRange.
    /// </summary>
    public static void ReverseRangeChecked(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        while (first != last && first != (last = last - 1))
        {
            ArrayAlgorithms.SwapDense1DElements(first, last, values);
            first++;
        }
    }
    #endregion


    #region Procedure adjacent_difference
    /// <summary>
    /// Writes the first element unchanged, then each element minus its predecessor, from position
    /// onward: {2,5,9} becomes {2,3,4}. An empty range writes nothing.
    /// </summary>
    public static void WriteDifferences(uint first, uint last, devDept.Meshing.dense1D_uint source, uint position, devDept.Meshing.dense1D_uint target)
    {
        if (first != last)
        {
            uint previous = source.getAt(first);
            target.insert(position, previous);
            position++;
            while ((first = first + 1) != last)
            {
                uint current = source.getAt(first);
                uint before = previous;
                target.insert(position, (current - before));
                position++;
                // previous takes the raw source value, not the difference, so each difference is
                // taken between neighbouring source values.
                previous = current;
            }
        }
    }
    #endregion


    #region Procedure copy_if
    /// <summary>
    /// Appends to target, in order, each element of the 2D container that differs from excluded.
    /// The comparison is done in double, so an excluded value with a fractional part removes
    /// nothing.
    /// </summary>
    public static void CollectNonMatching(uint first, uint last, devDept.Meshing.dense2D_uint source, devDept.Meshing.dense1D_uint target, double excluded)
    {
        for (; first != last; ++first)
        {
            if (source.getAt(first) != excluded)
            {
                target.push_back(source.getAt(first));
            }
        }
    }
    #endregion


    #region Function find
    /// <summary>
    /// Linear search that returns the first index holding value, or last when value is absent.
    /// Indices are int and are converted with Convert.ToUInt32, which throws OverflowException for
    /// a negative index.
    /// </summary>
    public static int FindFirstIndex(devDept.Meshing.dense1D_uint values, int first, int last, uint value)
    {
        for (; first != last; first++)
        {
            if (values.getAt(System.Convert.ToUInt32(first)) == value)
            {
                return first;
            }
        }
        return last;
    }


    /// <summary>
    /// Same search over the 2D container's single-index view.
    /// </summary>
    public static int FindFirstIndex2D(devDept.Meshing.dense2D_uint values, int first, int last, uint value)
    {
        for (; first != last; first++)
        {
            if (values.getAt(System.Convert.ToUInt32(first)) == value)
            {
                return first;
            }
        }
        return last;
    }
    #endregion


    #region Function binary_search
    /// <summary>
    /// The value is present exactly when its lower bound lies inside the range and is not greater
    /// than value; the range must be ascending.
    /// </summary>
    public static bool ContainsSortedValue(uint first, uint last, devDept.Meshing.dense1D_uint values, uint value)
    {
        first = LowerBoundUint(first, last, values, value);
        return !(first == last || value < values.getAt(first));
    }
    #endregion


    #region Function _lower_bound
    /// <summary>
    /// Same lower-bound binary search as LowerBoundDense1D, comparing uint keys directly.
    /// </summary>
    public static uint LowerBoundUint(uint first, uint last, devDept.Meshing.dense1D_uint values, uint value)
    {
        uint count = last - first;
        while (count > 0)
        {
            uint step = count / 2;
            uint middle = first;
            middle += step;
            if (values.getAt(middle) < value)
            {
                first = middle = middle + 1;
                count -= step + 1;
            }
            else
            {
                count = step;
            }
        }
        return first;
    }
    #endregion


    #region Function adjacent_find
    /// <summary>
    /// Returns the index of the first element that equals the one after it, or last if there is
    /// none; ranges of zero or one element return last. Example: {4,7,7,2} returns first+1.
    /// </summary>
    public static uint FindFirstAdjacentEqual(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        if (first == last)
        {
            return last;
        }
        uint next = first;
        next++;
        while (next != last)
        {
            if (values.getAt(first) == values.getAt(next))
            {
                return first;
            }
            next++;
            first++;
        }
        return last;
    }
    #endregion


    #region Function max_element
    /// <summary>
    /// Index of the largest value. The strict comparison keeps the earliest index among ties, and
    /// an empty range returns first, which equals last. The overloads below repeat this pattern for
    /// other element types.
    /// </summary>
    public static uint IndexOfMaxDouble(uint first, uint last, devDept.Meshing.dense1D values)
    {
        if (first == last)
        {
            return first;
        }
        double best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) > best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function max_element
    public static uint IndexOfMaxUint(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        if (first == last)
        {
            return first;
        }
        uint best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) > best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function max_element
    public static uint IndexOfMaxInt(uint first, uint last, devDept.Meshing.dense1D_int values)
    {
        if (first == last)
        {
            return first;
        }
        int best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) > best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function max_element
    public static uint IndexOfMaxInDense2D(uint first, uint last, devDept.Meshing.dense2D_uint values)
    {
        if (first == last)
        {
            return first;
        }
        uint best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) > best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function max_element
    public static uint IndexOfMaxInArray(uint first, uint last, double[] values)
    {
        if (first == last)
        {
            return first;
        }
        double best = values[(int)first];
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values[(int)first] > best)
            {
                best = values[(int)first];
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function min_element
    /// <summary>
    /// Minimum counterpart: the strict less-than keeps the earliest minimum, and an empty range
    /// returns first.
    /// </summary>
    public static uint IndexOfMinDouble(uint first, uint last, devDept.Meshing.dense1D values)
    {
        if (first == last)
        {
            return first;
        }
        double best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) < best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function min_element
    public static uint IndexOfMinUint(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        if (first == last)
        {
            return first;
        }
        uint best = values.getAt(first);
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values.getAt(first) < best)
            {
                best = values.getAt(first);
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function min_element
    public static uint IndexOfMinInArray(uint first, uint last, double[] values)
    {
        if (first == last)
        {
            return first;
        }
        double best = values[(int)first];
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values[(int)first] < best)
            {
                best = values[(int)first];
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function min_element
    public static uint IndexOfMinInUintArray(uint first, uint last, uint[] values)
    {
        if (first == last)
        {
            return first;
        }
        uint best = values[(int)first];
        uint bestIndex = first;
        while ((first = first + 1) != last)
        {
            if (values[(int)first] < best)
            {
                best = values[(int)first];
                bestIndex = first;
            }
        }
        return bestIndex;
    }
    #endregion


    #region Function unique
    /// <summary>
    /// Collapses runs of equal adjacent values in place, keeping the first of each run, and returns
    /// one past the last kept element. Example: {1,1,2,2,3} becomes {1,2,3,2,3} and returns
    /// first+3. An empty range returns last.
    /// </summary>
    public static uint RemoveAdjacentDuplicates(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        if (first == last)
        {
            return last;
        }
        uint result = first;
        while ((first = first + 1) != last)
        {
            uint current = values.getAt(first);
            if (values.getAt(result) != current)
            {
                result++;
                values.insert(result, current);
            }
        }
        return result = result + 1;
    }
    #endregion


    #region Procedure set_union
    /// <summary>
    /// Appends the union of two ascending ranges to target. The smaller head goes first; equal
    /// heads are written once and both cursors advance; whatever remains in either range is
    /// appended by AppendRange. Example: {1,3,5} and {3,4} give {1,3,4,5}.
    /// </summary>
    public static void MergeSortedInto(uint first, uint last, devDept.Meshing.dense1D_uint values, uint otherFirst, uint otherLast, devDept.Meshing.dense1D_uint other,
                           devDept.Meshing.dense1D_uint target)
    {
        while (first != last && otherFirst != otherLast)
        {
            uint current = values.getAt(first);
            if (current < other.getAt(otherFirst))
            {
                target.push_back(current);
                first++;
            }
            else if (other.getAt(otherFirst) < current)
            {
                target.push_back(other.getAt(otherFirst));
                otherFirst++;
            }
            else
            {
                target.push_back(current);
                first++;
                otherFirst++;
            }
        }
        AppendRange(first, last, values, target);
        AppendRange(otherFirst, otherLast, other, target);
    }
    #endregion


    #region Procedure copy
    public static void AppendRange(uint first, uint last, devDept.Meshing.dense1D_uint source, devDept.Meshing.dense1D_uint target)
    {
        for (; first != last; first++)
        {
            uint value = source.getAt(first);
            target.push_back(value);
        }
    }
    #endregion


    #region Function count_if
    /// <summary>
    /// Counts elements below threshold, but only when key equals the looked-up resource string; any
    /// other key gives 0 whatever the values.
    /// </summary>
    public static uint CountBelowThresholdKeyed(uint first, uint last, devDept.Meshing.dense1D_uint values, string key, double threshold)
    {
        uint count = 0;
        for (; first != last; ++first)
        {
            uint value = values.getAt(first);
            double limit = threshold;
            if (key == ResourceStrings.Lookup(1472305476) && value < limit)
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// Counts elements above threshold that are not -1; excluding -1 only has an effect when
    /// threshold is below -1.
    /// </summary>
    public static uint CountPositiveNotSentinel(uint first, uint last, devDept.Meshing.dense1D_int values, double threshold)
    {
        uint count = 0;
        for (; first != last; ++first)
        {
            int value = values.getAt(first);
            double limit = threshold;
            if (value > limit && value != -1)
            {
                count++;
            }
        }
        return count;
    }
    #endregion


    #region Function sort
    /// <summary>
    /// These sorting helpers hand [first, last) to the container's own sort.
    /// </summary>
    public static void SortDoubleRange(uint first, uint last, devDept.Meshing.dense1D values)
    {
        values.sort(first, last);
    }


    public static void SortUintRange(uint first, uint last, devDept.Meshing.dense1D_uint values)
    {
        values.sort(first, last);
    }


    public static void SortWithHelper(uint first, uint last, CandidateList candidates)
    {
        candidates.SortByDistance(first, last);
    }


    /// <summary>
    /// keys is passed to the container's three-argument sort, which decides how it steers the
    /// order.
    /// </summary>
    public static void SortRangeWithKeys(uint first, uint last, devDept.Meshing.dense1D_uint values, devDept.Meshing.dense1D keys)
    {
        values.sort(first, last, keys);
    }
    #endregion


    #region Procedure iota
    /// <summary>
    /// Writes start, start+1, and so on into indices 0 to count-1, whatever they held before; start
    /// 5 with count 3 gives {5,6,7}.
    /// </summary>
    public static void FillSequentialRange(devDept.Meshing.dense1D_uint values, uint start, uint count)
    {
        for (uint index = 0; index < count; index++)
        {
            uint value = start;
            values.insert(index, value);
            start++;
        }
    }
    #endregion


    #region Procedure iota
    /// <summary>
    /// Writes consecutive values, beginning at start, over [first, last) of the 2D container.
    /// </summary>
    public static void FillDense2DRange(uint first, uint last, devDept.Meshing.dense2D_uint values, uint start)
    {
        while (first != last)
        {
            values.insert(first, start);
            first++;
            start++;
        }
    }
    #endregion


    #region Procedure transform
    /// <summary>
    /// Copies Item2 of each pair in [first, last) into target, from position onward.
    /// </summary>
    public static void CopyTupleItem2Range(uint first, uint last, System.Collections.Generic.IList<System.Tuple<uint, uint>> pairs, uint position,
                           devDept.Meshing.dense1D_uint target)
    {
        while (first != last)
        {
            target.insert(position, pairs[(int)first].Item2);
            first++;
            position++;
        }
    }
    #endregion
}

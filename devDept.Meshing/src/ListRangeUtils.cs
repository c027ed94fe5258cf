/*
 * Index-based range operations on lists of Triangle and of EdgeKey, written once per element type.
 * They copy a range, rotate a range in place by swaps, swap two entries, and shuffle a range by
 * swapping each element with a randomly chosen position at or before it. Every operation only
 * reads and assigns existing slots through the list indexer, so no list ever grows.
 */
using devDept.Meshing;
internal static class ListRangeUtils {
    /// <summary>
    /// Copies source[first..last) into destination from destIndex onward and returns the index
    /// after the last slot written. The destination must already hold those slots.
    /// </summary>
    public static uint CopyRange(uint first, uint last, System.Collections.Generic.List<Triangle> source, uint destIndex, System.Collections.Generic.List<Triangle> destination) {
        for (uint index = first; index < last; index++) {
            destination[System.Convert.ToInt32(destIndex)] = source[System.Convert.ToInt32(index)];
            destIndex++;
        }
        return destIndex;
    }
    public static uint CopyRange(uint first, uint last, System.Collections.Generic.List<EdgeKey> source, uint destIndex, System.Collections.Generic.List<EdgeKey> destination) {
        for (uint index = first; index < last; index++) {
            destination[System.Convert.ToInt32(destIndex)] = source[System.Convert.ToInt32(index)];
            destIndex++;
        }
        return destIndex;
    }
    /// <summary>
    /// Rotates [first,last) left using swaps only, so the element at middle ends up at first;
    /// [a,b,c,d,e] with middle 2 becomes [c,d,e,a,b]. When next reaches last it wraps back to
    /// middle, and when first reaches middle, middle moves to next to mark the new split.
    /// </summary>
    public static void RotateRange(uint first, uint middle, uint last, System.Collections.Generic.List<Triangle> list) {
        uint next = middle;
        while (first != next) {
            SwapElements(first, next, list);
            first++;
            next++;
            if (next == last) {
                next = middle;
            } else if (first == middle) {
                middle = next;
            }
        }
    }
    public static void RotateRange(uint first, uint middle, uint last, System.Collections.Generic.List<EdgeKey> list) {
        uint next = middle;
        while (first != next) {
            SwapElements(first, next, list);
            first++;
            next++;
            if (next == last) {
                next = middle;
            } else if (first == middle) {
                middle = next;
            }
        }
    }
    public static void SwapElements(uint first, uint second, System.Collections.Generic.List<Triangle> list) {
        Triangle temp = list[System.Convert.ToInt32(second)];
        list[System.Convert.ToInt32(second)] = list[System.Convert.ToInt32(first)];
        list[System.Convert.ToInt32(first)] = temp;
    }
    public static void SwapElements(uint first, uint second, System.Collections.Generic.List<EdgeKey> list) {
        EdgeKey temp = list[System.Convert.ToInt32(second)];
        list[System.Convert.ToInt32(second)] = list[System.Convert.ToInt32(first)];
        list[System.Convert.ToInt32(first)] = temp;
    }
    /// <summary>
    /// The bound starts at 2 and rises by one per step, so it always equals the number of elements
    /// from start through current. Element current is swapped with start plus NextBounded(bound).
    /// Ranges shorter than two elements are left unchanged.
    /// </summary>
    public static void PermuteSegment(int begin, int end, System.Collections.Generic.IList<EdgeKey> list, ConvergenceTracker random) {
        int start = begin;
        int stop = end;
        if (stop - start < 2) {
            return;
        }
        int current = start;
        uint bound = 2u;
        while ((current = current + 1) != stop) {
            int swapIndex = System.Convert.ToInt32(random.NextBounded(bound));
            EdgeKey temp = list[current];
            list[current] = list[start + swapIndex];
            list[start + swapIndex] = temp;
            bound++;
        }
    }
    public static void PermuteSegment(int begin, int end, System.Collections.Generic.IList<Triangle> list, ConvergenceTracker random) {
        int start = begin;
        int stop = end;
        if (stop - start < 2) {
            return;
        }
        int current = start;
        uint bound = 2u;
        while ((current = current + 1) != stop) {
            int swapIndex = System.Convert.ToInt32(random.NextBounded(bound));
            Triangle temp = list[current];
            list[current] = list[start + swapIndex];
            list[start + swapIndex] = temp;
            bound++;
        }
    }
}

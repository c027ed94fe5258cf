/*
 * Holds static numeric helpers that work on plain double and uint arrays and on the meshing
 * library's dense vectors, fixed matrices, segments and resizable buffers. Nearly every operation
 * takes explicit start offsets, or starts at index 0, and walks count consecutive elements, so a
 * point or vector is just a run of two, three or more values inside a larger store. The range
 * kernels first run full blocks of four, then pass a leftover of one, two or three elements to the
 * matching pair or triple helper. The whole-array wrappers supply offset 0 and a length taken from
 * one operand. The append helpers grow a resizable target, resize it and copy after its old end,
 * reporting failure through their bool result. The class has no fields, and the kernels do not
 * check that offsets and counts fit their operands, so an out-of-range position fails wherever the
 * array or container indexer fails.
 */
using devDept.Meshing;
/// <summary>
/// The class is internal, so outside its own assembly only the Tests assembly, which
/// InternalsVisibleTo names, can reach these helpers.
/// </summary>
internal static class VectorKernels
{
    /// <summary>
    /// Copies the first count elements, index for index. Both arrays must hold at least count
    /// elements.
    /// </summary>
    public static void copy_n(double[] source, double[] target, uint count)
    {
        // count is unsigned, so a count of 0 runs no iteration and neither array is read or
        // written. Example: count 3 copies source[0], source[1] and source[2] into the same slots
        // of target, and target elements from 3 on keep their old values.
        for (uint index = 0U; index < count; index++)
        {
            double value = source[(int)index];
            target[(int)index] = value;
        }
    }

    /// <summary>
    /// Both fixed matrices are read and written through their uint indexer from position 0 to count
    /// - 1. No offset is taken, so each matrix is treated as one flat run starting at 0.
    /// </summary>
    public static void copy_n(devDept.Meshing.matrix_fixed source, devDept.Meshing.matrix_fixed target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            target[index] = value;
        }
    }

    /// <summary>
    /// Reads through the indexer and writes through insert, position for position from 0. A count
    /// of 0 reads and inserts nothing.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D_uint source, devDept.Meshing.dense2D_uint target, uint count)
    {
        for (uint index = (uint)0U; index < count; index += 1U)
        {
            uint value = source[index];
            target.insert(index, value);
        }
    }

    /// <summary>
    /// Fills a uint array from a segment of doubles, reading segment positions 0 to count - 1
    /// through its indexer, with no begin() offset added.
    /// </summary>
    public static void copy_n(devDept.Meshing.matrix_fixed.segment_type source, uint[] target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            // The double is cast to uint, which truncates toward zero. Example: 3.9 becomes 3. The
            // result of casting a negative or out-of-range value is not specified by C# in
            // unchecked code.
            target[(int)index] = (uint)value;
        }
    }

    /// <summary>
    /// Segment positions 0 to count - 1 are read through the segment indexer and land at the same
    /// positions of the array, with no conversion because both sides hold double.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D.segment_type source, double[] target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            target[(int)index] = value;
        }
    }

    /// <summary>
    /// Same position-for-position copy as the dense2D segment overload, here reading a fixed-matrix
    /// segment into a double array.
    /// </summary>
    public static void copy_n(devDept.Meshing.matrix_fixed.segment_type source, double[] target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            target[(int)index] = value;
        }
    }

    /// <summary>
    /// Reads each double from the dense2D segment in full before the truncating cast runs, so the
    /// fraction is dropped only when the uint is stored.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D.segment_type source, uint[] target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            // Same truncating double-to-uint cast as the matrix_fixed overload.
            target[(int)index] = (uint)value;
        }
    }

    /// <summary>
    /// Both sides hold uint, so the values are copied exactly, without any cast.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D_uint.segment_type source, uint[] target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            uint value = source[index];
            target[(int)index] = value;
        }
    }

    /// <summary>
    /// The dense1D_uint target receives its values through insert at index 0 to count - 1, matching
    /// the segment positions read.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D.segment_type source, devDept.Meshing.dense1D_uint target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            double value = source[index];
            // The element is truncated to uint before being stored through insert at the same
            // index.
            target.insert((uint)index, (uint)value);
        }
    }

    /// <summary>
    /// The (uint) casts here leave everything unchanged, because index and value are already uint.
    /// Each element goes through insert at its own index.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense2D_uint.segment_type source, devDept.Meshing.dense1D_uint target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            uint value = source[index];
            target.insert((uint)index, (uint)value);
        }
    }

    /// <summary>
    /// Copies count elements from an explicit source offset to an explicit target offset, moving
    /// both one step per element. Both ranges must hold count elements from their start positions.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense2D_uint.segment_type source, uint targetIndex, devDept.Meshing.dense2D_uint.segment_type target, uint count)
    {
        // Elements are copied in forward order. If source and target share storage and the target
        // starts after the source inside the copied range, later reads see values already
        // overwritten.
        for (uint step = 0U; step < count; step++)
        {
            uint value = source[sourceIndex];
            target[targetIndex] = value;
            // Both offsets move on together after each element, so the gap between them stays
            // fixed. Example: sourceIndex 2, targetIndex 5 and count 3 copy positions 2, 3 and 4
            // into 5, 6 and 7.
            sourceIndex++;
            targetIndex++;
        }
    }

    /// <summary>
    /// The sparse matrix is read only through its uint indexer, one position at a time, so the copy
    /// depends on nothing else about how that matrix stores its entries.
    /// </summary>
    public static void copy_n(uint sourceIndex, SparseColumnMatrix source, uint targetIndex, devDept.Meshing.dense2D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            // source is read through the indexer at sourceIndex, and target is written through
            // insert at the matching position.
            target.insert(targetIndex, source[sourceIndex]);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// sourceIndex and targetIndex are value parameters, so advancing them inside the loop leaves
    /// the caller's variables unchanged. The same holds for every offset-taking helper below.
    /// </summary>
    public static void copy_n(uint sourceIndex, double[] source, uint targetIndex, double[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            double value = source[(int)sourceIndex];
            target[(int)targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Moves uint values from an array into a dense1D, one insert per element, from targetIndex
    /// onward. The value read from source is passed to insert unchanged.
    /// </summary>
    public static void copy_n(uint sourceIndex, uint[] source, uint targetIndex, devDept.Meshing.dense1D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            uint value = source[(int)sourceIndex];
            target.insert((uint)targetIndex, value);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// This is the overload AppendArray uses: the array is read from sourceIndex and the
    /// dense1D_uint receives the values at positions that already include its begin().
    /// </summary>
    public static void copy_n(uint sourceIndex, uint[] source, uint targetIndex, devDept.Meshing.dense1D_uint target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            uint value = source[(int)sourceIndex];
            target.insert((uint)targetIndex, value);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// With one array passed as both source and target and targetIndex just after sourceIndex,
    /// values repeat. Example: [1, 2, 3, 4] with sourceIndex 0, targetIndex 1 and count 3 becomes
    /// [1, 1, 1, 1], because each copied value is read again at the next step.
    /// </summary>
    public static void copy_n(uint sourceIndex, uint[] source, uint targetIndex, uint[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            uint value = source[(int)sourceIndex];
            target[(int)targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Reads the double array at sourceIndex onward and stores each value into the dense2D through
    /// insert at the matching position.
    /// </summary>
    public static void copy_n(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense2D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source[(int)sourceIndex]);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Same element-by-element walk as the double form, for uint values going into a dense2D_uint.
    /// </summary>
    public static void copy_n(uint sourceIndex, uint[] source, uint targetIndex, devDept.Meshing.dense2D_uint target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source[(int)sourceIndex]);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// The dense2D_uint source is read through getAt rather than its indexer. The array is written
    /// from targetIndex onward.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense2D_uint source, uint targetIndex, uint[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target[(int)targetIndex] = source.getAt(sourceIndex);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Both containers are accessed through method calls, getAt on the source and insert on the
    /// target, one element per step.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense2D_uint source, uint targetIndex, devDept.Meshing.dense2D_uint target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// AppendVector for dense1D calls this with positions that already include begin(), so the
    /// offsets here are absolute container positions.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, devDept.Meshing.dense1D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            double value = source.getAt(sourceIndex);
            target.insert(targetIndex, value);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// The array side is indexed with an int cast of sourceIndex, and the dense1D side is written
    /// through insert at targetIndex.
    /// </summary>
    public static void copy_n(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense1D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            double value = source[(int)sourceIndex];
            target.insert(targetIndex, value);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Reads the dense1D through getAt at absolute positions from sourceIndex and stores into the
    /// double array from targetIndex.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, double[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            double value = source.getAt(sourceIndex);
            target[(int)targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, uint[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            double value = source.getAt(sourceIndex);
            // Truncating cast from double to uint. Fractions are dropped.
            target[(int)targetIndex] = (uint)value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Both sides hold uint, so the values pass through unchanged.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D_uint source, uint targetIndex, uint[] target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            uint value = source.getAt(sourceIndex);
            target[(int)targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// The fixed matrix is read through its flat uint indexer from sourceIndex, so a run of count
    /// values is taken by flat position.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, double[] target, uint count)
    {
        for (uint step = (uint)0U; step < count; step += 1U)
        {
            double value = source[sourceIndex];
            target[(int)targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Matrix-to-matrix copy through the flat indexer on both sides, with independent start
    /// positions that advance in step.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target, uint count)
    {
        for (uint step = (uint)0U; step < count; step += 1U)
        {
            double value = source[sourceIndex];
            target[targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Same as the double fixed-matrix copy, for uint matrices.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.matrix_fixed_uint source, uint targetIndex, devDept.Meshing.matrix_fixed_uint target, uint count)
    {
        for (uint step = (uint)0U; step < count; step += 1U)
        {
            uint value = source[sourceIndex];
            target[targetIndex] = value;
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// CopyRange for two dense2D segments sends each segment's begin() here, so at_Index and
    /// insert_at receive positions that already include the start of each segment.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense2D.segment_type source, uint targetIndex, devDept.Meshing.dense2D.segment_type target, uint count)
    {
        for (uint step = (uint)0U; step < count; step += 1U)
        {
            double value = source.at_Index(sourceIndex);
            target.insert_at(targetIndex, value);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// target[i] += source[i]: the callers add an offset or a sum into target with it.
    /// </summary>
    public static void ScaleCopy(double[] source, double[] target)
    {
        // Both offsets are 0 and the length is source.Length, so target needs at least that many
        // elements. Example: source [1, 2] and target [10, 20, 30] leave target [11, 22, 30].
        AddInPlaceRange((uint)0U, source, (uint)0U, target, (uint)source.Length);
    }

    /// <summary>
    /// target[i] += source[i]: ComputeStarQuality sums the neighbours' points with it.
    /// </summary>
    public static void CopyRange(devDept.Meshing.dense2D.segment_type source, double[] target)
    {
        // This reaches the segment overload of AddInPlaceRange with offset 0, so the segment is
        // read through its indexer from its position 0, not from begin(). Example: target (0, 0,
        // 0) with a segment holding (1, 2, 3), added twice, ends as (2, 4, 6).
        AddInPlaceRange((uint)0U, source, (uint)0U, target, source.size());
    }

    /// <summary>
    /// target[i] += factor * source[i] for two elements. Used for the two-element tail of
    /// AddScaledRange.
    /// </summary>
    public static void AddScaledPair(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Each element is read, scaled and added in one expression, and the second element follows
        // one position later. Example: factor 3, source (1, 2) and target (10, 10) give (13, 16).
        target[(int)targetIndex] = target[(int)targetIndex] + factor * source[(int)sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + factor * source[(int)sourceIndex + 1];
    }

    public static void AddScaledPair(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        target[targetIndex] = target[targetIndex] + factor * source[sourceIndex];
        target[targetIndex + 1U] = target[targetIndex + 1U] + factor * source[sourceIndex + 1U];
    }

    /// <summary>
    /// The segment target is read through at_Index and written back through insert_at at the same
    /// position, so each slot is updated in place.
    /// </summary>
    public static void AddScaledPair(double factor, uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, devDept.Meshing.dense2D.segment_type target)
    {
        target.insert_at(targetIndex, target.at_Index(targetIndex) + (factor * source.getAt(sourceIndex)));
        target.insert_at(targetIndex + 1U, target.at_Index(targetIndex + 1U) + (factor * source.getAt(sourceIndex + 1U)));
    }

    public static void AddScaledPair(double factor, uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense1D target)
    {
        target.insert(targetIndex, target.getAt(targetIndex) + (factor * source[(int)sourceIndex]));
        target.insert(targetIndex + 1U, target.getAt(targetIndex + 1U) + (factor * source[(int)sourceIndex + 1]));
    }

    /// <summary>
    /// The dense2D source is read through its indexer while the target array is updated in place,
    /// at positions targetIndex and targetIndex + 1.
    /// </summary>
    public static void AddScaledPair(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        target[(int)targetIndex] = target[(int)targetIndex] + factor * source[sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + factor * source[sourceIndex + 1U];
    }

    /// <summary>
    /// Both dense2D operands are read through the indexer, and the sum is stored through insert at
    /// the same target position it was read from.
    /// </summary>
    public static void AddScaledPair(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, devDept.Meshing.dense2D target)
    {
        target.insert(targetIndex, target[targetIndex] + factor * source[sourceIndex]);
        target.insert(targetIndex + 1U, target[targetIndex + 1U] + factor * source[sourceIndex + 1U]);
    }

    /// <summary>
    /// Three-element form of the scaled add, used for the three-element tail.
    /// </summary>
    public static void AddScaledTriple(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Example: factor -1, source (1, 2, 3) and target (1, 2, 3) give (0, 0, 0). A factor of 0
        // leaves target unchanged unless a source value is infinite or NaN.
        target[(int)targetIndex] = target[(int)targetIndex] + factor * source[(int)sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + factor * source[(int)sourceIndex + 1];
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + factor * source[(int)sourceIndex + 2];
    }

    public static void AddScaledTriple(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        target[targetIndex] = target[targetIndex] + factor * source[sourceIndex];
        target[targetIndex + 1U] = target[targetIndex + 1U] + factor * source[sourceIndex + 1U];
        target[targetIndex + 2U] = target[targetIndex + 2U] + factor * source[sourceIndex + 2U];
    }

    public static void AddScaledTriple(double factor, uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, devDept.Meshing.dense2D.segment_type target)
    {
        target.insert_at(targetIndex, target.at_Index(targetIndex) + (factor * source.getAt(sourceIndex)));
        target.insert_at(targetIndex + 1U, target.at_Index(targetIndex + 1U) + (factor * source.getAt(sourceIndex + 1U)));
        target.insert_at(targetIndex + 2U, target.at_Index(targetIndex + 2U) + (factor * source.getAt(sourceIndex + 2U)));
    }

    public static void AddScaledTriple(double factor, uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense1D target)
    {
        // Here the dense1D target is read through its indexer, while the pair form reads it
        // through getAt. In both forms the write goes through insert.
        target.insert(targetIndex, target[targetIndex] + (factor * source[(int)sourceIndex]));
        target.insert(targetIndex + 1U, target[targetIndex + 1U] + (factor * source[(int)sourceIndex + 1]));
        target.insert(targetIndex + 2U, target[targetIndex + 2U] + (factor * source[(int)sourceIndex + 2]));
    }

    public static void AddScaledTriple(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        // The dense2D source is read through getAt, and the array target is updated at three
        // consecutive positions from targetIndex.
        target[(int)targetIndex] = target[(int)targetIndex] + (factor * source.getAt(sourceIndex));
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + (factor * source.getAt(sourceIndex + 1U));
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + (factor * source.getAt(sourceIndex + 2U));
    }

    public static void AddScaledTriple(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, devDept.Meshing.dense2D target)
    {
        target.insert(targetIndex, target[targetIndex] + (factor * source.getAt(sourceIndex)));
        target.insert(targetIndex + 1U, target[targetIndex + 1U] + (factor * source.getAt(sourceIndex + 1U)));
        target.insert(targetIndex + 2U, target[targetIndex + 2U] + (factor * source.getAt(sourceIndex + 2U)));
    }

    /// <summary>
    /// target[i] += factor * source[i] over count elements starting at the two offsets. Both ranges
    /// must hold count elements from their start indices, and overlap is not guarded against.
    /// </summary>
    public static void AddScaledRange(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target, uint count)
    {
        // Unrolled loop: count >> 2 full blocks of four run first, then count & 3 leaves 0 to 3
        // elements for the tail below. Example: 11 elements give 2 blocks (8 elements) and a tail
        // of 3.
        if (count >= 4)
        {
            var blocks = count >> 2;
            // count is reduced to the remainder here, so the checks below see only the 0 to 3
            // leftover elements, never the original count.
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // factor is copied into a local once per block. The arithmetic is the same as
                // using factor directly.
                double scale = factor;
                target[(int)targetIndex] = target[(int)targetIndex] + (scale * source[(int)sourceIndex]);
                target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + (scale * source[(int)sourceIndex + 1]);
                target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + (scale * source[(int)sourceIndex + 2]);
                target[(int)targetIndex + 3] = target[(int)targetIndex + 3] + (scale * source[(int)sourceIndex + 3]);
                // Both indices move on by a full block, so after the loop they point at the first
                // tail element.
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        // The tail is dispatched by exact size, and a remainder of 0 matches none of the branches.
        // count == 0 therefore writes nothing and touches no element.
        if (count == 1)
        {
            double scale = factor;
            // A single leftover element gets the same update as one slot of a block, done inline
            // rather than through a helper.
            target[(int)targetIndex] = target[(int)targetIndex] + (scale * source[(int)sourceIndex]);
            return;
        }

        if (count == 2)
        {
            // The offsets passed here have already moved past every full block. Example: count 6
            // runs one block over positions 0 to 3, then AddScaledPair handles 4 and 5.
            AddScaledPair(factor, sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            // This is the last branch, so no return is needed. A leftover of 3 after the blocks
            // lands here.
            AddScaledTriple(factor, sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// Same block-of-four scheme as the array overload. The source is a dense1D read through its
    /// indexer, and the target is a dense2D segment.
    /// </summary>
    public static void AddScaledRange(double factor, uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, devDept.Meshing.dense2D.segment_type target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double scale = factor;
                // Each target slot is read through the segment indexer and written through
                // insert_at at the same position, once per block.
                target.insert_at(targetIndex, target[targetIndex] + (scale * source[sourceIndex]));
                target.insert_at(targetIndex + 1U, target[targetIndex + 1U] + (scale * source[sourceIndex + 1U]));
                target.insert_at(targetIndex + 2U, target[targetIndex + 2U] + (scale * source[sourceIndex + 2U]));
                target.insert_at(targetIndex + 3U, target[targetIndex + 3U] + (scale * source[sourceIndex + 3U]));
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            double scale = factor;
            target.insert_at(targetIndex, target[targetIndex] + (scale * source[sourceIndex]));
            return;
        }

        if (count == 2)
        {
            // The two-element tail goes to the AddScaledPair overload that takes a dense1D source
            // and a segment target.
            AddScaledPair(factor, sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            AddScaledTriple(factor, sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// Scales an array into a dense1D target. The blocks read target through its indexer and store
    /// through insert.
    /// </summary>
    public static void AddScaledRange(double factor, uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense1D target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double scale = factor;
                // Source positions are cast to int for the array, while the dense1D target keeps
                // uint positions.
                target.insert(targetIndex, target[targetIndex] + (scale * source[(int)sourceIndex]));
                target.insert(targetIndex + 1U, target[targetIndex + 1U] + (scale * source[(int)sourceIndex + 1]));
                target.insert(targetIndex + 2U, target[targetIndex + 2U] + (scale * source[(int)sourceIndex + 2]));
                target.insert(targetIndex + 3U, target[targetIndex + 3U] + (scale * source[(int)sourceIndex + 3]));
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            double scale = factor;
            target.insert(targetIndex, target[targetIndex] + (scale * source[(int)sourceIndex]));
            return;
        }

        if (count == 2)
        {
            AddScaledPair(factor, sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            AddScaledTriple(factor, sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// Both operands are dense2D. The blocks use the indexer for reads and insert for writes, and
    /// the tails go to the dense2D pair and triple overloads.
    /// </summary>
    public static void AddScaledRange(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, devDept.Meshing.dense2D target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double scale = factor;
                // Example: factor 2, source (1, 1, 1, 1) and target (0, 1, 2, 3) become (2, 3, 4,
                // 5) in one block.
                target.insert(targetIndex, target[targetIndex] + (scale * source[sourceIndex]));
                target.insert(targetIndex + 1U, target[targetIndex + 1U] + (scale * source[sourceIndex + 1U]));
                target.insert(targetIndex + 2U, target[targetIndex + 2U] + (scale * source[sourceIndex + 2U]));
                target.insert(targetIndex + 3U, target[targetIndex + 3U] + (scale * source[sourceIndex + 3U]));
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            double scale = factor;
            target.insert(targetIndex, target[targetIndex] + (scale * source[sourceIndex]));
            return;
        }

        if (count == 2)
        {
            AddScaledPair(factor, sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            AddScaledTriple(factor, sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// Fixed-matrix form, read and written through the flat indexer on both sides, with the same
    /// block and tail split.
    /// </summary>
    public static void AddScaledRange(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double scale = factor;
                // Each target slot is read and then overwritten in the same statement, so one
                // matrix can serve as both source and target when the offsets are equal.
                target[targetIndex] = target[targetIndex] + (scale * source[sourceIndex]);
                target[targetIndex + 1U] = target[targetIndex + 1U] + (scale * source[sourceIndex + 1U]);
                target[targetIndex + 2U] = target[targetIndex + 2U] + (scale * source[sourceIndex + 2U]);
                target[targetIndex + 3U] = target[targetIndex + 3U] + (scale * source[sourceIndex + 3U]);
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            double scale = factor;
            target[targetIndex] = target[targetIndex] + (scale * source[sourceIndex]);
            return;
        }

        if (count == 2)
        {
            AddScaledPair(factor, sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            AddScaledTriple(factor, sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// Interpolation for two components read through getAt. The start values are read before result
    /// is written.
    /// </summary>
    public static void InterpolatePair(double t, uint startIndex, devDept.Meshing.dense2D start, uint endIndex, devDept.Meshing.dense2D end, uint resultIndex, double[] result)
    {
        // Example: start (2, 0), end (6, 4) and t = 0.5 give (4, 2). t is not clamped, so t = 1.5
        // extrapolates the first component to 2 + 1.5 * 4 = 8.
        double first = start.getAt(startIndex);
        double second = start.getAt(startIndex + 1U);
        result[(int)resultIndex] = first + t * (end.getAt(endIndex) - first);
        result[(int)resultIndex + 1] = second + t * (end.getAt(endIndex + 1U) - second);
    }

    public static void InterpolatePair(double t, uint startIndex, double[] start, uint endIndex, double[] end, uint resultIndex, double[] result)
    {
        // Both start values are held in locals before writing, so result may be the start array
        // itself at the same offset.
        double first = start[(int)startIndex];
        double second = start[(int)startIndex + 1];
        result[(int)resultIndex] = first + t * (end[(int)endIndex] - first);
        result[(int)resultIndex + 1] = second + t * (end[(int)endIndex + 1] - second);
    }

    /// <summary>
    /// Interpolation for three components. Each result element uses its own start and end element.
    /// </summary>
    public static void InterpolateTriple(double t, uint startIndex, devDept.Meshing.dense2D start, uint endIndex, devDept.Meshing.dense2D end, uint resultIndex, double[] result)
    {
        // t below 0 extrapolates backwards. Example: start 2, end 6 and t = -0.5 give 2 + (-0.5) *
        // 4 = 0.
        double first = start.getAt(startIndex);
        double second = start.getAt(startIndex + 1U);
        double third = start.getAt(startIndex + 2U);
        result[(int)resultIndex] = first + t * (end.getAt(endIndex) - first);
        result[(int)resultIndex + 1] = second + t * (end.getAt(endIndex + 1U) - second);
        result[(int)resultIndex + 2] = third + t * (end.getAt(endIndex + 2U) - third);
    }

    public static void InterpolateTriple(double t, uint startIndex, double[] start, uint endIndex, double[] end, uint resultIndex, double[] result)
    {
        double first = start[(int)startIndex];
        double second = start[(int)startIndex + 1];
        double third = start[(int)startIndex + 2];
        // Each result element depends only on its own start and end element, so the three writes
        // are independent of each other.
        result[(int)resultIndex] = first + t * (end[(int)endIndex] - first);
        result[(int)resultIndex + 1] = second + t * (end[(int)endIndex + 1] - second);
        result[(int)resultIndex + 2] = third + t * (end[(int)endIndex + 2] - third);
    }

    /// <summary>
    /// Linear interpolation start + t * (end - start) per element. t = 0 gives start and t = 1
    /// gives end (up to rounding). Example: start 2, end 6 and t = 0.25 give 3.
    /// </summary>
    public static void InterpolateRange(double t, uint startIndex, double[] start, uint endIndex, double[] end, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // All four start values are read before any result is written. If result is the
                // same array as start at the same offset, each element still reads its original
                // value first.
                double first = start[(int)startIndex];
                double second = start[(int)startIndex + 1];
                double third = start[(int)startIndex + 2];
                double fourth = start[(int)startIndex + 3];
                result[(int)resultIndex] = first + t * (end[(int)endIndex] - first);
                result[(int)resultIndex + 1] = second + t * (end[(int)endIndex + 1] - second);
                result[(int)resultIndex + 2] = third + t * (end[(int)endIndex + 2] - third);
                result[(int)resultIndex + 3] = fourth + t * (end[(int)endIndex + 3] - fourth);
                startIndex += 4U;
                endIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element is interpolated inline, with its start value read before
            // the write.
            var single = start[(int)startIndex];
            result[(int)resultIndex] = single + t * (end[(int)endIndex] - single);
            return;
        }

        if (count == 2)
        {
            // Two leftovers go to InterpolatePair with the offsets already past all blocks.
            // Example: count 6 runs one block over 0 to 3, then the pair over 4 and 5.
            InterpolatePair(t, startIndex, start, endIndex, end, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            // A remainder of 3 is the last case. The triple helper reads all three start values
            // before writing.
            InterpolateTriple(t, startIndex, start, endIndex, end, resultIndex, result);
        }
    }

    /// <summary>
    /// Same block-and-tail scheme as the array overload, but both dense2D operands are read through
    /// getAt.
    /// </summary>
    public static void InterpolateRange(double t, uint startIndex, devDept.Meshing.dense2D start, uint endIndex, devDept.Meshing.dense2D end, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // Positions into the dense2D operands stay uint, while positions into the result
                // array are cast to int.
                double first = start.getAt(startIndex);
                double second = start.getAt(startIndex + 1U);
                double third = start.getAt(startIndex + 2U);
                double fourth = start.getAt(startIndex + 3U);
                result[(int)resultIndex] = first + t * (end.getAt(endIndex) - first);
                result[(int)resultIndex + 1] = second + t * (end.getAt(endIndex + 1U) - second);
                result[(int)resultIndex + 2] = third + t * (end.getAt(endIndex + 2U) - third);
                result[(int)resultIndex + 3] = fourth + t * (end.getAt(endIndex + 3U) - fourth);
                startIndex += 4U;
                endIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = start.getAt(startIndex);
            result[(int)resultIndex] = single + t * (end.getAt(endIndex) - single);
            return;
        }

        if (count == 2)
        {
            InterpolatePair(t, startIndex, start, endIndex, end, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            InterpolateTriple(t, startIndex, start, endIndex, end, resultIndex, result);
        }
    }

    /// <summary>
    /// This overload has no unrolling and writes each element through insert at its position, one
    /// at a time.
    /// </summary>
    public static void InterpolateRange(double t, uint startIndex, devDept.Meshing.dense2D start, uint endIndex, devDept.Meshing.dense2D end, uint resultIndex, devDept.Meshing.dense2D result, uint count)
    {
        for (uint step = 0U; step < count; step++)
        {
            // The start value is read before insert writes result, so start and result can be the
            // same container at the same offset.
            double value = start.getAt(startIndex);
            result.insert(resultIndex, value + t * (end.getAt(endIndex) - value));
            startIndex++;
            endIndex++;
            resultIndex++;
        }
    }

    /// <summary>
    /// Sizes are compared first. The &amp;&amp; skips the element loop when they differ, so the
    /// element check never indexes past the shorter vector.
    /// </summary>
    public static bool AreEqual(devDept.Meshing.dense1D_uint left, devDept.Meshing.dense1D_uint right)
    {
        // Example: sizes 3 and 4 return false without reading any element, and two empty vectors
        // return true. AreEqualElements reads positions 0 to size() - 1 through getAt, not from
        // begin().
        return left.size() == right.size() && AreEqualElements(left, right, left.size());
    }

    public static bool AreEqualElements(devDept.Meshing.dense1D left, devDept.Meshing.dense1D right, uint count)
    {
        bool equal = true;
        // The non-short-circuit & still stops the loop, because equal is tested on every pass. The
        // first mismatch ends the scan and count == 0 returns true.
        for (uint index = (uint)0U; index < count & equal; index += 1U)
        {
            // The comparison is exact ==. For doubles, any NaN makes the vectors unequal, and -0.0
            // equals 0.0.
            equal = left.getAt(index) == right.getAt(index);
        }

        return equal;
    }

    /// <summary>
    /// This compares integers, so there is no NaN or signed-zero case. Example: (1, 2, 3) against
    /// (1, 5, 3) stops after index 1 and returns false.
    /// </summary>
    public static bool AreEqualElements(devDept.Meshing.dense1D_uint left, devDept.Meshing.dense1D_uint right, uint count)
    {
        bool equal = true;
        for (uint index = 0U; index < count & equal; index++)
        {
            equal = left.getAt(index) == right.getAt(index);
        }

        return equal;
    }

    /// <summary>
    /// Writes three consecutive elements through insert at targetIndex, targetIndex + 1 and
    /// targetIndex + 2.
    /// </summary>
    public static void CopyTriple(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense2D target)
    {
        // The values come from the array at sourceIndex to sourceIndex + 2 and reach the dense2D
        // through three separate insert calls.
        target.insert(targetIndex, source[(int)sourceIndex]);
        target.insert(targetIndex + 1U, source[(int)sourceIndex + 1]);
        target.insert(targetIndex + 2U, source[(int)sourceIndex + 2]);
    }

    public static void CopyTriple(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        // The three reads go through getAt at consecutive positions, and the array receives them
        // at targetIndex to targetIndex + 2.
        target[(int)targetIndex] = source.getAt(sourceIndex);
        target[(int)targetIndex + 1] = source.getAt(sourceIndex + 1U);
        target[(int)targetIndex + 2] = source.getAt(sourceIndex + 2U);
    }

    public static void CopyTriple(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        target[targetIndex] = source.getAt(sourceIndex);
        target[targetIndex + 1U] = source.getAt(sourceIndex + 1U);
        target[targetIndex + 2U] = source.getAt(sourceIndex + 2U);
    }

    public static void CopyTriple(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        // Writes the fixed matrix through its flat indexer, so the three values occupy three
        // consecutive flat positions.
        target[targetIndex] = source[(int)sourceIndex];
        target[targetIndex + 1U] = source[(int)sourceIndex + 1];
        target[targetIndex + 2U] = source[(int)sourceIndex + 2];
    }

    public static void CopyTriple(uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        target[targetIndex] = source[sourceIndex];
        target[targetIndex + 1U] = source[sourceIndex + 1U];
        target[targetIndex + 2U] = source[sourceIndex + 2U];
    }

    public static void CopyTriple(uint sourceIndex, devDept.Meshing.dense2D_uint source, uint targetIndex, uint[] target)
    {
        // Copies three uint values out of a dense2D_uint through getAt into a uint array.
        target[(int)targetIndex] = source.getAt(sourceIndex);
        target[(int)targetIndex + 1] = source.getAt(sourceIndex + 1U);
        target[(int)targetIndex + 2] = source.getAt(sourceIndex + 2U);
    }

    /// <summary>
    /// Plain three-element array copy. If source and target are the same array and the ranges
    /// overlap, the copy still runs front to back.
    /// </summary>
    public static void CopyTriple(uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        target[(int)targetIndex] = source[(int)sourceIndex];
        target[(int)targetIndex + 1] = source[(int)sourceIndex + 1];
        target[(int)targetIndex + 2] = source[(int)sourceIndex + 2];
    }

    public static void CopyTriple(uint sourceIndex, uint[] source, uint targetIndex, uint[] target)
    {
        target[(int)targetIndex] = source[(int)sourceIndex];
        target[(int)targetIndex + 1] = source[(int)sourceIndex + 1];
        target[(int)targetIndex + 2] = source[(int)sourceIndex + 2];
    }

    /// <summary>
    /// The length is taken from source.size(), and target must be at least that large.
    /// </summary>
    public static void ScaleInto(double factor, devDept.Meshing.matrix_fixed source, devDept.Meshing.matrix_fixed target)
    {
        ScaleRange(factor, source, target, source.size());
    }

    public static void ScaleInto(double factor, double[] source, double[] target)
    {
        // Example: factor 2 and source [1, 2, 3] give target [2, 4, 6]. A longer target keeps its
        // extra elements unchanged.
        ScaleRange(factor, source, target, (uint)source.Length);
    }

    public static void CopyRange(devDept.Meshing.matrix_fixed.segment_type source, double[] target)
    {
        // Reads positions 0 to size() - 1 of the segment through its indexer, with no begin()
        // offset added.
        copy_n(source, target, source.size());
    }

    public static void CopyRange(devDept.Meshing.dense2D_uint.segment_type source, devDept.Meshing.dense1D_uint target)
    {
        // Copies a uint segment into a dense1D_uint, using the segment's size() as the count and
        // inserting from position 0.
        copy_n(source, target, source.size());
    }

    public static void CopyRange(devDept.Meshing.dense2D_uint.segment_type source, uint[] target)
    {
        // Copies a uint segment into a uint array from position 0. The array must hold size()
        // elements.
        copy_n(source, target, source.size());
    }

    public static void CopyRange2(devDept.Meshing.dense2D.segment_type source, double[] target)
    {
        // CopyRange with these same parameter types adds into target, while this method overwrites
        // target[i] with the segment value.
        copy_n(source, target, source.size());
    }

    /// <summary>
    /// Both segments are addressed from their own begin() offsets, and the length is taken from
    /// source. target must therefore hold at least as many elements as source.
    /// </summary>
    public static void CopyRange(devDept.Meshing.dense2D.segment_type source, devDept.Meshing.dense2D.segment_type target)
    {
        // Dispatches to the segment copy_n that uses at_Index and insert_at. Example: a source
        // segment starting at 6 and a target segment starting at 0 copy source positions 6, 7 and
        // 8 into target positions 0, 1 and 2 when size() is 3.
        copy_n(source.begin(), source, target.begin(), target, source.size());
    }

    public static void CopyRange(devDept.Meshing.dense2D_uint.segment_type source, devDept.Meshing.dense2D_uint.segment_type target)
    {
        // The uint segments are copied through their indexers, starting at each segment's own
        // begin().
        copy_n(source.begin(), source, target.begin(), target, source.size());
    }

    public static void CopyRange(devDept.Meshing.dense1D source, devDept.Meshing.dense1D target)
    {
        // The length comes from source only. target must already be at least that long.
        copy_n(source, target, source.size());
    }

    public static void CopyRange(devDept.Meshing.dense1D_int source, devDept.Meshing.dense1D_int target)
    {
        // Copies positions 0 to size() - 1 through getAt and insert, with no begin() offset on
        // either side.
        copy_n(source, target, source.size());
    }

    /// <summary>
    /// Whole-array copy using the source length. A shorter target throws IndexOutOfRangeException
    /// when the copy passes its end.
    /// </summary>
    public static void CopyRange(double[] source, double[] target)
    {
        // A zero-length source copies nothing, and target is left as it was.
        copy_n(source, target, (uint)source.Length);
    }

    public static void CopyRange(devDept.Meshing.matrix_fixed source, devDept.Meshing.matrix_fixed target)
    {
        copy_n(source, target, source.size());
    }

    /// <summary>
    /// Positions start at 0 on both containers. CopyRange for dense1D relies on this overload.
    /// </summary>
    public static void copy_n(devDept.Meshing.dense1D source, devDept.Meshing.dense1D target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            target.insert(index, source.getAt(index));
        }
    }

    public static void copy_n(devDept.Meshing.dense1D_int source, devDept.Meshing.dense1D_int target, uint count)
    {
        for (uint index = 0U; index < count; index++)
        {
            target.insert(index, source.getAt(index));
        }
    }

    /// <summary>
    /// The dense2D source is read through its indexer and written to target with insert, both
    /// moving one position per element.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, devDept.Meshing.dense2D target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source[sourceIndex]);
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D_int source, uint targetIndex, devDept.Meshing.dense1D_int target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// AppendVector for ResizableBuffer calls this with positions that already include begin() on
    /// both sides.
    /// </summary>
    public static void copy_n(uint sourceIndex, ResizableBuffer source, uint targetIndex, ResizableBuffer target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Same getAt-and-insert walk as the ResizableBuffer form, for IndexBuffer, which AppendVector
    /// also uses.
    /// </summary>
    public static void copy_n(uint sourceIndex, IndexBuffer source, uint targetIndex, IndexBuffer target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Element-by-element CandidateList copy. The elements are passed from getAt straight to
    /// insert, one per position.
    /// </summary>
    public static void copy_n(uint sourceIndex, CandidateList source, uint targetIndex, CandidateList target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// AppendVector for dense1D_uint copies the appended run through this overload, with the target
    /// position already past the old end.
    /// </summary>
    public static void copy_n(uint sourceIndex, devDept.Meshing.dense1D_uint source, uint targetIndex, devDept.Meshing.dense1D_uint target, uint count)
    {
        for (uint step = 0U; step < count; step += 1U)
        {
            target.insert(targetIndex, source.getAt(sourceIndex));
            sourceIndex += 1U;
            targetIndex += 1U;
        }
    }

    /// <summary>
    /// Writes two consecutive elements through insert, starting at targetIndex.
    /// </summary>
    public static void CopyPair(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense2D target)
    {
        // Two values from the array reach the dense2D through insert at targetIndex and
        // targetIndex + 1.
        target.insert(targetIndex, source[(int)sourceIndex]);
        target.insert(targetIndex + 1U, source[(int)sourceIndex + 1]);
    }

    public static void CopyPair(uint sourceIndex, devDept.Meshing.dense2D_uint source, uint targetIndex, uint[] target)
    {
        // Reads two uint values through getAt and stores them in the array at targetIndex and
        // targetIndex + 1.
        target[(int)targetIndex] = source.getAt(sourceIndex);
        target[(int)targetIndex + 1] = source.getAt(sourceIndex + 1U);
    }

    public static void CopyPair(uint sourceIndex, uint[] source, uint targetIndex, uint[] target)
    {
        target[(int)targetIndex] = source[(int)sourceIndex];
        target[(int)targetIndex + 1] = source[(int)sourceIndex + 1];
    }

    /// <summary>
    /// factor * (left - right), as ScaledDifferencePair. Example: factor 2, left 5 and right 3 give 4.
    /// </summary>
    public static void ScaledDifferenceTriple(double factor, uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // Each result element is computed from its own left and right value. Example: factor 0.5,
        // left (4, 6, 8) and right (2, 2, 2) give (1, 2, 3).
        result[(int)resultIndex] = factor * (left.getAt(leftIndex) - right.getAt(rightIndex));
        result[(int)resultIndex + 1] = factor * (left.getAt(leftIndex + 1U) - right.getAt(rightIndex + 1U));
        result[(int)resultIndex + 2] = factor * (left.getAt(leftIndex + 2U) - right.getAt(rightIndex + 2U));
    }

    public static void DifferenceTriple(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // Each element reads its left and right value just before writing, so result may be the
        // left array itself at the same offset.
        result[(int)resultIndex] = left[(int)leftIndex] - right.getAt(rightIndex);
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - right.getAt(rightIndex + 1U);
        result[(int)resultIndex + 2] = left[(int)leftIndex + 2] - right.getAt(rightIndex + 2U);
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // The segment is read through at_Index at leftIndex onward, and the right array is indexed
        // with an int cast.
        result[(int)resultIndex] = left.at_Index(leftIndex) - right[(int)rightIndex];
        result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - right[(int)rightIndex + 1];
        result[(int)resultIndex + 2] = left.at_Index(leftIndex + 2U) - right[(int)rightIndex + 2];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.matrix_fixed.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // The fixed-matrix segment is read through its indexer. The three differences go into the
        // result array from resultIndex.
        result[(int)resultIndex] = left[leftIndex] - right[(int)rightIndex];
        result[(int)resultIndex + 1] = left[leftIndex + 1U] - right[(int)rightIndex + 1];
        result[(int)resultIndex + 2] = left[leftIndex + 2U] - right[(int)rightIndex + 2];
    }

    public static void AddPair2(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // Computes result[i] = left[i] - right[i] for three elements, and the array
        // DifferenceRange sends its three-element tail here. Example: left (5, 5, 5) and right (1,
        // 2, 3) give (4, 3, 2).
        result[(int)resultIndex] = left[(int)leftIndex] - right[(int)rightIndex];
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - right[(int)rightIndex + 1];
        result[(int)resultIndex + 2] = left[(int)leftIndex + 2] - right[(int)rightIndex + 2];
    }

    public static void DifferenceTriple(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result)
    {
        // The right segment is read through at_Index, and the difference is stored in the array at
        // resultIndex onward.
        result[(int)resultIndex] = left[(int)leftIndex] - right.at_Index(rightIndex);
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - right.at_Index(rightIndex + 1U);
        result[(int)resultIndex + 2] = left[(int)leftIndex + 2] - right.at_Index(rightIndex + 2U);
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        result[(int)resultIndex] = left.getAt(leftIndex) - right[(int)rightIndex];
        result[(int)resultIndex + 1] = left.getAt(leftIndex + 1U) - right[(int)rightIndex + 1];
        result[(int)resultIndex + 2] = left.getAt(leftIndex + 2U) - right[(int)rightIndex + 2];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, double[] right, uint resultIndex, devDept.Meshing.matrix_fixed result)
    {
        // The result is a fixed matrix written through its flat indexer, while left is read
        // through getAt.
        result[resultIndex] = left.getAt(leftIndex) - right[(int)rightIndex];
        result[resultIndex + 1U] = left.getAt(leftIndex + 1U) - right[(int)rightIndex + 1];
        result[resultIndex + 2U] = left.getAt(leftIndex + 2U) - right[(int)rightIndex + 2];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right, uint resultIndex, devDept.Meshing.matrix_fixed result)
    {
        // Example: left (1, 2, 3) and right (1, 1, 1) give (0, 1, 2) in result, all three read
        // through the matrix indexer.
        result[resultIndex] = left[leftIndex] - right[rightIndex];
        result[resultIndex + 1U] = left[leftIndex + 1U] - right[rightIndex + 1U];
        result[resultIndex + 2U] = left[leftIndex + 2U] - right[rightIndex + 2U];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, double[] right, uint resultIndex, devDept.Meshing.matrix_fixed result)
    {
        result[resultIndex] = left[leftIndex] - right[(int)rightIndex];
        result[resultIndex + 1U] = left[leftIndex + 1U] - right[(int)rightIndex + 1];
        result[resultIndex + 2U] = left[leftIndex + 2U] - right[(int)rightIndex + 2];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result)
    {
        // Both segments are read through at_Index. Their positions are absolute, because the
        // wrappers pass in each segment's begin().
        result[(int)resultIndex] = left.at_Index(leftIndex) - right.at_Index(rightIndex);
        result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - right.at_Index(rightIndex + 1U);
        result[(int)resultIndex + 2] = left.at_Index(leftIndex + 2U) - right.at_Index(rightIndex + 2U);
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, devDept.Meshing.dense1D result)
    {
        // The three differences reach the dense1D result through insert at resultIndex onward.
        result.insert(resultIndex, left.at_Index(leftIndex) - right.at_Index(rightIndex));
        result.insert(resultIndex + 1U, left.at_Index(leftIndex + 1U) - right.at_Index(rightIndex + 1U));
        result.insert(resultIndex + 2U, left.at_Index(leftIndex + 2U) - right.at_Index(rightIndex + 2U));
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // Both dense2D operands are read through getAt. The result is a plain array.
        result[(int)resultIndex] = left.getAt(leftIndex) - right.getAt(rightIndex);
        result[(int)resultIndex + 1] = left.getAt(leftIndex + 1U) - right.getAt(rightIndex + 1U);
        result[(int)resultIndex + 2] = left.getAt(leftIndex + 2U) - right.getAt(rightIndex + 2U);
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right, uint resultIndex, double[] result)
    {
        result[(int)resultIndex] = left[leftIndex] - right[rightIndex];
        result[(int)resultIndex + 1] = left[leftIndex + 1U] - right[rightIndex + 1U];
        result[(int)resultIndex + 2] = left[leftIndex + 2U] - right[rightIndex + 2U];
    }

    public static void DifferenceTriple(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, devDept.Meshing.matrix_fixed result)
    {
        // Both dense2D operands are read through getAt, and the differences go into a fixed matrix
        // through its indexer.
        result[resultIndex] = left.getAt(leftIndex) - right.getAt(rightIndex);
        result[resultIndex + 1U] = left.getAt(leftIndex + 1U) - right.getAt(rightIndex + 1U);
        result[resultIndex + 2U] = left.getAt(leftIndex + 2U) - right.getAt(rightIndex + 2U);
    }

    /// <summary>
    /// Both right values are read before result is written. result may therefore be the same array
    /// as right at the same offset.
    /// </summary>
    public static void DifferencePair(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        double first = right[(int)rightIndex];
        double second = right[(int)rightIndex + 1];
        result[(int)resultIndex] = left[(int)leftIndex] - first;
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - second;
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result)
    {
        // The two right values are read first, so result can share storage with right at the same
        // offset.
        double first = right.at_Index(rightIndex);
        double second = right.at_Index(rightIndex + 1U);
        result[(int)resultIndex] = left.at_Index(leftIndex) - first;
        result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - second;
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, devDept.Meshing.dense1D result)
    {
        // Same read-right-first order, with the differences going into a dense1D through insert.
        double first = right.at_Index(rightIndex);
        double second = right.at_Index(rightIndex + 1U);
        result.insert(resultIndex, left.at_Index(leftIndex) - first);
        result.insert(resultIndex + 1U, left.at_Index(leftIndex + 1U) - second);
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        double first = right[(int)rightIndex];
        double second = right[(int)rightIndex + 1];
        result[(int)resultIndex] = left.at_Index(leftIndex) - first;
        result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - second;
    }

    public static void DifferencePair(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // The dense2D right operand is read through its indexer before any result is written.
        double first = right[rightIndex];
        double second = right[rightIndex + 1U];
        result[(int)resultIndex] = left[(int)leftIndex] - first;
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - second;
    }

    public static void DifferencePair(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result)
    {
        double first = right[rightIndex];
        double second = right[rightIndex + 1U];
        result[(int)resultIndex] = left[(int)leftIndex] - first;
        result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - second;
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // right is read through getAt before the two writes. Example: left (5, 7) and right (1, 2)
        // give (4, 5).
        double first = right.getAt(rightIndex);
        double second = right.getAt(rightIndex + 1U);
        result[(int)resultIndex] = left.getAt(leftIndex) - first;
        result[(int)resultIndex + 1] = left.getAt(leftIndex + 1U) - second;
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, devDept.Meshing.matrix_fixed result)
    {
        // Same pair difference, written into a fixed matrix through its indexer.
        double first = right.getAt(rightIndex);
        double second = right.getAt(rightIndex + 1U);
        result[resultIndex] = left.getAt(leftIndex) - first;
        result[resultIndex + 1U] = left.getAt(leftIndex + 1U) - second;
    }

    public static void DifferencePair(uint leftIndex, devDept.Meshing.matrix_fixed.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // The fixed-matrix segment is read through its indexer at leftIndex and leftIndex + 1.
        double first = right[(int)rightIndex];
        double second = right[(int)rightIndex + 1];
        result[(int)resultIndex] = left[leftIndex] - first;
        result[(int)resultIndex + 1] = left[leftIndex + 1U] - second;
    }

    /// <summary>
    /// result[i] = left[i] - right[i] over count elements, unrolled in blocks of four. The
    /// remainder of 0 to 3 is handled after the loop.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The four right values are read before any result is written, so result may be
                // the same array as right at the same offset.
                double first = right[(int)rightIndex];
                double second = right[(int)rightIndex + 1];
                double third = right[(int)rightIndex + 2];
                double fourth = right[(int)rightIndex + 3];
                result[(int)resultIndex] = left[(int)leftIndex] - first;
                result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - second;
                result[(int)resultIndex + 2] = left[(int)leftIndex + 2] - third;
                result[(int)resultIndex + 3] = left[(int)leftIndex + 3] - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element still reads right before writing result.
            var single = right[(int)rightIndex];
            result[(int)resultIndex] = left[(int)leftIndex] - single;
            return;
        }

        if (count == 2)
        {
            // The two-element tail uses DifferencePair, which also reads right first.
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            // AddPair2 computes left minus right for three elements, which completes the
            // difference. Example: count 7 runs one block over 0 to 3 and then AddPair2 over 4 to
            // 6.
            AddPair2(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// The segment positions are absolute. The wrapper DifferenceRange(segment, segment, double[])
    /// passes left.begin() and right.begin() here.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // at_Index reads the four right values of the block before the left values are
                // read and the results written.
                double first = right.at_Index(rightIndex);
                double second = right.at_Index(rightIndex + 1U);
                double third = right.at_Index(rightIndex + 2U);
                double fourth = right.at_Index(rightIndex + 3U);
                result[(int)resultIndex] = left.at_Index(leftIndex) - first;
                result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - second;
                result[(int)resultIndex + 2] = left.at_Index(leftIndex + 2U) - third;
                result[(int)resultIndex + 3] = left.at_Index(leftIndex + 3U) - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right.at_Index(rightIndex);
            result[(int)resultIndex] = left.at_Index(leftIndex) - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// Writes into a dense1D through insert. The segment-to-dense1D wrapper passes result.begin()
    /// as resultIndex.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, devDept.Meshing.dense1D result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = right.at_Index(rightIndex);
                double second = right.at_Index(rightIndex + 1U);
                double third = right.at_Index(rightIndex + 2U);
                double fourth = right.at_Index(rightIndex + 3U);
                // Each difference is stored through insert at resultIndex + k for k = 0 to 3.
                result.insert(resultIndex, left.at_Index(leftIndex) - first);
                result.insert(resultIndex + 1U, left.at_Index(leftIndex + 1U) - second);
                result.insert(resultIndex + 2U, left.at_Index(leftIndex + 2U) - third);
                result.insert(resultIndex + 3U, left.at_Index(leftIndex + 3U) - fourth);
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right.at_Index(rightIndex);
            result.insert(resultIndex, left.at_Index(leftIndex) - single);
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// The fixed-matrix segment is read through its indexer from leftIndex. The wrapper passes 0
    /// for all three offsets.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.matrix_fixed.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The block reads right into locals first, and then writes left minus each of
                // them.
                double first = right[(int)rightIndex];
                double second = right[(int)rightIndex + 1];
                double third = right[(int)rightIndex + 2];
                double fourth = right[(int)rightIndex + 3];
                result[(int)resultIndex] = left[leftIndex] - first;
                result[(int)resultIndex + 1] = left[leftIndex + 1U] - second;
                result[(int)resultIndex + 2] = left[leftIndex + 2U] - third;
                result[(int)resultIndex + 3] = left[leftIndex + 3U] - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right[(int)rightIndex];
            result[(int)resultIndex] = left[leftIndex] - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// A dense2D segment minus an array, stored in an array. The tails go to the matching
    /// DifferencePair and DifferenceTriple overloads.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The array values are read first, then each result is left.at_Index minus the
                // stored value.
                double first = right[(int)rightIndex];
                double second = right[(int)rightIndex + 1];
                double third = right[(int)rightIndex + 2];
                double fourth = right[(int)rightIndex + 3];
                result[(int)resultIndex] = left.at_Index(leftIndex) - first;
                result[(int)resultIndex + 1] = left.at_Index(leftIndex + 1U) - second;
                result[(int)resultIndex + 2] = left.at_Index(leftIndex + 2U) - third;
                result[(int)resultIndex + 3] = left.at_Index(leftIndex + 3U) - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right[(int)rightIndex];
            result[(int)resultIndex] = left.at_Index(leftIndex) - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// right is a segment read through its indexer. DifferenceRange(double[], segment, double[])
    /// passes right.begin() as rightIndex.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D.segment_type right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The four segment values are held in locals, so result may share storage with
                // right at the same offset.
                double first = right[rightIndex];
                double second = right[rightIndex + 1U];
                double third = right[rightIndex + 2U];
                double fourth = right[rightIndex + 3U];
                result[(int)resultIndex] = left[(int)leftIndex] - first;
                result[(int)resultIndex + 1] = left[(int)leftIndex + 1] - second;
                result[(int)resultIndex + 2] = left[(int)leftIndex + 2] - third;
                result[(int)resultIndex + 3] = left[(int)leftIndex + 3] - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right[rightIndex];
            result[(int)resultIndex] = left[(int)leftIndex] - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// Both dense2D operands are read through getAt, and the tails use the dense2D pair and triple
    /// overloads with an array result.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The right values are read through getAt before any write to result.
                double first = right.getAt(rightIndex);
                double second = right.getAt(rightIndex + 1U);
                double third = right.getAt(rightIndex + 2U);
                double fourth = right.getAt(rightIndex + 3U);
                result[(int)resultIndex] = left.getAt(leftIndex) - first;
                result[(int)resultIndex + 1] = left.getAt(leftIndex + 1U) - second;
                result[(int)resultIndex + 2] = left.getAt(leftIndex + 2U) - third;
                result[(int)resultIndex + 3] = left.getAt(leftIndex + 3U) - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right.getAt(rightIndex);
            result[(int)resultIndex] = left.getAt(leftIndex) - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// Same as the dense2D overload above, but the result is a fixed matrix written through its
    /// flat indexer.
    /// </summary>
    public static void DifferenceRange(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, devDept.Meshing.matrix_fixed result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = right.getAt(rightIndex);
                double second = right.getAt(rightIndex + 1U);
                double third = right.getAt(rightIndex + 2U);
                double fourth = right.getAt(rightIndex + 3U);
                // Each write goes to the fixed matrix through its flat uint index, from
                // resultIndex onward.
                result[resultIndex] = left.getAt(leftIndex) - first;
                result[resultIndex + 1U] = left.getAt(leftIndex + 1U) - second;
                result[resultIndex + 2U] = left.getAt(leftIndex + 2U) - third;
                result[resultIndex + 3U] = left.getAt(leftIndex + 3U) - fourth;
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            var single = right.getAt(rightIndex);
            result[resultIndex] = left.getAt(leftIndex) - single;
            return;
        }

        if (count == 2)
        {
            DifferencePair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            DifferenceTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// The three right components are read before any result is written, so result may be the same
    /// array as right.
    /// </summary>
    public static void CrossProduct(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        var rightX = right[(int)rightIndex];
        var rightY = right[(int)rightIndex + 1];
        var rightZ = right[(int)rightIndex + 2];
        // Right-handed cross product. Example: left (1, 0, 0) and right (0, 1, 0) give (0, 0, 1).
        // left[0] is read again after result[0] is written, so result must not be the left array
        // at the same offset.
        result[(int)resultIndex] = left[(int)leftIndex + 1] * rightZ - left[(int)leftIndex + 2] * rightY;
        result[(int)resultIndex + 1] = left[(int)leftIndex + 2] * rightX - left[(int)leftIndex] * rightZ;
        result[(int)resultIndex + 2] = left[(int)leftIndex] * rightY - left[(int)leftIndex + 1] * rightX;
    }

    /// <summary>
    /// Same formula with left taken from a fixed matrix through its flat indexer and right from an
    /// array.
    /// </summary>
    public static void CrossProduct(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        var rightX = right[(int)rightIndex];
        var rightY = right[(int)rightIndex + 1];
        var rightZ = right[(int)rightIndex + 2];
        // Swapping left and right flips the sign of every component. Example: left (0, 1, 0) and
        // right (1, 0, 0) give (0, 0, -1).
        result[(int)resultIndex] = left[leftIndex + 1U] * rightZ - left[leftIndex + 2U] * rightY;
        result[(int)resultIndex + 1] = left[leftIndex + 2U] * rightX - left[leftIndex] * rightZ;
        result[(int)resultIndex + 2] = left[leftIndex] * rightY - left[leftIndex + 1U] * rightX;
    }

    /// <summary>
    /// Both operands are fixed matrices, and the result goes into a plain array.
    /// </summary>
    public static void CrossProduct(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right, uint resultIndex, double[] result)
    {
        var rightX = right[rightIndex];
        var rightY = right[rightIndex + 1U];
        var rightZ = right[rightIndex + 2U];
        result[(int)resultIndex] = left[leftIndex + 1U] * rightZ - left[leftIndex + 2U] * rightY;
        result[(int)resultIndex + 1] = left[leftIndex + 2U] * rightX - left[leftIndex] * rightZ;
        result[(int)resultIndex + 2] = left[leftIndex] * rightY - left[leftIndex + 1U] * rightX;
    }

    /// <summary>
    /// The length comes from left. right and result must be at least as long.
    /// </summary>
    public static void Difference(double[] left, double[] right, double[] result)
    {
        DifferenceRange((uint)0U, left, (uint)0U, right, (uint)0, result, (uint)left.Length);
    }

    public static void DifferenceRange(double[] left, devDept.Meshing.dense2D.segment_type right, double[] result)
    {
        // Only right has a begin() offset. left and result start at 0, and the length is
        // left.Length.
        DifferenceRange((uint)0U, left, right.begin(), right, (uint)0, result, (uint)left.Length);
    }

    public static void DifferenceRange(devDept.Meshing.dense2D.segment_type left, devDept.Meshing.dense2D.segment_type right, double[] result)
    {
        // Both segments start at their begin(), result starts at 0, and the length is left.size().
        DifferenceRange(left.begin(), left, right.begin(), right, (uint)0, result, left.size());
    }

    /// <summary>
    /// Each of the three segments is addressed from its own begin() offset, and the length is
    /// left.size().
    /// </summary>
    public static void DifferenceRange(devDept.Meshing.dense2D.segment_type left, devDept.Meshing.dense2D.segment_type right, devDept.Meshing.dense1D result)
    {
        // Example: left with begin() 3 and size() 2, right with begin() 0 and result with begin()
        // 5 give result[5] = left[3] - right[0] and result[6] = left[4] - right[1].
        DifferenceRange(left.begin(), left, right.begin(), right, result.begin(), result, left.size());
    }

    public static void DifferenceRange(devDept.Meshing.matrix_fixed.segment_type left, double[] right, double[] result)
    {
        // All three offsets are 0, so the segment is read from its own position 0 through its
        // indexer.
        DifferenceRange((uint)0U, left, (uint)0U, right, (uint)0, result, (uint)left.size());
    }

    /// <summary>
    /// factor multiplies the difference: factor * (left - right). Example: factor 2, left 5 and
    /// right 3 give 4.
    /// </summary>
    public static void ScaledDifferencePair(double factor, uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // Both right values are read before the writes, so result may share storage with right at
        // the same offset.
        double first = right.getAt(rightIndex);
        double second = right.getAt(rightIndex + 1U);
        result[(int)resultIndex] = factor * (left.getAt(leftIndex) - first);
        result[(int)resultIndex + 1] = factor * (left.getAt(leftIndex + 1U) - second);
    }

    /// <summary>
    /// result[i] = factor * (left[i] - right[i]).
    /// </summary>
    public static void ScaledDifferenceRange(double factor, uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result, uint count)
    {
        // Same block-and-tail scheme as DifferenceRange, with each difference multiplied by factor
        // before it is stored.
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The four right values of a block are held in locals before any result is
                // written.
                double first = right.getAt(rightIndex);
                double second = right.getAt(rightIndex + 1U);
                double third = right.getAt(rightIndex + 2U);
                double fourth = right.getAt(rightIndex + 3U);
                result[(int)resultIndex] = factor * (left.getAt(leftIndex) - first);
                result[(int)resultIndex + 1] = factor * (left.getAt(leftIndex + 1U) - second);
                result[(int)resultIndex + 2] = factor * (left.getAt(leftIndex + 2U) - third);
                result[(int)resultIndex + 3] = factor * (left.getAt(leftIndex + 3U) - fourth);
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            // Example: factor 3, left 4 and right 1 give 9 for a single leftover element.
            var single = right.getAt(rightIndex);
            result[(int)resultIndex] = factor * (left.getAt(leftIndex) - single);
            return;
        }

        if (count == 2)
        {
            // The two-element tail goes to ScaledDifferencePair, which also reads right first.
            ScaledDifferencePair(factor, leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            // The three-element tail goes to ScaledDifferenceTriple, which reads left and right
            // per element.
            ScaledDifferenceTriple(factor, leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    public static double AddPair(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // Both left values are taken into locals before writing, so result may share storage with
        // left at the same offset.
        double first = left[(int)leftIndex];
        double second = left[(int)leftIndex + 1];
        result[(int)resultIndex] = first + right[(int)rightIndex];
        result[(int)resultIndex + 1] = second + right[(int)rightIndex + 1];
        // resultIndex + 2U is computed in uint and then converted to double for the return.
        // AddRange ignores the value.
        return resultIndex + 2U;
    }

    public static void AddTriple(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        // All three left values are read before any result is written. Example: left (1, 2, 3) and
        // right (1, 1, 1) give (2, 3, 4).
        double first = left[(int)leftIndex];
        double second = left[(int)leftIndex + 1];
        double third = left[(int)leftIndex + 2];
        result[(int)resultIndex] = first + right[(int)rightIndex];
        result[(int)resultIndex + 1] = second + right[(int)rightIndex + 1];
        result[(int)resultIndex + 2] = third + right[(int)rightIndex + 2];
    }

    /// <summary>
    /// result[i] = left[i] + right[i]. All left values in a block are read before result is
    /// written.
    /// </summary>
    public static void AddRange(uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[(int)leftIndex];
                double second = left[(int)leftIndex + 1];
                double third = left[(int)leftIndex + 2];
                double fourth = left[(int)leftIndex + 3];
                result[(int)resultIndex] = first + right[(int)rightIndex];
                result[(int)resultIndex + 1] = second + right[(int)rightIndex + 1];
                result[(int)resultIndex + 2] = third + right[(int)rightIndex + 2];
                result[(int)resultIndex + 3] = fourth + right[(int)rightIndex + 3];
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element is added inline.
            var single = left[(int)leftIndex];
            result[(int)resultIndex] = single + right[(int)rightIndex];
            return;
        }

        if (count == 2)
        {
            // The return value of AddPair is discarded here.
            AddPair(leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            // A remainder of 3 goes to AddTriple, which reads left before writing.
            AddTriple(leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    /// <summary>
    /// The return value is resultIndex + 2, which is the position just past the two written
    /// elements, converted to double.
    /// </summary>
    public static double ScaleSumPair(double factor, uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        double first = left[(int)leftIndex];
        double second = left[(int)leftIndex + 1];
        result[(int)resultIndex] = factor * (first + right[(int)rightIndex]);
        result[(int)resultIndex + 1] = factor * (second + right[(int)rightIndex + 1]);
        // Adding 2.0 converts resultIndex to double before the sum, so the position past the pair
        // is returned as a double.
        return resultIndex + 2.0;
    }

    public static double ScaleSumPair(double factor, uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        // The dense2D operands are read through the indexer here, while the triple form uses
        // getAt.
        double first = left[leftIndex];
        double second = left[leftIndex + 1U];
        result[(int)resultIndex] = factor * (first + right[rightIndex]);
        result[(int)resultIndex + 1] = factor * (second + right[rightIndex + 1U]);
        return resultIndex + 2.0;
    }

    /// <summary>
    /// Returns the position just past the three written elements, resultIndex + 3, as a double.
    /// </summary>
    public static double ScaleSumTriple(double factor, uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result)
    {
        double first = left[(int)leftIndex];
        double second = left[(int)leftIndex + 1];
        double third = left[(int)leftIndex + 2];
        result[(int)resultIndex] = factor * (first + right[(int)rightIndex]);
        result[(int)resultIndex + 1] = factor * (second + right[(int)rightIndex + 1]);
        result[(int)resultIndex + 2] = factor * (third + right[(int)rightIndex + 2]);
        // resultIndex + 3U is summed in uint before conversion, while the pair forms add 2.0 in
        // double.
        return resultIndex + 3U;
    }

    public static double ScaleSumTriple(double factor, uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint resultIndex, double[] result)
    {
        double first = left.getAt(leftIndex);
        double second = left.getAt(leftIndex + 1U);
        double third = left.getAt(leftIndex + 2U);
        result[(int)resultIndex] = factor * (first + right.getAt(rightIndex));
        result[(int)resultIndex + 1] = factor * (second + right.getAt(rightIndex + 1U));
        result[(int)resultIndex + 2] = factor * (third + right.getAt(rightIndex + 2U));
        // Example: factor 2, left (1, 1, 1) and right (0, 1, 2) give (2, 4, 6) and return
        // resultIndex + 3.
        return resultIndex + 3U;
    }

    /// <summary>
    /// result[i] = factor * (left[i] + right[i]). Example: factor 0.5, left 2 and right 4 give 3.
    /// </summary>
    public static void ScaleSumRange(double factor, uint leftIndex, double[] left, uint rightIndex, double[] right, uint resultIndex, double[] result, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // Left values are read first. right[i] is read in the same statement that writes
                // result[i], so result may be left or right at the same offset.
                double first = left[(int)leftIndex];
                double second = left[(int)leftIndex + 1];
                double third = left[(int)leftIndex + 2];
                double fourth = left[(int)leftIndex + 3];
                result[(int)resultIndex] = factor * (first + right[(int)rightIndex]);
                result[(int)resultIndex + 1] = factor * (second + right[(int)rightIndex + 1]);
                result[(int)resultIndex + 2] = factor * (third + right[(int)rightIndex + 2]);
                result[(int)resultIndex + 3] = factor * (fourth + right[(int)rightIndex + 3]);
                leftIndex += 4U;
                rightIndex += 4U;
                resultIndex += 4U;
            }
        }

        if (count == 1)
        {
            // Example: factor 0.5, left 2 and right 4 give 3 for a single leftover element.
            var single = left[(int)leftIndex];
            result[(int)resultIndex] = factor * (single + right[(int)rightIndex]);
            return;
        }

        if (count == 2)
        {
            // The return value of ScaleSumPair is discarded.
            ScaleSumPair(factor, leftIndex, left, rightIndex, right, resultIndex, result);
            return;
        }

        if (count == 3)
        {
            // The triple helper's return value is discarded as well, and this is the last branch.
            ScaleSumTriple(factor, leftIndex, left, rightIndex, right, resultIndex, result);
        }
    }

    public static void SubtractPair2(uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Adds, target[i] += source[i], for two elements. The array AddInPlaceRange uses it for a
        // two-element tail.
        target[(int)targetIndex] = target[(int)targetIndex] + source[(int)sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source[(int)sourceIndex + 1];
    }

    public static void SubtractPair(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        // Adds the two dense2D values, read through getAt, into the array at targetIndex and
        // targetIndex + 1.
        target[(int)targetIndex] = target[(int)targetIndex] + source.getAt(sourceIndex);
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source.getAt(sourceIndex + 1U);
    }

    public static void SubtractPair(uint sourceIndex, devDept.Meshing.dense2D.segment_type source, uint targetIndex, double[] target)
    {
        // Adds two segment values, read through at_Index, into the array.
        target[(int)targetIndex] = target[(int)targetIndex] + source.at_Index(sourceIndex);
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source.at_Index(sourceIndex + 1U);
    }

    public static void SubtractTriple(uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Adds three array elements into target in place. Example: source (1, 2, 3) and target (1,
        // 1, 1) give (2, 3, 4).
        target[(int)targetIndex] = target[(int)targetIndex] + source[(int)sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source[(int)sourceIndex + 1];
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source[(int)sourceIndex + 2];
    }

    public static void SubtractTriple(uint sourceIndex, devDept.Meshing.dense2D.segment_type source, uint targetIndex, double[] target)
    {
        // Adds three segment values, read through the segment indexer, into the array.
        target[(int)targetIndex] = target[(int)targetIndex] + source[sourceIndex];
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source[sourceIndex + 1U];
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source[sourceIndex + 2U];
    }

    public static void AddInPlaceTriple(uint sourceIndex, double[] source, uint targetIndex, devDept.Meshing.dense2D target)
    {
        // Adding 0.0 leaves the sum as it is, except that a sum of -0.0 becomes +0.0. Only the
        // first element has this term.
        target.insert(targetIndex, target.getAt(targetIndex) + source[(int)sourceIndex] + (0.0));
        target.insert(targetIndex + 1U, target.getAt(targetIndex + 1U) + source[(int)sourceIndex + 1]);
        target.insert(targetIndex + 2U, target.getAt(targetIndex + 2U) + source[(int)sourceIndex + 2]);
    }

    public static void AddInPlaceTriple(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        // Adds three dense2D values, read through getAt, into the array in place.
        target[(int)targetIndex] = target[(int)targetIndex] + source.getAt(sourceIndex);
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source.getAt(sourceIndex + 1U);
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source.getAt(sourceIndex + 2U);
    }

    /// <summary>
    /// target[i] += source[i] over count elements. target is read and updated in place, and source
    /// is only read.
    /// </summary>
    public static void AddInPlaceRange(uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // Each target slot is read, increased by the source value and stored back in one
                // statement.
                target[(int)targetIndex] = target[(int)targetIndex] + source.getAt(sourceIndex);
                target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source.getAt(sourceIndex + 1U);
                target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source.getAt(sourceIndex + 2U);
                target[(int)targetIndex + 3] = target[(int)targetIndex + 3] + source.getAt(sourceIndex + 3U);
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element is added inline.
            target[(int)targetIndex] = target[(int)targetIndex] + source.getAt(sourceIndex);
            return;
        }

        if (count == 2)
        {
            // This SubtractPair overload takes a dense2D source and adds its two values into
            // target.
            SubtractPair(sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            // The three-element tail uses the AddInPlaceTriple overload that reads a dense2D and
            // writes an array.
            AddInPlaceTriple(sourceIndex, source, targetIndex, target);
        }
    }

    public static void AddInPlaceRange(uint sourceIndex, double[] source, uint targetIndex, double[] target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // Example: source (1, 2, 3, 4) and target (10, 10, 10, 10) become (11, 12, 13, 14)
                // in one block.
                target[(int)targetIndex] = target[(int)targetIndex] + source[(int)sourceIndex];
                target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source[(int)sourceIndex + 1];
                target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source[(int)sourceIndex + 2];
                target[(int)targetIndex + 3] = target[(int)targetIndex + 3] + source[(int)sourceIndex + 3];
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element is added inline.
            target[(int)targetIndex] = target[(int)targetIndex] + source[(int)sourceIndex];
            return;
        }

        if (count == 2)
        {
            // SubtractPair2 adds the two source values into target.
            SubtractPair2(sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            // The array SubtractTriple adds three source values into target.
            SubtractTriple(sourceIndex, source, targetIndex, target);
        }
    }

    public static void AddInPlaceRange(uint sourceIndex, devDept.Meshing.dense2D.segment_type source, uint targetIndex, double[] target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                // The segment is read through its indexer from sourceIndex, and the array target
                // is updated in place.
                target[(int)targetIndex] = target[(int)targetIndex] + source[sourceIndex];
                target[(int)targetIndex + 1] = target[(int)targetIndex + 1] + source[sourceIndex + 1U];
                target[(int)targetIndex + 2] = target[(int)targetIndex + 2] + source[sourceIndex + 2U];
                target[(int)targetIndex + 3] = target[(int)targetIndex + 3] + source[sourceIndex + 3U];
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            target[(int)targetIndex] = target[(int)targetIndex] + source[sourceIndex];
            return;
        }

        if (count == 2)
        {
            // The segment SubtractPair overload adds its two values into target.
            SubtractPair(sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            // The segment SubtractTriple overload adds the three values, completing the range.
            SubtractTriple(sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// The length is taken from source, so target must hold source.Length elements from
    /// targetIndex.
    /// </summary>
    public static void ScaleRangeAdd(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // count is the whole source.Length, not the part left after sourceIndex, so source reads
        // run from sourceIndex to sourceIndex + source.Length - 1.
        AddScaledRange(factor, sourceIndex, source, targetIndex, target, (uint)source.Length);
    }

    public static void ScaleRangeAdd(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        // The count is source.size(), and both fixed matrices are addressed through their flat
        // indexer from the given offsets.
        AddScaledRange(factor, sourceIndex, source, targetIndex, target, source.size());
    }

    public static void ScaleRangeAdd(double factor, uint sourceIndex, devDept.Meshing.dense1D source, uint targetIndex, devDept.Meshing.dense2D.segment_type target)
    {
        // The count is the dense1D's size(), and the segment target is updated through insert_at.
        AddScaledRange(factor, sourceIndex, source, targetIndex, target, source.size());
    }

    public static void ScalePair(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        // Overwrites target rather than adding to it. Example: factor 2 and source (3, 4) give
        // target (6, 8).
        target[targetIndex] = factor * source[sourceIndex];
        target[targetIndex + 1U] = factor * source[sourceIndex + 1U];
    }

    public static void ScalePair(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Array form of the two-element scale. Each element is read before it is written, so
        // source and target may be the same array.
        target[(int)targetIndex] = factor * source[(int)sourceIndex];
        target[(int)targetIndex + 1] = factor * source[(int)sourceIndex + 1];
    }

    public static void ScaleTriple(double factor, uint sourceIndex, devDept.Meshing.matrix_fixed source, uint targetIndex, devDept.Meshing.matrix_fixed target)
    {
        // Three-element scale through the flat fixed-matrix indexer, overwriting target.
        target[targetIndex] = factor * source[sourceIndex];
        target[targetIndex + 1U] = factor * source[sourceIndex + 1U];
        target[targetIndex + 2U] = factor * source[sourceIndex + 2U];
    }

    public static void ScaleTriple(double factor, uint sourceIndex, devDept.Meshing.dense2D source, uint targetIndex, double[] target)
    {
        // The dense2D source is read through its indexer and scaled into the array.
        target[(int)targetIndex] = factor * source[sourceIndex];
        target[(int)targetIndex + 1] = factor * source[sourceIndex + 1U];
        target[(int)targetIndex + 2] = factor * source[sourceIndex + 2U];
    }

    public static void ScaleTriple(double factor, uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        target[(int)targetIndex] = factor * source[(int)sourceIndex];
        target[(int)targetIndex + 1] = factor * source[(int)sourceIndex + 1];
        target[(int)targetIndex + 2] = factor * source[(int)sourceIndex + 2];
    }

    /// <summary>
    /// Scales the first count elements from index 0. No offsets are taken, so source and target are
    /// aligned at the start.
    /// </summary>
    public static void ScaleRange(double factor, devDept.Meshing.matrix_fixed source, devDept.Meshing.matrix_fixed target, uint count)
    {
        // A single index serves both source and target, so the two always stay aligned from 0.
        uint index = 0U;
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                target[index] = factor * source[index];
                target[index + 1U] = factor * source[index + 1U];
                target[index + 2U] = factor * source[index + 2U];
                target[index + 3U] = factor * source[index + 3U];
                index += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element is scaled inline.
            target[index] = factor * source[index];
            return;
        }

        if (count == 2)
        {
            // Example: count 6 runs one block over 0 to 3 and then ScalePair at index 4.
            ScalePair(factor, index, source, index, target);
            return;
        }

        if (count == 3)
        {
            // A remainder of 3 goes to ScaleTriple at the shared index.
            ScaleTriple(factor, index, source, index, target);
        }
    }

    /// <summary>
    /// target[i] = factor * source[i] for i below count. target may be the same array as source,
    /// because each element is read before it is written.
    /// </summary>
    public static void ScaleRange(double factor, double[] source, double[] target, uint count)
    {
        // Same aligned-index scheme as the fixed-matrix overload, for double arrays.
        uint index = 0U;
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                target[(int)index] = factor * source[(int)index];
                target[(int)index + 1] = factor * source[(int)index + 1];
                target[(int)index + 2] = factor * source[(int)index + 2];
                target[(int)index + 3] = factor * source[(int)index + 3];
                index += 4U;
            }
        }

        if (count == 1)
        {
            target[(int)index] = factor * source[(int)index];
            return;
        }

        if (count == 2)
        {
            // The same index is passed as both source and target offset.
            ScalePair(factor, index, source, index, target);
            return;
        }

        if (count == 3)
        {
            ScaleTriple(factor, index, source, index, target);
        }
    }

    /// <summary>
    /// Dot product of two components at the given offsets.
    /// </summary>
    public static double DotPair(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // Example: left (1, 2) and right (3, 4) give 1 * 3 + 2 * 4 = 11.
        return left[(int)leftIndex] * right[(int)rightIndex] + left[(int)leftIndex + 1] * right[(int)rightIndex + 1];
    }

    public static double DotPair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right)
    {
        // The segment is read through at_Index, and the array through int-cast positions.
        return left.at_Index(leftIndex) * right[(int)rightIndex] + left.at_Index(leftIndex + 1U) * right[(int)rightIndex + 1];
    }

    /// <summary>
    /// Dot product of three components at the given offsets.
    /// </summary>
    public static double DotTriple(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // Example: left (1, 2, 3) and right (4, 5, 6) give 4 + 10 + 18 = 32.
        return left[(int)leftIndex] * right[(int)rightIndex] + left[(int)leftIndex + 1] * right[(int)rightIndex + 1] + left[(int)leftIndex + 2] * right[(int)rightIndex + 2];
    }

    public static double DotTriple(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right)
    {
        // Both fixed matrices are read through the flat indexer at three consecutive positions.
        return left[leftIndex] * right[rightIndex] + left[leftIndex + 1U] * right[rightIndex + 1U] + left[leftIndex + 2U] * right[rightIndex + 2U];
    }

    public static double DotTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right)
    {
        // Segment form of the three-component dot product. The segment positions are absolute.
        return left.at_Index(leftIndex) * right[(int)rightIndex] + left.at_Index(leftIndex + 1U) * right[(int)rightIndex + 1] + left.at_Index(leftIndex + 2U) * right[(int)rightIndex + 2];
    }

    /// <summary>
    /// Dot product over count elements. Each block adds its four products as two pairs before
    /// adding them to the running sum.
    /// </summary>
    public static double DotRange(uint leftIndex, double[] left, uint rightIndex, double[] right, uint count)
    {
        // No count >= 4 test is needed, because count >> 2 is 0 below 4 and the loop is skipped.
        // Example: left (1, 2, 3, 4, 5) and right (1, 1, 1, 1, 2) give (1 + 2) + (3 + 4) = 10 from
        // the block plus 5 * 2 = 10 from the tail, so 20.
        double sum = 0.0;
        var blocks = count >> 2;
        count &= 3U;
        for (uint block = 0U; block < blocks; block += 1U)
        {
            // The grouping (a + b) + (c + d) decides the rounding order. Regrouping the terms can
            // change the last bits of the result.
            sum += left[(int)leftIndex] * right[(int)rightIndex] + left[(int)leftIndex + 1] * right[(int)rightIndex + 1] + (left[(int)leftIndex + 2] * right[(int)rightIndex + 2] + left[(int)leftIndex + 3] * right[(int)rightIndex + 3]);
            leftIndex += 4U;
            rightIndex += 4U;
        }

        // A remainder of 0 adds nothing, so count == 0 returns 0.0.
        if (count == 1)
        {
            // A single leftover element adds one product.
            sum += left[(int)leftIndex] * right[(int)rightIndex];
        }
        else if (count == 2)
        {
            // A two-element tail adds DotPair's result to the block sum.
            sum += DotPair(leftIndex, left, rightIndex, right);
        }
        else if (count == 3)
        {
            sum += DotTriple(leftIndex, left, rightIndex, right);
        }

        return sum;
    }

    public static double DotRange(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right, uint count)
    {
        // Segment form of DotRange. The segment is read through at_Index and the array through
        // int-cast positions.
        double sum = 0.0;
        var blocks = count >> 2;
        count &= 3U;
        for (uint block = 0U; block < blocks; block += 1U)
        {
            // The same (a + b) + (c + d) grouping as the array overload.
            sum += left.at_Index(leftIndex) * right[(int)rightIndex] + left.at_Index(leftIndex + 1U) * right[(int)rightIndex + 1] + (left.at_Index(leftIndex + 2U) * right[(int)rightIndex + 2] + left.at_Index(leftIndex + 3U) * right[(int)rightIndex + 3]);
            leftIndex += 4U;
            rightIndex += 4U;
        }

        if (count == 1)
        {
            sum += left.at_Index(leftIndex) * right[(int)rightIndex];
        }
        else if (count == 2)
        {
            sum += DotPair(leftIndex, left, rightIndex, right);
        }
        else if (count == 3)
        {
            sum += DotTriple(leftIndex, left, rightIndex, right);
        }

        return sum;
    }

    /// <summary>
    /// (left - right) · direction for two components. Example: left (3, 4), right (1, 1) and
    /// direction (1, 0) give 2.
    /// </summary>
    public static double DifferenceDotPair(uint leftIndex, double[] left, uint rightIndex, double[] right, uint directionIndex, double[] direction)
    {
        double deltaX = left[(int)leftIndex] - right[(int)rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[(int)rightIndex + 1];
        double directionX = direction[(int)directionIndex];
        double directionY = direction[(int)directionIndex + 1];
        return deltaX * directionX + deltaY * directionY;
    }

    public static double DifferenceDotTriple(uint leftIndex, double[] left, uint rightIndex, double[] right, uint directionIndex, double[] direction)
    {
        // Example: left (2, 2, 2), right (1, 1, 1) and direction (1, 2, 3) give 1 + 2 + 3 = 6.
        double deltaX = left[(int)leftIndex] - right[(int)rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[(int)rightIndex + 1];
        double deltaZ = left[(int)leftIndex + 2] - right[(int)rightIndex + 2];
        double directionX = direction[(int)directionIndex];
        double directionY = direction[(int)directionIndex + 1];
        double directionZ = direction[(int)directionIndex + 2];
        return deltaX * directionX + deltaY * directionY + deltaZ * directionZ;
    }

    public static double DifferenceDotTriple(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D right, uint directionIndex, double[] direction)
    {
        // The dense2D right operand is read through its indexer, and the arrays through int-cast
        // positions.
        double deltaX = left[(int)leftIndex] - right[rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[rightIndex + 1U];
        double deltaZ = left[(int)leftIndex + 2] - right[rightIndex + 2U];
        double directionX = direction[(int)directionIndex];
        double directionY = direction[(int)directionIndex + 1];
        double directionZ = direction[(int)directionIndex + 2];
        return deltaX * directionX + deltaY * directionY + deltaZ * directionZ;
    }

    /// <summary>
    /// Sum over i of (left[i] - right[i]) * direction[i], advancing the three offsets together.
    /// </summary>
    public static double DifferenceDotRange(uint leftIndex, double[] left, uint rightIndex, double[] right, uint directionIndex, double[] direction, uint count)
    {
        double sum = 0.0;
        if (count >= 4)
        {
            // One four-element buffer is requested before the loop, and each block overwrites all
            // four entries before reading them.
            double[] deltas = BufferPool.CreateDoubles(4U);
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[(int)leftIndex];
                double second = left[(int)leftIndex + 1];
                double third = left[(int)leftIndex + 2];
                double fourth = left[(int)leftIndex + 3];
                deltas[0] = first - right[(int)rightIndex];
                deltas[1] = second - right[(int)rightIndex + 1];
                deltas[2] = third - right[(int)rightIndex + 2];
                deltas[3] = fourth - right[(int)rightIndex + 3];
                // The four direction components are read for the block after the differences are
                // stored.
                double component0 = direction[(int)directionIndex];
                double component1 = direction[(int)directionIndex + 1];
                double component2 = direction[(int)directionIndex + 2];
                double component3 = direction[(int)directionIndex + 3];
                // The same pairwise grouping as DotRange is used, so both give results rounded the
                // same way.
                sum += deltas[0] * component0 + deltas[1] * component1 + (deltas[2] * component2 + deltas[3] * component3);
                leftIndex += 4U;
                rightIndex += 4U;
                directionIndex += 4U;
            }
        }

        // Remainders of 1, 2 and 3 each add once to the block sum, and a remainder of 0 adds
        // nothing.
        if (count == 1)
        {
            double single = left[(int)leftIndex];
            // Example: left 5, right 2 and direction 3 add (5 - 2) * 3 = 9.
            sum += (single - right[(int)rightIndex]) * direction[(int)directionIndex];
        }
        else if (count == 2)
        {
            // The pair helper computes its own two-component sum, which is then added to the block
            // sum.
            double pairSum = DifferenceDotPair(leftIndex, left, rightIndex, right, directionIndex, direction);
            sum += pairSum;
        }
        else if (count == 3)
        {
            double tripleSum = DifferenceDotTriple(leftIndex, left, rightIndex, right, directionIndex, direction);
            sum += tripleSum;
        }

        return sum;
    }

    public static double SquaredDistancePair(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D.segment_type right)
    {
        // The two differences pass through a buffer from BufferPool.CreateDoubles before they are
        // squared. A buffer is requested on every call, and it must hold at least two elements.
        double[] deltas = BufferPool.CreateDoubles(2U);
        double deltaX;
        double deltaY;
        double first = left[(int)leftIndex];
        deltas[0] = first - right[rightIndex];
        double second = left[(int)leftIndex + 1];
        deltas[1] = second - right[rightIndex + 1U];
        deltaX = deltas[0];
        deltaY = deltas[1];
        return deltaX * deltaX + deltaY * deltaY;
    }

    public static double SquaredDistancePair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right)
    {
        // Same buffer-based pair distance, with the segment on the left and the array on the
        // right.
        double[] deltas = BufferPool.CreateDoubles(2U);
        double deltaX;
        double deltaY;
        double first = left[leftIndex];
        deltas[0] = first - right[(int)rightIndex];
        double second = left[leftIndex + 1U];
        deltas[1] = second - right[(int)rightIndex + 1];
        deltaX = deltas[0];
        deltaY = deltas[1];
        return deltaX * deltaX + deltaY * deltaY;
    }

    public static double SquaredDistancePair(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        double[] deltas = BufferPool.CreateDoubles(2U);
        double deltaX;
        double deltaY;
        double first = left[(int)leftIndex];
        deltas[0] = first - right[(int)rightIndex];
        double second = left[(int)leftIndex + 1];
        deltas[1] = second - right[(int)rightIndex + 1];
        deltaX = deltas[0];
        deltaY = deltas[1];
        return deltaX * deltaX + deltaY * deltaY;
    }

    /// <summary>
    /// Fixed-matrix form, read through the flat indexer. Example: (1, 1) and (4, 5) give 9 + 16 =
    /// 25.
    /// </summary>
    public static double SquaredDistancePair(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right)
    {
        double[] deltas = BufferPool.CreateDoubles(2U);
        double deltaX;
        double deltaY;
        double first = left[leftIndex];
        deltas[0] = first - right[rightIndex];
        double second = left[leftIndex + 1U];
        deltas[1] = second - right[rightIndex + 1U];
        deltaX = deltas[0];
        deltaY = deltas[1];
        return deltaX * deltaX + deltaY * deltaY;
    }

    public static double SquaredDistancePair(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right)
    {
        double[] deltas = BufferPool.CreateDoubles(2U);
        double deltaX;
        double deltaY;
        double first = left[leftIndex];
        deltas[0] = first - right[rightIndex];
        double second = left[leftIndex + 1U];
        deltas[1] = second - right[rightIndex + 1U];
        deltaX = deltas[0];
        deltaY = deltas[1];
        return deltaX * deltaX + deltaY * deltaY;
    }

    /// <summary>
    /// Squared distance of the two-component points at the given offsets. Example: (0, 0) and (3,
    /// 4) give 25.
    /// </summary>
    public static double SquaredDistancePair(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right)
    {
        // This form computes the differences straight into locals, with no buffer request.
        double deltaX = left.getAt(leftIndex) - right.getAt(rightIndex);
        double deltaY = left.getAt(leftIndex + 1U) - right.getAt(rightIndex + 1U);
        return deltaX * deltaX + deltaY * deltaY;
    }

    /// <summary>
    /// Squared distance over three components with no square root, cheaper when only comparing
    /// distances.
    /// </summary>
    public static double SquaredDistanceTriple(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D.segment_type right)
    {
        // Example: (1, 2, 3) against (1, 0, 0) gives 0 + 4 + 9 = 13.
        double deltaX = left[(int)leftIndex] - right[rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[rightIndex + 1U];
        double deltaZ = left[(int)leftIndex + 2] - right[rightIndex + 2U];
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    public static double SquaredDistanceTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, double[] right)
    {
        // The segment on the left is read through its indexer, and the array on the right through
        // int-cast positions.
        double deltaX = left[leftIndex] - right[(int)rightIndex];
        double deltaY = left[leftIndex + 1U] - right[(int)rightIndex + 1];
        double deltaZ = left[leftIndex + 2U] - right[(int)rightIndex + 2];
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    public static double SquaredDistanceTriple(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // Both points are read from arrays at their own offsets.
        double deltaX = left[(int)leftIndex] - right[(int)rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[(int)rightIndex + 1];
        double deltaZ = left[(int)leftIndex + 2] - right[(int)rightIndex + 2];
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    public static double SquaredDistanceTriple(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right)
    {
        // The dense2D points are read through getAt. Distance takes the square root of this value.
        double deltaX = left.getAt(leftIndex) - right.getAt(rightIndex);
        double deltaY = left.getAt(leftIndex + 1U) - right.getAt(rightIndex + 1U);
        double deltaZ = left.getAt(leftIndex + 2U) - right.getAt(rightIndex + 2U);
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    public static double SquaredDistanceTriple(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D right)
    {
        double deltaX = left[(int)leftIndex] - right[rightIndex];
        double deltaY = left[(int)leftIndex + 1] - right[rightIndex + 1U];
        double deltaZ = left[(int)leftIndex + 2] - right[rightIndex + 2U];
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    public static double SquaredDistanceTriple(uint leftIndex, devDept.Meshing.dense2D.segment_type left, uint rightIndex, devDept.Meshing.dense2D.segment_type right)
    {
        double deltaX = left[leftIndex] - right[rightIndex];
        double deltaY = left[leftIndex + 1U] - right[rightIndex + 1U];
        double deltaZ = left[leftIndex + 2U] - right[rightIndex + 2U];
        return deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
    }

    /// <summary>
    /// Sum of squared differences over count elements, both starting at index 0. count == 0 returns
    /// 0.0.
    /// </summary>
    public static double SquaredDistanceRange(double[] left, devDept.Meshing.dense2D.segment_type right, uint count)
    {
        // Both operands are read from index 0 with one shared index. Example: left (1, 2, 3, 4, 5)
        // against a zero segment gives (1 + 4) + (9 + 16) = 30 from the block and 25 from the
        // tail, so 55.
        uint index = 0U;
        double sum = 0.0;
        double[] deltas;
        if (count >= 4)
        {
            var blocks = count >> 2;
            // The four-element buffer is requested only when at least one full block will run.
            deltas = BufferPool.CreateDoubles(4U);
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[(int)index];
                deltas[0] = first - right[index];
                double second = left[(int)index + 1];
                deltas[1] = second - right[index + 1U];
                double third = left[(int)index + 2];
                deltas[2] = third - right[index + 2U];
                double fourth = left[(int)index + 3];
                deltas[3] = fourth - right[index + 3U];
                double delta0 = deltas[0];
                double delta1 = deltas[1];
                double delta2 = deltas[2];
                double delta3 = deltas[3];
                // The four squares in each block are added as two pairs, in the same order as
                // DotRange.
                sum += delta0 * delta0 + delta1 * delta1 + (delta2 * delta2 + delta3 * delta3);
                index += 4U;
            }
        }

        // A single leftover element adds one squared difference.
        if (count == 1)
        {
            double delta = left[(int)index] - right[index];
            sum += delta * delta;
        }
        else if (count == 2)
        {
            // The pair helper here requests its own buffer.
            double pairSum = SquaredDistancePair(index, left, index, right);
            sum += pairSum;
        }
        else if (count == 3)
        {
            // The three-element tail uses the triple helper that reads an array and a segment.
            double tripleSum = SquaredDistanceTriple(index, left, index, right);
            sum += tripleSum;
        }

        return sum;
    }

    /// <summary>
    /// Mirror of the overload above, with the segment on the left and the array on the right.
    /// </summary>
    public static double SquaredDistanceRange(devDept.Meshing.dense2D.segment_type left, double[] right, uint count)
    {
        uint index = 0U;
        double sum = 0.0;
        double[] deltas;
        if (count >= 4)
        {
            // The buffer is requested once per call, and each block overwrites its four entries.
            var blocks = count >> 2;
            deltas = BufferPool.CreateDoubles(4U);
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[index];
                deltas[0] = first - right[(int)index];
                double second = left[index + 1U];
                deltas[1] = second - right[(int)index + 1];
                double third = left[index + 2U];
                deltas[2] = third - right[(int)index + 2];
                double fourth = left[index + 3U];
                deltas[3] = fourth - right[(int)index + 3];
                double delta0 = deltas[0];
                double delta1 = deltas[1];
                double delta2 = deltas[2];
                double delta3 = deltas[3];
                sum += delta0 * delta0 + delta1 * delta1 + (delta2 * delta2 + delta3 * delta3);
                index += 4U;
            }
        }

        if (count == 1)
        {
            double delta = left[index] - right[(int)index];
            sum += delta * delta;
        }
        else if (count == 2)
        {
            double pairSum = SquaredDistancePair(index, left, index, right);
            sum += pairSum;
        }
        else if (count == 3)
        {
            double tripleSum = SquaredDistanceTriple(index, left, index, right);
            sum += tripleSum;
        }

        return sum;
    }

    /// <summary>
    /// Squared distance between two ranges at independent offsets. Distance below takes its square
    /// root.
    /// </summary>
    public static double SquaredDistanceRange(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint count)
    {
        // No shared index here: leftIndex and rightIndex advance separately, four per block.
        double sum = 0.0;
        double[] deltas;
        if (count >= 4)
        {
            var blocks = count >> 2;
            deltas = BufferPool.CreateDoubles(4U);
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left.getAt(leftIndex);
                deltas[0] = first - right.getAt(rightIndex);
                double second = left.getAt(leftIndex + 1U);
                deltas[1] = second - right.getAt(rightIndex + 1U);
                double third = left.getAt(leftIndex + 2U);
                deltas[2] = third - right.getAt(rightIndex + 2U);
                double fourth = left.getAt(leftIndex + 3U);
                deltas[3] = fourth - right.getAt(rightIndex + 3U);
                double delta0 = deltas[0];
                double delta1 = deltas[1];
                double delta2 = deltas[2];
                double delta3 = deltas[3];
                sum += delta0 * delta0 + delta1 * delta1 + (delta2 * delta2 + delta3 * delta3);
                leftIndex += 4U;
                rightIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover difference is squared inline, read through getAt on both sides.
            double delta = left.getAt(leftIndex) - right.getAt(rightIndex);
            sum += delta * delta;
        }
        else if (count == 2)
        {
            // The dense2D pair helper needs no buffer.
            double pairSum = SquaredDistancePair(leftIndex, left, rightIndex, right);
            sum += pairSum;
        }
        else if (count == 3)
        {
            double tripleSum = SquaredDistanceTriple(leftIndex, left, rightIndex, right);
            sum += tripleSum;
        }

        return sum;
    }

    /// <summary>
    /// Array form. The length must not exceed either array, or indexing past the shorter one
    /// throws.
    /// </summary>
    public static double SquaredDistanceRange(double[] left, double[] right, uint count)
    {
        uint index = 0U;
        double sum = 0.0;
        double[] deltas;
        if (count >= 4)
        {
            var blocks = count >> 2;
            deltas = BufferPool.CreateDoubles(4U);
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[(int)index];
                deltas[0] = first - right[(int)index];
                double second = left[(int)index + 1];
                deltas[1] = second - right[(int)index + 1];
                double third = left[(int)index + 2];
                deltas[2] = third - right[(int)index + 2];
                double fourth = left[(int)index + 3];
                deltas[3] = fourth - right[(int)index + 3];
                double delta0 = deltas[0];
                double delta1 = deltas[1];
                double delta2 = deltas[2];
                double delta3 = deltas[3];
                sum += delta0 * delta0 + delta1 * delta1 + (delta2 * delta2 + delta3 * delta3);
                index += 4U;
            }
        }

        if (count == 1)
        {
            double delta = left[(int)index] - right[(int)index];
            sum += delta * delta;
        }
        else if (count == 2)
        {
            double pairSum = SquaredDistancePair(index, left, index, right);
            sum += pairSum;
        }
        else if (count == 3)
        {
            double tripleSum = SquaredDistanceTriple(index, left, index, right);
            sum += tripleSum;
        }

        return sum;
    }

    /// <summary>
    /// Segment-to-segment form, reading both segments from their own position 0 through the
    /// indexer.
    /// </summary>
    public static double SquaredDistanceRange(devDept.Meshing.dense2D.segment_type left, devDept.Meshing.dense2D.segment_type right, uint count)
    {
        uint index = 0U;
        double sum = 0.0;
        double[] deltas;
        if (count >= 4)
        {
            var blocks = count >> 2;
            deltas = BufferPool.CreateDoubles(4U);
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = left[index];
                deltas[0] = first - right[index];
                double second = left[index + 1U];
                deltas[1] = second - right[index + 1U];
                double third = left[index + 2U];
                deltas[2] = third - right[index + 2U];
                double fourth = left[index + 3U];
                deltas[3] = fourth - right[index + 3U];
                double delta0 = deltas[0];
                double delta1 = deltas[1];
                double delta2 = deltas[2];
                double delta3 = deltas[3];
                sum += delta0 * delta0 + delta1 * delta1 + (delta2 * delta2 + delta3 * delta3);
                index += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element adds one squared difference.
            double delta = left[index] - right[index];
            sum += delta * delta;
        }
        else if (count == 2)
        {
            double pairSum = SquaredDistancePair(index, left, index, right);
            sum += pairSum;
        }
        else if (count == 3)
        {
            double tripleSum = SquaredDistanceTriple(index, left, index, right);
            sum += tripleSum;
        }

        return sum;
    }

    /// <summary>
    /// Euclidean distance of three-component points. Example: (0, 0, 0) and (1, 2, 2) give sqrt(9)
    /// = 3.
    /// </summary>
    public static double Distance(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right)
    {
        return System.Math.Sqrt(SquaredDistanceTriple(leftIndex, left, rightIndex, right));
    }

    public static double Distance(uint leftIndex, double[] left, uint rightIndex, devDept.Meshing.dense2D right)
    {
        // Always uses three components. Only the three elements from each offset are read.
        return System.Math.Sqrt(SquaredDistanceTriple(leftIndex, left, rightIndex, right));
    }

    /// <summary>
    /// General-length distance. count == 0 gives sqrt(0) = 0.
    /// </summary>
    public static double Distance(uint leftIndex, devDept.Meshing.dense2D left, uint rightIndex, devDept.Meshing.dense2D right, uint count)
    {
        // Example: (0, 0, 0, 0) and (1, 1, 1, 1) with count 4 give sqrt(4) = 2.
        return System.Math.Sqrt(SquaredDistanceRange(leftIndex, left, rightIndex, right, count));
    }

    /// <summary>
    /// Exact componentwise equality of two-component points. There is no tolerance, so values that
    /// differ only by rounding count as different.
    /// </summary>
    public static bool EqualsPoint(uint pointIndex, double[] point, uint otherIndex, devDept.Meshing.dense2D other)
    {
        double x = point[(int)pointIndex];
        double y = point[(int)pointIndex + 1];
        // && stops at the first mismatch, so the second component of other is not read when x
        // differs. A NaN component makes the result false even against the same values.
        return x == other[otherIndex] && y == other[otherIndex + 1U];
    }

    /// <summary>
    /// Exact equality over three components, with the same no-tolerance rule as EqualsPoint.
    /// </summary>
    public static bool EqualsPoint2(uint pointIndex, double[] point, uint otherIndex, devDept.Meshing.dense2D other)
    {
        double x = point[(int)pointIndex];
        double y = point[(int)pointIndex + 1];
        double z = point[(int)pointIndex + 2];
        // All three comparisons are exact, and evaluation stops at the first unequal component.
        return x == other.getAt(otherIndex) && y == other.getAt(otherIndex + 1U) && z == other.getAt(otherIndex + 2U);
    }

    /// <summary>
    /// Appends every element of source after the current end of target and returns false if the
    /// target could not grow. An empty source returns true before target is touched, so appending
    /// nothing never fails and never reallocates.
    /// </summary>
    public static bool AppendVector(devDept.Meshing.dense1D source, devDept.Meshing.dense1D target)
    {
        // Sizes and the source start are read before the target grows, so they reflect the state
        // on entry.
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        // Capacity is grown only when the combined size would not fit. Example: with 10 elements
        // held, a capacity of 12 and 5 to append, 15 exceeds 12, so the target reserves 10 +
        // max(5, 10) = 20.
        if (sourceCount + targetCount > target.capacity())
        {
            // The request is targetCount plus the larger of the two counts, so the capacity at
            // least doubles. This keeps repeated small appends from reallocating every time, and
            // one large append still fits in a single step.
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        // The &= keeps a failed reserve from being hidden by a successful resize. The copy below
        // runs only when both steps report success.
        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            // The write position is taken from begin() after resizing, because the reserve above
            // may have moved where the target's elements start.
            uint targetStart = target.begin() + targetCount;
            // The copy goes through insert at explicit positions starting at the old end, so
            // existing elements keep their places.
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    public static bool AppendVector(devDept.Meshing.dense1D_int source, devDept.Meshing.dense1D_int target)
    {
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        // Example: an empty target with capacity 0 and 3 elements to append reserves 0 + max(3, 0)
        // = 3, resizes to 3 and copies to begin() through begin() + 2.
        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        // &= on bool evaluates both sides, so resize runs even after a failed reserve. The target
        // may change size although false is returned.
        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            // begin() is read again after resizing, and the old size is added so that the copy
            // starts just past the existing elements.
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    public static bool AppendVector(devDept.Meshing.dense1D_uint source, devDept.Meshing.dense1D_uint target)
    {
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    /// <summary>
    /// Follows the same append steps as the other AppendVector overloads: it returns early when
    /// empty, grows the target only when needed, resizes and then copies after the old end.
    /// </summary>
    public static bool AppendVector(ResizableBuffer source, ResizableBuffer target)
    {
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    public static bool AppendVector(CandidateList source, CandidateList target)
    {
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    public static bool AppendVector(IndexBuffer source, IndexBuffer target)
    {
        uint sourceCount = source.size();
        uint targetCount = target.size();
        uint sourceStart = source.begin();
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    /// <summary>
    /// Same growth and append rule as AppendVector, with an array source read from index 0.
    /// </summary>
    public static bool AppendArray(uint[] source, devDept.Meshing.dense1D_uint target)
    {
        // source.Length gives the count, and reading starts at array index 0.
        uint sourceCount = (uint)source.Length;
        uint targetCount = target.size();
        uint sourceStart = 0U;
        bool ok = true;
        if (sourceCount == 0U)
        {
            return true;
        }

        if (sourceCount + targetCount > target.capacity())
        {
            ok = target.reserve(targetCount + System.Math.Max(sourceCount, targetCount), 1U);
        }

        ok &= target.resize(sourceCount + targetCount);
        if (ok)
        {
            // The write position is taken from begin() after the resize, as in AppendVector.
            uint targetStart = target.begin() + targetCount;
            copy_n(sourceStart, source, targetStart, target, sourceCount);
        }

        return ok;
    }

    /// <summary>
    /// Appends values[indices[k]] for each k, in index order, to the end of target. Duplicate
    /// indices append the same value more than once. An empty index list only resizes target to its
    /// current size.
    /// </summary>
    public static bool GatherAppend(devDept.Meshing.dense1D values, devDept.Meshing.dense1D_uint indices, devDept.Meshing.dense1D target)
    {
        // Example: values with begin() 0 holding (10, 20, 30), indices (2, 0, 2) and target (5)
        // end with target (5, 30, 10, 30) and return true.
        uint count = indices.size();
        uint oldSize = target.size();
        // Growth follows the same rule as AppendVector: the old size plus the larger of count and
        // the old size.
        if (oldSize + count > target.capacity())
        {
            // The result of reserve is not checked here. Only the resize result decides whether
            // anything is written and what is returned.
            target.reserve(oldSize + System.Math.Max(count, oldSize), 1U);
        }

        // Nothing is written when resize fails, and that failure is returned directly.
        bool resized = target.resize(oldSize + count);
        if (resized)
        {
            uint valuesStart = values.begin();
            uint targetPosition = target.begin() + oldSize;
            uint indexPosition = indices.begin();
            // Values are read through getAt and inserted one per index, so the output order
            // follows indices, not the order of values.
            for (uint step = 0U; step < count; step++)
            {
                // Each index is taken as relative to values.begin(), not as an absolute position.
                uint index = indices.getAt(indexPosition);
                target.insert(targetPosition, values.getAt(valuesStart + index));
                indexPosition++;
                targetPosition++;
            }
        }

        return resized;
    }

    /// <summary>
    /// Subtracts source from target element by element, in place, over the length of source.
    /// </summary>
    public static void SubtractFrom(double[] source, double[] target)
    {
        // Example: source (1, 2) and target (5, 5) give target (4, 3). Target must be at least as
        // long as source.
        SubtractRange((uint)0U, source, (uint)0U, target, (uint)source.Length);
    }

    /// <summary>
    /// Private kernel for SubtractFrom, using the same block-of-four and tail split as the public
    /// range helpers.
    /// </summary>
    private static void SubtractRange(uint sourceIndex, double[] source, uint targetIndex, double[] target, uint count)
    {
        if (count >= 4)
        {
            var blocks = count >> 2;
            count &= 3U;
            for (uint block = 0U; block < blocks; block += 1U)
            {
                double first = source[(int)sourceIndex];
                double second = source[(int)sourceIndex + 1];
                double third = source[(int)sourceIndex + 2];
                double fourth = source[(int)sourceIndex + 3];
                // The source values for the block are read first, then each target element is
                // updated as target minus source.
                target[(int)targetIndex] = target[(int)targetIndex] - first;
                target[(int)targetIndex + 1] = target[(int)targetIndex + 1] - second;
                target[(int)targetIndex + 2] = target[(int)targetIndex + 2] - third;
                target[(int)targetIndex + 3] = target[(int)targetIndex + 3] - fourth;
                sourceIndex += 4U;
                targetIndex += 4U;
            }
        }

        if (count == 1)
        {
            // A single leftover element reads source before it updates target.
            double single = source[(int)sourceIndex];
            target[(int)targetIndex] = target[(int)targetIndex] - single;
            return;
        }

        if (count == 2)
        {
            // The array SubtractPair overload subtracts, so the two-element tail keeps target -=
            // source.
            SubtractPair(sourceIndex, source, targetIndex, target);
            return;
        }

        if (count == 3)
        {
            // SubtractTriple2 subtracts three elements, reading source first.
            SubtractTriple2(sourceIndex, source, targetIndex, target);
        }
    }

    /// <summary>
    /// target[i] -= source[i] for two elements.
    /// </summary>
    public static void SubtractPair(uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Example: source (1, 2) and target (10, 10) give (9, 8).
        double first = source[(int)sourceIndex];
        double second = source[(int)sourceIndex + 1];
        target[(int)targetIndex] = target[(int)targetIndex] - first;
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] - second;
    }

    /// <summary>
    /// target[i] -= source[i] for three elements. The reads of source come before any write to
    /// target.
    /// </summary>
    public static void SubtractTriple2(uint sourceIndex, double[] source, uint targetIndex, double[] target)
    {
        // Example: source (1, 2, 3) and target (3, 3, 3) give (2, 1, 0).
        double first = source[(int)sourceIndex];
        double second = source[(int)sourceIndex + 1];
        double third = source[(int)sourceIndex + 2];
        target[(int)targetIndex] = target[(int)targetIndex] - first;
        target[(int)targetIndex + 1] = target[(int)targetIndex + 1] - second;
        target[(int)targetIndex + 2] = target[(int)targetIndex + 2] - third;
    }

    /// <summary>
    /// Dot product of two whole arrays, over the length of left.
    /// </summary>
    public static double DotAll(double[] left, double[] right)
    {
        // Example: (1, 2, 3) and (4, 5, 6) give 32 through the three-element tail, because no full
        // block runs.
        return DotRange((uint)0U, left, (uint)0U, right, (uint)left.Length);
    }

    /// <summary>
    /// Interpolates every element over the length of start. end and result must be at least that
    /// long.
    /// </summary>
    public static void Interpolate(double t, double[] start, double[] end, double[] result)
    {
        // All three offsets are 0, so result may be start itself. Every element then reads its
        // start value before it is overwritten.
        InterpolateRange(t, (uint)0U, start, (uint)0U, end, (uint)0U, result, (uint)start.Length);
    }

    public static void AddAll(double[] left, double[] right, double[] result)
    {
        // result[i] = left[i] + right[i] over left.Length. Because left is read before each write,
        // result may be left itself.
        AddRange((uint)0U, left, (uint)0U, right, (uint)0U, result, (uint)left.Length);
    }

    public static void ScaleSumAll(double factor, double[] left, double[] right, double[] result)
    {
        // Example: factor 0.5, left (0, 2) and right (2, 4) give (1, 3), the midpoint of the two
        // points.
        ScaleSumRange(factor, (uint)0U, left, (uint)0U, right, (uint)0U, result, (uint)left.Length);
    }

    /// <summary>
    /// The length is taken from left.
    /// </summary>
    public static double SquaredDistance(double[] left, devDept.Meshing.dense2D.segment_type right)
    {
        // Reads the segment through its indexer from position 0 for left.Length elements.
        return SquaredDistanceRange(left, right, (uint)left.Length);
    }

    public static double SquaredDistance(devDept.Meshing.dense2D.segment_type left, double[] right)
    {
        // The length is left.size(), and the array must hold at least that many elements.
        return SquaredDistanceRange(left, right, left.size());
    }

    public static double SquaredDistance(double[] left, double[] right)
    {
        // Array form. right must be at least as long as left.
        return SquaredDistanceRange(left, right, (uint)left.Length);
    }

    public static double SquaredDistance(devDept.Meshing.dense2D.segment_type left, devDept.Meshing.dense2D.segment_type right)
    {
        // Both segments are read from their own position 0, over left.size() elements.
        return SquaredDistanceRange(left, right, left.size());
    }

    public static double Distance(devDept.Meshing.dense2D.segment_type left, devDept.Meshing.dense2D.segment_type right)
    {
        // Square root of the segment squared distance, over the length of left.
        return System.Math.Sqrt(SquaredDistance(left, right));
    }

    public static double Distance(double[] left, double[] right)
    {
        // Example: (0, 0) and (3, 4) give sqrt(25) = 5.
        return System.Math.Sqrt(SquaredDistance(left, right));
    }

    public static double DifferenceDotAll(double[] left, double[] right, double[] direction)
    {
        // All three offsets are 0, and the length is left.Length.
        return DifferenceDotRange((uint)0U, left, (uint)0U, right, (uint)0, direction, (uint)left.Length);
    }

    /// <summary>
    /// The left components are read at leftIndex, the right ones at rightIndex.
    /// </summary>
    public static double Cross2D(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // Example: left (1, 0) and right (0, 1) give 1, and swapping them gives -1. The sign shows
        // the turn direction from left to right.
        double leftX = left[(int)leftIndex];
        double leftY = left[(int)leftIndex + 1];
        return leftX * right[(int)rightIndex + 1] - leftY * right[(int)rightIndex];
    }

    /// <summary>
    /// Squared length of the cross product, |a × b|², returned without a square root.
    /// </summary>
    public static double CrossNormSquared(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // The product is written to a fresh three-element array, so the inputs are never
        // overwritten.
        var cross = new double[3];
        // Any of the three CrossProduct overloads may be chosen by the operand types. This one
        // reads two arrays.
        CrossProduct(leftIndex, left, rightIndex, right, (uint)0U, cross);
        double crossX = cross[0];
        double crossY = cross[1];
        double crossZ = cross[2];
        // crossX, crossY and crossZ equal cross[0], cross[1] and cross[2], so each term is a
        // square. Example: (2, 0, 0) and (0, 3, 0) give cross (0, 0, 6) and 36.
        return cross[0] * crossX + cross[1] * crossY + cross[2] * crossZ;
    }

    public static double CrossNormSquared(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, double[] right)
    {
        var cross = new double[3];
        CrossProduct(leftIndex, left, rightIndex, right, (uint)0U, cross);
        double crossX = cross[0];
        double crossY = cross[1];
        double crossZ = cross[2];
        return cross[0] * crossX + cross[1] * crossY + cross[2] * crossZ;
    }

    public static double CrossNormSquared(uint leftIndex, devDept.Meshing.matrix_fixed left, uint rightIndex, devDept.Meshing.matrix_fixed right)
    {
        // The fixed-matrix operands are read through their flat indexer, and the product goes into
        // a local array.
        var cross = new double[3];
        CrossProduct(leftIndex, left, rightIndex, right, (uint)0U, cross);
        double crossX = cross[0];
        double crossY = cross[1];
        double crossZ = cross[2];
        return cross[0] * crossX + cross[1] * crossY + cross[2] * crossZ;
    }

    /// <summary>
    /// Square root of the squared cross-product length.
    /// </summary>
    public static double CrossNorm(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        // Example: (2, 0, 0) and (0, 3, 0) give sqrt(36) = 6, the area of the parallelogram they
        // span.
        return System.Math.Sqrt(CrossNormSquared(leftIndex, left, rightIndex, right));
    }

    /// <summary>
    /// The length of left selects the formula. Lengths other than 2 and 3 return 0.0.
    /// </summary>
    public static double CrossScalar(double[] left, double[] right)
    {
        // Only left's length is checked, and both arrays are read from offset 0. Length 2 gives a
        // signed value, while length 3 gives a squared magnitude, so the two results are on
        // different scales.
        double result = 0.0;
        if (left.Length == 2)
        {
            result = Cross2D((uint)0U, left, (uint)0U, right);
        }
        else if (left.Length == 3)
        {
            // Example: (1, 0, 0) and (0, 1, 0) give 1, the squared length of (0, 0, 1).
            result = CrossNormSquared((uint)0U, left, (uint)0U, right);
        }

        return result;
    }

    /// <summary>
    /// Lengths other than 2 and 3 return 0.0. For length 2 the absolute value is taken, so the
    /// result never has a sign.
    /// </summary>
    public static double AbsoluteCross(uint leftIndex, double[] left, uint rightIndex, double[] right)
    {
        double result = 0.0;
        if (left.Length == 2)
        {
            // The length-2 branch reads elements 0 and 1 of both arrays directly, so leftIndex and
            // rightIndex have no effect there.
            double rightY = right[1];
            double rightX = right[0];
            result = left[0] * rightY - left[1] * rightX;
            result = System.Math.Abs(result);
        }
        else if (left.Length == 3)
        {
            // For length 3 the offsets are used, and the result is the unsquared cross-product
            // length.
            result = CrossNorm(leftIndex, left, rightIndex, right);
        }

        return result;
    }

    /// <summary>
    /// Expands the 3×3 determinant along the first row, which equals first · (second × third).
    /// Example: the unit vectors x, y and z give 1, and swapping any two gives -1.
    /// </summary>
    public static double TripleProduct(uint firstIndex, double[] first, uint secondIndex, double[] second, uint thirdIndex, double[] third)
    {
        // Example: (2, 0, 0), (0, 3, 0) and (0, 0, 4) give 2 * (3 * 4 - 0) - 0 + 0 = 24, the
        // volume of the box they span.
        return first[(int)firstIndex] * (second[(int)secondIndex + 1] * third[(int)thirdIndex + 2] - second[(int)secondIndex + 2] * third[(int)thirdIndex + 1]) - first[(int)firstIndex + 1] * (second[(int)secondIndex] * third[(int)thirdIndex + 2] - second[(int)secondIndex + 2] * third[(int)thirdIndex]) + first[(int)firstIndex + 2] * (second[(int)secondIndex] * third[(int)thirdIndex + 1] - second[(int)secondIndex + 1] * third[(int)thirdIndex]);
    }
}

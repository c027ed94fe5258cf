// Own code written for the missing type CapacityTracker: a set of marked indices (nodes or
// elements) with O(1) clearing. Each index keeps the stamp of the pass that last marked it, so
// Reset only starts a new pass; the tracker grows with the mesh (Extend) and reserves room with it.
using System;

namespace devDept.Meshing
{
    public sealed class CapacityTracker
    {
        private uint[] stamps = new uint[0];
        private uint count;
        private uint pass = 1;

        /// <summary>Number of indices covered.</summary>
        public uint Size()
        {
            return count;
        }

        /// <summary>Makes room for n indices; false when the memory cannot be had.</summary>
        public bool Reserve(uint n)
        {
            if (n <= stamps.Length)
            {
                return true;
            }
            try
            {
                Array.Resize(ref stamps, (int)Math.Max(n, 2L * stamps.Length));
            }
            catch (OutOfMemoryException)
            {
                return false;
            }
            return true;
        }

        /// <summary>Covers n more indices, all unmarked.</summary>
        public void Extend(uint n)
        {
            Reserve(count + n);
            for (uint k = count; k < count + n; k++)
            {
                stamps[k] = 0;
            }
            count += n;
        }

        public void Clear()
        {
            stamps = new uint[0];
            count = 0;
            pass = 1;
        }

        /// <summary>Unmarks every index by starting a new pass.</summary>
        public void Reset()
        {
            pass++;
            if (pass == uint.MaxValue)
            {
                Array.Clear(stamps, 0, stamps.Length);
                pass = 1;
            }
        }

        public void Mark(uint index)
        {
            if (index >= count)
            {
                Extend(index + 1 - count);
            }
            stamps[index] = pass;
        }

        public void Unmark(uint index)
        {
            if (index < count)
            {
                stamps[index] = 0;
            }
        }

        public bool IsMarked(uint index)
        {
            return index < count && stamps[index] == pass;
        }

        public void MarkRange(uint first, uint last, dense1D_uint values)
        {
            for (uint k = first; k < last; k++)
            {
                Mark(values.getAt(k));
            }
        }

        /// <summary>Marks each value of the range shifted by offset.</summary>
        public void MarkRange(uint first, uint last, uint offset, dense1D_uint values)
        {
            for (uint k = first; k < last; k++)
            {
                Mark(values.getAt(k) + offset);
            }
        }

        public void MarkRange(uint first, uint last, uint[] values)
        {
            for (uint k = first; k < last; k++)
            {
                Mark(values[k]);
            }
        }
    }
}

// Own code written for the missing type IndexHashTable: a multimap from the 64-bit hash of a face's
// nodes to the packed indices (row * faces + face) of the faces that have it. CavityBuffer fills
// it, and the face pairing of CavityOps reads it bucket by bucket.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal sealed class IndexHashTable
    {
        internal sealed class Entry
        {
            public ulong Hash;
            public uint Index;

            public Entry(ulong hash, uint index)
            {
                Hash = hash;
                Index = index;
            }
        }

        private readonly Dictionary<ulong, List<uint>> buckets;
        private uint count;

        public IndexHashTable(uint capacity)
        {
            buckets = new Dictionary<ulong, List<uint>>((int)Math.Min(capacity, 1u << 20));
        }

        /// <summary>The value that marks "no index".</summary>
        public static uint Sentinel()
        {
            return uint.MaxValue;
        }

        public bool Reserve(uint capacity)
        {
            return true;
        }

        public uint Count()
        {
            return count;
        }

        public void Clear()
        {
            buckets.Clear();
            count = 0u;
        }

        public void Insert(ulong hash, uint index)
        {
            if (!buckets.TryGetValue(hash, out List<uint> list))
            {
                list = new List<uint>();
                buckets.Add(hash, list);
            }
            list.Add(index);
            count++;
        }

        /// <summary>The first and last entry stored under the given hash, or nulls.</summary>
        public Tuple<Entry, Entry> EqualRange(uint hash)
        {
            if (!buckets.TryGetValue(hash, out List<uint> list) || list.Count == 0)
            {
                return new Tuple<Entry, Entry>(null, null);
            }
            return new Tuple<Entry, Entry>(new Entry(hash, list[0]), new Entry(hash, list[list.Count - 1]));
        }

        /// <summary>The indices stored under each hash, in insertion order.</summary>
        public IEnumerable<List<uint>> Buckets()
        {
            return buckets.Values;
        }
    }
}

// Own code written for the missing helper MeshChecks: the input checks of the meshing calls
// (row counts and index ranges of connectivity matrices), the renumbering of index lists, and the
// matching of boundary faces to the volume elements that hold them.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal static class MeshChecks
    {
        /// <summary>
        /// True when the matrix is empty, or has the row count of the element type (for the mixed
        /// types, that of one of its members) and every entry is a node below nodeCount.
        /// </summary>
        public static bool CheckConnectivity(dense2D_uint elements, ElementFlags type, uint nodeCount)
        {
            if (elements.empty())
            {
                return true;
            }
            uint rows = elements.rows();
            bool rowsOk;
            switch (type)
            {
                case ElementFlags.CM2_FACE_MIX:
                    rowsOk = rows == 3u || rows == 4u;
                    break;
                case ElementFlags.CM2_SOLID_MIX:
                    rowsOk = rows >= 4u && rows <= 8u;
                    break;
                default:
                    rowsOk = rows == ElementShapes.NodeCount((uint)type);
                    break;
            }
            return rowsOk && AllBelow(elements, nodeCount, false);
        }

        /// <summary>True when every entry is below count or unset (uint.MaxValue).</summary>
        public static bool AreIndicesInRange(dense1D_uint indices, uint count)
        {
            return AllBelow(indices, count, true);
        }

        public static bool AreIndicesInRange(dense2D_uint indices, uint count)
        {
            return AllBelow(indices, count, true);
        }

        /// <summary>The largest entry, 0 for an empty matrix.</summary>
        public static uint MaxIndex(dense2D_uint elements)
        {
            uint max = 0u;
            for (uint k = 0; k < elements.size(); k++)
            {
                max = Math.Max(max, elements.getAt(k));
            }
            return max;
        }

        /// <summary>True when the entries never decrease.</summary>
        public static bool IsSorted(dense1D_uint values)
        {
            for (uint k = 1; k < values.size(); k++)
            {
                if (values.getAt(k) < values.getAt(k - 1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Replaces every entry v by map[v]; unset entries and those past the map stay.</summary>
        public static void Renumber(dense1D_uint values, dense1D_uint map)
        {
            for (uint k = 0; k < values.size(); k++)
            {
                uint v = values.getAt(k);
                if (v < map.size())
                {
                    values.insert(k, map.getAt(v));
                }
            }
        }

        /// <summary>Sizes table to hold one unset entry per node that elements refers to.</summary>
        public static void PrepareNodeTable(dense2D_uint elements, dense1D_uint table)
        {
            table.clear();
            if (!elements.empty())
            {
                table.resize(MaxIndex(elements) + 1u, uint.MaxValue);
            }
        }

        /// <summary>Puts the values in a random order drawn from random.</summary>
        public static void Shuffle(dense1D_uint values, ConvergenceTracker random)
        {
            for (uint k = values.size(); k > 1u; k--)
            {
                uint j = random.NextBounded(k);
                uint v = values.getAt(k - 1u);
                values.insert(k - 1u, values.getAt(j));
                values.insert(j, v);
            }
        }

        /// <summary>Running sums of source[first..last) written to target from position on.</summary>
        public static void PartialSum(uint first, uint last, dense1D_uint source, uint position, dense1D_uint target)
        {
            uint sum = 0u;
            for (uint k = first; k < last; k++, position++)
            {
                sum += source.getAt(k);
                target.insert(position, sum);
            }
        }

        /// <summary>
        /// Lists the faces of a tetrahedral mesh that have no neighbour, each as element * 4 +
        /// local face, from the neighbour matrix.
        /// </summary>
        public static void SortFaces(dense2D_uint neighbors, dense1D_uint faces)
        {
            faces.clear();
            uint rows = neighbors.rows();
            for (uint element = 0; element < neighbors.cols(); element++)
            {
                for (uint face = 0; face < rows; face++)
                {
                    if (neighbors.functorMethod(face, element) == uint.MaxValue)
                    {
                        faces.push_back(element * rows + face);
                    }
                }
            }
        }

        /// <summary>
        /// For each face of boundary, the element of the volume mesh that has it as a face without
        /// neighbour (uint.MaxValue when none); count is the number of faces that were matched.
        /// </summary>
        public static void GetBoundaryElements(dense2D_uint boundary, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint faces, ElementFlags type, dense1D_uint owners, ref uint count)
        {
            var byNodes = new Dictionary<string, uint>();
            uint rows = neighbors.rows();
            uint[] local = new uint[3];
            for (uint k = 0; k < faces.size(); k++)
            {
                uint code = faces.getAt(k);
                uint element = code / rows;
                TetraNodeSet.CollectFaceNodesFrom1D(code % rows, elements.data_col(element), elements, 0u, local);
                byNodes[Key(local[0], local[1], local[2])] = element;
            }
            owners.clear();
            count = 0u;
            for (uint j = 0; j < boundary.cols(); j++)
            {
                uint column = boundary.data_col(j);
                string key = Key(boundary.getAt(column), boundary.getAt(column + 1u), boundary.getAt(column + 2u));
                uint owner;
                if (!byNodes.TryGetValue(key, out owner))
                {
                    owner = uint.MaxValue;
                }
                else
                {
                    count++;
                }
                owners.push_back(owner);
            }
        }

        private static string Key(uint a, uint b, uint c)
        {
            uint[] n = { a, b, c };
            Array.Sort(n);
            return n[0] + "," + n[1] + "," + n[2];
        }

        private static bool AllBelow(dense1D_uint values, uint count, bool allowUnset)
        {
            for (uint k = 0; k < values.size(); k++)
            {
                uint v = values.getAt(k);
                if (v >= count && !(allowUnset && v == uint.MaxValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

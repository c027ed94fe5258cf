// Own code written for the missing table of the ways to triangulate the ring of nodes around an
// edge (the shell that BoundLimits re-splits). A ring of n nodes, numbered 0..n-1 in ring order,
// has Catalan(n-2) triangulations of n-2 triangles and n-3 inner edges each; they are listed here
// in a fixed order, every triangle (i, k, j) with i < k < j.
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal static class ShellTriangulations
    {
        public enum FaceSize
        {
            ELFE_NBR_NODES = 3
        }

        private static readonly Dictionary<uint, List<List<int[]>>> cache = new Dictionary<uint, List<List<int[]>>>();

        /// <summary>Number of triangulations of a ring of n nodes (0 below 3 nodes).</summary>
        public static uint CountTriangulations(uint n)
        {
            return n < 3u ? 0u : (uint)All(n).Count;
        }

        public static uint TriangleCount(uint n)
        {
            return n < 3u ? 0u : n - 2u;
        }

        public static uint NodeCount(uint n)
        {
            return n;
        }

        public static uint InnerEdgeCount(uint n)
        {
            return n < 3u ? 0u : n - 3u;
        }

        /// <summary>
        /// Writes triangulation index of a ring of n nodes: its triangles, three local nodes each,
        /// into faces from faceStart on, and its inner edges, two local nodes each, into edges from
        /// edgeStart on. inner counts the triangles with no side on the ring, outer the others.
        /// False when there is no such triangulation.
        /// </summary>
        public static bool GetTriangulation(uint n, uint index, ref int[] faces, ref int faceStart, ref int[] edges, ref int edgeStart, ref uint inner, ref uint outer, ref uint edgeCount)
        {
            inner = outer = edgeCount = 0u;
            if (n < 3u || index >= CountTriangulations(n))
            {
                return false;
            }
            int f = faceStart, e = edgeStart;
            foreach (int[] t in All(n)[(int)index])
            {
                faces[f++] = t[0];
                faces[f++] = t[1];
                faces[f++] = t[2];
                int sides = 0;
                sides += IsRingSide(t[0], t[1], n) ? 1 : 0;
                sides += IsRingSide(t[1], t[2], n) ? 1 : 0;
                sides += IsRingSide(t[0], t[2], n) ? 1 : 0;
                if (sides == 0) inner++; else outer++;
                // Every inner edge is the long side (i, j) of exactly one triangle, the one whose
                // apex lies between i and j; the other sides of a triangle are the long sides of
                // the triangles beyond them.
                if (!IsRingSide(t[0], t[2], n))
                {
                    edges[e++] = t[0];
                    edges[e++] = t[2];
                    edgeCount++;
                }
            }
            return true;
        }

        private static bool IsRingSide(int a, int b, uint n)
        {
            int d = System.Math.Abs(a - b);
            return d == 1 || d == (int)n - 1;
        }

        private static List<List<int[]>> All(uint n)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(n, out List<List<int[]>> list))
                {
                    list = Triangulate(0, (int)n - 1);
                    cache[n] = list;
                }
                return list;
            }
        }

        private static List<List<int[]>> Triangulate(int i, int j)
        {
            var result = new List<List<int[]>>();
            if (j - i < 2)
            {
                result.Add(new List<int[]>());
                return result;
            }
            for (int k = i + 1; k < j; k++)
            {
                foreach (List<int[]> left in Triangulate(i, k))
                {
                    foreach (List<int[]> right in Triangulate(k, j))
                    {
                        var one = new List<int[]> { new[] { i, k, j } };
                        one.AddRange(left);
                        one.AddRange(right);
                        result.Add(one);
                    }
                }
            }
            return result;
        }
    }
}

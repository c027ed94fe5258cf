// Own code written for the missing helper CavityOps: the topological kernels of the mesher. Element
// boundary k is the face (edge, node) opposite local node k, as in TetraNodeSet's face table, and
// neighbour row k of an element holds the element across that boundary (uint.MaxValue for none).
// It builds neighbour matrices, walks a point to the element that holds it, gathers the ball of
// elements around a node and the shell around an edge, pairs matching faces of a cavity, finds
// duplicate elements and merges points closer than a radius.
using System;
using System.Collections.Generic;

namespace devDept.Meshing
{
    internal static class CavityOps
    {
        private const uint None = uint.MaxValue;

        // ----- neighbours and boundaries -----

        /// <summary>
        /// Builds the neighbour matrix (one row per boundary) of a connectivity matrix of the given
        /// element code (ElementFlags). The mode argument of the callers does not change the result.
        /// Returns 0, -2 for an unknown element code, -199 when memory is short.
        /// </summary>
        public static int BuildNeighbors(dense2D_uint elements, dense2D_uint neighbors, int mode, uint code)
        {
            uint nodes = ElementShapes.NodeCount(code);
            uint boundaries = ElementShapes.BoundaryCount(code);
            if (nodes == 0u || (code != (uint)ElementFlags.CM2_EDGE2 && code != (uint)ElementFlags.CM2_FACET3 && code != (uint)ElementFlags.CM2_TETRA4))
            {
                return -2;
            }
            uint count = elements.cols();
            if (!neighbors.resize(boundaries, count, None))
            {
                return -199;
            }
            var open = new Dictionary<string, uint>();
            for (uint element = 0; element < count; element++)
            {
                uint column = elements.data_col(element);
                for (uint k = 0; k < boundaries; k++)
                {
                    string key = BoundaryKey(elements, column, nodes, k);
                    if (open.TryGetValue(key, out uint other))
                    {
                        open.Remove(key);
                        neighbors.insertAt(k, element, other / boundaries);
                        neighbors.insertAt(other % boundaries, other / boundaries, element);
                    }
                    else
                    {
                        open[key] = element * boundaries + k;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Collects into boundary the boundaries (node lists, one column each) of the elements
        /// that have no neighbour there. Returns 0, or -199 when memory is short.
        /// </summary>
        public static int CollectBoundary(dense2D_uint elements, dense2D_uint neighbors, dense2D_uint boundary, ElementNode type)
        {
            uint nodes = elements.rows();
            uint boundaries = neighbors.rows();
            boundary.clear();
            uint[] column = new uint[nodes - 1u];
            for (uint element = 0; element < elements.cols(); element++)
            {
                for (uint k = 0; k < boundaries; k++)
                {
                    if (neighbors.functorMethod(k, element) != None)
                    {
                        continue;
                    }
                    uint n = 0;
                    for (uint j = 0; j < nodes; j++)
                    {
                        if (j != k)
                        {
                            column[n++] = elements.functorMethod(j, element);
                        }
                    }
                    if (boundary.empty())
                    {
                        boundary.resize(nodes - 1u, 0u);
                    }
                    if (!boundary.__push_back(column, 1u))
                    {
                        return -199;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Collects into duplicates the faces of every element that repeats the node set (and,
        /// when colors are given, the colour) of an earlier one.
        /// </summary>
        public static void FindDuplicates(dense2D_uint elements, dense2D_uint neighbors, dense1D_int colors, bool strict, dense2D_uint duplicates, ElementNode scratch)
        {
            duplicates.clear();
            var seen = new HashSet<string>();
            uint nodes = elements.rows();
            for (uint element = 0; element < elements.cols(); element++)
            {
                uint column = elements.data_col(element);
                uint[] sorted = new uint[nodes];
                for (uint j = 0; j < nodes; j++)
                {
                    sorted[j] = elements.getAt(column + j);
                }
                Array.Sort(sorted);
                string key = string.Join(",", sorted) + (colors != null && element < colors.size() ? "|" + colors.getAt(element) : "");
                if (seen.Add(key) || nodes != 4u)
                {
                    continue;
                }
                uint[] face = new uint[3];
                duplicates.resize(3u, duplicates.cols());
                for (uint k = 0; k < 4u; k++)
                {
                    TetraNodeSet.CollectFaceNodesFrom1D(k, column, elements, 0u, face);
                    duplicates.__push_back(face, 1u);
                }
            }
        }

        public static void FindDuplicates(dense2D_uint elements, dense2D_uint neighbors, dense2D_uint duplicates, ElementNode scratch)
        {
            FindDuplicates(elements, neighbors, null, false, duplicates, scratch);
        }

        private static string BoundaryKey(dense2D_uint elements, uint column, uint nodes, uint k)
        {
            uint[] key = new uint[nodes - 1u];
            uint n = 0;
            for (uint j = 0; j < nodes; j++)
            {
                if (j != k)
                {
                    key[n++] = elements.getAt(column + j);
                }
            }
            Array.Sort(key);
            return string.Join(",", key);
        }

        // ----- point location -----

        /// <summary>
        /// -1 when the point lies in the tetrahedron whose nodes start at offset (its barycentric
        /// coordinates all above -tolerance), 1 otherwise.
        /// </summary>
        public static int ClassifyPoint(dense2D points, double[] point, uint offset, dense2D_uint elements, double tolerance, TetraNodeSet scratch, uint mode)
        {
            double[] weights = new double[4];
            if (!Barycentric(points, offset, elements, point, weights))
            {
                return 1;
            }
            foreach (double w in weights)
            {
                if (w < -tolerance)
                {
                    return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks from element towards the point, each time through the face whose barycentric
        /// coordinate is lowest (ties and restarts broken at random through control). Returns 1
        /// with element set to the element that holds the point, 0 when the walk leaves the mesh
        /// or does not end.
        /// </summary>
        public static int LocatePoint(dense2D points, dense2D_uint elements, dense2D_uint neighbors, double[] point, ref uint element, double tolerance, TetraNodeSet scratch, IterationControl control)
        {
            double[] weights = new double[4];
            uint limit = 2u * elements.cols() + 16u;
            for (uint step = 0; step < limit && element != None && element < elements.cols(); step++)
            {
                if (!Barycentric(points, elements.data_col(element), elements, point, weights))
                {
                    return 0;
                }
                uint start = control.NextFace();
                uint worst = None;
                double lowest = -tolerance;
                for (uint j = 0; j < 4u; j++)
                {
                    uint k = (start + j) % 4u;
                    if (weights[k] < lowest)
                    {
                        lowest = weights[k];
                        worst = k;
                    }
                }
                if (worst == None)
                {
                    return 1;
                }
                element = neighbors.functorMethod(worst, element);
            }
            return 0;
        }

        private static bool Barycentric(dense2D points, uint offset, dense2D_uint elements, double[] point, double[] weights)
        {
            double[][] p = new double[4][];
            for (uint k = 0; k < 4u; k++)
            {
                uint column = points.data_col(elements.getAt(offset + k));
                p[k] = new[] { points.getAt(column), points.getAt(column + 1u), points.getAt(column + 2u) };
            }
            double total = Det(p[0], p[1], p[2], p[3]);
            if (total == 0.0)
            {
                return false;
            }
            weights[0] = Det(point, p[1], p[2], p[3]) / total;
            weights[1] = Det(p[0], point, p[2], p[3]) / total;
            weights[2] = Det(p[0], p[1], point, p[3]) / total;
            weights[3] = 1.0 - weights[0] - weights[1] - weights[2];
            return true;
        }

        private static double Det(double[] a, double[] b, double[] c, double[] d)
        {
            double ax = a[0] - d[0], ay = a[1] - d[1], az = a[2] - d[2];
            double bx = b[0] - d[0], by = b[1] - d[1], bz = b[2] - d[2];
            double cx = c[0] - d[0], cy = c[1] - d[1], cz = c[2] - d[2];
            return ax * (by * cz - bz * cy) - ay * (bx * cz - bz * cx) + az * (bx * cy - by * cx);
        }

        // ----- balls and shells -----

        /// <summary>
        /// Appends to ball the elements around node, found from start through the faces that hold
        /// the node; closed tells whether every such face has a neighbour.
        /// </summary>
        public static void CollectBall(uint node, uint start, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint ball, ref bool closed, dense1D_uint stack, CapacityTracker marks)
        {
            marks.Reset();
            CollectBall(node, start, elements, neighbors, ball, ref closed, stack, marks.IsMarked, marks.Mark);
        }

        public static void CollectVertexElements(uint node, uint start, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint ball, ref bool closed, dense1D_uint stack, ConnectivityState state)
        {
            state.ClearAll();
            CollectBall(node, start, elements, neighbors, ball, ref closed, stack, state.ContainsIndex, state.MarkVisited);
        }

        private static void CollectBall(uint node, uint start, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint ball, ref bool closed, dense1D_uint stack, Func<uint, bool> seen, Action<uint> mark)
        {
            closed = true;
            stack.clear();
            if (start == None || start >= elements.cols())
            {
                closed = false;
                return;
            }
            uint rows = elements.rows();
            stack.push_back(start);
            mark(start);
            while (!stack.empty())
            {
                uint element = stack.back();
                stack.pop_back();
                ball.push_back(element);
                for (uint k = 0; k < rows; k++)
                {
                    // The boundary opposite local node k holds the node unless the node is node k.
                    if (elements.functorMethod(k, element) == node)
                    {
                        continue;
                    }
                    uint next = neighbors.functorMethod(k, element);
                    if (next == None)
                    {
                        closed = false;
                    }
                    else if (!seen(next))
                    {
                        mark(next);
                        stack.push_back(next);
                    }
                }
            }
        }

        /// <summary>
        /// Sets ancestor to an element that holds both nodes of the edge, searched in the ball of
        /// first around the given start element, or to uint.MaxValue when there is none.
        /// </summary>
        public static void FindEdgeElement(uint first, uint second, ref uint ancestor, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint stack, CapacityTracker marks, TetraNodeSet scratch)
        {
            var ball = new dense1D_uint();
            bool closed = false;
            CollectBall(first, ancestor, elements, neighbors, ball, ref closed, stack, marks);
            ancestor = None;
            for (uint k = 0; k < ball.size(); k++)
            {
                uint element = ball.getAt(k);
                if (Holds(elements, element, second))
                {
                    ancestor = element;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends to shell the elements around the edge (first, second) and to ring the nodes
        /// around it, in the turning order for which (ring[i], ring[i+1], second, first) has the
        /// orientation of the mesh's elements. closed tells whether the shell goes all the way round.
        /// </summary>
        public static void CollectShell(uint first, uint second, uint start, dense2D_uint elements, dense2D_uint neighbors, dense1D_uint shell, dense1D_uint ring, ref bool closed, dense1D_uint stack, CapacityTracker marks, TetraNodeSet scratch)
        {
            closed = false;
            uint element = start;
            if (element != None && !Holds(elements, element, second))
            {
                FindEdgeElement(first, second, ref element, elements, neighbors, stack, marks, scratch);
            }
            if (element == None || !Holds(elements, element, first))
            {
                return;
            }
            var forward = new List<uint>();
            var nodes = new List<uint>();
            uint e = element;
            uint x, y;
            Others(elements, e, first, second, out x, out y);
            // Walk forwards: leave each element through the face opposite its previous ring node.
            nodes.Add(x);
            while (true)
            {
                forward.Add(e);
                nodes.Add(y);
                uint next = neighbors.functorMethod(LocalIndex(elements, e, x), e);
                if (next == None)
                {
                    break;
                }
                if (next == element)
                {
                    closed = true;
                    nodes.RemoveAt(nodes.Count - 1);
                    break;
                }
                if (forward.Count > elements.cols())
                {
                    return;
                }
                uint a, b;
                Others(elements, next, first, second, out a, out b);
                x = y;
                y = a == x ? b : a;
                e = next;
            }
            var backward = new List<uint>();
            var before = new List<uint>();
            if (!closed)
            {
                // Walk backwards from the start, through the face opposite its first forward node.
                Others(elements, element, first, second, out x, out y);
                e = element;
                uint prev = y, cur = x;
                while (true)
                {
                    uint next = neighbors.functorMethod(LocalIndex(elements, e, prev), e);
                    if (next == None || backward.Count > elements.cols())
                    {
                        break;
                    }
                    uint a, b;
                    Others(elements, next, first, second, out a, out b);
                    uint other = a == cur ? b : a;
                    backward.Add(next);
                    before.Add(other);
                    prev = cur;
                    cur = other;
                    e = next;
                }
                backward.Reverse();
                before.Reverse();
            }
            var order = new List<uint>(backward);
            order.AddRange(forward);
            var around = new List<uint>(before);
            around.AddRange(nodes);
            if (around.Count >= 2 && !IsEven(elements, order[0], around[0], around[1], second, first))
            {
                order.Reverse();
                around.Reverse();
            }
            foreach (uint s in order)
            {
                shell.push_back(s);
            }
            foreach (uint r in around)
            {
                ring.push_back(r);
            }
        }

        private static bool Holds(dense2D_uint elements, uint element, uint node)
        {
            for (uint k = 0; k < elements.rows(); k++)
            {
                if (elements.functorMethod(k, element) == node)
                {
                    return true;
                }
            }
            return false;
        }

        private static uint LocalIndex(dense2D_uint elements, uint element, uint node)
        {
            for (uint k = 0; k < elements.rows(); k++)
            {
                if (elements.functorMethod(k, element) == node)
                {
                    return k;
                }
            }
            return None;
        }

        /// <summary>The two nodes of a tetrahedron other than first and second, in node order.</summary>
        private static void Others(dense2D_uint elements, uint element, uint first, uint second, out uint x, out uint y)
        {
            x = y = None;
            for (uint k = 0; k < 4u; k++)
            {
                uint n = elements.functorMethod(k, element);
                if (n == first || n == second)
                {
                    continue;
                }
                if (x == None) x = n; else y = n;
            }
        }

        /// <summary>True when (a, b, c, d) is an even permutation of the element's nodes.</summary>
        private static bool IsEven(dense2D_uint elements, uint element, uint a, uint b, uint c, uint d)
        {
            uint[] want = { a, b, c, d };
            int[] perm = new int[4];
            for (int k = 0; k < 4; k++)
            {
                perm[k] = (int)LocalIndex(elements, element, want[k]);
                if (perm[k] < 0 || perm[k] > 3)
                {
                    return true;
                }
            }
            int inversions = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    if (perm[i] > perm[j]) inversions++;
                }
            }
            return inversions % 2 == 0;
        }

        // ----- face pairing -----

        /// <summary>
        /// Pairs the faces stored in the buffer's table: two faces with the same nodes in opposite
        /// order are a pair, a face with no partner is handed to the cursor. False when more than
        /// multiplicity faces share the same nodes.
        /// </summary>
        public static bool PairFaces(CavityBuffer buffer, PairList pairs, IndexCursor open, int multiplicity)
        {
            return PairFaces(buffer, pairs, multiplicity, (a, b) => true, open.Open);
        }

        public static bool PairFaces(CavityBuffer buffer, CavityCursor cursor, PairList pairs, int multiplicity)
        {
            return PairFaces(buffer, pairs, multiplicity, cursor.Pair, index => true);
        }

        private static bool PairFaces(CavityBuffer buffer, PairList pairs, int multiplicity, Func<uint, uint, bool> pair, Func<uint, bool> open)
        {
            pairs.Clear();
            foreach (List<uint> bucket in buffer.frontier.Buckets())
            {
                var left = new List<uint>(bucket);
                while (left.Count > 0)
                {
                    uint a = left[0];
                    left.RemoveAt(0);
                    buffer.InsertRow(a);
                    int same = 1;
                    int match = -1;
                    for (int j = 0; j < left.Count; j++)
                    {
                        int compare = buffer.CountMatches(left[j]);
                        if (compare != 0)
                        {
                            same++;
                            if (match < 0 && compare == -1)
                            {
                                match = j;
                            }
                        }
                    }
                    if (same > multiplicity)
                    {
                        return false;
                    }
                    if (match >= 0)
                    {
                        uint b = left[match];
                        left.RemoveAt(match);
                        pairs.Add(new Tuple<uint, uint>(a, b));
                        if (!pair(a, b))
                        {
                            return false;
                        }
                    }
                    else if (!open(a))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // ----- merging close points -----

        /// <summary>
        /// Maps every source point to the first target point (in target order) that lies within
        /// radius of it and has not been merged itself; mapping starts as the identity. Returns the
        /// number of points merged.
        /// </summary>
        public static int MergeClosePoints(dense2D points, dense1D_uint sources, dense1D_uint targets, dense1D_uint mapping, double radius, CubeSearch tracker, ConvergenceTracker random, double[] buffer)
        {
            uint count = points.cols();
            uint dim = (uint)buffer.Length;
            if (mapping.size() != count)
            {
                mapping.clear();
                mapping.resize(count);
                ArrayAlgorithms.FillSequentialRange(mapping, 0u, count);
            }
            int merged = 0;
            double radius2 = radius * radius;
            for (uint i = 0; i < sources.size(); i++)
            {
                uint s = sources.getAt(i);
                if (s >= count || mapping.getAt(s) != s)
                {
                    continue;
                }
                for (uint j = 0; j < targets.size(); j++)
                {
                    uint t = targets.getAt(j);
                    if (t >= count || t == s || mapping.getAt(t) != t)
                    {
                        continue;
                    }
                    double d2 = 0.0;
                    for (uint k = 0; k < dim; k++)
                    {
                        double d = points.getAt(points.data_col(s) + k) - points.getAt(points.data_col(t) + k);
                        d2 += d * d;
                    }
                    if (d2 <= radius2)
                    {
                        mapping.insert(s, t);
                        merged++;
                        break;
                    }
                }
            }
            return merged;
        }
    }
}

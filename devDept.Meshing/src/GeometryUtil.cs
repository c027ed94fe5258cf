/*
 * Walks column-major index and coordinate matrices and feeds their entries into filters, sets,
 * vectors, bounds and sums. Many methods step through the columns the same way: offset starts at
 * data(), each column reads only its first count entries, and offset then advances by the leading
 * dimension ld(). count comes from TetraNodeSet, Triangle or EdgeKey. Methods that take a columns
 * list resolve each listed column with data_col and skip slots equal to uint.MaxValue. The
 * Accumulate methods take a running position and return it advanced. The class has no fields, so
 * nothing is kept between calls.
 */
using devDept.Meshing;
using System;

internal static class GeometryUtil
    {
        /// <summary>
        /// Writes the index array of each edge from edges[first] through edges[last - 1] into
        /// state, in list order; first must not exceed last, because the loop stops only when the
        /// two are equal.
        /// </summary>
        public static void WriteEachNodeBytes(int first, int last, System.Collections.Generic.List<EdgeKey> edges, MeshUtils.SelectionState state)
        {
            for (; first != last; first++)
            {
                ConnectivityBuilder.WriteIndicesToArray(0, (uint)edges[first].GetIndices().Length, edges[first].GetIndices(), state);
            }
        }

        /// <summary>
        /// Marks the leading entries of every column as visited; the number read per column is
        /// TetraNodeSet.BoundaryCountFor of that column's start offset, and entries past it are
        /// ignored.
        /// </summary>
        public static void VisitColumnEntries(devDept.Meshing.dense2D_uint matrix, VisitedSet visited, TetraNodeSet nodes)
        {
            uint offset = 0, entry = 0, counter = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            counter = 0;
            // counter counts columns while offset holds the flat start of the current column; both
            // advance together, so offset always equals data() + counter * ld().
            while (counter < columnCount)
            {
                var count = TetraNodeSet.BoundaryCountFor(offset);

                entry = offset;
                for (; entry < offset + count; entry++)
                {
                    var value = matrix.getAt(entry);
                    visited.MarkVisited(value);
                }

                counter++;
                // Columns are ld() apart in storage: with ld 6, the third column starts at data()
                // + 12.
                offset += stride;
            }
        }

        /// <summary>
        /// Uses the same column walk as VisitColumnEntries, but the per-column count comes from
        /// triangle.CountBoundariesAt. filter.Add is called once for each value read, including
        /// values repeated across columns.
        /// </summary>
        public static void ApplyColumnVisitorPi(devDept.Meshing.dense2D_uint matrix, MeshUtils.UniqueIndexFilter filter, Triangle triangle)
        {
            uint offset = 0, entry = 0, counter = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            if (!matrix.empty())
            {
                var rowCount = matrix.rows();
                triangle.GetBoundaryCount();
            }

            counter = 0;
            while (counter < columnCount)
            {
                var count = triangle.CountBoundariesAt(offset);

                entry = offset;
                for (; entry < offset + count; entry++)
                {
                    var value = matrix.getAt(entry);
                    filter.Add(value);
                }

                counter++;
                offset += stride;
            }
        }

        /// <summary>
        /// Edge form of ApplyColumnVisitorPi: edge.EdgeNodeCount(offset) sets how many leading
        /// entries of each column reach filter.
        /// </summary>
        public static void ApplyColumnVisitorKo(devDept.Meshing.dense2D_uint matrix, MeshUtils.UniqueIndexFilter filter, EdgeKey edge)
        {
            uint offset = 0, entry = 0, counter = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            if (!matrix.empty())
            {
                var rowCount = matrix.rows();
                edge.NodeCount();
            }

            counter = 0;
            while (counter < columnCount)
            {
                var count = edge.EdgeNodeCount(offset);

                entry = offset;
                for (; entry < offset + count; entry++)
                {
                    var value = matrix.getAt(entry);
                    filter.Add(value);
                }

                counter++;
                offset += stride;
            }
        }

        /// <summary>
        /// Appends the leading entries of each column to output in column order; this method
        /// removes no duplicates, so a value shared by two columns is pushed twice.
        /// </summary>
        public static void CollectColumnIndices(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint output, TetraNodeSet nodes)
        {
            uint offset = 0, entry = 0, counter = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            counter = 0;
            while (counter < columnCount)
            {
                var count = TetraNodeSet.BoundaryCountFor(offset);

                entry = offset;
                for (; entry < offset + count; entry++)
                {
                    var value = matrix[entry];
                    output.push_back(value);
                }

                counter++;
                offset += stride;
            }
        }

        /// <summary>
        /// Gathers the leading entries of every column into a HashSet, so each distinct index is
        /// kept once; for example, columns {1,2,3} and {2,3,4} give {1,2,3,4}.
        /// </summary>
        public static void CollectColumnIndexSet(devDept.Meshing.dense2D_uint matrix, System.Collections.Generic.HashSet<uint> output, Triangle triangle)
        {
            uint offset = 0, entry = 0, counter = 0, count = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            count = 0;
            var nbrBoundaries = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);

            counter = 0;
            while (counter < columnCount)
            {
                // count is read again for each column because CountBoundariesAt takes that
                // column's offset.
                count = triangle.CountBoundariesAt(offset);
                for (entry = offset; entry < offset + count; entry++)
                {
                    var value = matrix.getAt(entry);
                    output.Add(value);
                }

                counter++;
                offset += stride;
            }
        }

        /// <summary>
        /// Appends the leading entries of each listed column to output and returns the position
        /// that the last AppendRangeToDense1D call gives back; an empty list returns position
        /// unchanged.
        /// </summary>
        public static uint AccumulateColumnRanges(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint columns, uint position, devDept.Meshing.dense1D_uint output)
        {
            if (!matrix.empty() && !columns.empty())
            {
                var rowCount = matrix.rows();
                var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            }

            uint count;
            var cursor = columns.begin();
            for (; cursor != columns.end(); cursor++)
            {
                var column = columns.getAt(cursor);
                // uint.MaxValue marks a list slot with no column; such slots are skipped and
                // position does not move.
                if (column != uint.MaxValue)
                {
                    // data_col turns a column number into its flat start offset, so listed columns
                    // can come in any order.
                    var start = matrix.data_col(column);
                    count = TetraNodeSet.BoundaryCountFor(start);
                    // The returned position is fed into the next call, so successive ranges carry
                    // one running position.
                    position = ArrayAlgorithms.AppendRangeToDense1D(start, start + count, matrix, position, output);
                }
            }

            return position;
        }

        /// <summary>
        /// Edge variant: each column's count is edge.EdgeNodeCount(start), and the ranges go to a
        /// GrowableVector through AppendRangeToVector.
        /// </summary>
        public static uint AccumulateColumnRangesKo(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint columns, uint position, GrowableVector output, EdgeKey edge)
        {
            if (!matrix.empty() && !columns.empty())
            {
                var rowCount = matrix.rows();
                var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            }

            uint start, count;
            var cursor = columns.begin();
            for (; cursor != columns.end(); cursor++)
            {
                var column = columns.getAt(cursor);
                if (column != uint.MaxValue)
                {
                    start = matrix.data_col(column);
                    count = edge.EdgeNodeCount(start);
                    position = ArrayAlgorithms.AppendRangeToVector(start, start + count, matrix, position, output);
                }
            }

            return position;
        }

        /// <summary>
        /// Triangle variant of AccumulateColumnRangesKo; each column's count comes from
        /// triangle.CountBoundariesAt.
        /// </summary>
        public static uint AccumulateColumnRangesPi(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint columns, uint position, GrowableVector output, Triangle triangle)
        {
            if (!matrix.empty() && !columns.empty())
            {
                var rowCount = matrix.rows();
                var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            }

            uint start, count;
            var cursor = columns.begin();
            for (; cursor != columns.end(); cursor++)
            {
                var column = columns.getAt(cursor);
                if (column != uint.MaxValue)
                {
                    start = matrix.data_col(column);
                    count = triangle.CountBoundariesAt(start);
                    position = ArrayAlgorithms.AppendRangeToVector(start, start + count, matrix, position, output);
                }
            }

            return position;
        }

        /// <summary>
        /// Adds each listed column's leading entries to state one at a time and raises position by
        /// one per value. For example, two valid columns of count 4, starting from position 10,
        /// return 18.
        /// </summary>
        public static uint AccumulateColumnEntries(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint columns, uint position, MeshUtils.SelectionState state)
        {
            if (!matrix.empty() && !columns.empty())
            {
                var rowCount = matrix.rows();
                var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            }

            for (var cursor = columns.begin(); cursor != columns.end(); cursor++)
            {
                var column = columns.getAt(cursor);
                if (column != uint.MaxValue)
                {
                    var start = matrix.data_col(column);
                    var count = TetraNodeSet.BoundaryCountFor(start);
                    for (var entry = start; entry < start + count; entry++)
                    {
                        state.Add(matrix.getAt(entry));
                        position++;
                    }
                }
            }

            return position;
        }

        /// <summary>
        /// For each column, looks up target among its entries with TetraNodeSet.IndexOfValueIn2D.
        /// When the returned index is below NBR_BOUNDARIES, it pushes that column's face nodes for
        /// that index into output.
        /// </summary>
        public static void RebuildColumnSets(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint output, uint target)
        {
            uint offset = 0, counter = 0, index = 0;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            counter = 0;
            while (counter < columnCount)
            {
                index = TetraNodeSet.IndexOfValueIn2D(target, offset, matrix);
                // An index of bound or more adds nothing for this column.
                if (index < bound)
                {
                    output = TetraNodeSet.PushFaceNodes(index, offset, matrix, output);
                }

                counter++;
                offset += stride;
            }
        }

        /// <summary>
        /// List form of RebuildColumnSets: only columns named in columns are searched and
        /// uint.MaxValue slots are skipped. Because output is passed by ref, the caller receives
        /// the object that PushFaceNodes returns.
        /// </summary>
        public static void RebuildColumnSetsRef(devDept.Meshing.dense2D_uint matrix, devDept.Meshing.dense1D_uint columns, uint filterCount, ref devDept.Meshing.dense1D_uint output, uint target)
        {
            uint cursor = 0, index = 0, column = 0;
            var bound = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
            for (cursor = columns.begin(); cursor != columns.end(); cursor++)
            {
                column = columns.getAt(cursor);
                if (column != uint.MaxValue)
                {
                    var start = matrix.data_col(column);
                    index = TetraNodeSet.IndexOfValueIn2D(target, start, matrix);
                    if (index < bound)
                    {
                        output = TetraNodeSet.PushFaceNodes(index, start, matrix, output);
                    }
                }
            }
        }

        /// <summary>
        /// Averages the point columns named by indices[start], indices[start + 1] and so on into
        /// mean. The number averaged is TetraNodeSet.BoundaryCountFor(start), taken before start
        /// advances. mean needs at least rows() entries. Example: count 4 with points (0,0,0),
        /// (2,0,0), (0,2,0) and (0,0,2) yields (0.5, 0.5, 0.5).
        /// </summary>
        public static void ComputeColumnMeans(devDept.Meshing.dense2D points, uint start, uint[] indices, double[] mean)
        {
            var dimension = points.rows();
            var count = TetraNodeSet.BoundaryCountFor(start);
            uint destination = 0, counter;
            // mean is zeroed first because the loop only adds into it.
            VectorKernels2.FillArray(0.0f, mean);
            for (counter = 0; counter < count; counter++)
            {
                uint index = indices[Convert.ToInt32(start)];
                uint column = points.data_col(index);
                // Adds dimension consecutive coordinates of the selected point column into mean
                // from mean[0]. destination never moves, so every point adds into the same slots.
                VectorKernels.AddInPlaceRange(column, points, destination, mean, dimension);
                start++;
            }

            // Multiplying the sum by 1 / count turns it into the average.
            VectorKernels2.ScaleArray(1d / count, mean);
        }

        /// <summary>
        /// Averages the points named by the node set's own index array, starting at its first
        /// entry.
        /// </summary>
        public static void ComputeColumnMeansOf(devDept.Meshing.dense2D points, TetraNodeSet nodes, double[] mean)
        {
            ComputeColumnMeans(points, 0, nodes.GetIndices(), mean);
        }

        /// <summary>
        /// Builds an axis-aligned box around center, with -extent added to lower and +extent added
        /// to upper, then has tracker collect the range with count and output passed through. For
        /// example, center (1, 2, 3) and extent 0.5 give lower (0.5, 1.5, 2.5) and upper (1.5, 2.5,
        /// 3.5).
        /// </summary>
        public static void SolveScaledSystem(CubeSearch tracker, double[] center, double extent, uint count, devDept.Meshing.dense1D_uint output)
        {
            var lower = ArrayFactory.CreateColumnVector(0u, center);
            var upper = ArrayFactory.CreateColumnVector(0u, center);
            var offset = extent;
            VectorKernels2.AddScalarToArray(-offset, lower);
            VectorKernels2.AddScalarToArray(offset, upper);
            tracker.CollectRange(lower, upper, count, output);
        }

        /// <summary>
        /// Sums TetraVolume over the element columns whose column number passes
        /// filter.IsIndexAllowed. The filter gets counter, the column number, while TetraVolume
        /// gets the flat offset. With no columns, or none allowed, the result is 0.
        /// </summary>
        public static double SumMaskedColumns(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint elements, MeshEditor.ColorFilter filter)
        {
            uint counter;
            uint offset;
            var columnCount = elements.cols();
            var stride = elements.ld();
            offset = elements.data();
            var total = 0d;
            counter = 0;
            while (counter < columnCount)
            {
                if (filter.IsIndexAllowed(counter))
                {
                    total += TetraNodeSet.TetraVolume(points, offset, elements);
                }

                counter++;
                offset += stride;
            }

            return total;
        }

        /// <summary>
        /// Seeds lower with double.MaxValue and upper with its negative, so the first point visited
        /// replaces both, then widens the bounds over indices[first] to indices[last - 1]. If first
        /// equals last, lower stays above upper on every axis.
        /// </summary>
        public static void InitBoundsAndUpdate(devDept.Meshing.dense2D points, uint first, uint last, devDept.Meshing.dense1D_uint indices, double[] lower, double[] upper)
        {
            var limit = double.MaxValue;
            ArrayFactory.CreateColumnVector(lower, limit);
            // 0.0f - limit is evaluated in double, giving -double.MaxValue.
            ArrayFactory.CreateColumnVector(upper, 0.0f - limit);
            UpdateColumnBounds(points, first, last, indices, lower, upper);
        }

        /// <summary>
        /// Widens lower and upper to cover each point column named in indices[first..last) without
        /// resetting them first, so repeated calls add more points; first must not exceed last.
        /// </summary>
        public static void UpdateColumnBounds(devDept.Meshing.dense2D points, uint first, uint last, devDept.Meshing.dense1D_uint indices, double[] lower, double[] upper)
        {
            var dimension = points.rows();
            for (; first != last; first++)
            {
                uint column = indices.getAt(first);
                UpdateMinMaxBounds(points.data_col(column), points, lower, upper, dimension);
            }
        }

        /// <summary>
        /// Compares dimension consecutive coordinates from offset against lower and upper, one
        /// component at a time. The two tests are independent, so one coordinate can set both
        /// bounds, as happens for the first point after seeding. Example: lower (0,0), upper (1,1)
        /// and point (2,-1) give lower (0,-1) and upper (2,1).
        /// </summary>
        public static void UpdateMinMaxBounds(uint offset, devDept.Meshing.dense2D points, double[] lower, double[] upper, uint dimension)
        {
            uint component = 0;
            while (component < dimension)
            {
                double bound = lower[component];
                if (points.getAt(offset) < bound)
                {
                    lower[component] = points.getAt(offset);
                }

                bound = upper[component];
                if (points.getAt(offset) > bound)
                {
                    upper[component] = points.getAt(offset);
                }

                component++;
                offset++;
            }
        }

        /// <summary>
        /// Appends each triangle's index array to output as one new column of NBR_BOUNDARIES rows
        /// and returns how many were added, or -1 when reserve fails. Columns follow HashSet
        /// enumeration order, which the set does not define.
        /// </summary>
        public static int AppendKoSet(System.Collections.Generic.HashSet<Triangle> triangles, devDept.Meshing.dense2D_uint output)
        {
            var size = (uint)triangles.Count;
            var boundaryCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
            // Space for all new columns is requested before any push, so a failed reserve returns
            // -1 before any column is pushed.
            var flag = !output.reserve(boundaryCount, output.cols() + size, 1);
            if (flag)
            {
                return -1;
            }

            var enumerator = triangles.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var triangle = enumerator.Current;
                output.__push_back(triangle.GetIndices(), 1);
            }

            return (int)size;
        }

        /// <summary>
        /// Edge form of AppendKoSet: each edge's index array becomes one column, and the result is
        /// the number of edges or -1 on a failed reserve.
        /// </summary>
        public static int AppendKoSet(System.Collections.Generic.HashSet<EdgeKey> edges, devDept.Meshing.dense2D_uint output)
        {
            var size = (uint)edges.Count;
            // The row count reserved for each appended column comes from
            // EdgeKey.EdgeKeyLimits.NBR_NODES.
            var nodeCount = Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
            if (!output.reserve(nodeCount, output.cols() + size, 1))
            {
                return -1;
            }

            var enumerator = edges.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var edge = enumerator.Current;
                output.__push_back(edge.GetIndices(), 1);
            }

            return (int)size;
        }

        /// <summary>
        /// Turns each matrix column into a new Triangle holding its first NBR_BOUNDARIES entries
        /// and adds it to output. The result is count plus the number of columns; every column is
        /// counted whether or not HashSet.Add accepted the triangle. An empty matrix returns 0
        /// whatever count was.
        /// </summary>
        public static uint CopyColumnsToSet(devDept.Meshing.dense2D_uint matrix, uint count, System.Collections.Generic.HashSet<Triangle> output, Triangle prototype)
        {
            uint offset = 0;
            Triangle triangle;
            uint counter;
            var columnCount = matrix.cols();
            var stride = matrix.ld();
            offset = matrix.data();
            triangle = new Triangle();
            if (matrix.empty())
            {
                return 0;
            }

            counter = 0;
            while (counter < columnCount)
            {
                triangle = new Triangle();
                VectorKernels.copy_n(offset, matrix, 0u, triangle.GetIndices(), Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES));
                output.Add(triangle);
                count++;
                counter++;
                offset += stride;
            }

            return count;
        }

    }

/*
 * Edits column-major dense matrices whose columns hold 2- or 3-component points, driven by dense
 * index matrices whose columns list point indices, with uint.MaxValue marking an empty slot. Most
 * point edits first collect the distinct indices of an index matrix through
 * UnionUniqueIndicesFromMatrix and then change each referenced column in place. The clustering
 * methods build an old-to-new index mapping and renumber the index matrix through it. The
 * compaction methods drop unreferenced point columns, or index columns holding a repeated index.
 * Negative returns are error codes, with -199 following a failed resize, copy or append;
 * RotationSolver and MeshUtils supply a 2x2 eigen step and small integer, hashing and sorted-range
 * helpers.
 */
using devDept.Meshing;
using System;
using System.Collections.Generic;

/// <summary>
/// Each method returns a count or 0 on success and a negative code on bad input; no state is kept
/// between calls.
/// </summary>
internal static class DenseMeshOperations
{
	/// <summary>
	/// Indices are gathered column by column in first-seen order, with padding and repeats dropped,
	/// so each point column is updated once even when several index columns share it.
	/// </summary>
	public static int ScatterValuesByIndex(devDept.Meshing.dense2D matrix, double[] values, devDept.Meshing.dense2D_uint blocks)
	{
		devDept.Meshing.dense1D_uint indices = new devDept.Meshing.dense1D_uint();
		// CollectUniqueSegmentIndices never reads its last argument, so this list stays empty.
		devDept.Meshing.dense1D_uint scratch = new devDept.Meshing.dense1D_uint();
		UnionUniqueIndicesFromMatrix(indices, blocks, scratch);
		return ScatterValuesAtIndices(matrix, values, indices);
	}

	/// <summary>
	/// Returns 0 and changes nothing when the matrix or index list is empty or every entry of
	/// values is 0.0. Otherwise the matrix is padded with zeros to at least three rows so each
	/// column has room for a triple, and every index below the column count is handed to
	/// AddInPlaceTriple with values; larger indices are skipped. Repeats in indices are not
	/// filtered here, so a repeated index is processed, and counted, once per occurrence.
	/// </summary>
	public static int ScatterValuesAtIndices(devDept.Meshing.dense2D matrix, double[] values, devDept.Meshing.dense1D_uint indices)
	{
		// Read before the resize below, which changes only the row count, so it stays valid.
		uint columnCount = matrix.cols();
		int count = 0;
		if (matrix.empty())
		{
			return 0;
		}
		if (VectorKernels2.AllEqualArray(values, 0.0))
		{
			return 0;
		}
		if (indices.empty())
		{
			return 0;
		}
		if (matrix.rows() < 3u)
		{
			matrix.resize(3u, matrix.cols(), 0.0);
		}
		uint leading = matrix.ld();
		uint start = matrix.begin();
		for (uint it = indices.begin(); it != indices.end(); it++)
		{
			uint column = indices.getAt(it);
			if (column < columnCount)
			{
				// Columns are ld elements apart: with begin 0 and ld 3, column 4 starts at offset
				// 12.
				uint offset = start + Convert.ToUInt32(column * leading);
				VectorKernels.AddInPlaceTriple(0u, values, offset, matrix);
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Same guards and padding as ScatterValuesAtIndices, except that an all-zero rotation is the
	/// no-op case and an empty index list simply skips the loop. For each in-range column,
	/// DifferenceTriple fills delta from the column and center, MultiplyFixed multiplies it by the
	/// coefficient matrix built from rotation, ScaleCopy combines center into the product, and
	/// CopyTriple writes the result back over the column. Returns the number of index entries
	/// processed.
	/// </summary>
	public static int ApplyRotationAtIndices(devDept.Meshing.dense2D matrix, double[] center, double[] rotation, devDept.Meshing.dense1D_uint indices)
	{
		double[] rotated;
		double[] delta;
		CoefficientHolder coefficients = new CoefficientHolder(rotation);
		uint columnCount = matrix.cols();
		int count = 0;
		delta = new double[3];
		rotated = new double[3];
		if (matrix.empty())
		{
			return 0;
		}
		if (VectorKernels2.AllEqualArray(rotation, 0.0))
		{
			return 0;
		}
		if (matrix.rows() < 3u)
		{
			matrix.resize(3u, matrix.cols(), 0.0);
		}
		uint leading = matrix.ld();
		uint start = matrix.begin();
		for (uint it = indices.begin(); it != indices.end(); it++)
		{
			uint column = indices.getAt(it);
			if (column < columnCount)
			{
				uint offset = start + Convert.ToUInt32(column * leading);
				VectorKernels.DifferenceTriple(offset, matrix, 0u, center, 0u, delta);
				// rotated is reused for every column, so it is reset to zero before each product.
				VectorKernels2.FillArray(0.0, rotated);
				HouseholderOps.MultiplyFixed(coefficients.Matrix, delta, rotated, 1);
				VectorKernels.ScaleCopy(center, rotated);
				VectorKernels.CopyTriple(0u, rotated, offset, matrix);
				count++;
			}
		}
		return count;
	}

	public static int ApplyRotationByBlocks(devDept.Meshing.dense2D matrix, double[] center, double[] rotation, devDept.Meshing.dense2D_uint blocks)
	{
		devDept.Meshing.dense1D_uint indices = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense2D_uint scratch = new devDept.Meshing.dense2D_uint();
		UnionUniqueIndicesFromMatrix(indices, blocks, (devDept.Meshing.dense1D_uint)scratch);
		return ApplyRotationAtIndices(matrix, center, rotation, indices);
	}

	/// <summary>
	/// Returns 0 at once on an empty matrix, an empty index list or a factor of exactly 1.0; the
	/// multiplier handed to AddScaledTriple is factor - 1, which is zero in that case. Indices must
	/// be below the column count, since none are checked here. Returns 0 on every path, so callers
	/// cannot read a count from it.
	/// </summary>
	public static int ShiftDiagonalAtIndices(devDept.Meshing.dense2D matrix, double[] center, double factor, devDept.Meshing.dense1D_uint indices)
	{
		uint leading = 0u;
		uint offset = 0u;
		uint start = 0u;
		double[] delta = new double[3];
		if (matrix.empty())
		{
			return 0;
		}
		if (factor == 1.0)
		{
			return 0;
		}
		if (indices.empty())
		{
			return 0;
		}
		if (matrix.rows() < 3u)
		{
			matrix.resize(3u, matrix.cols(), 0.0);
		}
		leading = matrix.ld();
		start = matrix.begin();
		for (uint it = indices.begin(); it != indices.end(); it++)
		{
			uint column = indices.getAt(it);
			offset = start + column * leading;
			VectorKernels.DifferenceTriple(offset, matrix, 0u, center, 0u, delta);
			VectorKernels.AddScaledTriple(factor - 1.0, 0u, delta, offset, (devDept.Meshing.dense1D)matrix);
		}
		return 0;
	}

	public static int ShiftDiagonalByBlocks(devDept.Meshing.dense2D matrix, double[] center, double factor, devDept.Meshing.dense2D_uint blocks)
	{
		devDept.Meshing.dense1D_uint indices = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense2D_uint scratch = new devDept.Meshing.dense2D_uint();
		UnionUniqueIndicesFromMatrix(indices, blocks, (devDept.Meshing.dense1D_uint)scratch);
		return ShiftDiagonalAtIndices(matrix, center, factor, indices);
	}

	/// <summary>
	/// Duplicates the point columns referenced by source and points target at the duplicates.
	/// Distinct indices from source go to AppendColumnsByIndex, target becomes a copy of source,
	/// and mapping sends the k-th distinct index to columnCount + k. Example: 10 columns and source
	/// referencing 4 then 7 give mapping[4] = 10 and mapping[7] = 11, so target entries 4 and 7
	/// become 10 and 11.
	/// </summary>
	public static int MergeIndexedRows(devDept.Meshing.dense2D matrix, devDept.Meshing.dense2D_uint target, devDept.Meshing.dense2D_uint source)
	{
		devDept.Meshing.dense2D_uint scratch = new devDept.Meshing.dense2D_uint();
		devDept.Meshing.dense1D_uint mapping = new devDept.Meshing.dense1D_uint();
		// Captured before columns are appended, so it marks where the new columns begin.
		uint columnCount = matrix.cols();
		devDept.Meshing.dense1D_uint indices = new devDept.Meshing.dense1D_uint();
		int result = UnionUniqueIndicesFromMatrix(indices, source, (devDept.Meshing.dense1D_uint)scratch);
		if (result < 0)
		{
			return result;
		}
		if (!AdjacencyOps.AppendColumnsByIndex(matrix, indices, matrix))
		{
			return -199;
		}
		if (!target.copy(source))
		{
			return -199;
		}
		// Sized to the original column count; only the entries at the distinct indices are set
		// below.
		if (!mapping.resize(columnCount))
		{
			return -199;
		}
		uint indexCount = indices.size();
		uint indexIt = indices.begin();
		uint mappingStart = mapping.begin();
		uint k = 0u;
		while (k < indexCount)
		{
			uint index = indices.getAt(indexIt);
			uint position = mappingStart + index;
			uint newColumn = columnCount + k;
			mapping.insert(position, newColumn);
			k++;
			indexIt++;
		}
		// Every finite entry of target appeared in indices, so each one is remapped; uint.MaxValue
		// padding is not below the mapping size and stays as it is.
		MeshUtils.GatherIndicesInPlace((devDept.Meshing.dense1D_uint)target, mapping);
		return 0;
	}

	/// <summary>
	/// groups serves as both the groups and the targets argument.
	/// </summary>
	public static int ClusterWithinRadius(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense1D_uint mapping, double radius, uint passes)
	{
		return ClusterByDistance(points, groups, groups, mapping, radius, passes);
	}

	/// <summary>
	/// Same as ClusterWithinRadius but with a local mapping that is discarded, so only the
	/// renumbered groups reach the caller.
	/// </summary>
	public static int ClusterWithinRadiusDefault(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint groups, double radius, uint passes)
	{
		devDept.Meshing.dense1D_uint mapping = new devDept.Meshing.dense1D_uint();
		return ClusterWithinRadius(points, groups, mapping, radius, passes);
	}

	/// <summary>
	/// Validates before clustering: no columns returns 0, a row count other than 2 or 3 returns -1,
	/// a negative radius returns -5 and passes above 2 returns -6. mapping is cleared first, so
	/// after any of these returns the caller sees it empty. The dimension travels to
	/// ClusterByDistanceCore only as the length of the buffer.
	/// </summary>
	public static int ClusterByDistance(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense2D_uint targets, devDept.Meshing.dense1D_uint mapping, double radius, uint passes)
	{
		uint columnCount = points.cols();
		uint rowCount = points.rows();
		mapping.clear();
		if (columnCount == 0u)
		{
			return 0;
		}
		if (rowCount != 2u && rowCount != 3u)
		{
			return -1;
		}
		if (radius < 0.0)
		{
			return -5;
		}
		if (passes > 2u)
		{
			return -6;
		}
		if (rowCount == 2u)
		{
			double[] planarBuffer = new double[2];
			return ClusterByDistanceCore(points, groups, targets, mapping, radius, passes, planarBuffer);
		}
		double[] spatialBuffer = new double[3];
		return ClusterByDistanceCore(points, groups, targets, mapping, radius, passes, spatialBuffer);
	}

	/// <summary>
	/// Deduplicates sources and targets, then hands both to CavityOps.MergeClosePoints with a
	/// CubeSearch over points whose dimension is the buffer's length. Returns 0 when either list is
	/// empty, otherwise whatever MergeClosePoints returns.
	/// </summary>
	public static int ClusterByDistanceVector(devDept.Meshing.dense2D points, devDept.Meshing.dense1D_uint sources, devDept.Meshing.dense1D_uint targets, devDept.Meshing.dense1D_uint mapping, double radius, double[] buffer)
	{
		uint dimension;
		devDept.Meshing.dense1D_uint uniqueSources;
		devDept.Meshing.dense1D_uint uniqueTargets;
		dimension = (uint)buffer.Length;
		CubeSearch tracker = new CubeSearch(points, dimension);
		ConvergenceTracker convergence = new ConvergenceTracker(1u);
		uniqueSources = new devDept.Meshing.dense1D_uint();
		uniqueTargets = new devDept.Meshing.dense1D_uint();
		if (sources.empty() || targets.empty())
		{
			return 0;
		}
		UnionUniqueIndices(uniqueSources, sources, uniqueSources);
		// ReferenceEquals tests identity, not content, so two separate lists with equal entries
		// are deduplicated separately.
		if (object.ReferenceEquals(targets, sources))
		{
			uniqueTargets.CopyFrom(uniqueSources);
		}
		else
		{
			UnionUniqueIndices(uniqueTargets, targets, uniqueTargets);
		}
		return CavityOps.MergeClosePoints(points, uniqueSources, uniqueTargets, mapping, radius, tracker, convergence, buffer);
	}

	/// <summary>
	/// Starts mapping as the identity over all point columns and collects the distinct indices of
	/// groups; none returns 0, and any index at or past the column count returns -2. With passes 0
	/// the merge is one call to ClusterByDistanceVector, and groups are renumbered if anything
	/// merged. Otherwise each pass gathers candidate pairs, merges them greedily, flattens the
	/// mapping chains and renumbers groups. Returns the total number of merged points.
	/// </summary>
	public static int ClusterByDistanceCore(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense2D_uint targets, devDept.Meshing.dense1D_uint mapping, double radius, uint passes, double[] buffer)
	{
		uint dimension = (uint)buffer.Length;
		uint columnCount = points.cols();
		ConvergenceTracker convergence = new ConvergenceTracker(1u);
		double[] point = new double[buffer.Length];
		devDept.Meshing.dense1D_uint unique = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense1D_uint neighbours = new devDept.Meshing.dense1D_uint();
		uint first = 0u;
		uint second = 0u;
		uint merged = 0u;
		mapping.clear();
		mapping.resize(Convert.ToUInt32(columnCount));
		ArrayAlgorithms.FillSequentialRange(mapping, 0u, Convert.ToUInt32(columnCount));
		UnionUniqueIndicesFromMatrix(unique, groups, (devDept.Meshing.dense1D_uint)targets);
		if (unique.empty())
		{
			return 0;
		}
		if (!MeshChecks.AreIndicesInRange(unique, columnCount))
		{
			return -2;
		}
		if (passes == 0u)
		{
			merged = (uint)ClusterByDistanceVector(points, unique, unique, mapping, radius, buffer);
			if (merged > 0u)
			{
				MeshChecks.Renumber((devDept.Meshing.dense1D_uint)groups, mapping);
			}
		}
		else
		{
			double radiusSquared = radius * radius;
			CubeSearch tracker = new CubeSearch(points, dimension);
			List<Tuple<double, uint, uint>> candidates = new List<Tuple<double, uint, uint>>();
			double distance = 0.0;
			devDept.Meshing.dense1D_uint representatives = new devDept.Meshing.dense1D_uint(columnCount);
			uint current = 0u;
			uint mergedThisPass = 0u;
			uint next;
			// mapping is borrowed here as a permutation of positions in unique, so points enter
			// the search structure in the order MeshChecks.Shuffle leaves them; it is reset to the
			// identity over all columns right after.
			tracker.TrySetIndex(unique.size());
			mapping.clear();
			mapping.reserve(columnCount, 1u);
			mapping.resize(unique.size());
			ArrayAlgorithms.FillSequentialRange(mapping, 0u, mapping.end());
			MeshChecks.Shuffle(mapping, convergence);
			uint orderIt = mapping.begin();
			while (orderIt != mapping.end())
			{
				uint order = mapping.getAt(orderIt);
				second = unique.getAt(order);
				tracker.Add(second);
				orderIt++;
			}
			mapping.clear();
			mapping.resize(Convert.ToUInt32(columnCount));
			ArrayAlgorithms.FillSequentialRange(mapping, 0u, mapping.end());
			// The do-while runs at least once; with passes 1 its condition is false after the
			// first pass, and with passes 2 it repeats until a pass merges nothing.
			do
			{
				candidates.Clear();
				uint groupIt = groups.begin();
				while (groupIt != targets.end())
				{
					for (uint column = 0u; column < groups.cols(); column++)
					{
						uint columnStart = groups.data_col(column);
						uint columnEnd = columnStart + groups.rows();
						for (uint row = 0u; row < groups.rows(); row++)
						{
							first = groups.functorMethod(row, column);
							// uint.MaxValue is an empty slot in a group column and has no point to
							// look up.
							if (first == uint.MaxValue)
							{
								continue;
							}
							VectorKernels.copy_n(points.data_col(first), (devDept.Meshing.dense1D)points, 0u, point, dimension);
							neighbours.clear();
							GeometryUtil.SolveScaledSystem(tracker, point, radius, first, neighbours);
							for (uint k = 0u; k < neighbours.size(); k++)
							{
								second = neighbours.getAt(k);
								// Keeps a neighbour only if it also appears in the same group
								// column (FindFirstIndex2D returns columnEnd when it is absent)
								// and its squared distance is within radius squared, which avoids
								// a square root; the distance is computed only when the first test
								// passes.
								if (ArrayAlgorithms.FindFirstIndex2D(groups, (int)columnStart, (int)columnEnd, second) != columnEnd && (distance = VectorKernels.SquaredDistance(point, points.seg(second))) <= radiusSquared)
								{
									candidates.Add(new Tuple<double, uint, uint>(distance, first, second));
								}
							}
						}
					}
					groupIt++;
				}
				if (candidates.Count == 0)
				{
					break;
				}
				ArrayAlgorithms.FillSequentialRange(representatives, 0u, representatives.end());
				mergedThisPass = 0u;
				// Candidates are taken in the order they were collected. A pair merges second into
				// first only while both are still their own representative in this pass, so an
				// absorbed point is neither absorbed again nor absorbs others, while a surviving
				// point may absorb several. Example: pairs (1,2), (1,3), (2,4) merge 2 and 3 into
				// 1 and skip (2,4).
				for (uint k = 0u; k < candidates.Count; k++)
				{
					distance = candidates[(int)k].Item1;
					first = candidates[(int)k].Item2;
					second = candidates[(int)k].Item3;
					uint firstRepresentative = representatives.getAt(first);
					uint secondRepresentative = representatives.getAt(second);
					uint target = first;
					if (firstRepresentative == first && secondRepresentative == second)
					{
						representatives.insert(second, target);
						mapping.insert(second, target);
						mergedThisPass++;
					}
				}
				if (mergedThisPass != 0)
				{
					// Flattens mapping so that every unique index points straight at its root.
					// Example: 5→3, 3→1, 1→1 lets index 5 find root 1 and rewrite both 5 and 3 to
					// 1, so renumbering needs one lookup per entry.
					uint uniqueIt = unique.begin();
					while (uniqueIt != unique.end())
					{
						uint index = unique.getAt(uniqueIt);
						current = index;
						first = index;
						second = index;
						uint secondParent = mapping.getAt(second);
						uint firstParent = mapping.getAt(first);
						uint currentParent = mapping.getAt(current);
						uint root = first;
						if (secondParent != second)
						{
							while ((next = mapping.getAt(first)) != first)
							{
								first = next;
							}
							root = first;
							for (; (next = mapping.getAt(current)) != current; current = next)
							{
								mapping.insert(current, root);
							}
						}
						uniqueIt++;
					}
					groupIt = groups.begin();
					while (groupIt != targets.end())
					{
						MeshChecks.Renumber((devDept.Meshing.dense1D_uint)groups, mapping);
						groupIt++;
					}
					merged += mergedThisPass;
				}
			}
			while (passes > 1u && mergedThisPass > 0u);
		}
		return (int)merged;
	}

	/// <summary>
	/// Appends each distinct value of source to target in first-seen order and returns 0.
	/// uint.MaxValue is seeded into the set, so padding is never copied. Only repeats within source
	/// are filtered, so a value already in target can be appended again. Example: source [3,
	/// MaxValue, 3, 1] appends 3, then 1. The third argument is not used.
	/// </summary>
	public static int UnionUniqueIndices(devDept.Meshing.dense1D_uint target, devDept.Meshing.dense1D_uint source, devDept.Meshing.dense1D_uint unused)
	{
		HashSet<uint> seen = new HashSet<uint>();
		if (source.empty())
		{
			return 0;
		}
		target.reserve(target.size() + source.size(), 1u);
		seen.Add(uint.MaxValue);
		for (uint it = source.begin(); it != source.end(); it++)
		{
			uint value = source.getAt(it);
			if (seen.Add(value))
			{
				target.push_back(value);
			}
		}
		return 0;
	}

	public static int UnionUniqueIndicesFromMatrix(devDept.Meshing.dense1D_uint target, devDept.Meshing.dense2D_uint source, devDept.Meshing.dense1D_uint unused)
	{
		return CollectUniqueSegmentIndices(target, source, source, unused);
	}

	/// <summary>
	/// Applies the UnionUniqueIndices rule to a matrix: every row of each column segment, column
	/// after column, in first-seen order. The third and fourth arguments are not read.
	/// </summary>
	public static int CollectUniqueSegmentIndices(devDept.Meshing.dense1D_uint target, devDept.Meshing.dense2D_uint source, devDept.Meshing.dense2D_uint unusedMatrix, devDept.Meshing.dense1D_uint unused)
	{
		devDept.Meshing.dense2D_uint.segment_type segment;
		uint rowCount;
		HashSet<uint> seen = new HashSet<uint>();
		seen.Add(uint.MaxValue);
		rowCount = source.rows();
		segment = source.seg_begin();
		while (segment.lessThan(source.seg_end()))
		{
			for (uint row = 0u; row < rowCount; row++)
			{
				if (seen.Add(segment[row]))
				{
					target.push_back(segment[row]);
				}
			}
			segment.plusPlus();
		}
		return 0;
	}

	/// <summary>
	/// Removes point columns at or after firstColumn that no group references, shifts the rest
	/// left, renumbers groups, and returns how many columns were removed. Columns before
	/// firstColumn stay even if unreferenced. mapping ends as old index to new index, with
	/// uint.MaxValue for removed columns. Example: 5 columns, firstColumn 1 and groups referencing
	/// 0, 1 and 3 give mapping [0, 1, MaxValue, 2, MaxValue], a 3-column matrix and a return of 2.
	/// </summary>
	public static int CompactNonZeroColumns(devDept.Meshing.dense2D matrix, devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense2D_uint unusedGroups, devDept.Meshing.dense1D_uint mapping, uint firstColumn)
	{
		uint columnCount = matrix.cols();
		List<bool> used = new List<bool>();
		uint usedIt = 0u;
		uint column = 0u;
		uint kept = 0u;
		uint sourceOffset = 0u;
		uint targetOffset = 0u;
		uint invalid = uint.MaxValue;
		uint rowCount = matrix.rows();
		uint leading = matrix.ld();
		mapping.clear();
		// Checked before the empty test, so bad indices return -2 even for an empty matrix; an
		// empty matrix or a firstColumn past the end returns 0 with mapping left empty.
		if (!MeshChecks.AreIndicesInRange(groups, columnCount))
		{
			return -2;
		}
		if (matrix.empty())
		{
			return 0;
		}
		if (firstColumn >= columnCount)
		{
			return 0;
		}
		// used ends with one false flag per column.
		mapping.resize(columnCount, invalid);
		for (int k = used.Count - 1; k >= columnCount; k--)
		{
			used.RemoveAt(k);
		}
		for (int k = used.Count; k < columnCount; k++)
		{
			used.Add(item: false);
		}
		if (mapping.size() != columnCount || used.Count != columnCount)
		{
			return -199;
		}
		uint groupColumns = groups.cols();
		uint groupRows = groups.rows();
		uint groupLeading = groups.ld();
		uint groupOffset = groups.begin();
		uint groupColumn = 0u;
		while (groupColumn < groupColumns)
		{
			for (uint row = 0u; row < groupRows; row++)
			{
				if (groups.getAt(groupOffset + row) != invalid)
				{
					int index = (int)groups.getAt(groupOffset + row);
					used[index] = true;
				}
			}
			groupColumn++;
			groupOffset += groupLeading;
		}
		// Set to the identity first, so columns before firstColumn and kept columns that do not
		// move need no write below.
		ArrayAlgorithms.FillSequentialRange(mapping, 0u, mapping.end());
		firstColumn = Math.Min(firstColumn, columnCount);
		kept = (column = firstColumn);
		sourceOffset = (targetOffset = matrix.data_col(firstColumn));
		usedIt = firstColumn;
		// kept trails column by the number of columns dropped so far; a copy happens only once a
		// gap exists.
		while (column < columnCount)
		{
			if (used[(int)usedIt++])
			{
				if (column > kept)
				{
					VectorKernels.copy_n(sourceOffset, matrix, targetOffset, matrix, rowCount);
					uint newIndex = kept;
					mapping.insert(column, newIndex);
				}
				kept++;
				targetOffset += leading;
			}
			else
			{
				mapping.insert(column, invalid);
			}
			column++;
			sourceOffset += leading;
		}
		matrix.resize(rowCount, kept);
		// With no removals the mapping is the identity, so renumbering is skipped.
		if (kept < columnCount)
		{
			MeshChecks.Renumber((devDept.Meshing.dense1D_uint)groups, mapping);
		}
		return (int)(columnCount - kept);
	}

	public static int CompactColumnsWithSelf(devDept.Meshing.dense2D matrix, devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense1D_uint mapping, uint firstColumn)
	{
		return CompactNonZeroColumns(matrix, groups, groups, mapping, firstColumn);
	}

	public static int CompactColumnsDefault(devDept.Meshing.dense2D matrix, devDept.Meshing.dense2D_uint groups, uint firstColumn)
	{
		devDept.Meshing.dense1D_uint mapping = new devDept.Meshing.dense1D_uint();
		return CompactNonZeroColumns(matrix, groups, groups, mapping, firstColumn);
	}

	/// <summary>
	/// Drops group columns that contain a repeated index and returns how many were dropped. Each
	/// column is copied to a scratch vector, sorted, and searched for its first adjacent equal
	/// pair. A repeat of uint.MaxValue padding is allowed unless strict is set. Survivors move to
	/// the front in order, mapping records old to new column, and dropped columns keep
	/// uint.MaxValue. Example with three rows: [4, 1, 4] is always dropped, while [2, MaxValue,
	/// MaxValue] is kept only when strict is false.
	/// </summary>
	public static int FilterDuplicateColumns(devDept.Meshing.dense2D_uint groups, devDept.Meshing.dense1D_uint mapping, bool strict)
	{
		uint columnCount = groups.cols();
		devDept.Meshing.dense1D_uint column = new devDept.Meshing.dense1D_uint(groups.rows());
		// Read once; the scratch vector keeps its size, so these stay valid across columns.
		uint first = column.begin();
		uint last = column.end();
		uint duplicate = 0u;
		uint current = 0u;
		uint kept = 0u;
		uint invalid = uint.MaxValue;
		mapping.clear();
		if (!mapping.resize(columnCount, invalid))
		{
			return -199;
		}
		devDept.Meshing.dense2D_uint.segment_type segment = groups.seg_begin();
		while (current < columnCount)
		{
			VectorKernels.CopyRange(segment, column);
			ArrayAlgorithms.SortUintRange(first, last, column);
			duplicate = ArrayAlgorithms.FindFirstAdjacentEqual(first, last, column);
			bool unique = true;
			if (duplicate < last)
			{
				unique = (column.getAt(duplicate) == invalid && !strict);
			}
			if (unique)
			{
				if (current > kept)
				{
					VectorKernels.copy_n(groups.data_col(current), (devDept.Meshing.dense1D_uint)groups, groups.data_col(kept), (devDept.Meshing.dense1D_uint)groups, groups.rows());
				}
				uint newIndex = kept;
				mapping.insert(current, newIndex);
				kept++;
			}
			current++;
			segment.plusPlus();
		}
		groups.resize(groups.rows(), kept);
		return (int)(columnCount - kept);
	}

	/// <summary>
	/// Collects every group column whose points all test positive against the plane through origin
	/// with the given normal, then appends those columns to selected through AppendColumnsByIndex.
	/// A point is positive when DotAll of its difference from origin (at most three coordinates)
	/// with normal is above zero, so a point on the plane counts as negative. Returns 0 for empty
	/// groups, -2 for an out-of-range index, -4 for a normal shorter than 1e-12, -5 when a
	/// non-empty selected has another row count, and -199 if appending fails.
	/// </summary>
	public static int SelectHighConfidenceRows(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint groups, double[] origin, double[] normal, devDept.Meshing.dense2D_uint selected)
	{
		double[] delta;
		devDept.Meshing.dense1D_uint column;
		devDept.Meshing.dense1D_int sides;
		uint groupOffset;
		uint columnIndex;
		uint columnIt;
		uint point;
		bool allPositive;
		uint row;
		uint pointCount = points.cols();
		devDept.Meshing.dense1D_uint keptColumns;
		uint dimension = Math.Min(points.rows(), 3u);
		uint rowCount = groups.rows();
		uint leading = groups.ld();
		uint groupColumns = groups.cols();
		double norm;
		if (groups.empty())
		{
			return 0;
		}
		if (!MeshChecks.AreIndicesInRange(groups, pointCount))
		{
			return -2;
		}
		norm = VectorKernels2.NormArray(normal);
		if (norm < 1E-12)
		{
			return -4;
		}
		if (!selected.empty() && selected.rows() != rowCount)
		{
			return -5;
		}
		groupOffset = groups.begin();
		columnIndex = 0u;
		// Caches one side per point: 0 not yet tested, 1 positive, -1 otherwise, so a point shared
		// by many columns is tested once.
		sides = new devDept.Meshing.dense1D_int(pointCount, 0);
		keptColumns = new devDept.Meshing.dense1D_uint();
		delta = new double[3];
		column = new devDept.Meshing.dense1D_uint(rowCount);
		while (columnIndex < groupColumns)
		{
			allPositive = true;
			columnIt = column.begin();
			VectorKernels.copy_n(groupOffset, (devDept.Meshing.dense1D_uint)groups, columnIt, column, rowCount);
			row = 0u;
			while (row < rowCount && allPositive)
			{
				point = column.getAt(columnIt);
				// The first padding slot ends the scan of this column, which is kept if all points
				// before it were positive; because allPositive starts true, an all-padding column
				// is kept.
				if (point == uint.MaxValue)
				{
					break;
				}
				if (sides[point] == 0)
				{
					VectorKernels.DifferenceRange(points.seg(point).begin(), points.seg(point), 0u, origin, 0u, delta, dimension);
					int side = (VectorKernels.DotAll(delta, normal) > 0.0) ? 1 : (-1);
					sides.insert(point, side);
				}
				allPositive = sides[point] == 1;
				row++;
				columnIt++;
			}
			if (allPositive)
			{
				uint keptIndex = columnIndex;
				keptColumns.push_back(keptIndex);
			}
			columnIndex++;
			groupOffset += leading;
		}
		if (!AdjacencyOps.AppendColumnsByIndex(groups, keptColumns, selected))
		{
			return -199;
		}
		return 0;
	}
}
/// <summary>
/// Holds no state; its one method computes a root and unit vector of a 2x2 diagonal-plus-rank-one
/// matrix.
/// </summary>
internal sealed class RotationSolver
{
	public RotationSolver()
	{
	}

	/// <summary>
	/// For diag(d1, d2) + rho * z * zᵀ, read from 1-based positions at each offset, finds a root
	/// lambda of 1 + rho * (z1²/(d1 - lambda) + z2²/(d2 - lambda)) = 0 and writes into delta the
	/// unit vector proportional to z_j/(d_j - lambda). Index 1 measures lambda from d1 or d2, as
	/// the midpoint test decides; any other index gives d2 + tau. Example: d = (0, 1), z = (0.6,
	/// 0.8), rho = 1 give lambda 0.2 with delta proportional to (-3, 1) for index 1, and lambda 1.8
	/// otherwise.
	/// </summary>
	public void ComputeGivensStep(int index, double[] d, int dOffset, double[] z, int zOffset, ref double[] delta, int deltaOffset, double rho, ref double lambda)
	{
		int zBase;
		double b = 0.0;
		int deltaBase;
		double tau;
		double c = 0.0;
		double gap = 0.0;
		tau = 0.0;
		double norm = 0.0;
		// Subtracting 1 from each offset lets the code address entries 1 and 2 as in the formulas.
		int dBase = -1 + dOffset;
		zBase = -1 + zOffset;
		deltaBase = -1 + deltaOffset;
		gap = d[2 + dBase] - d[1 + dBase];
		if (index == 1)
		{
			// The left side is the secular function at the midpoint (d1 + d2)/2; a positive value
			// puts the root nearer d1, so tau is measured from d1, otherwise from d2.
			if (1.0 + 2.0 * rho * (z[2 + zBase] * z[2 + zBase] - z[1 + zBase] * z[1 + zBase]) / gap > 0.0)
			{
				b = gap + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
				c = rho * z[1 + zBase] * z[1 + zBase] * gap;
				// tau solves tau² - b*tau + c = 0; writing the smaller root as 2c/(b + sqrt)
				// avoids subtracting nearly equal numbers. Example: b = 2 and c = 0.36 give tau =
				// 0.72/3.6 = 0.2.
				tau = 2.0 * c / (b + Math.Sqrt(Math.Abs(b * b - 4.0 * c)));
				lambda = d[1 + dBase] + tau;
				delta[1 + deltaBase] = (0.0 - z[1 + zBase]) / tau;
				delta[2 + deltaBase] = z[2 + zBase] / (gap - tau);
			}
			else
			{
				b = 0.0 - gap + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
				c = rho * z[2 + zBase] * z[2 + zBase] * gap;
				// The two forms are algebraically equal; choosing by the sign of b keeps the
				// square root combined with a term of the same sign, so no cancellation occurs.
				if (b > 0.0)
				{
					tau = -2.0 * c / (b + Math.Sqrt(b * b + 4.0 * c));
				}
				else
				{
					tau = (b - Math.Sqrt(b * b + 4.0 * c)) / 2.0;
				}
				lambda = d[2 + dBase] + tau;
				delta[1 + deltaBase] = (0.0 - z[1 + zBase]) / (gap + tau);
				delta[2 + deltaBase] = (0.0 - z[2 + zBase]) / tau;
			}
			norm = Math.Sqrt(delta[1 + deltaBase] * delta[1 + deltaBase] + delta[2 + deltaBase] * delta[2 + deltaBase]);
			delta[1 + deltaBase] = delta[1 + deltaBase] / norm;
			delta[2 + deltaBase] = delta[2 + deltaBase] / norm;
		}
		else
		{
			b = 0.0 - gap + rho * (z[1 + zBase] * z[1 + zBase] + z[2 + zBase] * z[2 + zBase]);
			c = rho * z[2 + zBase] * z[2 + zBase] * gap;
			// Same choice of form by the sign of b, here for the root measured from d2.
			if (b > 0.0)
			{
				tau = (b + Math.Sqrt(b * b + 4.0 * c)) / 2.0;
			}
			else
			{
				tau = 2.0 * c / (0.0 - b + Math.Sqrt(b * b + 4.0 * c));
			}
			lambda = d[2 + dBase] + tau;
			delta[1 + deltaBase] = (0.0 - z[1 + zBase]) / (gap + tau);
			delta[2 + deltaBase] = (0.0 - z[2 + zBase]) / tau;
			norm = Math.Sqrt(delta[1 + deltaBase] * delta[1 + deltaBase] + delta[2 + deltaBase] * delta[2 + deltaBase]);
			delta[1 + deltaBase] = delta[1 + deltaBase] / norm;
			delta[2 + deltaBase] = delta[2 + deltaBase] / norm;
		}
	}
}
internal static class MeshUtils
{
	public static bool IsOddValue(uint value)
	{
		return Convert.ToBoolean(value & 1u);
	}

	/// <summary>
	/// A NaN in b or c fails its comparison and is ignored, while a NaN in a is returned as is;
	/// MinOfThree behaves the same way.
	/// </summary>
	public static double MaxOfThree(double a, double b, double c)
	{
		double result = a;
		if (b > result)
		{
			result = b;
		}
		if (c > result)
		{
			result = c;
		}
		return result;
	}

	public static double MinOfThree(double a, double b, double c)
	{
		double result = a;
		if (b < result)
		{
			result = b;
		}
		if (c < result)
		{
			result = c;
		}
		return result;
	}

	/// <summary>
	/// Widens range to cover values: Item1 drops to any smaller value, and Item2 rises to any
	/// larger value except uint.MaxValue padding. Example: (5, 5) with [7, 2, MaxValue] becomes (2,
	/// 7).
	/// </summary>
	public static void ExpandMinMaxRange(devDept.Meshing.dense1D_uint values, ref Tuple<uint, uint> range)
	{
		uint end = values.end();
		uint value;
		for (uint it = values.begin(); it != end; it++)
		{
			value = values.getAt(it);
			if (value < range.Item1)
			{
				range = new Tuple<uint, uint>(value, range.Item2);
			}
			if (value > range.Item2 && value != uint.MaxValue)
			{
				range = new Tuple<uint, uint>(range.Item1, value);
			}
		}
	}

	/// <summary>
	/// Returns the largest entry other than uint.MaxValue; empty input returns uint.MaxValue, but
	/// input holding only padding or zeros returns 0.
	/// </summary>
	public static uint MaxFiniteValue(devDept.Meshing.dense1D_uint values)
	{
		if (values.empty())
		{
			return uint.MaxValue;
		}
		uint end = values.end();
		uint value;
		uint max = 0u;
		for (uint it = values.begin(); it != end; it++)
		{
			value = values.getAt(it);
			if (value > max && value != uint.MaxValue)
			{
				max = value;
			}
		}
		return max;
	}

	public static uint MaxFiniteValue2D(devDept.Meshing.dense2D_uint values)
	{
		// Contiguous storage is scanned as one vector; otherwise each column segment is walked
		// with the same exclusion of uint.MaxValue.
		if (values.has_contiguous_storage())
		{
			return MaxFiniteValue(values.as_vector());
		}
		devDept.Meshing.dense2D_uint.segment_type segment;
		uint it;
		uint max;
		uint value;
		uint columnCount = values.cols();
		segment = values.seg_begin();
		max = 0u;
		uint invalid = uint.MaxValue;
		uint column = 0u;
		while (column < columnCount)
		{
			uint end = segment.end();
			it = segment.begin();
			while (it != end)
			{
				value = segment.at_Index(it);
				if (value > max && value != invalid)
				{
					max = value;
				}
				it++;
			}
			column++;
			segment.plusPlus();
		}
		return max;
	}

	public static void ClampInPlace(ref double value, double min, double max)
	{
		if (value < min)
		{
			value = min;
		}
		else if (value > max)
		{
			value = max;
		}
	}

	/// <summary>
	/// Gives the smallest power of two strictly greater than value: 5 gives 8, 8 gives 16, 0 gives
	/// 1. From 2^31 upward the smeared value is uint.MaxValue and adding 1 wraps to 0 in an
	/// unchecked context.
	/// </summary>
	public static uint NextPowerOfTwo(uint value)
	{
		return SmearBitsRight(value) + 1;
	}

	/// <summary>
	/// Copies the highest set bit into every lower bit: 0b1001 becomes 0b1111.
	/// </summary>
	public static uint SmearBitsRight(uint value)
	{
		value |= value >> 1;
		value |= value >> 2;
		value |= value >> 4;
		value |= value >> 8;
		return value | (value >> 16);
	}

	/// <summary>
	/// Counts right shifts until value reaches zero, after the first shift: 1 gives 0, and 8 and 9
	/// give 3; 0 also gives 0.
	/// </summary>
	public static uint Log2Floor(uint value)
	{
		uint result = 0u;
		for (value >>= 1; value > 0; value >>= 1)
		{
			result++;
		}
		return result;
	}

	/// <summary>
	/// One FNV-1a round from the 32-bit offset basis; the product is taken in uint and wraps, so
	/// the result fits in 32 bits although it is returned as ulong.
	/// </summary>
	public static ulong Fnv1aHashStep(uint value)
	{
		return (Convert.ToUInt32(2166136261u) ^ Convert.ToUInt32(value)) * Convert.ToUInt32(16777619u);
	}

	/// <summary>
	/// Replaces each entry below lookup's size with the lookup value at that entry, leaving larger
	/// entries such as uint.MaxValue unchanged. Example: lookup [2, 0, 1] turns [1, 5, 2] into [0,
	/// 5, 1].
	/// </summary>
	private static void GatherIndicesCore(devDept.Meshing.dense1D_uint indices, devDept.Meshing.dense1D_uint lookup)
	{
		uint indexCount = indices.size();
		uint lookupCount = lookup.size();
		uint lookupStart = lookup.begin();
		uint it = indices.begin();
		uint k = 0u;
		while (k < indexCount)
		{
			if (indices.getAt(it) < lookupCount)
			{
				indices.insert(it, lookup.getAt(lookupStart + indices.getAt(it)));
			}
			k++;
			it++;
		}
	}

	public static void GatherIndicesInPlace(devDept.Meshing.dense1D_uint indices, devDept.Meshing.dense1D_uint lookup)
	{
		GatherIndicesCore(indices, lookup);
	}

	/// <summary>
	/// Moves values[k] to position offsets[k] for each k below the shorter length, writing into a
	/// copy so that reads always see the original values; positions that no offset targets keep
	/// their old entry. Example: [a, b, c] with offsets [2, 0, 1] becomes [b, c, a]. Out-of-range
	/// offsets are ignored; returns -199 if the copy fails.
	/// </summary>
	public static int PermuteByOffsets(devDept.Meshing.dense1D_uint values, devDept.Meshing.dense1D_uint offsets)
	{
		devDept.Meshing.dense1D_uint copy = new devDept.Meshing.dense1D_uint();
		uint valueCount = values.size();
		uint count = Math.Min(offsets.size(), valueCount);
		if (values.empty())
		{
			return 0;
		}
		if (!copy.copy(values))
		{
			return -199;
		}
		uint offsetIt = offsets.begin();
		uint valueIt = values.begin();
		uint copyStart = copy.begin();
		uint k = 0u;
		while (k < count)
		{
			uint offset = offsets.getAt(offsetIt);
			if (offset < valueCount && offset != k)
			{
				copy.insert(copyStart + offset, values.getAt(valueIt));
			}
			k++;
			offsetIt++;
			valueIt++;
		}
		values.copy(copy);
		return 0;
	}

	/// <summary>
	/// Keeps, in place and in order, the first occurrence of each value in [first, last) not
	/// already marked in seen, marks it, and returns the new end. Marks persist in seen, so values
	/// kept by an earlier call are dropped by a later one. Example: [4, 2, 4, 7] with nothing
	/// marked becomes [4, 2, 7] and returns first + 3.
	/// </summary>
	public static uint CompactUnmarked(uint first, uint last, devDept.Meshing.dense1D_uint values, CapacityTracker seen)
	{
		uint write = first;
		for (uint read = first; read < last; read++)
		{
			if (!seen.IsMarked(values.getAt(read)))
			{
				seen.Mark(values.getAt(read));
				if (write < read)
				{
					values.insert(write, values.getAt(read));
				}
				write++;
			}
		}
		return write;
	}

	/// <summary>
	/// Sums independent per-element hashes, so the result ignores order: [1, 2] and [2, 1] hash
	/// alike.
	/// </summary>
	public static ulong HashArrayRange(uint start, uint[] values, uint count)
	{
		ulong hash = 0uL;
		while (count-- != 0)
		{
			hash += Fnv1aHashStep(values[(int)start]);
			start++;
		}
		return hash;
	}

	/// <summary>
	/// Chains each element into the running hash, so unlike HashArrayRange the order of elements
	/// changes the result.
	/// </summary>
	public static uint HashArrayRangeFnv32(uint start, uint[] values, uint count)
	{
		uint hash = 2166136261u;
		while (count-- != 0)
		{
			hash = (hash ^ values[(int)start]) * 16777619u;
			start++;
		}
		return hash;
	}

	/// <summary>
	/// Doubles from 8 up to the first power of two not below required and returns one less, a value
	/// with all low bits set: 20 gives 31, and anything up to 8 gives 7.
	/// </summary>
	public static int RoundUpCapacity(int required)
	{
		int minimum = 8;
		int limit = int.MaxValue;
		int capacity = minimum;
		while (capacity < required && capacity < limit)
		{
			capacity *= 2;
		}
		return capacity - 1;
	}

	/// <summary>
	/// Keeps the values of the sorted run [first, last) that do not occur in the sorted run
	/// [otherFirst, otherLast), compacting them to the front and returning the new end. If either
	/// run is empty, it returns last and leaves values untouched. Example: [1, 3, 5, 7] against [3,
	/// 7] leaves [1, 5] and returns first + 2.
	/// </summary>
	public static uint MergeSortedRuns(uint first, uint last, devDept.Meshing.dense1D_uint values, uint otherFirst, uint otherLast, devDept.Meshing.dense1D_uint other)
	{
		if (first == last || otherFirst == otherLast)
		{
			return last;
		}
		uint write = first;
		while (first < last && otherFirst < otherLast)
		{
			if (values.getAt(first) < other.getAt(otherFirst))
			{
				if (write < first)
				{
					values.insert(write, values.getAt(first));
				}
				write++;
				first++;
				continue;
			}
			// An equal pair advances only first, so every copy of a value present in other is
			// dropped.
			if (other.getAt(otherFirst) < values.getAt(first))
			{
				otherFirst++;
				continue;
			}
			first++;
		}
		while (first < last)
		{
			if (write < first)
			{
				values.insert(write, values.getAt(first));
			}
			write++;
			first++;
		}
		return write;
	}

	/// <summary>
	/// Appends each entry of source in [first, last) that filter allows to output, and returns
	/// count increased by the number appended.
	/// </summary>
	public static uint CollectMatchingValues(uint first, uint last, SparseColumnMatrix source, uint count, devDept.Meshing.dense1D_uint output, ActiveSet filter)
	{
		for (; first < last; first++)
		{
			if (filter.IsIndexAllowed(source.getAt(first)))
			{
				output.push_back(source.getAt(first));
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Moves the values of [first, last) that also occur in the sorted run of other to the front by
	/// swapping, so the rejected values remain after the returned end in a changed order. A match
	/// does not advance otherFirst, so repeated values all match one entry of other. Example: [1,
	/// 3, 5, 7] with [3, 4, 7] becomes [3, 7, 5, 1] and returns first + 2.
	/// </summary>
	public static uint IntersectSortedRuns(uint first, uint last, devDept.Meshing.dense1D_uint values, uint otherFirst, uint otherLast, devDept.Meshing.dense1D_uint other)
	{
		uint write = first;
		while (first < last && otherFirst < otherLast)
		{
			uint value = values.getAt(first);
			if (value < other.getAt(otherFirst))
			{
				first++;
				continue;
			}
			if (other.getAt(otherFirst) < value)
			{
				otherFirst++;
				continue;
			}
			if (write < first)
			{
				ArrayAlgorithms.SwapDense1DElements(write, first, values);
			}
			write++;
			first++;
		}
		return write;
	}

	/// <summary>
	/// Records indices into a set supplied by the caller, so the caller sees every Add.
	/// </summary>
	internal sealed class UniqueIndexFilter
	{
		protected HashSet<uint> SeenIndices;

		public UniqueIndexFilter(HashSet<uint> seenIndices)
		{
			SeenIndices = seenIndices;
		}

		public void Add(uint index)
		{
			SeenIndices.Add(index);
		}
	}

	/// <summary>
	/// Holds the caller's list and tracker, so appends and marks made here are visible through
	/// both.
	/// </summary>
	internal sealed class SelectionState
	{
		private CapacityTracker tracker;

		private devDept.Meshing.dense1D_uint indices;

		public SelectionState(devDept.Meshing.dense1D_uint indices, CapacityTracker tracker)
		{
			this.indices = indices;
			this.tracker = tracker;
		}

		/// <summary>Appends the index the first time it is seen, marking it in the tracker.</summary>
		public void Add(uint index)
		{
			if (!tracker.IsMarked(index))
			{
				tracker.Mark(index);
				indices.push_back(index);
			}
		}
	}
}

/*
 * Represents a mesh edge as a pair of node indices into a point matrix, and hosts static segment
 * geometry that works on coordinate columns of a dense2D. The geometry covers lengths, midpoints,
 * parameters along an edge, point-to-edge and edge-to-edge closest points, and a tolerance-based
 * clip test that decides whether two edges touch. Instance methods pass this key's index array
 * with offset 0, so the same helpers also serve packed node arrays at other offsets. Most
 * distances returned are squared. The nested comparers either order keys lexicographically or
 * match them as unordered node pairs.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;

internal sealed partial class EdgeKey : ElementNode
{
	/// <summary>
	/// NBR_NODES (2) is the node count every key reports and the number of entries taken from a
	/// packed source.
	/// </summary>
	public enum EdgeKeyLimits
	{
		NBR_NODES = 2,
		NBR_BOUNDARIES = 2,
		NBR_EDGES = 1
	}
	public EdgeKey()
	{
		this.indices = new uint[2];
	}
	public EdgeKey(EdgeKey other)
	{
		this.indices = new uint[]{other.ValueAt(0U), other.ValueAt(1U)};
		//  Cloning
	}
	/// <summary>
	/// Both ends hold the same node, so IsValid reports false for this key.
	/// </summary>
	public EdgeKey(uint node)
	{
		uint value = node;
		this.indices = new uint[]{value, value};
	}
	public EdgeKey(uint first, uint second)
	{
		uint firstNode = first;	uint secondNode = second;
		this.indices = new uint[]{firstNode, secondNode};
	}
	public EdgeKey(uint[] nodes)
	{
		this.indices = new uint[0];
	}
	/// <summary>
	/// Takes the NBR_NODES entries of source starting at offset as the two ends.
	/// </summary>
	public EdgeKey(uint offset, dense1D_uint source)
	{
		this.indices = ArrayFactory2.ExtractArray(offset, source, Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES));
	}
	public uint NodeCount()
	{
		return Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
	}
	public uint VertexCount()
	{
		return Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
	}
	public uint First()
	{
		return this.indices[0U];
	}
	public uint Second()
	{
		return this.indices[1U];
	}
	public uint ValueAt(uint index)
	{
		return this.indices[Convert.ToInt32(index)];
	}
	public void SetValueAt(uint index, uint value)
	{
		this.indices[Convert.ToInt32(index)] = value;
	}
	public void GetPair(ref uint first, ref uint second)
	{
		first = this.indices[0U];
		second = this.indices[1U];
	}
	/// <summary>
	/// Returns 0 or 1 for the matching end, checking the first end first, or UInt32.MaxValue when
	/// node is neither end.
	/// </summary>
	public uint IndexOf(uint node)
	{
		return EdgeKey.FindSide(node, 0U, this.indices);
	}
	public void Swap()
	{
		ArrayAlgorithms.SwapUintArrayElements(0U, 1U, this.indices);
	}
	public bool IsValid()
	{
		return EdgeKey.HasRange(0U, this.indices);
	}
	/// <summary>
	/// Returns the squared distance between the two ends; Length below takes its square root.
	/// </summary>
	public double Distance(dense2D points)
	{
		uint first = this.indices[0U];
		uint second = this.indices[1U];
		return EdgeKey.SquaredLength(points, first, second);
	}
	public double Length(dense2D points)
	{
		uint first = this.indices[0U];
		uint second = this.indices[1U];
		return EdgeKey.EuclideanLength(points, first, second);
	}
	public void FillDistances(dense2D points, double[] result)
	{
		EdgeKey.FillSegmentSquares(points, this.indices[0U], this.indices[1U], result);
	}
	/// <summary>
	/// A result of length 2 takes the two-component kernel and any other length takes the
	/// three-component one; both combine the two ends with factor 0.5.
	/// </summary>
	public void FillLengths(dense2D points, double[] result)
	{
		if (result.Length == 2)
		{
			EdgeKey.FillEdgeDistances(points, 0U, this.indices, result);
		}
		else
		{
			EdgeKey.FillEdgeLengths(points, 0U, this.indices, result);
		}
	}
	public double ComputeOffset(dense2D points, double[] point)
	{
		return EdgeKey.ComputeEdgeOffset(points, 0U, this.indices, point);
	}
	public bool Intersects(dense2D points, EdgeKey other, double tolerance, bool absolute)
	{
		return EdgeKey.IsEdgeInside(points, 0U, this.indices, other, tolerance, absolute);
	}
	/// <summary>
	/// Returns the squared distance from point to this edge; the projection parameter is computed
	/// and then dropped.
	/// </summary>
	public double ComputeAngle(dense2D points, double[] point)
	{
		double parameter = 0;
		return EdgeKey.ProjectOntoEdgeAt(points, 0U, this.indices, point, ref parameter);
	}
	/// <summary>
	/// Fills result with the point on this edge closest to other and returns their squared
	/// distance, with both parameters clamped to [0, 1].
	/// </summary>
	public double Project(dense2D points, EdgeKey other, double[] result)
	{
		double firstParameter = 0;
		double secondParameter = 0;
		return EdgeKey.ClampedEdgeClosestPoint(points, 0U, this.indices, 0U, other.indices, ref firstParameter, ref secondParameter, result);
	}
	public uint EdgeNodeCount(uint edge)
	{
		return Convert.ToUInt32(EdgeKey.EdgeKeyLimits.NBR_NODES);
	}
	/// <summary>
	/// True when the ends at offset and offset + 1 differ, so a degenerate edge is invalid.
	/// </summary>
	public static bool HasRange(uint offset, uint[] nodes)
	{
		return !(nodes[Convert.ToInt32(offset)] == nodes[Convert.ToInt32((offset + 1U))]);
	}
	public static uint FindSide(uint node, uint offset, uint[] nodes)
	{
		uint side = System.UInt32.MaxValue;
		if (node == nodes[Convert.ToInt32(offset)])
		{
			side = 0U;
		}
		else if (node == nodes[Convert.ToInt32((offset + 1U))])
		{
			side = 1U;
		}
		return side;
	}
	/// <summary>
	/// Writes two consecutive node entries from source into target at position and returns position
	/// + 2, so calls can be chained to pack several edges.
	/// </summary>
	public static uint CopyNodes(uint edge, uint offset, dense2D_uint source, uint position, uint[] target)
	{
		target[Convert.ToInt32(position)] = source.getAt(offset);
		position++;
		target[Convert.ToInt32(position)] = source.getAt((offset + 1U));
		position++;
		return position;
	}
	/// <summary>
	/// Only point matrices with 2 or 3 rows are handled; any other row count gives 0.
	/// </summary>
	public static double SquaredLength(dense2D points, uint first, uint second)
	{
		uint firstColumn = points.data_col(first);
		uint secondColumn = points.data_col(second);
		double result = 0;
		if (points.rows() == 2U)
		{
			result = VectorKernels.SquaredDistancePair(secondColumn, points, firstColumn, points);
		}
		else if (points.rows() == 3U)
		{
			result = VectorKernels.SquaredDistanceTriple(secondColumn, points, firstColumn, points);
		}
		return result;
	}
	public static double EuclideanLength(dense2D points, uint first, uint second)
	{
		return System.Math.Sqrt(EdgeKey.SquaredLength(points, first, second));
	}
	public static void FillSegmentSquares(dense2D points, uint first, uint second, double[] result)
	{
		uint firstColumn = points.data_col(first);
		VectorKernels.DifferenceTriple(points.data_col(second), points, firstColumn, points, 0U, result);
	}
	public static void FillEdgeDistances(dense2D points, uint offset, uint[] nodes, double[] result)
	{
		uint firstColumn = points.data_col(nodes[Convert.ToInt32(offset)]);
		uint secondColumn = points.data_col(nodes[Convert.ToInt32((offset + 1U))]);
		VectorKernels.ScaleSumPair(0.5, firstColumn, points, secondColumn, points, 0U, result);
	}
	public static void FillEdgeLengths(dense2D points, uint offset, uint[] nodes, double[] result)
	{
		uint firstColumn = points.data_col(nodes[Convert.ToInt32(offset)]);
		uint secondColumn = points.data_col(nodes[Convert.ToInt32((offset + 1U))]);
		VectorKernels.ScaleSumTriple(0.5, firstColumn, points, secondColumn, points, 0U, result);
	}
	/// <summary>
	/// Interpolates from the nearer end so the weight passed never exceeds 0.5; for example,
	/// parameter 0.75 interpolates 0.25 from end back toward start.
	/// </summary>
	public static void InterpolateSegment(double parameter, double[] start, double[] end, double[] result)
	{
		if (parameter < 0.5)
		{
			VectorKernels.Interpolate(parameter, start, end, result);
		}
		else
		{
			VectorKernels.Interpolate((1.0 - parameter), end, start, result);
		}
	}
	/// <summary>
	/// Returns the unclamped parameter t of the point's projection onto the line through start and
	/// end, where 0 is start and 1 is end. A zero-length edge gives Double.MaxValue.
	/// </summary>
	public static double ComputeEdgeParameter(double[] start, double[] end, double[] point)
	{
		double[] direction = new double[start.Length];
		double lengthSquared = 0;
		double result = System.Double.MaxValue;
		VectorKernels.Difference(end, start, direction);
		lengthSquared = VectorKernels2.SquaredNormArray(direction);
		if ((lengthSquared == 0))
		{
			return result;
		}
		// Measures from the nearer end, and both forms give the same t. Example: start (0,0,0),
		// end (2,0,0), point (1.5,1,0). End is nearer, dot((−0.5,1,0),(2,0,0)) = −1, −1/4 = −0.25,
		// so t = 1 − 0.25 = 0.75.
		if (VectorKernels.SquaredDistance(start, point) <= VectorKernels.SquaredDistance(end, point))
		{
			result = VectorKernels.DifferenceDotAll(point, start, direction) / lengthSquared;
		}
		else
		{
			result = 1.0 + VectorKernels.DifferenceDotAll(point, end, direction) / lengthSquared;
		}
		return result;
	}
	public static double ComputeEdgeOffset(dense2D points, uint offset, uint[] nodes, double[] point)
	{
		double[] start = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32(offset)]), (dense1D)(points), 3U);
		double[] end = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32((offset + 1U))]), (dense1D)(points), 3U);
		return EdgeKey.ComputeEdgeParameter(start, end, point);
	}
	/// <summary>
	/// Finds the closest points of the two infinite lines. param1 and param2 are positions along
	/// each segment (0 at start, 1 at end), and the return value is the squared gap between those
	/// points. Parallel lines set both parameters to Double.MaxValue and return a squared
	/// separation instead.
	/// </summary>
	public static double ClosestPoint(double[] start1, double[] end1, double[] start2, double[] end2, ref bool parallel, ref double param1, ref double param2)
	{
		double distance = 0;
		double[] gap = new double[3];
		double[] direction1 = new double[3];
		double[] direction2 = new double[3];
		VectorKernels.Difference(end1, start1, direction1);
		VectorKernels.Difference(end2, start2, direction2);
		VectorKernels.Difference(direction2, direction1, gap);
		double length1 = VectorKernels2.SquaredNormArray(direction1);
		double length2 = VectorKernels2.SquaredNormArray(direction2);
		double gapLength = VectorKernels2.SquaredNormArray(gap);
		double startStart = 0;
		double startEnd = 0;
		double endStart = 0;
		double endEnd = 0;
		bool fromEnd1 = false;
		bool fromEnd2 = false;
		// d1 × d2 equals d1 × (d2 − d1) and also (d2 − d1) × d2, so the test uses the two shortest
		// of the three vectors to limit cancellation. Measured against products of squared norms,
		// an angle whose squared sine is at most 1e-24 counts as parallel.
		if (gapLength > Math.Min(length1, length2))
		{
			distance = VectorKernels.CrossScalar(direction1, direction2);
			parallel = distance <= (1E-24 * (length1 * length2));
		}
		else if (length2 > length1)
		{
			distance = VectorKernels.CrossScalar(direction1, gap);
			parallel = distance <= (1E-24 * (length1 * gapLength));
		}
		else
		{
			distance = VectorKernels.CrossScalar(direction2, gap);
			parallel = distance <= (1E-24 * (length2 * gapLength));
		}
		startStart = VectorKernels.SquaredDistance(start1, start2);
		startEnd = VectorKernels.SquaredDistance(start1, end2);
		endStart = VectorKernels.SquaredDistance(end1, start2);
		endEnd = VectorKernels.SquaredDistance(end1, end2);
		// Parameters are solved relative to the closest pair of endpoints, which keeps the gap
		// vector short; a tie among the four distances falls through to the end–end pair.
		if ((startStart < startEnd) && (startStart < endStart) && (startStart < endEnd))
		{
			VectorKernels.Difference(start2, start1, gap);
		}
		else if ((startEnd < startStart) && (startEnd < endStart) && (startEnd < endEnd))
		{
			VectorKernels.Difference(end2, start1, gap);
			fromEnd2 = true;
		}
		else if ((endStart < startStart) && (endStart < startEnd) && (endStart < endEnd))
		{
			VectorKernels.Difference(start2, end1, gap);
			fromEnd1 = true;
		}
		else
		{
			VectorKernels.Difference(end2, end1, gap);
			fromEnd1 = fromEnd2 = true;
		}
		// distance holds |d1|²|d2|² − (d1·d2)², the shared denominator of both parameter formulas,
		// so its reciprocal is taken once.
		if (!parallel)
		{
			distance = 1.0 / distance;
			double dot12 = VectorKernels.DotAll(direction1, direction2);
			double dot1Gap = VectorKernels.DotAll(direction1, gap);
			double dot2Gap = VectorKernels.DotAll(direction2, gap);
			double numerator1 = length2 * dot1Gap - dot12 * dot2Gap;
			double numerator2 = dot12 * dot1Gap - length1 * dot2Gap;
			param1 = numerator1 * distance;
			param2 = numerator2 * distance;
			// gap − param1·d1 + param2·d2 is the vector between the two closest points; the
			// smaller of the two terms is added first.
			if (Math.Abs(param1 * length1) <= Math.Abs(param2 * length2))
			{
				VectorKernels.ScaleRangeAdd(-param1, 0U, direction1, 0U, gap);
				VectorKernels.ScaleRangeAdd(param2, 0U, direction2, 0U, gap);
			}
			else
			{
				VectorKernels.ScaleRangeAdd(param2, 0U, direction2, 0U, gap);
				VectorKernels.ScaleRangeAdd(-param1, 0U, direction1, 0U, gap);
			}
			distance = VectorKernels2.SquaredNormArray(gap);
			// A parameter measured from an end is shifted by 1 so that it counts from the start
			// again.
			if (fromEnd1)
			{
				param1 = param1 + 1.0;
			}
			if (fromEnd2)
			{
				param2 = param2 + 1.0;
			}
		}
		else
		{
			// For parallel lines, the result is the squared distance from the gap to the longer
			// line, |gap × d|² / |d|².
			param1 = param2 = System.Double.MaxValue;
			distance = 0;
			if (length1 > length2)
			{
				distance = VectorKernels.CrossScalar(gap, direction1) / length1;
			}
			if (length2 > length1)
			{
				distance = VectorKernels.CrossScalar(gap, direction2) / length2;
			}
		}
		return distance;
	}
	/// <summary>
	/// Clamps the line solution to both segments. An out-of-range param1 is replaced by projecting
	/// that end of segment 1 onto segment 2. param2 is then checked the same way and may overwrite
	/// param1 and distance. point receives the position at param1 on segment 1. Parallel input
	/// starts with both parameters at Double.MaxValue, so the first step projects end1.
	/// </summary>
	public static double ClampedClosestPoint(double[] start1, double[] end1, double[] start2, double[] end2, ref double param1, ref double param2, double[] point)
	{
		double distance = 0;
		bool parallel = false;
		distance = EdgeKey.ClosestPoint(start1, end1, start2, end2, ref parallel, ref param1, ref param2);
		if (param1 < 0)
		{
			param1 = 0;
			distance = EdgeKey.ProjectOntoEdge(start2, end2, start1, ref param2);
		}
		else if (param1 > 1.0)
		{
			param1 = 1.0;
			distance = EdgeKey.ProjectOntoEdge(start2, end2, end1, ref param2);
		}
		// Uses <= 0 rather than < 0, so a param2 of exactly 0 is also re-projected.
		if (param2 <= 0)
		{
			param2 = 0;
			distance = EdgeKey.ProjectOntoEdge(start1, end1, start2, ref param1);
		}
		else if (param2 >= 1.0)
		{
			param2 = 1.0;
			distance = EdgeKey.ProjectOntoEdge(start1, end1, end2, ref param1);
		}
		EdgeKey.InterpolateSegment(param1, start1, end1, point);
		return distance;
	}
	public static double ClampedEdgeClosestPoint(dense2D points, uint offset1, uint[] nodes1, uint offset2, uint[] nodes2, ref double param1, ref double param2, double[] point)
	{
		double[] start1 = ArrayFactory.CreateColumnVector(points.data_col(nodes1[Convert.ToInt32(offset1)]), (dense1D)(points), 3U);
		double[] end1 = ArrayFactory.CreateColumnVector(points.data_col(nodes1[Convert.ToInt32((offset1 + 1U))]), (dense1D)(points), 3U);
		double[] start2 = ArrayFactory.CreateColumnVector(points.data_col(nodes2[Convert.ToInt32(offset2)]), (dense1D)(points), 3U);
		double[] end2 = ArrayFactory.CreateColumnVector(points.data_col(nodes2[Convert.ToInt32((offset2 + 1U))]), (dense1D)(points), 3U);
		return EdgeKey.ClampedClosestPoint(start1, end1, start2, end2, ref param1, ref param2, point);
	}
	/// <summary>
	/// Decides whether two segments touch within tolerance. onFirst and onSecond say the closest
	/// points lie within each segment's distance and parameter limits. overlapping marks parallel
	/// segments that share a stretch.
	/// </summary>
	public static void ClipSegment(double[] start1, double[] end1, double[] start2, double[] end2, ref double param1, ref double param2, double[] point, double tolerance, bool absolute, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double tolerance1 = 0;
		double limit1 = 0;
		double limit2 = 0;
		double tolerance2 = 0;
		double toleranceSquared = tolerance * tolerance;
		tolerance1 = tolerance;
		tolerance2 = tolerance;
		bool parallel = false;
		distance = System.Double.MaxValue;
		overlapping = false;
		onSecond = false;
		onFirst = false;
		limit1 = VectorKernels.SquaredDistance(start1, end1);
		limit2 = VectorKernels.SquaredDistance(start2, end2);
		// With absolute set, each distance limit is tolerance² scaled by that segment's squared
		// length, and the parameter tolerances stay at tolerance. Otherwise the distance limit is
		// tolerance² and the parameter tolerance is divided by the segment length, so tolerance
		// 0.01 on a segment of length 2 gives 0.005.
		if (absolute)
		{
			limit1 = limit1 * toleranceSquared;
			limit2 = limit2 * toleranceSquared;
		}
		else
		{
			// A zero-length segment cannot be normalized, so it returns with both parameters and
			// distance at Double.MaxValue and all flags false.
			if (((limit1 == 0) || (limit2 == 0)))
			{
				param1 = param2 = System.Double.MaxValue;
				return;
			}
			tolerance1 = tolerance1 / Math.Sqrt(limit1);
			tolerance2 = tolerance2 / Math.Sqrt(limit2);
			limit1 = limit2 = toleranceSquared;
		}
		distance = EdgeKey.ClosestPoint(start1, end1, start2, end2, ref parallel, ref param1, ref param2);
		// The clamping matches ClampedClosestPoint: after the first clamp param1 lies in [0, 1],
		// so the second test on param1 does not fire.
		if (param1 < 0)
		{
			param1 = 0;
			distance = EdgeKey.ProjectOntoEdge(start2, end2, start1, ref param2);
		}
		if (param1 > 1.0)
		{
			param1 = 1.0;
			distance = EdgeKey.ProjectOntoEdge(start2, end2, end1, ref param2);
		}
		if (param2 <= 0)
		{
			param2 = 0;
			distance = EdgeKey.ProjectOntoEdge(start1, end1, start2, ref param1);
		}
		if (param2 >= 1.0)
		{
			param2 = 1.0;
			distance = EdgeKey.ProjectOntoEdge(start1, end1, end2, ref param1);
		}
		EdgeKey.InterpolateSegment(param1, start1, end1, point);
		onFirst = ((distance <= limit1) && ((param1 >= -tolerance1) && (param1 <= (1.0 + tolerance1))));
		onSecond = ((distance <= limit2) && ((param2 >= -tolerance2) && (param2 <= (1.0 + tolerance2))));
		overlapping = (onFirst & onSecond & parallel);
		// For an overlap, start2 and end2 are projected onto segment 1 to get the shared interval,
		// sorted so that param1 ≤ param2. It counts only if it reaches inside (0, 1) and is longer
		// than tolerance1. point is then the start of that interval, and param2 is overwritten
		// with that point's parameter on segment 2.
		if (overlapping)
		{
			EdgeKey.ProjectOntoEdge(start1, end1, start2, ref param1);
			EdgeKey.ProjectOntoEdge(start1, end1, end2, ref param2);
			if (param1 > param2)
			{
				ArrayAlgorithms.SwapValues(ref param1, ref param2);
			}
			overlapping = ((param1 < (1.0 - tolerance1)) && ((param2 > tolerance1) && ((param2 - param1) > tolerance1)));
			EdgeKey.InterpolateSegment(param1, start1, end1, point);
			EdgeKey.ProjectOntoEdge(start2, end2, point, ref param2);
		}
	}
	/// <summary>
	/// Tests this edge, taken from nodes at offset, against other. point is passed by ref because
	/// the same-edge case replaces it with the start vector.
	/// </summary>
	public static void ClipEdge(dense2D points, uint offset, uint[] nodes, EdgeKey other, ref double param1, ref double param2, ref double[] point, double tolerance, bool absolute, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double[] start1 = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32(offset)]), (dense1D)(points), 3U);
		double[] end1 = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32((offset + 1U))]), (dense1D)(points), 3U);
		double[] start2 = ArrayFactory.CreateColumnVector(points.data_col(other.ValueAt(0U)), (dense1D)(points), 3U);
		double[] end2 = ArrayFactory.CreateColumnVector(points.data_col(other.ValueAt(1U)), (dense1D)(points), 3U);
		// Both nodes lying on other means the same edge in either order. It returns with
		// everything zeroed and false, leaving overlapping as passed.
		if (((other.IndexOf(nodes[Convert.ToInt32(offset)]) != System.UInt32.MaxValue) && (other.IndexOf(nodes[Convert.ToInt32((offset + 1U))]) != System.UInt32.MaxValue)))
		{
			onSecond = false;
			onFirst = false;
			distance = 0;
			param2 = 0;
			param1 = 0;
			point = start1;
			return;
		}
		EdgeKey.ClipSegment(start1, end1, start2, end2, ref param1, ref param2, point, tolerance, absolute, ref distance, ref onFirst, ref onSecond, ref overlapping);
		if ((onFirst & onSecond))
		{
			if (!overlapping)
			{
				// Edges that meet only at a shared node do not count as touching, so a
				// non-overlapping hit is cleared when one node is common.
				if (((other.IndexOf(nodes[Convert.ToInt32(offset)]) != System.UInt32.MaxValue) || (other.IndexOf(nodes[Convert.ToInt32((offset + 1U))]) != System.UInt32.MaxValue)))
				{
					onSecond = false;
					onFirst = false;
				}
			}
		}
	}
	/// <summary>
	/// True when ClipEdge finds the two edges touching within tolerance. The point buffer is sized
	/// to the matrix's row count and is discarded.
	/// </summary>
	public static bool IsEdgeInside(dense2D points, uint offset, uint[] nodes, EdgeKey other, double tolerance, bool absolute)
	{
		bool onFirst = false;
		bool onSecond = false;
		double param1 = 0;
		double param2 = 0;
		double distance = 0;
		bool overlapping = false;
		if (points.rows() == 2U)
		{
			double[] point = new double[2];
			EdgeKey.ClipEdge(points, offset, nodes, other, ref param1, ref param2, ref point, tolerance, absolute, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		else
		{
			double[] point = new double[3];
			EdgeKey.ClipEdge(points, offset, nodes, other, ref param1, ref param2, ref point, tolerance, absolute, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		return (onFirst & onSecond);
	}
	/// <summary>
	/// Projects point onto the segment, returning the squared distance with parameter in [0, 1].
	/// Example: start (0,0,0), end (4,0,0), point (3,1,0). End is nearer, offset = end − point =
	/// (1,−1,0), and the dot product is 4, inside (0, 16). |d × offset|² = 16, so distance = 16/16
	/// = 1 and parameter = 1 − 4/16 = 0.75.
	/// </summary>
	public static double ProjectOntoEdge(double[] start, double[] end, double[] point, ref double parameter)
	{
		double startDistance = VectorKernels.SquaredDistance(start, point);
		double endDistance = VectorKernels.SquaredDistance(end, point);
		double distance = 0;
		double lengthSquared = 0;
		double[] direction = new double[3];
		double[] offset = new double[3];
		VectorKernels.Difference(end, start, direction);
		lengthSquared = VectorKernels2.SquaredNormArray(direction);
		if (startDistance <= endDistance)
		{
			VectorKernels.Difference(point, start, offset);
		}
		else
		{
			VectorKernels.Difference(end, point, offset);
		}
		parameter = VectorKernels.DotAll(direction, offset);
		// Outside the open range, the nearer end is the closest point. A zero-length edge always
		// takes this path, so there is no division by zero.
		if ((parameter > 0) && (parameter < lengthSquared))
		{
			distance = VectorKernels.CrossScalar(direction, offset);
			lengthSquared = 1.0 / lengthSquared;
			distance = distance * lengthSquared;
			parameter = parameter * lengthSquared;
			if (startDistance > endDistance)
			{
				parameter = 1.0 - parameter;
			}
			MeshUtils.ClampInPlace(ref parameter, 0, 1.0);
		}
		else if (startDistance <= endDistance)
		{
			distance = startDistance;
			parameter = 0;
		}
		else
		{
			distance = endDistance;
			parameter = 1.0;
		}
		return distance;
	}
	public static double ProjectOntoEdgeAt(dense2D points, uint offset, uint[] nodes, double[] point, ref double parameter)
	{
		double[] start = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32(offset)]), (dense1D)(points), 3U);
		double[] end = ArrayFactory.CreateColumnVector(points.data_col(nodes[Convert.ToInt32((offset + 1U))]), (dense1D)(points), 3U);
		return EdgeKey.ProjectOntoEdge(start, end, point, ref parameter);
	}
	/// <summary>Orders node lists lexicographically: -1, 0 or 1.</summary>
	public static int CompareNodes(uint[] first, uint[] second)
	{
		int count = Math.Min(first.Length, second.Length);
		for (int k = 0; k < count; k++)
		{
			if (first[k] != second[k])
			{
				return first[k] < second[k] ? -1 : 1;
			}
		}
		return first.Length.CompareTo(second.Length);
	}
	/// <summary>
	/// Orders keys lexicographically by node indices, so (1, 2) sorts before (2, 1) and the two are
	/// distinct.
	/// </summary>
	internal sealed class NodeComparer : System.Collections.Generic.IComparer<EdgeKey>
	{
		public int Compare(EdgeKey first, EdgeKey second)
		{
			return EdgeKey.CompareNodes(first.indices, second.indices);
		}
	}
	/// <summary>
	/// Matches edges as unordered node pairs for a hash set whose hash is masked to Capacity slots.
	/// </summary>
	internal sealed class EdgeComparer : IEqualityComparer<EdgeKey>
	{
		public int Mask;
		public int Count;
		public int Capacity;
		public EdgeKey LastKey;
		public EdgeComparer(int capacity = 1 << 3)
		{
			this.Mask = MeshUtils.RoundUpCapacity(capacity);
			this.Capacity = Mask + 1;
			this.Count = 0;
		}
		/// <summary>
		/// Keys are equal when Compare is nonzero, meaning the same nodes in either order; LastKey
		/// keeps first on a match and second otherwise.
		/// </summary>
		public bool Equals(EdgeKey first, EdgeKey second)
		{
			if (EdgeKey.NodeCompareHelper.Compare(first, second) != 0)
			{
				LastKey = first;
				return true;
			}
			LastKey = second;
			return false;
		}
		public int GetHashCode(EdgeKey key)
		{
			// Hashes the whole index array and keeps only the bits under Mask.
			return (int)MeshUtils.HashArrayRange(0U, key.indices, (uint)(key.indices.Length)) & Mask;
		}
		/// <summary>
		/// Sizes the table for the given number of keys; the set built next starts empty, so the
		/// count starts again at 0.
		/// </summary>
		public void Reserve(int capacity)
		{
			this.Mask = MeshUtils.RoundUpCapacity(capacity);
			this.Capacity = Mask + 1;
			this.Count = 0;
		}
		/// <summary>
		/// Doubles the table once Count outgrows it; true tells the caller to re-add its keys so
		/// they are hashed under the new mask.
		/// </summary>
		public bool NeedsRehash()
		{
			if (Count <= Capacity)
			{
				return false;
			}
			this.Mask = MeshUtils.RoundUpCapacity(2 * Capacity);
			this.Capacity = Mask + 1;
			return true;
		}
	}
	internal sealed partial class NodeOrderComparer : System.Collections.Generic.IComparer<EdgeKey>
	{
		public int Compare(EdgeKey first, EdgeKey second)
		{
			return EdgeKey.CompareNodes(first.indices, second.indices);
		}
		public static bool IsLess(EdgeKey first, EdgeKey second)
		{
			return EdgeKey.CompareNodes(first.indices, second.indices) < 0;
		}
	}
	internal sealed partial class NodeCompareHelper
	{
		/// <summary>
		/// 1 when both keys hold the same two nodes in the same order, -1 when in the opposite
		/// order, 0 when the nodes differ.
		/// </summary>
		public static int Compare(ElementNode first, ElementNode second)
		{
			// Only entries 0 and 1 of each array are read, so both must hold at least two indices.
			uint[] a = first.GetIndices();
			uint[] b = second.GetIndices();
			if (a[0] == b[0] && a[1] == b[1])
			{
				return 1;
			}
			if (a[0] == b[1] && a[1] == b[0])
			{
				return -1;
			}
			return 0;
		}
	}
	internal sealed class KeyHelper
	{
		/// <summary>True when both keys hold the same nodes in the same order.</summary>
		public static bool IsOrdered(EdgeKey first, EdgeKey second)
		{
			return NodeCompareHelper.Compare(first, second) == 1;
		}
	}
}

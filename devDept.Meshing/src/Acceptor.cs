/*
 * Measures paths between two points through a triangulated mesh, using the base locator to find
 * the element that holds each point. A path is built in four parallel buffers: points, values,
 * indices and cumulative lengths. BuildPath, SamplePath and WalkPath clear and refill them, so
 * after each call the last entry of pathLengths is the path's total measure. WalkPath crosses
 * faces from element to neighbour along the straight segment. When that fails, SamplePath locates
 * evenly spaced points instead, and if that fails too, the path shrinks to its two end points. In
 * direct mode the measure comes from SegmentMath with no mesh lookup.
 */
using System;
using devDept.Meshing;

internal sealed class Acceptor : TriangleLocator
{
    /// <summary>
    /// Size is the number of coordinates per point: SamplePath uses it to interpolate samples and
    /// to set the row count of pathPoints.
    /// </summary>
    public enum SimplexDimension
	{
		Size = 3
    }
	private readonly ElementSet values;
    /// <summary>
    /// Node coordinates and element connectivity are read once from the locator. WalkPath takes
    /// element columns from triangles and node columns from points.
    /// </summary>
    private readonly dense2D points;
    private readonly dense2D_uint triangles;
	private bool directMode;
	/// <summary>
	/// Used by TryStep only after this acceptor's own Locate has failed.
	/// </summary>
	private Acceptor fallback;
	private SegmentMath segmentMath;
    /// <summary>
    /// Supplies the face at which WalkPath begins each element's face loop, and is passed to every
    /// TryRefineVertex call.
    /// </summary>
    private IterationControl iterationControl = new IterationControl(new ConvergenceTracker(1), (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
    /// <summary>
    /// Path buffers stay in step by position: pathPoints holds one column per path point, and
    /// pathValues, pathIndices and pathLengths hold one entry each. pathLengths is cumulative and
    /// starts at 0.
    /// </summary>
    private dense2D pathPoints = new dense2D();
    private ElementSet pathValues = new ElementSet();
    private dense1D_uint pathIndices = new dense1D_uint();
    private dense1D pathLengths = new dense1D();
	public Acceptor(ElementSet elementValues, NearestLocator locator, bool direct, MeshEditor.ColorFilter filter, Acceptor fallbackAcceptor = null) : base(elementValues, locator, filter)
	{
		values = elementValues;
		points = locator.GetPoints();
		triangles = locator.GetTriangles();
		directMode = direct;
		fallback = fallbackAcceptor;
        segmentMath = new SegmentMath(elementValues.tolerance);
	}
	public void Reset()
	{
        pathPoints.clear();
        pathValues.clear();
        pathIndices.clear();
        pathLengths.clear();
	}
    /// <summary>
    /// Locates the point with the base locator first and writes the found element back through the
    /// ref, so it can seed the next search. The fallback acceptor is tried only on failure.
    /// </summary>
    public bool TryStep(double[] point, ref uint element, Complex value)
	{
		bool found = Locate(point, ref element, value);
		if (!found && fallback != null)
		{
			// The fallback is searched from no hint, and afterwards element is reset again. This
			// way an element index from the fallback's locator is never handed back as a hint for
			// this locator.
			element = uint.MaxValue;
			found = fallback.TryStep(point, ref element, value);
			element = uint.MaxValue;
		}
		if (!found)
		{
			value = new Complex(0.0);
		}
		return found;
	}
	/// <summary>
	/// Rebuilds the search index of the locator over the given vertices, in the bounds of their
	/// points.
	/// </summary>
	public void RebuildIndex(dense2D points, dense1D_uint vertices)
	{
		// When vertices is empty, the bounds stay at all zeros and FindNearest gets an empty
		// range.
		double[] lower = new double[3];
		double[] upper = new double[3];
		if (!vertices.empty())
		{
			GeometryUtil.InitBoundsAndUpdate(points, vertices.begin(), vertices.end(), vertices, lower, upper);
		}
		Triangulation().FindNearest(lower, upper, vertices);
	}
	public bool TrySolve(double[] point, Complex value)
	{
		uint element = uint.MaxValue;
		return TryStep(point, ref element, value);
	}
	/// <summary>
	/// Locates the point with a tolerance of 1e-12. Success is read only from whether element was
	/// set to something other than uint.MaxValue.
	/// </summary>
	public bool UpdateIndex(double[] point, ref uint element)
	{
        Triangulation().TryRefineVertex(point, ref element, 1e-12, false, iterationControl);
		return element != uint.MaxValue;
	}
	public double ComputeValue(double[] start, double[] end)
	{
		bool found = TryConnect(start, end, double.MaxValue);
		if (!found)
		{
			return 0.0;
		}
		double length = pathLengths.back();
		return length;
    }
	/// <summary>
	/// Returns the measure between start and end in result. In direct mode it comes straight from
	/// the end values. Otherwise a missing start element is located first, then a face walk or a
	/// sampled path is built. result is the final cumulative length, and it stays 0.0 if no path
	/// was found.
	/// </summary>
	public bool TryEvaluate(double[] start, uint startIndex, Complex startValue, double[] end, uint endIndex, Complex endValue, ref double result)
	{
		bool found = true;
		result = 0.0;
        if (directMode)
		{
			result = values.ComputeTarget(start, end, (double)startValue, (double)endValue, false);
		}
		else
		{
			if (startIndex == uint.MaxValue)
			{
				found = UpdateIndex(start, ref startIndex);
			}
			if (found)
			{
				found = BuildPath(start, startIndex, startValue, end, endIndex, endValue, double.MaxValue);
			}
			else
			{
				found = SamplePath(start, end, startIndex, startValue, endValue, double.MaxValue);
			}
			if (found)
			{
				double length = pathLengths.back();
				result = length;
			}
        }
        return found;
    }
	/// <summary>
	/// Uses the same path building as TryEvaluate, but reports only whether the measure exceeds
	/// limit. A walk is stopped once its length reaches limit, so the full path is not needed to
	/// decide.
	/// </summary>
	public bool IsBetterThan(double[] start, uint startIndex, Complex startValue, double[] end, uint endIndex, Complex endValue, double limit)
	{
		double length = double.MaxValue;
		bool found = true;
        uint invalid = uint.MaxValue;
		if (directMode)
		{
			length = SegmentMath.ComputeMeasure(start, end, (double)startValue, (double)endValue, false);
		}
		else
		{
			if (startIndex == invalid)
			{
				found = UpdateIndex(start, ref startIndex);
			}
			if (found)
			{
				found = BuildPath(start, startIndex, startValue, end, endIndex, endValue, limit);
			}
			else
			{
				found = SamplePath(start, end, startIndex, startValue, endValue, limit);
			}
			if (found)
			{
				length = pathLengths.back();
			}
        }
        // In mesh mode, a failed path leaves length at double.MaxValue. So the answer is true for
        // any finite limit and false only when limit is itself double.MaxValue.
        return length > limit;
    }
	private bool IsNear(double[] point, uint element)
	{
        return Triangulation().IsWithinDistance(point, element, 1e-12);
	}
    private bool TryConnect(double[] start, double[] end, double limit)
	{
        uint startElement = uint.MaxValue;
        uint endElement = uint.MaxValue;
        Complex startValue = new Complex();
        Complex endValue = new Complex();
        return TryConnectIndexed(start, ref startElement, startValue, end, ref endElement, endValue, limit);
	}
    private bool TryConnectIndexed(double[] start, ref uint startElement, Complex startValue, double[] end, ref uint endElement, Complex endValue, double limit)
	{
		return false;
	}
	/// <summary>
	/// Fills the path buffers for start to end. When both points share an element, the path is the
	/// straight two-point segment. Otherwise start is appended first, and WalkPath adds each face
	/// crossing after it.
	/// </summary>
	private bool BuildPath(double[] start, uint startElement, Complex startValue, double[] end, uint endElement, Complex endValue, double limit)
	{
		ClearPath();
		if (startElement == endElement)
		{
			AppendPoint(start, startValue);
			AppendPoint(end, endValue);
			return true;
		}
		AppendPoint(start, startValue);
		// WalkPath numbers its points from 1 because start was already appended here at index 0.
		bool found = WalkPath(start, end, startElement, limit);
		double length = pathLengths.back();
		// end is appended only when the walk succeeded and stayed within limit. A walk that
		// stopped at limit leaves the path ending at its last crossing.
		if (found && length <= limit)
		{
			AppendPoint(end, endValue);
		}
		if (!found)
		{
			found = SamplePath(start, end, startElement, startValue, endValue, limit);
			startElement = (endElement = uint.MaxValue);
		}
        return found;
    }
    /// <summary>
    /// Locates start and then end, with end searched from start's element, before sampling the
    /// segment between them. A failure to locate either point returns false with the buffers
    /// cleared.
    /// </summary>
    private bool TraceBetween(double[] start, double[] end, uint element, double limit)
	{
        Complex startValue = new Complex();
        Complex endValue = new Complex();
		ClearPath();
        uint endElement;
        bool found = TryStep(start, ref element, startValue);
		endElement = element;
		if (found)
		{
			found = TryStep(end, ref endElement, endValue);
		}
		if (found)
		{
			SamplePath(start, end, element, startValue, endValue, limit);
		}
        return found;
    }
	/// <summary>
	/// Builds a path from evenly spaced samples along the segment. The number of samples grows with
	/// the segment's straight measure.
	/// </summary>
	private bool SamplePath(double[] start, double[] end, uint element, Complex startValue, Complex endValue, double limit)
	{
        bool found;
        double length;
        Complex value;
        uint step;
        double[] sample = new double[3];
        value = new Complex();
        uint steps;
        uint dimension;
        double increment;
		uint current = element;
		found = true;
        dimension = (uint)SimplexDimension.Size;
		ClearPath();
		// Start and end are appended only so that pathLengths.back() gives the straight measure
		// used to pick the step count.
		AppendPoint(start, startValue);
		AppendPoint(end, endValue);
		length = pathLengths.back();
        // Example: a straight measure of 3.7 truncates to 3, giving steps 6 and increment 1/6, so
        // samples are placed at 1/6 through 5/6. Any measure below 1 gives 2 steps and one
        // midpoint sample.
        steps = 2u * Math.Max(1u, (uint)length);
		// Cuts the buffers back to one entry, dropping the end point appended just above before
		// the samples are added.
		pathPoints.resize(dimension, 1u);
		pathIndices.resize(1u);
		pathLengths.resize(1u);
		pathValues.Initialize(1u);
		length = 0.00000;
		increment = 1.00000 / steps;
		// Each sample is located starting from the previous sample's element. The loop stops at
		// the first point it cannot locate or once the cumulative length passes limit.
		for (step = 1u; found && step < steps && length <= limit; step++)
		{
			VectorKernels.InterpolateRange(step * increment, 0u, start, 0u, end, 0u, sample, dimension);
			found = TryStep(sample, ref current, value);
			if (found)
			{
				AppendPoint(sample, value);
				length = pathLengths.back();
			}
		}
		if (found && length <= limit)
		{
			found = TryStep(end, ref current, value);
			if (found)
			{
				AppendPoint(end, value);
			}
		}
		// After any failure, the buffers are reset to the straight two-point path with the
		// caller's end values. This way pathLengths.back() still holds a usable measure.
		if (!found)
		{
			ClearPath();
			AppendPoint(start, startValue);
			AppendPoint(end, endValue);
        }
        return found;
    }
	private void ClearPath()
	{
        pathPoints.clear();
        pathIndices.clear();
        pathLengths.clear();
        pathValues.clear();
	}
    /// <summary>
    /// Appends one path point. Its index is its position, and its cumulative length is the previous
    /// total plus the measure from the previous point. Example: if the totals so far are 0 and 2.5
    /// and the new segment measures 1.0, the new entry is 3.5.
    /// </summary>
    private void AppendPoint(double[] point, Complex value)
	{
		uint count = pathIndices.size();
        double length = 0.00000;
        HouseholderOps.AppendColumn(point, pathPoints);
        pathValues.push_back((double)value);
        uint index = count;
		pathIndices.push_back(index);
        double total;
        if (count > 0u)
		{
            // ComputeDistance reads the previous and the new point from pathPoints and pathValues
            // by their positions, count-1 and count.
            length = pathValues.ComputeDistance(pathPoints, count - 1u, count, false);
            double previous = pathLengths.back();
            length += previous;
        }
        total = length;
        pathLengths.push_back(total);
	}
    /// <summary>
    /// Walks from start's element toward end one face crossing at a time. Each crossing point, with
    /// its value from the face's nodes, is appended to the path buffers. The walk ends when end is
    /// reached, the length reaches limit, or no next element can be found.
    /// </summary>
    private bool WalkPath(double[] start, double[] end, uint element, double limit)
	{
        uint invalid;
        double[] current;
        uint previousFace;
        double tolerance;
        uint face;
        double[] direction;
        uint pointCount;
        double totalLength;
        bool crossed;
        bool reached;
        bool evaluated;
        Triangle triangle;
        uint nextElement;
        uint retries;
        double edgeParameter;
        double bestProgress;
        double progress;
        NearestLocator locator = Triangulation();
        dense2D_uint neighbors = locator.GetNeighbors();
        MeshEditor.ColorFilter filter = Domain();
        tolerance = 1e-12;
		direction = new double[3];
		current = new double[3];
        double[] crossing = new double[3];
        triangle = new Triangle();
        pointCount = 1u;
        retries = 2u;
        uint column;
        Complex crossingValue;
        uint faceCount;
        uint startFace;
        double[] edgeCoordinates = new double[2];
        double[] barycentric = new double[3];
        crossingValue = new Complex();
        edgeParameter = 0.00000;
        bestProgress = 0.00000;
        progress = 0.00000;
        double segmentLength;
        bool firstHit;
        bool secondHit;
        uint index;
        double length;
        double edgeDistance = 0.00000;
        totalLength = 0.00000;
        firstHit = false;
        secondHit = false;
        bool thirdHit = false;
        reached = false;
        evaluated = false;
        invalid = uint.MaxValue;
        faceCount = (uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES;
        VectorKernels.Difference(end, start, direction);
        // A zero-length segment counts as success and adds nothing to the path.
        if (VectorKernels2.SquaredNormArray(direction) == 0.0)
        {
            return true;
        }
        VectorKernels.CopyRange(start, current);
        previousFace = invalid;
        // An element that the domain filter rejects ends the walk before it starts, the same way
        // as leaving the mesh.
        if (!filter.IsIndexAllowed(element))
        {
            element = invalid;
        }
        while (element != invalid)
        {
            column = triangles.data_col(element);
            crossed = false;
            face = (startFace = iterationControl.NextFace());
            // face is advanced before it is tested, so the loop checks every face once, ending
            // with startFace itself. It skips the face the walk entered through.
            do
            {
                face = (face + 1u) % faceCount;
                if (face != previousFace)
                {
                    TetraNodeSet.CollectFaceNodesFrom1D(face, column, (dense1D_uint)triangles, 0u, triangle.GetIndices());
                    Triangle.ProjectEdgeWithFlags(points, 0u, triangle.GetIndices(), current, end, ref edgeCoordinates, ref edgeParameter, ref crossing, tolerance, true, ref edgeDistance, ref firstHit, ref secondHit, ref thirdHit);
                    // reached is set when the segment's parameter on this face gets within
                    // tolerance of 1 and the IsOutsideSimplex test on end returns true.
                    if (edgeParameter < double.MaxValue && edgeParameter > 1 - tolerance && TetraNodeSet.IsOutsideSimplex(points, column, triangles, end, barycentric, tolerance, true))
                    {
                        reached = true;
                    }
                    else if (firstHit & secondHit)
                    {
                        // progress is the projection of the crossing point onto the segment
                        // direction, measured from start. A crossing counts only if it lies beyond
                        // the best progress so far, which keeps the walk from turning back into
                        // elements it has already passed.
                        progress = VectorKernels.DifferenceDotAll(crossing, start, direction);
                        crossed = edgeParameter > tolerance && progress > bestProgress;
                    }
                    if (crossed | reached)
                    {
                        break;
                    }
                }
            }
            while (face != startFace);
            if (crossed)
            {
                // The crossing value is interpolated from the face's three nodes at
                // edgeCoordinates. If that fails, the step is handled as if no face had been
                // crossed.
                evaluated = ConnectivityBuilder.EvaluateFromThreeIndices(edgeCoordinates, triangle, crossingValue, values);
            }
            if (crossed & evaluated)
            {
                bestProgress = progress;
                VectorKernels.CopyRange(crossing, current);
                HouseholderOps.AppendColumn(current, pathPoints);
                pathValues.push_back((double)crossingValue);
                index = pointCount;
                pathIndices.push_back(index);
                pointCount++;
                segmentLength = pathValues.ComputeDistance(pathPoints, pointCount - 2u, pointCount - 1u, false);
                totalLength += segmentLength;
                length = totalLength;
                pathLengths.push_back(length);
                // Stopping here leaves element valid, so the walk returns true with the path
                // ending at this crossing.
                if (totalLength >= limit)
                {
                    break;
                }
                // The next element is the neighbour across the crossed face. Its face that points
                // back to the current element becomes previousFace, so that face is not tested
                // again as an exit.
                nextElement = neighbors.functorMethod(face, element);
                if (nextElement != invalid)
                {
                    previousFace = 0u;
                    while (previousFace < faceCount && neighbors.functorMethod(previousFace, nextElement) != element)
                    {
                        previousFace++;
                    }
                }
                element = nextElement;
                if (!filter.IsIndexAllowed(element))
                {
                    element = invalid;
                }
                // Each successful crossing restores the retry budget to 5. Before the first
                // crossing only 2 retries are allowed.
                retries = 5u;
            }
            else
            {
                if (!reached)
                {
                    if (retries-- > 0u)
                    {
                        // Nudges the current point forward by 100 times the tolerance times the
                        // unnormalised direction, so the nudge scales with the segment length. It
                        // then relocates the point and rebuilds bestProgress from the new
                        // position.
                        VectorKernels.ScaleRangeAdd(100d * tolerance, 0u, direction, 0u, current);
                        evaluated = locator.TryRefineVertex(current, ref element, tolerance, false, iterationControl);
                        if (!evaluated)
                        {
                            element = invalid;
                        }
                        previousFace = invalid;
                        bestProgress = VectorKernels.DifferenceDotAll(current, start, direction);
                        continue;
                    }
                }
                element = invalid;
            }
        }
        // True when the loop ended with a valid element (stopped at limit) or when end was
        // reached. Leaving the mesh or running out of retries without reaching end gives false.
        return element != invalid | reached;
    }
}

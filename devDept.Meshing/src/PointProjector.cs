/// <summary>
/// Assigns values to listed nodes of a tetrahedral mesh from the values around them. ProjectPoints
/// checks array shapes and returns 0 or a negative code. ProjectPointsCore locates each chosen
/// node's coordinates in the tetrahedra and interpolates there. When location fails, it falls back
/// to the value at the nearest point.
/// </summary>
internal sealed class PointProjector
{
	public PointProjector()
	{
	}

	public static int ProjectPoints(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint tetrahedra, devDept.Meshing.dense2D_uint neighbors, devDept.Meshing.dense1D_uint markers, devDept.Meshing.dense1D values, devDept.Meshing.dense1D_uint nodes, bool skipSet)
	{
		uint pointCount = points.cols();
		// An empty node list returns 0 before any shape check; -3 covers both a neighbor row count
		// other than 4 and a column count unlike that of tetrahedra.
		if (nodes.empty())
		{
			return 0;
		}

		if (points.rows() != 3u)
		{
			return -1;
		}

		if (tetrahedra.rows() != 4u)
		{
			return -2;
		}

		if (neighbors.rows() != 4u)
		{
			return -3;
		}

		if (tetrahedra.cols() != neighbors.cols())
		{
			return -3;
		}

		if (markers.size() != pointCount)
		{
			return -4;
		}

		if (values.size() != pointCount)
		{
			return -5;
		}

		if (!MeshChecks.AreIndicesInRange(nodes, pointCount))
		{
			return -6;
		}

		SegmentMath segments = new SegmentMath(3u);
		ElementSet evaluator = new ElementSet(values, segments);
		ProjectPointsCore(points, tetrahedra, neighbors, markers, evaluator, nodes, skipSet);
		return 0;
	}

	private static void ProjectPointsCore(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint tetrahedra, devDept.Meshing.dense2D_uint neighbors, devDept.Meshing.dense1D_uint markers, ElementSet evaluator, devDept.Meshing.dense1D_uint nodes, bool skipSet)
	{
		Complex value;
		bool found;
		uint node;
		uint index;
		NearestLocator locator;
		double[] point;
		uint none;
		double[] coordinates;
		uint nearest;
		uint pointCount = points.cols();
		locator = new NearestLocator(points, tetrahedra, neighbors, markers);
		value = new Complex();
		point = new double[3];
		coordinates = new double[3];
		IterationControl control = new IterationControl(new ConvergenceTracker(1u), 4u);
		none = uint.MaxValue;
		locator.Initialize();
		evaluator.Reserve(pointCount);
		for (index = 0u; index < nodes.size(); index++)
		{
			node = nodes.getAt(index);
			// Only nodes whose marker is uint.MaxValue are changed, and with skipSet, nodes whose
			// value is already set are kept.
			if (markers[node] == none)
			{
				evaluator.GetValue(node, value);
				if (!skipSet || !value.IsSet())
				{
					uint element = none;
					VectorKernels.CopyTriple(points.data_col(node), points, 0u, point);
					// Locate uses tolerance 1e-06 and fills three coordinates for the containing
					// element, which InterpolateValue combines over that element's node column.
					found = locator.Locate(point, ref element, coordinates, 1e-06, true, control);
					if (found)
					{
						found = ConnectivityBuilder.InterpolateValue(coordinates, new TetraNodeSet(tetrahedra.data_col(element), tetrahedra), value, evaluator);
					}
					else
					{
						nearest = locator.FindNearest(point);
						// Nothing is written when both location and the nearest-point lookup fail.
						found = !(nearest == none);
						if (found)
						{
							evaluator.GetValue(nearest, value);
						}
					}

					if (found)
					{
						evaluator.SetValue(node, (double)value);
					}
				}
			}
		}
	}
}

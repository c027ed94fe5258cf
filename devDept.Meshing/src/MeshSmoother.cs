/*
 * Runs a SmoothingEngine over the nodes of a 2D or 3D mesh, using node adjacency built from the
 * element table. The two public entry points check their inputs in the same order. They return 0
 * when there is nothing to do and a negative code for bad input. Otherwise they build a
 * SegmentMath and ElementSet of the matching dimension, with either a ratio or an exponential
 * metric. SmoothWithEvaluator builds the node marks and neighbor lists and returns the engine's
 * FindPath result.
 */
using devDept.Meshing;
internal static class MeshSmoother
{
	public static int SmoothWithEvaluator(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint elements, SmoothingEngine engine, devDept.Meshing.dense1D_uint nodes, bool selectListed, int iterations, double tolerance, ElementSet evaluator)
	{
		int status;
		devDept.Meshing.dense1D_uint order;
		devDept.Meshing.dense1D_uint marks;
		uint index;
		devDept.Meshing.dense1D_uint elementStarts = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense1D_uint elementIndices = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense1D_uint neighborStarts = new devDept.Meshing.dense1D_uint();
		devDept.Meshing.dense1D_uint neighbors = new devDept.Meshing.dense1D_uint();
		order = new devDept.Meshing.dense1D_uint();
		marks = new devDept.Meshing.dense1D_uint();
		status = 0;
		// marks and order get one entry per point column; a failed resize returns -199.
		if (!marks.resize(points.cols()) || !order.resize(points.cols()))
		{
			return -199;
		}

		// Marks start at the value for unlisted nodes, and each listed node gets the other value.
		// With selectListed, listed nodes are uint.MaxValue and the rest 0; otherwise it is the
		// reverse.
		VectorKernels2.FillUIntDense(selectListed ? 0u : uint.MaxValue, marks);
		// order starts as 0, 1, ..., count-1.
		ArrayAlgorithms.FillSequentialRange(order, 0u, order.end());
		// The element-to-node pattern is built first, then the node neighbors from it; a negative
		// status from either step stops the run and is returned.
		status = SparseStructureBuilder.BuildPatternFromMatrix(elements, elementStarts, elementIndices, true);
		if (status >= 0)
		{
			status = SparseStructureBuilder.ComputeConnectivity(elements, elementStarts, elementIndices, neighborStarts, neighbors);
		}

		if (status < 0)
		{
			return status;
		}

		for (index = nodes.begin(); index != nodes.end(); index++)
		{
			uint node = nodes.getAt(index);
			uint mark = selectListed ? uint.MaxValue : 0u;
			marks.insert(node, mark);
		}

		return engine.FindPath(points, neighborStarts, neighbors, order, marks, iterations, tolerance, evaluator);
	}

	public static int SmoothWithMetric(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint elements, ElementFlags flags, devDept.Meshing.dense1D_uint nodes, bool selectListed, int iterations, double tolerance, devDept.Meshing.dense1D sizes)
	{
		uint dimension = points.rows();
		uint nodeCount = points.cols();
		int result = 0;
		// Empty elements, or a tolerance of exactly double.MaxValue, return 0 before any other
		// check.
		if (elements.empty())
		{
			return 0;
		}

		if (tolerance == double.MaxValue)
		{
			return 0;
		}

		if (dimension != 2u && dimension != 3u)
		{
			return -1;
		}

		// Only the first failing code is returned: -1 for dimension, -2 for connectivity, -4 for a
		// node index, -7 for negative tolerance, and -8 when sizes is shorter than the largest
		// element index needs.
		if (!MeshChecks.CheckConnectivity(elements, flags, nodeCount))
		{
			return -2;
		}

		if (!MeshChecks.AreIndicesInRange(nodes, nodeCount))
		{
			return -4;
		}

		if (tolerance < 0d)
		{
			return -7;
		}

		if (MeshChecks.MaxIndex(elements) >= sizes.size())
		{
			return -8;
		}

		if (dimension == 2u)
		{
			// The same size-aware ElementSet serves both the engine and the call, together with a
			// ratio metric.
			ElementSet evaluator2D = new ElementSet(sizes, new SegmentMath(2u));
			SmoothingEngine engine2D = new SmoothingEngine(new RatioDistanceMetric(new SegmentMath(2u)), evaluator2D);
			result = SmoothWithEvaluator(points, elements, engine2D, nodes, selectListed, iterations, tolerance, evaluator2D);
		}
		else
		{
			// This is always true here, because dimension was limited to 2 or 3.
			if (dimension == 3u)
			{
				ElementSet evaluator3D = new ElementSet(sizes, new SegmentMath(3u));
				SmoothingEngine engine3D = new SmoothingEngine(new RatioDistanceMetric(new SegmentMath(3u)), evaluator3D);
				result = SmoothWithEvaluator(points, elements, engine3D, nodes, selectListed, iterations, tolerance, evaluator3D);
			}
		}

		return result;
	}

	public static int SmoothWithDefaultMetric(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint elements, ElementFlags flags, devDept.Meshing.dense1D_uint nodes, bool selectListed, int iterations, double tolerance, devDept.Meshing.dense1D sizes)
	{
		uint dimension = points.rows();
		int result;
		uint nodeCount = points.cols();
		result = 0;
		if (elements.empty())
		{
			return 0;
		}

		if (tolerance == double.MaxValue)
		{
			return 0;
		}

		if (dimension != 2u && dimension != 3u)
		{
			return -1;
		}

		if (!MeshChecks.CheckConnectivity(elements, flags, nodeCount))
		{
			return -2;
		}

		if (!MeshChecks.AreIndicesInRange(nodes, nodeCount))
		{
			return -4;
		}

		if (tolerance < 0d)
		{
			return -7;
		}

		if (MeshChecks.MaxIndex(elements) >= sizes.size())
		{
			return -8;
		}

		SegmentMath segments2D;
		SegmentMath segments3D;
		if (dimension == 2u)
		{
			// Unlike SmoothWithMetric, the engine's ElementSet has no sizes; the one built with
			// sizes goes to SmoothWithEvaluator, and all of them share one SegmentMath.
			segments2D = new SegmentMath(2u);
			ElementSet sizeEvaluator2D = new ElementSet(sizes, segments2D);
			ExponentialDistanceMetric metric2D = new ExponentialDistanceMetric(segments2D);
			ElementSet engineEvaluator2D = new ElementSet(segments2D);
			SmoothingEngine engine2D = new SmoothingEngine(metric2D, engineEvaluator2D);
			result = SmoothWithEvaluator(points, elements, engine2D, nodes, selectListed, iterations, tolerance, sizeEvaluator2D);
		}
		else
		{
			if (dimension == 3u)
			{
				segments3D = new SegmentMath(3u);
				ElementSet sizeEvaluator3D = new ElementSet(sizes, segments3D);
				ExponentialDistanceMetric metric3D = new ExponentialDistanceMetric(segments3D);
				ElementSet engineEvaluator3D = new ElementSet(segments3D);
				SmoothingEngine engine3D = new SmoothingEngine(metric3D, engineEvaluator3D);
				result = SmoothWithEvaluator(points, elements, engine3D, nodes, selectListed, iterations, tolerance, sizeEvaluator3D);
			}
		}

		return result;
	}
}

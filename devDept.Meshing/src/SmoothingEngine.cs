/*
 * Propagates updates of per-node values across a graph stored in compressed adjacency form:
 * offsets index into adjacency, and nodeMap maps graph nodes to point and value indices. Edges
 * whose metric measure exceeds threshold are pushed onto a heap keyed by that measure. Each popped
 * edge asks TryRelax to move the source node's value toward the target's. A successful move gives
 * the node a new level and pushes its edges again. TryRelax checks orientation and step, can
 * line-search over SearchContext.Residual against unlevelled neighbours, and forms the new value
 * with Complex blends.
 */
using System;
using devDept.Meshing;
internal sealed class SmoothingEngine
{
	private DistanceMetric metric;
	private ElementSet elements;
	public SmoothingEngine(DistanceMetric distanceMetric, ElementSet elementSet)
	{
		metric = distanceMetric;
		elements = elementSet;
	}
    /// <summary>
    /// Returns 0 when the graph has no nodes or threshold is double.MaxValue. Returns −199 when a
    /// resize fails or the heap size goes out of step with heapSize. Otherwise it returns how many
    /// accepted updates hit a node whose level was 0 at that moment.
    /// </summary>
    public int FindPath(devDept.Meshing.dense2D points, devDept.Meshing.dense1D_uint offsets, devDept.Meshing.dense1D_uint adjacency, devDept.Meshing.dense1D_uint nodeMap, devDept.Meshing.dense1D_uint levels, int initialSign, double threshold, ElementSet values)
	{
		uint node;
        System.Collections.Generic.List<System.Tuple<float, uint[]>> heap;
        uint cursor;
		double distance;
        uint neighbor, heapSize, level, other, end;
        uint count = offsets.size() - 1u;
        heap = new System.Collections.Generic.List<System.Tuple<float, uint[]>>();
        uint source;
		devDept.Meshing.dense1D_int signs = new devDept.Meshing.dense1D_int();
        devDept.Meshing.dense1D_uint candidates = new devDept.Meshing.dense1D_uint();
		distance = 0.00000;
		neighbor = 0u;
		level = 0u;
        uint target;
        uint updatedSeeds = 0u;
        if (count == 0u || threshold == double.MaxValue)
		{
			return 0;
		}
		if (!levels.resize(count, uint.MaxValue) || !signs.resize(count, initialSign))
		{
			return -199;
		}
        uint entryLevel, entryFrom, entryTo, poppedLevel, otherLevel, neighborTarget;
        int sign;
        // When every node already has level 0, no candidates are ever collected, so TryRelax skips
        // its line search.
        bool allSeeded = VectorKernels2.AllEqualUIntDense(levels, 0u);
        heapSize = 0u;
		node = 0u;
		// Only nodes that already have a level (not uint.MaxValue) seed the heap. Each of their
		// edges whose measure exceeds threshold is pushed with the current level, which is 0.
		for (; node < count; node++)
		{
			if (levels.getAt(node) != uint.MaxValue)
			{
				source = nodeMap.getAt(node);
                uint firstStart = offsets.getAt(node);
				cursor = adjacency.begin() + firstStart;
                uint firstEnd = offsets.getAt(node + 1u);
				end = adjacency.begin() + firstEnd;
				while (cursor < end)
				{
					other = adjacency.getAt(cursor);
					cursor++;
                    target = nodeMap.getAt(other);
					distance = metric.Measure(points, values, source, target);
					if (distance > threshold)
					{
						// The measure is clamped to float.MaxValue before the narrowing cast, so
						// heap keys stay finite.
						distance = Math.Min(distance, 3.4028234663852886E+38);
                        uint firstLevel = level;
                        uint firstFrom = node;
                        uint firstTo = other;
						heap.Add(System.Tuple.Create<float, uint[]>((float)distance, new uint[]{firstLevel, firstFrom, firstTo}));
						ConnectivityBuilder.ShrinkHeap(0, heap.Count, heap);
						// heapSize is counted separately from heap.Count. Any difference after a
						// push stops the search with −199.
						if (heap.Count != (long)(ulong)(heapSize += 1u))
						{
							return -199;
						}
					}
				}
			}
		}
		while (heap.Count > 0)
		{
			distance = heap[0].Item1;
			uint[] entry = heap[0].Item2;
			ConnectivityBuilder.RemoveHeapTop(0, heap.Count, heap);
			heap.RemoveAt(heap.Count - 1);
			heapSize--;
            poppedLevel = entry[0];
            node = entry[1];
            other = entry[2];
            uint nodeLevel = levels.getAt(node);
            otherLevel = levels.getAt(other);
            // An entry is used only if the node's level has not risen above the level stored when
            // it was pushed, and the other end is either unlevelled or not above that level.
            // Entries made out of date by later updates are dropped here.
            if (nodeLevel <= poppedLevel && (otherLevel <= poppedLevel || otherLevel >= uint.MaxValue))
			{
				source = nodeMap.getAt(node);
                target = nodeMap.getAt(other);
				candidates.clear();
                uint nextLevel;
                uint neighborStart;
                uint neighborEnd;
                if (!allSeeded)
				{
                    uint candidateStart = offsets.getAt(node);
					cursor = adjacency.begin() + candidateStart;
                    uint candidateEnd = offsets.getAt(node + 1u);
					end = adjacency.begin() + candidateEnd;
					while (cursor < end)
					{
						neighbor = adjacency.getAt(cursor);
						cursor++;
						if (levels.getAt(neighbor) == uint.MaxValue)
						{
							candidates.push_back(nodeMap.getAt(neighbor));
						}
					}
				}
				// The node's sign is passed by ref. TryRelax may fix it on first use, and it is
				// stored back only when the update is accepted.
				sign = signs[node];
				if (TryRelax(points, values, source, target, candidates, threshold, ref sign))
				{
					signs.insert(node, sign);
					if (levels.getAt(node) == 0u)
					{
						updatedSeeds++;
					}
					// level is a single counter shared by all nodes, so each accepted update gets
					// a higher level than every earlier one. For example, the first two accepted
					// updates get levels 1 and 2.
					level++;
					nextLevel = level;
					levels.insert(node, nextLevel);
					neighborStart = offsets.getAt(node);
					cursor = adjacency.begin() + neighborStart;
					neighborEnd = offsets.getAt(node + 1u);
					end = adjacency.begin() + neighborEnd;
					while (cursor < end)
					{
						neighbor = adjacency.getAt(cursor);
						cursor++;
						neighborTarget = nodeMap.getAt(neighbor);
						distance = metric.Measure(points, values, source, neighborTarget);
						if (distance > threshold)
						{
							distance = Math.Min(distance, 3.4028234663852886E+38);
                            entryLevel = level;
                            entryFrom = node;
                            entryTo = neighbor;
							heap.Add(System.Tuple.Create<float, uint[]>((float)distance, new uint[]{entryLevel, entryFrom, entryTo}));
							ConnectivityBuilder.ShrinkHeap(0, heap.Count, heap);
							if (heap.Count != (long)(ulong)(heapSize += 1u))
							{
								return -199;
							}
							// When the neighbour already has a level, the reverse edge is pushed
							// too, so the neighbour can later be moved toward this node's new
							// value.
							if (levels.getAt(neighbor) != uint.MaxValue)
							{
								entryLevel = level;
								entryFrom = node;
								entryTo = neighbor;
								heap.Add(System.Tuple.Create<float, uint[]>((float)distance, new uint[]{entryLevel, entryTo, entryFrom}));
								ConnectivityBuilder.ShrinkHeap(0, heap.Count, heap);
								if (heap.Count != (long)(ulong)(heapSize += 1u))
								{
									return -199;
								}
							}
						}
					}
				}
			}
		}
		return (int)updatedSeeds;
    }
	/// <summary>
	/// Accepts a move only if the orientation matches, the step exceeds 0.001 and, when candidates
	/// exist, the line search lowers the residual. It also requires that the blended value differs
	/// enough from the old one. Only then is the source value written.
	/// </summary>
	private bool TryRelax(devDept.Meshing.dense2D points, ElementSet values, uint source, uint target, devDept.Meshing.dense1D_uint candidates, double threshold, ref int sign)
	{
		bool accepted = false;
        Complex result;
        Complex sourceValue = new Complex();
		double residual;
		double step;
		SmoothingEngine.SearchContext context;
        Complex targetValue = new Complex();
        result = new Complex();
		step = 0.00000;
		accepted = false;
		accepted = CheckOrientation(points, values, source, target, threshold, ref sign, ref step);
		// Steps of 0.001 or less are rejected here and again after the line search.
		accepted &= (step > 0.0010);
		if (accepted & !candidates.empty())
		{
			context = new SmoothingEngine.SearchContext(points, values, source, target, metric, threshold, candidates, sign);
			double initialResidual;
            double lower;
            double upper;
            // The residual at t = 0, the unchanged value, is the baseline that the search must
            // beat. A baseline of 0 can never be beaten, so such a move is rejected.
            initialResidual = residual = context.Residual(0.0);
			if (residual > 0.0 && residual < double.MaxValue)
			{
				lower = 0.0;
				upper = step;
				LineSearch.Bracket(ref lower, ref step, ref upper, (Minimizer.ElementContext)context, 6u, ref residual);
				LineSearch.Refine(ref lower, ref step, ref upper, context, 0.0, 0.0010, ref residual);
			}
			else if (residual == double.MaxValue)
			{
				residual = 0.0;
			}
            accepted = (step > 0.0010) && (residual < initialResidual);
		}
		if (accepted)
		{
			values.ReadAt(source, sourceValue);
			values.ReadAt(target, targetValue);
			accepted = Complex.Blend(step, sourceValue, targetValue, result);
			if (accepted)
			{
				// Sign 1 combines the blend with the source value through Reduce, and sign −1
				// through Blend. Any other sign keeps the plain blend.
				if (sign == 1)
				{
					accepted = Complex.Reduce(sourceValue, result, result);
				}
				if (sign == -1)
				{
					accepted = Complex.Blend(sourceValue, result, result);
				}
				if (accepted)
				{
					// MaxRatio must exceed 1 + 1e−12, so a change smaller than that is not written
					// and the node is not re-levelled.
					accepted = Complex.MaxRatio((double)sourceValue, (double)result) > 1.0000000000010;
				}
				if (accepted)
				{
					values.SetAt(source, (double)result);
				}
			}
		}
		return accepted;
    }
    /// <summary>
    /// Returns true only when the metric's step exceeds 1e−12 and its orientation agrees with sign.
    /// A sign of 0 is not yet fixed and takes the orientation from the first such measure.
    /// </summary>
    private bool CheckOrientation(devDept.Meshing.dense2D points, ElementSet values, uint source, uint target, double threshold, ref int sign, ref double step)
	{
		bool ok = false;
		int orientation = -2;
		metric.Measure(points, values, source, target, threshold, ref orientation, ref step);
        if (step > 1.0000000000E-012)
		{
			if (sign == 0)
			{
				sign = orientation;
			}
			ok = (sign == orientation);
		}
		return ok;
	}
	/// <summary>
	/// Reads the source and target values once at construction, so Residual always blends between
	/// fixed end values. The dimension field holds the sign.
	/// </summary>
	internal sealed class SearchContext : Minimizer.ElementContext
	{
		public readonly devDept.Meshing.dense2D mesh;
        public readonly ElementSet vector;
        public readonly uint index;
        public readonly DistanceMetric metric;
        public readonly double threshold;
        public readonly devDept.Meshing.dense1D_uint indices;
        public readonly int dimension;
		public Complex startCoefficients = new Complex();
		public Complex endCoefficients = new Complex();
		public SearchContext(devDept.Meshing.dense2D points, ElementSet values, uint source, uint target, DistanceMetric distanceMetric, double limit, devDept.Meshing.dense1D_uint candidates, int sign)
		{
			mesh = points;
			vector = values;
			index = source;
			metric = distanceMetric;
			threshold = limit;
			indices = candidates;
			dimension = sign;
			values.ReadAt(source, startCoefficients);
			values.ReadAt(target, endCoefficients);
		}

		/// <summary>
		/// The largest distance measure from the source node to the candidates when the source's
		/// size is moved the fraction t of the way to the target's size.
		/// </summary>
		public double Residual(double t)
		{
			Complex trial = new Complex();
			if (!Complex.Blend(t, startCoefficients, endCoefficients, trial))
			{
				return double.MaxValue;
			}
			double worst = 0.0;
			for (uint k = 0; k < indices.size(); k++)
			{
				worst = System.Math.Max(worst, metric.Measure(mesh, vector, index, indices.getAt(k), trial));
			}
			return worst;
		}
	}
}

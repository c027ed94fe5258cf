/*
 * Improves a mesh by moving one node at a time. For each node it gathers the elements around the
 * node, builds a quality-weighted direction of movement, and tries a sequence of growing steps
 * along it. The best trial is kept only if it beats a baseline quality. Each trial temporarily
 * writes the node into the shared mesh and always restores it. The accepted move is then rechecked
 * against the neighborhood searcher and undone if that check fails. Element lists come either from
 * a fresh cavity search or from a compressed adjacency built once by CollectNeighbors.
 */
using System;
using devDept.Meshing;

internal sealed class Evaluator
{
    public TetrameshMesher mesh;
    public readonly Geometry connectivity;
    public ElementSet metricField;
    private bool validateNeighborhood;
    private NeighborSearcher neighborSearcher;
    public readonly bool useWeights;
    public readonly bool useCombinedWeights;
    public bool hasSelection;
    public bool isUniform;
    public LocalProjector localSolver;
    /// <summary>
    /// nodeIndex, rowOffsets and columnIndices form a compressed adjacency. The elements of
    /// nodeIndex[p] are columnIndices[rowOffsets[p] .. rowOffsets[p + 1]).
    /// </summary>
    public GrowableVector nodeIndex = new GrowableVector();
    public dense1D_uint rowOffsets = new dense1D_uint();
    public dense1D_uint columnIndices = new dense1D_uint();
    /// <summary>
    /// incidence, gradient, weights, edgeList and boundaryNodes are per-node scratch buffers. They
    /// are cleared and reused by every ComputeElementQuality call, so one instance serves one node
    /// at a time.
    /// </summary>
    public dense2D_uint incidence = new dense2D_uint();
    public dense1D gradient = new dense1D();
    public dense1D weights = new dense1D();
    public dense2D_uint edgeList = new dense2D_uint();
    public dense1D_uint boundaryNodes = new dense1D_uint();

    public Evaluator(TetrameshMesher mesh, bool useWeights, bool combineWeights, bool validateNeighborhood = true)
    {
        this.mesh = mesh;
        connectivity = mesh.GetPoints();
        metricField = mesh.GetMetrics();
        this.validateNeighborhood = validateNeighborhood;
        neighborSearcher = new NeighborSearcher(0.707, 2d, new SegmentMath(3u));
        this.useWeights = useWeights;
        // Combined weighting needs both flags; combineWeights alone has no effect.
        useCombinedWeights = useWeights & combineWeights;
        hasSelection = false;
        isUniform = false;
        incidence = new dense2D_uint();
        localSolver = new LocalProjector(connectivity, metricField);
        incidence.reserve((uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES, 128u, 1u);
        gradient.reserve(128u, 1u);
        edgeList.reserve(2u, 128u, 1u);
        boundaryNodes.reserve(128u, 1u);
    }

    /// <summary>
    /// Processes nodes[first] up to nodes[last - 1] and returns the largest improvement ratio. The
    /// result is never below 1, because a ratio of 1 means "no change" and is the starting value.
    /// </summary>
    public double ComputeMaxQuality(uint first, uint last, dense1D_uint nodes, double relaxation)
    {
        dense1D_uint elements = new dense1D_uint();
        double quality;
        double maxQuality = 1d;
        elements.reserve(64u, 1u);
        for (; first != last; first++)
        {
            uint node = nodes.getAt(first);
            GetNeighbors(node, elements);
            quality = ComputeElementQuality(node, relaxation, elements);
            maxQuality = Math.Max(maxQuality, quality);
        }
        return maxQuality;
    }

    /// <summary>
    /// Returns the improvement ratio for one node and applies the move to the mesh when the ratio
    /// exceeds 1. Returns 1 for a node with no elements and 0 when a scratch reservation fails.
    /// </summary>
    public double ComputeElementQuality(uint node, double relaxation, dense1D_uint elements)
    {
        uint count = elements.size();
        double improvement;
        CubeSearch search = mesh.GetIdPool();
        double[] oldPosition;
        Complex oldMetric;
        bool checkSearch = !search.IsEmpty();
        double[] bestPosition = new double[3];
        Complex bestMetric = new Complex();
        if (count == 0u)
        {
            return 1d;
        }
        incidence.clear();
        gradient.clear();
        weights.clear();
        edgeList.clear();
        boundaryNodes.clear();
        // The edge buffers are sized 3 * (count / 2) with integer division. For example, 10
        // elements give 15 slots.
        if (!incidence.reserve((uint)TetraNodeSet.ElementCounts.NBR_BOUNDARIES, count, 1u) || !gradient.reserve(count, 1u) || !weights.reserve(count, 1u) || !edgeList.reserve(2u, 3u * (count / 2u), 1u) || !boundaryNodes.reserve(3u * (count / 2u), 1u))
        {
            return 0d;
        }
        mesh.BuildElementAdjacency(elements, incidence);
        // Without metric weights, or on a uniform mesh, the relaxation blend is disabled by
        // forcing it to 1.
        if (!useWeights)
        {
            relaxation = 1d;
        }
        if (isUniform)
        {
            relaxation = 1d;
        }
        improvement = OptimizeElement(node, relaxation, elements, ref bestPosition, ref bestMetric, weights);
        // The move is committed first, including the metric when weights are used, and the element
        // qualities from the winning trial are stored.
        if (improvement > 1d)
        {
            oldPosition = new double[3];
            oldMetric = new Complex(0d);
            mesh.CopyVertexTo(node, oldPosition);
            mesh.WriteVertex(node, bestPosition);
            if (useWeights)
            {
                mesh.GetMetric(node, oldMetric);
                mesh.SetMetricValue(node, bestMetric);
            }
            mesh.AssignQualities(elements, weights);
            // If the neighborhood test fails, position, metric and element qualities are restored,
            // and the node reports 1 so callers see no improvement.
            if (checkSearch && !neighborSearcher.TestNeighborhoodOf(node, metricField, search))
            {
                mesh.WriteVertex(node, oldPosition);
                if (useWeights)
                {
                    mesh.SetMetricValue(node, oldMetric);
                }
                mesh.UpdateQualityRange(elements.begin(), elements.end(), elements);
                improvement = 1d;
            }
        }
        return improvement;
    }

    /// <summary>
    /// Returns the best trial quality divided by the baseline quality, never less than 1. It fills
    /// bestPosition, bestMetric and qualities only when some trial beats the baseline.
    /// </summary>
    public double OptimizeElement(uint node, double relaxation, dense1D_uint elements, ref double[] bestPosition, ref Complex bestMetric, dense1D qualities)
    {
        double weightSum;
        double step;
        double rmsDistance;
        double directionNorm;
        double stepCount;
        uint index;
        double[] direction;
        double quality;
        double minDistance;
        Complex metric;
        double maxRatio;
        double minQuality;
        uint neighborIndex;
        double[] position;
        double[] elementWeight;
        uint column;
        uint neighbor;
        double result;
        // count is the number of element columns in incidence, as filled by BuildElementAdjacency
        // in ComputeElementQuality.
        uint count = incidence.cols();
        double[] neighborPosition;
        Complex neighborMetric;
        uint element;
        uint localIndex;
        uint maxSteps;
        double distance;
        double weight;
        double ratio;
        double baseline;
        bool useProjection;
        uint maxIterations = 40u;
        position = new double[3];
        neighborPosition = new double[3];
        elementWeight = new double[3];
        direction = new double[3];
        metric = new Complex();
        neighborMetric = new Complex();
        TriangleQuadrature quadrature = new TriangleQuadrature();
        Interpolation interpolation = new Interpolation();
        double edgeMean;
        double edgeMin = 0d;
        double edgeMax = 0d;
        minQuality = 1d;
        boundaryNodes.clear();
        edgeList.clear();
        mesh.CopyVertexTo(node, position);
        mesh.GetMetric(node, metric);
        mesh.Capacity.Reset();
        weightSum = 0d;
        for (index = 0u; index < count; index++)
        {
            element = elements.getAt(index);
            column = incidence.data_col(index);
            localIndex = TetraNodeSet.IndexOfValueIn2D(node, column, incidence);
            quality = mesh.GetShapeQuality(element);
            minQuality = Math.Min(minQuality, quality);
            if (isUniform)
            {
                quality = mesh.GetShapeQuality(element);
            }
            quadrature.ComputeTriangleWeight(connectivity, column, incidence, metricField, interpolation, relaxation, isUniform, localIndex, metric, elementWeight);
            // Poor elements pull harder. Quality 0.5 gives weight 4, and anything at or below
            // 0.001 is capped at 1e6, which equals 1 / 0.001².
            weight = quality > 0.001 ? 1d / (quality * quality) : 1e+06;
            weightSum += weight;
            VectorKernels.SubtractFrom(position, elementWeight);
            // direction accumulates weight times each element's vector from the quadrature call;
            // it is divided by weightSum after the loop.
            VectorKernels.ScaleRangeAdd(weight, 0u, elementWeight, 0u, direction);
            if (hasSelection || index > 1u)
            {
                TetraNodeSet.EmitFaceNodes(localIndex, column, incidence, new MeshUtils.SelectionState(boundaryNodes, mesh.Capacity));
            }
        }
        minDistance = double.MaxValue;
        edgeMean = 1d;
        ratio = 1d;
        maxRatio = 1d;
        rmsDistance = 0d;
        // Every boundary node becomes an edge (node, neighbor). The loop gathers the smallest
        // squared distance, the sum of squared distances, and the largest metric ratio to the
        // node.
        for (neighborIndex = 0u; neighborIndex < boundaryNodes.size(); neighborIndex++)
        {
            neighbor = boundaryNodes.getAt(neighborIndex);
            mesh.CopyVertexTo(neighbor, neighborPosition);
            mesh.GetMetric(neighbor, neighborMetric);
            edgeList.__push_back(new uint[] { node, neighbor }, 1u);
            distance = VectorKernels.SquaredDistance(position, neighborPosition);
            minDistance = Math.Min(minDistance, distance);
            rmsDistance += distance;
            if (useWeights)
            {
                ratio = Complex.MaxRatio((double)metric, (double)neighborMetric);
            }
            maxRatio = Math.Max(maxRatio, ratio);
        }
        if (relaxation < 1d)
        {
            mesh.ComputeMetricStatistics(edgeList, true, ref edgeMean, ref edgeMin, ref edgeMax);
        }
        // The summed squared distances are divided by the element count, not by the number of
        // neighbors.
        rmsDistance = Math.Sqrt(rmsDistance / count);
        minDistance = Math.Sqrt(minDistance);
        if (weightSum > 0d)
        {
            VectorKernels2.ScaleArray(1d / weightSum, direction);
        }
        directionNorm = VectorKernels2.NormArray(direction);
        // A negligible direction means there is nowhere useful to move, so the ratio 1 is returned
        // before any trial.
        if (directionNorm < 1e-12 * rmsDistance)
        {
            return 1d;
        }
        // Limits the move length to rmsDistance.
        if (directionNorm > rmsDistance)
        {
            VectorKernels2.ScaleArray(rmsDistance / directionNorm, direction);
            directionNorm = rmsDistance;
        }
        // The step fraction is bounded by the worst quality and by half the nearest-neighbor
        // distance, shrunk by metric variation, then clamped to [0.0025, 0.25]. It is then rounded
        // so its reciprocal is a whole number. For example, step 0.3 clamps to 0.25, giving 4
        // steps whose total covers the whole direction. Step 0.0025 gives 400 steps, capped at 40,
        // so trials reach at most 0.1 of the direction.
        step = Math.Min(minQuality, 0.5 * (minDistance / directionNorm)) / maxRatio;
        step = Math.Min(step, 0.25);
        step = Math.Max(step, 0.0025);
        stepCount = 1d / step;
        stepCount = ConnectivityBuilder.RoundToNearest(stepCount);
        step = 1d / stepCount;
        maxSteps = Math.Min(maxIterations, (uint)stepCount);
        stepCount = maxSteps * step;
        VectorKernels2.ScaleArray(step, direction);
        // Projection is used only when the metric ratio times the reachable distance exceeds 5% of
        // rmsDistance. For example, with maxRatio 1.2, a reachable distance of 0.5 and rmsDistance
        // 1, the product is 0.1 > 0.05.
        useProjection = (maxRatio - 1d) * (directionNorm * stepCount) > 0.05 * rmsDistance;
        if (useProjection)
        {
            localSolver.Initialize(node, incidence);
        }
        // The baseline blends the edge statistic with minQuality by relaxation. RelaxPosition must
        // beat it, and the returned ratio is relative to it.
        result = baseline = StepControl.Interpolate(edgeMean, minQuality, relaxation);
        RelaxPosition(node, ref position, metric, ref direction, relaxation, localSolver, useProjection, maxSteps, ref result, ref bestPosition, ref bestMetric, qualities);
        result = Math.Max(baseline, result);
        return result / baseline;
    }

    /// <summary>
    /// Tries position + k * direction for k = 1, 2, and so on. It stops at the first trial that
    /// does not raise bestQuality, when projection fails, or after maxSteps trials. The node's
    /// original position and metric are written back after every trial.
    /// </summary>
    public void RelaxPosition(uint node, ref double[] position, Complex metric, ref double[] direction, double relaxation, LocalProjector projector, bool project, uint maxSteps, ref double bestQuality, ref double[] bestPosition, ref Complex bestMetric, dense1D qualities)
    {
        double[] trial = ArrayFactory.CreateColumnVector(0u, position);
        Complex trialMetric = new Complex();
        trialMetric.CopyFrom(metric);
        bool found;
        double quality;
        double scale;
        uint step;
        bool improved;
        double minQuality;
        double edgeMean = 0d;
        double edgeMin = 0d;
        double edgeMax = 0d;
        scale = 1d;
        uint hint = uint.MaxValue;
        step = 0u;
        do
        {
            found = false;
            VectorKernels.CopyRange(position, trial);
            VectorKernels.ScaleRangeAdd(scale, 0u, direction, 0u, trial);
            // The metric at the trial point comes from the mesh lookup first, then from the local
            // projector, and otherwise the node's own metric is used.
            if (useCombinedWeights)
            {
                found = mesh.TryFindNode(trial, ref hint, trialMetric);
            }
            if (!found & project)
            {
                if (step == 0u)
                {
                    // The projector's origin is set only once, at the first trial point.
                    projector.SetOrigin(trial);
                }
                found = projector.Project(scale, trialMetric);
                if (!found)
                {
                    break;
                }
            }
            if (!found && !project)
            {
                trialMetric.CopyFrom(metric);
            }
            mesh.WriteVertex(node, trial);
            if (useWeights)
            {
                mesh.SetMetricValue(node, trialMetric);
            }
            quality = 0d;
            // If the element qualities cannot be evaluated, quality stays 0, so the trial cannot
            // improve and the loop ends.
            if (mesh.EvaluateColumnsThreshold(incidence, gradient, 1e-12))
            {
                quality = minQuality = VectorKernels2.MinimumValueDense(gradient);
                if (relaxation < 1d)
                {
                    mesh.ComputeMetricStatistics(edgeList, true, ref edgeMean, ref edgeMin, ref edgeMax);
                    quality = StepControl.Interpolate(edgeMean, minQuality, relaxation);
                }
            }
            improved = quality > bestQuality;
            if (improved)
            {
                bestPosition = ArrayFactory.CreateColumnVector(0u, trial);
                bestMetric.CopyFrom(trialMetric);
                qualities.copy(gradient);
                bestQuality = quality;
                // scale grows only on improvement, so the next trial lies one more direction step
                // out.
                scale++;
            }
            mesh.WriteVertex(node, position);
            if (useWeights)
            {
                mesh.SetMetricValue(node, metric);
            }
            step++;
        } while (step < maxSteps & improved);
    }

    /// <summary>
    /// Copies nodes into nodeIndex and builds the compressed adjacency for them. Afterwards
    /// GetNeighbors reads elements from it instead of searching the mesh.
    /// </summary>
    public void CollectNeighbors(dense1D_uint nodes, uint count)
    {
        nodeIndex.clear();
        ArrayAlgorithms.AppendRangeToVector(nodes.begin(), nodes.end(), nodes, nodeIndex.begin(), nodeIndex);
        mesh.BuildNodeAdjacency(nodeIndex, count, rowOffsets, columnIndices);
        hasSelection = true;
    }

    public void ResetNeighborCache()
    {
        nodeIndex.clear();
        rowOffsets.clear();
        columnIndices.clear();
        hasSelection = false;
    }

    /// <summary>
    /// Without a selection the element list comes from a fresh cavity search and is empty if the
    /// search fails. With a selection, a node not in nodeIndex also yields an empty list.
    /// </summary>
    public void GetNeighbors(uint node, dense1D_uint elements)
    {
        elements.clear();
        if (!hasSelection)
        {
            bool found = false;
            mesh.CollectCavityFresh(node, elements, ref found, uint.MaxValue);
            if (!found)
            {
                elements.clear();
                return;
            }
        }
        else
        {
            uint position = nodeIndex.IndexOf(node);
            if (position != uint.MaxValue)
            {
                uint start = rowOffsets.getAt(position);
                uint end = rowOffsets.getAt(position + 1u);
                ArrayAlgorithms.AppendRangeToDense1D(columnIndices.begin() + start, columnIndices.begin() + end, columnIndices, elements.begin(), elements);
            }
        }
    }
}

/*
 * Provides meshing helpers. RefinementOptions passes a refiner's points, element offset,
 * connectivity and metrics to one shared MatrixEvaluator. VisitedSet records indices the first
 * time they are marked. TriangleLocator projects a point onto an element, retries against the
 * filter's allowed elements when needed, and then blends four node values read from the element
 * set using the projection weights.
 */
using devDept.Meshing;
internal sealed class RefinementOptions
{
    private MatrixEvaluator evaluator = new MatrixEvaluator();

    public RefinementOptions()
    {
    }

    public void SetCheckEnabled(bool enabled)
    {
        evaluator.Reset(enabled);
    }

    public double ComputeEntry(MeshRefiner refiner, uint element, uint node, uint reserved)
    {
        // The refiner turns the element id into an offset before evaluation; the node id is passed
        // through unchanged.
        return evaluator.Evaluate((devDept.Meshing.dense2D)refiner.GetPoints(), refiner.GetElementOffset(element), (devDept.Meshing.dense2D_uint)refiner.Connectivity, node, refiner.GetMetrics());
    }
}
internal sealed class VisitedSet
{
    private System.Collections.Generic.List<bool> visited;
    private devDept.Meshing.dense1D_uint order;

    public VisitedSet(devDept.Meshing.dense1D_uint order, System.Collections.Generic.List<bool> visited)
    {
        this.order = order;
        this.visited = visited;
    }

    public void MarkVisited(uint index)
    {
        // Indices out of range are ignored, and an index already marked is not appended again, so
        // order keeps each index once in first-visit order: marking 2, 5, 2 leaves order as [2,
        // 5].
        if (index < visited.Count && !visited[(int)index])
        {
            visited[(int)index] = true;
            order.push_back(index);
        }
    }
}
internal sealed class ScalarHolder
{
    private double storedValue;

    public ScalarHolder()
    {
    }

    public double Value()
    {
        return storedValue;
    }

    public void Value(double value)
    {
        storedValue = value;
    }
}
internal class TriangleLocator
{
    private ElementSet elements;
    private NearestLocator locator;
    private TetraNodeSet nodeSet;
    private MeshEditor.ColorFilter filter;
    /// <summary>
    /// This control object is built once and passed to every projection this locator makes.
    /// </summary>
    private IterationControl control = new IterationControl(new ConvergenceTracker(1u), System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES));

    public TriangleLocator(ElementSet elements, NearestLocator locator, MeshEditor.ColorFilter filter)
    {
        this.elements = elements;
        this.locator = locator;
        nodeSet = new TetraNodeSet();
        this.filter = filter;
    }

    public NearestLocator Triangulation()
    {
        return locator;
    }

    public void Triangulation(NearestLocator locator)
    {
        this.locator = locator;
    }

    public MeshEditor.ColorFilter Domain()
    {
        return filter;
    }

    public uint GetIndexAt(uint index)
    {
        devDept.Meshing.dense1D_uint vertexIds = locator.GetVertexIds();
        // uint.MaxValue stands for an index past the end of the vertex id list; HasIndexAt depends
        // on this value.
        uint result = uint.MaxValue;
        if (index < vertexIds.size())
        {
            result = vertexIds.getAt(index);
        }

        return result;
    }

    public bool HasIndexAt(uint index)
    {
        return !(GetIndexAt(index) == uint.MaxValue);
    }

    public bool Locate(double[] point, ref uint element, Complex result)
    {
        double tolerance = 1e-12;
        double[] weights = new double[3];
        // The first projection ignores the filter, passing false, and can return an element the
        // filter rejects.
        bool found = locator.TryProjectVertex(point, ref element, weights, tolerance, false, control);
        if (found && !filter.IsIndexAllowed(element))
        {
            // A second projection limited to the filter runs only when ClassifyMinIndex returns a
            // non-negative value for these weights; otherwise the lookup fails without
            // interpolating.
            if (TetraNodeSet.ClassifyMinIndex(weights, -tolerance) >= 0)
            {
                found = locator.TryProjectVertex(point, ref element, weights, tolerance, true, control, (ActiveSet)filter);
            }
            else
            {
                found = false;
            }
        }

        if (found)
        {
            found = Interpolate(locator.GetTriangles().data_col(element), locator.GetTriangles(), weights, result, nodeSet);
        }

        return found;
    }

    private bool Interpolate(uint column, devDept.Meshing.dense2D_uint triangles, double[] weights, Complex result, TetraNodeSet nodes)
    {
        Complex first = new Complex();
        Complex second = new Complex();
        Complex third = new Complex();
        Complex fourth = new Complex();

        // Four consecutive entries starting at column give the node ids whose values are blended.
        uint firstIndex = triangles.getAt(column);
        uint secondIndex = triangles.getAt(column + 1u);
        uint thirdIndex = triangles.getAt(column + 2u);
        uint fourthIndex = triangles.getAt(column + 3u);
        elements.ReadAt(firstIndex, first);
        elements.ReadAt(secondIndex, second);
        elements.ReadAt(thirdIndex, third);
        elements.ReadAt(fourthIndex, fourth);

        // Locate always passes three weights, so calls from Locate take the barycentric path.
        if (weights.Length == 3)
        {
            return Complex.InterpolateBarycentric(weights, first, second, third, fourth, result);
        }

        return Complex.InterpolateGeneral(weights, first, second, third, fourth, result);
    }
}

/*
 * Answers point queries over a point array and an element table whose columns list node indices,
 * together with a neighbor table and a per-vertex element table. All queries go through one
 * CubeSearch index built on the points. BuildIndex and FindNearestInRange collect the vertices
 * used by the elements and insert them into the index within given bounds, and the nearest-point
 * queries read that index through pointFilter. TryRefineVertex starts a walk at the element stored
 * for the nearest vertex and falls back to the elements around a nearest vertex; TryProjectVertex
 * adds coordinates inside the found element. uint.MaxValue means no element or no vertex.
 */
using devDept.Meshing;
internal class NearestLocator {
	private readonly devDept.Meshing.dense2D points;

	private readonly devDept.Meshing.dense2D_uint triangles;

	private readonly devDept.Meshing.dense2D_uint neighbors;

	private readonly devDept.Meshing.dense1D_uint vertexIds;

	private CubeSearch cubeSearch;

	private readonly IPointFilter pointFilter;

	private readonly TetraNodeSet nodeSet = new TetraNodeSet();

	/// <summary>
	/// Sets no tables and no index; only nodeSet is initialized.
	/// </summary>
	protected NearestLocator() {
	}

	public NearestLocator(devDept.Meshing.dense2D points, devDept.Meshing.dense2D_uint triangles, devDept.Meshing.dense2D_uint neighbors, devDept.Meshing.dense1D_uint vertexIds) {
		this.points = points;
		this.triangles = triangles;
		this.neighbors = neighbors;
		this.vertexIds = vertexIds;
		cubeSearch = new CubeSearch(points, System.Convert.ToUInt32(TetraElementBase.ReferenceDimensions.REFERENCE_DIM));
		pointFilter = new IPointFilter(vertexIds);
	}

	public virtual devDept.Meshing.dense2D GetPoints() {
		return points;
	}

	public devDept.Meshing.dense2D_uint GetTriangles() {
		return triangles;
	}

	public devDept.Meshing.dense2D_uint GetNeighbors() {
		return neighbors;
	}

	public devDept.Meshing.dense1D_uint GetVertexIds() {
		return vertexIds;
	}

	/// <summary>
	/// Emptiness is judged by the element table alone, whatever points are stored.
	/// </summary>
	public virtual bool IsEmpty() {
		return triangles.empty();
	}

	public uint CountElements() {
		return cubeSearch.GetCount();
	}

	public virtual bool ContainsVertex(uint vertex) {
		return cubeSearch.TrySetIndex(vertex);
	}

	public virtual void Reset() {
		cubeSearch.Reset();
	}

	public virtual void ClearIndex() {
		cubeSearch.HardReset();
	}

	/// <summary>
	/// Resets the index, sets the query box, then inserts every candidate; the result counts only
	/// the candidates for which Add returned true.
	/// </summary>
	public uint FindNearest(double[] lower, double[] upper, devDept.Meshing.dense1D_uint candidates) {
		Reset();
		cubeSearch.SetBounds(lower, upper);
		return CountInRange(candidates.begin(), candidates.end(), candidates);
	}

	/// <summary>
	/// Marks the vertices referenced by the elements in a flag list sized to the largest vertex
	/// index plus one, then indexes them within the caller's box. With no elements, candidates
	/// stays empty, so the call only resets the index and sets bounds, and returns 0.
	/// </summary>
	public virtual uint FindNearestInRange(double[] lower, double[] upper) {
		devDept.Meshing.dense1D_uint candidates = new devDept.Meshing.dense1D_uint();
		if (!triangles.empty()) {
			uint index;
			System.Collections.Generic.List<bool> visited;
			// The reserve size is the tolerance factor times the number of element columns,
			// truncated after the multiplication.
			uint capacity = (uint)(TetraNodeSet.ToleranceFactor() * triangles.cols());
			uint count = MeshUtils.MaxFiniteValue2D(triangles) + 1u;
			visited = new System.Collections.Generic.List<bool>();
			for (index = 0u; index < count; index++) {
				visited.Add(false);
			}
			// If the reserve fails, the method returns 0 before the index is reset.
			if (!candidates.reserve(capacity, 1u)) {
				return 0u;
			}
			VisitedSet visitor = new VisitedSet(candidates, visited);
			GeometryUtil.VisitColumnEntries(triangles, visitor, nodeSet);
		}
		return FindNearest(lower, upper, candidates);
	}

	/// <summary>
	/// Works like FindNearestInRange, but takes the box from the collected points. lower and upper
	/// start at 0.0 and 1.0 per coordinate, which stays the box for an empty mesh; otherwise
	/// InitBoundsAndUpdate replaces it.
	/// </summary>
	public virtual uint BuildIndex() {
		devDept.Meshing.dense1D_uint candidates = new devDept.Meshing.dense1D_uint();
		double[] lower = new double[3];
		ArrayFactory.CreateColumnVector(lower, 0.0);
		double[] upper = new double[3];
		ArrayFactory.CreateColumnVector(upper, 1.0);
		if (!triangles.empty()) {
			System.Collections.Generic.List<bool> visited;
			int index;
			// Here Convert turns the factor into a whole number before the multiplication.
			uint capacity = System.Convert.ToUInt32(TetraNodeSet.ToleranceFactor()) * triangles.cols();
			visited = new System.Collections.Generic.List<bool>(System.Convert.ToInt32(MeshUtils.MaxFiniteValue2D(triangles) + 1u));
			// Capacity was set to the largest vertex index plus one, so this loop adds that many
			// false flags.
			for (index = 0; index < visited.Capacity; index++) {
				visited.Add(false);
			}
			if (!candidates.reserve(capacity, 1u)) {
				return 0u;
			}
			VisitedSet visitor = new VisitedSet(candidates, visited);
			GeometryUtil.VisitColumnEntries(triangles, visitor, nodeSet);
			GeometryUtil.InitBoundsAndUpdate(points, candidates.begin(), candidates.end(), candidates, lower, upper);
		}
		return FindNearest(lower, upper, candidates);
	}

	public bool IsVertexInUse(uint vertex) {
		return cubeSearch.Add(vertex);
	}

	/// <summary>
	/// Walks positions begin through end - 1 of candidates, inserting each vertex and counting the
	/// inserts that returned true.
	/// </summary>
	public uint CountInRange(uint begin, uint end, devDept.Meshing.dense1D_uint candidates) {
		uint count = 0u;
		for (; begin != end; begin++) {
			uint vertex = candidates.getAt(begin);
			if (IsVertexInUse(vertex)) {
				count++;
			}
		}
		return count;
	}

	public void RemoveVertex(uint vertex) {
		cubeSearch.Remove(vertex);
	}

	public void RemoveRange(uint begin, uint end, devDept.Meshing.dense1D_uint candidates) {
		for (; begin != end; begin++) {
			uint vertex = candidates.getAt(begin);
			RemoveVertex(vertex);
		}
	}

	public bool HasVertex(uint vertex) {
		return cubeSearch.Contains(vertex);
	}

	public uint FindNearestPoint(double[] point) {
		return cubeSearch.FindNearest(point, pointFilter);
	}

	/// <summary>
	/// The bounded search starts from an unlimited distance, so any vertex that passes pointFilter
	/// can be returned.
	/// </summary>
	public uint FindNearestIndex(double[] point) {
		double distance = double.MaxValue;
		return cubeSearch.FindNearestBounded(point, ref distance, pointFilter);
	}

	public uint FindNearestWithFilter(double[] point, ActiveSet filter) {
		double distance = double.MaxValue;
		// Joins pointFilter and the caller's ActiveSet into one link for the bounded search.
		return cubeSearch.FindNearestBounded(point, ref distance, new ConnectivityBuilder.NamedLink(ResourceStrings.Lookup(1472304239), pointFilter, filter));
	}

	public virtual uint QueryRange(double[] lower, double[] upper, uint start, devDept.Meshing.dense1D_uint result) {
		return cubeSearch.CollectInRange(lower, upper, start, result, pointFilter);
	}

	/// <summary>
	/// Finds the element containing point within tolerance. A given element other than
	/// uint.MaxValue is the start; otherwise the start is the vertexIds entry of the nearest
	/// indexed point. A LocatePoint result of 1 counts as found, and a hit the filter rejects
	/// becomes 0. On failure, element is set to uint.MaxValue.
	/// </summary>
	public bool TryRefineVertex(double[] point, ref uint element, double tolerance, bool searchNeighbors, IterationControl control, ActiveSet filter) {
		int result;
		uint invalid = uint.MaxValue;
		uint vertex = invalid;
		result = -1;
		devDept.Meshing.dense1D_uint candidates;
		uint position;
		if (element == invalid) {
			vertex = FindNearestPoint(point);
			if (vertex == invalid) {
				return false;
			}
			uint start = vertexIds.getAt(vertex);
			element = start;
		}
		if (element == invalid) {
			return false;
		}
		result = CavityOps.LocatePoint(points, triangles, neighbors, point, ref element, tolerance, nodeSet, control);
		if (result == 1 && !filter.IsIndexAllowed(element)) {
			result = 0;
			element = invalid;
		}
		// Only a result of exactly 0 starts the neighborhood search; any other failing result ends
		// the call directly.
		if (searchNeighbors && result == 0) {
			candidates = new devDept.Meshing.dense1D_uint();
			devDept.Meshing.dense1D_uint scratch = new devDept.Meshing.dense1D_uint();
			ConnectivityState state = new ConnectivityState();
			uint vertexElement;
			uint candidate;
			bool onBoundary = false;
			vertex = FindNearestIndex(point);
			if (vertex == invalid) {
				return false;
			}
			vertexElement = vertexIds.getAt(vertex);
			CavityOps.CollectVertexElements(vertex, vertexElement, triangles, neighbors, candidates, ref onBoundary, scratch, state);
			// Each element around the nearest vertex restarts LocatePoint from itself, and the
			// loop stops at the first hit the filter allows.
			for (position = candidates.begin(); position != candidates.end() && result == 0; position++) {
				candidate = candidates.getAt(position);
				element = candidate;
				result = CavityOps.LocatePoint(points, triangles, neighbors, point, ref element, tolerance, nodeSet, control);
				if (result == 1 && !filter.IsIndexAllowed(element)) {
					result = 0;
				}
			}
		}
		// After the loop, element may still hold the last tried location, so it is cleared unless
		// the search succeeded.
		if (result != 1) {
			element = invalid;
		}
		return result == 1;
	}

	public bool TryProjectVertex(double[] point, ref uint element, double[] coordinates, double tolerance, bool searchNeighbors, IterationControl control, ActiveSet filter) {
		bool found = TryRefineVertex(point, ref element, tolerance, searchNeighbors, control, filter);
		if (found) {
			// Coordinates are filled only when the point was located, using the found element's
			// node column.
			TetraNodeSet.SolveBarycentric(points, triangles.data_col(element), triangles, point, coordinates);
		}
		return found;
	}

	public bool TryProjectVertex(double[] point, ref uint element, double[] coordinates, double tolerance, bool searchNeighbors, IterationControl control) {
		// The overloads without a filter pass a new ActiveSet.
		return TryProjectVertex(point, ref element, coordinates, tolerance, searchNeighbors, control, new ActiveSet());
	}

	public bool TryRefineVertex(double[] point, ref uint element, double tolerance, bool searchNeighbors, IterationControl control) {
		return TryRefineVertex(point, ref element, tolerance, searchNeighbors, control, new ActiveSet());
	}

	public uint FindClosestVertex(double[] point, double tolerance, bool searchNeighbors, IterationControl control) {
		uint element = uint.MaxValue;
		if (!TryRefineVertex(point, ref element, tolerance, searchNeighbors, control, new ActiveSet())) {
			element = uint.MaxValue;
		}
		return element;
	}

	/// <summary>
	/// Returns true only when ClassifyPoint gives -1 for point against the element's node column.
	/// </summary>
	public bool IsWithinDistance(double[] point, uint element, double tolerance) {
		return CavityOps.ClassifyPoint(points, point, triangles.data_col(element), triangles, tolerance, nodeSet, 0u) == -1;
	}
}

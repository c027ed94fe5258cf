/*
 * Carves a region out of a tetrahedral mesh. Starting from the cells of the selected nodes, it
 * floods across faces that are neither marked facets nor fully frozen, and retires each cell it
 * reaches. It then keeps retiring further groups of cells around the new boundary while marked
 * facets stay intact; two of the three passes also require that a weighted area-and-angle measure
 * decreases. The faces between retired and remaining cells are finally added to the model's active
 * marks. BuildEdgeMap fills the frozen sets and the per-facet use counts that the other methods
 * read, and every pass shares one inside flag per cell.
 */
using System;
using System.Collections.Generic;
using devDept.Meshing;

internal sealed class MeshCleaner
{
	public TetrameshMesher Model;

	private Logger logger;

	private Geometry points;

	/// <summary>
	/// Cell-to-node connectivity: data_col(cell) gives the start of that cell's node run, of which
	/// ExtractRegion checks four entries.
	/// </summary>
	public SparseColumnMatrix Grid;

	/// <summary>
	/// Cell adjacency: functorMethod(faceIndex, cell) yields the cell across that face, or
	/// uint.MaxValue when there is none.
	/// </summary>
	private SparseColumnMatrix neighbors;

	/// <summary>
	/// Maps a node to a cell, which ExtractRegion uses as the flood start for that node.
	/// </summary>
	private dense1D_uint ancestors;

	/// <summary>
	/// Use count per active marked facet: set to 2 in BuildEdgeMap and lowered by one each time
	/// RetireFace retires a cell having that face, so a value above 1 means no adjacent cell is
	/// retired yet.
	/// </summary>
	private Dictionary<Triangle, uint> faceUseCount;

	/// <summary>
	/// Its Count is raised on every insertion into faceUseCount, and NeedsRehash is checked after
	/// each one.
	/// </summary>
	private Triangle.TriangleHashComparer faceComparer = new Triangle.TriangleHashComparer(8);

	/// <summary>
	/// Edges of active marked faces that have no other active face across them.
	/// </summary>
	private HashSet<EdgeKey> boundaryEdges = new HashSet<EdgeKey>(new EdgeKey.EdgeComparer(8));

	/// <summary>
	/// Nodes of boundaryEdges; the flood never crosses a face whose three nodes are all listed
	/// here.
	/// </summary>
	public HashSet<uint> FrozenNodes = new HashSet<uint>();

	/// <summary>
	/// Holds node indices gathered from inactive marked faces, edges and flagged nodes; it is read
	/// by node index, like FrozenNodes.
	/// </summary>
	public HashSet<uint> FrozenEdges = new HashSet<uint>();

	/// <summary>
	/// Faces between retired and kept cells, collected at the end of ExtractRegion and moved into
	/// the active marks by ApplyPatch.
	/// </summary>
	public FaceCollector Patch = new FaceCollector(new TetraNodeSet(), true);

	public MeshCleaner(TetrameshMesher mesher, Logger log)
	{
		Model = mesher;
		logger = log;
		points = mesher.Points;
		Grid = mesher.Connectivity;
		neighbors = mesher.Neighbors;
		ancestors = mesher.Ancestors;
	}

	/// <summary>
	/// A repeated index is counted each time, so a face with three distinct nodes scores 3 only
	/// when all of them are frozen.
	/// </summary>
	public uint CountFrozenNodes(uint[] nodes)
	{
		uint count = 0u;
		for (uint index = 0u; index != nodes.Length; index++)
		{
			uint item = nodes[index];
			if (FrozenNodes.Contains(item))
			{
				count++;
			}
		}
		return count;
	}

	public uint CountFrozenEdges(uint[] nodes)
	{
		uint count = 0u;
		for (uint index = 0u; index != nodes.Length; index++)
		{
			uint item = nodes[index];
			if (FrozenEdges.Contains(item))
			{
				count++;
			}
		}
		return count;
	}

	private bool HasError()
	{
		return logger.HasError();
	}

	private bool CheckAbort()
	{
		return logger.CheckAbort();
	}

	public void LogMessage(uint level, string message)
	{
		logger.WriteOutput(level, message);
	}

	private void LogMessage<Arg>(uint level, string message, Arg arg)
	{
		logger.LogMessage(level, message, arg);
	}

	private void LogMessage<Arg1, Arg2>(uint level, string message, Arg1 arg1, Arg2 arg2)
	{
		logger.LogMessageTwo(level, message, arg1, arg2);
	}

	/// <summary>
	/// Each column of facets is one triangle. Triangles with no owning cell are dropped from the
	/// active marks before the flood starts.
	/// </summary>
	public void ExtractRegion(dense2D_uint facets)
	{
		uint cell;
		bool orientation = false;
		uint column = 0u;
		uint cellCount = Grid.cols();
		Triangle face = new Triangle();
		Queue<uint> queue = new Queue<uint>();
		// Ensures each cell is expanded once, even when several neighbors enqueue it.
		List<bool> visited = new List<bool>((int)cellCount);
		for (uint index = 0u; index < cellCount; index++)
		{
			visited.Add(item: false);
		}
		// Every cell starts inside; RetireFace clears the flag, and the later passes read it.
		List<bool> inside = new List<bool>((int)cellCount);
		for (uint index = 0u; index < cellCount; index++)
		{
			inside.Add(item: true);
		}
		dense1D_uint seeds = Model.GetSelectedNodes();
		uint removed = 0u;
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		BuildEdgeMap(facets);
		LogMessage(2u, ResourceStrings.Lookup(1472300865));
		LogMessage(2u, ResourceStrings.Lookup(1472300897) + boundaryEdges.Count + ResourceStrings.Lookup(1472300953));
		LogMessage(2u, ResourceStrings.Lookup(1472300945) + FrozenNodes.Count + ResourceStrings.Lookup(1472300953));
		LogMessage(2u, ResourceStrings.Lookup(1472301001) + FrozenEdges.Count + ResourceStrings.Lookup(1472300953));
		LogMessage(2u, ResourceStrings.Lookup(1472301025) + (facets.cols() - Model.GetActiveMarks().GetPrimaryFaces().Count) + ResourceStrings.Lookup(1472300953));
		HashSet<uint> frozenCells = new HashSet<uint>();
		// Cells around any frozen index; they are consulted only for cells whose nodes are all
		// marked.
		FillFrozen(frozenCells);
		// Duplicate seed cells are harmless, because visited stops a second expansion.
		for (uint index = 0u; index < Convert.ToUInt32(seeds.size()); index++)
		{
			uint seed = seeds.getAt(index);
			cell = ancestors.getAt(seed);
			queue.Enqueue(cell);
		}
		while (queue.Count > 0)
		{
			cell = queue.Peek();
			queue.Dequeue();
			if (!visited[(int)cell])
			{
				visited[(int)cell] = true;
				column = Grid.data_col(cell);
				// A cell whose four nodes are all marked is neither expanded nor retired when it
				// is frozen or IsInteriorNode fails (a marked facet of it already has a retired
				// side). Otherwise it is handled like any other cell.
				if (Model.AllMarkedInRange(column, column + 4, (dense2D_uint)Grid))
				{
					uint item = cell;
					if (frozenCells.Contains(item) || !IsInteriorNode(cell))
					{
						continue;
					}
				}
				uint faceIndex = 0u;
				while (faceIndex < faceCount)
				{
					face = new Triangle();
					TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
					// The flood crosses a face only when the face is unmarked, does not have three
					// frozen nodes and does not have three nodes in FrozenEdges.
					if (!Model.IsFacetMarked(face) && CountFrozenNodes(face.GetIndices()) != 3 && CountFrozenEdges(face.GetIndices()) != 3)
					{
						uint neighbor = neighbors.functorMethod(faceIndex, cell);
						if (neighbor != uint.MaxValue && !visited[(int)neighbor])
						{
							queue.Enqueue(neighbor);
						}
					}
					faceIndex++;
				}
				RetireFace(cell, inside);
				removed++;
			}
		}
		// Repeats until a full sweep retires nothing, since each retirement exposes new boundary
		// edges.
		do
		{
			removed = RemoveBoundaryFaces(inside);
		}
		while (removed > 0);
		// The edge and corner passes alternate until one sweep of both retires nothing.
		do
		{
			removed = RemoveEdgeFaces(inside);
			removed += RemoveCornerFaces(inside);
		}
		while (removed > 0);
		// Each interface face is emitted once, from its retired side. Faces already marked are
		// skipped.
		for (uint current = 0u; current < cellCount; current++)
		{
			if (!inside[(int)current])
			{
				column = Grid.data_col(current);
				for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex++)
				{
					uint neighbor = neighbors.functorMethod(faceIndex, current);
					if (neighbor != uint.MaxValue && inside[(int)neighbor])
					{
						face = new Triangle();
						TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
						if (!Model.IsFacetMarked(face))
						{
							Patch.AddFace(face, orientation);
						}
					}
				}
			}
		}
		// Must precede ClearCaches, which also resets Patch and would drop the collected faces.
		ApplyPatch();
		ClearCaches();
	}

	/// <summary>
	/// Rebuilds every cache from scratch. The faceUseCount entries, boundaryEdges and FrozenNodes
	/// come from the active marks, and FrozenEdges comes from the inactive marks.
	/// </summary>
	public void BuildEdgeMap(dense2D_uint facets)
	{
		dense2D_uint boundary = new dense2D_uint();
		uint missing = uint.MaxValue;
		uint edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
		dense1D_uint owners = new dense1D_uint();
		dense2D_uint adjacency = new dense2D_uint();
		Triangle face = new Triangle();
		faceUseCount = new Dictionary<Triangle, uint>(faceComparer);
		boundaryEdges.Clear();
		FrozenNodes.Clear();
		FrozenEdges.Clear();
		faceUseCount.Clear();
		for (uint column = 0u; column < facets.cols(); column++)
		{
			uint owner = 0u;
			face = new Triangle(facets.data_col(column), facets);
			// Facets without an owning cell leave the active marks, so they get no use count and
			// add no boundary edges.
			if (!Model.TryFindFacetOwner(face, ref owner, owners))
			{
				Model.GetActiveMarks().RemoveFace(face);
			}
		}
		HashSet<Triangle> activeFaces = Model.GetActiveMarks().GetPrimaryFaces();
		HashSet<Triangle>.Enumerator enumerator = activeFaces.GetEnumerator();
		while (enumerator.MoveNext())
		{
			// Two, one for each cell that can lie on either side of the facet.
			faceUseCount.Add(enumerator.Current, 2u);
			faceComparer.Count++;
			// Every entry is copied out and added again, so each key is hashed once more under the
			// comparer's current state.
			if (faceComparer.NeedsRehash())
			{
				Dictionary<Triangle, uint> dictionary = new Dictionary<Triangle, uint>(faceUseCount);
				faceUseCount.Clear();
				foreach (KeyValuePair<Triangle, uint> item in dictionary)
				{
					faceUseCount.Add(item.Key, item.Value);
				}
			}
		}
		GeometryUtil.AppendKoSet(activeFaces, boundary);
		// Builds face-to-face adjacency across shared edges within the active faces.
		ConnectivityBuilder.BuildConnectivity(boundary, ElementFlags.CM2_FACET3, true, adjacency);
		for (uint j = 0u; j < boundary.cols(); j++)
		{
			uint column = boundary.data_col(j);
			for (uint k = 0u; k < edgeCount; k++)
			{
				// No active face lies across this edge, so it is an open edge of the marked
				// surface and both its nodes become frozen.
				if (adjacency.functorMethod(k, j) == missing)
				{
					EdgeKey edge = new EdgeKey();
					Triangle.GatherEdgeNodes(k, column, boundary, 0u, edge.GetIndices());
					boundaryEdges.Add(edge);
					FrozenNodes.Add(edge.ValueAt(0));
					FrozenNodes.Add(edge.ValueAt(1));
				}
			}
		}
		boundary.clear();
		// The matrix is cleared and reused; inactive faces, inactive edges and flagged nodes all
		// pour their node indices into FrozenEdges.
		GeometryUtil.AppendKoSet(Model.GetInactiveMarks().GetPrimaryFaces(), boundary);
		GeometryUtil.ApplyColumnVisitorPi(boundary, new MeshUtils.UniqueIndexFilter(FrozenEdges), new Triangle());
		boundary.clear();
		GeometryUtil.AppendKoSet(Model.GetInactiveMarks().GetEdgeSet(), boundary);
		GeometryUtil.ApplyColumnVisitorKo(boundary, new MeshUtils.UniqueIndexFilter(FrozenEdges), new EdgeKey());
		Model.GetInactiveMarks().VisitFlaggedNodes(new MeshUtils.UniqueIndexFilter(FrozenEdges));
	}

	/// <summary>
	/// Keeps the faceUseCount object, but until BuildEdgeMap runs again the ring tests find no
	/// entries.
	/// </summary>
	public void ClearCaches()
	{
		faceUseCount.Clear();
		boundaryEdges.Clear();
		FrozenNodes.Clear();
		FrozenEdges.Clear();
		Patch.ResetState();
	}

	/// <summary>
	/// Clears cells, then adds the cavity cells of every index in FrozenNodes and FrozenEdges
	/// without repeats. The cavity flag is ignored.
	/// </summary>
	public void FillFrozen(HashSet<uint> cells)
	{
		dense1D_uint cavity = new dense1D_uint();
		bool flag = false;
		cells.Clear();
		HashSet<uint>.Enumerator enumerator = FrozenNodes.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Model.CollectCavityFresh(Convert.ToUInt32(enumerator.Current), cavity, ref flag, uint.MaxValue);
			ConnectivityBuilder.WriteIndicesFromMesh(cavity.begin(), cavity.end(), cavity, new MeshUtils.UniqueIndexFilter(cells));
		}
		enumerator = FrozenEdges.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Model.CollectCavityFresh(Convert.ToUInt32(enumerator.Current), cavity, ref flag, uint.MaxValue);
			ConnectivityBuilder.WriteIndicesFromMesh(cavity.begin(), cavity.end(), cavity, new MeshUtils.UniqueIndexFilter(cells));
		}
	}

	/// <summary>
	/// For each unmarked interface edge that has no node in FrozenEdges and is not between two
	/// frozen nodes, it retires all still-inside cells around the edge when IsInteriorRing allows.
	/// Returns the number of cells retired.
	/// </summary>
	public uint RemoveBoundaryFaces(List<bool> inside)
	{
		List<EdgeKey> edges = new List<EdgeKey>();
		dense1D_uint insideCells = new dense1D_uint();
		dense1D_uint outsideCells = new dense1D_uint();
		EdgeKey edge = new EdgeKey();
		uint removed = 0u;
		CollectBoundaryCells(inside, edges);
		foreach (EdgeKey item in edges)
		{
			edge = new EdgeKey();
			edge = item;
			// On an unsigned count, <= 0 means exactly zero.
			if (CountFrozenEdges(edge.GetIndices()) <= 0 && CountFrozenNodes(edge.GetIndices()) != 2)
			{
				SplitFaceRing(edge, inside, insideCells, outsideCells);
				if (IsInteriorRing(insideCells))
				{
					removed += RetireFaces(insideCells, inside);
				}
			}
		}
		return removed;
	}

	/// <summary>
	/// Like RemoveBoundaryFaces, but without the frozen tests; the ring must also lower
	/// ComputeDihedralSum below zero.
	/// </summary>
	public uint RemoveEdgeFaces(List<bool> inside)
	{
		dense1D_uint insideCells = new dense1D_uint();
		EdgeKey edge = new EdgeKey();
		uint removed = 0u;
		List<EdgeKey> edges = new List<EdgeKey>();
		dense1D_uint outsideCells = new dense1D_uint();
		CollectBoundaryCells(inside, edges);
		foreach (EdgeKey item in edges)
		{
			edge = item;
			SplitFaceRing(edge, inside, insideCells, outsideCells);
			// The dihedral sum is computed only for rings that already pass IsInteriorRing.
			if (IsInteriorRing(insideCells) && ComputeDihedralSum(insideCells, inside) < 0.0)
			{
				removed += RetireFaces(insideCells, inside);
			}
		}
		return removed;
	}

	/// <summary>
	/// For each interface face, it tries each of three choices of one edge to leave out, and merges
	/// the inside rings of the other unmarked edges.
	/// </summary>
	public uint RemoveCornerFaces(List<bool> inside)
	{
		List<Triangle> faces = new List<Triangle>();
		dense1D_uint ring = new dense1D_uint();
		dense1D_uint insideCells = new dense1D_uint();
		dense1D_uint outsideCells = new dense1D_uint();
		Triangle face = new Triangle();
		EdgeKey edge = new EdgeKey();
		uint removed = 0u;
		uint edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
		CollectBoundaryCells(inside, faces);
		foreach (Triangle item in faces)
		{
			face = new Triangle();
			face = item;
			for (uint skipped = 0u; skipped < 3; skipped++)
			{
				ring.clear();
				for (uint edgeIndex = 0u; edgeIndex < edgeCount; edgeIndex++)
				{
					edge = new EdgeKey();
					face.SetNeighbors(edgeIndex, edge);
					if (edgeIndex != skipped && !Model.IsEdgeMarked(edge))
					{
						SplitFaceRing(edge, inside, insideCells, outsideCells);
						ArrayAlgorithms.AppendRangeToDense1D(insideCells.begin(), insideCells.end(), insideCells, ring.begin(), ring);
					}
				}
				// Rings of different edges overlap, and the later tests look cells up by binary
				// search, so the list is sorted and deduplicated.
				ArrayAlgorithms.SortUintRange(ring.begin(), ring.end(), ring);
				ring.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(ring.begin(), ring.end(), ring) - ring.begin());
				if (IsInteriorRing(ring) && ComputeDihedralSum(ring, inside) < 0.0)
				{
					removed += RetireFaces(ring, inside);
					// Once a choice retires cells, the other choices for this face are not tried.
					break;
				}
			}
		}
		return removed;
	}

	/// <summary>
	/// True when no marked facet of the sorted cells has both sides in the set and every marked
	/// facet touched still has a use count above 1. An empty set yields true.
	/// </summary>
	public bool IsInteriorRing(dense1D_uint cells)
	{
		Triangle face = new Triangle();
		bool result = true;
		uint column = 0u;
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		for (uint position = cells.begin(); result && position != cells.end(); position++)
		{
			uint cell = cells.getAt(position);
			column = Grid.data_col(cell);
			for (uint faceIndex = 0u; result && faceIndex < faceCount; faceIndex++)
			{
				face = new Triangle();
				TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
				if (faceUseCount.ContainsKey(face))
				{
					uint neighbor = neighbors.functorMethod(faceIndex, cell);
					// A marked facet inside the set would be removed entirely, so the ring is
					// refused.
					if (ArrayAlgorithms.ContainsSortedValue(cells.begin(), cells.end(), cells, neighbor))
					{
						result = false;
						continue;
					}
					faceUseCount.TryGetValue(face, out var value);
					result = value > 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// True unless a marked facet shared with a neighbor has already lost a side. Faces on the mesh
	/// hull are ignored.
	/// </summary>
	public bool IsInteriorNode(uint cell)
	{
		Triangle face = new Triangle();
		bool result = true;
		uint missing = uint.MaxValue;
		uint column = Grid.data_col(cell);
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		for (uint faceIndex = 0u; result && faceIndex < faceCount; faceIndex++)
		{
			if (neighbors.functorMethod(faceIndex, cell) != missing)
			{
				face = new Triangle();
				TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
				if (faceUseCount.ContainsKey(face))
				{
					faceUseCount.TryGetValue(face, out var value);
					result = value > 1;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the weighted measure after removing cells minus the measure before, taken over the
	/// edges of the cells' outer faces; a negative result means removal lowers it. No edges gives
	/// 0.
	/// </summary>
	public double ComputeDihedralSum(dense1D_uint cells, List<bool> inside)
	{
		List<EdgeKey> edges = new List<EdgeKey>();
		uint column = 0u;
		uint index = 0u;
		Triangle face = new Triangle();
		EdgeKey edge = new EdgeKey();
		double result = 0.0;
		double angle = 0.0;
		double area = 0.0;
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		uint edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
		for (uint position = cells.begin(); position != cells.end(); position++)
		{
			uint cell = cells.getAt(position);
			column = Grid.data_col(cell);
			for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex++)
			{
				uint neighbor = neighbors.functorMethod(faceIndex, cell);
				// Faces shared by two cells of the set are internal and skipped; hull faces pass,
				// since uint.MaxValue is not in the set.
				if (ArrayAlgorithms.ContainsSortedValue(cells.begin(), cells.end(), cells, neighbor))
				{
					continue;
				}
				face = new Triangle();
				TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
				for (uint edgeIndex = 0u; edgeIndex < edgeCount; edgeIndex++)
				{
					edge = new EdgeKey();
					face.SetNeighbors(edgeIndex, edge);
					edges.Add(edge);
				}
			}
		}
		if (edges.Count == 0)
		{
			return 0.0;
		}
		SortUniqueEdges(edges);
		index = 0u;
		while (index < edges.Count)
		{
			edge = edges[(int)index];
			// The current state is subtracted and the state with cells excluded is added. The two
			// weights sum to 1 up to rounding; for example, area 2 and angle 0.5 give 2 × (0.2 +
			// 0.4) = 1.2.
			ComputeEdgeWeights(edge, inside, new dense1D_uint(), ref angle, ref area);
			result -= area * (0.19999999999999996 + 0.8 * angle);
			ComputeEdgeWeights(edge, inside, cells, ref angle, ref area);
			result += area * (0.19999999999999996 + 0.8 * angle);
			index++;
		}
		return result;
	}

	/// <summary>
	/// Finds the faces around edge that separate inside from outside cells, with cells from
	/// excluded handled as below. It returns their summed unmarked metric in area, and in angle
	/// their normalized angle in [0, 1].
	/// </summary>
	public void ComputeEdgeWeights(EdgeKey edge, List<bool> inside, dense1D_uint excluded, ref double angle, ref double area)
	{
		uint column = 0u;
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		double inversePi = 1.0 / Math.PI;
		dense1D_uint insideCells = new dense1D_uint();
		dense1D_uint outsideCells = new dense1D_uint();
		uint split = 0u;
		List<Triangle> faces = new List<Triangle>();
		Triangle face = new Triangle();
		double[] firstVector = new double[3];
		double[] secondVector = new double[3];
		angle = (area = 0.0);
		SplitFaceRing(edge, inside, insideCells, outsideCells);
		// Cells before split move to the outside list, and the rotate and resize keep only the
		// rest, still sorted, as inside.
		split = MeshUtils.IntersectSortedRuns(insideCells.begin(), insideCells.end(), insideCells, excluded.begin(), excluded.end(), excluded);
		ArrayAlgorithms.AppendRangeToDense1D(insideCells.begin(), split, insideCells, outsideCells.begin(), outsideCells);
		ArrayAlgorithms.RotateBlocks(insideCells.begin(), split, insideCells.end(), insideCells);
		insideCells.resize(insideCells.end() - split);
		// When either side is empty there is no interface at this edge, so angle and area stay 0.
		if (insideCells.empty() || outsideCells.empty())
		{
			return;
		}
		ArrayAlgorithms.SortUintRange(outsideCells.begin(), outsideCells.end(), outsideCells);
		outsideCells.resize(ArrayAlgorithms.RemoveAdjacentDuplicates(outsideCells.begin(), outsideCells.end(), outsideCells) - outsideCells.begin());
		for (uint position = insideCells.begin(); position != insideCells.end(); position++)
		{
			uint cell = insideCells.getAt(position);
			column = Grid.data_col(cell);
			for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex++)
			{
				uint neighbor = neighbors.functorMethod(faceIndex, cell);
				if (!ArrayAlgorithms.ContainsSortedValue(insideCells.begin(), insideCells.end(), insideCells, neighbor) && ArrayAlgorithms.ContainsSortedValue(outsideCells.begin(), outsideCells.end(), outsideCells, neighbor))
				{
					face = new Triangle();
					TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
					faces.Add(face);
					if (!Model.IsFacetMarked(face))
					{
						// Marked faces count toward the angle but add no area.
						area += face.ComputeEdgeMetric((dense2D)points);
					}
				}
			}
		}
		if (faces.Count == 2)
		{
			faces[0].ComputeEdgeVectors((dense2D)points, ref firstVector);
			faces[1].ComputeEdgeVectors((dense2D)points, ref secondVector);
			double cosine = VectorKernels.DotAll(firstVector, secondVector);
			// Rounding can push the dot product just past ±1, where Math.Acos returns NaN.
			if (cosine > 1.0)
			{
				cosine = 1.0;
			}
			if (cosine < -1.0)
			{
				cosine = -1.0;
			}
			// For example, a dot product of 0 gives acos = π/2, so angle = 0.5.
			angle = Math.Acos(cosine) * inversePi;
		}
		else
		{
			// Any count other than two faces is scored as the largest angle.
			angle = 1.0;
		}
	}

	public bool RetireFace(uint cell, List<bool> inside)
	{
		uint column = Grid.data_col(cell);
		Triangle face = new Triangle();
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		// This guard lets each cell lower the use counts only once.
		if (!inside[(int)cell])
		{
			return false;
		}
		for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex++)
		{
			face = new Triangle();
			TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
			if (faceUseCount.ContainsKey(face))
			{
				faceUseCount.TryGetValue(face, out var value);
				uint count = value;
				faceUseCount[face] = count - 1;
			}
		}
		inside[(int)cell] = false;
		return true;
	}

	/// <summary>
	/// Counts only the cells that were still inside.
	/// </summary>
	public uint RetireFaces(dense1D_uint cells, List<bool> inside)
	{
		uint removed = 0u;
		for (uint position = cells.begin(); position != cells.end(); position++)
		{
			uint cell = cells.getAt(position);
			if (RetireFace(cell, inside))
			{
				removed++;
			}
		}
		return removed;
	}

	/// <summary>
	/// Moves the collected faces into the active marks and empties Patch for the next extraction.
	/// </summary>
	public void ApplyPatch()
	{
		Model.GetActiveMarks().AddFrom(Patch);
		Patch.ResetState();
	}

	/// <summary>
	/// Splits the cells that Model lists around edge into those still inside (compacted in place)
	/// and those retired (outsideCells). Both lists end up sorted.
	/// </summary>
	public void SplitFaceRing(EdgeKey edge, List<bool> inside, dense1D_uint insideCells, dense1D_uint outsideCells)
	{
		uint read = 0u;
		uint write = 0u;
		bool flag = false;
		outsideCells.clear();
		Model.CollectEdgeCavityList(edge, insideCells, ref flag, uint.MaxValue);
		// A write cursor trails the read cursor, so kept cells stay in place at the front.
		read = (write = insideCells.begin());
		while (read != insideCells.end())
		{
			uint cell = insideCells.getAt(read);
			switch (inside[(int)cell])
			{
			case true:
			{
				uint kept = cell;
				insideCells.insert(write, kept);
				write++;
				break;
			}
			case false:
			{
				uint outside = cell;
				outsideCells.push_back(outside);
				break;
			}
			}
			read++;
		}
		// Trims the inside list to the kept cells.
		insideCells.resize(write - insideCells.begin());
		// Sorted so that ContainsSortedValue can search both lists.
		ArrayAlgorithms.SortUintRange(insideCells.begin(), insideCells.end(), insideCells);
		ArrayAlgorithms.SortUintRange(outsideCells.begin(), outsideCells.end(), outsideCells);
	}

	/// <summary>
	/// Lists the unmarked faces between retired cells and cells still inside; faces on the mesh
	/// hull are excluded.
	/// </summary>
	public void CollectBoundaryCells(List<bool> inside, List<Triangle> faces)
	{
		uint cellCount = Grid.cols();
		uint column = 0u;
		Triangle face = new Triangle();
		uint neighbor = 0u;
		uint faceCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		faces.Clear();
		for (uint cell = 0u; cell < cellCount; cell++)
		{
			if (inside[(int)cell])
			{
				continue;
			}
			column = Grid.data_col(cell);
			for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex++)
			{
				neighbor = neighbors.functorMethod(faceIndex, cell);
				if (neighbor != uint.MaxValue && inside[(int)neighbor])
				{
					face = new Triangle();
					TetraNodeSet.CollectFaceNodesAcc(faceIndex, column, Grid, 0u, face.GetIndices());
					if (!Model.IsFacetMarked(face))
					{
						faces.Add(face);
					}
				}
			}
		}
	}

	/// <summary>
	/// Edges of the interface faces, minus marked edges, sorted and unique.
	/// </summary>
	public void CollectBoundaryCells(List<bool> inside, List<EdgeKey> edges)
	{
		uint edgeIndex = 0u;
		List<Triangle> faces = new List<Triangle>();
		Triangle face = new Triangle();
		EdgeKey edge = new EdgeKey();
		uint edgeCount = Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
		edges.Clear();
		CollectBoundaryCells(inside, faces);
		foreach (Triangle item in faces)
		{
			face = new Triangle();
			face = item;
			for (edgeIndex = 0u; edgeIndex < edgeCount; edgeIndex++)
			{
				edge = new EdgeKey();
				face.SetNeighbors(edgeIndex, edge);
				if (!Model.IsEdgeMarked(edge))
				{
					edges.Add(edge);
				}
			}
		}
		SortUniqueEdges(edges);
	}

	/// <summary>
	/// Orders each edge's two nodes smallest first, then sorts and removes duplicates; for example,
	/// (7,3) and (3,7) both become (3,7) and only one remains.
	/// </summary>
	public void SortUniqueEdges(List<EdgeKey> edges)
	{
		List<Tuple<uint, uint>> pairs = new List<Tuple<uint, uint>>();
		uint count = (uint)edges.Count;
		uint step = 0u;
		uint position = 0u;
		pairs.Capacity = (int)count;
		while (step < count)
		{
			if (edges[(int)position].ValueAt(0u) < edges[(int)position].ValueAt(1u))
			{
				uint first = edges[(int)position].ValueAt(0u);
				uint second = edges[(int)position].ValueAt(1u);
				pairs.Add(new Tuple<uint, uint>(first, second));
			}
			else
			{
				uint first = edges[(int)position].ValueAt(0u);
				uint second = edges[(int)position].ValueAt(1u);
				pairs.Add(new Tuple<uint, uint>(second, first));
			}
			step++;
			position++;
		}
		// Sorting makes duplicates adjacent; RemoveDuplicatePairs returns the new count, which the
		// resize keeps.
		pairs.Sort(new TupleComparer());
		FillHelper.Resize(pairs, (int)ConnectivityBuilder.RemoveDuplicatePairs(0u, (uint)pairs.Count, pairs), new Tuple<uint, uint>(0u, 0u));
		edges.Clear();
		count = (uint)pairs.Count;
		position = 0u;
		step = 0u;
		while (step < count)
		{
			edges.Add(new EdgeKey(Convert.ToUInt32(pairs[(int)position].Item1), Convert.ToUInt32(pairs[(int)position].Item2)));
			step++;
			position++;
		}
	}

	/// <summary>
	/// Node, edge and face counts of a tetrahedron. NBR_NODES and NBR_FACES share the value 4.
	/// </summary>
	public enum TetrahedronKind
	{
		NBR_NODES = 4,
		NBR_EDGES = 6,
		NBR_FACES = 4
	}
}

/*
 * Keeps triangular faces of a tetrahedral mesh beside the node and edge state held by MeshBase.
 * New faces go into a primary hash set. A face already there may also enter a secondary set when
 * the caller's flag is set and it compares as -1 against the primary comparer's LastItem.
 * AddTetrahedra resets all state, sizes the hashers, loads nodes and elements through the base
 * class and only then adds faces. Each new insert bumps the owning comparer's Count, and when
 * NeedsRehash reports true the set is emptied and refilled so its items are placed again under the
 * comparer's current state.
 */
using System;

namespace devDept.Meshing {
	using System.Collections.Generic;
internal class FaceCollector : MeshBase {

	private TetraNodeSet nodes;
	private Triangle.TriangleHashComparer primaryComparer = new Triangle.TriangleHashComparer(8);
	private HashSet<Triangle> primaryFaces = new HashSet<Triangle>();
	private Triangle.TriangleHashComparer secondaryComparer = new Triangle.TriangleHashComparer(8);
	private HashSet<Triangle> secondaryFaces = new HashSet<Triangle>();
	/// <summary>
	/// The field initializers build sets with the default comparer; these replace them so both sets
	/// hash and compare through their TriangleHashComparer.
	/// </summary>
	public FaceCollector(TetraNodeSet nodeSet, bool flag) : base(flag) {
		nodes = nodeSet;
		primaryFaces=new HashSet<Triangle>(primaryComparer);
		secondaryFaces=new HashSet<Triangle>(secondaryComparer);
	}
	public override void LoadFromTetramesh(Tetramesh.data_type data, bool flag = true) {
		AddTetrahedra(data.isolated_nodes, data.connectE, data.connectB, flag);
	}
	public void AddTetrahedra(devDept.Meshing.dense1D_uint isolatedNodes, 
			devDept.Meshing.dense2D_uint elements, 
			devDept.Meshing.dense2D_uint faces, 
			bool flag) {
		// Resetting first keeps faces and base state from an earlier load from mixing with this
		// one.
		ResetState();
		// Edge capacity is the element column count plus one and a half times the face column
		// count, e.g. 100 elements and 40 faces reserve 160.
		edgeHasher.Reserve((int)(elements.cols() + faces.cols() * 1.5));
		primaryComparer.Reserve((int)(faces.cols()));
		// The sets are recreated after the Reserve call, so they start empty with the comparers
		// already sized.
		primaryFaces=new HashSet<Triangle>(primaryComparer);
		secondaryFaces=new HashSet<Triangle>(secondaryComparer);

		// Nodes and elements are loaded before faces, so the edges AddFace registers join the base
		// state already built from the elements.
		LoadFromDenseIndices(isolatedNodes, elements, flag);
		AddFaces(faces, flag);
	}
	public override void ResetState() {
		base.ResetState();
		ClearFaces();
	}
	/// <summary>
	/// Merges the base state from source, then each of its primary and secondary faces; faces
	/// already present are skipped and do not bump the comparer counts.
	/// </summary>
	public void AddFrom(FaceCollector source) {
		MergeState(source);
		foreach (Triangle face in source.primaryFaces) {
			if (primaryFaces.Add(face)) {
				primaryComparer.Count++;
				if (primaryComparer.NeedsRehash()) {
					HashSet<Triangle> copy = new HashSet<Triangle>(primaryFaces);
					primaryFaces.Clear();
					foreach (Triangle item in copy) {
						primaryFaces.Add(item);
					}
				}
			}
		}
		foreach (Triangle face in source.secondaryFaces) {
			if (secondaryFaces.Add(face)) {
				secondaryComparer.Count++;
				if (secondaryComparer.NeedsRehash()) {
					HashSet<Triangle> copy = new HashSet<Triangle>(secondaryFaces);
					secondaryFaces.Clear();
					foreach (Triangle item in copy) {
						secondaryFaces.Add(item);
					}
				}
			}
		}
	}
	public HashSet<Triangle> GetPrimaryFaces() {
		return primaryFaces;
	}
	public uint TotalCount() {
		return (System.Convert.ToUInt32(primaryFaces.Count + secondaryFaces.Count));
	}
	/// <summary>
	/// With validateNodes on, a face counts as present only if every one of its nodes is flagged
	/// and it is in the primary set; the secondary set is never consulted.
	/// </summary>
	public bool ContainsFace(Triangle face) {
		if (validateNodes) {
			for (uint count = face.CountBoundaries(), k = 0U; k < count; k++) {
				if (!IsNodeFlagged(face.GetNodeAt(k))) {
					return false;
				}
			}
		}
		return primaryFaces.Contains(face);
	}
	public bool AddFace(Triangle face, bool flag) {
		// The result is whether the combined size of both sets grew, so a face taken by neither
		// set returns false.
		uint before = TotalCount();
		System.Tuple<Triangle, bool> result;
		// With validateNodes on, every boundary edge of the face is added to the edge state, even
		// when the face is then rejected below.
		if (validateNodes) {
			for (uint count = Triangle.GetBoundaryCountUShort(), k = 0U; k < count; k++) {
				AddEdge(face.GetNeighbors(k), false);
			}
		}
		// A face with repeated nodes is never stored in either set.
		if (!face.HasDistinctNodes ()) {
			return false;
		}
		result = new System.Tuple<Triangle, bool>(face, primaryFaces.Add(face));
		if (result.Item2) {
			primaryComparer.Count++;
			if (primaryComparer.NeedsRehash()) {
				HashSet<Triangle> copy = new HashSet<Triangle> (primaryFaces);
				primaryFaces.Clear();
				foreach (Triangle item in copy) {
					primaryFaces.Add(item);
				}
			}
		}
		// A secondary insert also makes the method return true, since TotalCount covers both sets.
		if (flag && !result.Item2 && (Triangle.TriangleCompare.Compare(primaryComparer.LastItem, face) == -1) && secondaryFaces.Add (face)) {
			secondaryComparer.Count++;
			if (secondaryComparer.NeedsRehash()) {
				HashSet<Triangle> copy = new HashSet<Triangle> (secondaryFaces);
				secondaryFaces.Clear();
				foreach (Triangle item in copy) {
					secondaryFaces.Add(item);
				}
			}
		}
		return (TotalCount() > before);
	}
	public uint AddFaces(devDept.Meshing.dense2D_uint faces, bool flag) {
		uint before = TotalCount();
		// Each column of faces holds one triangle, and position walks the column starts by the
		// leading dimension from data(). The return is how many faces entered either set: 5
		// columns with 2 duplicates not taken into the secondary set give 3.
		uint count = faces.cols();
		uint stride = faces.ld();
		uint position = faces.data(), k;
		for (k = 0U; k < count; k++) {
			AddFace(new Triangle(position, faces), flag);
			position += stride;
		}
		return (TotalCount() - before);
	}
	/// <summary>
	/// Removes the face from both sets; the comparer Counts are left unchanged.
	/// </summary>
	public void RemoveFace(Triangle face) {
		primaryFaces.Remove(face);
		secondaryFaces.Remove(face);
	}
	public void ClearFaces() {
		primaryFaces.Clear();
		secondaryFaces.Clear();
	}
	/// <summary>
	/// Both AddElements overloads return how many items were newly added; this one adds edges to
	/// the base state.
	/// </summary>
	public uint AddElements(System.Collections.Generic.List<EdgeKey> edges, bool flag) {
		uint added = 0U;
		for(int n = 0; n != edges.Count; n++) {
			if (AddEdge(edges[n], flag)) {
				added++;
			}
		}
		return added;
	}
	public uint AddElements(System.Collections.Generic.List<Triangle> faces, bool flag) {
		uint added = 0U;
		for(int n = 0; n != faces.Count; n++) {
			if (AddFace (faces[n], flag)) {
				added++;
			}
		}
		return added;
	}
	/// <summary>
	/// Item1 tells whether an equal face is in the primary set. Item2 stays 0 unless the face was
	/// found and FindAdjacentInSet returns null for the secondary set, in which case it holds the
	/// comparison of the face with the stored instance.
	/// </summary>
	public System.Tuple<bool, int> FindFace(Triangle face) {
		Triangle found;
		primaryFaces.TryGetValue(face, out found);
		System.Tuple<bool, int> result = new System.Tuple<bool, int>(false, 0);

		result = new System.Tuple<bool, int>(found != null, result.Item2);
		if (result.Item1 && (face.FindAdjacentInSet(secondaryFaces) == null)) {
			result = new System.Tuple<bool, int>(result.Item1, Triangle.TriangleCompare.Compare(face, found));
		}
		return result;
	}
	/// <summary>
	/// Both saved counts cover only the primary set.
	/// </summary>
	public override void SaveInputCounts(Tetramesh.data_type data) {
		base.SaveInputCounts(data);
		data.hard_faces_in = System.Convert.ToUInt32(primaryFaces.Count);
	}
	public override void SaveOutputCounts(Tetramesh.data_type data) {
		base.SaveOutputCounts(data);
		data.hard_faces_out = System.Convert.ToUInt32(primaryFaces.Count);
	}
	public HashSet<Triangle> PrimaryFaceSet() {
		return primaryFaces;
	}
	public HashSet<Triangle> SecondaryFaceSet() {
		return secondaryFaces;
	}
	/// <summary>
	/// Routes the base class's matrix loading to faces, so each column is read as a triangle and
	/// the return is the number of faces added.
	/// </summary>
	public override uint AddEdgesFromMatrix(devDept.Meshing.dense2D_uint faces, bool flag = true) {
		return AddFaces(faces, flag);
	}
}
}

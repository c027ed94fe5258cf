/*
 * Two mesh operations on tetrahedral meshes. RefineMesh validates its inputs, then for each marked
 * boundary surface node appends a copy of the node and, separately for each requested side,
 * repoints to the copy the elements around the node that a depth-first walk reaches without
 * crossing a boundary face. The walk works on the unchanged connectM while the edits go into a
 * shared copy, which is written back only if every side succeeds. convert_mixed validates the
 * requested node counts, maps edge nodes already given in connectE and connectBT, and grows
 * connectT4 and pos. It then places new edge nodes evenly along each edge and writes them into
 * every element column.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace devDept.Meshing
{
    public static class GlobalMembers
	{
		internal static int RefineMesh(dense2D pos, dense2D_uint connectM, dense2D_uint neighbors, dense1D_uint nodeElements, dense2D_uint connectB, dense1D_uint nodeSelection, bool positiveSide, bool negativeSide, ElementFlags elementType)
		{
		    // Returns 0 when there is nothing to do and a distinct negative code for each kind of
		    // invalid input: -1 for positions that are not 3D, -2 for bad element connectivity, -3
		    // for bad neighbors, -4 for bad node-to-element indices and -5 for bad boundary faces.
		    uint elementCount = connectM.cols();
		    uint nodeCount = pos.cols();
		    if (connectM.empty() || connectB.empty())
			{
				return 0;
			}
			if (!positiveSide && !negativeSide)
			{
				return 0;
			}
			if (pos.rows() != 3u)
			{
				return -1;
			}
			if (!MeshChecks.CheckConnectivity(connectM, elementType, nodeCount))
			{
				return -2;
			}
			if (connectM.cols() != neighbors.cols())
			{
				return -3;
			}
			if (!MeshChecks.AreIndicesInRange(neighbors, elementCount))
			{
				return -3;
			}
			if (!MeshChecks.AreIndicesInRange(connectM, nodeElements.size()))
			{
				return -4;
			}
			// The boundary faces go into a hash set so the cavity walk can test cheaply whether a
			// shared face lies on the surface and must not be crossed.
			HashSet<Triangle> faces = new HashSet<Triangle>(new Triangle.TriangleHashComparer(8));
			if (!MeshChecks.CheckConnectivity(connectB, ElementFlags.CM2_FACET3, nodeCount))
			{
				return -5;
			}
			GeometryUtil.CopyColumnsToSet(connectB, 0u, faces, new Triangle());
			return RefineMeshSides(pos, connectM, neighbors, nodeElements, connectB, faces, nodeSelection, positiveSide, negativeSide);
		}

		/// <summary>
		/// Succeeds only if every requested side succeeds; on any failure pos is shrunk back and
		/// connectM is left untouched.
		/// </summary>
		private static int RefineMeshSides(dense2D pos, dense2D_uint connectM, dense2D_uint neighbors, dense1D_uint nodeElements, dense2D_uint connectB, HashSet<Triangle> faces, dense1D_uint nodeSelection, bool positiveSide, bool negativeSide)
		{
			uint elementCount = connectM.cols();
			HashSet<uint> surfaceNodes;
			int result;
			uint capacity;
			dense2D_uint newConnect;
			uint initialNodeCount;
			ConnectivityState state;
			uint faceCount = connectB.cols();
			initialNodeCount = pos.cols();
			// Capacity is reserved up front so DuplicateNode can append columns. For example, 100
			// nodes and 20 surface nodes left after filtering, with both sides set, gives 100 + 20
			// + 20 = 140 columns.
			capacity = initialNodeCount;
			surfaceNodes = new HashSet<uint>();
			state = new ConnectivityState();
			newConnect = new dense2D_uint();
			result = 0;
			if (elementCount == 0u || faceCount == 0u)
			{
				return 0;
			}
			if (!positiveSide && !negativeSide)
			{
				return 0;
			}
			GeometryUtil.CollectColumnIndexSet(connectB, surfaceNodes, new Triangle());
			ConnectivityBuilder.RemoveIndicesFromSet(nodeSelection, surfaceNodes);
			if (positiveSide)
			{
				capacity += System.Convert.ToUInt32(surfaceNodes.Count);
			}
			if (negativeSide)
			{
				capacity += System.Convert.ToUInt32(surfaceNodes.Count);
			}
			if (!pos.reserve(3u, capacity, 1u))
			{
				return -199;
			}
			// Edits go into newConnect while connectM stays unchanged, so the negative side's
			// cavity search still sees the original node indices.
			if (!newConnect.copy(connectM))
			{
				return -199;
			}
			if (positiveSide)
			{
				result = RefineSide(pos, connectM, neighbors, nodeElements, connectB, faces, 1, surfaceNodes, newConnect, state);
			}
			// The negative side runs only if the positive side succeeded. Both sides share
			// newConnect, and each side works on its own copy of the surfaceNodes set.
			if (result == 0 & negativeSide)
			{
				result = RefineSide(pos, connectM, neighbors, nodeElements, connectB, faces, -1, surfaceNodes, newConnect, state);
			}
			// Any negative code from RefineSide is reported to the caller as -4.
			if (result < 0)
			{
				result = -4;
			}
			if (result < 0)
			{
				pos.resize(3u, initialNodeCount);
			}
			else
			{
				connectM.CopyFrom(newConnect);
			}
			// Returns the number of nodes appended to pos, or the error code after a failed side,
			// once pos was resized back to its starting column count.
			return result < 0 ? result : (int)(pos.cols() - initialNodeCount);
		}

		/// <summary>
		/// Orientation is 1 or -1. For -1 each face's first and last nodes are swapped, so the face
		/// is matched against the element on its other side.
		/// </summary>
		private static int RefineSide(dense2D pos, dense2D_uint connectM, dense2D_uint neighbors, dense1D_uint nodeElements, dense2D_uint connectB, HashSet<Triangle> faces, int orientation, HashSet<uint> surfaceNodes, dense2D_uint newConnect, ConnectivityState state)
		{
			uint node;
			int result;
			dense1D_uint cavity;
			Triangle face;
			uint faceIndex;
			uint vertex;
			uint element;
			dense1D_uint buffer;
			HashSet<uint> remaining;
			uint vertexCount;
			uint elementCount = connectM.cols();
			uint faceCount = connectB.cols();
			cavity = new dense1D_uint();
			buffer = new dense1D_uint();
			// This copies the caller's set. Removing a node here means no later face on this
			// side will duplicate it again.
			remaining = new HashSet<uint>(surfaceNodes);
			uint column;
			HashSet<uint> visited = new HashSet<uint>();
			vertexCount = 0u;
			face = new Triangle();
			vertexCount = System.Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
			bool flag = false;
			result = 0;
			// Both loops stop at the first error, and each node is handled only once per side
			// because it is removed from remaining before work starts.
			for (faceIndex = 0u; faceIndex < faceCount && result == 0; faceIndex++)
			{
				face = new Triangle(connectB.data_col(faceIndex), connectB);
				if (orientation == -1)
				{
					face.SwapFirstAndLast();
				}
				for (vertex = 0u; vertex < vertexCount && result == 0; vertex++)
				{
					node = face.GetNodeAt(vertex);
					if (remaining.Contains(node))
					{
						remaining.Remove(node);
						// nodeElements gives one element that holds the node. If that index is out
						// of range, or the node is not found in the element's column (returned as
						// 9999u), the side fails with -1.
						element = nodeElements[node];
						if (element >= elementCount)
						{
							result = -1;
						}
						else
						{
							column = connectM.data_col(element);
							if (TetraNodeSet.IndexOfValueIn2D(node, column, connectM) == 9999u)
							{
								result = -1;
							}
							else
							{
								cavity.clear();
								// Collects the elements around the node into cavity. CollectCavity
								// then cuts that list down to the elements reachable on this side
								// of the surface.
								CavityOps.CollectVertexElements(node, element, connectM, neighbors, cavity, ref flag, buffer, state);
								CollectCavity(connectM, neighbors, faces, face, node, cavity, buffer, visited);
								DuplicateNode(pos, newConnect, cavity, node);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses cavity both as input and output. First it picks as the start the first listed
		/// element that has a face matching face (Compare returns 1). Then it clears cavity and
		/// refills it by depth-first search. If no element matches, cavity ends up empty and
		/// DuplicateNode changes nothing.
		/// </summary>
		private static void CollectCavity(dense2D_uint connectM, dense2D_uint neighbors, HashSet<Triangle> faces, Triangle face, uint node, dense1D_uint cavity, dense1D_uint stack, HashSet<uint> visited)
		{
			uint none;
			uint column = 0u;
			Triangle elementFace;
			uint start;
			uint element;
			uint side;
			uint k;
			uint f;
			uint faceCount;
			uint neighbor;
			uint neighborColumn = 0u;
			faceCount = 0u;
			faceCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
			elementFace = new Triangle();
			none = uint.MaxValue;
			start = none;
			for (k = cavity.begin(); k != cavity.end() && start == none; k++)
			{
				element = cavity.getAt(k);
				column = connectM.data_col(element);
				TetraNodeSet.ContainsValueIn(node, column, connectM);
				for (f = 0u; f < faceCount && start == none; f++)
				{
					ArrayFactory2.FillArray(elementFace.GetIndices(), none);
					TetraNodeSet.CollectFaceNodesFrom1D(f, column, (dense1D_uint)connectM, 0u, elementFace.GetIndices());
					if (Triangle.TriangleCompare.Compare(elementFace, face) == 1)
					{
						start = element;
					}
				}
			}
			cavity.clear();
			if (start == none)
			{
				return;
			}
			stack.clear();
			stack.push_back(start);
			visited.Clear();
			// uint.MaxValue is marked visited up front, so a neighbor entry holding that value is
			// never pushed.
			visited.Add(none);
			visited.Add(start);
			while (!stack.empty())
			{
				element = stack.back();
				stack.pop_back();
				column = connectM.data_col(element);
				TetraNodeSet.ContainsValueIn(node, column, connectM);
				cavity.push_back(element);
				for (side = 0u; side < faceCount; side++)
				{
					neighbor = neighbors.functorMethod(side, element);
					if (visited.Add(neighbor))
					{
						neighborColumn = connectM.data_col(neighbor);
						// A neighbor is followed only if it also contains the node and the face
						// shared with it, taken from the current element's column, is not in the
						// boundary set.
						if (TetraNodeSet.ContainsValueIn(node, neighborColumn, connectM))
						{
							ArrayFactory2.FillArray(elementFace.GetIndices(), none);
							TetraNodeSet.CollectFaceNodesFrom1D(side, column, (dense1D_uint)connectM, 0u, elementFace.GetIndices());
							if (!faces.Contains(elementFace))
							{
								stack.push_back(neighbor);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// newNode is the column count before the append, so it is the index of the copied
		/// position. It takes the same coordinates as node, and each cavity element gets newNode
		/// placed at node's offset in its column.
		/// </summary>
		private static void DuplicateNode(dense2D pos, dense2D_uint connect, dense1D_uint cavity, uint node)
		{
			double[] position = ArrayFactory.CreateColumnVector(pos.data_col(node), (dense1D)pos, 3u);
			uint newNode = pos.cols();
			uint column = 0u;
			uint localIndex = 0u;
			HouseholderOps.AppendColumn(position, pos);
			for (uint k = cavity.begin(); k != cavity.end(); k++)
			{
				column = connect.data_col(cavity.getAt(k));
				localIndex = TetraNodeSet.IndexOfValueIn2D(node, column, connect);
				TetraNodeSet.BoundaryCountFor(column);
				connect.insert(column + localIndex, newNode);
			}
		}

        // \brief Converts the linear tetrahedra to higher-order tetrahedra.
        public static int convert_TH4(dense2D pos, dense2D_uint connectT4, uint Ne, uint Nft, uint Nti, dense2D_uint connectBT, dense2D_uint connectE)
		{
			dense2D_uint connectBQ = new dense2D_uint();
			// This is the tetrahedron-only case: quad, hexahedron, wedge and pyramid counts are
			// zero and the quad boundary input is empty.
			return convert_mixed(pos, connectT4, Ne, 0u, Nft, 0u, 0u, 0u, Nti, connectBQ, connectBT, connectE);
		}

		// \brief Converts the linear tetrahedra to higher-order elements, adding the edge nodes.
		public static int convert_mixed(dense2D pos, dense2D_uint connectT4, uint Ne, uint Nfq, uint Nft, uint Nhi, uint Nwi, uint Npi, uint Nti, dense2D_uint connectBQ, dense2D_uint connectBT, dense2D_uint connectE)
		{
			uint nodeCount;
			Dictionary<EdgeKey, uint> edgeNodes;
			uint elementCount = connectT4.cols();
			uint hexaRoot;
			uint dimension = pos.rows();
			nodeCount = pos.cols();
			uint quadRoot;
			Triangle triangle;
			uint nextNode = nodeCount;
			// The counts are rounded to the nearest integer and then checked by cubing or squaring
			// back. For example, Nfq = 4 gives 2, and 2 × 2 = 4 passes. Nfq = 3 gives sqrt 1.73,
			// which rounds to 2, and 4 ≠ 3 returns -8. Nhi = 8 gives a cube root of 2, which
			// passes.
			quadRoot = System.Convert.ToUInt32(System.Math.Sqrt(Nfq));
			hexaRoot = System.Convert.ToUInt32(System.Math.Pow(Nhi, 1d / 3d));
			EdgeKey edge = new EdgeKey();
			triangle = new Triangle();
			TetraNodeSet tetra = new TetraNodeSet();
			edgeNodes = new Dictionary<EdgeKey, uint>(new EdgeKey.EdgeComparer(8));
			Dictionary<Triangle, uint> faceNodes = new Dictionary<Triangle, uint>(new Triangle.TriangleHashComparer(8));
			if (elementCount == 0u)
			{
				return 0;
			}
			if (Ne + Nfq + Nft + Nhi + Nwi + Npi + Nti == 0u)
			{
				return 0;
			}
			if (pos.rows() != 3u)
			{
				return -1;
			}
			if (!MeshChecks.CheckConnectivity(connectT4, ElementFlags.CM2_TETRA4, nodeCount))
			{
				return -5;
			}
			if (Nft != 0u && Nft != 1u && Nft != 3u)
			{
				return -7;
			}
			if (quadRoot * quadRoot != Nfq)
			{
				return -8;
			}
			if (hexaRoot * hexaRoot * hexaRoot != Nhi)
			{
				return -9;
			}
			if (Nwi != 0u && Nwi != 1u)
			{
				return -10;
			}
			if (Nti != 0u && Nti != 1u && Nti != 4u)
			{
				return -12;
			}
			if (!connectBQ.empty())
			{
				if (connectBQ.rows() != 4u + 4u * Ne + Nfq)
				{
					return -7;
				}
				if (!MeshChecks.AreIndicesInRange(connectBQ, nodeCount))
				{
					return -7;
				}
			}
			if (!connectBT.empty())
			{
				// A boundary triangle column holds 3 vertices, Ne nodes on each of its 3 edges,
				// and Nft face nodes.
				if (connectBT.rows() != 3u + 3u * Ne + Nft)
				{
					return -8;
				}
				if (!MeshChecks.AreIndicesInRange(connectBT, nodeCount))
				{
					return -8;
				}
			}
			if (!connectE.empty())
			{
				if (connectE.rows() != 2u + Ne)
				{
					return -9;
				}
				if (!MeshChecks.AreIndicesInRange(connectE, nodeCount))
				{
					return -9;
				}
			}
			MeshBuilder.MapElementNodes(connectE, Ne, edgeNodes, edge);
			MeshBuilder.MapElementNodes(connectBT, Ne, edgeNodes, triangle);
			MapFaces(connectBT, Ne, faceNodes, triangle);
			if (Ne > 0u)
			{
				MeshBuilder.AssignFaceIndices(connectT4, Ne, ref nextNode, edgeNodes, tetra);
			}
			// Rows grow to 4 + 6·Ne + 4·Nft + Nti; for example Ne = 1 with no face or interior
			// nodes gives 10 rows. If either resize fails, both arrays are restored to their
			// original sizes and -199 is returned.
			if (!connectT4.resize(4u + 6u * Ne + 4u * Nft + Nti, elementCount) || !pos.resize(dimension, nextNode + Nti * elementCount, 0.0))
			{
				connectT4.resize(4u, elementCount);
				pos.resize(dimension, nodeCount);
				return -199;
			}
			InterpolateEdgeNodes(pos, Ne, nodeCount, edgeNodes);
			AssignEdgeNodes(edgeNodes, Ne, connectT4);
			return 0;
		}

		/// <summary>
		/// Each element column lays out its 4 vertices first, then Ne nodes for each edge in edge
		/// order. For example, with Ne = 2, edge 1 fills offsets 6 and 7.
		/// </summary>
		private static void AssignEdgeNodes(Dictionary<EdgeKey, uint> edgeNodes, uint Ne, dense2D_uint connect)
		{
			uint e;
			uint k;
			EdgeKey edge;
			uint column;
			uint elementCount = connect.cols();
			edge = new EdgeKey();
			uint edgeCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_EDGES);
			uint vertexCount = System.Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
			for (k = 0u; k < elementCount; k++)
			{
				column = connect.data_col(k);
				for (e = 0u; e < edgeCount; e++)
				{
					TetraNodeSet.CopyEdgeNodesFrom2D(e, column, connect, 0u, edge.GetIndices());
					AssignEdgeNodeRange(edge, edgeNodes, Ne, column + vertexCount + e * Ne, connect);
				}
			}
		}

		private static void AssignEdgeNodeRange(EdgeKey edge, Dictionary<EdgeKey, uint> edgeNodes, uint count, uint position, dense2D_uint connect)
		{
			uint firstNode = 0u;
			// An edge missing from the map leaves firstNode at 0.
			edgeNodes.TryGetValue(edge, out firstNode);
			ArrayAlgorithms.FillDense2DRange(position, position + count, connect, firstNode);
			// Reversal applies only when there is more than one node and Compare returns -1 for
			// the comparer's LastKey against this edge; a single node has no order to flip.
			if (count > 1u && EdgeKey.NodeCompareHelper.Compare(((EdgeKey.EdgeComparer)edgeNodes.Comparer).LastKey, edge) == -1)
			{
				ArrayAlgorithms.ReverseRangeChecked(position, position + count, connect);
			}
		}

		/// <summary>
		/// Only map entries whose first node index is at or above firstNewNode are positioned, so
		/// nodes taken from connectE or connectBT keep their coordinates. Each such edge owns Ne
		/// consecutive node indices starting at its mapped value.
		/// </summary>
		private static void InterpolateEdgeNodes(dense2D pos, uint Ne, uint firstNewNode, Dictionary<EdgeKey, uint> edgeNodes)
		{
			dense2D.segment_type segment;
			uint node;
			uint k;
			EdgeKey edge;
			dense1D direction;
			uint start;
			// For example, with Ne = 2 the step is 1/3, so the two nodes sit at start + d/3 and
			// start + 2d/3, where d = end − start.
			double step = 1d / (Ne + 1u);
			uint dimension = pos.rows();
			edge = new EdgeKey();
			direction = new dense1D(dimension);
			segment = new dense2D.segment_type();
			node = 0u;
			if (Ne == 0u)
			{
				return;
			}
			uint end;
			foreach (System.Collections.Generic.KeyValuePair<EdgeKey, uint> entry in edgeNodes)
			{
				edge = entry.Key;
				node = entry.Value;
				if (node >= firstNewNode)
				{
					start = edge.ValueAt(0u);
					end = edge.ValueAt(1u);
					VectorKernels.DifferenceRange(pos.seg(end), pos.seg(start), direction);
					segment = pos.seg(node);
					k = 0u;
					while (k < Ne)
					{
						VectorKernels.CopyRange(pos.seg(start), segment);
						VectorKernels.ScaleRangeAdd((k + 1u) * step, direction.begin(), direction, segment.begin(), segment);
						k++;
						node++;
						segment.plusPlus();
					}
				}
			}
		}

		/// <summary>
		/// Keys each triangle by its first three entries. Its face node is read at offset 3 + 3·Ne
		/// in the column when that offset lies inside the array, and a fixed constant is stored
		/// otherwise.
		/// </summary>
		private static void MapFaces(dense2D_uint connect, uint Ne, Dictionary<Triangle, uint> faceNodes, Triangle triangle)
		{
			uint k;
			uint column;
			uint vertexCount;
			uint stride;
			uint faceNode;
			uint faceCount = connect.cols();
			vertexCount = System.Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
			stride = System.Convert.ToUInt32(Triangle.ElementCounts.NBR_BOUNDARIES);
			for (k = 0u; k < faceCount; k++)
			{
				column = connect.data_col(k);
				triangle = new Triangle();
				VectorKernels.copy_n(column, connect, 0u, triangle.GetIndices(), vertexCount);
				if (column + vertexCount + stride * Ne < connect.size())
				{
					faceNode = connect.getAt(column + vertexCount + stride * Ne);
				}
				else
				{
					faceNode = 3452816845u;
				}
				uint value = faceNode;
				faceNodes[triangle] = value;
			}
		}
	}
}

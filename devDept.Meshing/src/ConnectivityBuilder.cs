/*
 * Builds and checks element connectivity for meshes, reads triangle meshes from text or binary
 * files, and computes per-element measures. Both readers append three coordinate columns per
 * triangle and give the topology one column per three coordinate columns. When a positive edge
 * score has been seen, they pass a tolerance derived from the smallest one to ProcessSampledMesh,
 * which runs the merge and filter steps. ReadMeshFile tries the text reader first and falls back
 * to the binary one. The heap helpers keep a max-heap on Item1 inside a sub-range of a list, and
 * SiftDownHeapEntry finishes through SiftUpHeapEntry. Errors are negative codes; -199 marks a
 * failed resize or append and stops the fallback.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Meshing;
using static System.Math;

internal static partial class ConnectivityBuilder
{
	/// <summary>
	/// Looked up once in the static initializer and handed out unchanged by GetResourceKey.
	/// </summary>
	public static readonly string ResourceKey = ResourceStrings.Lookup(1472305639);

	public static int Counter = 0;

	public static string GetResourceKey()
	{
		return ResourceKey;
	}

	/// <summary>
	/// Averages the values of the boundary entries of a set
	/// </summary>
	public static bool ComputeMeanAndTest(ElementSet memRep, TetraNodeSet tri, Complex ave)
	{
		// Sums memRep over the set's nodes until the uint.MaxValue sentinel or NBR_BOUNDARIES
		// entries, then divides by how many were read; e.g. values 1.0 and 3.0 then the sentinel
		// give i = 2 and a mean of 2.0. With no entries q stays 0, which also keeps the division
		// from running.
		uint i, boundarySetCount;
		double q = 0.0;

		boundarySetCount = Convert.ToUInt32(TetraNodeSet.ElementCounts.NBR_BOUNDARIES);
		for (i = 0; i < boundarySetCount; i++)
		{
			uint t = tri.GetNode(i);
			if (t == uint.MaxValue)     // No more entries
				break;

			q += memRep[t];
		}

		// Average the values
		if (i > 0)
			q /= i;

		// ave receives the mean even when it is zero or negative; the return value only reports
		// whether it is positive.
		ave.Set(q);
		return q > 0;
	}

	/// <summary>
	/// Remove elements of listTris from setTris
	/// </summary>
	public static void RemoveListItemsFromSet(List<EdgeKey> listTris, HashSet<EdgeKey> setTris)
	{
		uint s;
		int i;

		i = 0;
		s = (uint)listTris.Count;

		// The do-while runs once per list entry; the size check before it keeps an empty list from
		// reading index 0. Entries absent from the set, or listed twice, are passed over.
		if (s != 0u)
		{
			do
			{
				if (setTris.Contains(listTris[i]))
					setTris.Remove(listTris[i]);
			} while (s != (uint)(++i));
		}
	}
	public static void RemoveIndicesFromSet(dense1D_uint listTris, HashSet<uint> setTris)
	{
		uint s, i;

		i = 0u;
		s = listTris.size();

		// Same walk as RemoveListItemsFromSet, reading the indices through getAt over positions 0
		// to size - 1.
		if (s != 0u)
		{
			do
			{
				uint t = listTris.getAt(i);
				if (setTris.Contains(t))
					setTris.Remove(t);
			} while (s != ++i);
		}
	}

	public static bool EvaluateFromFourIndices(double[] memRep, TetraNodeSet tri, Complex quality, ElementSet elements)
	{
		// Passes the first four nodes of tri, in order, to EvaluateTetraElement.
		return EvaluateTetraElement(memRep, tri.GetNode(0), tri.GetNode(1), tri.GetNode(2), tri.GetNode(3), quality, elements);
	}

	public static bool EvaluateFromThreeIndices(double[] memRep, Triangle tri, Complex quality, ElementSet elements)
	{
		return EvaluateTriangleElement(memRep, tri.GetNodeAt(0), tri.GetNodeAt(1), tri.GetNodeAt(2), quality, elements);
	}

	public static bool EvaluateTriangleElement(double[] memRep, uint p0v, uint p1v, uint p2v, Complex quality, ElementSet elements)
	{
		// Copies the three entries of elements at the given indices into new Complex values and
		// hands them, with memRep and quality, to Complex.Blend, whose result is returned.
		Complex pa__ = new Complex();
		Complex pb__ = new Complex();
		Complex pc__ = new Complex();

		elements.ReadAt(p0v, pa__);
		elements.ReadAt(p1v, pb__);
		elements.ReadAt(p2v, pc__);

		return Complex.Blend(memRep, pa__, pb__, pc__, quality);
	}

	public static bool EvaluateTetraElement(double[] memRep, uint p0v, uint p1v, uint p2v, uint p3v, Complex quality, ElementSet elements)
	{
		// Same as EvaluateTriangleElement with a fourth entry, handed to Complex.Reduce.
		Complex pa__ = new Complex();
		Complex pb__ = new Complex();
		Complex pc__ = new Complex();
		Complex pd__ = new Complex();

		elements.ReadAt(p0v, pa__);
		elements.ReadAt(p1v, pb__);
		elements.ReadAt(p2v, pc__);
		elements.ReadAt(p3v, pd__);

		return Complex.Reduce(memRep, pa__, pb__, pc__, pd__, quality);
	}

	public static void SiftDownHeapEntry(int bottom, int top, int len, System.Tuple<float, uint[]> cur, List<System.Tuple<float, uint[]>> vert)
	{

		{
			// Moves the hole at top down to a leaf, each time pulling up the child with the larger
			// Item1 (the right child wins ties), then places cur by sifting it back up, never
			// above the starting slot ktop. Positions are relative to bottom.
			int ktop, result;
			ktop = top;
			result = top;
			int lastParent = (len - 1) / 2;
			while (result < lastParent)
			{
				result = (2 * result + 2);
				if (vert[bottom + result].Item1 < vert[bottom + (result - 1)].Item1) { result--; }
				vert[bottom + top] = vert[bottom + result];
				top = result;
			}

			// When len is even, lastParent has only a left child at len - 1, which the loop does
			// not visit, so that child is moved up here. E.g. len 6: lastParent is 2 and its lone
			// child is 5.
			if (result == lastParent && (len % 2 == 0))
			{
				vert[bottom + top] = vert[bottom + (len - 1)];
				top = len - 1;
			}
			/* Heapify up again, simple because no need to compare with other children */
			SiftUpHeapEntry(bottom, top, ktop, cur, vert);
		}

	}

	public static void SiftDownFromRoot(int from, int to, System.Tuple<float, uint[]> last, List<System.Tuple<float, uint[]>> vert)
	{
		// Treats [from, to) as the heap and refills the root from last.
		SiftDownHeapEntry(from, 0, to - from, last, vert);
	}

	public static void RemoveHeapTop(int from, int to, List<System.Tuple<float, uint[]>> vert)
	{
		{
			// With fewer than two entries nothing is reordered. Otherwise the range shrinks by one
			// and the entry at the new end is sifted down from the root, overwriting the old top.
			if (2 <= (to - from))
			{
				to--;
				SiftDownFromRoot(from, to, vert[to], vert);
			}
		}

	}

	public static void SiftUpHeapEntry(int bottom, int top, int ktop, System.Tuple<float, uint[]> cur, List<System.Tuple<float, uint[]>> vert)
	{
		{
			// Moves the hole at top upward while the parent's Item1 is smaller than cur's, never
			// above ktop; e.g. top 4 has parent 1, then 0. cur is written once, at the final hole.
			int parent = (top - 1) / 2;
			while ((ktop < top) && (vert[bottom + parent].Item1 < cur.Item1))
			{
				vert[bottom + top] = vert[bottom + parent];
				top = parent;
				parent = (top - 1) / 2;
			}

			vert[bottom + top] = cur;
		}

	}

	public static void ShrinkHeap(int from, int to, List<System.Tuple<float, uint[]>> vert)
	{
		{
			int count;
			// The entry to place is the list's last element, which is the range's last slot only
			// when to equals vert.Count; it is sifted up from relative position count - 1 toward
			// the root. Ranges with fewer than two entries are left unchanged.
			if (2 <= (count = (to - from)))
			{
				System.Tuple<float, uint[]> last = vert[vert.Count - 1];
				SiftUpHeapEntry(from, count -= 1, 0, last, vert);
			}
		}

	}

	public static void AddInterpolatedNoise(double[] xyz, double x0, double x1, ConvergenceTracker iter)
	{
		/* Local variables */
		uint i, ii, nr;
		double f, f0;
		double dfdr;
		double rinv;
		double t;

		// Each element gains x0 + t * NextValue(), where t spreads x1 - x0 over GetMaxValue(); a
		// draw of 0 adds x0 and a draw equal to GetMaxValue() adds x1. E.g. x0 1, x1 3, max 4 and
		// a draw of 2 add 2.0.
		rinv = 1.0 / ConvergenceTracker.GetMaxValue();

		f0 = x0;

		t = (x1 - f0) * rinv;
		nr = 0u;

		// One draw is taken from iter per element, in array order, so the tracker advances by
		// xyz.Length.
		ii = Convert.ToUInt32(xyz.Length);
		for (i = 0; i < ii; ++i)
		{
			dfdr = t;
			f = x0 + dfdr * iter.NextValue();

			xyz[(int)nr] += f;
			++nr;
		}
	}

	public static void WriteIndicesToArray(uint from, uint to, uint[] lEdges, MeshUtils.SelectionState selection)
	{
		{
			uint xEdges;
			// Half-open range: from is included and to is not, so from >= to adds nothing.
			for (xEdges = from; xEdges < to; xEdges++)
			{
				selection.Add(lEdges[xEdges]);
			}
		}

	}

	public static void WriteIndicesFromMesh(uint from, uint to, dense1D_uint lTetraEdges, MeshUtils.UniqueIndexFilter filter)
	{
		{
			uint xTetraEdges;
			for (xTetraEdges = from; xTetraEdges < to; xTetraEdges++)
			{
				filter.Add(lTetraEdges.getAt(xTetraEdges));
			}
		}

	}

	public static void VisitNodeRange(uint from, uint to, List<EdgeKey> lSrcBoundaries, NodeSetVisitor visitor)
	{
		{
			uint xSrcBoundaries;
			for (xSrcBoundaries = from; xSrcBoundaries < to; xSrcBoundaries++)
			{
				// Same half-open walk; indices are cast to int for the list.
				visitor.Visit(lSrcBoundaries[(int)xSrcBoundaries]);
			}
		}

	}

	public static void VisitAllNodes(HashSet<EdgeKey> visited, NodeSetVisitor visitor)
	{
		{
			// The visitor adds each entry to its own set, so repeated keys collapse there.
			HashSet<EdgeKey>.Enumerator it = visited.GetEnumerator();
			while (it.MoveNext())
			{
				EdgeKey tri = it.Current;
				visitor.Visit(tri);
			}
		}

	}

	public static void VisitAllElements(HashSet<Triangle> visited, PlaneSetVisitor visitor)
	{
		{
			// Same walk as VisitAllNodes, over triangles.
			HashSet<Triangle>.Enumerator it = visited.GetEnumerator();
			while (it.MoveNext())
			{
				Triangle tri = it.Current;
				visitor.Visit(tri);
			}
		}

	}

	public static uint PartitionIndices(uint itr, uint end, dense1D_uint temp, CapacityTracker fq)
	{
		{
			// Moves the marked entries of [itr, end) to the front in their order and returns the
			// end of that run. The scan starts at the first unmarked entry, and each later marked
			// entry is passed to insert at j. E.g. marks T F T F T: the first unmarked is at 1,
			// entries 2 and 4 go to 1 and 2, and 3 is returned.
			itr = FindFirstRejected(itr, end, temp, fq);
			uint j = itr;
			if (itr != end)
			{
				++itr;
				for (; itr != end; ++itr)
				{
					uint d = temp.getAt(itr);
					if (fq.IsMarked(d))
					{
						temp.insert(j, temp.getAt(itr));
						++j;
					}
				}
			}
			// If every entry is marked, j equals end.
			return j;

		}
	}

	private static uint FindFirstRejected(uint itr, uint end, dense1D_uint temp, CapacityTracker fq)
	{
		{
			// Returns the position of the first unmarked entry, or end if there is none.
			for (; itr != end; ++itr)
			{
				uint d = temp.getAt(itr);
				if (!fq.IsMarked(d))
				{
					break;
				}
			}
			return itr;

		}
	}

	public static void CopyNodesToList(HashSet<EdgeKey> visited, List<EdgeKey> sequence, TetraNodeSet mem)
	{
		{
			// Appends in the set's enumeration order; mem is not read.
			HashSet<EdgeKey>.Enumerator it = visited.GetEnumerator();
			while (it.MoveNext())
			{
				EdgeKey tri = it.Current;
				sequence.Add(tri);
			}
		}

	}

	public static int FindExtremeNodeIndex(HashSet<EdgeKey> visited)
	{
		{
			int i, iMax, max;
			// Tracks the enumeration position of the smallest key under NodeOrderComparer.IsLess;
			// an earlier entry wins ties, and an empty set returns 0. Each ElementAt call walks
			// the set from its start.
			max = i = 0;
			iMax = visited.Count;
			if (i != iMax)
			{
				while (((++i) != iMax))
				{
					if (EdgeKey.NodeOrderComparer.IsLess(visited.ElementAt(i), visited.ElementAt(max)))
					{
						max = i;
					}
				}

			}
			return max;
		}

	}

	public static double RoundToNearest(double val)
	{
		// Halves round up toward positive infinity: 2.5 gives 3, while -2.5 has floor -3 and
		// passes the test, giving -2.
		double dumbVal = Floor(val);
		if ((val >= dumbVal + 0.5))
		{
			return dumbVal + 1.0;
		}
		return dumbVal;
	}

	public static int FindFirstCommonNode(int from, int to, List<EdgeKey> v, int from2, int to2, List<EdgeKey> v2)
	{
		{
			// Returns the first index in [from, to) of v whose entry also appears in [from2, to2)
			// of v2, or to when none does. ReferenceEquals matches the same object, not equal
			// values.
			for (; from != to; ++from)
			{
				for (int k = from2; k != to2; ++k)
				{
					if ((ReferenceEquals(v2[k], v[from])))
					{
						return from;
					}
				}

			}
			return to;

		}
	}

	public static int BuildConnectivity(dense2D_uint mesh, ElementFlags data, bool sorted, dense2D_uint dense)
	{
		int iResult;
		// sorted selects start index 0, otherwise 1; it is passed to CavityOps.BuildNeighbors
		// along with a per-type constant.
		int startIndex = sorted ? 0 : 1;

		// dense is cleared first, so an empty mesh returns 0 with an empty result.
		dense.clear();
		if (mesh.empty())
			return 0;

		switch (data)
		{
			case ElementFlags.CM2_EDGE2:
				iResult = CavityOps.BuildNeighbors(mesh, dense, startIndex, 1u);
				break;
			case ElementFlags.CM2_FACET3:
				iResult = CavityOps.BuildNeighbors(mesh, dense, startIndex, 2u);
				break;
			case ElementFlags.CM2_TETRA4:
				iResult = CavityOps.BuildNeighbors(mesh, dense, startIndex, 5u);
				break;
			// Any other format, including the mixed ones, gives -2 without calling BuildNeighbors.
			default:
				iResult = -2;
				break;
		}
		return iResult;
	}


	/// <summary>
	/// Checks the dimensions of mesh (2D matrix of indexes) & data against the element format.
	/// 
	/// The dense matrix (if not empty) must have the number of rows required by the format.
	/// Edges, triangles and tetrahedra are then processed.
	/// </summary>
	public static int BuildConnectivityChecked(dense2D_uint mesh, dense2D_uint data, ElementFlags format, dense2D_uint dense)
	{
		uint numElements = mesh.cols();
		int iResult = 0;

		if (numElements == 0u)
			return 0;

		// A mixed format is resolved by node count: 3 rows as FACET3, 4 as TETRA4, 5 as PYRAMID5,
		// 6 as WEDGE6. E.g. 4 rows with SOLID_MIX are checked as tetrahedra.
		if (mesh.rows() == 3u && format == ElementFlags.CM2_FACE_MIX)
			format = ElementFlags.CM2_FACET3;
		if (mesh.rows() == 4u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_TETRA4;
		if (mesh.rows() == 5u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_PYRAMID5;
		if (mesh.rows() == 6u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_WEDGE6;

		// Codes: -1 when the rows don't match the format's node count; -2 when data differs in
		// columns, rows or index range; -4 when a non-empty dense has the wrong row count.
		if (mesh.rows() != ElementShapes.NodeCount(Convert.ToUInt32(format)))
			return -1;

		if (data.cols() != numElements)
			return -2;

		if (data.rows() != ElementShapes.BoundaryCount(Convert.ToUInt32(format)))
			return -2;

		if (!MeshChecks.AreIndicesInRange(data, numElements))
			return -2;

		if (!dense.empty())
		{
			if (dense.rows() != ElementShapes.BoundaryNodeCount(Convert.ToUInt32(format)))
				return -4;
		}

		switch (format)
		{
			case ElementFlags.CM2_EDGE2:
				iResult = CavityOps.CollectBoundary(mesh, data, dense, new EdgeKey());
				break;
			case ElementFlags.CM2_FACET3:
				iResult = CavityOps.CollectBoundary(mesh, data, dense, new Triangle());
				break;
			case ElementFlags.CM2_TETRA4:
				iResult = CavityOps.CollectBoundary(mesh, data, dense, new TetraNodeSet());
				break;
			// Pyramids and wedges pass the checks but reach this branch and give -3.
			default:
				iResult = -3;
				break;
		}
		return iResult;
	}

	public static int ReadMeshFile(string strFileName, devDept.Meshing.dense2D coord, devDept.Meshing.dense2D_uint ktopo)
	{
		int iResult = -1;

		// Both outputs start empty before either reader runs.
		coord.clear();
		ktopo.clear();

		StreamReader buffer = new StreamReader(strFileName);
		if (buffer != null)
		{
			iResult = ConnectivityBuilder.ReadAsciiMesh(buffer, coord, ktopo);
			buffer.Close();
		}

		// A non-negative result, or -199 and below, is final. Any other failure of the text reader
		// retries the file with the binary reader.
		if (iResult >= 0 || iResult <= -199)
			return iResult;

		buffer = new StreamReader(strFileName);
		if (buffer != null)
		{
			iResult = ConnectivityBuilder.ReadBinaryMesh(strFileName, coord, ktopo);
			buffer.Close();
		}

		return iResult;
	}

	public static int ReadAsciiMesh(StreamReader infile, devDept.Meshing.dense2D coord, devDept.Meshing.dense2D_uint ktopo)
	{
		string s;
		string[] stringfield;
		int recognized = 0;

		double smallestInVertex = double.MaxValue;
		double[] v = new double[3];
		double cur;
		uint vcouter;
		Triangle fac = new Triangle(0u, 1u, 2u);
		int iResult = 0;
		// The first line must contain the header marker, compared after ToLower; otherwise the
		// result is -2.
		s = infile.ReadLine();
		if (s == null)
			return -2;

		s = s.ToLower();
		if (!s.Contains(ResourceStrings.Lookup(1472304348)))
			return -2;

		// Each pass reads one triangle block: a line with at least five fields whose third to
		// fifth parse as numbers, a marker line, three vertex lines, then two closing marker
		// lines. Lines containing the first skip marker are passed over.
		while (iResult == 0)
		{
			s = infile.ReadLine();
			if (s == null)
			{
				iResult = -3;
				break;
			}

			s = s.ToLower();
			if (s.Contains(ResourceStrings.Lookup(1472304336)))
				continue;

			// After this marker the next line decides what follows. End of file ends reading with
			// iResult still 0, the only successful exit. A line with the header marker starts
			// another block, and any other line is parsed as a triangle's first line. End of file
			// anywhere else gives -3.
			if (s.Contains(ResourceStrings.Lookup(1472304356)))
			{
				s = infile.ReadLine();
				if (s == null)
					break;

				s = s.ToLower();
				if (s.Contains(ResourceStrings.Lookup(1472304348)))
					continue;
			}

			char[] delimiterChars = { '\r', ' ', '\t' };
			stringfield = s.Split(delimiterChars);
			stringfield = stringfield.Where(LambdaCache.CachedFilterA ?? (LambdaCache.CachedFilterA = new Func<string, bool>(LambdaCache.Instance.IsNonEmptyField))).ToArray();
			if (stringfield.Count() > 0)
			{
				// These values are discarded; parsing only checks the line. A bad number or a line
				// with fewer than five fields is a format error.
				double parsed;
				recognized = (stringfield.Length > 4
					&& double.TryParse(stringfield[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsed)
					&& double.TryParse(stringfield[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsed)
					&& double.TryParse(stringfield[4], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsed)) ? 3 : 0;
			}
			if (recognized != 3)
			{
				iResult = -3;
				break;
			}

			s = infile.ReadLine();
			if (s == null)
			{
				iResult = -3;
				break;
			}

			s = s.ToLower();
			if (!s.Contains(ResourceStrings.Lookup(1472304373)))
			{
				iResult = -3;
				break;
			}

			// Each vertex line needs at least four fields; the second to fourth are parsed with
			// the invariant culture into v, which is appended as a column of coord. A failed
			// append gives -199.
			for (vcouter = 0u; 0 == iResult && vcouter < 3u; vcouter++)
			{
				s = infile.ReadLine();
				if (s == null)
				{
					iResult = -3;
					break;
				}

				s = s.ToLower();
				stringfield = s.Split(delimiterChars);
				stringfield = stringfield.Where(LambdaCache.CachedFilterB ?? (LambdaCache.CachedFilterB = new Func<string, bool>(LambdaCache.Instance.IsNonEmptyField))).ToArray();
				if (stringfield.Count() > 0)
				{
					recognized = (stringfield.Length > 3
						&& double.TryParse(stringfield[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v[0])
						&& double.TryParse(stringfield[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v[1])
						&& double.TryParse(stringfield[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v[2])) ? 3 : 0;
				}

				if (recognized != 3)
				{
					iResult = -3;
					break;
				}

				if (!HouseholderOps.AppendColumn(v, coord))
				{
					iResult = -199;
					break;
				}
			}
			if (iResult != 0)
				break;

			s = infile.ReadLine();
			if (s == null)
			{
				iResult = -3;
				break;
			}

			s = s.ToLower();
			if (!s.Contains(ResourceStrings.Lookup(1472304388)))
			{
				iResult = -3;
				break;
			}

			s = infile.ReadLine();
			if (s == null)
			{
				iResult = -3;
				break;
			}
			s = s.ToLower();
			if (!s.Contains(ResourceStrings.Lookup(1472304410)))
			{
				iResult = -3;
				break;
			}

			// fac starts at columns 0, 1, 2, the first triangle's vertices, and its score is kept
			// when it is the smallest positive one seen. The call below receives 3 and fac's
			// indices after every triangle.
			cur = fac.ComputeEdgeScore(coord);
			if (cur > 0.0 && cur < smallestInVertex)
			{
				smallestInVertex = cur;
			}

			VectorKernels2.AddScalarToUIntArray(3u, fac.GetIndices());
		}

		if (iResult == 0)
		{
			// ktopo gets three rows and one column per three coordinate columns, then the fill
			// call runs over 0 to its size.
			if (!ktopo.resize(3u, coord.cols() / 3u))
				iResult = -199;
			else
				ArrayAlgorithms.FillSequentialRange((devDept.Meshing.dense1D_uint)ktopo, 0u, ktopo.size());
		}
		// The merge tolerance is 5% of the square root of the smallest positive score; e.g. a
		// score of 4.0 gives 0.1. If no positive score was found, no merge step runs.
		if (iResult == 0 && smallestInVertex > 0.0 && smallestInVertex < double.MaxValue)
			iResult = ProcessSampledMesh(Sqrt(smallestInVertex) * 0.05, coord, ktopo);

		// On any failure both outputs are cleared.
		if (iResult < 0)
		{
			coord.clear(); ktopo.clear();
		}

		return iResult;
	}

	public static int ReadBinaryMesh(string file, devDept.Meshing.dense2D coordMesh, devDept.Meshing.dense2D_uint kTopo)
	{
		int iResult = 0;
		double smallestInVertex = double.MaxValue;
		double[] v = new double[3];
		double[] buf = new double[3];
		int t;
		uint vcouter;
		int trianglesincount;
		Triangle fac = new Triangle(0u, 1u, 2u);
		int numFacets = 0;
		float fbuf = 0;
		bool fSwapEndian = false;
		byte[] input = new byte[256];

		BinaryReader ibin = new BinaryReader(File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read));

		// The first 80 bytes are read past; fewer than 80 give -2, and a missing 4-byte triangle
		// count gives -3.
		if (ibin.Read(input, 2, 80) != 80)
		{
			ibin.Dispose();
			return -2;
		}

		if (ReadSwappedInt(ibin, ref numFacets, fSwapEndian) == 0)
		{
			ibin.Dispose();
			return -3;
		}

		// Each triangle takes three floats into v that are not used afterwards, nine floats for
		// three vertices appended as coord columns, and two more bytes: 50 bytes per triangle. A
		// short read gives -3 and stops the loop.
		for (t = 0; 0 == iResult && t < numFacets; t++)
		{
			for (vcouter = 0u; 0 == iResult && vcouter < 3u; vcouter++)
			{
				if (ReadSwappedFloat(ibin, ref fbuf, fSwapEndian) != 0)
					v[vcouter] = (double)fbuf;
				else iResult = -3;
			}

			for (trianglesincount = 0; 0 == iResult && trianglesincount < 3; trianglesincount++)
			{
				for (vcouter = 0u; 0 == iResult && vcouter < 3u; vcouter++)
				{
					if (ReadSwappedFloat(ibin, ref fbuf, fSwapEndian) != 0)
						buf[vcouter] = (double)fbuf;
					else iResult = -3;
				}

				if (0 == iResult && !HouseholderOps.AppendColumn(buf, coordMesh))
					iResult = -199;
			}

			if (0 != iResult)
				break;

			// A short read here sets -3, but the score below is still taken before the loop
			// condition ends reading.
			if (ibin.Read(input, 2, 2) != 2)
				iResult = -3;

			double cur = fac.ComputeEdgeScore(coordMesh);
			if (cur > 0.0 && cur < smallestInVertex)
				smallestInVertex = cur;

			VectorKernels2.AddScalarToUIntArray(3u, fac.GetIndices());
		}

		ibin.Dispose();

		// The tail matches ReadAsciiMesh: the topology is built, nodes are merged with 5% of the
		// square root of the smallest positive score, and outputs are cleared on failure.
		if (iResult == 0)
		{
			if (!kTopo.resize(3u, coordMesh.cols() / 3u))
				iResult = -199;
			else
				ArrayAlgorithms.FillSequentialRange((devDept.Meshing.dense1D_uint)kTopo, 0u, kTopo.size());
		}

		if (0 == iResult && smallestInVertex > 0.0 && smallestInVertex < double.MaxValue)
			iResult = ProcessSampledMesh(Sqrt(smallestInVertex) * 0.05, coordMesh, kTopo);

		if (iResult < 0)
		{
			coordMesh.clear(); kTopo.clear();
		}
		return iResult;
	}

	public static int ReadSwappedInt(BinaryReader binaryfile, ref int value, bool fSwapEndianness)
	{
		// Only the first four bytes are used; fewer than four give 0 and leave value unchanged.
		byte[] inptnum = new byte[256];
		if (binaryfile.Read(inptnum, 0, 4) != 4)
			return 0;
		// When asked, the four bytes are reversed before BitConverter reads them in the machine's
		// byte order.
		if (fSwapEndianness)
		{
			byte tempchar;
			tempchar = inptnum[0];
			inptnum[0] = inptnum[3];
			inptnum[3] = tempchar;
			tempchar = inptnum[1];
			inptnum[1] = inptnum[2];
			inptnum[2] = tempchar;
		}
		value = BitConverter.ToInt32(inptnum, 0);
		return 1;
	}

	public static int ReadSwappedFloat(BinaryReader binaryfile, ref float value, bool fSwapEndianness)
	{
		// Same as ReadSwappedInt, but decodes a 32-bit float.
		byte[] inptnum = new byte[256];
		if (binaryfile.Read(inptnum, 0, 4) != 4)
			return 0;
		if (fSwapEndianness)
		{
			byte tempchar;
			tempchar = inptnum[0];
			inptnum[0] = inptnum[3];
			inptnum[3] = tempchar;
			tempchar = inptnum[1];
			inptnum[1] = inptnum[2];
			inptnum[2] = tempchar;
		}
		value = BitConverter.ToSingle(inptnum, 0);
		return 1;
	}

	public static int ProcessSampledMesh(double eps, devDept.Meshing.dense2D coordMesh, devDept.Meshing.dense2D_uint ktopo)
	{
		uint numhorizontalbins = ktopo.cols();
		devDept.Meshing.dense1D_uint real_ids = new devDept.Meshing.dense1D_uint(); int iResult = 0;
		// The first pass runs over the columns in chunks of 100000 with radius 0.0, all sharing
		// real_ids; e.g. 250000 columns give chunks at 0, 100000 and 200000, the last of 50000
		// columns. A negative result stops the remaining steps.
		for (uint curbin = 0u; iResult >= 0 && curbin < numhorizontalbins; curbin += 100000u)
		{
			uint curCount = Min(curbin + 100000u, ktopo.cols()) - curbin;
			devDept.Meshing.dense2D_uint ret = ktopo.sub_matrix(0u, curbin, ktopo.rows(), curCount);
			iResult = DenseMeshOperations.ClusterWithinRadius(coordMesh, ret, real_ids, 0.0, 0u);
		}
		// Then a pass with eps runs over all columns, followed by the column filter and the
		// compaction, each only while results stay non-negative. A positive final result is
		// reported as 0.
		if (iResult >= 0)
			iResult = DenseMeshOperations.ClusterWithinRadius(coordMesh, ktopo, real_ids, eps, 0u);
		if (iResult >= 0)
			iResult = DenseMeshOperations.FilterDuplicateColumns(ktopo, real_ids, true);
		if (iResult >= 0)
			iResult = DenseMeshOperations.CompactColumnsWithSelf(coordMesh, ktopo, real_ids, 0u);
		if (iResult > 0)
			iResult = 0;
		return iResult;
	}

	/// <summary>
	/// Collapses runs of adjacent equal pairs in [from, to) to one entry each and returns the new
	/// end; equal pairs that are not adjacent both stay. E.g. (1,2),(1,2),(3,4) from 0 returns 2,
	/// with (3,4) moved to 1.
	/// </summary>
	public static uint RemoveDuplicatePairs(uint from, uint to, List<System.Tuple<uint, uint>> v)
	{
		{
			if (from != to)
			{
				uint result = from;
				while (++from != to)
				{
					// On the first duplicate, the inner loop copies each later entry that differs
					// from the last kept one into the slot after it.
					if ((v[(int)result].Item1 == v[(int)from].Item1) && (v[(int)result].Item2 == v[(int)from].Item2))
					{
						for (; ++from != to; )
						{
							if ((v[(int)result].Item1 != v[(int)from].Item1) || (v[(int)result].Item2 != v[(int)from].Item2))
							{
								result++;
								v[(int)result] = v[(int)from];
							}
						}
						return ++result;
					}
					result = from;
				}

			}
			// With no adjacent duplicates the range is unchanged and to is returned.
			return to;
		}
	}

	public static int BuildHistogram(devDept.Meshing.dense2D coordMesh, devDept.Meshing.dense2D_uint triClist, ElementFlags format, devDept.Meshing.histogram hist)
	{
		devDept.Meshing.dense1D quality = new devDept.Meshing.dense1D();
		// The histogram is fed only when every measure was computed; on error it is left untouched
		// and the code is returned.
		int iResult = ComputeMeasures(coordMesh, triClist, format, quality);

		if (iResult == 0)
		{
			// all good, process the quality
			hist.process(quality);
		}

		return iResult;
	}

	public static int ComputeMeasures(devDept.Meshing.dense2D coordMesh, devDept.Meshing.dense2D_uint TriClist, ElementFlags format, devDept.Meshing.dense1D Qlist)
	{
		uint wNOTs = coordMesh.cols();
		uint wElemCount = TriClist.cols();
		int iResult = 0;
		double defaultQuality = 0.0;

		// Qlist is cleared first. Zero elements return 0 with an empty list, a failed connectivity
		// check gives -2, and a failed resize gives -199.
		Qlist.clear();

		if (wElemCount == 0u)
			return 0;

		// Check format
		if (!MeshChecks.CheckConnectivity(TriClist, format, wNOTs))
			return -2;

		// Every entry starts at 0.0, which EDGE2 input keeps since no measure is computed for it.
		if (!Qlist.resize(wElemCount, defaultQuality))
			return -199;

		if (TriClist.rows() == 3u && format == ElementFlags.CM2_FACE_MIX)
			format = ElementFlags.CM2_FACET3;
		if (TriClist.rows() == 4u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_TETRA4;
		if (TriClist.rows() == 5u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_PYRAMID5;
		if (TriClist.rows() == 6u && format == ElementFlags.CM2_SOLID_MIX)
			format = ElementFlags.CM2_WEDGE6;

		switch (format)
		{
			case ElementFlags.CM2_FACET3:
				FillElementValues(coordMesh, TriClist, Qlist, new Triangle());
				break;
			case ElementFlags.CM2_TETRA4:
				FillElementValues(coordMesh, TriClist, Qlist, new TetraNodeSet());
				break;
			case ElementFlags.CM2_EDGE2:
				break;
			// Pyramids, wedges and unresolved mixed formats give -3 and an emptied list.
			default:
				iResult = -3;
				break;
		}

		if (iResult != 0)
			Qlist.clear();

		return iResult;
	}

	public static void FillElementValues(devDept.Meshing.dense2D coordMesh, devDept.Meshing.dense2D_uint TriClist, devDept.Meshing.dense1D Qlist, ElementNode obj)
	{
		uint i1, count;
		ElementNode tmpObj;
		uint numElement = TriClist.cols();
		// Elements are columns of TriClist; i1 starts at the first column's offset and steps by
		// the leading dimension ld, so each element is built from the column at i1.
		uint ld = TriClist.ld();

		i1 = TriClist.begin();
		tmpObj = null;

		for (count = 0u; count < numElement; count++)
		{
			// The runtime type of obj only selects which element class reads the column; obj
			// itself is not measured.
			if (obj.GetType() == typeof(Triangle))
			{
				tmpObj = new Triangle(i1, TriClist);
			}
			else if (obj.GetType() == typeof(TetraNodeSet))
			{
				tmpObj = new TetraNodeSet(i1, TriClist);
			}

			// The value from ComputeAngle is stored at the element's position count.
			Qlist.insert(count, tmpObj.ComputeAngle(coordMesh));

			i1 += ld;
		}
	}

	[Serializable]
	private sealed partial class LambdaCache
	{
		/// <summary>
		/// Filter delegates, created on first use and reused by later lines and calls.
		/// </summary>
		public static Func<string, bool> CachedFilterA;
		public static Func<string, bool> CachedFilterB;
		public static readonly LambdaCache Instance = new LambdaCache();

		public LambdaCache()
		{
		}

		/// <summary>Splitting a line on each delimiter leaves empty fields between repeated ones; they are dropped.</summary>
		public bool IsNonEmptyField(string field)
		{
			return field != string.Empty;
		}
	}

	internal sealed class NamedLink : ActiveSet
	{
		private string name;
		private IPointFilter filter;
		private ActiveSet inner;

		public NamedLink(string name, IPointFilter filter, ActiveSet inner)
		{
			this.name = name;
			this.filter = filter;
			this.inner = inner;
		}

		/// <summary>
		/// An index passes only when both filter and inner allow it; inner is not asked when filter
		/// refuses.
		/// </summary>
		public override bool IsIndexAllowed(uint index)
		{
			return filter.IsIndexAllowed(index) && inner.IsIndexAllowed(index);
		}
	}

	internal sealed class IndexedSource : ActiveSet
	{
		private IndexComparer comparer;
		private uint index;

		public IndexedSource(IndexComparer comparer, uint index)
		{
			this.comparer = comparer;
			this.index = index;
		}

		/// <summary>Lets through the indices that the comparer orders after this one.</summary>
		public override bool IsIndexAllowed(uint candidate)
		{
			// The candidate equal to index is always refused, whatever the comparer returns.
			return candidate != index && comparer.Compare(index, candidate);
		}
	}

	internal sealed partial class PlaneSetVisitor
	{
		protected HashSet<Triangle> Planes;

		public PlaneSetVisitor(HashSet<Triangle> planes)
		{
			Planes = planes;
		}

		/// <summary>
		/// Adds to the set passed to the constructor, so the caller sees the results in that same
		/// set.
		/// </summary>
		public void Visit(Triangle plane)
		{
			Planes.Add(plane);
		}
	}

	internal sealed partial class NodeSetVisitor
	{
		protected HashSet<EdgeKey> Nodes;

		public NodeSetVisitor(HashSet<EdgeKey> nodes)
		{
			Nodes = nodes;
		}

		/// <summary>
		/// Adds to the set passed to the constructor, so the caller sees the results in that same
		/// set.
		/// </summary>
		public void Visit(EdgeKey node)
		{
			Nodes.Add(node);
		}
	}
}
/// <summary>
/// Holds a strided dot product routine; the class keeps no state.
/// </summary>
internal sealed class DoubleStack
{
	public DoubleStack() { }

	/// <summary>
	///  Compute the dot product of two vectors</summary>
	/// <param name="count">number of elements to be considered</param>
	/// <param name="dx">Vector 1</param>
	/// <param name="dxOffset">Array index of the first element of Vector 1</param>
	/// <param name="incX">Increment between successive elements of Vector 1</param>
	/// <param name="dy">Vector 2</param>
	/// <param name="dyOffset">Array index of the first element of Vector 2</param>
	/// <param name="incY">Increment between successive elements of Vector 2</param>
	/// <returns>the dot product of the vectors</returns>
	public double DotProduct(int count, double[] dx, int dxOffset, int incX, double[] dy, int dyOffset, int incY)
	{
		int k;

		double retval = 0.0;

		double fTmpBuf = 0;
		int lx = 0;
		int ly = 0;
		int left_off = 0;
		int right_off = 0;

		// Offsets are shifted down by one because both loops count k from 1. A count of zero or
		// less returns 0.
		left_off = -1 + dxOffset; right_off = -1 + dyOffset;
		retval = 0.0; fTmpBuf = 0.0;
		if (count <= 0) return retval;
		// Non-unit strides use a plain loop. A negative stride starts at the far end: for count 3
		// and incX -2, lx starts at 5, so elements dxOffset+4, +2 and +0 are read.
		if (incX != 1 || incY != 1)
		{
			lx = 1; ly = 1;
			if (incX < 0)
				lx = (-count + 1) * incX + 1;
			if (incY < 0)
				ly = (-count + 1) * incY + 1;
			k = 1;
			for (; k <= count; k++)
			{
				fTmpBuf += dx[lx + left_off] * dy[ly + right_off];
				lx += incX;
				ly += incY;
			}
			retval = fTmpBuf; return retval;
		}

		{
			// Unit strides first take jm leading pairs, the remainder the helper gives for count
			// and 5, and then blocks of five. E.g. count 7 with remainder 2 reads pairs 1 and 2,
			// then 3 to 7 in one block. When count is under 5, the leading loop covers all pairs.
			int jm = StringHelpers.RemainderInt(count, 5);
			if (jm != 0)
			{
				k = 1;
				for (; k <= jm; k++)
				{
					fTmpBuf += dx[k + left_off] * dy[k + right_off];
				}
				if (count < 5)
				{
					retval = fTmpBuf;
					return retval;
				}
			}
			k = jm + 1;
			for (; k <= count; k += 5)
			{
				fTmpBuf += dx[k + left_off] * dy[k + right_off] + dx[k + 1 + left_off] * dy[k + 1 + right_off] + dx[k + 2 + left_off] * dy[k + 2 + right_off] +
				dx[k + 3 + left_off] * dy[k + 3 + right_off] + dx[k + 4 + left_off] * dy[k + 4 + right_off];
			}
		}
		retval = fTmpBuf;
		return retval;

	}
}

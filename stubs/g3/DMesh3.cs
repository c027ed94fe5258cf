// Stand-in for g3.DMesh3: an indexed triangle mesh with its edges (each edge's two vertices and
// its one or two triangles), worked out from the triangles.
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class DMesh3
    {
        public struct EdgeCollapseInfo
        {
        }

        private readonly List<Vector3d> vertices = new List<Vector3d>();
        private readonly List<Index3i> triangles = new List<Index3i>();
        private List<Index4i> edges;
        private Dictionary<(int, int), int> edgeIndex;
        private List<List<int>> vertexEdges;

        public DMesh3() { }

        public DMesh3(SimpleMesh mesh)
        {
            for (int i = 0; i + 2 < mesh.Vertices.Count; i += 3) AppendVertex(new Vector3d(mesh.Vertices[i], mesh.Vertices[i + 1], mesh.Vertices[i + 2]));
            for (int i = 0; i + 2 < mesh.Triangles.Count; i += 3) AppendTriangle(mesh.Triangles[i], mesh.Triangles[i + 1], mesh.Triangles[i + 2]);
        }

        public DMesh3(DMesh3 copy)
        {
            vertices.AddRange(copy.vertices);
            triangles.AddRange(copy.triangles);
        }

        public int VertexCount => vertices.Count;
        public int TriangleCount => triangles.Count;

        public int AppendVertex(Vector3d v)
        {
            vertices.Add(v);
            edges = null;
            return vertices.Count - 1;
        }

        /// <summary>
        /// Unlike geometry3Sharp, whose AppendTriangle refuses a triangle with an invalid vertex or
        /// one that would make an edge non-manifold, this stub adds any three indices, and
        /// BuildEdges then keeps only the first two triangles of an edge.
        /// </summary>
        public int AppendTriangle(int a, int b, int c)
        {
            triangles.Add(new Index3i(a, b, c));
            edges = null;
            return triangles.Count - 1;
        }

        public int AppendTriangle(Index3i t) => AppendTriangle(t.a, t.b, t.c);

        public Vector3d GetVertex(int vid) => vertices[vid];
        public void SetVertex(int vid, Vector3d v) => vertices[vid] = v;
        public Index3i GetTriangle(int tid) => triangles[tid];

        public IEnumerable<int> VertexIndices() => Enumerable.Range(0, vertices.Count);
        public IEnumerable<Vector3d> Vertices() => vertices;
        public IEnumerable<Index3i> Triangles() => triangles;

        public Vector3d GetTriCentroid(int tid)
        {
            Index3i t = triangles[tid];
            return (vertices[t.a] + vertices[t.b] + vertices[t.c]) / 3;
        }

        private void BuildEdges()
        {
            if (edges != null) return;
            edges = new List<Index4i>();
            edgeIndex = new Dictionary<(int, int), int>();
            vertexEdges = vertices.Select(v => new List<int>()).ToList();
            for (int t = 0; t < triangles.Count; t++)
            {
                int[] v = triangles[t].array;
                for (int k = 0; k < 3; k++)
                {
                    int a = v[k], b = v[(k + 1) % 3];
                    var key = (System.Math.Min(a, b), System.Math.Max(a, b));
                    if (edgeIndex.TryGetValue(key, out int e))
                    {
                        Index4i rec = edges[e];
                        if (rec.d == -1) rec.d = t;
                        edges[e] = rec;
                    }
                    else
                    {
                        edgeIndex[key] = edges.Count;
                        vertexEdges[key.Item1].Add(edges.Count);
                        vertexEdges[key.Item2].Add(edges.Count);
                        edges.Add(new Index4i(key.Item1, key.Item2, t, -1));
                    }
                }
            }
        }

        /// <summary>Each edge: its vertices (a, b) and triangles (c, d; d is -1 on the boundary).</summary>
        public IEnumerable<Index4i> Edges() { BuildEdges(); return edges; }
        public Index2i GetEdgeV(int eid) { BuildEdges(); return new Index2i(edges[eid].a, edges[eid].b); }
        public bool IsBoundaryEdge(int eid) { BuildEdges(); return edges[eid].d == -1; }
        public IEnumerable<int> BoundaryEdgeIndices() { BuildEdges(); return Enumerable.Range(0, edges.Count).Where(e => edges[e].d == -1); }
        public IEnumerable<int> VtxEdgesItr(int vid) { BuildEdges(); return vertexEdges[vid]; }

        public int FindEdge(int a, int b)
        {
            BuildEdges();
            return edgeIndex.TryGetValue((System.Math.Min(a, b), System.Math.Max(a, b)), out int e) ? e : -1;
        }

        /// <summary>Joins vRemove into vKeep along their edge: the triangles of the edge go, and vRemove's other triangles take vKeep.</summary>
        public MeshResult CollapseEdge(int vKeep, int vRemove, out EdgeCollapseInfo collapse)
        {
            collapse = new EdgeCollapseInfo();
            if (vKeep < 0 || vRemove < 0 || vKeep >= vertices.Count || vRemove >= vertices.Count) return MeshResult.Failed_NotAVertex;
            int e = vKeep == vRemove ? -1 : FindEdge(vKeep, vRemove);
            if (e < 0) return MeshResult.Failed_NotAnEdge;
            // Unlike geometry3Sharp, which keeps triangle ids stable, removes vRemove and checks
            // the link condition before a collapse, this stub deletes triangles from the list, so
            // later triangle indices shift, leaves vRemove as an unused vertex and fills no
            // collapse info.
            for (int t = triangles.Count - 1; t >= 0; t--)
            {
                int[] v = triangles[t].array;
                if (v.Contains(vKeep) && v.Contains(vRemove)) { triangles.RemoveAt(t); continue; }
                if (v.Contains(vRemove)) triangles[t] = new Index3i(v[0] == vRemove ? vKeep : v[0], v[1] == vRemove ? vKeep : v[1], v[2] == vRemove ? vKeep : v[2]);
            }
            edges = null;
            return MeshResult.Ok;
        }
    }
}

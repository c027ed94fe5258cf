// Stand-in for g3.DMeshAABBTree3: nearest-vertex and ray-hit queries on a mesh. The queries are
// answered exactly by looking at every vertex or triangle; Build has no tree to make.
using System;

namespace g3
{
    public class DMeshAABBTree3
    {
        public enum BuildStrategy { Default, TopDownMidpoint, TopDownMedian, BottomUpFromOneRings }
        public enum ClusterPolicy { Default, Fastest, FastVolumeMetric, MinimalVolume }

        private readonly DMesh3 mesh;

        public DMeshAABBTree3(DMesh3 mesh, bool autoBuild = false) { this.mesh = mesh; }

        public DMesh3 Mesh => mesh;

        public void Build(BuildStrategy strategy = BuildStrategy.Default, ClusterPolicy policy = ClusterPolicy.Default) { }

        /// <summary>The vertex nearest p within maxDist, or -1.</summary>
        public int FindNearestVertex(Vector3d p, double maxDist = double.MaxValue)
        {
            int best = -1;
            double bestD = maxDist == double.MaxValue ? double.MaxValue : maxDist * maxDist;
            for (int i = 0; i < mesh.VertexCount; i++)
            {
                double d = mesh.GetVertex(i).DistanceSquared(p);
                if (d < bestD) { bestD = d; best = i; }
            }
            return best;
        }

        /// <summary>The first triangle that the ray hits within maxDist, or -1.</summary>
        public int FindNearestHitTriangle(Ray3d ray, double maxDist = double.MaxValue)
        {
            int best = -1;
            double bestT = maxDist;
            for (int t = 0; t < mesh.TriangleCount; t++)
            {
                Index3i tri = mesh.GetTriangle(t);
                if (Intersect(ray, mesh.GetVertex(tri.a), mesh.GetVertex(tri.b), mesh.GetVertex(tri.c), out double d) && d < bestT)
                {
                    bestT = d;
                    best = t;
                }
            }
            return best;
        }

        // Moller-Trumbore ray/triangle intersection.
        private static bool Intersect(Ray3d ray, Vector3d a, Vector3d b, Vector3d c, out double t)
        {
            t = 0;
            Vector3d e1 = b - a, e2 = c - a;
            Vector3d p = ray.Direction.Cross(e2);
            double det = e1.Dot(p);
            if (Math.Abs(det) < 1e-12) return false;
            double inv = 1 / det;
            Vector3d s = ray.Origin - a;
            double u = s.Dot(p) * inv;
            if (u < 0 || u > 1) return false;
            Vector3d q = s.Cross(e1);
            double v = ray.Direction.Dot(q) * inv;
            if (v < 0 || u + v > 1) return false;
            t = e2.Dot(q) * inv;
            return t >= 0;
        }
    }
}

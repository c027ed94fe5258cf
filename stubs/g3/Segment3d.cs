// Stand-in for g3.Segment3d: a segment from P0 to P1.
using System;

namespace g3
{
    public struct Segment3d
    {
        public Vector3d P0, P1;

        public Segment3d(Vector3d p0, Vector3d p1) { P0 = p0; P1 = p1; }

        /// <summary>The point of the segment nearest p.</summary>
        public Vector3d NearestPoint(Vector3d p)
        {
            Vector3d d = P1 - P0;
            double l2 = d.LengthSquared;
            if (l2 == 0) return P0;
            double t = Math.Max(0, Math.Min(1, (p - P0).Dot(d) / l2));
            return P0 + d * t;
        }
    }
}

// Stand-in for devDept.Geometry.Segment2D: a segment of the plane between P0 and P1.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Segment2D
    {
        public Point2D P0 { get; set; }
        public Point2D P1 { get; set; }

        public Segment2D(Point2D p0, Point2D p1) { P0 = new Point2D(p0.X, p0.Y); P1 = new Point2D(p1.X, p1.Y); }

        public double Length => Point2D.Distance(P0, P1);
    }
}

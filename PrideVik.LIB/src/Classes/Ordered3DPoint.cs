/*
 * Pairs a point with a centroid and its angle around it with Y negated; a point straight above the
 * centroid gets -π/2.
 */
using System;
using devDept.Geometry;

namespace PrideVik.LIB.Classes
{
    public class Ordered3DPoint
    {
        public Point3D centroid;
        public Point3D ro;
        public double AngleToCentroid;
        public Point3D RefPoint;
        public Ordered3DPoint(Point3D centroid, Point3D ro)
        {
            this.centroid = centroid;
            this.ro = ro;
            Point3D diff = ro - centroid;
            AngleToCentroid = Math.Atan2(-diff.Y, diff.X);
            RefPoint = ro;
        }
    }
}

/*
 * Wraps a 3D point with an optional origin and measures distances from it. The constructors set
 * the point and then either leave Origin null, take it directly, or derive it as the midpoint of
 * two points or the centroid of three. The distance properties read Point and Origin, while
 * ToPoint3D reads X, Y and Z, which are set alongside Point but kept as separate values.
 * GetNearesPoints ranks a list of positions by their distance from this point.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    internal class CustomPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// Every constructor starts this equal to the initial Z.
        /// </summary>
        public double LastZValue { get; set; }
        public Point3D Origin { get; set; }
        public Point3D Point { get; set; }
        /// <summary>
        /// GetNearesPoints fills this in with the distance to the calling point; otherwise it stays
        /// 0.
        /// </summary>
        public double Distance { get; set; }
        public double DistanceToOrigin
        {
            get
            {
                // -1 marks a missing origin, since a real distance is never negative; the same
                // rule holds for every origin distance below.
                if (Origin == null) return -1;
                return Point3D.Distance(Point, Origin);
            }
        }
        public double DistanceToOriginXYPlane
        {
            get
            {
                if (Origin == null) return -1;
                return Point2D.Distance(new Point2D(Point.X, Point.Y), new Point2D(Origin.X, Origin.Y));
            }
        }
        public double DistanceXToOrigin
        {
            get
            {
                if (Origin == null) return -1;
                return Math.Abs(Point.X - Origin.X);
            }
        }
        public double DistanceYToOrigin
        {
            get
            {
                if (Origin == null) return -1;
                return Math.Abs(Point.Y - Origin.Y);
            }
        }
        public double DistanceZToOrigin
        {
            get
            {
                if (Origin == null) return -1;
                return Math.Abs(Point.Z - Origin.Z);
            }
        }
        public CustomPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            LastZValue = z;
            Point = new Point3D(x, y, z);
        }
        public CustomPoint(double x, double y, double z, Point3D p1, Point3D p2, Point3D p3)
        {
            X = x;
            Y = y;
            Z = z;
            LastZValue = z;
            Point = new Point3D(x, y, z);
            // Origin is the centroid: for p1 (0,0,0), p2 (3,0,0) and p3 (0,3,0) it is (1,1,0).
            Origin = new Point3D((p1.X + p2.X + p3.X) / 3, (p1.Y + p2.Y + p3.Y) / 3, (p1.Z + p2.Z + p3.Z) / 3);
        }
        public CustomPoint(double x, double y, double z, Point3D p1, Point3D p2)
        {
            X = x;
            Y = y;
            Z = z;
            LastZValue = z;
            Point = new Point3D(x, y, z);
            Origin = new Point3D((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
        }
        public CustomPoint(Point3D pnt)
        {
            X = pnt.X;
            Y = pnt.Y;
            Z = pnt.Z;
            LastZValue = pnt.Z;
            // Keeps the given Point3D object itself instead of building a new one.
            Point = pnt;
        }
        public CustomPoint(double x, double y, double z, Point3D origin)
        {
            X = x;
            Y = y;
            Z = z;
            LastZValue = z;
            Point = new Point3D(x, y, z);
            Origin = origin;
        }
        public static CustomPoint FromPoint3D(Point3D resource)
        {
            return new CustomPoint(resource.X, resource.Y, resource.Z);
        }
        public Point3D ToPoint3D()
        {
            return new Point3D(X, Y, Z);
        }

        /// <summary>
        /// Points at the same position as this one (distance 0) are dropped, and take is used as
        /// its absolute value. For example, from (0,0,0) with points (0,0,0), (3,4,0) and (1,0,0)
        /// and take -1, the result is only (1,0,0) with Distance 1. Returned points have no Origin.
        /// </summary>
        public List<CustomPoint> GetNearesPoints(List<Point3D> points, int take)
        {
            List<CustomPoint> list = new List<CustomPoint>();
            foreach (var item in points)
            {
                CustomPoint otherPoint = CustomPoint.FromPoint3D(item);
                otherPoint.Distance = Point3D.Distance(this.Point, item);
                if (otherPoint.Distance > 0) list.Add(otherPoint);
            }
            var result = list.OrderBy(ro => ro.Distance).ToList();
            List<CustomPoint> takeResult = result.Take(Math.Abs(take)).ToList();
            return takeResult;
        }
    }
}

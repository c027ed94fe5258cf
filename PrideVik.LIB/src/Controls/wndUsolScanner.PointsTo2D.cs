/*
 * Orders a set of 3D points around the centre of their X/Y bounding box and returns them as 2D
 * points, dropping Z. Both ordering methods write an Angle into each input point, sort by it and
 * copy X and Y out. The caller's list keeps its order, but its points keep the new angles. An
 * empty list throws, since Min has no value to return.
 */
using PrideVik.LIB.Classes;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Interaction logic for wndUsolScanner.xaml
    /// </summary>
    public partial class wndUsolScanner : Window
    {
        private List<Point2D> From3DTo2Dtest(List<CustomPoint3D> points)
        {
            List<Point2D> points2d = new List<Point2D>();

            double MinX = points.Min(ro => ro.X);
            double MaxX = points.Max(ro => ro.X);
            double MinY = points.Min(ro => ro.Y);
            double MaxY = points.Max(ro => ro.Y);

            CustomPoint3D CenterPoint = new CustomPoint3D() { X = MinX + (MaxX - MinX) / 2, Y = MinY + (MaxY - MinY) / 2 };
            // The reference is the point with the smallest X; OrderBy is stable, so on ties the
            // earliest point in the list wins.
            CustomPoint3D orderPoint = points.OrderBy(ro => ro.X).First();

            foreach (CustomPoint3D point in points)
            {
                // Each angle is measured from the reference towards the box centre, so points sort
                // by their turn away from that direction. The reference itself is placed first.
                point.Angle = Math.Atan2(point.Y - orderPoint.Y, point.X - orderPoint.X)
                    - Math.Atan2(CenterPoint.Y - orderPoint.Y, CenterPoint.X - orderPoint.X);
                if (ReferenceEquals(point, orderPoint))
                    point.Angle = double.NegativeInfinity;
            }


            points = points.OrderBy(ro => ro.Angle).ToList();

            foreach (CustomPoint3D point in points)
            {
                points2d.Add(new Point2D() { X = point.X, Y = point.Y });
            }


            return points2d;
        }

        private List<Point2D> From3DTo2D(List<CustomPoint3D> points)
        {
            List<Point2D> points2d = new List<Point2D>();

            double MinX = points.Min(ro => ro.X);
            double MaxX = points.Max(ro => ro.X);
            double MinY = points.Min(ro => ro.Y);
            double MaxY = points.Max(ro => ro.Y);

            CustomPoint3D CenterPoint = new CustomPoint3D() { X = MinX + (MaxX - MinX) / 2, Y = MinY + (MaxY - MinY) / 2 };

            for (int i = 0; i < points.Count; i++)
            {
                // Acos gives 0 to π from the cosine of the direction from the centre. Points with
                // Y above the centre are mirrored to 2π minus that, so angles span 0 to 2π,
                // starting along +X and passing through −Y first. A point exactly at the centre
                // divides zero by zero, gets NaN and sorts first.
                points[i].Angle = Math.Acos((points[i].X - CenterPoint.X) / lineDistance(CenterPoint, points[i]));
                if (points[i].Y > CenterPoint.Y)
                {
                    points[i].Angle = 2 * Math.PI - points[i].Angle;
                }
            }


            points = points.OrderBy(ro => ro.Angle).ToList();



            foreach (CustomPoint3D point in points)
            {
                points2d.Add(new Point2D() { X = point.X, Y = point.Y });
            }


            return points2d;
        }

        /// <summary>
        /// Euclidean distance in the X/Y plane only, ignoring Z; (0,0) to (3,4) gives 5.
        /// </summary>
        private double lineDistance(CustomPoint3D point1, CustomPoint3D point2)
        {
            double dist = 0;

            double deltaX = point2.X - point1.X;
            double sumSquare = deltaX * deltaX;

            dist = point2.Y - point1.Y;
            dist *= dist;

            return Math.Sqrt(sumSquare + dist);
        }
    }
}

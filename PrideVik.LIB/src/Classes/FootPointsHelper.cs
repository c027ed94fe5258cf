/*
 * Estimates foot landmarks from the XY bounding box of a foot entity, placing each one at fixed
 * fractions of the box length in Y and the box width in X. GetPoint dispatches on the FootPoints
 * value and returns null for any other value. Left and right feet mirror the X fraction, 0.1
 * versus 0.9 of the width from BoxMin.X. Only ArchPoint and LateralChopart take a height from the
 * mesh, using the first vertex near the planned XY; every other point has Z 0.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    class FootPointsHelper
    {
        /// <summary>
        /// left selects the mirrored X fraction for the side-dependent points; HeelCenter and
        /// LisFrancCenter ignore it.
        /// </summary>
        internal static CustomPoint3D GetPoint(Entity foot, ucIntegration.FootPoints point, bool left)
        {
            switch (point)
            {
                case ucIntegration.FootPoints.FirstMet:
                    return GetFirstMet(foot, left);
                case ucIntegration.FootPoints.FifthMet:
                    return FifthMet(foot, left);
                case ucIntegration.FootPoints.HeelCenter:
                    return HeelCenter(foot);
                case ucIntegration.FootPoints.Arch:
                    return ArchPoint(foot, left);
                case ucIntegration.FootPoints.LateralChopart:
                    return LateralChopart(foot, left);
                case ucIntegration.FootPoints.LisFrancCenter:
                    return LisFrancCenter(foot);
                default:
                    return null;
            }
        }

        private static CustomPoint3D LisFrancCenter(Entity foot)
        {
            // This is the box length, so the Y below is measured from BoxMin.Y. For example, a
            // 250 length from Y 0 gives Y 175 here.
            var y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            var x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            // X is the centre of the box width.
            return new CustomPoint3D(x, ((Point2D)foot.BoxMin).Y + y * 0.7, 0);
        }

        private static CustomPoint3D LateralChopart(Entity foot, bool left)
        {
            var genel_y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            var genel_x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            var minMaxDistanceX = ((Point2D)foot.BoxMax).X - ((Point2D)foot.BoxMin).X;
            // This is 0.45 of the box length: for a box from Y 0 to 240, searchY is 108.
            var searchY = ((Point2D)foot.BoxMin).Y + genel_y * 0.45;
            if (left)
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.9;
                // Z comes from the first vertex whose X and Y both lie within 2 of the search
                // point. First throws if no vertex falls in that 4 by 4 window, and the returned X
                // and Y are the search values, not the vertex's.
                var searchPnt = foot.Vertices.Where(ro => ((Point2D)ro).X >= searchX - 2 && ((Point2D)ro).X <= searchX + 2 && ((Point2D)ro).Y >= searchY - 2 && ((Point2D)ro).Y <= searchY + 2).First();
                return new CustomPoint3D(searchX, searchY, searchPnt.Z);
            }
            else
            {
                // The factor 0.1 mirrors the left foot, placing searchX on the lateral side of the
                // box as FifthMet does.
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.1;
                var searchPnt = foot.Vertices.Where(ro => ((Point2D)ro).X >= searchX - 2 && ((Point2D)ro).X <= searchX + 2 && ((Point2D)ro).Y >= searchY - 2 && ((Point2D)ro).Y <= searchY + 2).First();
                return new CustomPoint3D(searchX, searchY, searchPnt.Z);
            }
        }

        private static CustomPoint3D ArchPoint(Entity foot, bool left)
        {
            var genel_y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            var genel_x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            var minMaxDistanceX = ((Point2D)foot.BoxMax).X - ((Point2D)foot.BoxMin).X;
            // Uses the same Y as LateralChopart but the opposite X fraction for each side, so the
            // two points sit across the foot from each other at the same height of the box.
            var searchY = ((Point2D)foot.BoxMin).Y + genel_y * 0.45;
            if (left)
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.1;
                // Z is sampled the same way as in LateralChopart.
                var searchPnt = foot.Vertices.Where(ro => ((Point2D)ro).X >= searchX - 2 && ((Point2D)ro).X <= searchX + 2 && ((Point2D)ro).Y >= searchY - 2 && ((Point2D)ro).Y <= searchY + 2).First();
                return new CustomPoint3D(searchX, searchY, searchPnt.Z);
            }
            else
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.9;
                var searchPnt = foot.Vertices.Where(ro => ((Point2D)ro).X >= searchX - 2 && ((Point2D)ro).X <= searchX + 2 && ((Point2D)ro).Y >= searchY - 2 && ((Point2D)ro).Y <= searchY + 2).First();
                return new CustomPoint3D(searchX, searchY, searchPnt.Z);
            }
        }

        private static CustomPoint3D HeelCenter(Entity foot)
        {
            var x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            var genel_y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            // One sixth of the box length from BoxMin.Y: a box from Y 0 to 240 gives y 40, with x
            // at the centre of the width.
            var y = ((Point2D)foot.BoxMin).Y + genel_y / 6;
            return new CustomPoint3D(x, y, 0);
        }

        private static CustomPoint3D FifthMet(Entity foot, bool left)
        {
            var genel_y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            var genel_x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            var minMaxDistanceX = ((Point2D)foot.BoxMax).X - ((Point2D)foot.BoxMin).X;
            // Uses the same 0.72 height as GetFirstMet but the opposite X fraction, so on a left
            // foot this lands at 0.9 of the width while the first met lands at 0.1.
            var y = ((Point2D)foot.BoxMin).Y + genel_y * 0.72;
            if (left)
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.9;
                return new CustomPoint3D(searchX, y, 0);
            }
            else
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.1;
                return new CustomPoint3D(searchX, y, 0);
            }
        }

        private static CustomPoint3D GetFirstMet(Entity foot, bool left)
        {
            var genel_y = ((Point2D)foot.BoxMax).Y - ((Point2D)foot.BoxMin).Y;
            var genel_x = (((Point2D)foot.BoxMax).X + ((Point2D)foot.BoxMin).X) / 2;
            var minMaxDistanceX = ((Point2D)foot.BoxMax).X - ((Point2D)foot.BoxMin).X;
            var y = ((Point2D)foot.BoxMin).Y + genel_y * 0.72;
            if (left)
            {
                // For a left foot with X from 0 to 100 and Y from 0 to 250, this gives (10, 180,
                // 0).
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.1;
                return new CustomPoint3D(searchX, y, 0);
            }
            else
            {
                var searchX = ((Point2D)foot.BoxMin).X + minMaxDistanceX * 0.9;
                return new CustomPoint3D(searchX, y, 0);
            }
        }
    }
}

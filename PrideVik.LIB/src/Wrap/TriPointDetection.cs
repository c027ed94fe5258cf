/*
 * Picks three landmark points on a foot mesh from its raw vertices and returns them in order:
 * first front point, second front point, heel point. Each point comes from a slab one unit thick
 * in Y, placed at a fraction of the bounding box's maximum Y. The left flag mirrors which side of
 * the front slab each front point starts from.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideVik.LIB.Wrap
{
    public class TriPointDetection
    {
        public static List<Point3D> GetFootSpecificPoints(Entity entity, bool left)
        {
            var points = new List<Point3D>();
            var max = entity.BoxMax;
            var min = entity.BoxMin;
            // Both limits are measured from Y = 0, not from BoxMin. For max.Y = 260, frontLimit is
            // 169 and heelLimit is 65.
            var frontLimit = max.Y / 4 * 2.6;
            var heelLimit = max.Y / 4;
            // Min and Max throw on an empty sequence, so the mesh needs vertices with Y strictly
            // between each limit and that limit plus 1.
            var leftFrontmostPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1).Min(ro => ro.X);
            var rightFrontmostPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1).Max(ro => ro.X);
            var heelLimitPoints = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < heelLimit + 1);
            var heelRightMost = heelLimitPoints.Max(ro => ro.X);
            var heelLeftMost = heelLimitPoints.Min(ro => ro.X);
            // The heel X is the midpoint of the heel slab's X extent.
            var heelX = (heelRightMost + heelLeftMost) / 2;
            if (left)
            {
                // The offset is 20 units in from the left edge, truncated toward zero. For
                // example, -43.7 becomes -23.7 and then -23.
                var firstOffsetX = (int)(leftFrontmostPoint + 20);
                var firstPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < (frontLimit) + 1 && ro.X >= firstOffsetX).OrderBy(ro => ro.X).First();
                var frontFirstSphere = Mesh.CreateSphere(4, 50, 50);
                frontFirstSphere.Translate(firstOffsetX, frontLimit, firstPoint.Z + 1);
                frontFirstSphere.EntityData = "redpoint";
                // The stored point takes X and Y from the offset and the slab limit. Only Z comes
                // from the vertex, lifted by 1.
                points.Add(new Point3D(firstOffsetX, frontLimit, firstPoint.Z + 1));
                var secondOffsetX = (int)(rightFrontmostPoint - 20);
                // The rightmost slab vertex always satisfies X >= secondOffsetX, since truncating
                // a value 20 below it cannot reach it, so this lookup always finds a match.
                var secondPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < (frontLimit) + 1 && ro.X >= secondOffsetX).OrderBy(ro => ro.X).FirstOrDefault();
                var frontSecondSphere = Mesh.CreateSphere(4, 50, 50);
                // The second front point sits 10 units behind the slab in Y.
                frontSecondSphere.Translate(secondOffsetX, frontLimit - 10, secondPoint.Z + 1);
                frontSecondSphere.EntityData = "greenpoint";
                points.Add(new Point3D(secondOffsetX, frontLimit - 10, secondPoint.Z + 1));
            }
            else
            {
                // Mirrors the left branch: the first point starts 20 in from the right edge and
                // the second 20 in from the left edge.
                var firstOffsetX = (int)(rightFrontmostPoint - 20);
                var firstPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < (frontLimit) + 1 && ro.X >= firstOffsetX).OrderBy(ro => ro.X).First();
                var first = Mesh.CreateSphere(4, 50, 50);
                first.Translate(firstOffsetX, frontLimit, firstPoint.Z + 1);
                first.EntityData = "redpoint";
                points.Add(new Point3D(firstOffsetX, frontLimit, firstPoint.Z + 1));
                var secondOffsetX = (int)(leftFrontmostPoint + 20);
                var secondPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < (frontLimit) + 1 && ro.X >= secondOffsetX).OrderBy(ro => ro.X).FirstOrDefault();
                var second = Mesh.CreateSphere(4, 50, 50);
                second.Translate(secondOffsetX, frontLimit - 10, secondPoint.Z + 1);
                second.EntityData = "greenpoint";
                points.Add(new Point3D(secondOffsetX, frontLimit - 10, secondPoint.Z + 1));
            }
            // Unlike the front points, the heel point keeps the vertex Z without the +1 lift.
            var heelTransitionPoint = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < (heelLimit) + 1 && ro.X >= heelX).OrderBy(ro => ro.X).First();
            var heelSphere = Mesh.CreateSphere(4, 50, 50);
            heelSphere.Translate(heelX, heelLimit, heelTransitionPoint.Z);
            heelSphere.EntityData = "bluepoint";
            points.Add(new Point3D(heelX, heelLimit, heelTransitionPoint.Z));
            return points;
        }
        /// <summary>
        /// Moves the entity so its lowest vertex ends 2 units below the height of the Bg surface at
        /// the entity's XY center. For example, lowest 10 and surface Z 3 give diff 7, each Z drops
        /// by 9, and the lowest vertex ends at 1. It does nothing for entities tagged
        /// -surface-point- or when no surface vertex lies in the 1x1 cell at the center.
        /// </summary>
        private void SetSphereZPoint(devDept.Eyeshot.Model model, Entity entity)
        {
            var surface = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "Bg");
            var surfaceX = (entity.Vertices.Max(ro => ro.X) + entity.Vertices.Min(ro => ro.X)) / 2;
            var surfaceY = (entity.Vertices.Max(ro => ro.Y) + entity.Vertices.Min(ro => ro.Y)) / 2;
            var lowest = entity.Vertices.Min(ro => ro.Z);
            // EntityData is converted with ToString here, so it must be non-null.
            if (!entity.EntityData.ToString().Contains("-surface-point-"))
            {
                var sensYukseklik = surface.Vertices.FirstOrDefault(ro => ro.X >= surfaceX && ro.X <= surfaceX + 1 && ro.Y >= surfaceY && ro.Y <= surfaceY + 1);
                if (sensYukseklik != null)
                {
                    var diff = lowest - sensYukseklik.Z;
                    foreach (var point in entity.Vertices)
                    {
                        point.Z -= diff + 2;
                    }
                }
            }
        }
    }
}

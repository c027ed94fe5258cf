/*
 * Shows a pair of blue arrow meshes pointing in opposite directions, centred on an entity, as
 * temporary entities. The static tempArrows array holds the current pair. Each call first removes
 * the previous pair from TempEntities, then builds and adds a new one.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;

namespace PrideVik.LIB.Classes
{
    internal static class RotationHelper
    {
        /// <summary>
        /// This is shared across calls: index 0 holds the original arrow and index 1 its rotated
        /// copy.
        /// </summary>
        public static Mesh[] tempArrows = new Mesh[2];

        internal static void ShowRotationEntities(Model model, Entity entity)
        {
            //limpo arrows antigas
            if (tempArrows != null)
            {
                model.TempEntities.Remove(tempArrows[0]);
                model.TempEntities.Remove(tempArrows[1]);
            }

            // The arrow outline has a shaft 3 long and 0.5 wide starting at x = 0, then a head
            // that reaches x = 6 with half-width 0.8.
            Region regionArrow = new Region(new LinearPath(Plane.XY, new Point2D[] {
                    new Point2D(0, -0.25),
                    new Point2D(3, -0.25),
                    new Point2D(3, -0.8),
                    new Point2D(6, 0),
                    new Point2D(3, 0.8),
                    new Point2D(3, 0.25),
                    new Point2D(0, 0.25),
                    new Point2D(0, -0.25),
                }), Plane.XY);

            tempArrows[0] = (Mesh)regionArrow.ExtrudeAsMesh(2, 0.1, Mesh.natureType.Smooth);
            tempArrows[0].Regen(0.1);
            tempArrows[0].Color = System.Drawing.Color.DodgerBlue;
            tempArrows[1] = (Mesh)tempArrows[0].Clone();
            // The clone is turned half a turn about the Z axis, so it points the opposite way
            // along X.
            tempArrows[1].Rotate(Math.PI, Plane.XY.AxisZ);
            tempArrows[1].Regen(0.1);

            var diff = new Vector3D(tempArrows[0].BoxMin, tempArrows[0].BoxMax);
            // For this outline the X extent, 6, exceeds the Y extent, 1.6, so maxXY is 6.
            var maxXY = Math.Max(Vector3D.Dot(diff, Plane.XY.AxisX), Vector3D.Dot(diff, Plane.XY.AxisY));

            var translationX = Plane.XY.AxisX * maxXY / 2d;
            var translationY = Plane.XY.AxisY * maxXY / 2d;

            // The arrows are placed around the centre of the entity's bounding box and added to
            // TempEntities.
            tempArrows[0].Translate(translationX);
            // Each arrow moves half of maxXY, here 3, along X in its own direction, so the two sit
            // apart on either side.
            tempArrows[1].Translate(-1 * translationX);

            var center = Point3D.MidPoint(entity.BoxMin, entity.BoxMax);
            tempArrows[0].Translate(center.X, center.Y, center.Z);
            tempArrows[1].Translate(center.X, center.Y, center.Z);

            model.TempEntities.Add(tempArrows[0]);
            model.TempEntities.Add(tempArrows[1]);
            model.Invalidate();
        }
    }
}

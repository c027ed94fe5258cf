/*
 * Aligns one mesh onto another in the XY plane and toggles entity visibility by tag. Each
 * alignment finds heel and forefoot points on both meshes and turns the moving mesh about Z
 * through its own heel so its heel-to-forefoot line points the same way as the other mesh's. It
 * then shifts the moving mesh so the heel X values match and the BoxMin.Y values line up with a
 * set gap. Each one ends with Regen and Invalidate on the scene so the new placement is drawn.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    public static class TorravexStlHelper
    {
        #region IMPORTED METHODS

        // The same band search as ZoneHelper's: heel at 1/7 and forefoot at 4.25/7 of the height
        // above BoxMin.Y.
        public static Point3D GetHeelCenter(Mesh mesh) => ZoneHelper.GetHeelCenter(mesh);

        /// <summary>
        /// Like the heel point, this depends only on the mesh's current placement, so it must be
        /// read before the mesh is turned or moved.
        /// </summary>
        public static Point3D GetFrontFootCenter(Mesh mesh) => ZoneHelper.GetFrontFootCenter(mesh);

        /// <summary>
        /// The sole is the mesh that moves; the foot stays where it is and gives the target
        /// direction and position.
        /// </summary>
        public static void SuperPositionTwoEntities(Mesh foot, Mesh sole, Model scene)
        {
            Point3D ptoTalon = GetHeelCenter(foot);
            Point3D ptoEnfrente = GetFrontFootCenter(foot);

            Point3D heelCenterSole = GetHeelCenter(sole);
            Point3D frontCenterSole = GetFrontFootCenter(sole);

            // Calcular los vectores de las líneas que una los pies
            var vectorCentroPplantillaOlineaPlanta = new Vector2D(ptoTalon, ptoEnfrente);
            var vectorEntreTalonYEnfrente = new Vector2D(heelCenterSole, frontCenterSole);

            // Cross and dot products of the foot line with the sole line; Atan2 of the pair gives
            // the signed angle from the foot line to the sole line, in the range -180 to 180
            // degrees.
            double vectorProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.Y) - (vectorEntreTalonYEnfrente.X * vectorCentroPplantillaOlineaPlanta.Y);
            double scalarProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.X) + (vectorCentroPplantillaOlineaPlanta.Y * vectorEntreTalonYEnfrente.Y);

            // Example: foot line (0,10) and sole line (10,0) give cross -100 and dot 0, so the
            // angle is -90; the rotation below is then +90 degrees, which turns (10,0) into
            // (0,10).
            double angleInRadians = System.Math.Atan2(vectorProduct, scalarProduct);
            double angle = angleInRadians * (180.0 / System.Math.PI);

            // The rotation is about the Z axis through the sole's heel point, so the heel point
            // taken before the turn still holds for the X offset below.
            sole.Rotate(-Utility.DegToRad(angle), Plane.XY.AxisZ, heelCenterSole);

            double entireFootY = foot.BoxMin.Y;
            double soleY = sole.BoxMin.Y;

            // BoxMin.Y of the sole is read after the turn. Example: foot BoxMin.Y 0 and sole
            // BoxMin.Y 20 give -15, so the sole's low Y edge ends 5 units above the foot's.
            double y = entireFootY - soleY + 5;

            // Only X is matched at the heel; Y follows the bounding boxes, and Z is lifted by a
            // fixed 3.
            sole.Translate(ptoTalon.X - heelCenterSole.X, y, 3);
            scene.Entities.Regen();
            scene.Invalidate();
        }

        /// <summary>
        /// Same steps as SuperPositionTwoEntities, with a reference base as the fixed mesh.
        /// </summary>
        public static void SuperpositionTwoBases(Mesh refBase, Mesh sole, Model scene)
        {
            Point3D ptoTalon = GetHeelCenter(refBase);
            Point3D ptoEnfrente = GetFrontFootCenter(refBase);

            Point3D heelCenterSole = GetHeelCenter(sole);
            Point3D frontCenterSole = GetFrontFootCenter(sole);

            // Calcular los vectores de las líneas que una los pies
            var vectorCentroPplantillaOlineaPlanta = new Vector2D(ptoTalon, ptoEnfrente);
            var vectorEntreTalonYEnfrente = new Vector2D(heelCenterSole, frontCenterSole);

            double vectorProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.Y) - (vectorEntreTalonYEnfrente.X * vectorCentroPplantillaOlineaPlanta.Y);
            double scalarProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.X) + (vectorCentroPplantillaOlineaPlanta.Y * vectorEntreTalonYEnfrente.Y);

            double angleInRadians = System.Math.Atan2(vectorProduct, scalarProduct);
            double angle = angleInRadians * (180.0 / System.Math.PI);

            sole.Rotate(-Utility.DegToRad(angle), Plane.XY.AxisZ, heelCenterSole);

            double entireFootY = refBase.BoxMin.Y;
            double soleY = sole.BoxMin.Y;

            // Here the gap is -5, so the sole's low Y edge ends 5 units below the base's.
            double y = entireFootY - soleY - 5;

            sole.Translate(ptoTalon.X - heelCenterSole.X, y, 3);
            scene.Entities.Regen();
            scene.Invalidate();
        }

        /// <summary>
        /// The roles are swapped: the sole stays fixed and the foot is turned and moved onto it.
        /// </summary>
        public static void AdaptationFootToTemplate(Mesh foot, Mesh sole, Model scene)
        {
            Point3D ptoTalon = GetHeelCenter(sole);
            Point3D ptoEnfrente = GetFrontFootCenter(sole);

            Point3D footCenterlHeel = GetHeelCenter(foot);
            Point3D footCenterFront = GetFrontFootCenter(foot);

            // Calcular los vectores de las líneas que una los pies
            var vectorCentroPplantillaOlineaPlanta = new Vector2D(ptoTalon, ptoEnfrente);
            var vectorEntreTalonYEnfrente = new Vector2D(footCenterlHeel, footCenterFront);

            double vectorProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.Y) - (vectorEntreTalonYEnfrente.X * vectorCentroPplantillaOlineaPlanta.Y);
            double scalarProduct = (vectorCentroPplantillaOlineaPlanta.X * vectorEntreTalonYEnfrente.X) + (vectorCentroPplantillaOlineaPlanta.Y * vectorEntreTalonYEnfrente.Y);

            double angleInRadians = System.Math.Atan2(vectorProduct, scalarProduct);
            double angle = angleInRadians * (180.0 / System.Math.PI);

            // The foot turns about its own heel point, so footCenterlHeel stays valid for the X
            // offset below.
            foot.Rotate(-Utility.DegToRad(angle), Plane.XY.AxisZ, footCenterlHeel);

            double entireFootY = foot.BoxMin.Y;
            double soleY = sole.BoxMin.Y;

            double x = ptoTalon.X - footCenterlHeel.X;
            // With no gap, the foot's BoxMin.Y lands on the sole's, and Z is left unchanged.
            double y = soleY - entireFootY;

            foot.Translate(x, y, 0);
            scene.Entities.Regen();
            scene.Invalidate();
        }

        #endregion

        #region NEW METHODS

        /// <summary>
        /// Returns the visibility the matched entity had before the change. If no entity matches,
        /// the null result throws inside the try and false is returned with nothing changed.
        /// </summary>
        public static bool ShowHideEntity3D(string entityData, CustomModel model, bool show)
        {
            bool previousVisibility = false;

            try
            {
                // Matching compares EntityData.ToString() with the given text. Only the first
                // match is changed, and entities with null EntityData are skipped.
                var entity = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                previousVisibility = entity.Visible;
                entity.Visible = show;
                model.Entities.Regen();
                model.Invalidate();
            }
            catch (System.Exception) { }

            // Any exception is swallowed. If it comes from Regen or Invalidate, the value read
            // before it is still returned.
            return previousVisibility;
        }

        /// <summary>
        /// Same lookup and change as ShowHideEntity3D, with no result; a missing entity or a failed
        /// redraw is silently ignored.
        /// </summary>
        public static void ShowHideEntity2D(string entityData, CustomModel model, bool show)
        {
            try
            {
                var entity = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
                entity.Visible = show;
                model.Entities.Regen();
                model.Invalidate();
            }
            catch (System.Exception) { }
        }

        #endregion
    }
}

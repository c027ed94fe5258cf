/*
 * Removes groups of entities from an Eyeshot model. Each group is picked by the text prefix or
 * exact value of an entity's EntityData tag, or, for border points, by that tag being a Point3D.
 * Several methods pass a predicate to Entities.RemoveAll. The milling and simulation methods first
 * copy their matches into a list and then remove them one by one. Several methods also reset
 * GroupIndex to -1, and the sizer methods remove a ucVerticalSizer control from the Panel that
 * holds the model.
 */
using PrideVik.LIB.Controls;
using devDept.Eyeshot;
using System.Linq;
using System.Windows.Controls;

namespace PrideVik.LIB.Classes
{
    public static class ModelCleaner
    {
        /// <summary>
        /// Clean the entire model
        /// </summary>
        /// <param name="model"></param>
        public static void CleanTotal(Model model)
        {
            model.Entities.Clear();
            // Invalidate asks the viewport to redraw, so the emptied model stops showing old
            // geometry.
            model.Invalidate();
        }

        /// <summary>
        /// Envelope rectangles .
        /// </summary>
        /// <param name="model"></param>
        public static void ClearManipulationEntities(Model model)
        {
            // Border points go first; ClearBorderPoints also resets every entity's GroupIndex
            // before the resizer entities are removed.
            ClearBorderPoints(model);
            ClearResizeEntities(model);
        }

        /// <summary>
        /// Resizers
        /// </summary>
        /// <param name="model"></param>
        private static void ClearResizeEntities(Model model)
        {
            System.Predicate<devDept.Eyeshot.Entities.Entity> predicate = FindResizeEntities;
            model.Entities.RemoveAll(predicate);
            // Only the first ucVerticalSizer found among the parent Panel's children is removed.
            foreach (var item in (model.Parent as Panel).Children)
            {
                if (item is ucVerticalSizer)
                {
                    (model.Parent as Panel).Children.Remove(item as ucVerticalSizer);
                    // Leaving the loop right after Remove keeps the foreach from moving on over a
                    // collection it has just changed.
                    break;
                }
            }
        }

        /// <summary>
        /// This is the same control removal as in ClearResizeEntities, without touching any model
        /// entities.
        /// </summary>
        public static void RemoveVerticalSizer(Model model)
        {
            foreach (var item in (model.Parent as Panel).Children)
            {
                if (item is ucVerticalSizer)
                {
                    (model.Parent as Panel).Children.Remove(item as ucVerticalSizer);
                    break;
                }
            }
        }

        /// <summary>
        /// FilterResizeEntities.
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>

        private static bool FindResizeEntities(devDept.Eyeshot.Entities.Entity ent)
        {
            // Tags are compared with StartsWith on EntityData.ToString(), so "t-trash-3" matches;
            // "ld-resizer" has no trailing dash, so any tag starting with those letters matches.
            return ent.EntityData != null && (ent.EntityData.ToString().StartsWith("t-resizer-") || ent.EntityData.ToString().StartsWith("l-resizer-") || ent.EntityData.ToString().StartsWith("t-trash-") || ent.EntityData.ToString().StartsWith("ld-resizer") || ent.EntityData.ToString().StartsWith("t-thickness-arrow"));
        }


        public static void ClearTorsionEntitites(Model model)
        {
            System.Predicate<devDept.Eyeshot.Entities.Entity> predicate = FindTorsionEntities;
            model.Entities.RemoveAll(predicate);
            // Regen rebuilds the remaining entities' graphics before Invalidate triggers the
            // redraw.
            model.Entities.Regen();
            model.Invalidate();
        }

        private static bool FindTorsionEntities(devDept.Eyeshot.Entities.Entity ent)
        {
            // RemoveAll calls this predicate on every entity, so every entity in the model gets
            // GroupIndex -1, not only the removed ones.
            ent.GroupIndex = -1;
            return ent.EntityData != null && (ent.EntityData.ToString().StartsWith("t-sphere-") || ent.EntityData.ToString().StartsWith("t-zone-") || ent.EntityData.ToString().StartsWith("t-line-"));
        }

        public static void ClearTorsionLineAndZones(Model model)
        {
            System.Predicate<devDept.Eyeshot.Entities.Entity> predicate = FindTorsionLinesAndZonesEntities;
            model.Entities.RemoveAll(predicate);
            model.Entities.Regen();
            model.Invalidate();
        }

        private static bool FindTorsionLinesAndZonesEntities(devDept.Eyeshot.Entities.Entity ent)
        {
            ent.GroupIndex = -1;
            // Unlike FindTorsionEntities, this keeps the "t-sphere-" entities.
            return ent.EntityData != null && (ent.EntityData.ToString().StartsWith("t-zone-") || ent.EntityData.ToString().StartsWith("t-line-"));
        }

        /// <summary>
        /// Border points.
        /// </summary>
        /// <param name="model"></param>
        public static void ClearBorderPoints(Model model)
        {
            // GroupIndex is reset on every entity, including the ones that are kept.
            model.Entities.ForEach(ro => ro.GroupIndex = -1);

            System.Predicate<devDept.Eyeshot.Entities.Entity> predicate = FindBorderPointEntities;
            model.Entities.RemoveAll(predicate);
        }

        /// <summary>
        /// Find thy border points
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        private static bool FindBorderPointEntities(devDept.Eyeshot.Entities.Entity ent)
        {
            // Border points are the entities whose EntityData holds a Point3D, whatever the entity
            // type.
            return ent.EntityData != null && ent.EntityData is devDept.Geometry.Point3D;
        }
        internal static void ClearMillingCorrections(CustomModel model)
        {
            // ToList takes a snapshot, so removing entities in the loop below does not alter the
            // sequence being enumerated.
            var millingCorrections = model.Entities.Where(ro => ro.EntityData!= null && ro.EntityData.ToString().StartsWith("MillingCorrection_")).ToList();
           

            foreach (var item in millingCorrections)
            {
                model.Entities.Remove(item);
            }
        }

        internal static void RemoveUnusedHollowings(CustomModel model)
        {
            // Only the first entity carrying either hollowing tag is removed, matched by exact
            // value rather than prefix; any further ones stay.
            var hollowing = model.Entities.FirstOrDefault(ro => ro.EntityData != null && (ro.EntityData.ToString() == "MillingCorrection_Hollowing" || ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing"));
            if(hollowing != null) model.Entities.Remove(hollowing);
        }

        internal static void ClearInsoleFillingSimulation(CustomModel model)
        {
            var simulations = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped_base_insole_simulation").ToList();

            foreach (var item in simulations)
            {
                if (item != null)
                {
                    model.Entities.Remove(item);
                    // Regen and Invalidate run after each single removal, so the model is
                    // regenerated once per matching simulation.
                    model.Entities.Regen();
                    model.Invalidate();
                }
            }
        }
    }
}

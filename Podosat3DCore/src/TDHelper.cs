/*
 * Loads OBJ, STL and image files into an Eyeshot Model as entities tagged through EntityData, then
 * finds, shows, hides, colours, removes and moves them by that tag. Correction pieces are stacked
 * along Z by their Order relative to the "template" entity. IsCrossingItem's XY bounding-box test
 * decides which earlier pieces must be lifted. Foot and sole meshes are aligned through heel and
 * forefoot points sampled from vertex bands at fixed fractions of their Y length, and hollowing
 * cylinders are placed at offsets from the template's bounds. Materials are added to a model by
 * name, at most once each, and later referenced by that name.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using P7DataCenter;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Podosat3DCore.Core
{
    public static class TDHelper
    {
        #region General Methods
        /// <summary>
        /// Builds AppointmentRoot\appointmentID\Scans\ plus only the file name of brutPath,
        /// dropping its folders; "D:\in\left.obj" with "A1" gives
        /// AppointmentRoot\A1\Scans\left.obj. No file is copied or checked.
        /// </summary>
        public static string GetScanPathFor3D(string brutPath, string appointmentID)
        {
            string rootPath = Path.Combine(PodosatControls.Tools.AppointmentRoot, appointmentID) + @"\Scans\";
            string destination = Path.GetFileName(brutPath);
            return rootPath + destination;
        }
        /// <summary>The folder of a 2D acquisition's pictures, where 006 and 024 write them: Podograph or VisioScans of its appointment.</summary>
        public static string GetImagesPathFor2D(P7DataCenter.WorkshopAcquisitions acquisition)
        {
            // Trimming trailing slashes makes GetFileName return the last folder of Acq_ObjectPath
            // rather than an empty string, so "X\Shots\" gives "Shots". Any Acq_Source other than
            // "Visio" is used unchanged as the folder name.
            return Path.Combine(PodosatControls.Tools.AppointmentRoot, acquisition.Acq_AppointmentID, acquisition.Acq_Source == "Visio" ? "VisioScans" : acquisition.Acq_Source, Path.GetFileName(acquisition.Acq_ObjectPath.TrimEnd('\\', '/')));
        }
        /// <summary>
        /// Reads an OBJ file into the scene and returns the last entity in the scene's list, taken
        /// as the one just added. Only that entity is tagged with entityData, painted
        /// LightSlateGray per entity and moved 10 units down in Z. If the file yields several
        /// entities, the others stay as AddToScene left them. Any exception is logged and gives
        /// null.
        /// </summary>
        public static Entity AddObjToScene(Model scene, string fileName, string entityData)
        {
            try
            {
                devDept.Eyeshot.Translators.ReadOBJ read = new ReadOBJ(fileName);
                if (read != null)
                {
                    read.DoWork();
                    read.AddToScene(scene);
                    scene.SetView(viewType.Top);
                    scene.Entities[scene.Entities.Count - 1].EntityData = entityData;
                    scene.Entities[scene.Entities.Count - 1].Color = Color.LightSlateGray;
                    scene.Entities[scene.Entities.Count - 1].ColorMethod = colorMethodType.byEntity;
                    scene.Entities[scene.Entities.Count - 1].Translate(0.0, 0.0, -10.0);
                    scene.Entities.Regen();
                    scene.Invalidate();
                    scene.InvalidateVisual();
                    scene.ZoomFit();
                    return scene.Entities[scene.Entities.Count - 1];
                }
                return null;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "AddObjToScene");
                return null;
            }
        }
        /// <summary>
        /// Adds the bitmap as a non-selectable Picture on the XY plane, first one unit per pixel,
        /// shifted left by half its width. It is then scaled by 0.179 in X and 0.169 in Y and moved
        /// 20 along Y and 25 down in Z, so a 1000 by 800 pixel image ends 179 by 135.2 units. Any
        /// exception, such as an unreadable file, is logged and returns null.
        /// </summary>
        public static Entity AddImageToScene(Model model, string fileName, string entityData)
        {
            try
            {
                Image img = Image.FromFile(fileName);
                Picture _picture = new Picture(Plane.XY, img.Width, img.Height, img, false)
                {
                    Selectable = false,
                    EntityData = entityData
                };
                model.Entities.Add(_picture);
                _picture.DrawEdge = false;
                _picture.Translate(-(_picture.BoxMax.X - _picture.BoxMin.X) / 2, 0, 0);

                _picture.Scale(0.179, 0.169, 1);
                _picture.Translate(0, 20, -25);

                model.Entities.Regen();
                model.Invalidate();
                model.SetView(viewType.Top);
                model.ZoomFit();
                return _picture;
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "AddImageToScene");
                return null;
            }
        }
        /// <summary>
        /// Same load-and-tag pattern as AddObjToScene for an STL file, but the last entity is
        /// coloured Transparent and not moved. The result is cast to Mesh, so it is null when that
        /// entity is not a Mesh. There is no try block, so read errors reach the caller.
        /// </summary>
        public static Mesh AddSTLToScene(Model scene, string fileName, string entityData,bool transparent=false)
        {
            devDept.Eyeshot.Translators.ReadSTL read = new ReadSTL(fileName);
            if (read != null)
            {
                read.DoWork();
                read.AddToScene(scene);
                scene.SetView(viewType.Top);
                scene.Entities[scene.Entities.Count - 1].EntityData = entityData;
                scene.Entities[scene.Entities.Count - 1].Color = Color.Transparent;
                scene.Entities[scene.Entities.Count - 1].ColorMethod = colorMethodType.byEntity;
                scene.Invalidate();
                scene.InvalidateVisual();
                scene.Entities.Regen();
                scene.ZoomFit();
                return scene.Entities[scene.Entities.Count - 1] as Mesh;
            }
            return null;
        }
        /// <summary>
        /// Stacks correction pieces along Z by ascending Order, ignoring Codes starting with
        /// "Hollowing-" and the "template" entry itself. Without thermo, pieces after the template
        /// hang below it and lose their material. Pieces at or before it sit on Z = 0, get their
        /// last material back and push up every already placed piece overlapping them. With thermo,
        /// every piece takes that second path, with no template and no material handling.
        /// </summary>
        public static void ArrangePieces(Model scene, List<Correction> entities,bool thermo)
        {
            List<Correction> appliedList = new List<Correction>();
            if (!thermo)
            {
                // Only the first "template" entry is used; with none, the non-thermo branch moves
                // nothing but the scene is still regenerated.
                var template = entities.FirstOrDefault(ro => ro.Code == "template");
                if (template != null)
                {
                    foreach (var item in entities.Where(ro => !ro.Code.StartsWith("Hollowing-")).OrderBy(ro => ro.Order))
                    {
                        if (item.Code != "template")
                        {
                            if (item.Order > template.Order)
                            {
                                // Worked case: template BoxMin.Z -3 and piece BoxMax.Z 5 give a
                                // shift of -8, so the piece's top touches the template's bottom.
                                item.EntityObject.Translate(0.0, 0.0, template.EntityObject.BoxMin.Z - item.EntityObject.BoxMax.Z);
                                // The name is saved before RemoveMaterial so a later call that
                                // places this piece at or before the template again can reapply
                                // it.
                                if (item.EntityObject.MaterialName != null)
                                {
                                    item.LastDefinedMaterialName = item.EntityObject.MaterialName;
                                }                                
                                item.EntityObject.RemoveMaterial();
                                // CanApplyMaterial stays false while the piece sits under the
                                // template; the other path sets it back to true.
                                item.CanApplyMaterial = false;
                            }
                            else
                            {
                                item.CanApplyMaterial = true;
                                item.EntityObject.Translate(0.0, 0.0, 0 - item.EntityObject.BoxMin.Z);

                                if (!string.IsNullOrEmpty(item.LastDefinedMaterialName))
                                {
                                    // ApplyMaterial finds the entity by item.Code as its
                                    // EntityData, so the Code must equal that tag for the material
                                    // to come back.
                                    ApplyMaterial(scene, item.Code, item.LastDefinedMaterialName);
                                }

                                // Each new piece starts on Z = 0 and every earlier piece crossing
                                // it is raised by its height, so lower Orders end on top:
                                // overlapping pieces of height 3 then 4 leave the first at
                                // BoxMin.Z 4 and the second at 0.
                                foreach (Correction pieceApplied in appliedList)
                                {
                                    // Crossing is tested one way: a vertex of the placed piece
                                    // must lie strictly inside the new piece's XY box.
                                    if (IsCrossingItem(pieceApplied.EntityObject, item.EntityObject))
                                    {
                                        pieceApplied.EntityObject.Translate(0.0, 0.0, item.EntityObject.BoxMax.Z - item.EntityObject.BoxMin.Z);
                                    }
                                }
                                appliedList.Add(item);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same bottom-up stacking as the non-thermo path, applied to every non-template
                // piece regardless of Order.
                foreach (var item in entities.Where(ro => !ro.Code.StartsWith("Hollowing-")).OrderBy(ro => ro.Order))
                {
                    if (item.Code != "template")
                    {
                        item.EntityObject.Translate(0.0, 0.0, 0 - item.EntityObject.BoxMin.Z);
                        foreach (Correction pieceApplied in appliedList)
                        {
                            if (IsCrossingItem(pieceApplied.EntityObject, item.EntityObject))
                            {
                                pieceApplied.EntityObject.Translate(0.0, 0.0, item.EntityObject.BoxMax.Z - item.EntityObject.BoxMin.Z);
                            }
                        }
                        appliedList.Add(item);
                    }
                }
            }

            scene.Entities.Regen();
            scene.Invalidate();
        }
        /// <summary>
        /// Treats the last entity as a newly added piece and raises it by the full height of each
        /// other tagged entity it overlaps in XY. Skipped: "template", "scan", tags containing
        /// "hollowing" in any case, untagged entities and those sharing the piece's tag. Lifts add
        /// up, so crossing pieces 3 and 4 tall raise it 7. The last entity must be a Mesh with
        /// EntityData set, as there is no try block.
        /// </summary>
        public static void SetLastAddedPiecesZPosition(CustomModel model)
        {
            Mesh piece = model.Entities[model.Entities.Count - 1] as Mesh;
            foreach (var item in model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() != "template" && ro.EntityData.ToString() != piece.EntityData.ToString() && ro.EntityData.ToString() != "scan" && !ro.EntityData.ToString().ToLower().Contains("hollowing")).ToList())
            {
                if (TDHelper.IsCrossingItem(piece, item as Mesh))
                {
                    piece.Translate(0, 0, item.BoxMax.Z - item.BoxMin.Z);
                }
            }
            TDHelper.RefreshScene(model, true);
            // ZoomWindow is set after the refresh, so the fitted view is in place before the user
            // can drag a zoom window.
            model.ActionMode = actionType.ZoomWindow;
        }
        /// <summary>
        /// True as soon as one vertex of m1 lies strictly inside m2's bounding box in XY; Z is
        /// ignored. The test is not symmetric, a vertex exactly on a box edge does not count, and
        /// an m1 whose few vertices all lie outside a smaller m2 can still give false.
        /// </summary>
        private static bool IsCrossingItem(Mesh m1, Mesh m2)
        {
            bool res = false;
            foreach (var item in m1.Vertices)
            {
                if (item.X < m2.BoxMax.X && item.X > m2.BoxMin.X && item.Y < m2.BoxMax.Y && item.Y > m2.BoxMin.Y)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }
        /// <summary>
        /// Turns the mesh 180 degrees about an axis parallel to Y through the point GetArea
        /// reports, mirroring X and Z around that point while Y stays. The returned area is not
        /// used, and the entity must be a Mesh.
        /// </summary>
        public static void FlipY(Entity entity)
        {
            var c = (entity as Mesh).GetArea(out Point3D p);
            entity.Rotate(Utility.DegToRad(180), devDept.Geometry.Plane.XY.AxisY, p);
        }
        /// <summary>
        /// Removes only the first entity whose EntityData string equals entityData; if none
        /// matches, nothing is refreshed.
        /// </summary>
        public static void RemoveEntityFromScene(CustomModel scene, string entityData)
        {
            Entity item = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData).FirstOrDefault();
            if (item != null)
            {
                scene.Entities.Remove(item);
                scene.Invalidate();
                scene.Entities.Regen();
            }
        }
        /// <summary>
        /// Removes every tagged entity except "scan", including the template and hollowing markers;
        /// untagged entities stay. ToList copies the matches first so the collection is not changed
        /// while it is being enumerated.
        /// </summary>
        public static void ClearAllPieces(CustomModel scene)
        {
            foreach (var item in scene.Entities.Where(ro=>ro.EntityData != null && ro.EntityData.ToString() != "scan").ToList())
            {
                scene.Entities.Remove(item);
            }
            scene.Invalidate();
            scene.Entities.Regen();
        }
        /// <summary>
        /// Compares EntityData.ToString() with entityData exactly, case included, and returns the
        /// first match or null. The show, hide and material methods and SetHollowingPositionByType
        /// find their entity through here.
        /// </summary>
        public static Entity GetEntityByData(Model scene, string entityData)
        {
            return scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == entityData);
        }
        /// <summary>
        /// Turns the foot so its heel-to-forefoot direction is parallel to the sole's, using the
        /// signed angle from atan2(cross, dot). It then shifts the foot so the heel X values match
        /// and the minimum Y values line up. The foot's heel centre is taken again after the
        /// rotation, so deltaX uses the foot's heel X once it has been turned.
        /// </summary>
        public static void MatchPosition(Model scene, Entity foot, Entity sole, bool oriantation = false)
        {
            // c2 keeps only X and Y of the sole's heel point; v1 runs heel to forefoot on the
            // sole, v2 on the foot.
            Point2D c2 = TDHelper.GetHeelCenter(sole as Mesh);
            Point3D fc2 = TDHelper.GetFrontFootCenter(sole as Mesh);

            Point3D c1 = TDHelper.GetHeelCenter(foot as Mesh);
            Point3D fc1 = TDHelper.GetFrontFootCenter(foot as Mesh);

            Vector2D v1 = new Vector2D(c2, fc2);
            Vector2D v2 = new Vector2D(c1, fc1);

            double cross = v1.X * v2.Y - v2.X * v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            // Worked case: sole direction (0, 1) and foot direction (1, 1) give cross -1 and dot
            // 1, so angle -45; rotating the foot by +45 degrees turns (1, 1) onto (0, 1.41).
            double angle = Math.Atan2(cross, dot) * 180 / Math.PI;

            foot.Rotate(-Utility.DegToRad(angle), devDept.Geometry.Plane.XY.AxisZ);
            c1 = TDHelper.GetHeelCenter(foot as Mesh);

            var y1 = foot.BoxMin.Y;
            var y2 = sole.BoxMin.Y;

            // Example: a turned foot with heel X 12 and BoxMin.Y -5 against a sole with heel X 20
            // and BoxMin.Y 0 is moved by (8, 5, 0).
            double deltaX = c2.X - c1.X;
            foot.Translate(deltaX, y2 - y1, 0);
            scene.Entities.Regen();
            scene.Invalidate();
        }
        /// <summary>
        /// The heel level sits 1/7 of the Y length above BoxMin.Y, 40 for a mesh 280 long. Vertices
        /// within 2 units of that level form a band, the middle of the band's X extent is taken,
        /// and the first band vertex within 2 units of that X is returned. The result is null when
        /// none is that close, and Max throws on an empty band.
        /// </summary>
        public static Point3D GetHeelCenter(Mesh mesh)
        {
            var hmax = mesh.BoxMax.Y;
            var hmin = mesh.BoxMin.Y;
            var hd = hmax - hmin;
            var deltahd = hd * 0.1428571428571429;
            var vertMinMax = (from ro in mesh.Vertices orderby (ro.Y) select ro).ToList();
            var heelLevel = deltahd + mesh.BoxMin.Y;

            var heelPoints = (from ro in mesh.Vertices where ro.Y >= heelLevel - 2 && ro.Y <= heelLevel + 2 select ro).ToList();

            // Example: band X from -30 to 50 gives xCenter 10, so the first vertex in Vertices
            // order with X between 8 and 12 is returned, not the nearest one.
            double xCenter = (heelPoints.Max(ro => ro.X) + heelPoints.Min(ro => ro.X)) / 2d;

            return (from ro in heelPoints where ro.X >= xCenter - 2 && ro.X <= xCenter + 2 select ro).FirstOrDefault();
        }
        /// <summary>
        /// The level is 0.607142857 of the Y length, which is 170 for a 280 long mesh. It is
        /// measured from BoxMin.Y, as the heel level is.
        /// </summary>
        public static Point3D GetFrontFootCenter(Mesh mesh)
        {
            var hmax = mesh.BoxMax.Y;
            var hmin = mesh.BoxMin.Y;
            var hd = hmax - hmin;
            var deltahd = hd * 0.6071428571428571;
            var frontFootLevel = deltahd + mesh.BoxMin.Y;

            // Same band sampling as GetHeelCenter: 2 units each side of the level, the midpoint of
            // the band's X extent, then the first vertex within 2 units of it; the same null and
            // empty-band cases apply.
            var frontPoints = (from ro in mesh.Vertices where ro.Y >= frontFootLevel - 2 && ro.Y <= frontFootLevel + 2 select ro).ToList();

            double xCenter = (frontPoints.Max(ro => ro.X) + frontPoints.Min(ro => ro.X)) / 2d;

            return (from ro in frontPoints where ro.X >= xCenter - 2 && ro.X <= xCenter + 2 select ro).FirstOrDefault();
        }
        /// <summary>
        /// Adds a textured material from MaterialRoot + materialName + ".png" only if no material
        /// of that name exists, so forTemplate matters only on the first call for a name. Template
        /// materials get diffuse alpha 220 and others 255. AccurateTransparency is turned off only
        /// when a material is added, and any exception is logged.
        /// </summary>
        public static void AddMaterialToScene(CustomModel scene,string materialName,bool forTemplate = false)
        {
            try
            {
                if (!scene.Materials.Any(ro => ro.Name == materialName))
                {
                    scene.AccurateTransparency = false;
                    Image img = PodosatControls.Tools.GetImageWithoutBlocking(PrideVik.LIB.Classes.Tools.MaterialRoot + materialName + ".png");
                    Material m = new Material(materialName, img);
                    if (forTemplate)
                    {
                        m.Diffuse = Color.FromArgb(220, Color.White);
                    }
                    else
                    {
                        m.Diffuse = Color.FromArgb(255, Color.White);
                    }                  
                    scene.Materials.Add(m);
                }
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "AddMaterialToScene");
            }
        }
        /// <summary>
        /// Applies the material to the tagged mesh and records the name in MaterialName, which
        /// ArrangePieces copies into LastDefinedMaterialName before removing a material. A missing
        /// or non-Mesh entity raises inside the try and is only logged.
        /// </summary>
        public static void ApplyMaterial(Model model, string entityData, string materialName)
        {
            try
            {
                Entity item = GetEntityByData(model, entityData);
                (item as Mesh).ApplyMaterial(materialName);
                item.MaterialName = materialName;
                model.Entities.Regen();
                model.Invalidate();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "ApplyMaterial");
            }
        }
        /// <summary>
        /// Returns the visibility the entity had before the change; when no entity matches, the
        /// failure is logged and false is returned.
        /// </summary>
        public static bool ShowHideEntity3D(string entityData, CustomModel model, bool show)
        {
            bool visibility = false;
            try
            {
                var item = GetEntityByData(model, entityData);
                visibility = item.Visible;
                item.Visible = show;  
                model.Entities.Regen();
                model.Invalidate();
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "ShowHideEntity3D");
            }
            return visibility;
        }
        /// <summary>
        /// There is no null check or try, so an unmatched entityData throws to the caller.
        /// </summary>
        public static bool IsEntityVisible(Model model, string entityData)
        {
            return GetEntityByData(model, entityData).Visible;
        }
        /// <summary>
        /// Unlike ShowHideEntity3D, a missing entity is skipped without a refresh and nothing is
        /// returned.
        /// </summary>
        public static void ShowHideEntity2D(string entityData, CustomModel model, bool show)
        {
            try
            {
                var item = GetEntityByData(model, entityData);
                if (item != null)
                {
                    item.Visible = show;
                    model.Entities.Regen();
                    model.Invalidate();
                }
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "ShowHideEntity2D");
            }
        }
        /// <summary>
        /// Gives every tagged Mesh except "scan" the "transparent" material that
        /// AddTransparentMaterialToScene registers; untagged meshes and other entity types keep
        /// their look.
        /// </summary>
        public static void TracedMode(CustomModel model)
        {
            try
            {
                foreach (var item in model.Entities)
                {
                    if ((item is Mesh) && item.EntityData != null && item.EntityData.ToString() != "scan")
                    {
                        (item as Mesh).ApplyMaterial("transparent");
                    }
                }
                model.Entities.Regen();
                model.Invalidate();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "TracedMode");
            }
        }
        /// <summary>
        /// Applies materialName to one tagged Mesh; a missing or non-Mesh entity is skipped, but
        /// the model is still refreshed.
        /// </summary>
        public static void MaterialMode(CustomModel model,string entityData, string materialName)
        {
            try
            {
                var item = GetEntityByData(model,entityData);
                if ((item is Mesh))
                {
                    (item as Mesh).ApplyMaterial(materialName);
                }
                model.Entities.Regen();
                model.Invalidate();
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "TracedMode");
            }
        }
        /// <summary>
        /// Adds "transparent" from SystemFilesRoot once per model, with the same alpha 220 as
        /// template materials; later calls change nothing.
        /// </summary>
        public static void AddTransparentMaterialToScene(Model model)
        {
            try { 
                if (!model.Materials.Any(ro => ro.Name == "transparent"))
                {
                    model.AccurateTransparency = false;
                    Material m = new Material("transparent", Image.FromFile(PodosatControls.Tools.SystemFilesRoot + "transparent.png"));
                    m.Diffuse = Color.FromArgb(220, Color.White);
                    model.Materials.Add(m);
                }
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "AddTransparentMaterialToScene");
            }
        }
        /// <summary>
        /// Same once-per-name pattern for "WoodPattern", loaded from a JPEG at full alpha 255.
        /// </summary>
        public static void AddWoodenMaterialToScene(Model model)
        {
            try
            {
                if (!model.Materials.Any(ro => ro.Name == "WoodPattern"))
                {
                    model.AccurateTransparency = false;
                    Material m = new Material("WoodPattern", Image.FromFile(PodosatControls.Tools.SystemFilesRoot + "WoodPattern.jpg"));
                    m.Diffuse = Color.FromArgb(255, Color.White);
                    model.Materials.Add(m);
                }
            }
            catch (Exception ex)
            {
                LogManager.ParseError(ex, "AddWoodPatternMaterialToScene");
            }
        }
        /// <summary>
        /// Applies the negated DeltaRotation about Z and then the shift (-DeltaX, -DeltaY) to the
        /// model's first entity, read as a Picture, and to the correction's entity. Rotation comes
        /// first because the pivots are fixed points: shifting first would turn the entities about
        /// a different spot. The picture turns about GetPivotPoint, the correction entity about its
        /// stored PivotPoint.
        /// </summary>
        public static void OriantationOfFeet2D(Model model, Correction correction)
        {
            var pivotPoint = Correction.GetPivotPoint(model.Entities[0] as Picture);
            model.Entities[0].Rotate(-Utility.DegToRad(correction.DeltaRotation), devDept.Geometry.Plane.XY.AxisZ, pivotPoint);
            model.Entities[0].Translate(-correction.DeltaX, -correction.DeltaY, 0);
            correction.EntityObject.Rotate(-Utility.DegToRad(correction.DeltaRotation), devDept.Geometry.Plane.XY.AxisZ, correction.PivotPoint);
            correction.EntityObject.Translate(-correction.DeltaX, -correction.DeltaY, 0);
            model.Entities.Regen();
            model.Invalidate();
        }
        /// <summary>
        /// Same steps as OriantationOfFeet2D, with the first entity passed to GetPivotPoint as a
        /// plain Entity rather than a Picture.
        /// </summary>
        public static void OriantationOfFeet3D(Model model, Correction correction)
        {
            var pivotPoint = Correction.GetPivotPoint(model.Entities[0]);
            model.Entities[0].Rotate(-Utility.DegToRad(correction.DeltaRotation), devDept.Geometry.Plane.XY.AxisZ, pivotPoint);
            model.Entities[0].Translate(-correction.DeltaX, -correction.DeltaY, 0);
            correction.EntityObject.Rotate(-Utility.DegToRad(correction.DeltaRotation), devDept.Geometry.Plane.XY.AxisZ,correction.PivotPoint);
            correction.EntityObject.Translate(-correction.DeltaX, -correction.DeltaY, 0);
            model.Entities.Regen();
            model.Invalidate();
        }
        // useBoundsDefaultCPlanes: the stand-in viewport keeps no clipping planes to fit, so the flag changes nothing here.
        public static void RefreshScene(Model model, bool zoomFit = false, bool useBoundsDefaultCPlanes = false)
        {
            model.Entities.Regen();
            model.Invalidate();
            model.InvalidateVisual();
            if (zoomFit)
            {
                model.ZoomFit();
            }
        }
        /// <summary>
        /// Signed angle in degrees, in (-180, 180], turning v1 onto v2 in XY; Z is ignored.
        /// Example: v1 (1, 0) and v2 (0, 1) give cross 1 and dot 0, so 90, and swapping them gives
        /// -90.
        /// </summary>
        public static double CalculateAngle2D(Vector3D v1, Vector3D v2)
        {
            double cross = v1.X * v2.Y - v2.X *v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            return Math.Atan2(cross, dot) * 180 / Math.PI;
        }
        /// <summary>
        /// Same formula, with each point read as a vector from the origin.
        /// </summary>
        public static double CalculateAngle2D(Point3D v1, Point3D v2)
        {
            double cross = v1.X * v2.Y - v2.X * v1.Y;
            double dot = v1.X * v2.X + v1.Y * v2.Y;
            return Math.Atan2(cross, dot) * 180 / Math.PI;
        }
        #endregion
        #region Insritep specific
        /// <summary>
        /// Builds a hollowing marker: a cylinder with radius 8, height 0.2 and 50 slices, stretched
        /// 1.2 times in Y into an oval about 16 by 19.2. It is coloured Transparent and tagged, but
        /// not added to any model.
        /// </summary>
        public static Entity CreateHollowingEntity(string entityData)
        {
            Mesh hollowingObject = Mesh.CreateCylinder(8, 0.2, 50);
            hollowingObject.Color = Color.Transparent;
            hollowingObject.ColorMethod = colorMethodType.byEntity;
            hollowingObject.Scale(1, 1.2, 1);
            hollowingObject.EntityData = entityData;

            return hollowingObject;
        }
        /// <summary>
        /// Moves entity by an offset from the "template" bounds for types m1 to m5 and "talon",
        /// compared case-insensitively. Translate is relative, so the offsets equal positions only
        /// for an entity starting at the origin. Without a template or for an unknown type nothing
        /// moves, yet the finally block still regenerates the model.
        /// </summary>
        public static void SetHollowingPositionByType(Model model, Entity entity, string hollowingType, bool left)
        {
            try
            {
                double x, y;                
                var template = GetEntityByData(model, "template");
                if (template == null)
                {
                    return;
                }
                hollowingType = hollowingType.ToLower();
                if (hollowingType == "m1")
                {
                    if (left)
                    {
                        // Example for m1: template X from -50 to 50 and a Y length of 270 give x
                        // 34 on the left and -34 on the right. y is 180, two thirds of the length
                        // and not offset by BoxMin.Y, with a lift of 10 in Z.
                        x = template.BoxMax.X - 16;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 2;
                        entity.Translate(x, y, 10);
                    }
                    else
                    {
                        x = template.BoxMin.X + 16;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 2;
                        entity.Translate(x, y, 10);
                    }
                }
                else if (hollowingType == "m2")
                {
                    if (left)
                    {
                        // m2 to m4 take x from the template's width, not from BoxMin.X. For a
                        // width of 100, m2 gives 62 or 38, m3 45 or 55, and m4 about 26.3 or 72.5.
                        x = (template.BoxMax.X - template.BoxMin.X) / 2 + 12;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 2;
                        entity.Translate(x, y, 10);
                    }
                    else
                    {
                        x = (template.BoxMax.X - template.BoxMin.X) / 2 - 12;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 2;
                        entity.Translate(x, y, 10);
                    }
                }
                else if (hollowingType == "m3")
                {
                    if (left)
                    {
                        x = (template.BoxMax.X - template.BoxMin.X) / 2 - 5;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.96;
                        entity.Translate(x, y, 10);
                    }
                    else
                    {
                        x = (template.BoxMax.X - template.BoxMin.X) / 2 + 5;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.96;
                        entity.Translate(x, y, 10);
                    }
                }
                else if (hollowingType == "m4")
                {
                    if (left)
                    {
                        x = (template.BoxMax.X - template.BoxMin.X) / 3.8;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.85;
                        entity.Translate(x, y, 10);
                    }
                    else
                    {
                        x = (template.BoxMax.X - template.BoxMin.X) / 1.38;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.85;
                        entity.Translate(x, y, 10);
                    }
                }
                else if (hollowingType == "m5")
                {
                    if (left)
                    {
                        x = template.BoxMin.X + 12;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.7; ;
                        entity.Translate(x, y, 0);
                    }
                    else
                    {
                        x = template.BoxMax.X - 12;
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 3 * 1.7;
                        entity.Translate(x, y, 10);
                    }
                }
                else if (hollowingType == "talon")
                {
                    if (left)
                    {
                        // y is a sixth of the template length, and x lies 12 inside the outermost
                        // X of template vertices within 5 units of that y. For a length of 270, y
                        // is 45; if those vertices reach X 48, the left marker goes to x 36. An
                        // empty band makes Max throw, which is logged.
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 6;
                        x = template.Vertices.Where(ro => ro.Y >= y - 5 && ro.Y <= y + 5).Max(ro => ro.X) - 12;
                        entity.Translate(x, y, 10);
                    }
                    else
                    {
                        y = (template.BoxMax.Y - template.BoxMin.Y) / 6;
                        x = template.Vertices.Where(ro => ro.Y >= y - 5 && ro.Y <= y + 5).Min(ro => ro.X) + 12;
                        entity.Translate(x, y, 10);
                    }
                }
            }
            catch(Exception ex)
            {
                LogManager.ParseError(ex, "SetHollowingPositionByType");
            }
            finally
            {
                model.Entities.Regen();
                model.Invalidate();
            }            
        }
        #endregion
        #region Inserole Specific
        /// <summary>
        /// Scales the piece in X and Y one size step at a time toward refSize. Below it, the
        /// collapsing rates of each size from shoeSize up to refSize - 1 are applied; above it, the
        /// expansion rates of each size from shoeSize down to refSize + 1. Size 40 with refSize 42
        /// multiplies by the rates of 40 and 41. Missing rows are skipped, Z is never scaled, and a
        /// null shoeSize or other exception ends the method silently.
        /// </summary>
        public static void RedimensionTemplate(byte? shoeSize, Mesh piece, int refSize = 42)
        {
            try
            {
                var templatesCoeffs = PodosatDataProvider.GetTemplateCoeficients();
                var size = shoeSize.Value;
                if (size < refSize)
                {
                    while (size < refSize)
                    {
                        var coeffItem = templatesCoeffs.FirstOrDefault(ro => ro.Coef_Size == size);
                        if (coeffItem != null)
                        {
                            piece.Scale(Convert.ToDouble(coeffItem.Coef_WidthCollapsingRate), Convert.ToDouble(coeffItem.Coef_LengthCollapsingRate), 1);
                        }
                        size++;
                    }
                }
                else if (size > refSize)
                {
                    while (size > refSize)
                    {
                        var coeffItem = templatesCoeffs.FirstOrDefault(ro => ro.Coef_Size == size);
                        if (coeffItem != null)
                        {
                            piece.Scale(Convert.ToDouble(coeffItem.Coef_WidthExpansionRate), Convert.ToDouble(coeffItem.Coef_LengthExpansionRate), 1);
                        }
                        size--;
                    }
                }
            }
            catch(Exception)
            {

            }
        }
        /// <summary>
        /// Picks the first row whose Size_Size equals the target or the target plus one; bySize
        /// uses desiredSize directly, otherwise GetPieceSizeFromShoeSize converts it first. With a
        /// row found, X is scaled by its Size_Width over that of the row named by its Size_RefSize,
        /// and Y likewise by Size_Height. Nothing happens if that reference row is missing, and
        /// exceptions end the method silently.
        /// </summary>
        public static void RedimensionPiece(Mesh piece, int desiredSize, List<PieceSize> availableSizes, bool bySize, bool ApplyEvenIfNotCorrespondingSize)
        {
            try
            {
                PodosatControls.Podosat7WebService.PieceSize desiredItem;
                if (bySize)
                {
                    desiredItem = availableSizes.FirstOrDefault(ro => ro.Size_Size == desiredSize || ro.Size_Size == desiredSize+1);
                }
                else
                {
                    var size = Convert.ToByte(ApplicationHelper.GetPieceSizeFromShoeSize(desiredSize));
                    desiredItem = availableSizes.FirstOrDefault(ro => ro.Size_Size == size || ro.Size_Size == size + 1);
                }
                // Fallback with the flag set and at least two rows. A target below the smallest
                // size steps up to it, scaling X and Y each step by the width ratio of the two
                // smallest rows. Otherwise it steps down to the largest using the two largest
                // rows. Smallest rows 36 and 38 with widths 90 and 95 and a target of 34 scale by
                // 90/95 twice. A target between sizes changes nothing.
                if (desiredItem == null)
                {
                    if (ApplyEvenIfNotCorrespondingSize)
                    {
                        int d = desiredSize;
                        if (!bySize)
                        {
                            d = ApplicationHelper.GetPieceSizeFromShoeSize(desiredSize);
                        }
                        if (availableSizes.Count > 1)
                        {
                            var max = availableSizes.Max(ro => ro.Size_Size);
                            var min = availableSizes.Min(ro => ro.Size_Size);
                            if (d < min)
                            {
                                var x_item = availableSizes.OrderBy(ro => ro.Size_Size).ToList()[0];
                                var x_ItemNext = availableSizes.OrderBy(ro => ro.Size_Size).ToList()[1];
                                double wRate = Convert.ToDouble(x_item.Size_Width / x_ItemNext.Size_Width);
                                double lRate = Convert.ToDouble(x_item.Size_Height / x_ItemNext.Size_Height);
                                while (d < x_item.Size_Size)
                                {
                                    piece.Scale(wRate, wRate, 1);
                                    d++;
                                }
                            }
                            else
                            {
                                var x_item = availableSizes.OrderByDescending(ro => ro.Size_Size).ToList()[0];
                                var x_ItemNext = availableSizes.OrderByDescending(ro => ro.Size_Size).ToList()[1];
                                double wRate = Convert.ToDouble(x_item.Size_Width / x_ItemNext.Size_Width);
                                double lRate = Convert.ToDouble(x_item.Size_Height / x_ItemNext.Size_Height);
                                while (d > x_item.Size_Size)
                                {
                                    piece.Scale(wRate, wRate, 1);
                                    d--;
                                }
                            }
                        }
                    }
                }
                if (desiredItem != null)
                {
                    var currentItem = availableSizes.FirstOrDefault(ro => ro.Size_Size == desiredItem.Size_RefSize);
                    if (currentItem != null)
                    {
                        double rateWidth = Convert.ToDouble(desiredItem.Size_Width / currentItem.Size_Width);
                        double rateHeigth = Convert.ToDouble(desiredItem.Size_Height / currentItem.Size_Height);
                        piece.Scale(rateWidth, rateHeigth, 1);
                    }
                }
                
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}

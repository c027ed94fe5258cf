/*
 * Builds milling-ready positive and negative insole meshes inside an Eyeshot model. It takes a
 * tagged base mesh, lowers it onto correction pieces and reshapes, cuts or boolean-combines it,
 * with STL round trips under a working root where MeshLab helpers smooth or remesh the geometry.
 * Entities are found by their EntityData tag strings such as "warped-base", "MillingCorrection…",
 * "welded" and "thermo-base". Many steps clear the model and reload the result from disk, so later
 * steps reach it as Entities[0] or as the last entity. The save helpers reuse fixed file names
 * under root (welded.stl, result.stl, forpointcloud.stl), so successive calls overwrite each
 * other's output.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using IxMilia.Stl;
using MoreLinq.Extensions;
using Newtonsoft.Json;
using P7DataCenter;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Point3D = devDept.Geometry.Point3D;
using Region = devDept.Eyeshot.Entities.Region;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Holds no state of its own; everything it works on lives in the passed Model and in files
    /// under the root folder, and root is concatenated without a separator, so it must end with
    /// one.
    /// </summary>
    internal static class PositifHelper
    {
        /// <summary>
        /// Writes a boundary-smoothed copy named "Positif" plus the input's extension next to the
        /// input file and returns its path, e.g. C:\scan\foot.stl gives C:\scan\Positif.stl. On any
        /// exception the error is reported and the literal string "error" comes back instead of a
        /// path, so callers must test for it.
        /// </summary>
        public static string SmoothBoundries(string input)
        {
            try
            {
                string extension = Path.GetExtension(input);
                string directory = Path.GetDirectoryName(input);
                // Path.GetDirectoryName returns the folder without a trailing separator, so one is
                // added before the file name is appended.
                if (!directory.EndsWith("\\"))
                    directory += "\\";
                string output = directory + "Positif" + extension;

                MeshLabHelper.BoundrySmoothing(input, output);

                return output;
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SmoothBoundries", true);
                return "error";
            }
        }

        /// <summary>
        /// Turns the "warped-base" mesh into a positive. It lowers the mesh onto any correction
        /// pieces, lowers its edge rows in RemeshFrontFoot, extrudes it by (0,0,65), cuts it at
        /// z=20 and shifts it so its highest point sits at z=0. On success Entities[0] is a mesh
        /// tagged "positif"; any exception is reported and the method returns false.
        /// </summary>
        public static Boolean CreatePositif(Model model, Boolean left, string root, Point3D externalLimit, Point3D internalLimit)
        {
            bool returnValue = true;
            try
            {
                // The first entity tagged "warped-base" is the base that every following step
                // edits; its vertices are changed in place.
                Entity warpedFoot = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();

                List<Entity> list = GetPieceListToApply(model);

                if (list.Count > 0)
                {
                    Point3D tempPoint;
                    foreach (Entity piece in list)
                    {
                        // For each base vertex, the first piece vertex that lies below it inside a
                        // ±2 square in X and Y supplies the new Z. Example: base vertex (10,20,5)
                        // with piece vertex (11,19,3) becomes (10,20,3). Because only lower points
                        // match, a vertex can only go down, and later pieces can lower it further.
                        foreach (var item in warpedFoot.Vertices)
                        {
                            // FirstOrDefault takes the first match in vertex order, which is not
                            // necessarily the lowest or nearest candidate.
                            tempPoint = piece.Vertices.Where(ro => ro.Z < item.Z && ro.X >= item.X - 2 && ro.X <= item.X + 2 && ro.Y >= item.Y - 2 && ro.Y <= item.Y + 2).FirstOrDefault();
                            if (tempPoint != null)
                            {
                                item.Z = tempPoint.Z;
                            }
                        }
                    }
                    // Only the edited base is written out and Laplacian-smoothed by SavePiece; the
                    // scene is then replaced by the reloaded result.stl, which ReadScannedFile
                    // tags "welded".
                    model.Entities.Clear();
                    model.Entities.Add(warpedFoot);
                    string path = SavePiece(model, root);
                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();
                    ReadScannedFile(model, path);

                    // RemeshFrontFoot edits the mesh at Entities[0], then saves and reloads it, so
                    // afterwards Entities[0] is again a fresh mesh read from result.stl.
                    RemeshFrontFoot(left, model, model.Entities[0] as Mesh, root, externalLimit, internalLimit);

                    (model.Entities[0] as Mesh).ExtrudePlanar(0, 0, 65);
                }
                else
                {
                    // Without correction pieces, the base goes into RemeshFrontFoot unsmoothed,
                    // with no STL round trip beforehand.
                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();
                    model.Entities.Add(warpedFoot);

                    RemeshFrontFoot(left, model, model.Entities[0] as Mesh, root, externalLimit, internalLimit);
                    
                    (model.Entities[0] as Mesh).ExtrudePlanar(0, 0, 65);
                }

                // The XY plane is raised to z=20 and flipped, and the flip selects which side of
                // z=20 CutBy keeps. The translation afterwards moves the top to zero, e.g.
                // BoxMax.Z 20 gives a shift of -20.
                Plane topPlane = devDept.Geometry.Plane.XY;
                topPlane.Translate(0, 0, 20);
                topPlane.Flip();

                (model.Entities[0] as Mesh).CutBy(topPlane);

                (model.Entities[0] as Mesh).EntityData = "positif";

                (model.Entities[0] as Mesh).Translate(0, 0, -(model.Entities[0] as Mesh).BoxMax.Z);

                // Regen rebuilds display data after the direct vertex edits, and Invalidate
                // requests a redraw.
                model.Entities.Regen();
                model.Invalidate();

            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CreatePositif", true);
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Correction pieces are all entities whose tag starts with "MillingCorrection", except the
        /// two hollowing tags, which CreateNegatif handles separately. For example,
        /// "MillingCorrection_X" is included and "MillingCorrection_Hollowing" is not.
        /// </summary>
        private static List<Entity> GetPieceListToApply(Model model)
        {
            return model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection") && ro.EntityData.ToString() != "MillingCorrection_Hollowing" && ro.EntityData.ToString() != "MillingCorrection_Hollowing_no_smoothing").ToList();
        }

        /// <summary>
        /// Builds the negative from "warped-base". It lowers the base onto correction pieces as
        /// CreatePositif does, smooths it and copies the smoothed STL to Left_ToProduce.stl or
        /// Right_ToProduce.stl in ProjectRoot. It then applies at most one hollowing piece,
        /// preferring the smoothed variant when both exist, and retags Entities[0] as
        /// "warped-base". Any exception is reported and the method returns false.
        /// </summary>
        public static Boolean CreateNegatif(Model model, Boolean left, string root, string ProjectRoot)
        {
            bool returnValue = true;
            try
            {
                Entity warpedFoot = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();

                List<Entity> list = GetPieceListToApply(model);

                // The hollowing pieces are captured here, before the scene is cleared below, so
                // these references remain usable after their entities leave the model.
                Entity hollowing = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "MillingCorrection_Hollowing");
                Entity hollowingWithoutSmoothing = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "MillingCorrection_Hollowing_no_smoothing");

                if (list.Count > 0)
                {

                    Point3D tempPoint;
                    foreach (Entity piece in list)
                    {
                        foreach (var item in warpedFoot.Vertices)
                        {
                            tempPoint = piece.Vertices.Where(ro => ro.Z < item.Z && ro.X >= item.X - 2 && ro.X <= item.X + 2 && ro.Y >= item.Y - 2 && ro.Y <= item.Y + 2).FirstOrDefault();
                            if (tempPoint != null)
                            {
                                item.Z = tempPoint.Z;
                            }
                        }
                    }
                    model.Entities.Clear();
                    model.Entities.Add(warpedFoot);
                    // SaveSelectedPiece writes only selected entities, so selection is reset and
                    // just the base is selected.
                    model.Entities.ForEach(ro => ro.Selected = false);
                    warpedFoot.Selected = true;
                    string path = SaveSelectedPiece(model, root);

                    string resultPath = Path.Combine(ProjectRoot, left ? "Left_ToProduce.stl" : "Right_ToProduce.stl");
                    // The copy overwrites any earlier production file; the left flag picks the
                    // file name.
                    File.Copy(path, resultPath, true);

                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();
                    ReadScannedFile(model, path);
                    
                }
                else
                {
                    // Without pieces, the base is tagged "welded" by hand so that ApplyHollowing,
                    // which looks that tag up, finds it; in the other branch ReadScannedFile sets
                    // the tag.
                    model.Entities.Clear();
                    model.ActiveViewport.Labels.Clear();
                    model.Entities.Add(warpedFoot);

                    warpedFoot.EntityData = "welded";
                }

                if(hollowing != null)
                {
                    // The depth passed is the hollowing piece's own Z extent, read before the
                    // piece is scaled.
                    ApplyHollowing(model, hollowing as Mesh, hollowing.BoxSize.Z, root);
                }
                else if(hollowingWithoutSmoothing != null)
                {
                    ApplyHollowingWithoutSmoothing(model, hollowingWithoutSmoothing as Mesh, hollowingWithoutSmoothing.BoxSize.Z, root);
                }

                (model.Entities[0] as Mesh).EntityData = "warped-base";

                model.Entities.Regen();
                model.Invalidate();

            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CreateNegatif", true);
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds the classic milled negative from the "thermo-base" surface. An angled solid
        /// extruded along its border is subtracted from each correction piece, and the trimmed
        /// pieces are recombined with an untouched copy of the base. The combination is then
        /// smoothed and remeshed, a top surface is draped over it, and the result is smoothed and
        /// copied to the per-side ToProduce file. The side is chosen by whether the model name
        /// contains "left", ignoring case, and any exception just returns false without reporting.
        /// </summary>
        public static Boolean CreateNegatifClassicMilled(Model model, string root, string projectRoot)
        {
            bool returnValue = true;

            try
            {

                // The first entity in the list is dropped before the search, so "thermo-base" must
                // be further down the list.
                model.Entities.Remove(model.Entities[0]);

                Mesh brutSurface = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "thermo-base").FirstOrDefault() as Mesh;

                // The clone is taken before FlipNormal, so it keeps the original orientation for
                // when it is re-added later.
                Mesh brutSurfaceCloned = brutSurface.Clone() as Mesh;

                brutSurface.FlipNormal();

                List<Entity> list = GetPieceListToApply(model);

                // The barycenter is the plain average of the vertex coordinates, e.g. (0,0,0),
                // (4,0,0) and (2,6,3) give (2,2,1); an empty vertex array produces 0/0, which is
                // NaN.
                double x = brutSurface.Vertices.Sum(v => v.X) / brutSurface.Vertices.Length;
                double y = brutSurface.Vertices.Sum(v => v.Y) / brutSurface.Vertices.Length;
                double z = brutSurface.Vertices.Sum(v => v.Z) / brutSurface.Vertices.Length;

                var barycenter = new Point3D(x, y, z);

                List<Point3D> borders = ZoneHelper.GetBorderPoints(brutSurface);

                Solid extruded = ZoneHelper.ExtrudeWithAngle2(borders, barycenter, 30, 21.8);

                extruded.FlipNormal();

                model.Entities.Remove(brutSurface);
                model.Entities.Add(extruded, Color.Green);

                // SaveSceneAndReOpen writes the whole scene to one STL, clears the model and
                // returns the first entity it reads back, so brutSurface now refers to that
                // reloaded mesh. The pieces in list are still held by reference.
                brutSurface = SaveSceneAndReOpen(model, root, false);

                foreach (var item in list)
                {
                    // Each correction piece becomes a solid minus the extruded solid; every
                    // resulting solid is added, and when the difference yields nothing, the
                    // untrimmed piece is added instead.
                    Solid[] newSolid = Solid.Difference((item as Mesh).ConvertToSolid(), extruded);

                    if (newSolid != null && newSolid.Length > 0)
                    {
                        foreach (var solid in newSolid)
                        {
                            model.Entities.Add(solid, Color.Azure);
                        }
                    }
                    else
                    {
                        model.Entities.Add(item);
                    }
                }


                // The reloaded mesh is swapped for the pristine clone, so the next save merges the
                // clone with the trimmed pieces.
                model.Entities.Remove(brutSurface);
                model.Entities.Add(brutSurfaceCloned, Color.FromArgb(255, 50, 255, 255));

                // Mandatory salv and reloading
                brutSurface = SaveSceneAndReOpen(model, root, true);

                // CreateAndApplySurface clears the model and leaves only the surface it drapes
                // over the reloaded mesh.
                CreateAndApplySurface(model, brutSurface);

                model.Entities.Remove(brutSurface);

                // A further round trip turns that surface into a mesh read from STL; it is then
                // selected so SaveSelectedPiece exports it and smooths it into result.stl.
                brutSurface = SaveSceneAndReOpen(model, root, false);

                brutSurface.Selected = true;

                string path = SaveSelectedPiece(model, root);

                // The production file name depends on the model name here, not on a flag as in
                // CreateNegatif.
                string resultPath = Path.Combine(projectRoot, model.Name.ToLower().Contains("left") ? "Left_ToProduce.stl" : "Right_ToProduce.stl");
                File.Copy(path, resultPath, true);

                // Labels are cleared and the first mesh is retagged "thermo-base", so later runs
                // can find it again.
                model.ActiveViewport.Labels.Clear();
                (model.Entities[0] as Mesh).EntityData = "thermo-base";
                model.Entities.Regen();
                model.Invalidate();

            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Drapes a flat grid over insoleShape and replaces the scene with the result. It
        /// triangulates the bounding rectangle at the top height and drops each grid vertex onto
        /// the highest mesh vertex below it within ±1.9 in X and Y, discarding vertices with no
        /// such neighbour. The remaining points are re-triangulated, and triangles with any edge
        /// longer than 6 are removed. Errors are reported under "CreateSurface", and the model may
        /// be left partly modified.
        /// </summary>
        private static void CreateAndApplySurface(Model model, Mesh insoleShape)
        {
            try
            {

                List<Point3D> points = new List<Point3D>();
                // Five corners, with the first repeated last, close the bounding rectangle at z =
                // BoxMax.Z, and the degree-1 curve makes it a straight-edged polygon.
                points.Add(new Point3D(insoleShape.BoxMin.X, insoleShape.BoxMin.Y, insoleShape.BoxMax.Z));
                points.Add(new Point3D(insoleShape.BoxMin.X, insoleShape.BoxMax.Y, insoleShape.BoxMax.Z));
                points.Add(new Point3D(insoleShape.BoxMax.X, insoleShape.BoxMax.Y, insoleShape.BoxMax.Z));
                points.Add(new Point3D(insoleShape.BoxMax.X, insoleShape.BoxMin.Y, insoleShape.BoxMax.Z));
                points.Add(new Point3D(insoleShape.BoxMin.X, insoleShape.BoxMin.Y, insoleShape.BoxMax.Z));

                Curve curve = new Curve(1, points);

                Region region = new Region(curve);

                Mesh copy = UtilityEx.Triangulate(region, 1.25, 10);

                model.Entities.Add(copy, Color.DodgerBlue);

                Point3D ptemp;

                foreach (var item in copy.Vertices)
                {
                    // Because the grid sits at the box top, almost every vertex counts as below
                    // it. The highest candidate wins and X and Y snap too, e.g. grid point
                    // (10,10,30) with candidates at z 12 and 18 moves onto the z=18 vertex.
                    var pp = insoleShape.Vertices.Where(ro => ro.Z < item.Z && ro.X >= item.X - 1.9 && ro.X <= item.X + 1.9 && ro.Y >= item.Y - 1.9 && ro.Y <= item.Y + 1.9).ToList();

                    if (pp.Any())
                    {
                        ptemp = pp.OrderByDescending(ro => ro.Z).First();
                        item.X = ptemp.X;
                        item.Y = ptemp.Y;
                        item.Z = ptemp.Z;
                    }
                    else
                    {
                        // -1 marks a miss for the Z > -1 filter below, which therefore also
                        // excludes any projected vertex at or below -1.
                        item.Z = -1;
                    }
                }

                model.Entities.Clear();
                var pt = copy.Vertices.Where(ro => ro.Z > -1).ToList();

                PointCloud pointCloud = new PointCloud(pt);

                Mesh mesh = UtilityEx.Triangulate(pointCloud.Vertices, Mesh.natureType.Smooth);

                List<IndexTriangle> toDelete = new List<IndexTriangle>();
                foreach (var item in mesh.Triangles)
                {
                    Point3D a = mesh.Vertices[item.V1];
                    Point3D b = mesh.Vertices[item.V2];
                    Point3D c = mesh.Vertices[item.V3];

                    // A triangle is dropped when any edge exceeds 6, e.g. one with sides 4, 5 and
                    // 7.
                    if (a.DistanceTo(b) > 6f || a.DistanceTo(c) > 6f || b.DistanceTo(c) > 6f)
                        toDelete.Add(item);

                }
                // The triangles are removed from a list copy and written back, because an array
                // cannot shrink in place.
                var triangles = mesh.Triangles.ToList();
                foreach (var item in toDelete)
                {
                    triangles.Remove(item);
                }
                mesh.Triangles = triangles.ToArray();

                model.Entities.Clear();
                model.Entities.Add(mesh, Color.Azure);

            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CreateSurface", true);
            }

        }

        /// <summary>
        /// Flattens the hollowing piece to 0.1 high around its bottom and moves its top up to
        /// depth+0.5. Each "welded" vertex then copies the Z of the first hollowing vertex within a
        /// 1×1 window. Finally, welded alone is exported under a random name, remeshed and
        /// Laplacian-smoothed by MeshLab, and reloaded as the new "welded" mesh. It throws if no
        /// "welded" entity exists.
        /// </summary>
        private static void ApplyHollowing(Model model, Mesh hollowing, double depth, string root)
        {
            // On récupère le talon
            Mesh welded = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "welded") as Mesh;
            model.Entities.ForEach(ro => ro.Selected = false);
            welded.Selected = true;
            // on veut prendre le point fixe du talon scanné (les limites - le point bas)
            Point3D fixedPoint = new Point3D((hollowing.BoxMax.X - hollowing.BoxMin.X) / 2, (hollowing.BoxMax.Y - hollowing.BoxMin.Y) / 2, hollowing.BoxMin.Z);

            // on récupère la largeur du filtre et on on compare avec celle du talon en cours la multiplicateur sera entre les deux
            double baseWidth = 0.1;// on fixe le scntage a un virtuellement 0.1cm pour ne pas escroquer le client
            double widthWeldedFoot = hollowing.BoxSize.Z;
            // Example: a Z extent of 4 gives a ratio of 0.025, so after scaling the piece is 0.1
            // high.
            double szRatio = baseWidth / widthWeldedFoot;

            // on applique ce multiplicateur sur l'axe z uniquement sur le point fixe discuté precedemment.
            hollowing.Scale(fixedPoint, 1, 1, szRatio);

            Point3D p = welded.Vertices.FirstOrDefault(ro => ro.X >= fixedPoint.X - 2 && ro.X <= fixedPoint.X + 2 && ro.Y >= fixedPoint.Y - 2 && ro.Y <= fixedPoint.Y + 2);

            // The first move sets the top to z=0 and the second lifts it by depth+0.5, e.g. an
            // original extent of 4 puts the top at 4.5.
            hollowing.Translate(0, 0, -hollowing.BoxMax.Z);
            hollowing.Translate(0, 0, depth + 0.5);

            foreach (var item in welded.Vertices)
            {
                // The window is half-open, [x-0.5, x+0.5), and the matched Z is copied whether it
                // is higher or lower than the current value.
                Point3D n = hollowing.Vertices.Where(ro => ro.X >= item.X - 0.5 && ro.X < item.X + 0.5 && ro.Y >= item.Y - 0.5 && ro.Y < item.Y + 0.5).FirstOrDefault();
                if (n != null)
                {
                    item.Z = n.Z;
                }
            }

            ModelCleaner.ClearManipulationEntities(model);

            model.Entities.Remove(hollowing);
            model.Entities.ForEach(ro => ro.Selected = false);


            // Eight hex characters from a new GUID make the file name under root; an existing file
            // with that name is deleted first.
            string name = root + Guid.NewGuid().ToString().Substring(0, 8) + ".stl";
            if (File.Exists(name))
            {
                File.Delete(name);
            }
            welded.Selected = true;
            SaveSceneSelectedOnly(name, model);

            // welded is removed before the reload, so the remeshed copy takes its place as the
            // "welded" mesh.
            model.Entities.Remove(welded);

            // Both MeshLab steps read and write the same file in place, remeshing first and
            // smoothing second.
            MeshLabHelper.RemeshSixStep(name, name);
            MeshLabHelper.LaplacianSmoothing(name, name);

            ReadScannedFile(model, name);

            model.Entities.Regen();
            model.Invalidate();

        }

        /// <summary>
        /// Scales the hollowing piece vertically about its bottom centre to height diffZ and trims
        /// a sliver 0.05 above its bottom. It then subtracts welded and the piece from each other
        /// and keeps the first solid of each, as "base" in Azure and "premier" in Green. Both are
        /// saved into one random-named STL and reloaded with no MeshLab smoothing. There is no
        /// catch here, so a missing neighbour vertex or an empty difference result throws to the
        /// caller.
        /// </summary>
        private static void ApplyHollowingWithoutSmoothing(Model model, Mesh hollowing, double depth, string root)
        {
            // On récupère le talon
            Mesh welded = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "welded") as Mesh;
            // on veut prendre le point fixe du talon scanné (les limites - le point bas)
            Point3D fixedPoint = new Point3D((hollowing.BoxMax.X + hollowing.BoxMin.X) / 2, (hollowing.BoxMax.Y + hollowing.BoxMin.Y) / 2, hollowing.BoxMin.Z);

            // on cherche le point bas au niveau du point haut/bas.s
            Point3D p = welded.Vertices.FirstOrDefault(ro => ro.X >= fixedPoint.X - 2 && ro.X <= fixedPoint.X + 2 && ro.Y >= fixedPoint.Y - 2 && ro.Y <= fixedPoint.Y + 2);

            // on calcule la différence de la profondeur entre la semelle scannée et la limite maximum qu'on veut atteindre
            var diffZ = -hollowing.BoxMin.Z + depth + p.Z;

            // diffZ = depth + p.Z − BoxMin.Z, e.g. BoxMin.Z 2, depth 5 and p.Z 1 give 4; with an
            // extent of 5, the ratio is 0.8.
            double szRatio1 = diffZ / hollowing.BoxSize.Z;

            hollowing.Scale(fixedPoint, 1, 1, szRatio1);


            var topPlane = Plane.XY;

            // The plane is placed 0.05 above the scaled piece's bottom and flipped, which chooses
            // the side that CutBy keeps.
            topPlane.Translate(0, 0, hollowing.BoxMin.Z + 0.05);
            topPlane.Flip();

            hollowing.CutBy(topPlane, false);






            ModelCleaner.ClearManipulationEntities(model);

            model.Entities.Regen();
            model.Invalidate();


            var solid1 = hollowing.ConvertToSolid();
            var solid2 = welded.ConvertToSolid();

            // Difference runs both ways so that the base minus the hollowing and the part of the
            // hollowing outside the base both become separate meshes.
            Solid[] weldedMinusHollowing = Solid.Difference(solid2, solid1);
            Solid[] hollowingMinusWelded = Solid.Difference(solid1, solid2);

            model.Entities.Remove(hollowing);
            model.Entities.Remove(welded);
            var mesh1 = weldedMinusHollowing[0].ConvertToMesh(true);
            mesh1.EntityData = "base";
            mesh1.Color = Color.Azure;
            mesh1.ColorMethod = colorMethodType.byEntity;
            var mesh2 = hollowingMinusWelded[0].ConvertToMesh(true);
            mesh2.EntityData = "premier";
            mesh2.Color = Color.Green;
            mesh2.ColorMethod = colorMethodType.byEntity;
            model.Entities.Add(mesh1);
            model.Entities.Add(mesh2);

            string name = root + Guid.NewGuid().ToString().Substring(0, 8) + ".stl";
            if (File.Exists(name))
            {
                File.Delete(name);
            }


            // Both results are selected so that SaveSceneSelectedOnly writes them into the same
            // STL file.
            mesh1.Selected = true;
            mesh2.Selected = true;
            SaveSceneSelectedOnly(name, model);



            model.Entities.Remove(mesh1);
            model.Entities.Remove(mesh2);

            // ReadScannedFile tags the reloaded last entity "welded"; CreateNegatif afterwards
            // retags Entities[0] as "warped-base".
            ReadScannedFile(model, name);

            model.Entities.Regen();
            model.Invalidate();
        }

        /// <summary>
        /// Writes the selected entities to root+"welded.stl", deletes any old root+"result.stl",
        /// Laplacian-smooths into it and returns that path. It creates root if it is missing.
        /// </summary>
        private static string SaveSelectedPiece(Model model, string root)
        {
            string path = root + "welded.stl";

            model.Entities.Regen();
            if (!Directory.Exists(root)) Directory.CreateDirectory(root);

            var writeParams = new WriteParams(Entities: model, permanentFile: false);

            writeParams.SelectedOnly = true;

            var writeStl = new WriteSTL(writeParams, path, false);

            writeStl.DoWork();

            if (File.Exists(root + "result.stl")) File.Delete(root + "result.stl");

            MeshLabHelper.LaplacianSmoothing(path, root + "result.stl");
            path = root + "result.stl";

            return path;
        }

        /// <summary>
        /// Writes the selected entities to root+"cutter.stl", runs an isotropic remesh on that file
        /// in place and returns its path.
        /// </summary>
        private static string SaveSelectedPieceAndRemesh(Model model, string root)
        {
            string path = root + "cutter.stl";

            if (!Directory.Exists(root)) Directory.CreateDirectory(root);

            var writeParams = new WriteParams(Entities: model, permanentFile: false);
            writeParams.SelectedOnly = true;

            var writeStl = new WriteSTL(writeParams, path, false);
            writeStl.DoWork();

            MeshLabHelper.IsotropcRemesh(path, root + "cutter.stl");

            path = root + "cutter.stl";
            return path;
        }

        /// <summary>
        /// Like SaveSelectedPiece but writes every entity, and it neither regenerates first nor
        /// deletes an existing result.stl before smoothing into it.
        /// </summary>
        private static string SavePiece(Model model, string root)
        {
            string path = root + "welded.stl";
            if (!Directory.Exists(root)) Directory.CreateDirectory(root);

            var writeParams = new WriteParams(Entities: model, permanentFile: false);

            var writeStl = new WriteSTL(writeParams, path, false);

            writeStl.DoWork();
            MeshLabHelper.LaplacianSmoothing(path, root + "result.stl");

            path = root + "result.stl";

            return path;
        }

        /// <summary>
        /// Writes every entity to welded.stl, Laplacian-smooths into root+"Model.stl" and returns
        /// that path.
        /// </summary>
        private static string SaveModelAsStl(Model model, string root)
        {
            string path = root + "welded.stl";
            if (!Directory.Exists(root)) Directory.CreateDirectory(root);

            var writeParams = new WriteParams(Entities: model, permanentFile: false);

            writeParams.SelectedOnly = false;

            var writeStl = new WriteSTL(writeParams, path, false);

            writeStl.DoWork();
            MeshLabHelper.LaplacianSmoothing(path, root + "Model.stl");

            path = root + "Model.stl";

            return path;
        }

        /// <summary>
        /// Writes the whole scene to forpointcloud.stl, optionally smooths and then remeshes that
        /// file in place, and clears the model. It reloads the file untagged through ReadStlFile
        /// and returns the first entity as a Mesh, or null if that entity is not a Mesh.
        /// </summary>
        private static Mesh SaveSceneAndReOpen(Model model, string root, bool remesh)
        {
            string path = root + "forpointcloud.stl";
            if (!Directory.Exists(root)) Directory.CreateDirectory(root);

            var writeParams = new WriteParams(Entities: model, permanentFile: false);
            var writeStl = new WriteSTL(writeParams, path, false);
            writeStl.DoWork();

            if (remesh)
            {
                MeshLabHelper.LaplacianSmoothing(path, path);
                MeshLabHelper.IntenseIsotopicRemesh(path, path);
            }

            model.Entities.Clear();
            ReadStlFile(model, path);
            Entity e = model.Entities[0];

            return e as Mesh;
        }

        /// <summary>
        /// Lowers edge vertices in overlapping strips. For each 3-wide Y band stepped by 1, the
        /// four lowest-X and four highest-X vertices drop by 3.5/2.5/1.5/0.5 in the upper half of
        /// the Y range, otherwise by 2.5/1.5/0.5/0.2. X bands then lower the four lowest-Y vertices
        /// near the minimum-Y side. Because bands overlap, one vertex can be lowered several times,
        /// and the method ends by saving the whole model and reloading it.
        /// </summary>
        private static void RemeshFrontFoot(bool left, Model model, Mesh ent, string root, Point3D externalLimit, Point3D internalLimit)
        {
            for (double i = ent.BoxMin.Y; i < ent.BoxMax.Y; i++)
            {
                var par = ent.Vertices.Where(ro => ro.Y >= i && ro.Y < i + 3).ToList();
                if (par.Count > 3)
                {
                    var par2 = par.OrderBy(ro => ro.X).ToList();

                    // The midpoint is the centre of the box's Y range, e.g. Y from 0 to 200 gives
                    // 100, so bands starting above 100 get the deeper drops.
                    if (i > (ent.BoxMax.Y + ent.BoxMin.Y) / 2)
                    {
                        par2[0].Z -= 3.5d;
                        par2[1].Z -= 2.5d;
                        par2[2].Z -= 1.5d;
                        par2[3].Z -= 0.5d;
                    }
                    else
                    {
                        par2[0].Z -= 2.5d;
                        par2[1].Z -= 1.5d;
                        par2[2].Z -= 0.5d;
                        par2[3].Z -= 0.2d;
                    }
                }
            }

            for (double r = ent.BoxMin.Y; r < ent.BoxMax.Y; r++)
            {
                var par = ent.Vertices.Where(ro => ro.Y >= r && ro.Y < r + 3).ToList();
                if (par.Count > 3)
                {
                    var par2 = par.OrderByDescending(ro => ro.X).ToList();
                    if (r > (ent.BoxMax.Y + ent.BoxMin.Y) / 2)
                    {
                        par2[0].Z -= 3.5d;
                        par2[1].Z -= 2.5d;
                        par2[2].Z -= 1.5d;
                        par2[3].Z -= 0.5d;
                    }
                    else
                    {
                        par2[0].Z -= 2.5d;
                        par2[1].Z -= 1.5d;
                        par2[2].Z -= 0.5d;
                        par2[3].Z -= 0.2d;
                    }
                }
            }

            // Example: Y from 0 to 250 gives limits 40 and 170; the two X passes are inset by 5
            // and 15 from the box sides.
            double base15zone = ent.BoxMin.Y + 40;
            double base80zone = ent.BoxMax.Y - 80;

            for (var i = ent.BoxMin.X + 5; i < ent.BoxMax.X - 5; i++)
            {
                var par = ent.Vertices.Where(ro => ro.X >= i && ro.X < i + 3 && ro.Y < base15zone).ToList();
                if (par.Count > 3)
                {

                    // Sorting by ascending Y picks the four vertices nearest the minimum-Y end
                    // within each X band, and those four are lowered.
                    var par2 = par.OrderBy(ro => ro.Y).ToList();
                    par2[0].Z -= 2.5d;
                    par2[1].Z -= 1.5d;
                    par2[2].Z -= 0.5d;
                    par2[3].Z -= 0.2d;

                }
            }

            for (var i = ent.BoxMin.X + 15; i < ent.BoxMax.X - 15; i++)
            {
                var par = ent.Vertices.Where(ro => ro.X >= i && ro.X < i + 3 && ro.Y < base80zone).ToList();
                if (par.Count > 3)
                {

                    var par2 = par.OrderBy(ro => ro.Y).ToList();
                    par2[0].Z -= 2.5d;
                    par2[1].Z -= 1.5d;
                    par2[2].Z -= 0.5d;
                    par2[3].Z -= 0.2d;

                }
            }
            
            // SavePiece writes every entity, so the model should contain only this mesh; the
            // reload tags it "welded".
            var path = SavePiece(model, root);
            model.Entities.Clear();
            ReadScannedFile(model, path);
        }

        /// <summary>
        /// Writes only the selected entities to fileName and returns that same name.
        /// </summary>
        private static string SaveSceneSelectedOnly(string fileName, Model model)
        {
            var writeParams = new WriteParams(Entities: model, permanentFile: false);

            writeParams.SelectedOnly = true;

            var writeStl = new WriteSTL(writeParams, fileName, false);

            writeStl.DoWork();
            return fileName;
        }

        /// <summary>
        /// Reads an STL into the scene, switches to a trimetric view and tags the last entity
        /// "welded", coloured white by entity; if the file yields several entities, only the last
        /// is tagged. Any exception returns false.
        /// </summary>
        private static Boolean ReadScannedFile(Model model, string fileName)
        {
            try
            {
                ReadFileAsync reader = new ReadSTL(fileName);
                if (reader != null)
                {
                    reader.DoWork();
                    reader.AddToScene(model);
                    model.SetView(viewType.Trimetric);


                    //colorizer
                    model.Entities[model.Entities.Count - 1].EntityData = "welded";
                    model.Entities[model.Entities.Count - 1].Color = Color.White;
                    model.Entities[model.Entities.Count - 1].ColorMethod = colorMethodType.byEntity;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same read as ReadScannedFile but with no view change, tag or colour; any exception
        /// returns false.
        /// </summary>
        private static Boolean ReadStlFile(Model model, string fileName)
        {
            try
            {
                ReadFileAsync reader = new ReadSTL(fileName);
                if (reader != null)
                {
                    reader.DoWork();
                    reader.AddToScene(model);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Backs up root+"result.stl" as
        /// Positifs\&lt;Side&gt;BeforePositif\RecoverSurface_&lt;Side&gt;.stl. It then loads
        /// PremierBackup_&lt;Side&gt;.stl tagged "brut-premier" and result.stl tagged
        /// "warped-premier", fills them through SolePremierHelper, extrudes the warped premier by
        /// thickness and saves the scene as "fusionned-base". Last, it reloads
        /// fusionned-base_&lt;Side&gt;.stl and returns it tagged "insole". Nothing is caught here,
        /// so exceptions go to the caller.
        /// </summary>
        internal static Mesh ApplyPremierToWeldedPremier(CustomModel model, string root, double thickness)
        {
            String name = model.Name.ToLower().Contains("left") ? "Left.stl" : "Right.stl";
            String fusionnedname = model.Name.ToLower().Contains("left") ? "PremierBackup_Left.stl" : "PremierBackup_Right.stl";
            String recoveryname = model.Name.ToLower().Contains("left") ? "fusionned-base_Left.stl" : "fusionned-base_Right.stl";

            string fileNamePremier = "";
            if (model.Name.ToLower().Contains("left"))
                fileNamePremier = root + @"Positifs\LeftBeforePositif\RecoverSurface_" + name;
            else
                fileNamePremier = root + @"Positifs\RightBeforePositif\RecoverSurface_" + name;

            // File.Copy without overwrite throws when the target exists, so an old backup is
            // deleted first and its folder is created when missing.
            if (File.Exists(fileNamePremier))
            {
                File.Delete(fileNamePremier);
            }

            if (!Directory.Exists(Path.GetDirectoryName(fileNamePremier)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileNamePremier));
            }

            File.Copy(root + "result.stl", fileNamePremier);

            model.Entities.Clear();
            ReadStlFile(model, root + fusionnedname);
            Entity fusionnedPremier = model.Entities[model.Entities.Count - 1];
            fusionnedPremier.EntityData = "brut-premier";

            ReadStlFile(model, root + "result.stl");
            Entity nPremier = model.Entities[model.Entities.Count - 1];
            nPremier.EntityData = "warped-premier";

            SolePremierHelper.FillPremier_Premier(model);

            (nPremier as Mesh).ExtrudePlanar(0, 0, thickness);

            IOHelper.SaveScene(model, "fusionned-base", root, false);

            model.Entities.Clear();

            model.Entities.Regen();
            model.Invalidate();

            // ReadScannedFile tags the reloaded mesh "welded", and the next line overwrites that
            // tag with "insole".
            ReadScannedFile(model, root + recoveryname);

            devDept.Eyeshot.Entities.Mesh mfusionned = model.Entities[model.Entities.Count - 1] as devDept.Eyeshot.Entities.Mesh;
            mfusionned.EntityData = "insole";

            model.Entities.Regen();
            model.Invalidate();

            return mfusionned;
        }

        /// <summary>
        /// Saves the whole model to Result.eye on the desktop, replacing any existing file; errors
        /// are shown in a message box.
        /// </summary>
        internal static void SaveModel(CustomModel customModel)
        {
            try
            {
                string bureau = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                string nomfile = bureau + "\\Result.eye";
                if (File.Exists(nomfile))
                    File.Delete(nomfile);
                customModel.SaveFile(nomfile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exports the model with materials to Result.obj on the desktop; errors are shown in a
        /// message box.
        /// </summary>
        internal static void SaveModelAsObj(CustomModel customModel)
        {
            try
            {
                string bureau = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                string nomfile = bureau + "\\Result.obj";
                WriteParamsWithMaterials wp = new WriteParamsWithMaterials(customModel, false);
                WriteOBJ writer = new WriteOBJ(wp, nomfile);
                writer.DoWork();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}

/*
 * Loads STL files into an Eyeshot Model and tags each imported entity through EntityData with a
 * role string such as "premier", "warped-base", "base" or "filling_premier"; later methods find
 * their inputs by searching for these tags, so the matching read method must run first.
 * AdaptPremier scales, rotates and moves a premier onto a reference mesh. FillPremier and
 * FillPremier_Premier build wall meshes from small triangle blocks that bridge the border points
 * of two tagged meshes. The reverse-insole methods extrude the outline of the warped base and cap
 * it with a triangle fan. Other methods write the whole model or one selected tagged entity to
 * side-specific STL paths under a root folder, and recolor a milling piece per material block.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using PodosatControls.Podosat7WebService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Has no fields, so every method works only on the Model passed in and on the entities it
    /// finds there by EntityData tag.
    /// </summary>
    public static class SolePremierHelper
    {
        /// <summary>
        /// ReadStl premiers read the file then converted it into a DevDept file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Entity ReadPremiers(string fileName, Model model)
        {
            try
            {
                // DoWork performs the import within this call, and AddToScene then appends the
                // imported entities to the end of model.Entities.
                ReadFileAsync importer = new ReadSTL(fileName);
                if (importer != null)
                {
                    importer.DoWork();
                    importer.AddToScene(model);
                    // The imported mesh is taken to be the last entity after AddToScene, so if the
                    // file yields several entities only the last one is tagged and colored. The
                    // "premier" tag is the key FillPremier uses to find this mesh.
                    model.Entities[model.Entities.Count - 1].EntityData = "premier";
                    model.Entities[model.Entities.Count - 1].Color = System.Drawing.Color.Azure;
                    // byEntity makes the Azure colour set on the entity itself take effect in
                    // place of the layer colour.
                    model.Entities[model.Entities.Count - 1].ColorMethod = colorMethodType.byEntity;
                    model.Invalidate();
                    return model.Entities[model.Entities.Count - 1];
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Read the insole surface(warped-base) for the correspending foot side
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Entity ReadInsoleSurface(string fileName, Model model)
        {
            try
            {
                ReadFileAsync importer = new ReadSTL(fileName);
                if (importer != null)
                {
                    importer.DoWork();
                    importer.AddToScene(model);
                    // Switches to the left view and zooms to fit so the newly loaded surface is
                    // framed.
                    model.SetView(viewType.Left);
                    model.ZoomFit();
                    // FillPremier, SaveForRecover and both reverse-insole methods locate this
                    // surface by the "warped-base" tag.
                    model.Entities[model.Entities.Count - 1].EntityData = "warped-base";
                    model.Entities[model.Entities.Count - 1].Color = System.Drawing.Color.Azure;
                    model.Entities[model.Entities.Count - 1].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    model.Invalidate();
                    return model.Entities[model.Entities.Count - 1];
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Read the insole to mill(base) for the corresponding foot side
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Entity ReadInsoleToMill(string fileName, Model model)
        {
            try
            {
                ReadFileAsync importer = new ReadSTL(fileName);
                if (importer != null)
                {
                    importer.DoWork();
                    importer.AddToScene(model);
                    model.SetView(viewType.Left);
                    model.ZoomFit();
                    // Tagged "base", unlike ReadInsoleSurface, which tags its mesh "warped-base".
                    // Everything else about the load is the same.
                    model.Entities[model.Entities.Count - 1].EntityData = "base";
                    model.Entities[model.Entities.Count - 1].Color = System.Drawing.Color.Azure;
                    model.Entities[model.Entities.Count - 1].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    model.Invalidate();
                    return model.Entities[model.Entities.Count - 1];
                }

                return null;
            }
            catch (Exception)
            {


                return null;
            }
        }


        /// <summary>
        /// Loads a mesh in the same way as ReadPremiers but tags it "filling_premier". FillPremier
        /// and GenerateReverseInsoleView give their generated meshes the same tag, and
        /// SaveAndOpenFilling exports the first entity that carries it.
        /// </summary>
        public static Entity ReadFilling(string fileName, Model model)
        {
            try
            {
                ReadFileAsync importer = new ReadSTL(fileName);
                if (importer != null)
                {
                    importer.DoWork();
                    importer.AddToScene(model);
                    model.Entities[model.Entities.Count - 1].EntityData = "filling_premier";
                    model.Entities[model.Entities.Count - 1].Color = System.Drawing.Color.Azure;
                    model.Entities[model.Entities.Count - 1].ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    model.Invalidate();
                    return model.Entities[model.Entities.Count - 1];
                }

                return null;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Premier is scaled, rotated and positioned on the reference mesh
        /// </summary>
        /// <param name="premier"></param>
        /// <param name="refMesh"></param>
        /// <param name="model"></param>
        public static void AdaptPremier(Entity premier, Entity refMesh, Model model, bool left)
        {
            // Shrinks the reference footprint by 15 in X and 5 in Y so the scaled premier ends up
            // slightly smaller than the reference bounding box. The Z scale stays 1, so thickness
            // is unchanged.
            var refWidth = refMesh.BoxMax.X - refMesh.BoxMin.X - 15;
            var refHeight = refMesh.BoxMax.Y - refMesh.BoxMin.Y - 5;
            var premierWidth = premier.BoxMax.X - premier.BoxMin.X;
            var premierHeight = premier.BoxMax.Y - premier.BoxMin.Y;
            // Example: a reference box 100 by 250 and a premier 80 by 200 give refWidth 85 and
            // refHeight 245, so scaleX = 85/80 = 1.0625 and scaleY = 245/200 = 1.225.
            double scaleX = refWidth / premierWidth;
            double scaleY = refHeight / premierHeight;
            premier.Scale(scaleX, scaleY, 1.0);


            //Phase II
            var refFrontPoint = refMesh.Vertices.First(ro => ro.Y == refMesh.BoxMin.Y);
            // The front point used above is the first vertex whose Y exactly equals the box
            // minimum Y. Paired with ZoneHelper's front-foot centre, it gives each mesh a
            // direction vector that the following steps compare.
            var refFrontFootCentroid = ZoneHelper.GetFrontFootCenter(refMesh as Mesh);

            var otherFrontPoint = premier.Vertices.First(ro => ro.Y == premier.BoxMin.Y);
            var otherFrontFootCentroid = ZoneHelper.GetFrontFootCenter(premier as Mesh);

            // Only X and Y take part, so the angle measured below is a rotation in the XY plane.
            var v1 = new Vector2D(refFrontPoint, refFrontFootCentroid);
            var v2 = new Vector2D(otherFrontPoint, otherFrontFootCentroid);

            //cross product
            var cross = v1.X * v2.Y - v2.X * v1.Y;

            //dot product
            var dot = v1.X * v2.X + v1.Y * v2.Y;

            // Atan2 of the cross and dot products gives the signed angle from v1 to v2 in degrees,
            // within (-180, 180]. Example: v1 = (0,1) and v2 = (1,1) give cross = 0·1 − 1·1 = −1
            // and dot = 1, so the angle is −45.
            var angle = Math.Atan2(cross, dot) * 180.0 / Math.PI;

            // Adds a fixed 1.5 degree offset whose sign depends on the foot side: the left foot
            // subtracts it and the right foot adds it.
            if (left)
                angle = angle - 1.5;
            else
                angle = angle + 1.5;

            // These red guide lines are added before the rotation and removed right after it, so
            // they do not stay in the entity list.
            Line line1 = new Line(refFrontPoint, refFrontFootCentroid);
            line1.Color = System.Drawing.Color.Red;
            line1.ColorMethod = colorMethodType.byEntity;
            model.Entities.Add(line1);
            Line line2 = new Line(otherFrontPoint, otherFrontFootCentroid);
            line2.Color = System.Drawing.Color.Red;
            line2.ColorMethod = colorMethodType.byEntity;

            model.Entities.Add(line2);

            // Rotates by the negative of the measured angle so that v2's direction turns onto
            // v1's. The axis is Z through the origin, not through the premier's centre, so the
            // premier's position also changes; the translation below accounts for that.
            premier.Rotate(-Utility.DegToRad(angle), Plane.XY.AxisZ);


            model.Entities.Remove(line1);
            model.Entities.Remove(line2);

            // After the rotation, the Y maxima of the two boxes are aligned and the premier's top
            // is set to Z = 0. In X, the left side aligns the BoxMax edges and then shifts by
            // refWidth/9 toward −X; the right side aligns BoxMin and shifts by refWidth/9 toward
            // +X. With refWidth 85 the shift is about 9.44.
            if (left)
                premier.Translate((refMesh.BoxMax.X - premier.BoxMax.X) - refWidth / 9.0, (refMesh.BoxMax.Y - premier.BoxMax.Y), -premier.BoxMax.Z);
            else
                premier.Translate((refMesh.BoxMin.X - premier.BoxMin.X) + refWidth / 9.0, (refMesh.BoxMax.Y - premier.BoxMax.Y), -premier.BoxMax.Z);
            // Regen rebuilds the display data after the scale, rotate and translate steps, and
            // Invalidate redraws.
            model.Entities.Regen();
            model.Invalidate();
        }


        /// <summary>
        /// Builds a side wall from two passes of six-vertex blocks. The first pass bridges the
        /// warped-base border to a copy of that border lifted 1.8 in Z. The second pass bridges the
        /// lifted copy to the premier border. Both searched entities must exist, because First
        /// throws otherwise.
        /// </summary>
        internal static Mesh FillPremier(Model model, double baseThickness, bool simulate = false)
        {
            var premier = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "premier").First() as Mesh;
            var warpedBase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").First() as Mesh;

            // Both branches open a gap of baseThickness in Z between the warped base and the
            // premier. Normal mode lowers the warped base, and simulate mode raises the premier
            // instead. Either way the model entity itself is moved.
            if (!simulate)
                warpedBase.Translate(0, 0, -baseThickness);
            else
                premier.Translate(0, 0, baseThickness);

            warpedBase.Color = System.Drawing.Color.Azure;

            var outerPointsPremier = ZoneHelper.GetBorderPoints(warpedBase); // outer insole points
            var innerPointsPremier = ZoneHelper.GetBorderPoints(premier);

            var translatedInnerPoints = new List<Point3D>();

            foreach (Point3D outerPoint in outerPointsPremier)
            {
                // The lifted ring sits 1.8 above each warped-base border point and serves as the
                // intermediate border for both passes.
                translatedInnerPoints.Add(new Point3D(outerPoint.X, outerPoint.Y, outerPoint.Z + 1.8));
            }


            var vertices = new List<Point3D>();

            var indices = new List<IndexTriangle>();

            var indexCounter = 0;

            foreach (Point3D outerPoint in outerPointsPremier)
            {
                var translatedInnerPoint = ZoneHelper.GetNearestPoint(outerPoint, translatedInnerPoints);

                var nearestTwoOuterPointsWithPoint = ZoneHelper.GetNearestPoints(outerPoint, outerPointsPremier, 2);

                var nearestTwoInnerPointsWithPoint = ZoneHelper.GetNearestPoints(translatedInnerPoint, translatedInnerPoints, 2);

                // Every iteration appends its own six vertices, so shared points are stored again
                // in each block and the triangles address only this block. Indices 0–2 come from
                // one border and 3–5 from the other.
                vertices.Add(nearestTwoOuterPointsWithPoint[0]);//x:00
                vertices.Add(outerPoint);//x:01
                vertices.Add(nearestTwoOuterPointsWithPoint[1]);//x:02

                vertices.Add(nearestTwoInnerPointsWithPoint[0]);//x:03
                vertices.Add(translatedInnerPoint);//x:04
                vertices.Add(nearestTwoInnerPointsWithPoint[1]);//x:05

                // Ten triangles per block, and indexCounter advances by 6, so block k uses indices
                // 6k to 6k+5. Example: the third block (k = 2) spans 12 to 17, and its first
                // triangle is (12, 13, 15).
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 4));

                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 4));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 5));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter + 1));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 1));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 2));


                indexCounter += 6;
            }

            // The second pass bridges the lifted ring down to the premier border. In this loop the
            // "outer" lists come from the lifted ring and the "inner" lists from the premier
            // border.
            foreach (Point3D innerPoint in translatedInnerPoints)
            {
                var outerPoint = ZoneHelper.GetNearestPoint(innerPoint, innerPointsPremier);

                var nearestTwoOuterPointsWithPoint = ZoneHelper.GetNearestPoints(innerPoint, translatedInnerPoints, 2);

                var nearestTwoInnerPointsWithPoint = ZoneHelper.GetNearestPoints(outerPoint, innerPointsPremier, 2);

                vertices.Add(nearestTwoOuterPointsWithPoint[0]);//x:00
                vertices.Add(innerPoint);//x:01
                vertices.Add(nearestTwoOuterPointsWithPoint[1]);//x:02

                vertices.Add(nearestTwoInnerPointsWithPoint[0]);//x:03
                vertices.Add(outerPoint);//x:04
                vertices.Add(nearestTwoInnerPointsWithPoint[1]);//x:05

                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 4));

                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 4));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 5));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter + 1));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 1));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 2));


                indexCounter += 6;
            }


            // Both passes go into one Smooth mesh, which gets the same "filling_premier" tag that
            // ReadFilling uses.
            var meshFilling = new Mesh(Mesh.natureType.Smooth);

            meshFilling.EdgeStyle = Mesh.edgeStyleType.Sharp;
            meshFilling.Color = System.Drawing.Color.Azure;
            meshFilling.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            meshFilling.Triangles = indices.ToArray();
            meshFilling.Vertices = vertices.ToArray();
            meshFilling.LightWeight = true;
            model.Entities.Add(meshFilling);

            meshFilling.EntityData = "filling_premier";

            // Regen builds the display data for the new mesh before the viewport is redrawn.
            model.Entities.Regen();
            model.Invalidate();

            return meshFilling;
        }

        /// <summary>
        /// Uses a single pass of the same six-vertex block bridging as FillPremier. It runs between
        /// the borders of the entities tagged "brut-premier" and "warped-premier", and both must be
        /// present because First throws otherwise.
        /// </summary>
        public static Mesh FillPremier_Premier(Model model)
        {
            var referenceMesh = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "brut-premier").First() as Mesh;
            var toBeFillElement = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-premier").First() as Mesh;

            toBeFillElement.Color = System.Drawing.Color.Azure;

            var difference = Math.Abs(toBeFillElement.BoxMin.Z - referenceMesh.BoxMin.Z);

            var outerPointsElement = ZoneHelper.GetBorderPoints(referenceMesh);
            var innerPointsElement = ZoneHelper.GetBorderPoints(toBeFillElement);

            var vertices = new List<Point3D>();

            var indices = new List<IndexTriangle>();

            var indexCounter = 0;

            // For each border point of the warped premier, the nearest border point of the brut
            // premier and the nearest neighbours on each border form one block of ten triangles.
            foreach (Point3D innerPoint in innerPointsElement)
            {
                var outerPoint = ZoneHelper.GetNearestPoint(innerPoint, outerPointsElement);

                var nearestTwoOuterPointsWithPoint = ZoneHelper.GetNearestPoints(innerPoint, innerPointsElement, 2);

                var nearestTwoInnerPointsWithPoint = ZoneHelper.GetNearestPoints(outerPoint, outerPointsElement, 2);

                vertices.Add(nearestTwoOuterPointsWithPoint[0]);//x:00
                vertices.Add(innerPoint);//x:01
                vertices.Add(nearestTwoOuterPointsWithPoint[1]);//x:02

                vertices.Add(nearestTwoInnerPointsWithPoint[0]);//x:03
                vertices.Add(outerPoint);//x:04
                vertices.Add(nearestTwoInnerPointsWithPoint[1]);//x:05

                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 1, indexCounter + 4));

                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 3));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 4));
                indices.Add(new IndexTriangle(indexCounter, indexCounter + 2, indexCounter + 5));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 4, indexCounter + 1));

                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 1));
                indices.Add(new IndexTriangle(indexCounter + 3, indexCounter + 5, indexCounter + 2));


                indexCounter += 6;
            }


            var meshFilling = new Mesh(Mesh.natureType.Smooth);

            meshFilling.EdgeStyle = Mesh.edgeStyleType.Sharp;
            meshFilling.Color = System.Drawing.Color.Azure;
            meshFilling.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            meshFilling.Triangles = indices.ToArray();
            meshFilling.Vertices = vertices.ToArray();
            meshFilling.LightWeight = true;
            model.Entities.Add(meshFilling);

            meshFilling.EntityData = "filling_premier";

            model.Entities.Regen();
            model.Invalidate();

            return meshFilling;
        }

        /// <summary>
        /// Clears manipulation entities before saving, so neither output file contains them.
        /// </summary>
        internal static void SaveForRecoverSurface(string rootPath, CustomModel model, bool left)
        {
            ModelCleaner.ClearManipulationEntities(model);
            string destinationFileName = "";
            string saveRecoverSurfFileName = "";

            // The side chooses both the InsoleToMill file directly under rootPath and the
            // recover-surface file under Positifs.
            if (left)
            {
                destinationFileName = rootPath + "\\InsoleToMill_Left.stl";
                saveRecoverSurfFileName = rootPath + "\\Positifs\\LeftBeforePositif\\RecoverSurface_Left.stl";
            }
            else
            {
                destinationFileName = rootPath + "\\InsoleToMill_Right.stl";
                saveRecoverSurfFileName = rootPath + "\\Positifs\\RightBeforePositif\\RecoverSurface_Right.stl";
            }

            // Writes only the warped-base entity to the recover file first, then the whole model
            // to InsoleToMill. SaveForRecover leaves every entity deselected afterward.
            SaveForRecover(saveRecoverSurfFileName, model);

            SaveModel(destinationFileName, model);


            model.Rendered.ShowEdges = false;

            model.Entities.Regen();
            model.Invalidate();

        }

        /// <summary>
        /// Saves like SaveForRecoverSurface but to an InsoleVolume file. It then empties the model
        /// and reloads the InsoleToMill file it just wrote, so only that mesh, tagged "base",
        /// remains.
        /// </summary>
        internal static void SaveAndOpenForVolume(string rootPath, CustomModel model, bool left)
        {
            ModelCleaner.ClearManipulationEntities(model);
            string destinationFileName = "";
            string saveInsoleVolumeFileName = "";

            if (left)
            {
                destinationFileName = rootPath + "\\InsoleToMill_Left.stl";
                saveInsoleVolumeFileName = rootPath + "\\Positifs\\LeftBeforePositif\\InsoleVolume_Left.stl";
            }
            else
            {
                destinationFileName = rootPath + "\\InsoleToMill_Right.stl";
                saveInsoleVolumeFileName = rootPath + "\\Positifs\\RightBeforePositif\\InsoleVolume_Right.stl";
            }

            SaveForRecover(saveInsoleVolumeFileName, model);

            SaveModel(destinationFileName, model);

            model.Entities.Clear();

            ReadInsoleToMill(destinationFileName, model);

            // After Clear, the reloaded mesh is the first entity; this step assumes the reload
            // added at least one entity.
            var entity = model.Entities[0];

            // A 180 degree turn about the Y axis through the origin turns the insole upside down.
            // The translation then lifts it so its lowest point rests on Z = 0; for example, a
            // BoxMin.Z of −12 moves it up by 12.
            entity.Rotate(Utility.DegToRad(180), Plane.XY.AxisY);
            entity.Translate(0, 0, -entity.BoxMin.Z);

            model.Rendered.ShowEdges = false;

            model.Entities.Regen();
            model.Invalidate();
        }


        /// <summary>
        /// Exports every entity in the model to the given STL path and returns that same path
        /// unchanged.
        /// </summary>
        public static string SaveModel(string destinationFileName, Model model)
        {
            string resultFileName = destinationFileName;
            var param = new WriteParams(model, false);
            var exporter = new devDept.Eyeshot.Translators.WriteSTL(param, resultFileName, false);
            exporter.DoWork();
            return resultFileName;
        }

        /// <summary>
        /// Deselects all entities, selects the first "warped-base" entity and exports with
        /// SelectedOnly, so the file holds just that surface. It throws if no entity carries the
        /// tag and leaves nothing selected.
        /// </summary>
        private static string SaveForRecover(string destinationFileName, Model model)
        {
            string resultFileName = destinationFileName;
            model.Entities.ForEach(ro => ro.Selected = false);
            var entity = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
            entity.Selected = true;
            var param = new WriteParams(model, false);
            param.SelectedOnly = true;
            var exporter = new WriteSTL(param, resultFileName, false);
            exporter.DoWork();
            entity.Selected = false;
            return resultFileName;
        }

        /// <summary>
        /// Exports only the first "filling_premier" entity in the same select-and-export way. It
        /// then passes the same path to MeshLabHelper.SubDivision as both input and output.
        /// </summary>
        private static string SaveAndOpenFilling(string destinationFileName, Model model)
        {
            string resultFileName = destinationFileName;
            model.Entities.ForEach(ro => ro.Selected = false);

            var entity = model.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "filling_premier");

            entity.Selected = true;
            var param = new WriteParams(model, false);
            param.SelectedOnly = true;
            var exporter = new WriteSTL(param, resultFileName, false);

            exporter.DoWork();
            entity.Selected = false;

            MeshLabHelper.SubDivision(resultFileName, resultFileName);

            return resultFileName;
        }

        /// <summary>
        /// Replaces the piece with a ColorSmooth mesh that has the same triangles and a per-vertex
        /// colour. Each colour comes from GetColorFromZ using the absolute Z of the vertex, so
        /// colour bands follow depth below or above Z = 0 in the same way.
        /// </summary>
        internal static void ApplyMaterialColoredPointsMethod(CustomModel model, Mesh piece, MillingBlockThicknessVM[] blocks)
        {
            var indices = new IndexTriangle[piece.Triangles.Length];
            var points = new PointRGB[piece.Vertices.Length];

            for (int i = 0; i < piece.Triangles.Length; i++)
            {
                indices[i] = piece.Triangles[i];
            }

            for (int i = 0; i < piece.Vertices.Length; i++)
            {
                points[i] = new PointRGB(piece.Vertices[i].X, piece.Vertices[i].Y, piece.Vertices[i].Z, GetColorFromZ(Convert.ToDecimal(Math.Abs(piece.Vertices[i].Z)), blocks.ToList()));
            }

            var newMesh = new Mesh(Mesh.natureType.ColorSmooth)
            {
                Triangles = indices,
                Vertices = points
            };

            // The original piece is removed and the coloured copy added in its place. The new mesh
            // gets no EntityData tag here.
            model.Entities.Remove(piece);

            model.Entities.Add(newMesh);
        }

        /// <summary>
        /// Handles exactly one or two blocks; for any other count the piece is left untouched. With
        /// one block the whole piece takes that block's colour. With two blocks the piece is split
        /// by a horizontal plane at blocks[0].Thickness. The blocks are used in array order here,
        /// not by their Order value.
        /// </summary>
        internal static void ApplyMaterialSolidSplitMethod(CustomModel model, Mesh piece, MillingBlockThicknessVM[] blocks)
        {
            if (blocks.Length == 1)
            {
                var firstBlockColor = System.Drawing.Color.FromArgb(255, (int)blocks[0].Red, (int)blocks[0].Green, (int)blocks[0].Blue);
                piece.Color = firstBlockColor;
                piece.ColorMethod = colorMethodType.byEntity;
            }
            else if (blocks.Length == 2)
            {

                var firstBlockColor = System.Drawing.Color.FromArgb(255, (int)blocks[0].Red, (int)blocks[0].Green, (int)blocks[0].Blue);
                var firstBlockColor1 = System.Drawing.Color.FromArgb(255, (int)blocks[1].Red, (int)blocks[1].Green, (int)blocks[1].Blue);

                // Cutting plane
                Plane cuttingPlane = Plane.XY;
                cuttingPlane.Translate(0, 0, Convert.ToDouble(blocks[0].Thickness));
                // The two Flip calls cancel out, so the plane used for SplitBy keeps its original
                // orientation at Z equal to the first block's thickness.
                cuttingPlane.Flip();

                // Insole to mill
                var mesh = Solid.FromTriangles(piece.Vertices.ToList(), piece.Triangles.ToList());

                // The piece is removed before the split, so only the split parts added below
                // represent it afterward.
                model.Entities.Remove(piece);

                cuttingPlane.Flip();

                // Splitting
                mesh.SplitBy(cuttingPlane, out Solid[] parts1, out Solid[] parts2);

                model.Entities.Remove(mesh);

                // Setting colors to the entities resulting from the splitting process

                if (parts1 != null && parts1.Length > 0)
                {
                    foreach (var part1 in parts1)
                    {
                        part1.Color = firstBlockColor;
                        part1.ColorMethod = colorMethodType.byEntity;
                        model.Entities.Add(part1);
                    }
                }


                if (parts2 != null && parts2.Length > 0)
                {
                    foreach (var part2 in parts2)
                    {
                        part2.Color = firstBlockColor1;
                        part2.ColorMethod = colorMethodType.byEntity;
                        model.Entities.Add(part2);
                    }

                }

            }
        }

        /// <summary>
        /// Walks the blocks in ascending Order and returns the colour of the first one whose
        /// Thickness is at least zVal, with alpha 100. Example: blocks of thickness 5 (order 1) and
        /// 10 (order 2) give a vertex at |Z| = 7 the second block's colour; any |Z| above 10 keeps
        /// the Azure default.
        /// </summary>
        private static System.Drawing.Color GetColorFromZ(decimal zVal, List<MillingBlockThicknessVM> thicknesses)
        {
            System.Drawing.Color res = System.Drawing.Color.Azure;

            foreach (var thicknessVariable in thicknesses.OrderBy(ro => ro.Order))
            {
                if (zVal <= thicknessVariable.Thickness)
                {
                    res = System.Drawing.Color.FromArgb(100, (int)thicknessVariable.Red, (int)thicknessVariable.Green, (int)thicknessVariable.Blue);
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a preview shell: the warped-base outline is extruded upward with a draft and cut
        /// at the given thickness, and the top opening is capped with a fan. FlipNormal changes the
        /// warped-base mesh itself, and both new meshes are added with their own simulation tag.
        /// </summary>
        public static void SimulateReverseInsoleView(CustomModel model, double thickness)
        {
            var mesh = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base") as Mesh;

            mesh.Color = System.Drawing.Color.Azure;

            mesh.FlipNormal();

            // The centroid is a plain average of the vertices, not area-weighted, and serves only
            // as the pivot for angular sorting.
            var pX = mesh.Vertices.Sum(v => v.X) / mesh.Vertices.Length;
            var pY = mesh.Vertices.Sum(v => v.Y) / mesh.Vertices.Length;
            var pZ = mesh.Vertices.Sum(v => v.Z) / mesh.Vertices.Length;

            var centroid = new Point3D(pX, pY, pZ);

            var meshBorderPts = ZoneHelper.GetBorderPoints(mesh);

            // Sorting by angle around the centroid turns the unordered border points into a loop
            // order around the outline.
            meshBorderPts = meshBorderPts
                .Select(ro => new Ordered3DPoint(centroid, ro))
                .ToList()
                .OrderBy(ro => ro.AngleToCentroid)
                .ToList()
                .Select(ro => ro.RefPoint)
                .ToList();

            // Repeating the first point at the end closes the degree-1 curve, which is a polyline
            // through the sorted points.
            meshBorderPts.Add(new Point3D(meshBorderPts[0].X, meshBorderPts[0].Y, meshBorderPts[0].Z));

            var profiloutline = new Curve(1, meshBorderPts);

            var path = new Vector3D(0, 0, 80);

            // Extrudes the outline 80 units along +Z with a draft angle of −21.8 degrees.
            var extrudedOutline = profiloutline.ExtrudeAsSurface(path, Utility.DegToRad(-21.8), 5);

            // Tessellates the surface at 0.1 before it is converted to a mesh.
            extrudedOutline[0].Regen(0.1);

            Mesh extrudedOutlineMesh = extrudedOutline[0].ConvertToMesh(0, 0, Mesh.natureType.Smooth, false);

            // Cutting plane
            Plane cuttingPlane = Plane.XY;

            cuttingPlane.Translate(0, 0, thickness);

            extrudedOutlineMesh.CutBy(cuttingPlane, true);

            // Keeps only vertices lying exactly at Z = thickness, which relies on the cut leaving
            // rim vertices exactly on the plane. The centroid is then projected to Z = 0 so
            // sorting depends on X and Y alone.
            var thicknessPoints = extrudedOutlineMesh.Vertices.Where(ro => ro.Z == thickness).ToList();


            thicknessPoints = thicknessPoints
                .Select(ro => new Ordered3DPoint(new Point3D(centroid.X, centroid.Y, 0), ro))
                .ToList()
                .OrderBy(ro => ro.AngleToCentroid)
                .ToList()
                .Select(ro => ro.RefPoint)
                .ToList();


            // The sorted rim points become a fan cap through CoshInsideTriangulation.
            Mesh cosh = CoshInsideTriangulation(thicknessPoints);
            // The fan centre is the last vertex; it is lifted to the rim height.
            cosh.Vertices[cosh.Vertices.Length - 1].Z = thickness;

            cosh.Color = System.Drawing.Color.Azure;
            cosh.ColorMethod = colorMethodType.byEntity;
            extrudedOutlineMesh.Color = System.Drawing.Color.Azure;
            extrudedOutlineMesh.ColorMethod = colorMethodType.byEntity;

            // Both meshes carry "warped_base_insole_simulation", with underscores, which is
            // distinct from the "warped-base" tag the other methods search for.
            cosh.EntityData = "warped_base_insole_simulation";
            extrudedOutlineMesh.EntityData = "warped_base_insole_simulation";

            model.Entities.Add(cosh);
            model.Entities.Add(extrudedOutlineMesh);

            model.Invalidate();
        }

        /// <summary>
        /// Zips two border lists into a strip. It starts at the first upper point, its nearest
        /// lower point and the nearest other upper point. Each step then adds one upper and one
        /// lower point plus two triangles, with used points filtered out so the walk moves along
        /// the borders.
        /// </summary>
        internal static Mesh CoshLinearTriangulation(List<Point3D> upperEntityBorderPoints, List<Point3D> lowerEntityBorderPoints)
        {
            var vertices = new List<Point3D>();

            var indices = new List<IndexTriangle>();

            var point1 = upperEntityBorderPoints[0];
            var point2 = ZoneHelper.GetNearestPoint(point1, lowerEntityBorderPoints);
            vertices.Add(point1);

            vertices.Add(point2);

            var otherPoints = upperEntityBorderPoints.Where(ro => !vertices.Contains(ro)).ToList();
            var point3 = ZoneHelper.GetNearestPoint(point1, otherPoints);

            vertices.Add(point3);

            var otherPoints2 = lowerEntityBorderPoints.Where(ro => !vertices.Contains(ro)).ToList();
            var point4 = ZoneHelper.GetNearestPoint(point2, point3, otherPoints2, true);

            vertices.Add(point4);

            // Example of the index pattern: the seed gives (0,1,2) and (3,2,1). The first loop
            // step, with incrementor 2, appends vertices 4 and 5 and adds (2,3,4) and (5,4,3).
            indices.Add(new IndexTriangle(0, 1, 2));
            indices.Add(new IndexTriangle(3, 2, 1));

            int incrementor = 2;

            var previousPoint = new Point3D();
            var lastPoint1 = new Point3D(point3.X, point3.Y, point3.Z);
            var lastPoint2 = new Point3D(point2.X, point2.Y, point2.Z);

            var list = new List<Point3D>();
            // The walk repeats until the chosen upper point equals lastPoint1, a copy of the first
            // upper point after the start. Because used points are filtered out, that point can be
            // chosen again only once the unused list is empty and the full upper list is searched.
            while (previousPoint != lastPoint1)
            {
                point1 = new Point3D(point3.X, point3.Y, point3.Z);
                point2 = new Point3D(point4.X, point4.Y, point4.Z);

                list = upperEntityBorderPoints.Where(ro => !vertices.Contains(ro)).ToList();
                // An empty unused list falls back to the full list, so GetNearestPoint always has
                // candidates once every point has been used.
                if (list.Count == 0)
                    list = upperEntityBorderPoints;

                point3 = ZoneHelper.GetNearestPoint(point1, list);
                vertices.Add(point3);
                list = lowerEntityBorderPoints.Where(ro => !vertices.Contains(ro)).ToList();
                if (list.Count == 0)
                    list = lowerEntityBorderPoints;
                point4 = ZoneHelper.GetNearestPoint(point2, point3, list, true);
                vertices.Add(point4);

                indices.Add(new IndexTriangle(incrementor, incrementor + 1, incrementor + 2));
                indices.Add(new IndexTriangle(incrementor + 3, incrementor + 2, incrementor + 1));

                previousPoint = point3;
                incrementor = incrementor + 2;
            }

            var strip = new Mesh();

            strip.EdgeStyle = Mesh.edgeStyleType.Sharp;
            strip.Color = System.Drawing.Color.Azure;
            strip.ColorMethod = colorMethodType.byEntity;
            strip.Triangles = indices.Distinct().ToArray();
            strip.Vertices = vertices.ToArray();
            strip.LightWeight = true;

            strip.EntityData = "mesh";

            return strip;
        }

        /// <summary>
        /// Works like SimulateReverseInsoleView, but first lowers the warped base by thickness and
        /// then cuts the extrusion at Z = 0. The area centroid from GetArea is the sorting pivot,
        /// the normals are not flipped, and both new meshes are tagged "filling_premier".
        /// </summary>
        public static void GenerateReverseInsoleView(CustomModel model, double thickness)
        {
            var mesh = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base") as Mesh;

            mesh.Color = System.Drawing.Color.Azure;
            mesh.Translate(0, 0, -thickness);
            var meshBorderPts = ZoneHelper.GetBorderPoints(mesh);
            mesh.GetArea(out Point3D location);

            meshBorderPts = meshBorderPts
                .Select(ro => new Ordered3DPoint(location, ro))
                .ToList()
                .OrderBy(ro => ro.AngleToCentroid)
                .ToList()
                .Select(ro => ro.RefPoint)
                .ToList();

            meshBorderPts.Add(new Point3D(meshBorderPts[0].X, meshBorderPts[0].Y, meshBorderPts[0].Z));

            var profiloutline = new Curve(1, meshBorderPts);

            var path = new Vector3D(0, 0, 80);

            var extrudedOutline = profiloutline.ExtrudeAsSurface(path, Utility.DegToRad(-21.8), 5);

            extrudedOutline[0].Regen(0.1);

            Mesh extrudedOutlineMesh = extrudedOutline[0].ConvertToMesh(0, 0, Mesh.natureType.Smooth, false);

            extrudedOutlineMesh.Color = System.Drawing.Color.Azure;
            extrudedOutlineMesh.ColorMethod = colorMethodType.byEntity;

            // Cutting plane
            Plane cuttingPlane = Plane.XY;

            extrudedOutlineMesh.CutBy(cuttingPlane, true);

            // The rim is the set of vertices exactly at Z = 0 after the cut. The fan centre from
            // CoshInsideTriangulation is already at Z = 0, so it needs no lift here.
            var thicknessPoints = extrudedOutlineMesh.Vertices.Where(ro => ro.Z == 0).ToList();

            thicknessPoints = thicknessPoints
                .Select(ro => new Ordered3DPoint(new Point3D(location.X, location.Y, 0), ro))
                .ToList()
                .OrderBy(ro => ro.AngleToCentroid)
                .ToList()
                .Select(ro => ro.RefPoint)
                .ToList();


            Mesh cosh = CoshInsideTriangulation(thicknessPoints);

            cosh.Color = System.Drawing.Color.Azure;
            cosh.ColorMethod = colorMethodType.byEntity;

            cosh.EntityData = "filling_premier";
            extrudedOutlineMesh.EntityData = "filling_premier";

            model.Entities.Add(cosh);
            model.Entities.Add(extrudedOutlineMesh);

            model.Invalidate();

        }

        /// <summary>
        /// Creates the target directory if it is missing. Because SelectedOnly is set, only
        /// entities selected beforehand are written to the file.
        /// </summary>
        private static string SaveFillingSimulation(Model model, string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            var param = new WriteParams(model, false);
            param.SelectedOnly = true;
            var exporter = new WriteSTL(param, fileName, false);

            exporter.DoWork();

            return fileName;
        }

        /// <summary>
        /// Triangulates a rim as a fan around a centre at the midpoint of the rim's X and Y
        /// bounding box, at Z = 0. The centre is appended to the caller's list, so the list is
        /// modified and its last element becomes the fan centre.
        /// </summary>
        internal static Mesh CoshInsideTriangulation(List<Point3D> vertices)
        {
            var centerPoint = new Point3D((vertices.Max(ro => ro.X) + vertices.Min(ro => ro.X)) / 2, (vertices.Max(ro => ro.Y) + vertices.Min(ro => ro.Y)) / 2, 0);

            vertices.Add(centerPoint);

            var indices = new List<IndexTriangle>();

            // Each triangle joins the centre, at index Count − 1, to consecutive rim points.
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                var indice = new IndexTriangle(vertices.Count - 1, i, i + 1);

                indices.Add(indice);
            }

            // The closing triangle joins the last rim point back to the first.
            indices.Add(new IndexTriangle(vertices.Count - 1, vertices.Count - 2, 0));

            var cosh = new Mesh();
            cosh.Color = System.Drawing.Color.Azure;
            cosh.ColorMethod = colorMethodType.byEntity;
            cosh.EdgeStyle = Mesh.edgeStyleType.Sharp;
            cosh.Triangles = indices.ToArray();
            cosh.Vertices = vertices.ToArray();
            cosh.Color = System.Drawing.Color.Azure;
            cosh.ColorMethod = colorMethodType.byEntity;

            return cosh;
        }
    }
}

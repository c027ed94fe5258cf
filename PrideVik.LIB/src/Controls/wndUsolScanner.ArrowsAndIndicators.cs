/*
 * Drives mouse interaction with two side-by-side 3D scenes: it moves a set of four arrow meshes
 * onto the centre of whatever entity is under the cursor, sends mouse-up clicks to the selected
 * measuring tool, draws temporary red indicator lines while a measurement text block is hovered,
 * toggles the toolbox beside the left or right scene, and prints a scene. The methods share state
 * through fields: tempArrows and centerOfArrows must be built by CreateArrowsDirections before
 * TranslateAndShowArrows moves them. selectedTool is set by btnTool_Click and consumed on
 * mouse-up. activeScene ("left" or "right") is set by the toolbox toggles and picks the scene that
 * the indicator lines and distance tool act on.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Region = devDept.Eyeshot.Entities.Region;
using Vector3D = devDept.Geometry.Vector3D;

namespace PrideVik.LIB.Controls
{
    /// <summary>
    /// Lógica de interacción para wndUsolScanner.xaml
    /// </summary>
    public partial class wndUsolScanner : Window
    {
        /// <summary>
        /// Moves the arrows by the vector from their current centre to the centre of the hovered
        /// entity's bounding box, so centerOfArrows must always match where the arrows really are.
        /// Example: arrows at (0,0,0) and an entity box of (2,2,0)-(6,4,2) give a centre of
        /// (4,3,1), so every arrow moves by (4,3,1).
        /// </summary>
        private void TranslateAndShowArrows(Point mouseLocation, Model model)
        {
            entityIndex = model.GetEntityUnderMouseCursor(mouseLocation, true);
            // Index 0 is treated the same as no hit, so the first entity in the scene never gets
            // arrows. The arrows are only taken off the temp list and are not moved, so the next
            // hit translates them from where they were left.
            if (entityIndex < 1)
            {
                if (tempArrows != null)
                {
                    model.TempEntities.Remove(tempArrows[0]);
                    model.TempEntities.Remove(tempArrows[1]);
                    model.TempEntities.Remove(tempArrows[2]);
                    model.TempEntities.Remove(tempArrows[3]);
                }

                model.Invalidate();
                return;
            }
            // Requires CreateArrowsDirections to have filled tempArrows, because the four meshes
            // are used here without a null check.
            var placable = model.Entities[entityIndex];
            var center = ((placable.BoxMax + placable.BoxMin) / 2);
            var translation = new Vector3D(centerOfArrows, center);
            tempArrows[0].Translate(translation);
            tempArrows[2].Translate(translation);
            tempArrows[1].Translate(translation);
            tempArrows[3].Translate(translation);
            centerOfArrows = center;

            // Fewer than four temp entities is taken to mean the arrows were removed earlier, so
            // they are added back once instead of being added again on every mouse move.
            if (model.TempEntities.Count < 4)
            {
                model.TempEntities.Add(tempArrows[0]);
                model.TempEntities.Add(tempArrows[1]);
                model.TempEntities.Add(tempArrows[2]);
                model.TempEntities.Add(tempArrows[3]);
                model.TempEntities.UpdateBoundingBox();
            }
            model.Invalidate();
        }

        /// <summary>
        /// Builds four flat arrow meshes around the origin pointing along +X, +Y, -X and -Y, after
        /// first taking any previous arrows off the model's temp list.
        /// </summary>
        private void CreateArrowsDirections(Model model1)
        {
            if (tempArrows != null)
            {
                model1.TempEntities.Remove(tempArrows[0]);

                model1.TempEntities.Remove(tempArrows[1]);

                model1.TempEntities.Remove(tempArrows[2]);

                model1.TempEntities.Remove(tempArrows[3]);
            }
            tempArrows = new Mesh[4];
            // The closed outline has a shaft from x 0 to 3 with half-width 0.25, then a head from
            // x 3 to a tip at x 6 with half-width 0.8. The first point is repeated at the end to
            // close the region.
            var curve = new LinearPath(xyzPlane, new Point2D[]
            {
                new Point2D(0,-.25),
                new Point2D(3,-0.25),
                new Point2D(3,-.8),
                new Point2D(6,0),
                new Point2D(3,.8),
                new Point2D(3,0.25),
                new Point2D(0,0.25),
                new Point2D(0,-0.25),
            });

            var contour = new Region(curve, xyzPlane);
            // The region is extruded 2 units into a smooth mesh, with 0.1 as the tolerance, and
            // coloured. The other three arrows are cloned from this one and so keep its colour.
            tempArrows[0] = ((PlanarEntity)contour).ExtrudeAsMesh(2, 0.1, Mesh.natureType.Smooth);
            tempArrows[0].Regen(0.1);
            tempArrows[0].Color = Color.DodgerBlue;

            // Each clone is rotated about Z by 90°, 180° and -90° to point along +Y, -X and -Y. It
            // is regenerated after the rotation so its display data follows the new geometry.
            tempArrows[1] = (Mesh)tempArrows[0].Clone();
            tempArrows[1].Rotate(Math.PI / 2, xyzPlane.AxisZ);
            tempArrows[1].Regen(0.1);

            tempArrows[2] = (Mesh)tempArrows[0].Clone();
            tempArrows[2].Rotate(Math.PI, xyzPlane.AxisZ);
            tempArrows[2].Regen(0.1);

            tempArrows[3] = (Mesh)tempArrows[0].Clone();
            tempArrows[3].Rotate(-Math.PI / 2, xyzPlane.AxisZ);
            tempArrows[3].Regen(0.1);


            // The box diagonal of the unrotated arrow gives its extents; side is the larger of the
            // X and Y extents. For this outline the X extent is 6, so each arrow is pushed about 3
            // units outward: the +X arrow then spans roughly 3 to 9, which leaves an empty square
            // in the middle for the entity.
            var vector = new Vector3D(tempArrows[0].BoxMin, tempArrows[0].BoxMax);

            var side = Math.Max(Vector3D.Dot(vector, xyzPlane.AxisX), Vector3D.Dot(vector, xyzPlane.AxisY));
            var trans1 = xyzPlane.AxisX * side / 2;
            var trans2 = xyzPlane.AxisY * side / 2;

            tempArrows[0].Translate(trans1);
            tempArrows[1].Translate(trans2);
            tempArrows[2].Translate(-1 * trans1);
            tempArrows[3].Translate(-1 * trans2);

            // The arrows are now grouped around the origin, so the reference point for the next
            // relative translation is reset to match.
            centerOfArrows = new Point3D(0, 0, 0);
        }

        /// <summary>
        /// Every mouse release clears entityIndex. The distance, angle, height and label tools act
        /// once and then reset to None, while the surface tool stays active across clicks until a
        /// right click ends it.
        /// </summary>
        private void scene_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            entityIndex = -1;
            if (selectedTool != SelectedTool.None)
            {
                switch (selectedTool)
                {
                    case SelectedTool.None:
                        break;
                    case SelectedTool.Distance:
                        AddDistancePoints(e, sender as Model);
                        selectedTool = SelectedTool.None;
                        break;
                    case SelectedTool.Angle:
                        AddAnglePoints(e, sender as Model);
                        selectedTool = SelectedTool.None;
                        break;
                    case SelectedTool.Height:
                        AddHeightPoint(e, sender as Model);
                        selectedTool = SelectedTool.None;
                        break;
                    case SelectedTool.Surface:

                        if (e.ChangedButton == MouseButton.Left)
                        {
                            // --- Creates a new point for the surface
                            if (string.IsNullOrEmpty(guid)) guid = System.Guid.NewGuid().ToString().Substring(0, 8);
                            // One guid is created on the first left click and kept until the right
                            // click, so all points of one surface share it. The click is projected
                            // onto the XY plane with Z forced to 0, and pointIndex records the
                            // order in which the points were placed.
                            var point = RenderContextUtility.ConvertPoint(ActiveScene.GetMousePosition(e));
                            ActiveScene.ScreenToPlane(point, xyzPlane, out Point3D convPoint);
                            convPoint.Z = 0;
                            AddCustomShape(convPoint, guid, pointIndex);
                            pointIndex++;
                        }
                        else if (e.ChangedButton == MouseButton.Right)
                        {
                            selectedTool = SelectedTool.None;

                            // Gathers this surface's point entities by their EntityData and orders
                            // them by the integer before the first '-'. int.Parse throws if that
                            // prefix is not numeric. Each point's position is read from its
                            // bounding-box maximum, flattened to Z 0.
                            var list = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().Contains("-surface-point-" + guid)).ToList();
                            var coordinates = new List<CustomPoint3D>();
                            foreach (Entity ent in list.OrderBy(ro => int.Parse(ro.EntityData.ToString().Split('-')[0])))
                            {
                                coordinates.Add(new CustomPoint3D(ent.BoxMax.X, ent.BoxMax.Y, 0));
                            }
                            // ---- Create zone surface
                            if (coordinates.Count > 2)
                            {
                                // A zone needs at least three points to enclose an area.
                                AddZoneSurface(coordinates, guid);
                            }
                            else
                            {
                                // With fewer than three points no surface can be made, so the
                                // point markers already placed are removed from the scene.
                                foreach (Entity ent in list)
                                {
                                    ActiveScene.Entities.Remove(ent);
                                }
                                ActiveScene.Invalidate();
                            }
                            // Clearing guid makes the next left click start a new surface with a
                            // fresh id.
                            guid = string.Empty;
                        }
                        break;
                    case SelectedTool.Label:
                        AddLabelPoint(e, sender as Model);
                        selectedTool = SelectedTool.None;
                        break;
                }

            }
            else if (selectedLabel != null)
            {
                // With no tool active, a release while a label is selected opens the custom label
                // panel.
                grdCustomLabel.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Maps the hovered text block's name to the two landmark names its measurement spans.
        /// tbMedioFootWidth is matched but draws nothing, and unknown names are ignored.
        /// </summary>
        private void tb_MouseEnter(object sender, MouseEventArgs e)
        {
            switch ((sender as TextBlock).Name)
            {
                case "tbArchLength":
                    DrawIndicatorLine("HeelCenter", "FirstMet", "tbArchLength");
                    break;
                case "tbM1Length":
                    DrawIndicatorLine("HeelTip", "FirstMet", "tbM1Length");
                    break;
                case "tbM5Length":
                    DrawIndicatorLine("HeelTip", "FifthMet", "tbM5Length");
                    break;
                case "tbHeelLenght":
                    DrawIndicatorLine("HeelTip", "HeelCenter", "tbHeelLenght");
                    break;
                case "tbLateralArchLength":
                    DrawIndicatorLine("HeelTip", "LatForeFoot", "tbLateralArchLength");
                    break;
                case "tbMedianeArchLength":
                    DrawIndicatorLine("HeelTip", "MedForeFoot", "tbMedianeArchLength");
                    break;
                case "tbForeFootWidth":
                    DrawIndicatorLine("LatForeFoot", "MedForeFoot", "tbForeFootWidth");
                    break;
                case "tbHeelWidth":
                    DrawIndicatorLine("MedHeel", "LatHeel", "tbHeelWidth");
                    break;
                case "tbMedioFootWidth":
                    break;
                case "tbM1M5Width":
                    DrawIndicatorLine("FirstMet", "FifthMet", "tbM1M5Width");
                    break;
                case "tbArchWidth":
                    DrawIndicatorLine("Arch", "UserPoint1", "tbArchWidth");
                    break;
                case "tbToeAngle":
                    DrawIndicatorLine("MedToe", "MedForeFoot", "tbToeAngle");
                    break;
                case "tbFoot":
                    DrawIndicatorLine("ToeTip", "HeelTip", "tbFoot");
                    break;
            }
        }

        /// <summary>
        /// Finds the first entity in the active scene whose EntityData equals each landmark name
        /// and uses its first vertex as the position. If either landmark is missing, nothing is
        /// drawn.
        /// </summary>
        private void DrawIndicatorLine(string firstPointName, string secondPointName, string senderName)
        {
            var eModel = activeScene == "left" ? sceneLeft : sceneRight;
            var firstPoint = eModel.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == firstPointName).FirstOrDefault();
            var secondPoint = eModel.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == secondPointName).FirstOrDefault();
            if (firstPoint != null && secondPoint != null)
            {
                var startLine = firstPoint.Vertices.First();
                var endLine = secondPoint.Vertices.First();
                // A vertical line rises from each landmark to Z 5, and a dashed line joins the two
                // tops at Z 5, so the measured span shows above the foot surface. Every line is
                // tagged "temp-line-" plus the sender name so tb_MouseLeave can find it.
                var line1 = new Line(startLine, new Point3D(startLine.X, startLine.Y, 5));
                line1.EntityData = "temp-line-" + senderName;
                line1.LineWeight = 5;
                eModel.Entities.Add(line1);
                // Colour and weight are set to byEntity so the red colour and line weight given
                // here are used when the line is drawn.
                line1.ColorMethod = colorMethodType.byEntity;
                line1.LineWeightMethod = colorMethodType.byEntity;
                line1.LineWeight = 5;
                line1.Color = Color.Red;

                var line2 = new Line(endLine, new Point3D(endLine.X, endLine.Y, 5));
                line2.EntityData = "temp-line-" + senderName;
                eModel.Entities.Add(line2);
                line2.ColorMethod = colorMethodType.byEntity;
                line2.LineWeightMethod = colorMethodType.byEntity;
                line2.LineWeight = 5;
                line2.Color = Color.Red;


                var line = new Line(new Point3D(startLine.X, startLine.Y, 5), new Point3D(endLine.X, endLine.Y, 5));
                line.EntityData = "temp-line-" + senderName;
                line.ColorMethod = colorMethodType.byEntity;
                line.LineWeightMethod = colorMethodType.byEntity;
                line.LineWeight = 4;
                line.Color = Color.Red;
                line.LineTypeMethod = colorMethodType.byEntity;
                line.LineTypeName = "DashDot";
                eModel.Entities.Add(line);
                eModel.Invalidate();
            }
        }

        /// <summary>
        /// Removes every "temp-line-" entity from the active scene, no matter which text block drew
        /// it.
        /// </summary>
        private void tb_MouseLeave(object sender, MouseEventArgs e)
        {
            var eModel = activeScene == "left" ? sceneLeft : sceneRight;
            Predicate<Entity> filter = FindLineEntities;
            eModel.Entities.RemoveAll(filter);
            eModel.Invalidate();
        }
        public bool FindLineEntities(Entity ent)
        {
            return ent.EntityData != null && ent.EntityData.ToString().StartsWith("temp-line-");
        }
        /// <summary>
        /// A left margin of 268 marks the toolbox as sitting beside the left scene. A click while
        /// it is open there closes it and clears the tool. Otherwise the toolbox moves to the left
        /// scene, opens and makes that scene active. Example: if it is open at 875, a click here
        /// moves it to 268 instead of closing it.
        /// </summary>
        private void imgToolsLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (grdTools.Visibility == Visibility.Visible && brdToolbox.Margin.Left == 268)
            {
                grdTools.Visibility = Visibility.Collapsed;
                selectedTool = SelectedTool.None;
                return;
            }
            brdToolbox.Margin = new Thickness(268, brdToolbox.Margin.Top, 0, 0);
            grdTools.Visibility = Visibility.Visible;
            activeScene = "left";
        }

        /// <summary>
        /// Mirrors the left toggle, with margin 875 marking the right scene.
        /// </summary>
        private void imgToolsRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (grdTools.Visibility == Visibility.Visible && brdToolbox.Margin.Left == 875)
            {
                grdTools.Visibility = Visibility.Collapsed;
                selectedTool = SelectedTool.None;
                return;
            }
            brdToolbox.Margin = new Thickness(875, brdToolbox.Margin.Top, 0, 0);
            grdTools.Visibility = Visibility.Visible;
            activeScene = "right";
        }

        /// <summary>
        /// Builds a temp path from 8 GUID characters. An STL export of the scene is started under
        /// the same name with a .stl extension, and the scene is rendered at its current pixel size
        /// and saved under the .jpg path.
        /// </summary>
        private void imgPrintRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {

                printing = true;
                var path = Path.GetTempPath() + System.Guid.NewGuid().ToString().Substring(0, 8) + ".jpg";
                var writeParams = new WriteParams(sceneRight, false);
                var stlWriter = new WriteSTL(writeParams, Path.ChangeExtension(path, ".stl"), false);
                sceneRight.StartWork(stlWriter);
                using (var bitmap = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight), true, true))
                {
                    bitmap.Save(path);
                }
                // Starts the file with the shell "Print" verb, so the application registered for
                // that file type prints it.
                Process p = new Process();
                p.StartInfo.FileName = path;
                p.StartInfo.Verb = "Print";
                p.Start();
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "PrintRight", true);
            }
        }

        /// <summary>
        /// Same steps as the right print handler, applied to the left scene.
        /// </summary>
        private void imgPrintLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                printing = true;
                var path = Path.GetTempPath() + System.Guid.NewGuid().ToString().Substring(0, 8) + ".jpg";
                var writeParams = new WriteParams(sceneLeft, false);
                var stlWriter = new WriteSTL(writeParams, Path.ChangeExtension(path, ".stl"), false);
                sceneLeft.StartWork(stlWriter);
                using (var bitmap = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight), true, true))
                {
                    bitmap.Save(path);
                }
                Process p = new Process();
                p.StartInfo.FileName = path;
                p.StartInfo.Verb = "Print";
                p.Start();
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "PrintRight", true);
            }
        }

        /// <summary>
        /// The button's Tag string picks the tool. An unmatched tag leaves the current tool as it
        /// was, but the toolbox is collapsed either way.
        /// </summary>
        private void btnTool_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as Button).Tag.ToString())
            {
                case "height":
                    selectedTool = SelectedTool.Height;
                    break;
                case "distance":
                    selectedTool = SelectedTool.Distance;
                    break;
                case "angle":
                    selectedTool = SelectedTool.Angle;
                    break;
                case "label":
                    selectedTool = SelectedTool.Label;
                    break;
                case "surface":
                    selectedTool = SelectedTool.Surface;
                    break;
            }
            grdTools.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Places a distance marker where the user clicked, but only on the scene whose Tag matches
        /// activeScene.
        /// </summary>
        private void AddDistancePoints(MouseButtonEventArgs e, Model model)
        {
            try
            {
                var point = RenderContextUtility.ConvertPoint(model.GetMousePosition(e));

                if (model.Tag.ToString() != activeScene) { return; }
                model.ScreenToPlane(point, xyzPlane, out Point3D convPoint);

                if (model.Entities.Count > 0)
                {
                    // Looks for a vertex of the first entity lying within 1 unit of the click in
                    // both X and Y, with the limits themselves excluded, and borrows its Z so the
                    // marker sits on the surface. Example: a click at (10, 20) and a vertex at
                    // (10.4, 19.7, 3.2) give Z 3.2. If no vertex is close enough, Z stays at the
                    // projected value.
                    var swapPoint = model.Entities[0].Vertices.Where(ro => ro.X < convPoint.X + 1 && ro.X > convPoint.X - 1 && ro.Y < convPoint.Y + 1 && ro.Y > convPoint.Y - 1).FirstOrDefault();
                    if (swapPoint != null)
                    {
                        convPoint.Z = swapPoint.Z;
                    }
                    // Each marker gets its own "tool-distance-" tag with 8 GUID characters, so
                    // markers can be told apart. If the scene has no entities, nothing is added.
                    AddDistanceSpheres(convPoint, "tool-distance-" + System.Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddDistancePoints", true);
            }
        }
    }
}

/*
 * Gives the integration control its measurement overlays, torsion readouts, printing and distance
 * tools, working on the two foot scenes (sceneLeft and sceneRight) chosen through SelectedScene.
 * Torsion indicators are refreshed by summing the undo helper's modification entries for the
 * selected foot. Hovering a measurement text block draws red guides between named landmark
 * entities on both scenes, and leaving it strips them out again by their shared "temp-line-" tag.
 * Distance tools place tagged spheres on the active foot mesh, then join two spheres sharing a
 * name with a line and a millimetre label, writing centroids and distance back into CurrentScan.
 */
using PrideVik.LIB.Classes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Diagnostics;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Entities;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using PrideVik.LIB.Controls;
using System.ComponentModel;
using System.Windows.Resources;
using System.Data.SQLite;
using System.Data;

namespace PrideVik.LIB
{
    /// <summary>
    /// Lógica interna para ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        private void ShowTorsionValues()
        {
            try
            {
                // Any SelectedScene value other than "left" reads the right foot's modification
                // list.
                var currentModifications = SelectedScene == "left" ? undoHelper.LeftModifications : undoHelper.RightModifications;
                // Each indicator gets the sum of all entries with its code, so several entries add
                // up (2 and -1 give 1) and no entry resets the indicator to 0.
                ucSupination.CurrentValue = currentModifications.Where(ro => ro.Code == "supination-effect").Sum(ro => ro.Value);
                ucPronation.CurrentValue = currentModifications.Where(ro => ro.Code == "pronation-effect").Sum(ro => ro.Value);
                ucSupinatorFullLength.CurrentValue = currentModifications.Where(ro => ro.Code == "supination-full-effect").Sum(ro => ro.Value);
                ucPronatorFullLength.CurrentValue = currentModifications.Where(ro => ro.Code == "pronation-full-effect").Sum(ro => ro.Value);
                ucSupinatorFrontal.CurrentValue = currentModifications.Where(ro => ro.Code == "supination-frontal-effect").Sum(ro => ro.Value);
                ucPronatorFrontal.CurrentValue = currentModifications.Where(ro => ro.Code == "pronation-frontal-effect").Sum(ro => ro.Value);
                ucSupinatorBack.CurrentValue = currentModifications.Where(ro => ro.Code == "supination-back-effect").Sum(ro => ro.Value);
                ucPronatorBack.CurrentValue = currentModifications.Where(ro => ro.Code == "pronation-back-effect").Sum(ro => ro.Value);
                ucHeelEffect.CurrentValue = currentModifications.Where(ro => ro.Code == "heel-effect").Sum(ro => ro.Value);
            }
            catch (Exception ex)
            {
                // Indicators assigned before a failure keep their new values; the error is
                // reported under the "ShowTorsionValues" name.
                UserMethods.ParseError(ex, "ShowTorsionValues", true);
            }
        }



        #region AXIS INDICATORS

        /// <summary>
        /// Shared MouseEnter handler that picks landmark pairs by the sender's Name, so the sender
        /// must be a TextBlock; each pair is drawn on both scenes, and names not listed draw
        /// nothing.
        /// </summary>
        private void tb_MouseEnter(object sender, MouseEventArgs e)
        {
            switch ((sender as TextBlock).Name)
            {
                case nameof(tbFoot):
                    // The first two arguments are EntityData names of landmark entities; the third
                    // becomes part of the tag on the guide lines.
                    DrawIndicatorLine("ToeTip", "HeelTip", nameof(tbFoot), sceneLeft);
                    DrawIndicatorLine("ToeTip", "HeelTip", nameof(tbFoot), sceneRight);

                    break;
                case nameof(tbArchLength):
                    DrawIndicatorLine("HeelCenter", "FirstMet", nameof(tbArchLength), sceneLeft);
                    DrawIndicatorLine("HeelCenter", "FirstMet", nameof(tbArchLength), sceneRight);

                    break;
                case nameof(tbM1Length):
                    DrawIndicatorLine("HeelTip", "FirstMet", nameof(tbM1Length), sceneLeft);
                    DrawIndicatorLine("HeelTip", "FirstMet", nameof(tbM1Length), sceneRight);

                    break;
                case nameof(tbM5Length):
                    DrawIndicatorLine("HeelTip", "FifthMet", nameof(tbM5Length), sceneLeft);
                    DrawIndicatorLine("HeelTip", "FifthMet", nameof(tbM5Length), sceneRight);

                    break;
                case nameof(tbHeelLenght):
                    DrawIndicatorLine("HeelTip", "HeelCenter", nameof(tbHeelLenght), sceneLeft);
                    DrawIndicatorLine("HeelTip", "HeelCenter", nameof(tbHeelLenght), sceneRight);

                    break;
                case nameof(tbLateralArchLength):
                    DrawIndicatorLine("HeelCenter", "LatForeFoot", nameof(tbLateralArchLength), sceneLeft);
                    DrawIndicatorLine("HeelCenter", "LatForeFoot", nameof(tbLateralArchLength), sceneRight);

                    break;
                case nameof(tbMedianeArchLength):
                    DrawIndicatorLine("HeelCenter", "MedForeFoot", nameof(tbMedianeArchLength), sceneLeft);
                    DrawIndicatorLine("HeelCenter", "MedForeFoot", nameof(tbMedianeArchLength), sceneRight);

                    break;
                case nameof(tbForeFootWidth):
                    DrawIndicatorLine("LatForeFoot", "MedForeFoot", nameof(tbForeFootWidth), sceneLeft);
                    DrawIndicatorLine("LatForeFoot", "MedForeFoot", nameof(tbForeFootWidth), sceneRight);

                    break;

                case nameof(tbHeelWidth):
                    DrawIndicatorLine("MedHeel", "LatHeel", nameof(tbHeelWidth), sceneLeft);
                    DrawIndicatorLine("MedHeel", "LatHeel", nameof(tbHeelWidth), sceneRight);

                    break;
                case nameof(tbMedioFootWidth):
                    break;
                case nameof(tbM1M5Width):
                    DrawIndicatorLine("FirstMet", "FifthMet", nameof(tbM1M5Width), sceneLeft);
                    DrawIndicatorLine("FirstMet", "FifthMet", nameof(tbM1M5Width), sceneRight);

                    break;
                case nameof(tbArchWidth):
                    DrawIndicatorLine("ArchWidthMiddle", "ArchWidthExtern", nameof(tbArchWidth), sceneLeft);
                    DrawIndicatorLine("ArchWidthMiddle", "ArchWidthExtern", nameof(tbArchWidth), sceneRight);

                    break;
                case nameof(tbToeAngle):
                    DrawIndicatorLine("MedToe", "MedForeFoot", nameof(tbToeAngle), sceneLeft);
                    DrawIndicatorLine("MedToe", "MedForeFoot", nameof(tbToeAngle), sceneRight);

                    break;
                case nameof(tbHalluxAngle):
                    DrawIndicatorLine("MedToe", "MedForeFoot", nameof(tbToeAngle), sceneLeft);
                    DrawIndicatorLine("MedToe", "MedForeFoot", nameof(tbToeAngle), sceneRight);

                    break;

            }
        }

        /// <summary>
        /// Looks up the first entity whose EntityData text equals each landmark name and uses its
        /// first vertex as the point; if either landmark is missing nothing is drawn. Otherwise it
        /// adds a vertical red line from each point up to Z = 5 and a dash-dot line joining both at
        /// that height, e.g. points (10,20,1) and (40,20,3) give verticals ending at (10,20,5) and
        /// (40,20,5) and a 30-unit joining line.
        /// </summary>
        private void DrawIndicatorLine(string firstPointName, string secondPointName, string senderName, Model scene)
        {
            var firstPoint = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == firstPointName).FirstOrDefault();
            var secondPoint = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == secondPointName).FirstOrDefault();

            if (firstPoint != null && secondPoint != null)
            {
                var pointFirst = firstPoint.Vertices.First();
                var pointSecond = secondPoint.Vertices.First();

                Line firstPointLine = new Line(pointFirst, new Point3D(pointFirst.X, pointFirst.Y, 5));
                // The "temp-line-" prefix is what FindLineEntities matches when tb_MouseLeave
                // clears the guides.
                firstPointLine.EntityData = "temp-line-" + senderName;
                firstPointLine.LineWeight = 5;
                scene.Entities.Add(firstPointLine);
                // byEntity makes the line use its own colour and weight set below instead of
                // inherited ones.
                firstPointLine.ColorMethod = colorMethodType.byEntity;
                firstPointLine.LineWeightMethod = colorMethodType.byEntity;
                firstPointLine.LineWeight = 5;
                firstPointLine.Color = Color.Red;

                Line secondPointLine = new Line(pointSecond, new Point3D(pointSecond.X, pointSecond.Y, 5));
                secondPointLine.EntityData = "temp-line-" + senderName;
                scene.Entities.Add(secondPointLine);
                secondPointLine.ColorMethod = colorMethodType.byEntity;
                secondPointLine.LineWeightMethod = colorMethodType.byEntity;
                secondPointLine.LineWeight = 5;
                secondPointLine.Color = Color.Red;

                // Both ends sit at Z = 5, so this line shows the plan-view span between the
                // landmarks whatever their heights.
                Line polylineSamePlane = new Line(new Point3D(pointFirst.X, pointFirst.Y, 5), new Point3D(pointSecond.X, pointSecond.Y, 5));
                polylineSamePlane.EntityData = "temp-line-" + senderName;
                polylineSamePlane.ColorMethod = colorMethodType.byEntity;
                polylineSamePlane.LineWeightMethod = colorMethodType.byEntity;
                polylineSamePlane.LineWeight = 4;
                polylineSamePlane.Color = Color.Red;
                polylineSamePlane.LineTypeMethod = colorMethodType.byEntity;
                polylineSamePlane.LineTypeName = "DashDot";
                scene.Entities.Add(polylineSamePlane);

                // Entities added to the collection only show after the viewport is redrawn.
                scene.Invalidate();
            }
        }

        /// <summary>
        /// Removes every "temp-line-" entity from both scenes regardless of which text block was
        /// left, so guides from repeated enters are all cleared at once.
        /// </summary>
        private void tb_MouseLeave(object sender, MouseEventArgs e)
        {
            Predicate<Entity> match = new Predicate<Entity>(FindLineEntities);
            sceneLeft.Entities.RemoveAll(match);
            sceneLeft.Invalidate();

            sceneRight.Entities.RemoveAll(match);
            sceneRight.Invalidate();
        }

        /// <summary>
        /// Predicate used with RemoveAll; entities without EntityData never match.
        /// </summary>
        public bool FindLineEntities(Entity ent)
        {
            return (ent.EntityData != null && ent.EntityData.ToString().StartsWith("temp-line-"));
        }

        /// <summary>
        /// Matches by substring of the predicateData field, which must be set before RemoveAll uses
        /// this; a value like "abc" also matches "abc-line" and "abc-label"-style tags.
        /// </summary>
        public bool FindEntitiesToRemove(Entity ent)
        {
            return (ent.EntityData != null && ent.EntityData.ToString().Contains(predicateData));
        }

        /// <summary>
        /// Label counterpart of FindEntitiesToRemove, testing LabelData against the same
        /// predicateData substring.
        /// </summary>
        public bool FindLabelsToRemove(devDept.Eyeshot.Labels.Label lbl)
        {
            return (lbl.LabelData != null && lbl.LabelData.ToString().Contains(predicateData));
        }

        #endregion

        #region PRINT EVENTS

        /// <summary>
        /// Prints the right scene by saving a screenshot to a temporary file and handing it to the
        /// shell; the printing flag is set here and not reset in this method.
        /// </summary>
        private void imgPrintRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                printing = true;

                // Temp folder plus the first 8 characters of a new GUID gives a short, practically
                // unique file name.
                var imagePath = Path.GetTempPath() + Guid.NewGuid().ToString().Substring(0, 8) + ".jpg";

                // The STL writer starts on a path of its own beside the bitmap's, with an .stl
                // extension. The bitmap is saved after the writer is started.
                WriteParams writeParams = new WriteParams(sceneRight, false);
                WriteSTL writeSTL = new WriteSTL(writeParams, Path.ChangeExtension(imagePath, ".stl"), false);
                sceneRight.StartWork(writeSTL);

                // The bitmap is rendered at the control's current size, truncated to whole pixels,
                // and disposed once saved.
                using (var bitmap = sceneRight.RenderToBitmap(new System.Drawing.Size((int)sceneRight.ActualWidth, (int)sceneRight.ActualHeight), true, true))
                {
                    bitmap.Save(imagePath);
                }

                // The "Print" verb asks the application associated with the file type to print it;
                // this method does not wait for or track that process.
                var proc = new Process();
                proc.StartInfo.FileName = imagePath;
                proc.StartInfo.Verb = "Print";
                proc.Start();

            }
            catch (Exception ex)
            {
                // Errors are shown through the shared error helper under the name "PrintRight".
                UserMethods.ParseError(ex, "PrintRight", true);
            }
        }

        /// <summary>
        /// Same sequence as the right-side print handler, applied to sceneLeft.
        /// </summary>
        private void imgPrintLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                printing = true;

                var imagePath = Path.GetTempPath() + Guid.NewGuid().ToString().Substring(0, 8) + ".jpg";

                WriteParams writeParams = new WriteParams(sceneLeft, false);
                WriteSTL writeSTL = new WriteSTL(writeParams, Path.ChangeExtension(imagePath, ".stl"), false);
                sceneLeft.StartWork(writeSTL);

                using (var bitmap = sceneLeft.RenderToBitmap(new System.Drawing.Size((int)sceneLeft.ActualWidth, (int)sceneLeft.ActualHeight), true, true))
                {
                    bitmap.Save(imagePath);
                }

                var proc = new Process();
                proc.StartInfo.FileName = imagePath;
                proc.StartInfo.Verb = "Print";
                proc.Start();

            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "PrintRight", true);
            }
        }

        #endregion

        #region SELECT TOOLS

        /// <summary>
        /// Maps a tool name to the SelectedTool enum; an unknown name leaves selectedTool
        /// unchanged.
        /// </summary>
        private void SelectTool(string toolName)
        {
            switch (toolName)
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
        }

        /// <summary>
        /// Places a distance-tool sphere where the user clicked on the active foot, lifting it to
        /// the mesh surface when a nearby vertex is found.
        /// </summary>
        private void AddDistancePoints(MouseButtonEventArgs e, Model model)
        {
            try
            {
                var mouse = model.GetMousePosition(e);
                var point = RenderContextUtility.ConvertPoint(mouse);

                // Clicks on the scene whose Tag is not SelectedScene add nothing.
                if ((model.Tag.ToString() != SelectedScene)) return;

                // Projects the cursor onto xyzPlane to get plPoint in model coordinates.
                model.ScreenToPlane(RenderContextUtility.ConvertPoint(model.GetMousePosition(e)), xyzPlane, out Point3D plPoint);

                // Entity 0 is taken as the foot mesh; with no entities no sphere is added.
                if (model.Entities.Count > 0)
                {
                    // Takes the first vertex strictly within ±1 of the click in both X and Y; e.g.
                    // a click at (50.2, 30.7) matches a vertex at (50.9, 31.1, 12) and the sphere
                    // gets Z = 12.
                    var entityPoint = model.Entities[0].Vertices.Where(ro => ro.X < plPoint.X + 1 && ro.X > plPoint.X - 1 && ro.Y < plPoint.Y + 1 && ro.Y > plPoint.Y - 1).FirstOrDefault();

                    // Without a nearby vertex the Z from the plane projection is kept.
                    if (entityPoint != null)
                    {
                        plPoint.Z = entityPoint.Z;
                    }

                    // Each sphere gets its own tag of "tool-distance-" plus 8 GUID characters.
                    AddDistanceSpheres(plPoint, "tool-distance-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddDistancePoints", true);
            }

        }

        /// <summary>
        /// Redraws the measurement line and label for the tool named pointName on the selected
        /// scene, replacing any earlier ones, and stores the result in the scan.
        /// </summary>
        private void DrawDistanceLine(string pointName)
        {
            
            Model scene = SelectedScene == "left" ? sceneLeft : sceneRight;

            // Remover anterior
            var prevLine = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName + "-line").FirstOrDefault();
            // Deleting the earlier line first keeps a single line per tool across redraws.
            if (prevLine != null) scene.Entities.Remove(prevLine);

            //Encontrar objetos para medir distancia
            var measurePoints = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).ToList();


            // At least two entities tagged exactly pointName are needed; only the first two are
            // measured and any others are ignored.
            if (measurePoints.Count > 1)
            {
                var firstEntity = measurePoints[0];
                var secondEntity = measurePoints[1];

                // The highest vertex of each sphere is used so the line runs across the tops of
                // the spheres.
                var firstPoint = firstEntity.Vertices.OrderByDescending(ro => ro.Z).First();
                var secondPoint = secondEntity.Vertices.OrderByDescending(ro => ro.Z).First();

                Line entityLine = new Line(new Point3D(firstPoint.X, firstPoint.Y, firstPoint.Z), new Point3D(secondPoint.X, secondPoint.Y, secondPoint.Z));
                entityLine.EntityData = pointName + "-line";
                entityLine.ColorMethod = colorMethodType.byEntity;
                entityLine.LineWeightMethod = colorMethodType.byEntity;
                entityLine.LineWeight = 4;
                entityLine.Color = System.Drawing.Color.Black;
                scene.Entities.Add(entityLine);


                //Get  Label
                var lbl = scene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label").FirstOrDefault();
                // The old label is removed by its "-label" tag before the new one is added.
                if (lbl != null) scene.ActiveViewport.Labels.Remove(lbl);

                (firstEntity as Mesh).GetArea(out Point3D firstEntityCentroid);
                (secondEntity as Mesh).GetArea(out Point3D secondEntityCentroid);

                // Z is set to 0 on both centroids, so heights do not enter the distance and the
                // figure can differ from the drawn 3D line's length.
                var measuredDistance = FootScan.CalculateDistance(new CustomPoint3D(firstEntityCentroid.X, firstEntityCentroid.Y, 0), new CustomPoint3D(secondEntityCentroid.X, secondEntityCentroid.Y, 0));

                // The label sits at the line's midpoint, offset by (0, 20), and shows the distance
                // followed by " mm.".
                LeaderAndText leadTxt = new LeaderAndText(entityLine.MidPoint, measuredDistance.ToString() + " mm.", new System.Drawing.Font("Poppins", 9), LabelColor, new Vector2D(0, 20));
                leadTxt.LabelData = pointName + "-label";
                leadTxt.Color = LabelForeGround;
                leadTxt.FillColor = LabelBackground;
                scene.ActiveViewport.Labels.Add(leadTxt);

                // Calculate
                var currentTool = ActiveScene.Tag.ToString() == "left" ? 
                                    CurrentScan.LeftFoot.DistanceTools.Where(ro => ro.Code == pointName).FirstOrDefault() : 
                                    CurrentScan.RightFoot.DistanceTools.Where(ro => ro.Code == pointName).FirstOrDefault();

                // The tool record comes from the foot matching ActiveScene's Tag; if no record has
                // this Code, nothing is stored.
                if (currentTool != null)
                {
                    // The stored centroids keep the flattened Z = 0 used for the distance.
                    currentTool.FirstCentroid = new Point3D(firstEntityCentroid.X, firstEntityCentroid.Y, 0);
                    currentTool.SecondCentroid = new Point3D(secondEntityCentroid.X, secondEntityCentroid.Y, 0);
                    currentTool.Distance = measuredDistance;
                }
            }

        }

        #endregion

 
    }
}

/*
 * Measuring tools for the foot scan viewer. The click handlers project the mouse position onto
 * xyzPlane and take Z from a nearby vertex of the scene's first entity. Each then passes the
 * point, under a freshly generated name, to a sphere-adding method. The draw methods find entities
 * by their EntityData name in the left or right scene, chosen by SelectedScene. They replace the
 * viewport label keyed by that name and write the computed height, angle or area into the matching
 * tool record on CurrentScan's left or right foot. Surface zones are built straight from a point
 * list as a Region, stored as a new SurfaceTool and labelled at their centroid.
 */
using PrideVik.LIB.Classes;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using devDept.Graphics;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Heigest Measurement

        private void DrawHeightLabel(string pointName)
        {
            // Only the exact string "left" selects sceneLeft; any other value, including null,
            // falls through to sceneRight.
            CustomModel currentScene = SelectedScene == "left" ? sceneLeft : sceneRight;
            // The measured entity is the first one whose EntityData text equals pointName; if none
            // matches, the method does nothing at all.
            Entity entityHeight = currentScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).FirstOrDefault();
            if (entityHeight != null)
            {
                // The label is anchored at the entity's first vertex; First throws on an entity
                // with no vertices.
                Point3D firstPoint = entityHeight.Vertices.First();
                // Removing the old label keyed pointName + "-label" first keeps repeated redraws
                // from stacking labels; only the first match is removed.
                devDept.Eyeshot.Labels.Label label = currentScene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label").FirstOrDefault();
                if (label != null) currentScene.ActiveViewport.Labels.Remove(label);

                // The height is the distance of the highest vertex Z from 1, as an absolute value.
                // For example, a top Z of 13.456 gives "12.46 mm.", and a top Z of 0.5 gives "0.50
                // mm.".
                LeaderAndText customLabel = new LeaderAndText(firstPoint, string.Format("{0:N2}", Math.Abs(entityHeight.Vertices.Max(ro => ro.Z) - 1)) + " mm.", new System.Drawing.Font("Poppins", 9, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
                customLabel.LabelData = pointName + "-label";
                customLabel.Color = LabelForeGround;
                customLabel.FillColor = LabelBackground;
                currentScene.ActiveViewport.Labels.Add(customLabel);

                // The tool record is matched by Code equal to pointName in the foot that matches
                // the selected scene. If no record exists, the label is still shown but nothing is
                // stored.
                HeightTool heightTool;
                if (SelectedScene == "left")
                    heightTool = CurrentScan.LeftFoot.HeightTools.Where(ro => ro.Code == pointName).FirstOrDefault();
                else
                    heightTool = CurrentScan.RightFoot.HeightTools.Where(ro => ro.Code == pointName).FirstOrDefault();

                if (heightTool != null)
                {
                    // The entity must be a Mesh here; GetArea is called only for its centroid
                    // output, and the returned area is discarded.
                    devDept.Geometry.Point3D centroid;
                    (entityHeight as Mesh).GetArea(out centroid);
                    heightTool.Centroid = centroid;
                    // This uses the same formula as the label text, but the value is stored
                    // unrounded.
                    heightTool.Height = Math.Abs(entityHeight.Vertices.Max(ro => ro.Z) - 1);
                }
            }

        }
        /// <summary>
        /// Finds and re-labels the entity the same way as DrawHeightLabel, but shows the given text
        /// (default "info") and updates no tool record.
        /// </summary>
        private void DrawCustomLabel(string pointName, string labelText = "info")
        {
            CustomModel currentScene = SelectedScene == "left" ? sceneLeft : sceneRight;
            Entity entityHeight = currentScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).FirstOrDefault();
            if (entityHeight != null)
            {
                Point3D firstPoint = entityHeight.Vertices.First();
                devDept.Eyeshot.Labels.Label label = currentScene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label").FirstOrDefault();
                if (label != null) currentScene.ActiveViewport.Labels.Remove(label);

                LeaderAndText customLabel = new LeaderAndText(firstPoint, labelText, new System.Drawing.Font("Poppins", 9, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
                customLabel.LabelData = pointName + "-label";
                customLabel.Color = LabelForeGround;
                customLabel.FillColor = LabelBackground;
                currentScene.ActiveViewport.Labels.Add(customLabel);
            }

        }
        /// <summary>
        /// Handles a click for the height tool and creates a new, uniquely named height point on
        /// the selected scene's surface.
        /// </summary>
        private void AddHeightPoint(MouseButtonEventArgs e, Model model)
        {
            try
            {
                Point3D point;
                System.Drawing.Point mouseXY = model.GetMousePosition(e).ConvertPoint();
                String tag = model.Tag.ToString();
                // Clicks on a model whose Tag text differs from SelectedScene are ignored, so only
                // the active foot receives points.
                if (tag != SelectedScene)
                    return;

                // The screen position is projected onto xyzPlane; the resulting Z comes from that
                // plane until it is snapped below.
                model.ScreenToPlane(model.GetMousePosition(e).ConvertPoint(), xyzPlane, out point);

                if (model.Entities.Count > 0)
                {
                    // The point snaps to the first vertex of Entities[0] lying strictly within 1
                    // unit in both X and Y. For example, a click at (10.0, 5.0) takes the Z of a
                    // vertex at (10.4, 4.7). If no vertex is that close, the plane Z is kept, and
                    // when several are close, vertex order decides.
                    Point3D orBackinZAxis = model.Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    if (orBackinZAxis != null)
                    {
                        point.Z = orBackinZAxis.Z;
                    }

                    // Each click gets a new name made of "tool-height-" and the first 8 characters
                    // of a GUID, so every click starts a separate tool. Nothing is added when the
                    // model has no entities.
                    AddHeightSphere(point, "tool-height-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported through ParseError instead of being thrown out of the
                // mouse handler.
                UserMethods.ParseError(ex, "AddHeightPoints", true);
            }
        }

        #endregion

        #region Label Measurement
        /// <summary>
        /// Same projection and vertex snap as AddHeightPoint, but it creates a point under a
        /// "tool-custom-label-" name for a free text label.
        /// </summary>
        private void AddLabelPoint(MouseButtonEventArgs e, Model model)
        {
            try
            {
                Point3D point;
                System.Drawing.Point mouseXY = model.GetMousePosition(e).ConvertPoint();
                String tag = model.Tag.ToString();
                if (tag != SelectedScene)
                    return;

                model.ScreenToPlane(model.GetMousePosition(e).ConvertPoint(), xyzPlane, out point);

                if (model.Entities.Count > 0)
                {
                    Point3D orBackinZAxis = model.Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    if (orBackinZAxis != null)
                    {
                        point.Z = orBackinZAxis.Z;
                    }

                    AddLabelSphere(point, "tool-custom-label-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddLabelPoint", true);
            }
        }
        #endregion

        #region AngleTool
        /// <summary>
        /// Same projection and vertex snap as AddHeightPoint; each click adds angle spheres under a
        /// new "tool-angle-" name.
        /// </summary>
        private void AddAnglePoints(MouseButtonEventArgs e, Model model)
        {
            try
            {
                Point3D point;
                System.Drawing.Point mouseXY = model.GetMousePosition(e).ConvertPoint();
                String tag = model.Tag.ToString();
                if (tag != SelectedScene)
                    return;

                model.ScreenToPlane(model.GetMousePosition(e).ConvertPoint(), xyzPlane, out point);

                if (model.Entities.Count > 0)
                {
                    Point3D orBackinZAxis = model.Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    if (orBackinZAxis != null)
                    {
                        point.Z = orBackinZAxis.Z;
                    }

                    AddAngleSpheres(point, "tool-angle-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddLabelPoint", true);
            }
        }

        /// <summary>
        /// Rebuilds the two arms, the arc marker and the degree label for the angle tool named
        /// pointName, then stores the result in its AngleTool record.
        /// </summary>
        private void DrawAngleLines(string pointName)
        {
            CustomModel activeScene = SelectedScene == "left" ? sceneLeft : sceneRight;

            // Lines from an earlier draw, tagged pointName + "-line", are deleted first, so
            // calling this again replaces the drawing instead of duplicating it.
            List<Entity> alreadyCreatedLines = activeScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName + "-line").ToList();
            if (alreadyCreatedLines.Count > 0)
            {
                foreach (Entity lineToDelete in alreadyCreatedLines)
                {
                    activeScene.Entities.Remove(lineToDelete);
                }
            }

            // Every entity carrying this exact name takes part: one pivot and the arm end
            // entities.
            List<Entity> entityAngles = activeScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).ToList();


            // The pivot is told apart only by its colour; the first DarkOliveGreen entity is
            // taken.
            Entity entityAnglePivot = null;
            foreach (Entity entity in entityAngles)
            {
                if (entity.Color == System.Drawing.Color.DarkOliveGreen)
                {
                    entityAnglePivot = entity;
                    break;
                }
            }
            // If no pivot was found, this removes nothing and the check below skips drawing.
            entityAngles.Remove(entityAnglePivot);

            // Drawing needs a pivot plus at least two other entities; if there are more, only the
            // first two in scene order are used.
            if (entityAngles.Count > 1 && entityAnglePivot != null)
            {
                Entity firstEntity = entityAngles[0];
                Entity secondEntity = entityAngles[1];

                // Each endpoint is the highest-Z vertex of its entity, so the arms run across the
                // top of the markers.
                Point3D topPoint1 = firstEntity.Vertices.OrderByDescending(ro => ro.Z).First();
                Point3D topPoint2 = secondEntity.Vertices.OrderByDescending(ro => ro.Z).First();
                Point3D pivotPoint = entityAnglePivot.Vertices.OrderByDescending(ro => ro.Z).First();

                // The endpoints are copied into new Point3D objects, so the lines do not share
                // vertex instances with the marker entities.
                Line line1 = new Line(new Point3D(pivotPoint.X, pivotPoint.Y, pivotPoint.Z), new Point3D(topPoint1.X, topPoint1.Y, topPoint1.Z));
                Line line2 = new Line(new Point3D(pivotPoint.X, pivotPoint.Y, pivotPoint.Z), new Point3D(topPoint2.X, topPoint2.Y, topPoint2.Z));

                line1.EntityData = pointName + "-line";
                line2.EntityData = pointName + "-line";

                line1.ColorMethod = colorMethodType.byEntity;
                line1.LineWeightMethod = colorMethodType.byEntity;
                line1.LineWeight = 4;
                line1.Color = System.Drawing.Color.DarkOliveGreen;

                line2.ColorMethod = colorMethodType.byEntity;
                line2.LineWeightMethod = colorMethodType.byEntity;
                line2.LineWeight = 4;
                line2.Color = System.Drawing.Color.DarkOliveGreen;

                activeScene.Entities.Add(line1);
                activeScene.Entities.Add(line2);

                // A point is taken on each arm at parameter Length()/5. The DarkRed segment
                // between these two points marks the angle, and its midpoint anchors the label.
                Point3D lineP1 = line1.PointAt(line1.Length() / 5);
                Point3D lineP2 = line2.PointAt(line2.Length() / 5);

                Line angleLine = new Line(lineP1, lineP2);
                angleLine.EntityData = pointName + "-line";

                angleLine.ColorMethod = colorMethodType.byEntity;
                angleLine.Color = System.Drawing.Color.DarkRed;
                angleLine.LineWeightMethod = colorMethodType.byEntity;
                angleLine.LineWeight = 4;

                activeScene.Entities.Add(angleLine);

                devDept.Eyeshot.Labels.Label label = activeScene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label").FirstOrDefault();
                if (label != null) activeScene.ActiveViewport.Labels.Remove(label);


                // The angle is computed in 2D from X and Y only, with the pivot passed first;
                // differences in Z do not affect it.
                double angle = FootScan.CalculateAngle(new System.Drawing.PointF((float)pivotPoint.X, (float)pivotPoint.Y), new System.Drawing.PointF((float)topPoint1.X, (float)topPoint1.Y), new System.Drawing.PointF((float)topPoint2.X, (float)topPoint2.Y));

                var leaderPoint = angleLine.MidPoint;
                // Shown with one decimal; for example, 37.46 becomes "37.5°".
                LeaderAndText customLabelAngle = new LeaderAndText(leaderPoint, angle.ToString("0.0") + "°", new System.Drawing.Font("Poppins", 9, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
                customLabelAngle.LabelData = pointName + "-label";
                customLabelAngle.Color = LabelForeGround;
                customLabelAngle.FillColor = LabelBackground;
                activeScene.ActiveViewport.Labels.Add(customLabelAngle);



                // The record is looked up by Code as in DrawHeightLabel; without a record, only
                // the drawing and label are updated.
                AngleTool angleTool;
                if (SelectedScene == "left")
                    angleTool = CurrentScan.LeftFoot.AngleTools.Where(ro => ro.Code == pointName).FirstOrDefault();
                else
                    angleTool = CurrentScan.RightFoot.AngleTools.Where(ro => ro.Code == pointName).FirstOrDefault();

                if (angleTool != null)
                {
                    // All three entities must be Mesh instances; only their centroids are kept,
                    // alongside the computed angle.
                    devDept.Geometry.Point3D centroidPivot;
                    (entityAnglePivot as Mesh).GetArea(out centroidPivot);
                    devDept.Geometry.Point3D centroidFirst;
                    (firstEntity as Mesh).GetArea(out centroidFirst);
                    devDept.Geometry.Point3D centroidSecond;
                    (secondEntity as Mesh).GetArea(out centroidSecond);
                    angleTool.PivotCentroid = centroidPivot;
                    angleTool.FirstCentroid = centroidFirst;
                    angleTool.SecondCentroid = centroidSecond;
                    angleTool.Angle = angle;
                }

            }
        }
        #endregion

        #region Surface Measurement
        /// <summary>
        /// Each surface's label is keyed "surface-label-" plus its guid, so redrawing one surface
        /// replaces only its own label.
        /// </summary>
        private void DrawSurfaceLabel(Point3D point, string labelText, string guid)
        {
            CustomModel currentScene = SelectedScene == "left" ? sceneLeft : sceneRight;
            devDept.Eyeshot.Labels.Label label = currentScene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == "surface-label-" + guid).FirstOrDefault();
            if (label != null) currentScene.ActiveViewport.Labels.Remove(label);

            LeaderAndText customLabel = new LeaderAndText(point, labelText, new System.Drawing.Font("Poppins", 9, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
            customLabel.LabelData = "surface-label-" + guid;
            customLabel.Color = LabelForeGround;
            customLabel.FillColor = LabelBackground;
            currentScene.ActiveViewport.Labels.Add(customLabel);
        }

        /// <summary>
        /// Builds a polygon region from the given points, records its area and centroid as the
        /// SurfaceTool for guid, and labels it.
        /// </summary>
        private void AddZoneSurface(List<CustomPoint3D> customPoints, string guid)
        {
            // Marks the scan as having unsaved changes.
            isDirty = true;
            List<Point2D> plane2DPoints = From3DTo2D(customPoints);

            // The region is built from the 2D projection of the points and is added to
            // ActiveScene, not to the scene chosen by SelectedScene.
            devDept.Eyeshot.Entities.Region currentEnity = devDept.Eyeshot.Entities.Region.CreatePolygon(plane2DPoints.ToArray());
            currentEnity.ColorMethod = colorMethodType.byEntity;
            currentEnity.EntityData = "tool-surface-" + guid;
            currentEnity.Color = System.Drawing.Color.Yellow;
            ActiveScene.Entities.Add(currentEnity);

            devDept.Geometry.Point3D centroid;
            // The area comes back in model units, together with the centroid that later anchors
            // the label.
            double area = currentEnity.GetArea(out centroid);
            plane2DPoints.Add(new Point2D(centroid.X, centroid.Y));

            // Both feet get an empty list if theirs is null, whichever side is selected, so the
            // lookups below never hit a null list.
            if (CurrentScan.LeftFoot.SurfaceTools == null)
                CurrentScan.LeftFoot.SurfaceTools = new List<SurfaceTool>();

            if (CurrentScan.RightFoot.SurfaceTools == null)
                CurrentScan.RightFoot.SurfaceTools = new List<SurfaceTool>();

            SurfaceTool surfaceTool;
            if (SelectedScene == "left")
                surfaceTool = CurrentScan.LeftFoot.SurfaceTools.Where(ro => ro.Code == guid).FirstOrDefault();
            else
                surfaceTool = CurrentScan.RightFoot.SurfaceTools.Where(ro => ro.Code == guid).FirstOrDefault();

            // A tool with the same code is removed and then replaced by a new one, so calling
            // again with the same guid updates the record instead of duplicating it.
            if (surfaceTool != null)
            {
                if (SelectedScene == "left")
                    CurrentScan.LeftFoot.SurfaceTools.Remove(surfaceTool);
                else
                    CurrentScan.RightFoot.SurfaceTools.Remove(surfaceTool);
            }

            surfaceTool = new SurfaceTool();
            surfaceTool.Code = guid;
            surfaceTool.Centroid = centroid;
            surfaceTool.Surface = area;
            // The record keeps the caller's list instance itself, not a copy.
            surfaceTool.Points = customPoints;

            if (SelectedScene == "left")
                CurrentScan.LeftFoot.SurfaceTools.Add(surfaceTool);
            else
                CurrentScan.RightFoot.SurfaceTools.Add(surfaceTool);

            // Dividing by 100 turns square millimetres into square centimetres; for example, an
            // area of 2534.5 is shown as "25.35 cm.²".
            DrawSurfaceLabel(centroid, string.Format("{0:N2}", area / 100) + " cm.²", guid);

            // Requests a repaint so the new region and label appear.
            ActiveScene.Invalidate();
        }

        #endregion
    }
}

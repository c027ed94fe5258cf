/*
 * Measuring tools for the left and right Eyeshot scenes of the scanner window. Mouse handlers
 * project a click onto a plane and take the height of a nearby vertex of the scene's first entity.
 * They then pass the point to sphere-adding helpers under a name of a tool prefix plus eight GUID
 * characters. The Draw methods find entities by that name in EntityData and rebuild the lines and
 * labels derived from them. Old lines carry the name plus "-line" and labels the name plus
 * "-label", so each redraw removes them first and repeated redraws do not pile up duplicates.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Drawing.Color;

namespace PrideVik.LIB.Controls
{
    public partial class wndUsolScanner : Window
    {
        /// <summary>
        /// Draws a black line between the first two entities named pointName and labels it with
        /// their distance. With fewer than two such entities, the old line is removed but nothing
        /// new is drawn.
        /// </summary>
        void DrawDistanceLine(string pointName)
        {
            // Any activeScene value other than "left" selects the right scene.
            var model = (activeScene == "left") ? sceneLeft : sceneRight;
            // Only the first old line with this tag is removed.
            Entity heightLine = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName + "-line").FirstOrDefault();
            if (heightLine != null)
            {
                model.Entities.Remove(heightLine);
            }
            // Only the first two matches are measured, in collection order; any extra entities
            // with the same name are ignored.
            List<Entity> points = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).ToList();
            if (points.Count > 1)
            {
                var topSphere = points[0];
                var bottomSphere = points[1];
                // Each end of the line is the highest-Z vertex of its entity, so it sits at the
                // top of the sphere rather than its centre.
                var topPoint = topSphere.Vertices.OrderByDescending(ro => ro.Z).First();
                var bottomPoint = bottomSphere.Vertices.OrderByDescending(ro => ro.Z).First();
                var heightSphere = new devDept.Eyeshot.Entities.Line(new Point3D(topPoint.X, topPoint.Y, topPoint.Z), new Point3D(bottomPoint.X, bottomPoint.Y, bottomPoint.Z));
                heightSphere.EntityData = pointName + "-line";
                heightSphere.ColorMethod = colorMethodType.byEntity;
                heightSphere.LineWeightMethod = colorMethodType.byEntity;
                heightSphere.LineWeight = 4;
                heightSphere.Color = Color.Black;

                model.Entities.Add(heightSphere);

                // The label lives in the active viewport's label list, not in Entities, so it is
                // replaced separately by its LabelData tag.
                Label oldLabel = (from ro in model.ActiveViewport.Labels
                               where ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label"
                               select ro).FirstOrDefault();
                if (oldLabel != null)
                {
                    model.ActiveViewport.Labels.Remove(oldLabel);
                }
                // Text is whatever FootScan.CalculateDistance returns for the two top vertices,
                // followed by " mm.". The leader is offset 20 units in Y from the line's midpoint.
                LeaderAndText label = new LeaderAndText(heightSphere.MidPoint, FootScan.CalculateDistance(CustomPoint3D.PointToCustomPoint(topPoint, CustomPoint3D.StatusEnum.Initial), CustomPoint3D.PointToCustomPoint(bottomPoint, CustomPoint3D.StatusEnum.Initial)) + " mm.", new System.Drawing.Font("Calibri", 9, System.Drawing.FontStyle.Bold), Color.Black, new Vector2D(0, 20));
                label.LabelData = pointName + "-label";
                label.Color = new SolidColorBrush(Colors.Purple);
                model.ActiveViewport.Labels.Add(label);
            }
        }

        /// <summary>
        /// Labels the first entity named pointName with a height value. Nothing happens if no
        /// entity has that name.
        /// </summary>
        void DrawHeightLabel(string pointName)
        {
            var model = (activeScene == "left") ? sceneLeft : sceneRight;
            Entity heightSphere = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).FirstOrDefault();
            if (heightSphere != null)
            {
                // The leader is anchored at the entity's first vertex, not at its highest point.
                var bottom = heightSphere.Vertices.First();
                Label oldLabel = (from ro in model.ActiveViewport.Labels
                                  where ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label"
                                  select ro).FirstOrDefault();
                if (oldLabel != null)
                {
                    model.ActiveViewport.Labels.Remove(oldLabel);
                }
                // Shown value is |maxZ − 1| with two decimals. For example, a highest vertex at Z
                // = 25.5 gives "24.50 mm.", and Z = 0.4 gives "0.60 mm.".
                LeaderAndText label = new LeaderAndText(bottom, string.Format("{0:N2}", Math.Abs(heightSphere.Vertices.Max(ro => ro.Z) - 1)) + " mm.", new System.Drawing.Font("Calibri", 9, System.Drawing.FontStyle.Bold), Color.Black, new Vector2D(0, 20));
                label.LabelData = pointName + "-label";
                label.Color = new SolidColorBrush(Colors.Black);
                model.ActiveViewport.Labels.Add(label);
            }
        }

        /// <summary>
        /// Same anchoring and label replacement as DrawHeightLabel, but shows caller-supplied text,
        /// "info" by default.
        /// </summary>
        void DrawCustomLabel(string pointName, string labelText = "info")
        {
            var model = (activeScene == "left") ? sceneLeft : sceneRight;
            Entity heightSphere = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).FirstOrDefault();
            if (heightSphere != null)
            {
                var bottom = heightSphere.Vertices.First();
                Label oldLabel = (from ro in model.ActiveViewport.Labels
                                  where ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label"
                                  select ro).FirstOrDefault();
                if (oldLabel != null)
                {
                    model.ActiveViewport.Labels.Remove(oldLabel);
                }
                LeaderAndText label = new LeaderAndText(bottom, labelText, new System.Drawing.Font("Calibri", 9, System.Drawing.FontStyle.Bold), Color.Black, new Vector2D(0, 20));
                label.LabelData = pointName + "-label";
                label.Color = new SolidColorBrush(Colors.Black);
                model.ActiveViewport.Labels.Add(label);
            }
        }

        /// <summary>
        /// Click handler for the height tool.
        /// </summary>
        private void AddHeightPoint(MouseButtonEventArgs e, devDept.Eyeshot.Model model)
        {
            try
            {
                Point3D point;
                // Clicks on a model whose Tag does not equal activeScene are ignored, so only the
                // active scene reacts.
                RenderContextUtility.ConvertPoint(model.GetMousePosition(e));
                if (model.Tag.ToString() != activeScene)
                {
                    return;
                }
                ((devDept.Eyeshot.Environment)model).ScreenToPlane(RenderContextUtility.ConvertPoint(model.GetMousePosition(e)), xyzPlane, out point);

                // Snapping needs at least one entity. With an empty scene, no point is added.
                if (((devDept.Eyeshot.Environment)model).Entities.Count > 0)
                {
                    // Looks for the first vertex of the first entity whose X and Y lie strictly
                    // within 1 unit of the click. For example, a click at (10.3, 4.7) matches a
                    // vertex at (10.9, 4.2), but not one at X = 11.3.
                    Point3D nearest = ((devDept.Eyeshot.Environment)model).Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    // Point3D is a reference type, so null means no vertex was close. The point
                    // then keeps the Z from the plane projection.
                    if (nearest != null)
                    {
                        point.Z = nearest.Z;
                    }
                    // An eight-character GUID prefix gives each measurement its own name, so its
                    // sphere, line and label can be found together later.
                    AddHeightSphere(point, "tool-height-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                // Any failure is passed to UserMethods.ParseError instead of propagating out of
                // the mouse event.
                UserMethods.ParseError(ex, "AddHeightPoints", true);
            }
        }

        /// <summary>
        /// Same click, snap and error flow as AddHeightPoint, but creates a custom-label sphere.
        /// </summary>
        private void AddLabelPoint(MouseButtonEventArgs e, devDept.Eyeshot.Model model)
        {
            try
            {
                Point3D point;
                RenderContextUtility.ConvertPoint(model.GetMousePosition(e));
                if (model.Tag.ToString() != activeScene)
                {
                    return;
                }
                ((devDept.Eyeshot.Environment)model).ScreenToPlane(RenderContextUtility.ConvertPoint(model.GetMousePosition(e)), xyzPlane, out point);

                if (((devDept.Eyeshot.Environment)model).Entities.Count > 0)
                {
                    Point3D nearest = ((devDept.Eyeshot.Environment)model).Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    if (nearest != null)
                    {
                        point.Z = nearest.Z;
                    }
                    AddLabelSphere(point, "tool-custom-label-" + Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "AddLabelPoint", true);
            }
        }

        /// <summary>
        /// Same click, snap and error flow, but calls AddAngleSpheres with a "tool-angle-" name.
        /// </summary>
        private void AddAnglePoints(MouseButtonEventArgs e, devDept.Eyeshot.Model model)
        {
            try
            {
                Point3D point;
                RenderContextUtility.ConvertPoint(model.GetMousePosition(e));
                if (model.Tag.ToString() != activeScene)
                {
                    return;
                }
                ((devDept.Eyeshot.Environment)model).ScreenToPlane(RenderContextUtility.ConvertPoint(model.GetMousePosition(e)), xyzPlane, out point);

                if (((devDept.Eyeshot.Environment)model).Entities.Count > 0)
                {
                    Point3D nearest = ((devDept.Eyeshot.Environment)model).Entities[0].Vertices.Where(ro => ro.X < point.X + 1 && ro.X > point.X - 1 && ro.Y < point.Y + 1 && ro.Y > point.Y - 1).FirstOrDefault();
                    if (nearest != null)
                    {
                        point.Z = nearest.Z;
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
        /// Draws an angle made of a vertex entity and two arm entities that share pointName. The
        /// vertex is the one coloured DarkOliveGreen.
        /// </summary>
        void DrawAngleLines(string pointName)
        {
            var model = (activeScene == "left") ? sceneLeft : sceneRight;
            // All old lines for this angle are removed, because three lines share the same "-line"
            // tag.
            List<Entity> toRemove = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName + "-line").ToList();
            if (toRemove.Count > 0)
            {
                foreach (Entity item in toRemove)
                {
                    model.Entities.Remove(item);
                }
            }
            List<Entity> points = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).ToList();
            Entity midPoint = null;
            foreach (Entity item in points)
            {
                // System.Drawing.Color equality also compares whether a colour is named, so an
                // ARGB-equal colour built with FromArgb would not match here.
                if (item.Color == Color.DarkOliveGreen)
                {
                    midPoint = item;
                    break;
                }
            }
            // Removing null when no vertex was found just returns false, and the check below then
            // skips drawing.
            points.Remove(midPoint);
            // At least two arm entities are needed besides the vertex. Only the first two are
            // used.
            if (points.Count > 1 && midPoint != null)
            {
                var topSphere = points[0];
                var bottomSphere = points[1];
                var topPoint = topSphere.Vertices.OrderByDescending(ro => ro.Z).First();
                var bottomPoint = bottomSphere.Vertices.OrderByDescending(ro => ro.Z).First();
                var middlePoint = midPoint.Vertices.OrderByDescending(ro => ro.Z).First();
                // Both arms start at the vertex's highest point, so their start is the angle's
                // corner.
                var topLine = new devDept.Eyeshot.Entities.Line(new Point3D(middlePoint.X, middlePoint.Y, middlePoint.Z), new Point3D(topPoint.X, topPoint.Y, topPoint.Z));
                var bottomLine = new devDept.Eyeshot.Entities.Line(new Point3D(middlePoint.X, middlePoint.Y, middlePoint.Z), new Point3D(bottomPoint.X, bottomPoint.Y, bottomPoint.Z));
                topLine.EntityData = pointName + "-line";
                bottomLine.EntityData = pointName + "-line";
                topLine.ColorMethod = colorMethodType.byEntity;
                topLine.LineWeightMethod = colorMethodType.byEntity;
                topLine.LineWeight = 4;
                topLine.Color = Color.DarkOliveGreen;
                bottomLine.ColorMethod = colorMethodType.byEntity;
                bottomLine.LineWeightMethod = colorMethodType.byEntity;
                bottomLine.LineWeight = 4;
                bottomLine.Color = Color.DarkOliveGreen;
                model.Entities.Add(topLine);
                model.Entities.Add(bottomLine);
                // PointAt is given a fifth of each arm's length. The dark red chord between the
                // two resulting points marks the angle near its corner.
                var topMid = topLine.PointAt(topLine.Length() / 5);
                var bottomMid = bottomLine.PointAt(bottomLine.Length() / 5);
                var midLine = new devDept.Eyeshot.Entities.Line(topMid, bottomMid);
                midLine.EntityData = pointName + "-line";
                midLine.ColorMethod = colorMethodType.byEntity;
                midLine.Color = System.Drawing.Color.DarkRed;
                midLine.LineWeightMethod = colorMethodType.byEntity;
                midLine.LineWeight = 4;
                model.Entities.Add(midLine);
                Label oldLabel = (from ro in model.ActiveViewport.Labels
                                  where ro.LabelData != null && ro.LabelData.ToString() == pointName + "-label"
                                  select ro).FirstOrDefault();
                if (oldLabel != null)
                {
                    model.ActiveViewport.Labels.Remove(oldLabel);
                }
                // The angle is computed from XY only, with Z dropped and values cast to float. It
                // is shown with one decimal and a degree sign at the chord's midpoint.
                LeaderAndText label = new LeaderAndText(midLine.MidPoint, FootScan.CalculateAngle(new System.Drawing.PointF((float)middlePoint.X, (float)middlePoint.Y), new System.Drawing.PointF((float)topPoint.X, (float)topPoint.Y), new System.Drawing.PointF((float)bottomPoint.X, (float)bottomPoint.Y)).ToString("0.0") + "°", new System.Drawing.Font("Calibri", 9, System.Drawing.FontStyle.Bold), System.Drawing.Color.Black, new Vector2D(0, 20));
                label.LabelData = pointName + "-label";
                label.Color = new SolidColorBrush(Colors.DarkRed);
                model.ActiveViewport.Labels.Add(label);
            }
        }

        /// <summary>
        /// Places or replaces a white text label for a surface measurement. It is keyed by guid so
        /// each zone has at most one label.
        /// </summary>
        void DrawSurfaceLabel(Point3D point, string labelText, string guid)
        {
            var model = (activeScene == "left") ? sceneLeft : sceneRight;
            Label oldLabel = (from ro in model.ActiveViewport.Labels
                              where ro.LabelData != null && ro.LabelData.ToString() == "surface-label-" + guid
                              select ro).FirstOrDefault();
            if (oldLabel != null)
            {
                model.ActiveViewport.Labels.Remove(oldLabel);
            }
            LeaderAndText label = new LeaderAndText(point, labelText, new System.Drawing.Font("Calibri", 9, System.Drawing.FontStyle.Bold), Color.Black, new Vector2D(0, 20));
            label.LabelData = "surface-label-" + guid;
            label.Color = new SolidColorBrush(Colors.White);
            model.ActiveViewport.Labels.Add(label);
        }

        /// <summary>
        /// Builds a semi-transparent polygon region from the points' 2D projection and labels it
        /// with its area at its centroid.
        /// </summary>
        void AddZoneSurface(List<CustomPoint3D> customPoints, string guid)
        {
            List<Point2D> points2D = From3DTo2D(customPoints);
            devDept.Eyeshot.Entities.Region reg = devDept.Eyeshot.Entities.Region.CreatePolygon(points2D.ToArray());
            reg.ColorMethod = colorMethodType.byEntity;
            reg.EntityData = "tool-surface-" + guid;
            // Alpha 80 of 255 keeps the scan visible through the black fill.
            reg.Color = System.Drawing.Color.FromArgb(80, 0, 0, 0);
            // The region goes into ActiveScene, while DrawSurfaceLabel picks its scene from the
            // activeScene string.
            ActiveScene.Entities.Add(reg);
            Point3D centerPoint;
            // GetArea returns the area and writes the centroid into centerPoint, which becomes the
            // label's anchor.
            double area = reg.GetArea(out centerPoint);
            points2D.Add(new Point2D(centerPoint.X, centerPoint.Y));
            // Dividing by 100 turns square millimetres into square centimetres. For example, 2450
            // becomes "24.50 cm.²".
            DrawSurfaceLabel(centerPoint, string.Format("{0:N2}", area / 100) + " cm.²", guid);
            // Invalidate forces a redraw so the new region and label appear at once.
            ActiveScene.Invalidate();
        }
    }
}

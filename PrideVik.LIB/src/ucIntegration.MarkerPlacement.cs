/*
 * Places marker spheres on the left or right foot scan and updates the data and labels that depend
 * on them after they move. AddLabelSphere and AddCustomShape create spheres and tag each through
 * EntityData. SetSpherePosition then reads that tag to decide what a move means: it snaps
 * anatomical landmarks onto the scan, rebuilds surface-tool polygons, or redraws distance, height,
 * angle and custom-label tools. MoveRelatedPoints and RefreshPointColors carry landmark changes on
 * to dependent points and to the validator list. All of them share CurrentScan's two feet,
 * SelectedScene/ActiveScene and the active viewport's labels, and treat Entities[0] of a scene as
 * the scanned mesh.
 */
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Adds a radius-2 marker sphere at the given point, records it as a LabelTool on the
        /// selected foot with the default text "info", and opens the custom label editor on it. Any
        /// SelectedScene value other than "left" is treated as the right foot.
        /// </summary>
        private void AddLabelSphere(Point3D point, string propertyName)
        {
            isDirty = true;
            Mesh mesh = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.ColorSmooth);
            mesh.Translate(point.X, point.Y, point.Z);
            Entity entity = mesh;

            entity.EntityData = propertyName;
            Point3D centroid;
            // GetArea is called for its centroid output; that centroid is what the LabelTool
            // stores as the marker position.
            double area = ((Mesh)entity).GetArea(out centroid);
            if (SelectedScene == "left")
            {
                sceneLeft.Entities.Add(entity, Color.DarkOrange);
                DrawCustomLabel(propertyName, "info");
                // The list is created on first use, so the first label placed on a foot does not
                // hit a null list.
                if (CurrentScan.LeftFoot.LandmarkTools == null) CurrentScan.LeftFoot.LandmarkTools = new List<LabelTool>();
                CurrentScan.LeftFoot.LandmarkTools.Add(new LabelTool() { Code = propertyName, Centroid = centroid, LabelText = "info" });
            }
            else
            {
                sceneRight.Entities.Add(entity, Color.DarkOrange);
                DrawCustomLabel(propertyName, "info");
                if (CurrentScan.RightFoot.LandmarkTools == null) CurrentScan.RightFoot.LandmarkTools = new List<LabelTool>();
                CurrentScan.RightFoot.LandmarkTools.Add(new LabelTool() { Code = propertyName, Centroid = centroid, LabelText = "info" });

            }
            // The new sphere becomes the selected label, so the label panel shown next edits this
            // marker.
            selectedLabel = entity;
            grdCustomLabel.Visibility = Visibility.Visible;
            txtLabelName.Text = "Info";
        }
        /// <summary>
        /// Adds a small corner sphere for a surface tool, but only when the clicked XY lies inside
        /// the bounding box of the scanned mesh (Entities[0]). The Z used in the test is just under
        /// the box top, so effectively only X and Y decide it.
        /// </summary>
        private void AddCustomShape(Point3D point, string propertyName, int index)
        {
            Entity entity = ActiveScene.Entities[0];
            if (new Point3D(point.X, point.Y, entity.BoxMax.Z - 0.4).IsInside(entity.BoxMin, entity.BoxMax))
            {
                Mesh mesh = Mesh.CreateSphere(0.8, 40, 40, Mesh.natureType.ColorSmooth);
                // The sphere is put at Z = 0 rather than at point.Z, so surface corners lie on the
                // base plane.
                mesh.Translate(point.X, point.Y, 0);
                Entity pointEntity = mesh;
                // The tag has the form "{index}-surface-point-{propertyName}". SetSpherePosition
                // later takes the last eight characters of this tag as the key that groups the
                // corners of one surface.
                pointEntity.EntityData = index.ToString() + "-surface-point-" + propertyName;
                pointEntity.Color = Color.DodgerBlue;
                ActiveScene.Entities.Add(pointEntity, Color.DarkOliveGreen);

            }

        }
        /// <summary>
        /// Runs after a sphere has been moved and branches on its EntityData tag. delta is used
        /// only in the tool-surface branch, where it must be non-null because it is passed to
        /// Translate.
        /// </summary>
        private void SetSpherePosition(Entity entity, Model scene, Vector3D delta = null)
        {
            isDirty = true;

            Entity scannedEntity = scene.Entities[0];
            // x and y are the centre of the sphere's XY extent, and z is its lowest vertex.
            var x = (entity.Vertices.Max(ro => ro.X) + entity.Vertices.Min(ro => ro.X)) / 2;
            var y = (entity.Vertices.Max(ro => ro.Y) + entity.Vertices.Min(ro => ro.Y)) / 2;
            var z = entity.Vertices.Min(ro => ro.Z);

            var propertyName = entity.EntityData.ToString();
            // Only landmark spheres are snapped to the scan. Surface corners, distance and angle
            // tools, the base and milling corrections keep the position they were dragged to.
            if (!propertyName.Contains("-surface-point-")
                && !propertyName.Contains("tool-distance-")
                && !propertyName.Contains("tool-angle-")
                && propertyName != "base"
                && !propertyName.StartsWith("MillingCorrection_"))
            {
                // Picks the first scan vertex in a 2 mm square whose lower corner is (x, y), not
                // centred on it. Vertex order decides which match wins. If nothing matches, the
                // sphere is left unsnapped.
                Point3D point = scannedEntity.Vertices.Where(ro => ro.X >= x && ro.X <= x + 2.0 && ro.Y >= y && ro.Y <= y + 2.0).FirstOrDefault();

                if (point != null)
                {
                    // Example: sphere bottom z = 10 and scan point Z = 7 give diff = 3. A vertex
                    // at 10 moves to 10 - 3 - 2 = 5, so the bottom ends up 2 below the scan point.
                    double diff = z - point.Z;
                    foreach (var pt in entity.Vertices)
                    {
                        pt.Z = pt.Z - diff - 2.0;
                    }
                    // Marks the landmark as Modified on the foot that matches the scene tag,
                    // colours it orange, and updates the validator row.
                    if (scene.Tag.ToString() == "left")
                    {
                        entity.Color = Color.Orange;
                        CurrentScan.LeftFoot.SetPointStatus(propertyName, CustomPoint3D.StatusEnum.Modified);
                        RefreshPointColors(true, propertyName);
                    }
                    else
                    {
                        entity.Color = Color.Orange;
                        CurrentScan.RightFoot.SetPointStatus(propertyName, CustomPoint3D.StatusEnum.Modified);
                        RefreshPointColors(false, propertyName);
                    }
                }

            }
            // Moving a whole surface region: its corner spheres, whose tags end with "point-" plus
            // the same eight-character key, are shifted by the same delta.
            if (entity.EntityData.ToString().StartsWith("tool-surface-"))
            {
                var eData = entity.EntityData.ToString();
                var guid = eData.Substring(eData.Length - 8);
                List<Entity> tmpEntityList = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                List<Point2D> tmpPointList = new List<Point2D>();

                Classes.SurfaceTool surfaceTool;

                if (SelectedScene == "left") surfaceTool = CurrentScan.LeftFoot.SurfaceTools.Where(ro => ro.Code == guid).FirstOrDefault();
                else surfaceTool = CurrentScan.RightFoot.SurfaceTools.Where(ro => ro.Code == guid).FirstOrDefault();
                // If the foot has no surface tool with this key, the corners still move but no
                // points are stored.
                if (surfaceTool != null)
                {
                    // The stored points are rebuilt from the moved corners' centroids with Z
                    // forced to 0.
                    surfaceTool.Points.Clear();
                }

                foreach (Entity tmpEntity in tmpEntityList)
                {
                    tmpEntity.Translate(delta);
                    if (surfaceTool != null)
                    {
                        ((Mesh)tmpEntity).GetArea(out Point3D centroid);
                        surfaceTool.Points.Add(new Classes.CustomPoint3D(centroid.X, centroid.Y, 0));
                    }
                }
                // Here the entity must be a Region. Its area is divided by 100, converting mm² to
                // cm²; for example 1234 becomes "12.34 cm.²" in the label.
                double area = ((devDept.Eyeshot.Entities.Region)entity).GetArea(out Point3D centroidPoint);
                tmpPointList.Add(new Point2D(centroidPoint.X, centroidPoint.Y));
                DrawSurfaceLabel(centroidPoint, string.Format("{0:N2}", area / 100) + " cm.²", guid);

            }
            else if (entity.EntityData.ToString().Contains("-surface-point-"))
            {
                // Moving one corner: the old region for this key is removed and rebuilt from every
                // corner's centroid. Polygon vertex order follows the order of
                // ActiveScene.Entities.
                var eData = entity.EntityData.ToString();
                var guid = eData.Substring(eData.Length - 8);
                var regionEntity = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "tool-surface-" + guid).FirstOrDefault();
                if (regionEntity != null)
                {
                    ActiveScene.Entities.Remove(regionEntity);
                }

                List<Entity> tmpEntityList = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                List<Point2D> tmpPointList = new List<Point2D>();
                foreach (Entity tmpEntity in tmpEntityList)
                {
                    double area = ((Mesh)tmpEntity).GetArea(out Point3D centroid);
                    tmpPointList.Add(new Point2D(centroid.X, centroid.Y));
                }

                var polygon = new List<Classes.CustomPoint3D>();
                foreach (Point2D point2D in tmpPointList)
                {
                    polygon.Add(new Classes.CustomPoint3D()
                    {
                        X = point2D.X,
                        Y = point2D.Y
                    });
                }

                // The rebuilt polygon's Z values stay at CustomPoint3D's default.
                AddZoneSurface(polygon, guid);

            }

            else if (!entity.EntityData.ToString().StartsWith("tool-") && propertyName != "base" && !propertyName.StartsWith("MillingCorrection_"))
            {
                // Landmark branch: the previous label with the same LabelData is replaced by a new
                // leader label at the sphere's centroid, with text from TranslateLabelName.
                var area = ((Mesh)entity).GetArea(out Point3D centroid);
                //Create label

                var labelToBeRemoved = scene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && ro.LabelData.ToString() == entity.EntityData.ToString()).FirstOrDefault();
                if (labelToBeRemoved != null) scene.ActiveViewport.Labels.Remove(labelToBeRemoved);

                Point3D point = centroid;
                LeaderAndText label = new LeaderAndText(point, TranslateLabelName(entity.EntityData.ToString(), Classes.CustomPoint3D.PointToCustomPoint(point, Classes.CustomPoint3D.StatusEnum.Modified)), new System.Drawing.Font("Poppins", 9f, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
                label.LabelData = entity.EntityData.ToString();
                label.Color = LabelForeGround;
                label.FillColor = LabelBackground;
                scene.ActiveViewport.Labels.Add(label);




                // Moving FirstMet, FifthMet or HeelCenter also re-places the dependent edge points
                // at the same y. The bool picks which side of the foot to snap to.
                if (entity.EntityData.ToString() == "FirstMet") MoveRelatedPoints(scannedEntity, scene, false, y, "MedForeFoot");
                if (entity.EntityData.ToString() == "FifthMet") MoveRelatedPoints(scannedEntity, scene, true, y, "LatForeFoot");
                if (entity.EntityData.ToString() == "HeelCenter") { MoveRelatedPoints(scannedEntity, scene, true, y, "LatHeel"); MoveRelatedPoints(scannedEntity, scene, false, y, "MedHeel"); };

                // Tags containing "-surface-" rebuild the region for their eight-character key in
                // the same way as the corner branch above.
                if (entity.EntityData.ToString().Contains("-surface-"))
                {
                    var eData = entity.EntityData.ToString();
                    var guid = eData.Substring(eData.Length - 8);
                    var regionEntity = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("surface-" + guid)).FirstOrDefault();
                    if (regionEntity != null) ActiveScene.Entities.Remove(regionEntity);
                    List<Entity> tmpEntityList = ActiveScene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("point-" + guid)).ToList();
                    List<Point2D> tmpPointList = new List<Point2D>();
                    foreach (Entity tmpEntity in tmpEntityList)
                    {
                        area = ((Mesh)tmpEntity).GetArea(out centroid);
                        tmpPointList.Add(new Point2D(centroid.X, centroid.Y));
                    }

                    var polygon = new List<Classes.CustomPoint3D>();
                    foreach (Point2D point2D in tmpPointList)
                    {
                        polygon.Add(new Classes.CustomPoint3D()
                        {
                            X = point2D.X,
                            Y = point2D.Y
                        });
                    }
                    AddZoneSurface(polygon, guid);

                }

            }
            else if (entity.EntityData.ToString().StartsWith("tool-distance-"))
            {
                // Tool markers are not moved here; only the graphics drawn between or around them
                // are redrawn.
                DrawDistanceLine(entity.EntityData.ToString());
            }
            else if (entity.EntityData.ToString().StartsWith("tool-height-"))
            {
                DrawHeightLabel(entity.EntityData.ToString());
            }
            else if (entity.EntityData.ToString().StartsWith("tool-custom-label-"))
            {
                Classes.LabelTool labelTool;
                // Custom labels are looked up in the LandmarkTools of the foot that matches the
                // scene tag, so the stored text is drawn again.
                if (scene.Tag.ToString() == "left") labelTool = CurrentScan.LeftFoot.LandmarkTools.Where(ro => ro.Code == entity.EntityData.ToString()).FirstOrDefault();
                else labelTool = CurrentScan.RightFoot.LandmarkTools.Where(ro => ro.Code == entity.EntityData.ToString()).FirstOrDefault();

                DrawCustomLabel(entity.EntityData.ToString(), labelTool.LabelText);
                selectedLabel = entity;
            }
            else if (entity.EntityData.ToString().StartsWith("tool-angle-"))
            {
                DrawAngleLines(entity.EntityData.ToString());
            }

            // The base and milling corrections stay selected with the manipulator still shown;
            // every other entity is deselected and the manipulator hidden.
            if (propertyName == "base" || propertyName.StartsWith("MillingCorrection"))
            {
                //Do nothing when a base is selected
            }
            else
            {
                entity.Selected = false;
                HideObjectManipulator();
            }


        }

        /// <summary>
        /// Sets the Modified status on the left or right point of the validator row with this
        /// property name, then refreshes every row. Each child of spPointContainer is expected to
        /// be a ucPointValidator.
        /// </summary>
        private void RefreshPointColors(bool left, string propertyName)
        {
            isDirty = true;
            foreach (var item in spPointContainer.Children)
            {
                if (left)
                {
                    if ((item as ucPointValidator).PropertyName == propertyName)
                        (item as ucPointValidator).LeftPoint.Status = Classes.CustomPoint3D.StatusEnum.Modified;
                }
                else
                {
                    if ((item as ucPointValidator).PropertyName == propertyName)
                        (item as ucPointValidator).RightPoint.Status = Classes.CustomPoint3D.StatusEnum.Modified;
                }

                (item as ucPointValidator).RefreshPoints();

            };
        }
        /// <summary>
        /// Moves a dependent sphere (found by name) to the foot's edge at the given y. If no sphere
        /// has that name, nothing happens.
        /// </summary>
        private void MoveRelatedPoints(Entity scannedEntity, Model scene, bool leftSide, double y, string pointName)
        {
            Entity threeDEntity = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == pointName).FirstOrDefault();
            if (threeDEntity != null)
            {
                //Get all the points that are within 3 mm from the s point.
                var relatedPoints = scannedEntity.Vertices.Where(ro => ro.Y > y - 1.5 && ro.Y < y + 1.5).ToList();

                // The band is y ± 1.5 (3 mm wide) and must contain at least one scan vertex. Which
                // edge is taken is mirrored between the right and left scenes: on the right,
                // leftSide takes the minimum X.
                var extremX = 0.0d;
                if (SelectedScene == "right") extremX = leftSide ? relatedPoints.Min(ro => ro.X) : relatedPoints.Max(ro => ro.X);
                else extremX = leftSide ? relatedPoints.Max(ro => ro.X) : relatedPoints.Min(ro => ro.X);
                // Z comes from the first band vertex whose X equals the extreme exactly.
                var z = relatedPoints.Where(ro => ro.X == extremX).First().Z;

                // Each offset moves the sphere's minimum coordinate to 2 below the target.
                // Example: extremX = 50 and min X = 30 give x = 18, so the new min X is 48; for a
                // radius-2 sphere the centre lands on (extremX, y, z).
                var x = extremX - threeDEntity.Vertices.Min(ro => ro.X) - 2.0;

                var y2 = y - threeDEntity.Vertices.Min(ro => ro.Y) - 2.0;
                double diff = z - threeDEntity.Vertices.Min(ro => ro.Z) - 2.0;

                threeDEntity.Translate(x, y2, diff);

                if (scene.Tag.ToString() == "left")
                {
                    threeDEntity.Color = Color.Orange;
                    CurrentScan.LeftFoot.SetPointStatus(pointName, Classes.CustomPoint3D.StatusEnum.Modified);
                }
                else
                {
                    threeDEntity.Color = Color.Orange;
                    CurrentScan.RightFoot.SetPointStatus(pointName, Classes.CustomPoint3D.StatusEnum.Modified);
                }
                //Remove the old label
                var labelToBeRemoved = scene.ActiveViewport.Labels.Where(ro => ro.LabelData.ToString() == pointName).FirstOrDefault();
                scene.ActiveViewport.Labels.Remove(labelToBeRemoved);

                //Add the new one
                Point3D point = new Point3D(threeDEntity.Vertices.Min(ro => ro.X) + 2.0, y + 2.0, threeDEntity.Vertices.Min(ro => ro.Z) + 2.0);
                LeaderAndText label = new LeaderAndText(point, TranslateLabelName(pointName, Classes.CustomPoint3D.PointToCustomPoint(point, Classes.CustomPoint3D.StatusEnum.Modified)), new System.Drawing.Font("Poppins", 9f, System.Drawing.FontStyle.Regular), LabelColor, new Vector2D(0, 20));
                label.LabelData = pointName;
                label.Color = LabelForeGround;
                label.FillColor = LabelBackground;
                scene.ActiveViewport.Labels.Add(label);

                // The validator row for the dependent point is updated just as it is for a
                // directly moved landmark.
                RefreshPointColors(scene.Tag.ToString() == "left", pointName);
            }
        }
    }
}

/*
 * Places small red sphere meshes as draggable control points in an Eyeshot Model, fits spline
 * curves through their centroids and bends mesh vertices in Z relative to those curves. All state
 * lives in the model's entity list and is found again by its EntityData string: "curve-sphere-N"
 * with the "deformation-zone" curve for the inner arch, "external-arche-sphere-N" with
 * "external-arch-curve" for the outer arch, and six "s-talon-N" spheres with "heel-curve" plus a
 * hidden "heel-curve-brep" mesh for the heel. The usual order is: add the spheres, draw the curve
 * from their centres, clamp a moved sphere and redraw, then deform using the change from lastValue
 * to delta.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Every lookup goes through the Model argument; the only static state is the tag-name fields
    /// and the temp folder path.
    /// </summary>
    public static class CurveHelper
    {
        #region ArchFunctions
        /// <summary>
        /// Tag of the inner-arch spline. It shares no prefix with the "curve-sphere-" sphere tags,
        /// so the prefix searches for spheres never pick up the curve.
        /// </summary>
        private static string archCurveName = "deformation-zone";
        /// <summary>
        /// Rebuilds the inner-arch spline from the three sphere centres returned by
        /// GetArchRefPoints and adds it to the model. The two end points are pushed 5 units past
        /// the first and third spheres, toward lower X for the left foot and higher X for the
        /// right, so the curve reaches slightly beyond the outer control points.
        /// </summary>
        public static Curve DrawArchCurve(Model model, Foot foot)
        {
            // Removes only the first entity with the arch tag. This must happen before the new
            // curve is added, or ArchDeformation's FirstOrDefault lookup could return the old
            // curve.
            model.Entities.Remove(model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == archCurveName).FirstOrDefault());
            var points = GetArchRefPoints(model);
            // Points are ordered sphere 1, 2, 3, and ArrangeCurvePoints keeps sphere 1 above
            // sphere 2 and sphere 3 below it in Y. Point 0 is therefore the top end (Y +5) and
            // point 2 the bottom end (Y -5). For the left foot, a top centre at (40, 150) becomes
            // (35, 155).
            if (foot == Foot.Left)
            {
                points[0].X -= 5;
                points[0].Y += 5;
                points[2].X -= 5;
                points[2].Y -= 5;
            }
            else
            {
                points[0].X += 5;
                points[0].Y += 5;
                points[2].X += 5;
                points[2].Y -= 5;
            }

            // The spline passes through all three adjusted points. ArchDeformation later scans its
            // Vertices in ±3-unit Y bands, so only mesh vertices within the curve's Y span can be
            // bent.
            var curve = Curve.CubicSplineInterpolation(points);
            curve.Color = Color.Red;
            curve.ColorMethod = colorMethodType.byEntity;
            curve.EntityData = archCurveName;
            var vs = curve.Vertices;
            curve.EntityData = archCurveName;
            model.Entities.Add(curve);
            // Regen tessellates the newly added entity and Invalidate repaints the viewport; both
            // run after the add so the curve appears at once.
            model.Entities.Regen();
            model.Invalidate();
            
            return curve;
        }

        /// <summary>
        /// Returns the area centroids of the spheres tagged "curve-sphere-", sorted by tag string
        /// so index 0 is sphere 1. The array has three slots, so exactly three such spheres are
        /// expected. With single-digit suffixes, string order equals numeric order.
        /// </summary>
        internal static List<Point3D> GetArchRefPoints(Model model)
        {
            var arch = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("curve-sphere-")).ToList();
            var centres = new Point3D[3];
            var i = 0;
            foreach (var item in arch.OrderBy(ro => ro.EntityData))
            {
                (item as Mesh).GetArea(out Point3D point);
                centres[i] = point;
                i++;
            }

            var points = centres.ToList();

            return points;
        }

        /// <summary>
        /// Creates one radius-2 sphere per input point at (X, Y, 0), ignoring the input Z, then
        /// draws the curve. If an arch curve already exists, nothing is added and an empty list is
        /// returned. An exception goes to ParseError; the returned list then holds the spheres
        /// created before the failure, which stay in the model.
        /// </summary>
        public static List<Mesh> AddArchSpheres(Model model, List<Point3D> initialCurvePoints, Foot foot)
        {
            var spheres = new List<Mesh>();

            try
            {
                if (!model.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == archCurveName))
                {
                    int i = 0;
                    foreach (var item in initialCurvePoints)
                    {
                        // Incremented before use, so numbering starts at 1, matching the names
                        // ArrangeCurvePoints and GetArchRefPoints rely on.
                        i++;
                        var point = Mesh.CreateSphere(2, 40, 40);
                        point.Translate(item.X, item.Y, 0);
                        point.Color = Color.Red;
                        point.ColorMethod = colorMethodType.byEntity;
                        point.EntityData = "curve-sphere-" + i;
                        model.Entities.Add(point);
                        spheres.Add(point);
                    }

                    // The curve is drawn only after every sphere is in the model, because
                    // GetArchRefPoints reads their centroids.
                    DrawArchCurve(model, foot);
                }

            }
            catch (Exception e)
            {
                e.ParseError("AddCurveSpheres", true);
            }
            return spheres;
        }

        /// <summary>
        /// Removes the arch curve and every sphere whose tag starts with "curve-sphere-", then
        /// regenerates and repaints. The sphere list is copied with ToList first, so the entity
        /// collection is not modified while being enumerated.
        /// </summary>
        public static void RemoveArchSpheres(Model model)
        {
            try
            {
                model.Entities.Remove(model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == archCurveName).FirstOrDefault());
                var spheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("curve-sphere-")).ToList();
                foreach (var item in spheres)
                {
                    model.Entities.Remove(item);
                }
                model.Entities.Regen();
                model.Invalidate();

            }
            catch (Exception e)
            {
                e.ParseError("RemoveSpheres", true);
            }
        }

        /// <summary>
        /// Bends mesh vertices in Z by the change from lastValue to delta, in proportion to each
        /// vertex's X distance from the arch curve. If no arch curve exists, the mesh is returned
        /// untouched. Vertices are changed in place, and the same mesh is returned recoloured.
        /// Because the shift is linear in delta - lastValue, calls add up: going 0 to 2 and then 2
        /// to 5 gives the same total as 0 to 5.
        /// </summary>
        public static Entity ArchDeformation(Model model, Mesh mesh, double delta, Foot foot, double lastValue)
        {
            var curve = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == archCurveName).FirstOrDefault();
            if (curve == null) return mesh;
            else
            {
                if (foot == Foot.Left)
                {
                    foreach (var item in mesh.Vertices)
                    {

                        // For the left foot, only curve vertices within ±3 Y and at or right of
                        // the mesh vertex qualify. The first one in curve vertex order is used,
                        // not the nearest. Mesh vertices with no such curve vertex are left
                        // unchanged.
                        var point = curve.Vertices.Where(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X >= item.X).FirstOrDefault();
                        if (point != null)
                        {
                            // Both branches reduce to Z += (delta - lastValue) * (item.X -
                            // point.X) / 50. Since item.X - point.X is never positive here,
                            // raising delta lowers Z. Example: delta 4, lastValue 2, item.X 10,
                            // point.X 35 gives Z += 2 * -25 / 50 = -1. Equal values take the else
                            // branch with zero change.
                            if (delta > lastValue) item.Z += (delta - lastValue) * (item.X - point.X) / 50;
                            else item.Z -= (lastValue - delta) * (item.X - point.X) / 50;
                        }
                    }

                }
                else
                {
                    foreach (var item in mesh.Vertices)
                    {

                        // The right foot mirrors the search: candidates lie at or left of the mesh
                        // vertex, so item.X - point.X is never negative.
                        var point = curve.Vertices.Where(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X <= item.X).FirstOrDefault();
                        if (point != null)
                        {
                            // Equivalent to Z -= (delta - lastValue) * (item.X - point.X) / 50, so
                            // raising delta again lowers Z. For example, Z drops by 1 for 2 units
                            // of delta at 25 units of distance.
                            if (delta > lastValue) item.Z -= (delta - lastValue) * (item.X - point.X) / 50;
                            else item.Z += (lastValue - delta) * (item.X - point.X) / 50;
                        }
                    }
                }
                // Alpha 220 of 255 makes the mesh slightly translucent; byEntity makes the
                // entity's own colour the one used for drawing.
                mesh.Color = Color.FromArgb(220, Color.Gray);
                mesh.ColorMethod = colorMethodType.byEntity;

                return mesh;
            }
        }

        /// <summary>
        /// Clamps a moved inner-arch sphere back into its allowed region. For the left foot,
        /// spheres 1 and 3 are snapped in X onto the low-X edge of the "warped-base" outline (the
        /// high-X edge for the right foot). They are then held in Y against the scan's FirstMet and
        /// MedHeel landmarks and kept on their side of sphere 2. Sphere 2 is kept between spheres 1
        /// and 3 in Y and between the base edge and the ArchWidth points in X. Entities with other
        /// tags are left alone.
        /// </summary>
        public static void ArrangeCurvePoints(Model model, ScanResult currentScan, Foot foot, Entity entity)
        {

            if (foot == Foot.Left)
            {
                if (entity.EntityData.ToString() == "curve-sphere-1" || entity.EntityData.ToString() == "curve-sphere-3")
                {
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    if (footbase != null)
                    {
                        // If a base vertex lies outside the sphere's box on the low-X side, the
                        // sphere is moved so its centre sits on that vertex's X. Here a is the
                        // outermost such vertex (minimum X).
                        var a = footbase.Vertices.Where(ro => ro.Y > entity.BoxMin.Y && ro.Y < entity.BoxMax.Y && ro.X < entity.BoxMin.X).OrderBy(ro => ro.X).FirstOrDefault();
                        // New centre = BoxMin.X + w/2 + (a.X - BoxMin.X - w/2) = a.X. With
                        // BoxMin.X 30, w 4 and a.X 22, the shift is -10 and the centre moves from
                        // 32 to 22.
                        if (a != null) entity.Translate(a.X - entity.BoxMin.X - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                        else
                        {
                            // Reached when no base vertex lies left of the sphere's box. If none
                            // lies left of its right edge either, every base vertex in this Y band
                            // is at or right of BoxMax.X, and the centre moves onto the band's
                            // minimum X, s. With BoxMax.X 20, w 4 and s 26, the shift is 26 - 20 +
                            // 2 = 8, moving the centre from 18 to 26.
                            if (!footbase.Vertices.Any(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y && ro.X < entity.BoxMax.X))
                            {
                                var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).Min(ro => ro.X);
                                entity.Translate(s - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X)/2, 0, 0);
                            }
                        }
                    }
                    // The Y clamps take precedence over the ordering against sphere 2, which runs
                    // only when neither clamp fires. Box width stands in for the sphere diameter.
                    // With w 4 and FirstMet.Y 180, a sphere whose top is at 210 (past 200) moves
                    // by 180 - 210 - 2 = -32, leaving its top at 178.
                    if (entity.BoxMax.Y > (currentScan.LeftFoot.FirstMet.Y + 20))
                    {
                        entity.Translate(0, currentScan.LeftFoot.FirstMet.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else if (entity.BoxMax.Y < currentScan.LeftFoot.MedHeel.Y)
                    {
                        // The top ends up w/2 below MedHeel.Y. With MedHeel.Y 40, top 30 and w 4,
                        // the shift is 40 - 30 - 2 = 8, giving a top of 38.
                        entity.Translate(0, currentScan.LeftFoot.MedHeel.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else
                    {

                        // Sphere 2 is read here without a null check, so this branch expects all
                        // three inner-arch spheres to be in the model.
                        var point = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-2").FirstOrDefault();
                        if (entity.EntityData.ToString() == "curve-sphere-1")
                        {
                            // Sphere 1 must stay wholly above sphere 2. If its bottom is at or
                            // below sphere 2's top, it is lifted until the two boxes just meet.
                            if (entity.BoxMin.Y <= point.BoxMax.Y)
                            {
                                entity.Translate(0, point.BoxMax.Y - entity.BoxMin.Y, 0);
                            }
                        }
                        else
                        {
                            // Sphere 3 must stay wholly below sphere 2. If its top reaches sphere
                            // 2's bottom, it is moved down until the two boxes just meet.
                            if (entity.BoxMax.Y >= point.BoxMin.Y)
                            {
                                entity.Translate(0, point.BoxMin.Y - entity.BoxMax.Y, 0);
                            }
                        }
                    }
                }
                else if (entity.EntityData.ToString() == "curve-sphere-2")
                {
                    // midpoint holds sphere 1 and lastpoint holds sphere 3. These and the base are
                    // used without null checks, so all must be present.
                    var midpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-1").FirstOrDefault();
                    var lastpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-3").FirstOrDefault();
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    (entity as Mesh).GetArea(out Point3D sc);
                    // Sphere 2's Y is squeezed between its neighbours: it is pushed below sphere 1
                    // if it reaches it, otherwise above sphere 3. At most one of the two shifts
                    // runs per call.
                    if (entity.BoxMax.Y >= midpoint.BoxMin.Y)
                    {
                        entity.Translate(0, midpoint.BoxMin.Y - entity.BoxMax.Y, 0);
                    }
                    else if (entity.BoxMin.Y <= lastpoint.BoxMax.Y)
                    {
                        // This shift lines up sphere 2's BoxMin with sphere 3's BoxMax, matching
                        // the BoxMin/BoxMax pairing used in the branch above.
                        entity.Translate(0, lastpoint.BoxMax.Y - entity.BoxMin.Y, 0);
                    }
                    // The base band is taken after the Y shift so it matches the sphere's new
                    // height. sc was measured before that shift, but a Y-only move leaves its X
                    // unchanged.
                    var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).ToList();
                    // ArchWidthExtern.X caps the centre from above. A centre within 2 units of the
                    // base's low-X edge, or beyond it, is sent to ArchWidthMiddle.X instead.
                    // Example: base minimum 10 and centre 11 gives 11 < 12, so the sphere jumps to
                    // the middle point.
                    if (sc.X > currentScan.LeftFoot.ArchWidthExtern.X)
                    {
                        entity.Translate(currentScan.LeftFoot.ArchWidthExtern.X - sc.X, 0, 0);
                    }
                    else if (sc.X < s.Min(ro => ro.X) + 2)
                    {
                        entity.Translate(currentScan.LeftFoot.ArchWidthMiddle.X - sc.X, 0, 0);

                    }
                }
            }
            else
            {
                // Right foot: the same rules mirrored, snapping spheres 1 and 3 to the base's
                // high-X edge and taking Y limits from the right foot's landmarks.
                if (entity.EntityData.ToString() == "curve-sphere-1" || entity.EntityData.ToString() == "curve-sphere-3")
                {
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    if (footbase != null)
                    {
                        var a = footbase.Vertices.Where(ro => ro.Y > entity.BoxMin.Y && ro.Y < entity.BoxMax.Y && ro.X > entity.BoxMax.X) ;
                        // New centre = BoxMin.X + w/2 + max - BoxMax.X + w/2 = max. With BoxMax.X
                        // 80, w 4 and max 90, the shift is 12, moving the centre from 78 to 90.
                        if (a.Count() > 0) entity.Translate(a.Max(ro => ro.X) - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                        else
                        {
                            // With no base vertex right of the box and none right of its left
                            // edge, the band lies wholly at or left of BoxMin.X. The centre then
                            // moves onto the band's maximum X.
                            if (!footbase.Vertices.Any(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y && ro.X > entity.BoxMin.X))
                            {
                                var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).Max(ro => ro.X);
                                entity.Translate(s - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                            }
                        }
                    }
                    if (entity.BoxMax.Y > (currentScan.RightFoot.FirstMet.Y + 20))
                    {
                        entity.Translate(0, currentScan.RightFoot.FirstMet.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else if (entity.BoxMax.Y < currentScan.RightFoot.MedHeel.Y)
                    {
                        entity.Translate(0, currentScan.RightFoot.MedHeel.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else
                    {

                        var point = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-2").FirstOrDefault();
                        if (entity.EntityData.ToString() == "curve-sphere-1")
                        {
                            if (entity.BoxMin.Y <= point.BoxMax.Y)
                            {
                                entity.Translate(0, point.BoxMax.Y - entity.BoxMin.Y, 0);
                            }
                        }
                        else
                        {
                            if (entity.BoxMax.Y >= point.BoxMin.Y)
                            {
                                entity.Translate(0, point.BoxMin.Y - entity.BoxMax.Y, 0);
                            }
                        }
                    }
                }
                else if (entity.EntityData.ToString() == "curve-sphere-2")
                {
                    var midpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-1").FirstOrDefault();
                    var lastpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "curve-sphere-3").FirstOrDefault();
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    (entity as Mesh).GetArea(out Point3D sc);
                    if (entity.BoxMax.Y >= midpoint.BoxMin.Y)
                    {
                        entity.Translate(0, midpoint.BoxMin.Y - entity.BoxMax.Y, 0);
                    }
                    else if (entity.BoxMin.Y <= lastpoint.BoxMax.Y)
                    {
                        entity.Translate(0, lastpoint.BoxMax.Y - entity.BoxMin.Y, 0);
                    }
                    var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).ToList();
                    // Mirror of the left-foot X limits. ArchWidthExtern.X is a lower bound here,
                    // and a centre within 2 units of the base's high-X edge, or beyond it, is sent
                    // to ArchWidthMiddle.X.
                    if (sc.X < currentScan.RightFoot.ArchWidthExtern.X)
                    {
                        entity.Translate(currentScan.RightFoot.ArchWidthExtern.X - sc.X, 0, 0);
                    }
                    else if (sc.X > s.Max(ro => ro.X) - 2)
                    {
                        entity.Translate(currentScan.RightFoot.ArchWidthMiddle.X - sc.X, 0, 0);

                    }
                }
            }
        }
        #endregion

        #region Heel Functions
        /// <summary>
        /// Shared, mutable temp folder path. DrawHeelCurve appends a trailing backslash to it, and
        /// every call writes and reads the same curve.stl there.
        /// </summary>
        private static string tempPath = System.IO.Path.GetTempPath();
        /// <summary>
        /// Tag of the heel spline. The remeshed copy uses this tag plus "-brep", and SetHeelRing
        /// measures against that copy.
        /// </summary>
        private static string heelCurveName = "heel-curve";
        /// <summary>
        /// Removes the six heel spheres, the heel spline and its -brep mesh, each only if present.
        /// Unlike the arch removers, it calls neither Regen nor Invalidate.
        /// </summary>
        public static void RemoveHeelSpheres(Model model)
        {
            var talon0 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-0").FirstOrDefault();
            var talon1 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-1").FirstOrDefault();
            var talon2 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-2").FirstOrDefault();
            var talon3 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-3").FirstOrDefault();
            var talon4 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-4").FirstOrDefault();
            var talon5 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-5").FirstOrDefault();


            if (talon0 != null) model.Entities.Remove(talon0);
            if (talon1 != null) model.Entities.Remove(talon1);
            if (talon2 != null) model.Entities.Remove(talon2);
            if (talon3 != null) model.Entities.Remove(talon3);
            if (talon4 != null) model.Entities.Remove(talon4);
            if (talon5 != null) model.Entities.Remove(talon5);
            var currentHeel = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == heelCurveName).FirstOrDefault();
            var currentHeelBrep = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == heelCurveName + "-brep").FirstOrDefault();
            if (currentHeel != null) model.Entities.Remove(currentHeel);
            if (currentHeelBrep != null) model.Entities.Remove(currentHeelBrep);
        }

        /// <summary>
        /// Places six heel control spheres and draws the heel curve. With an empty points array,
        /// positions are derived from the mesh outline. Otherwise the given array is used as is and
        /// must hold at least six points in sphere order 0 to 5. All spheres sit at Z -40; the
        /// curve-distance measure in SetHeelRing uses only X and Y.
        /// </summary>
        public static void InitialiseHeelSpheres(Model model, Mesh mesh, Point3D[] points)
        {
            var spherePoints = new Point3D[6];
            if (points.Length == 0)
            {
                // talonLimit is a third of the mesh height above BoxMin.Y. For a 270-unit-long
                // mesh starting at Y 0 it is 90.
                var talonLimit = mesh.BoxMin.Y + (mesh.BoxMax.Y - mesh.BoxMin.Y) / 3;
                // Midpoint of the X extent of vertices in the lowest 20 units of Y. With X from 20
                // to 100 there, it is 60.
                var verticalMiddle = (mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Min(ro => ro.X) + mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Max(ro => ro.X)) / 2;
                // point1X and point2X are the outline's low and high X in a ±2 band around
                // talonLimit. point4X and point5X are the same for a band 20 to 30 above it.
                var point1X = mesh.Vertices.Where(ro => ro.Y >= talonLimit - 2 && ro.Y <= talonLimit + 2).Min(ro => ro.X);
                var point2X = mesh.Vertices.Where(ro => ro.Y >= talonLimit - 2 && ro.Y <= talonLimit + 2).Max(ro => ro.X);
                var point4X = mesh.Vertices.Where(ro => ro.Y >= talonLimit + 20 && ro.Y <= talonLimit + 30).Min(ro => ro.X);
                var point5X = mesh.Vertices.Where(ro => ro.Y >= talonLimit + 20 && ro.Y <= talonLimit + 30).Max(ro => ro.X);

                // Order runs along the outline: 0 on the low-X edge 20 above talonLimit; 1 at
                // talonLimit, 20 inward; 2 and 3 either side of the middle, 20 above the bottom; 4
                // at talonLimit, 20 inward from the high-X edge; 5 on the high-X edge. With
                // talonLimit 90 and middle 60, spheres 2 and 3 sit at X 50 and 70.
                spherePoints[0] = new Point3D(point4X, talonLimit + 20, 0);
                spherePoints[1] = new Point3D(point1X + 20, talonLimit, 0);
                spherePoints[2] = new Point3D(verticalMiddle - 10, mesh.BoxMin.Y + 20, 0);
                spherePoints[3] = new Point3D(verticalMiddle + 10, mesh.BoxMin.Y + 20, 0);
                spherePoints[4] = new Point3D(point2X - 20, talonLimit, 0);
                spherePoints[5] = new Point3D(point5X, talonLimit + 20, 0);
            }
            else spherePoints = points;


            // Each sphere is radius 2 and red with byEntity colour, moved by its point's X and Y
            // and by -40 in Z.
            var t0 = Mesh.CreateSphere(2, 40, 40);
            t0.Translate(spherePoints[0].X, spherePoints[0].Y, -40);
            t0.Color = Color.Red;
            t0.ColorMethod = colorMethodType.byEntity;
            t0.EntityData = "s-talon-0";

            var t1 = Mesh.CreateSphere(2, 40, 40);
            t1.Translate(spherePoints[1].X, spherePoints[1].Y, -40);
            t1.Color = Color.Red;
            t1.ColorMethod = colorMethodType.byEntity;
            t1.EntityData = "s-talon-1";

            var t2 = Mesh.CreateSphere(2, 40, 40);
            t2.Translate(spherePoints[2].X, spherePoints[2].Y, -40);
            t2.EntityData = "s-talon-2";
            t2.Color = Color.Red;
            t2.ColorMethod = colorMethodType.byEntity;

            var t3 = Mesh.CreateSphere(2, 40, 40);
            t3.Translate(spherePoints[3].X, spherePoints[3].Y, -40);
            t3.EntityData = "s-talon-3";
            t3.Color = Color.Red;
            t3.ColorMethod = colorMethodType.byEntity;


            var t4 = Mesh.CreateSphere(2, 40, 40);
            t4.Translate(spherePoints[4].X, spherePoints[4].Y, -40);
            t4.EntityData = "s-talon-4";
            t4.Color = Color.Red;
            t4.ColorMethod = colorMethodType.byEntity;

            var t5 = Mesh.CreateSphere(2, 40, 40);
            t5.Translate(spherePoints[5].X, spherePoints[5].Y, -40);
            t5.EntityData = "s-talon-5";
            t5.Color = Color.Red;
            t5.ColorMethod = colorMethodType.byEntity;

            // All six are added before DrawHeelCurve, which looks each one up by tag.
            model.Entities.Add(t0);
            model.Entities.Add(t1);
            model.Entities.Add(t2);
            model.Entities.Add(t3);
            model.Entities.Add(t4);
            model.Entities.Add(t5);
            // The model's first entity is passed as the mesh, so it must be a Mesh with vertices
            // in the lowest 20 units of its Y range.
            DrawHeelCurve(model, model.Entities[0] as Mesh);
        }

        /// <summary>
        /// Replaces the heel spline and its -brep mesh. The spline runs through the six sphere
        /// centroids in tag order 0 to 5. A thin Brep extruded from it is written to STL, processed
        /// in place by MeshLabHelper.Remesh and read back. The first entity read becomes the hidden
        /// -brep mesh whose vertices SetHeelRing uses as the ring. The spline and mesh are added
        /// together, after the STL round trip.
        /// </summary>
        public static Curve DrawHeelCurve(Model model, Mesh mesh)
        {
            var c1 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == heelCurveName).FirstOrDefault();
            var c2 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == heelCurveName + "-brep").FirstOrDefault();

            // The old entities are removed first, so later lookups by these tags find only the new
            // ones.
            if (c1 != null) model.Entities.Remove(c1);
            if (c2 != null) model.Entities.Remove(c2);
            var verticalMiddle = (mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Min(ro => ro.X) + mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Max(ro => ro.X)) / 2;

            // All six spheres are read without null checks, so they must all exist before this is
            // called.
            var t0 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-0").FirstOrDefault();
            var t1 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-1").FirstOrDefault();
            var t2 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-2").FirstOrDefault();
            var t3 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-3").FirstOrDefault();
            var t4 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-4").FirstOrDefault();
            var t5 = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-5").FirstOrDefault();

            (t0 as Mesh).GetArea(out Point3D p0);
            (t1 as Mesh).GetArea(out Point3D p1);
            (t2 as Mesh).GetArea(out Point3D p2);
            (t3 as Mesh).GetArea(out Point3D p3);
            (t4 as Mesh).GetArea(out Point3D p4);
            (t5 as Mesh).GetArea(out Point3D p5);


            var curve = Curve.CubicSplineInterpolation(new Point3D[] { p0, p1, p2, p3, p4, p5 }, true);
            // The extrusion vector is 0.1 on each axis, giving a thin solid along the spline.
            // Regen builds the tessellation that WriteSTL exports.
            var baseBrep = curve.ExtrudeAsBrep(0.1, 0.1, 0.1, 1);
            baseBrep.Regen(1);

            curve.Color = Color.Red;
            curve.ColorMethod = colorMethodType.byEntity;
            curve.EntityData = heelCurveName;
            ReadSTL readSTL;

            var writeParams = new WriteParams(model, false);
            writeParams.Entities.Add(baseBrep);
            // Changes the shared field, so the separator is appended at most once per process.
            if (!tempPath.EndsWith("\\")) tempPath += "\\";
            WriteSTL w = new WriteSTL(writeParams, tempPath + "curve.stl");
            w.DoWork();
            // Input and output are the same path, so the remeshed result replaces the export
            // before it is read back.
            MeshLabHelper.Remesh(tempPath + "curve.stl", tempPath + "curve.stl");
            readSTL = new ReadSTL(tempPath + "curve.stl");
            if (readSTL != null)
            {
                readSTL.DoWork();
                // Only the first entity from the STL is kept. It is hidden, so it acts as a
                // measuring reference for SetHeelRing without being drawn.
                readSTL.Entities[0].EntityData = heelCurveName + "-brep";
                readSTL.Entities[0].Color = Color.Red;
                readSTL.Entities[0].ColorMethod = colorMethodType.byEntity;
                readSTL.Entities[0].Visible = false;
                model.Entities.Add(readSTL.Entities[0]);
                model.Entities.Add(curve);
            }

            model.Entities.Regen();
            model.Invalidate();
            return curve;
        }

        /// <summary>
        /// Moves heel mesh vertices in Z by the change from lastValue to delta, scaled by each
        /// vertex's XY distance to the nearest vertex of the hidden curveName + "-brep" mesh. If
        /// that mesh is missing, the mesh is returned unchanged. The low-X half is swept first,
        /// from the top of s-talon-0 downward, then the high-X half from the top of s-talon-5. The
        /// dividing line is the midpoint of the X range in the lowest 20 units of Y.
        /// </summary>
        public static Entity SetHeelRing(Model model, Mesh mesh, double delta, string curveName, double lastValue)
        {
            var heeldelta = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == curveName + "-brep").FirstOrDefault();
            if (heeldelta == null) return mesh;
            else
            {
                var verticalCenter = (mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Min(ro => ro.X) + mesh.Vertices.Where(ro => ro.Y < mesh.BoxMin.Y + 20).Max(ro => ro.X)) / 2;

                var minHeel = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-0").FirstOrDefault();
                var maxHeel = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "s-talon-5").FirstOrDefault();

                var pMin = new Point3D(heeldelta.BoxMin.X, heeldelta.BoxMin.Y, heeldelta.BoxMin.Z - 1);
                var pMax = new Point3D(heeldelta.BoxMax.X, heeldelta.BoxMax.Y, heeldelta.BoxMax.Z + 1);

                List<Point3D> points;
                var startHeight = heeldelta.BoxMin.Z;
                // Steps down 1 unit per pass over the 4-unit band [i-4, i). Consecutive bands
                // overlap, so a vertex can fall in up to four bands, and its shift is applied once
                // for each.
                for (double i = minHeel.BoxMax.Y; i > mesh.BoxMin.Y; i--)
                {
                    // A ring vertex in the band on the low-X side sets the cut-off: only mesh
                    // vertices at or left of the first one found move. If none is found, every
                    // low-X-half vertex in the band moves.
                    var curveLeftPoint = heeldelta.Vertices.Where(ro => ro.X <= verticalCenter && ro.Y < i && ro.Y >= i - 4).FirstOrDefault();

                    if (curveLeftPoint != null)
                    {
                        points = (mesh.Vertices.Where(ro => ro.Y < i && ro.Y >= i - 4 && ro.X <= curveLeftPoint.X)).ToList();
                    }
                    else
                    {
                        points = (mesh.Vertices.Where(ro => ro.Y < i && ro.Y >= i - 4 && ro.X <= verticalCenter)).ToList();
                    }

                    foreach (var point in points)
                    {
                        // Picks the nearest ring vertex by squared XY distance, ignoring Z. The
                        // full ring vertex list is sorted for each point.
                        var nearest = heeldelta.Vertices.OrderBy(x => (point.X - x.X) * (point.X - x.X) + (point.Y - x.Y) * (point.Y - x.Y)).First();
                        var distance = Math.Sqrt(Math.Abs((point.X - nearest.X) * (point.X - nearest.X) + (point.Y - nearest.Y) * (point.Y - nearest.Y)));

                        if (delta > lastValue)
                        {
                            // Both branches equal Z -= (delta - lastValue) * distance / (Y + 100 /
                            // Y) / 10. Example: delta 3, lastValue 1, distance 10, Y 50 gives 50 +
                            // 2 = 52, then 10 / 52 / 10 ≈ 0.0192, so Z drops by about 0.038. Above
                            // Y 10, larger Y shrinks the factor.
                            point.Z -= (delta - lastValue) * (distance / (point.Y + 100 / point.Y) / 10);
                        }
                        else
                        {
                            point.Z += (lastValue - delta) * (distance / (point.Y + 100 / point.Y) / 10);
                        }
                    }
                }

                // Same sweep for the high-X half. It starts at the top of s-talon-5 and moves mesh
                // vertices right of the first ring vertex found on that side.
                for (double i = maxHeel.BoxMax.Y; i > mesh.BoxMin.Y; i--)
                {
                    var curveLeftPoint = heeldelta.Vertices.Where(ro => ro.X > verticalCenter && ro.Y < i && ro.Y >= i - 4).FirstOrDefault();

                    if (curveLeftPoint != null)
                    {
                        points = (mesh.Vertices.Where(ro => ro.Y < i && ro.Y >= i - 4 && ro.X > curveLeftPoint.X)).ToList();
                    }
                    else
                    {
                        points = (mesh.Vertices.Where(ro => ro.Y < i && ro.Y >= i - 4 && ro.X > verticalCenter)).ToList();
                    }

                    foreach (var point in points)
                    {
                        var nearest = heeldelta.Vertices.OrderBy(x => (point.X - x.X) * (point.X - x.X) + (point.Y - x.Y) * (point.Y - x.Y)).First();
                        var distance = Math.Sqrt(Math.Abs((point.X - nearest.X) * (point.X - nearest.X) + (point.Y - nearest.Y) * (point.Y - nearest.Y)));

                        if (delta > lastValue)
                        {
                            point.Z -= (delta - lastValue) * (distance / (point.Y + 100 / point.Y) / 10);
                        }
                        else
                        {
                            point.Z += (lastValue - delta) * (distance / (point.Y + 100 / point.Y) / 10);
                        }
                    }
                }
                lastValue = delta;
                return mesh;
            }
        }

        /// <summary>
        /// Returns the centroids of every sphere tagged "s-talon-", ordered by tag string. The
        /// array is sized to the number found, so a model without heel spheres gives an empty list.
        /// For tags 0 to 5, string order matches the numeric order DrawHeelCurve uses.
        /// </summary>
        internal static List<Point3D> GetHeelRefPoints(Model model)
        {
            var talons = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("s-talon-")).ToList();
            var centres = new Point3D[talons.Count];
            var i = 0;
            foreach (var item in talons.OrderBy(ro => ro.EntityData))
            {
                (item as Mesh).GetArea(out Point3D point);
                centres[i] = point;
                i++;
            }

            var points = centres.ToList();

            return points;
        }

        /// <summary>
        /// Keeps the two end heel spheres on the base outline. s-talon-0 is moved in X onto the
        /// lowest X of warpedBase vertices within ±2 of its centroid Y; s-talon-5 is moved onto the
        /// highest. Y is unchanged and other spheres are not touched. Example: centroid X 35 with
        /// band minimum 28 gives a shift of -7.
        /// </summary>
        internal static void CheckSpherePosition(Mesh warpedBase, Entity sphere, Foot foot)
        {
            (sphere as Mesh).GetArea(out Point3D centroid);
            if (sphere.EntityData.ToString() == "s-talon-0")
            {
                var minpoint = warpedBase.Vertices.Where(ro => ro.Y >= centroid.Y - 2 && ro.Y <= centroid.Y + 2).Min(ro => ro.X);
                sphere.Translate(minpoint - centroid.X, 0, 0);

            }
            else if (sphere.EntityData.ToString() == "s-talon-5")
            {
                var maxpoint = warpedBase.Vertices.Where(ro => ro.Y >= centroid.Y - 2 && ro.Y <= centroid.Y + 2).Max(ro => ro.X);
                sphere.Translate(maxpoint - centroid.X, 0, 0);

            }
        }
        #endregion

        #region ExternalArchFunctions
        /// <summary>
        /// Outer-arch curve tag. It does not start with "external-arche-", so the prefix search in
        /// GetExternalArchRefPoints collects only the spheres.
        /// </summary>
        private static string externalArchCurveName = "external-arch-curve";
        /// <summary>
        /// Removes the outer-arch curve and all its spheres, then regenerates and repaints; errors
        /// go to ParseError.
        /// </summary>
        public static void RemoveExternalArchSpheres(Model model)
        {
            try
            {
                model.Entities.Remove(model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == externalArchCurveName).FirstOrDefault());
                var spheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("external-arche-sphere-")).ToList();
                foreach (var item in spheres)
                {
                    model.Entities.Remove(item);
                }
                model.Entities.Regen();
                model.Invalidate();

            }
            catch (Exception e)
            {
                e.ParseError("RemoveExternalArchSpheres", true);
            }
        }

        /// <summary>
        /// Rebuilds the outer-arch spline through the three sphere centroids. Unlike DrawArchCurve,
        /// it applies no end offsets, so the curve starts at sphere 1's centre and ends at sphere
        /// 3's.
        /// </summary>
        public static Curve DrawExternalArchCurve(Model model, Foot foot)
        {
            // Removing the old curve first leaves a single tagged curve for
            // ExternalArchDeformation to find.
            model.Entities.Remove(model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == externalArchCurveName).FirstOrDefault());
            var points = GetExternalArchRefPoints(model);

            var curve = Curve.CubicSplineInterpolation(points);
            curve.Color = Color.Red;
            curve.ColorMethod = colorMethodType.byEntity;
            curve.EntityData = externalArchCurveName;
            var vs = curve.Vertices;
            curve.EntityData = externalArchCurveName;
            model.Entities.Add(curve);
            model.Entities.Regen();
            model.Invalidate();

            return curve;
        }

        /// <summary>
        /// Same three-slot centroid collection as GetArchRefPoints, keyed on the external sphere
        /// prefix and sorted so index 0 is sphere 1.
        /// </summary>
        internal static List<Point3D> GetExternalArchRefPoints(Model model)
        {
            var arch = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("external-arche-")).ToList();
            var centres = new Point3D[3];
            var i = 0;
            foreach (var item in arch.OrderBy(ro => ro.EntityData))
            {
                (item as Mesh).GetArea(out Point3D point);
                centres[i] = point;
                i++;
            }

            var points = centres.ToList();

            return points;
        }

        /// <summary>
        /// Mirror of AddArchSpheres for the outer arch: spheres are placed at (X, Y, 0), tagged
        /// from 1 upward, and then the curve is drawn. Nothing is added if the outer-arch curve
        /// already exists.
        /// </summary>
        public static List<Mesh> AddExternalArchSpheres(Model model, List<Point3D> initialCurvePoints, Foot foot)
        {
            var spheres = new List<Mesh>();

            try
            {
                if (!model.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == externalArchCurveName))
                {
                    int i = 0;
                    foreach (var item in initialCurvePoints)
                    {
                        i++;
                        var point = Mesh.CreateSphere(2, 40, 40);
                        point.Translate(item.X, item.Y, 0);
                        point.Color = Color.Red;
                        point.ColorMethod = colorMethodType.byEntity;
                        point.EntityData = "external-arche-sphere-" + i;
                        model.Entities.Add(point);
                        spheres.Add(point);
                    }

                    DrawExternalArchCurve(model, foot);
                }

            }
            catch (Exception e)
            {
                e.ParseError("AddExternalCurveSpheres", true);
            }
            return spheres;
        }

        /// <summary>
        /// Same clamping rules as ArrangeCurvePoints, with the foot branches swapped. The Y limits
        /// come from the foot's own landmarks; sphere 2's X limits from the other foot's arch width
        /// points (Foot.Right against LeftFoot). The Y ordering rule among spheres 1, 2 and 3 is
        /// the same as for the inner arch.
        /// </summary>
        public static void ArrangeExternalArchCurvePoints(Model model, ScanResult currentScan, Foot foot, Entity entity)
        {

            // Right foot: uses the low-X snapping that ArrangeCurvePoints applies to the left
            // foot, with RightFoot landmarks for the Y limits.
            if (foot == Foot.Right)
            {
                if (entity.EntityData.ToString() == "external-arche-sphere-1" || entity.EntityData.ToString() == "external-arche-sphere-3")
                {
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    if (footbase != null)
                    {
                        var a = footbase.Vertices.Where(ro => ro.Y > entity.BoxMin.Y && ro.Y < entity.BoxMax.Y && ro.X < entity.BoxMin.X).OrderBy(ro => ro.X).FirstOrDefault();
                        // As for the inner arch, the sphere centre lands on the base's minimum X
                        // within its Y band.
                        if (a != null) entity.Translate(a.X - entity.BoxMin.X - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                        else
                        {
                            if (!footbase.Vertices.Any(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y && ro.X < entity.BoxMax.X))
                            {
                                var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).Min(ro => ro.X);
                                entity.Translate(s - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                            }
                        }
                    }
                    // Same clamp as the inner arch. A top more than 20 above FirstMet.Y is reset
                    // to w/2 below FirstMet.Y; a top below MedHeel.Y is set to w/2 below
                    // MedHeel.Y.
                    if (entity.BoxMax.Y > (currentScan.RightFoot.FirstMet.Y + 20))
                    {
                        entity.Translate(0, currentScan.RightFoot.FirstMet.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else if (entity.BoxMax.Y < currentScan.RightFoot.MedHeel.Y)
                    {
                        entity.Translate(0, currentScan.RightFoot.MedHeel.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else
                    {

                        var point = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-2").FirstOrDefault();
                        if (entity.EntityData.ToString() == "external-arche-sphere-1")
                        {
                            if (entity.BoxMin.Y <= point.BoxMax.Y)
                            {
                                entity.Translate(0, point.BoxMax.Y - entity.BoxMin.Y, 0);
                            }
                        }
                        else
                        {
                            if (entity.BoxMax.Y >= point.BoxMin.Y)
                            {
                                entity.Translate(0, point.BoxMin.Y - entity.BoxMax.Y, 0);
                            }
                        }
                    }
                }
                else if (entity.EntityData.ToString() == "external-arche-sphere-2")
                {
                    var midpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-1").FirstOrDefault();
                    var lastpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-3").FirstOrDefault();
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    (entity as Mesh).GetArea(out Point3D sc);
                    // Sphere 2 is kept between spheres 1 and 3 in Y, with at most one shift per
                    // call.
                    if (entity.BoxMax.Y >= midpoint.BoxMin.Y)
                    {
                        entity.Translate(0, midpoint.BoxMin.Y - entity.BoxMax.Y, 0);
                    }
                    else if (entity.BoxMin.Y <= lastpoint.BoxMax.Y)
                    {
                        entity.Translate(0, lastpoint.BoxMax.Y - entity.BoxMin.Y, 0);
                    }
                    var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).ToList();
                    if (sc.X > currentScan.LeftFoot.ArchWidthExtern.X)
                    {
                        entity.Translate(currentScan.LeftFoot.ArchWidthExtern.X - sc.X, 0, 0);
                    }
                    else if (sc.X < s.Min(ro => ro.X) + 2)
                    {
                        entity.Translate(currentScan.LeftFoot.ArchWidthMiddle.X - sc.X, 0, 0);

                    }
                }
            }
            else
            {
                // Left foot: spheres 1 and 3 snap onto the base's high-X edge, and the Y limits
                // use LeftFoot landmarks.
                if (entity.EntityData.ToString() == "external-arche-sphere-1" || entity.EntityData.ToString() == "external-arche-sphere-3")
                {
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    if (footbase != null)
                    {
                        var a = footbase.Vertices.Where(ro => ro.Y > entity.BoxMin.Y && ro.Y < entity.BoxMax.Y && ro.X > entity.BoxMax.X);
                        if (a.Count() > 0) entity.Translate(a.Max(ro => ro.X) - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                        else
                        {
                            if (!footbase.Vertices.Any(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y && ro.X > entity.BoxMin.X))
                            {
                                var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).Max(ro => ro.X);
                                entity.Translate(s - entity.BoxMax.X + (entity.BoxMax.X - entity.BoxMin.X) / 2, 0, 0);
                            }
                        }
                    }
                    if (entity.BoxMax.Y > (currentScan.LeftFoot.FirstMet.Y + 20))
                    {
                        entity.Translate(0, currentScan.LeftFoot.FirstMet.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else if (entity.BoxMax.Y < currentScan.LeftFoot.MedHeel.Y)
                    {
                        entity.Translate(0, currentScan.LeftFoot.MedHeel.Y - entity.BoxMax.Y - (entity.BoxMax.X - entity.BoxMin.X) / 2, 0);
                    }
                    else
                    {

                        var point = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-2").FirstOrDefault();
                        if (entity.EntityData.ToString() == "external-arche-sphere-1")
                        {
                            if (entity.BoxMin.Y <= point.BoxMax.Y)
                            {
                                entity.Translate(0, point.BoxMax.Y - entity.BoxMin.Y, 0);
                            }
                        }
                        else
                        {
                            if (entity.BoxMax.Y >= point.BoxMin.Y)
                            {
                                entity.Translate(0, point.BoxMin.Y - entity.BoxMax.Y, 0);
                            }
                        }
                    }
                }
                else if (entity.EntityData.ToString() == "external-arche-sphere-2")
                {
                    var midpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-1").FirstOrDefault();
                    var lastpoint = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "external-arche-sphere-3").FirstOrDefault();
                    var footbase = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base").FirstOrDefault();
                    (entity as Mesh).GetArea(out Point3D sc);
                    if (entity.BoxMax.Y >= midpoint.BoxMin.Y)
                    {
                        entity.Translate(0, midpoint.BoxMin.Y - entity.BoxMax.Y, 0);
                    }
                    else if (entity.BoxMin.Y <= lastpoint.BoxMax.Y)
                    {
                        entity.Translate(0, lastpoint.BoxMax.Y - entity.BoxMin.Y, 0);
                    }
                    var s = footbase.Vertices.Where(ro => ro.Y >= entity.BoxMin.Y && ro.Y <= entity.BoxMax.Y).ToList();
                    // In this branch, ArchWidthExtern.X is a lower bound, and a centre within 2
                    // units of the high-X base edge moves to ArchWidthMiddle.X.
                    if (sc.X < currentScan.RightFoot.ArchWidthExtern.X)
                    {
                        entity.Translate(currentScan.RightFoot.ArchWidthExtern.X - sc.X, 0, 0);
                    }
                    else if (sc.X > s.Max(ro => ro.X) - 2)
                    {
                        entity.Translate(currentScan.RightFoot.ArchWidthMiddle.X - sc.X, 0, 0);

                    }
                }
            }
        }
        /// <summary>
        /// Same Z bending as ArchDeformation, but against the outer-arch curve and with the foot
        /// branches swapped. For the right foot, vertices left of the curve are lowered as delta
        /// rises; for the left foot, those to its right. If the curve is missing, the mesh is
        /// returned unchanged.
        /// </summary>
        public static Entity ExternalArchDeformation(Model model, Mesh mesh, double delta, Foot foot, double lastValue)
        {
            var curve = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == externalArchCurveName).FirstOrDefault();
            if (curve == null) return mesh;
            else
            {
                if (foot == Foot.Right)
                {
                    foreach (var item in mesh.Vertices)
                    {

                        // Uses the first curve vertex within ±3 Y at or right of the vertex. Both
                        // branches amount to Z += (delta - lastValue) * (item.X - point.X) / 50.
                        var point = curve.Vertices.Where(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X >= item.X).FirstOrDefault();
                        if (point != null)
                        {
                            if (delta > lastValue) item.Z += (delta - lastValue) * (item.X - point.X) / 50;
                            else item.Z -= (lastValue - delta) * (item.X - point.X) / 50;
                        }
                    }

                }
                else
                {
                    foreach (var item in mesh.Vertices)
                    {

                        // Candidates lie at or left of the vertex. Both branches amount to Z -=
                        // (delta - lastValue) * (item.X - point.X) / 50.
                        var point = curve.Vertices.Where(ro => ro.Y >= item.Y - 3 && ro.Y <= item.Y + 3 && ro.X <= item.X).FirstOrDefault();
                        if (point != null)
                        {
                            if (delta > lastValue) item.Z -= (delta - lastValue) * (item.X - point.X) / 50;
                            else item.Z += (lastValue - delta) * (item.X - point.X) / 50;
                        }
                    }
                }
                mesh.Color = Color.FromArgb(220, Color.Gray);
                mesh.ColorMethod = colorMethodType.byEntity;

                return mesh;
            }
        }
        #endregion

        #region FreeScanFunctions
        /// <summary>
        /// Tag of the free-scan curve; its spheres use the "s-independent-" prefix.
        /// </summary>
        private static string IndependentCurveName = "Independent-Curve";
        /// <summary>
        /// Removes the free-scan curve and its spheres, but only when the curve exists. Spheres
        /// without a curve stay in the model, and nothing is regenerated in that case.
        /// </summary>
        public static void RemoveFreeSpheres(Model model)
        {
            try
            {
                var curve = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == IndependentCurveName).FirstOrDefault();
                if (curve != null)
                {
                    model.Entities.Remove(curve);
                    var spheres = model.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("s-independent-")).ToList();
                    foreach (var item in spheres)
                    {
                        model.Entities.Remove(item);
                    }
                    model.Entities.Regen();
                    model.Invalidate();

                }

            }
            catch (Exception e)
            {
                e.ParseError("RemoveFreeSpheres", true);
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Selects the mirrored branch taken by the arch and outer-arch drawing, clamping and
        /// deformation methods.
        /// </summary>
        public enum Foot
        {
            Left,
            Right
        }

        #endregion
    }
}

/*
 * Rebuilds the draggable control spheres of one deformation zone (arch, heel or external arch) in
 * the scene of the selected foot, and fits the csInsoleManipulation slider to that zone's initial
 * and actual heights. The sphere positions are read back from the scene into a named CurveObject
 * in the foot's DeformationZones, so the next call seeds the spheres from the stored points
 * instead of from scan landmarks. ClearAllCurves runs first, so only one zone's spheres are in the
 * scene at a time. The rotation handlers turn the selected correction entity about the Z axis by
 * fixed degree steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Telerik.Windows.Controls;
using Vector3D = devDept.Geometry.Vector3D;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaktionslogik für ucIntegration.xaml
    /// </summary>
    public partial class ucIntegration : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Arrange deformation curves
        /// </summary>
        /// <param name="type"></param>
        private void ArrangeDeformationSpheres(string type)
        {
            // Any SelectedScene value other than "left" falls through to the right-foot branch,
            // which mirrors this one on sceneRight and RightFoot.
            if (SelectedScene == "left")
            {
                // Removes the arch, heel, external-arch and free spheres, so switching zone type
                // never leaves spheres of the previous zone behind.
                ClearAllCurves(sceneLeft);

                // An unknown type string matches no branch, so the scene is only cleared and the
                // slider is left unchanged.
                if (type == "arch")
                {
                    // reconfigure the slider to match with the arch height
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialArchHeight) + 15;
                    // The arch range is asymmetric around the initial height: for
                    // InitialArchHeight -20 the slider runs from 10 to 35. Math.Abs lets negative
                    // and positive stored heights give the same range.
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialArchHeight) - 10;
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualArchHeight);

                    // Only this branch creates the list when it is missing; the heel and
                    // external-arch branches query DeformationZones directly.
                    if (CurrentScan.LeftFoot.DeformationZones == null)
                        CurrentScan.LeftFoot.DeformationZones = new List<CurveObject>();

                    // Zones are found by name; if several share "deformation-zone", only the first
                    // is used and updated.
                    var deformationCurve =
                        CurrentScan.LeftFoot.DeformationZones.Where(ro => ro.Name == "deformation-zone").FirstOrDefault();

                    List<Mesh> spheres;
                    // With no stored zone, the three sphere seeds come from scan landmarks;
                    // otherwise the first three stored points are reused, so a stored zone needs
                    // at least three points.
                    if (deformationCurve == null)
                    {
                        // Seed order is front landmark, arch middle, then the Chopart landmark;
                        // the middle seed is the one not passed to ArrangeCurvePoints below.
                        spheres = CurveHelper.AddArchSpheres(
                            model: sceneLeft,
                            initialCurvePoints: new List<Point3D>()
                            {
                                CurrentScan.LeftFoot.MedForeFoot.ToPoint3D(0, -5, 0),
                                CurrentScan.LeftFoot.ArchWidthMiddle.ToPoint3D(0, 0, 0),
                                CurrentScan.LeftFoot.MedialChopart.ToPoint3D(0, -5, 0)
                            },
                            foot: CurveHelper.Foot.Left);
                    }
                    else
                    {
                        // Reusing the stored points restores the spheres where the user last left
                        // them.
                        spheres = CurveHelper.AddArchSpheres(
                            model: sceneLeft,
                            initialCurvePoints: new List<Point3D>()
                            {
                                deformationCurve.Points[0],
                                deformationCurve.Points[1],
                                deformationCurve.Points[2]
                            },
                            foot: CurveHelper.Foot.Left);
                    }

                    // An empty result skips both arranging and storing, so the zone keeps its old
                    // points or stays unset.
                    if (spheres.Count > 0)
                    {
                        // Only the two end spheres (indices 0 and 2) are passed to
                        // ArrangeCurvePoints; the middle sphere at index 1 stays where
                        // AddArchSpheres placed it.
                        CurveHelper.ArrangeCurvePoints(sceneLeft, CurrentScan, CurveHelper.Foot.Left, spheres[0]);
                        CurveHelper.ArrangeCurvePoints(sceneLeft, CurrentScan, CurveHelper.Foot.Left, spheres[2]);
                        
                        // The reference points are read from the scene after arranging, so the
                        // stored zone holds the adjusted positions rather than the seeds.
                        var referencePoints = CurveHelper.GetArchRefPoints(sceneLeft);
                        // A new zone is appended only when none exists, so repeated calls never
                        // add a second "deformation-zone" entry.
                        if (deformationCurve == null)
                        {
                            deformationCurve = new CurveObject("deformation-zone");
                            deformationCurve.Points.AddRange(referencePoints);
                            CurrentScan.LeftFoot.DeformationZones.Add(deformationCurve);
                        }
                        else
                        {
                            // Clear then AddRange updates the same CurveObject in place, so any
                            // other holder of this object sees the new points.
                            deformationCurve.Points.Clear();
                            deformationCurve.Points.AddRange(referencePoints);
                        }
                        
                    }
                }
                else if (type == "heel")
                {
                    // The heel range starts at the initial height and allows 30 units upward: for
                    // InitialHeelRingHeight 12 the slider runs from 12 to 42.
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialHeelRingHeight);
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialHeelRingHeight) + 30;
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualHeelRingHeight);

                    // First throws when no entity is tagged "warped-base", and the as cast yields
                    // null when that entity is not a Mesh.
                    var mesh =
                        sceneLeft.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base") as
                            Mesh;

                    // Same name-based lookup as the arch zone, under the "heel-zone" name.
                    var deformationCurve =
                        CurrentScan.LeftFoot.DeformationZones.Where(ro => ro.Name == "heel-zone").FirstOrDefault();

                    // An empty array tells InitialiseHeelSpheres there are no stored points;
                    // otherwise every stored heel point is passed, not just three.
                    CurveHelper.InitialiseHeelSpheres(sceneLeft, mesh, deformationCurve == null ? new Point3D[] { } : deformationCurve.Points.ToArray());

                    // As in the arch branch, the zone is appended once and afterwards refreshed in
                    // place from the sphere positions.
                    if (deformationCurve == null)
                    {
                        deformationCurve = new CurveObject("heel-zone");
                        deformationCurve.Points.AddRange(CurveHelper.GetHeelRefPoints(sceneLeft));
                        CurrentScan.LeftFoot.DeformationZones.Add(deformationCurve);
                    }
                    else
                    {
                        // The heel zone is refreshed without a sphere-count check, unlike the arch
                        // and external-arch branches.
                        deformationCurve.Points.Clear();
                        deformationCurve.Points.AddRange(CurveHelper.GetHeelRefPoints(sceneLeft));
                    }
                }
                else if (type == "extern")
                {
                    // Here Value is set before Minimum and Maximum; the range is the initial
                    // external arch height up to 15 units above it.
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualExternalArchHeight);
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialExternalArchHeight);
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialExternalArchHeight) + 15;

                    // The stored "external-arch-zone" points, when present, replace the computed
                    // seeds below.
                    var deformationCurve = CurrentScan.LeftFoot.DeformationZones.Where(ro => ro.Name == "external-arch-zone").FirstOrDefault();

                    List<Mesh> spheres;
                    if (deformationCurve == null)
                    {
                        // The seeds lie on the edge of the warped base at two heights: the
                        // ArchWidthExtern landmark and the lateral heel landmark.
                        var topY = CurrentScan.LeftFoot.ArchWidthExtern.Y;
                        var mesh = sceneLeft.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                        // For the left foot the edge is the largest X among mesh vertices whose Y
                        // lies within 2 units of topY. Max throws when no vertex falls in that
                        // band.
                        var a = mesh.Vertices.Where(ro => ro.Y >= (topY - 2) && ro.Y <= (topY + 2)).Max(ro => ro.X);
                        // Same band search at the lateral heel's Y, giving the heel end of the
                        // curve.
                        var b = mesh.Vertices.Where(ro => ro.Y >= (CurrentScan.LeftFoot.LatHeel.Y - 2) && ro.Y <= (CurrentScan.LeftFoot.LatHeel.Y + 2)).Max(ro => ro.X);

                        var point1 = new Point3D(a, topY, 0);
                        var point2 = new Point3D(b, CurrentScan.LeftFoot.LatHeel.Y, 0);
                        // The middle seed sits halfway between the two end heights and 30 units
                        // inward toward smaller X: with topY 80 and heel Y 20 it lands at Y 50 and
                        // X = a - 30.
                        var point3 = new Point3D((point1.X - 30), (point1.Y + point2.Y) / 2, 0);

                        // Seed order is top edge, inner middle, heel edge, so indices 0 and 2 are
                        // the curve ends.
                        spheres = CurveHelper.AddExternalArchSpheres(model: sceneLeft, initialCurvePoints: new List<Point3D>() { point1, point3, point2 }, foot: CurveHelper.Foot.Left);
                    }
                    else
                    {
                        // The stored zone must hold at least three points for this branch.
                        spheres = CurveHelper.AddExternalArchSpheres(model: sceneLeft, initialCurvePoints: new List<Point3D>() { deformationCurve.Points[0], deformationCurve.Points[1], deformationCurve.Points[2] }, foot: CurveHelper.Foot.Left);
                    }

                    // As with the arch, an empty sphere list leaves the stored zone untouched.
                    if (spheres.Count > 0)
                    {
                        // Only the two end spheres are adjusted; the middle control sphere is left
                        // where it was placed.
                        CurveHelper.ArrangeExternalArchCurvePoints(sceneLeft, CurrentScan, CurveHelper.Foot.Left, spheres[0]);
                        CurveHelper.ArrangeExternalArchCurvePoints(sceneLeft, CurrentScan, CurveHelper.Foot.Left, spheres[2]);

                        // The zone is built or refreshed from the scene after both ends are
                        // arranged.
                        var referencePoints = CurveHelper.GetExternalArchRefPoints(sceneLeft);
                        if (deformationCurve == null)
                        {
                            deformationCurve = new CurveObject("external-arch-zone");
                            deformationCurve.Points.AddRange(referencePoints);
                            CurrentScan.LeftFoot.DeformationZones.Add(deformationCurve);
                        }
                        else
                        {
                            deformationCurve.Points.Clear();
                            deformationCurve.Points.AddRange(referencePoints);
                        }
                    }
                }
            }
            else
            {
                // The right-foot branch repeats the left-foot logic on sceneRight and the
                // RightFoot data.
                ClearAllCurves(sceneRight);

                // Same arch slider range as the left foot: from 10 below to 15 above the absolute
                // initial height.
                if (type == "arch")
                {
                    // reconfigure the slider to match with the arch height
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialArchHeight) + 15;
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialArchHeight) - 10;
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualArchHeight);

                    if (CurrentScan.RightFoot.DeformationZones == null)
                        CurrentScan.RightFoot.DeformationZones = new List<CurveObject>();

                    var deformationCurve =
                        CurrentScan.RightFoot.DeformationZones.Where(ro => ro.Name == "deformation-zone").FirstOrDefault();

                    List<Mesh> spheres;
                    // Landmark seeds when no zone is stored, stored points otherwise, exactly as
                    // for the left foot.
                    if(deformationCurve == null)
                    {
                        spheres = CurveHelper.AddArchSpheres(
                           model: sceneRight,
                           initialCurvePoints: new List<Point3D>()
                           {
                                    CurrentScan.RightFoot.MedForeFoot.ToPoint3D(0, -5, 0),
                                    CurrentScan.RightFoot.ArchWidthMiddle.ToPoint3D(0, 0, 0),
                                    CurrentScan.RightFoot.MedialChopart.ToPoint3D(0, -5, 0)
                           },
                           foot: CurveHelper.Foot.Right);
                    }
                    else
                    {
                        spheres = CurveHelper.AddArchSpheres(
                          model: sceneRight,
                          initialCurvePoints: new List<Point3D>()
                          {
                                   deformationCurve.Points[0],
                                   deformationCurve.Points[1],
                                   deformationCurve.Points[2]
                          },
                          foot: CurveHelper.Foot.Right);
                    }

                    // For the right foot only the sphere arranging depends on the count check.
                    if (spheres.Count > 0)
                    {
                        CurveHelper.ArrangeCurvePoints(sceneRight, CurrentScan, CurveHelper.Foot.Right, spheres[0]);
                        CurveHelper.ArrangeCurvePoints(sceneRight, CurrentScan, CurveHelper.Foot.Right, spheres[2]);
                    }
                    
                    // Here the reference points are read and stored even when no spheres were
                    // added, unlike in the left-foot branch.
                    var referencePoints = CurveHelper.GetArchRefPoints(sceneRight);

                    if (deformationCurve == null)
                    {
                        deformationCurve = new CurveObject("deformation-zone");
                        deformationCurve.Points.AddRange(referencePoints);
                        CurrentScan.RightFoot.DeformationZones.Add(deformationCurve);
                    }
                    else
                    {
                        deformationCurve.Points.Clear();
                        deformationCurve.Points.AddRange(referencePoints);
                    }
                }
                else if (type == "heel")
                {
                    // Heel range again spans the initial height up to 30 units above it.
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialHeelRingHeight);
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialHeelRingHeight) + 30;
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualHeelRingHeight);

                    // First throws if sceneRight has no "warped-base" entity.
                    var mesh =
                        sceneRight.Entities.First(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base") as
                            Mesh;

                    var deformationCurve =
                        CurrentScan.RightFoot.DeformationZones.Where(ro => ro.Name == "heel-zone").FirstOrDefault();

                    // An empty array stands for no stored heel points.
                    CurveHelper.InitialiseHeelSpheres(sceneRight, mesh, deformationCurve == null ? new Point3D[] { } : deformationCurve.Points.ToArray());

                    if (deformationCurve == null)
                    {
                        deformationCurve = new CurveObject("heel-zone");
                        deformationCurve.Points.AddRange(CurveHelper.GetHeelRefPoints(sceneRight));
                        CurrentScan.RightFoot.DeformationZones.Add(deformationCurve);
                    }
                    else
                    {
                        deformationCurve.Points.Clear();
                        deformationCurve.Points.AddRange(CurveHelper.GetHeelRefPoints(sceneRight));
                    }
                }
                else if (type == "extern")
                {
                    // Value is set before the range, as in the left external-arch branch.
                    csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualExternalArchHeight);
                    csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialExternalArchHeight);
                    csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialExternalArchHeight) + 15;

                    // Name lookup for the right foot's external arch zone.
                    var deformationCurve = CurrentScan.RightFoot.DeformationZones.Where(ro => ro.Name == "external-arch-zone").FirstOrDefault();

                    List<Mesh> spheres;
                    if (deformationCurve == null)
                    {
                        // The right foot is mirrored in X, so the seeds use the other edge of the
                        // base.
                        var topY = CurrentScan.RightFoot.ArchWidthExtern.Y;
                        var mesh = sceneRight.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                        // Min instead of Max picks the smallest X in the ±2 band around topY; the
                        // call throws when no vertex lies in that band.
                        var a = mesh.Vertices.Where(ro => ro.Y >= (topY - 2) && ro.Y <= (topY + 2)).Min(ro => ro.X);
                        var b = mesh.Vertices.Where(ro => ro.Y >= (CurrentScan.RightFoot.LatHeel.Y - 2) && ro.Y <= (CurrentScan.RightFoot.LatHeel.Y + 2)).Min(ro => ro.X);

                        var point1 = new Point3D(a, topY, 0);
                        var point2 = new Point3D(b, CurrentScan.RightFoot.LatHeel.Y, 0);
                        // The middle seed moves 30 units toward larger X, the mirror of the left
                        // foot's -30.
                        var point3 = new Point3D((point1.X + 30), (point1.Y + point2.Y) / 2, 0);

                        spheres = CurveHelper.AddExternalArchSpheres(model: sceneRight, initialCurvePoints: new List<Point3D>() { point1, point3, point2 }, foot: CurveHelper.Foot.Right);
                    }
                    else
                    {
                        spheres = CurveHelper.AddExternalArchSpheres(model: sceneRight, initialCurvePoints: new List<Point3D>() { deformationCurve.Points[0], deformationCurve.Points[1], deformationCurve.Points[2] }, foot: CurveHelper.Foot.Right);
                    }

                    // Sphere arranging and zone storing are both skipped for an empty list.
                    if (spheres.Count > 0)
                    {
                        CurveHelper.ArrangeExternalArchCurvePoints(sceneRight, CurrentScan, CurveHelper.Foot.Right, spheres[0]);
                        CurveHelper.ArrangeExternalArchCurvePoints(sceneRight, CurrentScan, CurveHelper.Foot.Right, spheres[2]);

                        // Creates the zone once, or refreshes the existing one in place, from the
                        // arranged spheres.
                        var referencePoints = CurveHelper.GetExternalArchRefPoints(sceneRight);
                        if (deformationCurve == null)
                        {
                            deformationCurve = new CurveObject("external-arch-zone");
                            deformationCurve.Points.AddRange(referencePoints);
                            CurrentScan.RightFoot.DeformationZones.Add(deformationCurve);
                        }
                        else
                        {
                            deformationCurve.Points.Clear();
                            deformationCurve.Points.AddRange(referencePoints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initialise the deformation sliders.
        /// </summary>
        private void InitialiseWrappedFormSliders()
        {
            // Each of the three blocks overwrites the slider's range and value, so after the call
            // the slider holds the external-arch range and value; the arch and heel settings do
            // not survive.
            if (SelectedScene == "left")
            {
                // reconfigure the slider to match with the arch height
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialArchHeight) + 15;
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialArchHeight) - 10;
                csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualArchHeight);
            }
            else
            {
                // reconfigure the slider to match with the arch height
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialArchHeight) + 15;
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialArchHeight) - 10;
                csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualArchHeight);
            }

            // Heel settings for the selected foot, replaced in turn by the external-arch block
            // below.
            if (SelectedScene == "left")
            {
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialHeelRingHeight);
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialHeelRingHeight) + 30;
                csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualHeelRingHeight);
            }
            else
            {
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialHeelRingHeight);
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialHeelRingHeight) + 30;
                csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualHeelRingHeight);
            }

            // This block runs last, so its values decide the slider's final state.
            if (SelectedScene == "left")
            {
                csInsoleManipulation.Value = Math.Abs(CurrentScan.LeftFoot.ActualExternalArchHeight);
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.LeftFoot.InitialExternalArchHeight);
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.LeftFoot.InitialExternalArchHeight) + 15;
            }
            else
            {
                csInsoleManipulation.Value = Math.Abs(CurrentScan.RightFoot.ActualExternalArchHeight);
                csInsoleManipulation.Minimum = Math.Abs(CurrentScan.RightFoot.InitialExternalArchHeight);
                csInsoleManipulation.Maximum = Math.Abs(CurrentScan.RightFoot.InitialExternalArchHeight) + 15;
            }
        }

        /// <summary>
        /// Remove all entities belong to curve from scene
        /// </summary>
        /// <param name="model"></param>
        private void ClearAllCurves(Model model)
        {
            // Each sphere set is removed from the given model only; the other foot's scene is
            // untouched.
            CurveHelper.RemoveArchSpheres(model);
            CurveHelper.RemoveHeelSpheres(model);
            CurveHelper.RemoveExternalArchSpheres(model);
            CurveHelper.RemoveFreeSpheres(model);
        }

        #region Right Slider

        /// <summary>
        /// Event trigger to rotate the selected correction object
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldRotation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // The point filled by GetArea serves as the rotation pivot; a null selection
                // throws here and is swallowed by the catch.
                Point3D cp = null;
                SelectedCorrection.EntityObject.GetArea(out cp);

                // The angle does not depend on how far the slider moved: each ValueChanged event
                // turns by a fixed 0.3 degrees, and the direction comes from comparing with the
                // previous value.
                double angle = 0;
                // Moving the slider down gives +0.3, moving it up gives -0.3; for non-base
                // corrections the sign is flipped again below.
                if (sldRotation.Value < lastRotationValue)
                    angle = 0.3;
                else angle = -0.3;

                ActiveScene.ActionMode = actionType.SelectVisibleByPick;
                // The "base" correction turns about a pivot on Y = 0 at the pivot's X; every other
                // correction turns about the pivot itself, with the opposite sign.
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(angle), Vector3D.AxisZ, new Point3D(cp.X, 0, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-angle), Vector3D.AxisZ, cp);

                // Mode is reset to None after the transform, then Regen rebuilds the entity
                // graphics and Invalidate redraws the view.
                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
                ActiveScene.Invalidate();

                // Stored after the rotation so the next event compares against this value.
                lastRotationValue = sldRotation.Value;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Smooth out the slider and bring it to default position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldRotation_DragCompleted(object sender, RadDragCompletedEventArgs e)
        {
            // Detaching the handler keeps the reset to 0 from counting as a slider move and
            // rotating the object again.
            sldRotation.ValueChanged -= sldRotation_ValueChanged;
            // Resetting to 0 centres the slider after each drag, so the slider works as a spring
            // control rather than an absolute angle.
            sldRotation.Value = 0;
            // The handler is reattached so the next drag rotates again.
            sldRotation.ValueChanged += sldRotation_ValueChanged;
        }

        /// <summary>
        /// Event trigger to rotate the selected correction object normally
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRotateLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point3D cp = null;
                // Pivot taken from GetArea as in the slider handler; any exception, including a
                // missing selection, is swallowed.
                SelectedCorrection.EntityObject.GetArea(out cp);

                ActiveScene.ActionMode = actionType.SelectVisibleByPick;
                // One-degree step; unlike the other handlers, the base pivot here keeps the
                // point's Y instead of 0.
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(1), Vector3D.AxisZ, new Point3D(cp.X, cp.Y, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-1), Vector3D.AxisZ, cp);

                // These button handlers call Regen but not Invalidate after the rotation.
                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Event trigger to rotate the selected correction object normally
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRotateRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point3D cp = null;
                SelectedCorrection.EntityObject.GetArea(out cp);

                ActiveScene.ActionMode = actionType.SelectVisibleByPick;
                // Mirror of the left button: -1 degree for the base about (X, 0, 0), +1 degree
                // about the pivot otherwise.
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-1), Vector3D.AxisZ, new Point3D(cp.X, 0, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(1), Vector3D.AxisZ, cp);

                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Event trigger to rotate the selected correction object little.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRotateLeftLittle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point3D cp = null;
                SelectedCorrection.EntityObject.GetArea(out cp);

                ActiveScene.ActionMode = actionType.SelectVisibleByPick;
                // Same pivots as the slider: 0.3 degrees for the base about (X, 0, 0), -0.3
                // degrees about the pivot for other corrections.
                if (SelectedCorrection.Code == "base")
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(0.3), Vector3D.AxisZ, new Point3D(cp.X, 0, 0));
                else
                    SelectedCorrection.EntityObject.Rotate(Utility.DegToRad(-0.3), Vector3D.AxisZ, cp);

                ActiveScene.ActionMode = actionType.None;
                ActiveScene.Entities.Regen();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
    }
}

/*
 * Loads a scanned foot mesh from an OBJ file into a 3D viewport and takes the user through
 * cropping it, marking landmarks, aligning it and saving it per foot. Mouse handlers on the
 * viewport share drag state (`boxStartingPoint`, `moveFrom`, `activeEntity`) and branch on
 * `CurrentMode`. Entities are found by string tags in `EntityData`: "cropping-box" for the crop
 * volume and "t-position-N" for the three landmark spheres. The expected order is `Init`, a box
 * drag, `CropSelectedZone`, landmark clicks in Orientation mode, `AxeValidation`, `SaveAndReset`
 * once per foot, then `SaveAcquisition`. `PropertyChanged` is raised after each stage so the
 * caller can re-read `CanCrop`, `CanOrientate`, `CanSave` and `Foot`.
 */
using PrideVik.LIB.Classes;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using P7DataCenter;
using PodosatControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Input;

namespace SelsaLia.Helpers
{
    // The SelsaLia.Model namespace (PatientScan) would hide the 3D library's Model here, and PrideVik's Tools
    // would be met beside the program's.
    using Model = devDept.Eyeshot.Model;
    using Tools = PodosatControls.Tools;

    /// <summary>
    /// Holds the viewport, the loaded scan mesh and the interaction mode, and turns mouse input on
    /// the viewport into edits of that scan.
    /// </summary>
    public class FrameHelper
    {
        /// <summary>
        /// Created on the first `SaveAndReset` and reused for the second foot; until then it is
        /// null, so `SaveAcquisition` fails into its catch and returns false.
        /// </summary>
        public WorkshopAcquisitions CurrentAcquisition { get; set; }
        /// <summary>
        /// Only `Foot` is handled differently, in `Init`: it is turned over and its top lifted to z
        /// = 50, while the other types rest their lowest point on z = 0.
        /// </summary>
        public enum ScanType
        {
            Foambox,
            Feetprint,
            Foot
        }
        /// <summary>
        /// True only when exactly three landmark spheres exist, which is the most
        /// `CheckAndAddPositions` ever creates.
        /// </summary>
        public bool CanOrientate
        {
            get
            {
                if (CurrentModel != null)
                    return CurrentModel.Entities.Count(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-position-")) == 3;
                else
                    return false;
            }
        }
        /// <summary>
        /// Matches only the exact tag "cropping-box", which `CreateBox` gives the crop volume.
        /// </summary>
        public bool CanCrop
        {
            get
            {
                if (CurrentModel != null)
                    return CurrentModel.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "cropping-box");
                else
                    return false;
            }

        }
        /// <summary>
        /// Both flags are set by `SaveAndReset` from `Foot`, and cleared by `ResetAll` or by `Init`
        /// when `reset` is true.
        /// </summary>
        public bool LeftFootSaved { get; set; }
        public bool RightFootSaved { get; set; }
        /// <summary>
        /// Set true by `AxeValidation` and back to false once `SaveAndReset` has written the files.
        /// </summary>
        public bool CanSave { get; set; }


        /// <summary>
        /// The side comes from comparing the first two landmarks on X. For example, sphere 1 with
        /// BoxMin.X = -30 and sphere 2 with 40 gives "left". `SaveAndReset` uses the result as the
        /// file name, so "not-defined" yields "not-defined.obj".
        /// </summary>
        public string Foot
        {
            get
            {
                var e1 = GetEntityByData("t-position-1");
                var e2 = GetEntityByData("t-position-2");
                if (e1 != null && e2 != null)
                {
                    if (e1.BoxMin.X < e2.BoxMin.X)
                    {
                        return "left";
                    }
                    else
                    {
                        return "right";
                    }
                }
                else
                {
                    return "not-defined";
                }
            }
        }

        public enum Step
        {
            Boxing,
            Orientation,
            Validation
        }
        /// <summary>
        /// `Model_MouseMove` draws the crop box only in Box mode, and drags a picked sphere only in
        /// None or Orientation mode. `Model_PreviewMouseUp` adds landmarks only in Orientation
        /// mode.
        /// </summary>
        public enum Mode
        {
            None,
            Orientation,
            Box,
            Move
        }
        public Step CurrentStep { get; set; }
        public Mode CurrentMode { get; set; }

        /// <summary>
        /// The constructor subscribes the three mouse handlers to this model and `ResetAll`
        /// detaches them.
        /// </summary>
        public Model CurrentModel { get; set; }
        /// <summary>
        /// Set by `Init` to the first entity after loading. Landmark height snapping, alignment,
        /// cutting and export all act on it, so it must be loaded before any of them run.
        /// </summary>
        private Mesh MainEntity { get; set; }
        public string MainEntityPath { get; set; }

        /// <summary>
        /// Folder that receives left/right .obj and .jpg files and ScanObject.cprn.
        /// </summary>
        public string TargetRoot { get; set; }


        public ScanType CurrentScanType { get; set; }

        /// <summary>
        /// Only wires the viewport and starts in Box mode; no mesh is loaded until `Init` runs, and
        /// `Init` itself sets the mode back to None.
        /// </summary>
        public FrameHelper(Model model, string mainEntityPath, string targetRoot, ScanType scanType)
        {
            CurrentModel = model;
            MainEntityPath = mainEntityPath;
            CurrentMode = Mode.Box;
            CurrentModel.MouseMove += Model_MouseMove;
            CurrentModel.PreviewMouseDown += Model_PreviewMouseDown;
            CurrentModel.PreviewMouseUp += Model_PreviewMouseUp;
            TargetRoot = targetRoot;
            CurrentScanType = scanType;
        }

        /// <summary>
        /// Set on every mouse-down, whether or not an entity is hit, so a drag over empty space can
        /// start a crop box.
        /// </summary>
        Point3D boxStartingPoint;
        Point3D boxEndPoint;

        /// <summary>
        /// Non-null only while a sphere is being dragged: set when one is picked, moved forward on
        /// each drag step and cleared on mouse-up.
        /// </summary>
        Point3D moveFrom;



        Entity activeEntity;


        /// <summary>
        /// Projects the cursor onto the XY plane to record the box start before hit-testing. It
        /// then keeps the hit entity as `activeEntity` only if its tag starts with "t-sphere-" or
        /// "t-position-".
        /// </summary>
        void Model_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var entityIndex = 0;
                var mousePosition = (sender as Model).GetMousePosition(e).ConvertPoint();
                (sender as Model).ScreenToPlane(mousePosition, Plane.XY, out boxStartingPoint);
                entityIndex = (sender as Model).GetEntityUnderMouseCursor(mousePosition, true);
                // Nothing under the cursor: `activeEntity` and `moveFrom` keep the values the last
                // mouse-up cleared.
                if (entityIndex < 0) { return; }
                activeEntity = CurrentModel.Entities[entityIndex];
                if (activeEntity.EntityData != null)
                {
                    if (activeEntity.EntityData.ToString().StartsWith("t-sphere-") || activeEntity.EntityData.ToString().StartsWith("t-position-"))
                    {
                        // Selection highlights the grabbed sphere; the second projection starts
                        // the incremental drag from the same point.
                        activeEntity.Selected = true;
                        (sender as Model).ScreenToPlane(mousePosition, Plane.XY, out moveFrom);
                    }
                    else
                    {
                        activeEntity = null;
                    }
                }
                else
                {
                    activeEntity = null;
                }
                // Regenerates so the selection highlight is drawn.
                CurrentModel.Entities.Regen();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Box mode with the left button held rebuilds the crop box from the press point to the
        /// cursor. Otherwise, while `moveFrom` is set, the picked sphere moves by the XY step
        /// between cursor positions.
        /// </summary>
        void Model_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && CurrentMode == Mode.Box)
            {
                var mousePosition = CurrentModel.GetMousePosition(e).ConvertPoint();
                CurrentModel.ScreenToPlane(mousePosition, Plane.XY, out boxEndPoint);
                CreateBox(boxStartingPoint, boxEndPoint);
                CurrentModel.Invalidate();
            }
            else if (moveFrom != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point3D moveTo = null;
                    CurrentModel.ScreenToPlane(CurrentModel.GetMousePosition(e).ConvertPoint(), Plane.XY, out moveTo);
                    // The drag is incremental. From `moveFrom` (10,5) to a cursor at (13,9), the
                    // sphere moves (3,4,0) and `moveFrom` becomes (13,9).
                    var diff = Vector3D.Subtract(moveTo, moveFrom);
                    switch (CurrentMode)
                    {
                        case Mode.None:
                        case Mode.Orientation:
                            {
                                // A drag that started on a non-landmark entity has no active
                                // entity and moves nothing.
                                if (activeEntity == null) { return; }
                                if (activeEntity.EntityData != null && activeEntity.EntityData.ToString().StartsWith("t-position-"))
                                {
                                    // Labels are anchored to a point, not attached to the sphere,
                                    // so the label is removed and recreated at the sphere's top
                                    // corner.
                                    var label = GetLabelByData(activeEntity.EntityData.ToString() + "-label");
                                    CurrentModel.ActiveViewport.Labels.Remove(label);
                                    // The last character of the tag is the index, so
                                    // "t-position-2" gives 2 and the label text "M5".
                                    var data = int.Parse(activeEntity.EntityData.ToString().Substring(activeEntity.EntityData.ToString().Length - 1));
                                    AddSphereLabel(data, activeEntity.BoxMax);
                                }
                                // Only X and Y change here; the height is snapped to the mesh on
                                // mouse-up.
                                activeEntity.Translate(diff.X, diff.Y, 0);
                                CurrentModel.Entities.Regen();
                            }
                            break;
                    }

                    moveFrom = moveTo;
                    CurrentModel.Invalidate();
                }


            }
        }
        /// <summary>
        /// Ends a box drag or a sphere drag. In Orientation mode it also adds a landmark at the
        /// release point.
        /// </summary>
        void Model_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentMode == Mode.Box)
            {
                // A crop box now exists, so the listener is told that `CanCrop` has changed.
                if (CurrentModel.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("cropping-")))
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this);
                }
            }
            // While the viewport is in any camera action mode, a release does not place or snap
            // landmarks.
            if (CurrentModel.ActionMode != actionType.None) { return; }
            Point3D moveTo = null;
            CurrentModel.ScreenToPlane(CurrentModel.GetMousePosition(e).ConvertPoint(), Plane.XY, out moveTo);
            if (activeEntity != null && activeEntity.EntityData != null && activeEntity.EntityData.ToString().StartsWith("t-position-"))
            {
                // A dropped landmark sphere is dropped onto the mesh surface under the release
                // point.
                SetZPositionOfPosition(moveTo);
            }
            activeEntity = null;
            moveFrom = null;
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();


            if (CurrentMode == Mode.Orientation)
            {
                // Every release in Orientation mode, including one that ends a sphere drag, adds a
                // sphere at the release point while fewer than three exist.
                CheckAndAddPositions(moveTo);
            }
            if (PropertyChanged != null)
                PropertyChanged(this);
            // Clears the highlight set on mouse-down.
            CurrentModel.Entities.ForEach(ro => { ro.Selected = false; });
        }

        /// <summary>
        /// Uses the first mesh vertex in list order that lies within ±2 units in X and Y of the
        /// point, with Z in [-1000, 0]. It is not the nearest or the highest. With no match it
        /// falls back to `refPoint.Z`, which is the XY-plane projection.
        /// </summary>
        private void SetZPositionOfPosition(Point3D refPoint)
        {
            var minBox = new Point3D(refPoint.X - 2, refPoint.Y - 2, -1000);
            var maxBox = new Point3D(refPoint.X + 2, refPoint.Y + 2, 0);
            var idx = MainEntity.Vertices.FirstOrDefault(ro => ro.IsInside(minBox, maxBox));
            double z = refPoint.Z;
            if (idx != null)
            {
                z = idx.Z;
            }
            // Puts the sphere's bottom at z. A vertex at z = -12 and a sphere bottom at -20 gives
            // a lift of 8.
            activeEntity.Translate(0, 0, -activeEntity.BoxMin.Z + z);
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
        }

        /// <summary>
        /// The new index is the current count plus one, so spheres are numbered 1, 2, 3 in click
        /// order and none is added at three.
        /// </summary>
        private void CheckAndAddPositions(Point3D refPoint)
        {
            var allPositions = CurrentModel.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("t-position-"));
            var currentMaxIndex = allPositions.Count();
            if (allPositions.Count() < 3)
            {
                currentMaxIndex++;
                var sphere = CreatePositionSphere(refPoint, currentMaxIndex);
                CurrentModel.Entities.Add(sphere);
            }
        }

        /// <summary>
        /// Rebuilds the crop volume on every mouse move. The old "cropping-" entities are removed
        /// first so only one box follows the drag.
        /// </summary>
        private void CreateBox(Point3D from, Point3D to)
        {
            if (from == null || to == null) { return; }
            // The first entity is the loaded scan, and its Z extent sets the box height.
            var refEnt = CurrentModel.Entities.First();
            CurrentModel.Entities.RemoveAll(SquareCleanerPredicate);
            var p1 = new Point3D(from.X, from.Y, refEnt.BoxMax.Z);
            var p2 = new Point3D(from.X, to.Y, refEnt.BoxMax.Z);
            var p3 = new Point3D(to.X, to.Y, refEnt.BoxMax.Z);
            var p4 = new Point3D(to.X, from.Y, refEnt.BoxMax.Z);
            var dx = Math.Abs(from.X - to.X);
            var dy = Math.Abs(from.Y - to.Y);
            var dz = refEnt.BoxMax.Z - refEnt.BoxMin.Z;
            // A drag under 10 units on either side leaves no box, since the previous one was
            // already removed.
            if (dx > 10 && dy > 10)
            {
                // `Mesh.CreateBox` starts at the origin, so the translation below moves its min
                // corner to the smaller of each dragged coordinate.
                var box = Mesh.CreateBox(dx, dy, dz);
                CurrentModel.Entities.Add(box);
                box.Color = Color.FromArgb(50, Color.Yellow);
                box.ColorMethod = colorMethodType.byEntity;
                box.EntityData = "cropping-box";
                box.Translate(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y), 0);
                CurrentModel.Entities.Add(box);
            }
        }

        /// <summary>
        /// Trims the scan with four vertical planes through the faces of the crop box. Each `Flip`
        /// sets the facing of its plane, which decides the side `CutBy` trims. Precondition: a
        /// "cropping-box" entity must exist, since `First` is used to find it.
        /// </summary>
        private void CropFile()
        {
            var meshEntity = CurrentModel.Entities.First() as Mesh;
            var boxEntity = CurrentModel.Entities.First(ro => { return ro.EntityData != null && ro.EntityData.ToString() == "cropping-box"; }) as Mesh;
            var b = Plane.XY;
            // Turning the XY plane 90° about Y gives a plane of constant X, moved here to the
            // box's minimum X.
            b.Rotate(Utility.DegToRad(90), Plane.XY.AxisY);
            b.Translate(boxEntity.BoxMin.X, 0, 0);
            b.Flip();
            meshEntity.CutBy(b);
            CurrentModel.Entities.Regen();

            // Shifted by the box width to its maximum X and flipped to face the opposite way.
            b.Translate(boxEntity.BoxSize.X, 0, 0);
            b.Flip();
            meshEntity.CutBy(b);
            CurrentModel.Entities.Regen();

            b = Plane.XY;
            // Turning about X instead gives a plane of constant Y, used for the front and back
            // faces.
            b.Rotate(Utility.DegToRad(90), Plane.XY.AxisX);
            b.Translate(0, boxEntity.BoxMin.Y, 0);
            meshEntity.CutBy(b);
            CurrentModel.Entities.Regen();

            b.Translate(0, boxEntity.BoxSize.Y, 0);
            b.Flip();
            meshEntity.CutBy(b);
            // The crop box is no longer needed once the mesh is cut.
            CurrentModel.Entities.RemoveAll(SquareCleanerPredicate);
            CurrentModel.Entities.Regen();
            // Puts the cropped mesh's min X/Y corner at the origin and its top at z = 0.
            meshEntity.Translate(-meshEntity.BoxMin.X, -meshEntity.BoxMin.Y, -meshEntity.BoxMax.Z);
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
            // From here, mouse releases place landmarks.
            CurrentMode = Mode.Orientation;
            if (PropertyChanged != null)
                PropertyChanged(this);

        }


        /// <summary>
        /// Negates every vertex Z, which mirrors the mesh through the XY plane rather than rotating
        /// it. `Regen` rebuilds it after the direct vertex edit, and its top is then placed at z =
        /// 50 as `Init` does for feet.
        /// </summary>
        internal void ReverseEntity()
        {
            foreach (var v in MainEntity.Vertices)
            {
                v.Z = -v.Z;
            }
            MainEntity.Regen(0.1);
            MainEntity.Translate(0, 0, -MainEntity.BoxMax.Z + 50);
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
        }


        /// <summary>
        /// Matches any tag beginning "cropping-", so `RemoveAll` clears every crop entity at once.
        /// </summary>
        private bool SquareCleanerPredicate(Entity entity)
        {
            return entity.EntityData != null && entity.EntityData.ToString().StartsWith("cropping-");
        }

        /// <summary>
        /// Makes a radius-4 sphere tagged "t-position-N". Its height comes from the first mesh
        /// vertex within ±2 units in X and Y and with Z in [-150, 50]. Unlike
        /// `SetZPositionOfPosition`, the sphere's centre, not its bottom, goes to that height.
        /// </summary>
        private Mesh CreatePositionSphere(Point3D refPoint, int index)
        {
            var sphere = Mesh.CreateSphere(4, 40, 40, Mesh.natureType.RichSmooth);
            sphere.EntityData = "t-position-" + index.ToString();
            var minBox = new Point3D(refPoint.X - 2, refPoint.Y - 2, -150);
            var maxBox = new Point3D(refPoint.X + 2, refPoint.Y + 2, 50);
            var idx = MainEntity.Vertices.FirstOrDefault(ro => ro.IsInside(minBox, maxBox));
            double z = refPoint.Z;
            if (idx != null)
            {
                z = idx.Z;
            }
            sphere.Translate(refPoint.X, refPoint.Y, z);
            // The colour and `GroupIndex` follow the index: 1 is blue, 2 is green and any other is
            // violet.
            if (index == 1)
            {
                sphere.Color = Color.DodgerBlue;
            }
            else if (index == 2)
            {
                sphere.Color = Color.Green;
            }
            else
            {
                sphere.Color = Color.Violet;
            }
            sphere.ColorMethod = colorMethodType.byEntity;
            sphere.GroupIndex = index;
            AddSphereLabel(index, sphere.BoxMax);
            return sphere;
        }

        /// <summary>
        /// Any index other than 2 or 3 gets "M1". The label tag "t-position-N-label" lets
        /// `GetLabelByData` find it again for removal.
        /// </summary>
        private void AddSphereLabel(int index, Point3D point)
        {
            string text = "M1";
            if (index == 2)
            {
                text = "M5";
            }
            else if (index == 3)
            {
                text = "Talon";
            }
            LeaderAndText l = new LeaderAndText(point, text, new Font("Poppins", 9f, FontStyle.Regular), Color.White, new Vector2D(0, 20.0));
            l.LabelData = "t-position-" + index.ToString() + "-label";
            l.Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            l.FillColor = Color.Black;
            CurrentModel.ActiveViewport.Labels.Add(l);
        }


        /// <summary>
        /// Call only when `CanCrop` is true. The mode is set to Orientation here as well as inside
        /// `CropFile`.
        /// </summary>
        public void CropSelectedZone()
        {
            CropFile();
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
            CurrentModel.ZoomFit();
            CurrentMode = Mode.Orientation;
        }

        /// <summary>
        /// Needs all three landmarks, since each is dereferenced. It tilts the mesh about Y to
        /// level landmarks 1 and 2, then about X to level landmark 1 with the heel, then turns it
        /// about the vertical so the heel-to-forefoot line runs along X.
        /// </summary>
        public void AxeValidation()
        {
            var m1 = GetEntityByData("t-position-1") as Mesh;
            var m5 = GetEntityByData("t-position-2") as Mesh;
            var heel = GetEntityByData("t-position-3") as Mesh;
            var m1Label = GetLabelByData("t-position-1-label");
            var m5Label = GetLabelByData("t-position-2-label");
            var heelLabel = GetLabelByData("t-position-3-label");
            // For each landmark, takes the lowest mesh vertex strictly inside the sphere's XY
            // footprint. `First` needs at least one such vertex.
            var p1 = MainEntity.Vertices.Where(ro => ro.X < m1.BoxMax.X && ro.X > m1.BoxMin.X && ro.Y < m1.BoxMax.Y && ro.Y > m1.BoxMin.Y).OrderBy(ro => ro.Z).First();
            var p2 = MainEntity.Vertices.Where(ro => ro.X < m5.BoxMax.X && ro.X > m5.BoxMin.X && ro.Y < m5.BoxMax.Y && ro.Y > m5.BoxMin.Y).OrderBy(ro => ro.Z).First();
            var p3 = MainEntity.Vertices.Where(ro => ro.X < heel.BoxMax.X && ro.X > heel.BoxMin.X && ro.Y < heel.BoxMax.Y && ro.Y > heel.BoxMin.Y).OrderBy(ro => ro.Z).First();

            var ps = new Vector3D(p1, p2);
            // The vector always runs towards +X (M1 to M5 on a left foot, M5 to M1 on a right
            // one), so the pitch it yields is the turn about Y that levels the two landmarks.
            if (p1.X > p2.X)
            {
                ps = new Vector3D(p2, p1);
            }
            // `XYZToDegrees` gives the elevation. A vector (100, 0, 10) gives atan2(10, 100) ≈
            // 5.71°, and the mesh turns about Y through `p1` by that angle.
            var angle = Utility.DegToRad(XYZToDegrees(ps));
            MainEntity.Rotate(angle, Plane.XY.AxisY, p1);
            // The spheres do not rotate with the mesh, so they are re-seated on the surface before
            // their new bottoms are read.
            ResetPositionPoints(m1, m5, heel);


            p1 = m1.Vertices.FirstOrDefault(ro => ro.Z == m1.BoxMin.Z);
            p2 = m5.Vertices.FirstOrDefault(ro => ro.Z == m5.BoxMin.Z);
            p3 = heel.Vertices.FirstOrDefault(ro => ro.Z == heel.BoxMin.Z);
            var hp = new Vector3D(p1, p3);
            var angle2 = Utility.DegToRad(XYZToDegrees(hp));
            MainEntity.Rotate(angle2, Plane.XY.AxisX, p1);

            // Puts the mesh top back at z = 0 after the two tilts, then re-seats the spheres and
            // redraws the labels at their new tops.
            MainEntity.Translate(0, 0, -MainEntity.BoxMax.Z);
            ResetPositionPoints(m1, m5, heel);
            CurrentModel.ActiveViewport.Labels.Clear();
            AddSphereLabel(1, m1.BoxMax);
            AddSphereLabel(2, m5.BoxMax);
            AddSphereLabel(3, heel.BoxMax);
            // Takes roughly the midpoint between the M1 and M5 spheres. With the heel's top corner
            // at (0,0) and this point at (0,200), v has an angle of 90°, so the mesh turns by -90°
            // about the world vertical, bringing that line onto X.
            var p5 = new Point2D((m1.BoxMax.X + m5.BoxMin.X) / 2, (m1.BoxMax.Y + m5.BoxMax.Y) / 2);
            var v = new Vector2D(new Point2D(heel.BoxMax.X, heel.BoxMax.Y), p5);
            MainEntity.Rotate(Utility.DegToRad(-v.Angle), Plane.XZ.AxisY);
            // The spheres are lowered by this pre-cut top height so they keep their offset while
            // the mesh top returns to z = 0.
            var z = MainEntity.BoxMax.Z;
            Plane pln = new Plane();
            pln.Flip();
            // A horizontal plane 20 units below the mesh top; the flip sets which side the cut
            // keeps.
            pln.Translate(0, 0, MainEntity.BoxMax.Z - 20);
            MainEntity.CutBy(pln);
            MainEntity.Translate(0, 0, -MainEntity.BoxMax.Z);
            m1.Translate(0, 0, -z);
            m5.Translate(0, 0, -z);
            heel.Translate(0, 0, -z);
            CurrentModel.ZoomFit();
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
            CanSave = true;
            if (PropertyChanged != null)
                PropertyChanged(this);
        }

        /// <summary>
        /// Drops each sphere so its lowest vertex sits at the height of the first mesh vertex
        /// within ±2 units in X and Y of that point, at any Z. Each sphere must have such a vertex
        /// beneath it.
        /// </summary>
        private void ResetPositionPoints(Mesh m1, Mesh m5, Mesh heel)
        {
            var p1 = m1.Vertices.FirstOrDefault(ro => ro.Z == m1.BoxMin.Z);
            var p2 = m5.Vertices.FirstOrDefault(ro => ro.Z == m5.BoxMin.Z);
            var p3 = heel.Vertices.FirstOrDefault(ro => ro.Z == heel.BoxMin.Z);
            var p1r = MainEntity.Vertices.FirstOrDefault(ro => ro.X >= p1.X - 2 && ro.X <= p1.X + 2 && ro.Y >= p1.Y - 2 && ro.Y <= p1.Y + 2);
            var p2r = MainEntity.Vertices.FirstOrDefault(ro => ro.X >= p2.X - 2 && ro.X <= p2.X + 2 && ro.Y >= p2.Y - 2 && ro.Y <= p2.Y + 2);
            var p3r = MainEntity.Vertices.FirstOrDefault(ro => ro.X >= p3.X - 2 && ro.X <= p3.X + 2 && ro.Y >= p3.Y - 2 && ro.Y <= p3.Y + 2);
            m1.Translate(0, 0, -m1.BoxMin.Z + p1r.Z);
            m5.Translate(0, 0, -m5.BoxMin.Z + p2r.Z);
            heel.Translate(0, 0, -heel.BoxMin.Z + p3r.Z);
        }

        /// <summary>
        /// Elevation of `v` above the XY plane, in degrees from -90 to 90.
        /// </summary>
        float XYZToDegrees(Vector3D v)
        {
            var n = Math.Sqrt(v.Y * v.Y + v.X * v.X);
            return (float)(Math.Atan2(v.Z, n) * 180 / Math.PI);
        }

        /// <summary>
        /// Prefix match on the tag; returns the first entity in list order, or null when none
        /// matches.
        /// </summary>
        private Entity GetEntityByData(string data)
        {
            return CurrentModel.Entities.FirstOrDefault((ro) => { return ro.EntityData != null && ro.EntityData.ToString().StartsWith(data); });
        }
        private Label GetLabelByData(string data)
        {
            return CurrentModel.ActiveViewport.Labels.FirstOrDefault((ro) => { return ro.LabelData != null && ro.LabelData.ToString().StartsWith(data); });
        }

        /// <summary>
        /// Raised with only the sender. Listeners re-read the state properties they need.
        /// </summary>
        public delegate void PropertyChangedEventHandler(FrameHelper sender);
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Clears the scene and labels, and sets the mode to None. When `reset` is true it also
        /// clears the saved-foot flags. When `rescan` is true it returns with an empty scene and no
        /// mesh loaded.
        /// </summary>
        public void Init(bool reset, bool rescan)
        {
            CurrentModel.Entities.Clear();
            CurrentModel.ActiveViewport.Labels.Clear();
            CurrentMode = Mode.None;
            CurrentModel.ActionMode = actionType.None;
            if (reset)
            {
                LeftFootSaved = false;
                RightFootSaved = false;
                CanSave = false;
            }
            try
            {
                if (!rescan)
                {
                    var tr = new ReadOBJ(MainEntityPath, true, Mesh.edgeStyleType.Sharp);
                    if (tr != null)
                    {
                        tr.DoWork();
                        tr.AddToScene(CurrentModel);
                        CurrentModel.SetView(viewType.Trimetric);
                        // The loaded scan is tagged "ios-scan" and scaled by 1000.
                        CurrentModel.Entities[CurrentModel.Entities.Count - 1].EntityData = "ios-scan";
                        CurrentModel.Entities[CurrentModel.Entities.Count - 1].Scale(1000);

                        // With the scene just cleared, the first entity is the scan.
                        MainEntity = CurrentModel.Entities.First() as Mesh;
                        if (CurrentScanType == ScanType.Foot)
                        {
                            // A 180° turn about `Plane.XZ.AxisZ` turns the foot scan over. Its top
                            // is then set to z = 0 and raised to z = 50.
                            CurrentModel.Entities[0].Rotate(Utility.DegToRad(180), Plane.XZ.AxisZ);
                            MainEntity.Translate(0, 0, -MainEntity.BoxMax.Z);

                            MainEntity.Translate(0, 0, 50);
                            CurrentModel.Entities.Regen();
                            CurrentModel.Invalidate();
                        }
                        else
                        {
                            // Other scan types rest their lowest point on z = 0.
                            MainEntity.Translate(0, 0, -MainEntity.BoxMin.Z);

                        }
                        CurrentModel.ZoomFit();
                        CurrentModel.Entities.Regen();
                        CurrentModel.Invalidate();
                        if (PropertyChanged != null)
                            PropertyChanged(this);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Clears the scene and the flags, and detaches the mouse handlers, so this instance stops
        /// reacting to the viewport; a new one must be constructed to resume.
        /// </summary>
        public void ResetAll()
        {
            CurrentModel.Entities.Clear();
            CurrentModel.ActiveViewport.Labels.Clear();
            LeftFootSaved = false;
            RightFootSaved = false;
            CanSave = false;
            CurrentModel.MouseMove -= Model_MouseMove;
            CurrentModel.PreviewMouseDown -= Model_PreviewMouseDown;
            CurrentModel.PreviewMouseUp -= Model_PreviewMouseUp;
        }

        /// <summary>
        /// Writes the current side's mesh and a screenshot under `TargetRoot`, marks that side
        /// saved, removes the landmarks and reloads the original scan through `Init(false, false)`
        /// for the other foot. It returns the written OBJ path.
        /// </summary>
        public string SaveAndReset()
        {
            CurrentModel.Entities.ForEach(ro => { ro.GroupIndex = -1; });
            CurrentModel.SetView(viewType.Trimetric);
            CurrentModel.ZoomFit();
            // Read before anything moves, because `Foot` compares the sphere positions.
            var footSide = Foot;
            foreach (var entity in CurrentModel.Entities)
            {
                // Each entity is moved on its own: its Y span starts at 0 and its X span is
                // centred on 0.
                entity.Translate(-entity.BoxMin.X, -entity.BoxMin.Y, 0);
                entity.Translate(-entity.BoxSize.X / 2, 0, 0);
            }
            CurrentModel.Entities.Regen();
            CurrentModel.Invalidate();
            MainEntity.Translate(0, 0, -MainEntity.BoxMax.Z);
            // Only the selected mesh is exported, because the writer is set to `SelectedOnly`.
            MainEntity.Selected = true;
            // For example, a left foot gives "left.obj" and "left.jpg" in `TargetRoot`.
            var objPath = Path.Combine(TargetRoot, footSide + ".obj");
            var thumbPath = Path.Combine(TargetRoot, footSide + ".jpg");
            new WriteOBJ(new WriteParamsWithMaterials(CurrentModel, false) { SelectedOnly = true }, objPath).DoWork();
            // Same path in and out, so `MeshLabHelper.LaplacianSmoothing` replaces the written
            // file.
            MeshLabHelper.LaplacianSmoothing(objPath, objPath);
            MainEntity.Selected = false;
            CurrentModel.Invalidate();
            var writeparam=new WriteParams(CurrentModel, false);
            // The thumbnail is rendered at the viewport's current size.
            using (var screenshot = CurrentModel.RenderToBitmap(new Size((int)CurrentModel.ActualWidth, (int)CurrentModel.ActualHeight), true, true))
            {
                screenshot.Save(thumbPath);
            }
            CanSave = false;
            // One acquisition record covers both feet; it is created on the first save only.
            if (CurrentAcquisition == null)
            {
                CurrentAcquisition = new WorkshopAcquisitions()
                {
                    Acq_Date = DateTime.Now,
                    Acq_ID = Guid.NewGuid().ToString(),
                    Acq_ScanType = "3D",
                    Acq_PatientID = Tools.CurrentPatient.Pati_ID,
                    Acq_Source = "IOS",
                    Acq_ObjectPath = TargetRoot,
                    Acq_AppointmentID = Tools.CurrentAppointment.Appo_ID

                };
            }
            if (footSide == "left")
            {
                LeftFootSaved = true;
            }
            else if (footSide == "right")
            {
                RightFootSaved = true;
            }
            if (PropertyChanged != null)
                PropertyChanged(this);
            var m1 = GetEntityByData("t-position-1") as Mesh;
            var m5 = GetEntityByData("t-position-2") as Mesh;
            var heel = GetEntityByData("t-position-3") as Mesh;
            CurrentModel.Entities.Remove(m1);
            CurrentModel.Entities.Remove(m5);
            CurrentModel.Entities.Remove(heel);
            Init(false, false);
            return objPath;

        }

        /// <summary>
        /// Stores the acquisition record, then writes a `ScanResult` to ScanObject.cprn,
        /// overwriting any earlier file. The left and right paths are fixed names and are filled in
        /// whether or not both feet were saved. Any exception, including a null
        /// `CurrentAcquisition`, gives false.
        /// </summary>
        public bool SaveAcquisition(string name)
        {
            try
            {
                CurrentAcquisition.Acq_Title = name;
                CurrentAcquisition.Acq_AppointmentID = Tools.CurrentAppointment.Appo_ID;
                PodosatDataProvider.InsertWorkshopAcquisition(CurrentAcquisition);
                var scanResult = new ScanResult();
                scanResult.LeftFoot = new FootScan() { StlPath = Path.Combine(TargetRoot, "left.obj"), MeasuredImagePath = Path.Combine(TargetRoot, "left.jpg") };
                scanResult.RightFoot = new FootScan() { StlPath = Path.Combine(TargetRoot, "right.obj"), MeasuredImagePath = Path.Combine(TargetRoot, "right.jpg") };
                scanResult.Title = name;
                scanResult.Acquisition2D = false;
                scanResult.Date = System.DateTime.Now;
                scanResult.RootPath = TargetRoot;
                scanResult.Name = name;
                scanResult.ShoeSize = Tools.CurrentPatient.ShoeSize.ToString();
                using (var fs = new FileStream(Path.Combine(TargetRoot, "ScanObject.cprn"), FileMode.Create))
                {
                    BinaryFormatter bin = new BinaryFormatter();
                    bin.Serialize(fs, scanResult);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}

/*
 * Holds the shared members of a control that shows the left and the right foot in two 3D scenes
 * and finds its entities by the text of their EntityData tags, such as "FootScan", "warped-base",
 * "positif", "tool-…", the landmark names, "t-zone-…" and "t-sphere-…". The height corrections,
 * the torsion appliers and the smoothing each take the "warped-base" entity of a scene and build a
 * new one. The new base goes back at index 0 with the same tag, and the earlier state is first
 * traced in that foot's undo list. The mouse handlers share activeEntity and moveFrom: a press on
 * a torsion sphere sets them, each move shifts the sphere by the distance since the last point,
 * and the release clears them. Saving writes Left.eye, Right.eye and ProjectImage.jpg into
 * projectPath. Applying a workshop model copies its two scene files over those and puts the
 * project's foot scans back in front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using P7DataCenter;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using PodosatControls.SecondaryControls.Atelier;
using PrideVik.LIB.Classes;
using PrideVik.LIB.Controls;
using Telerik.Windows.Controls;
using Color = System.Drawing.Color;

namespace PrideVik.LIB
{
    /// <summary>
    /// The members of ucIntegration that its pieces call and that none of them holds: the screen
    /// state, the label colours, the landmark and tool spheres, the height corrections, the
    /// smoothing, the pages of the correction menu, the thermo pieces and the saving of the scenes.
    /// </summary>
    public partial class ucIntegration
    {
        /// <summary>How the feet are drawn.</summary>
        public enum DisplayMode { Color, Monochrome }

        private DisplayMode activeDisplayMode = DisplayMode.Color;
        private DisplayAngle currentAngle = DisplayAngle.Top;
        private string _selectedScene;
        private Visibility _barringVisibility = Visibility.Collapsed;
        private readonly UIElement _dummyDragSource = new UIElement();
        /// <summary>
        /// The plane that every mouse position is projected onto by ScreenToPlane, so the projected
        /// points lie at Z = 0.
        /// </summary>
        private readonly Plane xyzPlane = Plane.XY;
        /// <summary>
        /// Set to true by the traced height corrections, the torsion appliers, the smoothing and a
        /// shoe size change.
        /// </summary>
        private bool isDirty;
        private bool disposed;
        private bool printing;
        private bool move;
        /// <summary>
        /// When true, wrapping the form of one foot also wraps the form of the other foot.
        /// </summary>
        private bool wrapTwoFeet;
        /// <summary>Text that FindEntitiesToRemove and FindLabelsToRemove look for in the tags.</summary>
        private string predicateData = "";

        /// <summary>The foot landmarks, by their FootScan property names, in the validation list's order.</summary>
        private readonly List<string> measureTypes = new List<string>
        {
            "FirstMet", "FifthMet", "HeelCenter", "ToeTip", "HeelTip", "MedForeFoot", "LatForeFoot",
            "MedHeel", "LatHeel", "Arch", "LatArch", "UserPoint1", "MedToe"
        };

        /// <summary>
        /// Passed to LeaderAndText as the text colour of the landmark labels; LabelForeGround is
        /// the WPF brush that AddSphere also sets on each label.
        /// </summary>
        private static readonly Color LabelColor = Color.White;
        private static System.Windows.Media.Brush LabelForeGround => System.Windows.Media.Brushes.White;
        /// <summary>
        /// The opaque (alpha 255) fill behind the text of the landmark labels.
        /// </summary>
        private static readonly Color LabelBackground = Color.FromArgb(255, 111, 93, 245);

        public void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional call does nothing when no handler is subscribed to
            // PropertyChanged.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Scenes

        private void RefreshScene(Model scene, bool zoomFit) => Podosat3DCore.Core.TDHelper.RefreshScene(scene, zoomFit);

        private void ClearManipulationEntities()
        {
            // Both scenes are cleared, whichever foot is selected.
            ModelCleaner.ClearManipulationEntities(sceneLeft);
            ModelCleaner.ClearManipulationEntities(sceneRight);
        }

        private void CleanTorsionEntities()
        {
            ModelCleaner.ClearTorsionEntitites(sceneLeft);
            ModelCleaner.ClearTorsionEntitites(sceneRight);
            // The chained assignment resets the torsion type of both scenes in one statement.
            sceneLeft.ActiveTorsionType = sceneRight.ActiveTorsionType = TorsionHelper.TorsionType.None;
            // The apply button is hidden together with the torsion entities, because no zone is
            // left to apply to.
            brdApplyTorsion.Visibility = Visibility.Collapsed;
        }

        /// <summary>Unselects the foot's milling pieces, so that none stays armed for the Delete key.</summary>
        private void HideDeleteImages(string foot)
        {
            // Any value other than "left" picks the right scene.
            var scene = foot == "left" ? sceneLeft : sceneRight;
            foreach (var ent in scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("MillingCorrection_")))
                ent.Selected = false;
        }

        private void HideObjectManipulator()
        {
            // Invalidate follows Cancel so that the manipulator leaves the view at once, not only
            // at the next redraw.
            ActiveScene.ObjectManipulator.Cancel();
            ActiveScene.Invalidate();
        }

        /// <summary>Shows the corrections menu in the design modes and the measures otherwise.</summary>
        private void CADDisplay()
        {
            // These three modes count as design modes: they get the corrections menu instead of
            // the list of points.
            bool cad = CurrentMode == Mode.CAD || CurrentMode == Mode.Creator || CurrentMode == Mode.ConceptOnly;
            ucTopMenu.Visibility = cad ? Visibility.Visible : Visibility.Collapsed;
            spPointContainer.Visibility = cad ? Visibility.Collapsed : Visibility.Visible;
            // The action bar is shown in every mode.
            grdActions.Visibility = Visibility.Visible;
        }

        private void ResetAllToolboxImages()
        {
            // ToggleIcon reads "on" in Uid as its state, so clearing Uid along with the inactive
            // picture puts every toolbox icon back to "off".
            foreach (var img in new[] { imgArrow, imgRotate, imgMove, imgZoom, imgZoomWindow })
            {
                img.Source = img.InactveSource;
                img.Uid = null;
            }
        }

        /// <summary>Puts the rotation slider back to 0 and closes the height slider.</summary>
        private void ResetSliders()
        {
            // The handler is detached while the value is set to 0, so that this reset does not run
            // sldRotation_ValueChanged.
            sldRotation.ValueChanged -= sldRotation_ValueChanged;
            sldRotation.Value = 0;
            sldRotation.ValueChanged += sldRotation_ValueChanged;
            // Kept in step with the slider, which now stands at 0.
            lastRotationValue = 0;
            brdCustomSlider.Visibility = Visibility.Collapsed;
        }

        /// <summary>Shows or hides the entities and labels tagged with one of the names.</summary>
        private void SetVisibilityOfGroup(List<string> group, bool visible)
        {
            // Both scenes are always walked, and each tag must equal a whole name of the group,
            // not just start with it.
            foreach (var scene in new[] { sceneLeft, sceneRight })
            {
                foreach (var ent in scene.Entities.Where(ro => ro.EntityData != null && group.Contains(ro.EntityData.ToString())))
                    ent.Visible = visible;
                foreach (var lbl in scene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && group.Contains(ro.LabelData.ToString())))
                    lbl.Visible = visible;
                scene.Invalidate();
            }
        }

        /// <summary>Hides the measuring tools (an "on" icon) or shows them again.</summary>
        private void imgHideMeasures_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ToggleIcon returns true when the icon turns on, and "on" here means hidden, so every
            // Visible below gets the negated value.
            bool hide = ToggleIcon(imgHideMeasures);
            foreach (var scene in new[] { sceneLeft, sceneRight })
            {
                // Measuring tool entities are the ones whose tag starts with "tool-".
                foreach (var ent in scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().StartsWith("tool-")))
                    ent.Visible = !hide;
                // Every tagged label that is not a landmark name counts as a tool label, so the
                // landmark labels keep their state; labels without a tag are left as they are.
                foreach (var lbl in scene.ActiveViewport.Labels.Where(ro => ro.LabelData != null && !measureTypes.Contains(ro.LabelData.ToString())))
                    lbl.Visible = !hide;
                scene.Invalidate();
            }
        }

        /// <summary>Hides the landmark points (an "on" icon) or shows them again.</summary>
        private void imgHidePInpoints_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The landmark spheres and their labels are visible exactly while the icon is off.
            SetVisibilityOfGroup(measureTypes, !ToggleIcon(imgHidePInpoints));
        }

        private static bool ToggleIcon(CustomImage img)
        {
            // Uid holds the state: "on" or empty. For example, with Uid null the result is true,
            // Uid becomes "on" and the active picture is shown; the next call returns false and
            // sets Uid to "".
            bool on = img.Uid != "on";
            img.Uid = on ? "on" : "";
            img.Source = on ? img.ActiveSource : img.InactveSource;
            return on;
        }

        /// <summary>Highlights a landmark of both feet while its line of the list is hovered, then gives it its status colour back.</summary>
        public void ShowRelatedPoint(string propertyName, bool show, Color colorLeft, Color colorRight)
        {
            // Every entity whose tag equals the property name is recoloured: yellow while hovered,
            // otherwise the caller's colour for that foot, so the caller must pass the status
            // colour it wants restored.
            foreach (var ent in sceneLeft.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == propertyName))
                ent.Color = show ? Color.Yellow : colorLeft;
            foreach (var ent in sceneRight.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == propertyName))
                ent.Color = show ? Color.Yellow : colorRight;
            sceneLeft.Invalidate();
            sceneRight.Invalidate();
        }

        private Entity GetCoordinateSystemIcon(string fileName) => ucImport.GetCoordinateSystemIcon(fileName);

        /// <summary>Reads an STL and appends its entity to the scene with the tag.</summary>
        private Entity AddPieceToTheScene(string fileName, string entityData, Model scene, bool select)
        {
            var reader = new ReadSTL(fileName);
            // DoWork reads the file on the calling thread before the entities are added.
            reader.DoWork();
            reader.AddToScene(scene);
            // The piece is taken to be the last entity of the scene once AddToScene is done; if
            // the file gives several entities, only the last one gets the tag and the selection.
            var ent = scene.Entities[scene.Entities.Count - 1];
            ent.EntityData = entityData;
            ent.Selected = select;
            // Regen comes before Invalidate so that the new entity is built for drawing.
            scene.Entities.Regen();
            scene.Invalidate();
            return ent;
        }

        private void AddCorrectionToTheScene(string fileName, string entityData, Model scene)
        {
            // Correction pieces are never selected and are drawn per entity in a translucent blue
            // (alpha 220).
            var ent = AddPieceToTheScene(fileName, entityData, scene, false);
            ent.ColorMethod = colorMethodType.byEntity;
            ent.Color = Color.FromArgb(220, Color.DodgerBlue);
        }

        /// <summary>Reads the saved positif of the selected foot as its first entity.</summary>
        private void ReadPositif(string fileName)
        {
            var reader = new ReadSTL(fileName);
            reader.DoWork();
            // An empty file leaves the scene and the foot's status untouched.
            if (reader.Entities.Length == 0) return;
            var ent = reader.Entities[0];
            ent.EntityData = "positif";
            ent.ColorMethod = colorMethodType.byEntity;
            ent.Color = Color.FromArgb(220, Color.Azure);
            // Index 0 puts the positif in front of the scan, so code that reads Entities[0], such
            // as the height label in scene_MouseMove, now works on the positif.
            ActiveScene.Entities.Insert(0, ent);
            (SelectedScene == "left" ? CurrentScan.LeftFoot : CurrentScan.RightFoot).ProcessStatus = "positif";
            // The view is zoomed to fit the scene with the new piece.
            RefreshScene(ActiveScene, true);
        }

        /// <summary>Reads the selected foot's scan (STL or OBJ) into its scene, tagged "FootScan".</summary>
        private bool ReadScannedFile(string fileName, bool foamBox)
        {
            try
            {
                CustomModel scene = ActiveScene;
                // The labels and entities are cleared before the read, so a read that fails leaves
                // the scene empty.
                scene.ActiveViewport.Labels.Clear();
                scene.Entities.Clear();
                // The extension is compared in lower case, so ".OBJ" is read as OBJ; any other
                // extension goes to ReadSTL.
                ReadFileAsync reader = Path.GetExtension(fileName).ToLower() == ".obj" ? (ReadFileAsync)new ReadOBJ(fileName) : new ReadSTL(fileName);
                reader.DoWork();
                reader.AddToScene(scene);
                // Only the first entity gets the "FootScan" tag; further entities from the same
                // file stay untagged.
                if (scene.Entities.Count > 0) scene.Entities[0].EntityData = "FootScan";
                // The positive is created after the scan is tagged.
                if (foamBox) STLEditor.CreatePositive(scene);
                scene.SetView(viewType.Top);
                scene.ZoomFit();
                scene.Entities.Regen();
                scene.Invalidate();
                return true;
            }
            catch (Exception ex)
            {
                // The error is reported and false returned; the scene may already have been
                // cleared by then.
                UserMethods.ParseError(ex, "ReadScannedFile", true);
                return false;
            }
        }

        /// <summary>The highest insole of the two feet (everything but the foot scans), for the block thickness.</summary>
        public double GetMaxInsoleHeight()
        {
            // Starts at 0, so with no insole entity in either scene the result is 0.
            double max = 0;
            foreach (var scene in new[] { sceneLeft, sceneRight })
            {
                // Only visible, tagged entities other than the scan count; untagged or hidden
                // entities are ignored.
                var insole = scene.Entities.Where(ro => ro.Visible && ro.EntityData != null && ro.EntityData.ToString() != "FootScan").ToList();
                if (insole.Count > 0)
                    max = Math.Max(max, insole.Max(ro => ro.BoxMax.Z) - insole.Min(ro => ro.BoxMin.Z));
            }
            return max;
        }

        #endregion

        #region Landmarks and measuring tools

        /// <summary>Parses a number of the scanner's sheets whatever its decimal mark; -1 when it doesn't parse.</summary>
        private double MakeDouble(string value)
        {
            // Both marks are turned into the decimal separator of the current culture before
            // parsing.
            string sep = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // With "," as the culture's separator, "12.5" becomes "12,5" and parses as 12.5, and
            // "1 234" loses its space; a value that holds both "." and "," ends up with two
            // separators and gives -1.
            return double.TryParse(value.Replace(" ", "").Replace(".", sep).Replace(",", sep), out double number) ? number : -1;
        }

        private void AddSphere(CustomPoint3D point, string propertyName)
        {
            // A sphere of radius 2 with 40 slices and 40 stacks marks the landmark.
            var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere.Translate(point.X, point.Y, point.Z);
            // The landmark's property name is the tag that ShowRelatedPoint and
            // SetVisibilityOfGroup look for.
            sphere.EntityData = propertyName;
            ActiveScene.Entities.Add(sphere, Color.DodgerBlue);
            // The label's text comes from TranslateLabelName, in bold 9-point Calibri, offset (0,
            // 20) from the point it marks.
            var label = new devDept.Eyeshot.Labels.LeaderAndText(CustomPoint3D.CustomPointToPoint(point), TranslateLabelName(propertyName, point), new System.Drawing.Font("Calibri", 9f, System.Drawing.FontStyle.Bold), LabelColor, new Vector2D(0, 20));
            // The label carries the same name as its sphere, so imgHideMeasures_MouseLeftButtonUp
            // treats it as a landmark label and leaves it alone.
            label.LabelData = propertyName;
            label.Color = LabelForeGround;
            label.FillColor = LabelBackground;
            ActiveScene.ActiveViewport.Labels.Add(label);
        }

        private void AddDistanceSpheres(Point3D point, string propertyName)
        {
            var sphere1 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere2 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere1.Translate(point.X, point.Y, point.Z);
            // The second end starts 5 below the first, ready to be dragged.
            sphere2.Translate(point.X, point.Y - 5, point.Z);
            // Both ends share the tool's tag, which is how they are found together.
            sphere1.EntityData = sphere2.EntityData = propertyName;
            ActiveScene.Entities.Add(sphere1, Color.Violet);
            ActiveScene.Entities.Add(sphere2, Color.Violet);
        }

        private void AddAngleSpheres(Point3D point, string propertyName)
        {
            var sphere1 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere2 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            var sphere3 = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere1.Translate(point.X, point.Y, point.Z);
            // The three points start as an L: (x, y), (x, y + 30) and (x + 30, y + 30).
            sphere2.Translate(point.X, point.Y + 30, point.Z);
            sphere3.Translate(point.X + 30, point.Y + 30, point.Z);
            sphere1.EntityData = sphere2.EntityData = sphere3.EntityData = propertyName;
            // Only the two new points go through SetSpherePosition; the first keeps the clicked
            // point.
            SetSpherePosition(sphere2, ActiveScene, null);
            SetSpherePosition(sphere3, ActiveScene, null);
            ActiveScene.Entities.Add(sphere1, Color.DarkOliveGreen);
            ActiveScene.Entities.Add(sphere2, Color.DarkGreen);
            ActiveScene.Entities.Add(sphere3, Color.DarkGreen);
            // The lines are drawn after all three spheres are in the scene, since DrawAngleLines
            // gets only the tag.
            DrawAngleLines(propertyName);
        }

        private void AddHeightSphere(Point3D point, string propertyName)
        {
            var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.RichSmooth);
            sphere.Translate(point.X, point.Y, point.Z);
            sphere.EntityData = propertyName;
            ActiveScene.Entities.Add(sphere, Color.Yellow);
            // The label is drawn after the sphere has been added with the same tag.
            DrawHeightLabel(propertyName);
        }

        /// <summary>
        /// Rebuilds saved distance tools: two violet spheres per tool at the stored centroids, both
        /// tagged with the tool's code, and then the line between them.
        /// </summary>
        private void InitializeDistanceSpheres(List<DistanceTool> tools, Model model)
        {
            foreach (var item in tools)
            {
                foreach (var centroid in new[] { item.FirstCentroid, item.SecondCentroid })
                {
                    // Spheres rebuilt from saved tools use the Plain nature, while newly placed
                    // ones use RichSmooth.
                    var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);
                    sphere.Translate(centroid.X, centroid.Y, centroid.Z);
                    sphere.EntityData = item.Code;
                    model.Entities.Add(sphere, Color.Violet);
                }
                DrawDistanceLine(item.Code);
            }
        }

        /// <summary>
        /// Rebuilds saved label tools: one orange sphere per tool at its centroid, tagged with its
        /// code, and then its label with the saved text.
        /// </summary>
        private void InitializeLabelSphere(List<LabelTool> tools, Model model)
        {
            foreach (var item in tools)
            {
                var sphere = Mesh.CreateSphere(2, 40, 40, Mesh.natureType.Plain);
                sphere.Translate(item.Centroid.X, item.Centroid.Y, item.Centroid.Z);
                sphere.EntityData = item.Code;
                model.Entities.Add(sphere, Color.DarkOrange);
                DrawCustomLabel(item.Code, item.LabelText);
            }
        }

        private void InitializeZoneSurface(List<SurfaceTool> tools, Model model)
        {
            // AddZoneSurface replaces the tool in the list, so a copy is walked.
            foreach (var item in tools.ToList())
                AddZoneSurface(item.Points, item.Code);
        }

        /// <summary>The XY projection of the zone's points.</summary>
        private List<Point2D> From3DTo2D(List<CustomPoint3D> points)
        {
            // Z is dropped, so a point (10, 20, 5) becomes (10, 20).
            return points.Select(ro => new Point2D(ro.X, ro.Y)).ToList();
        }

        /// <summary>Arch width points of the foot: the medial and lateral edges of the base at the arch's Y.</summary>
        private void AddArchWidthPoints(string foot)
        {
            // Any value other than "left" picks the right foot.
            FootScan footScan = foot == "left" ? CurrentScan.LeftFoot : CurrentScan.RightFoot;
            // The first entity of the foot's scene is taken as the base whose vertices are
            // searched.
            var currEnt = (foot == "left" ? sceneLeft : sceneRight).Entities[0];
            // The band keeps the vertices within 1 of the arch's Y, inclusive: an arch at Y = 80
            // keeps 79 to 81; an empty band makes First throw InvalidOperationException.
            var band = currEnt.Vertices.Where(ro => ro.Y >= footScan.Arch.Y - 1 && ro.Y <= footScan.Arch.Y + 1).ToList();
            // Left foot: medial is the smallest X; the right foot is mirrored.
            var medial = foot == "left" ? band.OrderBy(ro => ro.X).First() : band.OrderByDescending(ro => ro.X).First();
            var lateral = foot == "left" ? band.OrderByDescending(ro => ro.X).First() : band.OrderBy(ro => ro.X).First();
            // Both points are stored with the Initial status.
            footScan.ArchWidthMiddle = CustomPoint3D.PointToCustomPoint(medial, CustomPoint3D.StatusEnum.Initial);
            footScan.ArchWidthExtern = CustomPoint3D.PointToCustomPoint(lateral, CustomPoint3D.StatusEnum.Initial);
        }

        #endregion

        #region Height corrections and smoothing

        /// <summary>
        /// The three activations differ only by the code passed to ArrangeDeformationSpheres.
        /// </summary>
        private void ActivateArchModification() => ArrangeDeformationSpheres("arch");

        private void ActivateHeelModification() => ArrangeDeformationSpheres("heel");

        private void ActivateExternalArchModification() => ArrangeDeformationSpheres("extern");

        /// <summary>Keeps the base before a change in the foot's undo list.</summary>
        private void TraceWarpedBase(Entity warpedBase, double value, double previousValue)
        {
            // Without a base nothing is traced and isDirty stays as it was.
            if (warpedBase == null) return;
            bool left = SelectedScene == "left";
            // Trace reads TorsionHelper.ActiveEffectCode, so each caller sets that code before
            // calling this method.
            undoHelper.Trace(ActiveScene, warpedBase.EntityData.ToString(), left, TorsionHelper.ActiveEffectCode, value, previousValue);
            // Only the undo list of the selected foot is redrawn.
            undoHelper.DisplayModifications(left ? spLeftUndoList : spRightUndoList, left);
            isDirty = true;
        }

        /// <summary>Raises or lowers the heel ring of the selected foot's base to the slider's value.</summary>
        private void ModifyHeelHeight()
        {
            // Set before TraceWarpedBase, which records this code.
            TorsionHelper.ActiveEffectCode = "heel-height";
            FootScan foot = SelectedScene == "left" ? CurrentScan.LeftFoot : CurrentScan.RightFoot;
            double value = csInsoleManipulation.Value;
            // The first entity tagged "warped-base" is the one that is changed.
            var m = ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
            // The trace runs while the old base is still in the scene and before the stored height
            // changes.
            TraceWarpedBase(m, value, foot.ActualHeelRingHeight);
            ActiveScene.Entities.Remove(m);
            // The old base, the new value, the curve code "heel-curve" and the previous height all
            // go into SetHeelRing, which returns the new base.
            var mesh = CurveHelper.SetHeelRing(ActiveScene, m as Mesh, value, "heel-curve", foot.ActualHeelRingHeight);
            // Stored after the change, so the next change is traced against it: a change to 3 and
            // then to 5 traces the second one as 5 with 3 before it.
            foot.ActualHeelRingHeight = value;
            ReplaceWarpedBase(mesh);
        }

        /// <summary>Raises or lowers the outer arch of the selected foot's base to the slider's value.</summary>
        private void SetExternalHeight()
        {
            // Set before TraceWarpedBase, which records this code.
            TorsionHelper.ActiveEffectCode = "external-arch-height";
            bool left = SelectedScene == "left";
            FootScan foot = left ? CurrentScan.LeftFoot : CurrentScan.RightFoot;
            double value = csInsoleManipulation.Value;
            var m = ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
            TraceWarpedBase(m, value, foot.ActualExternalArchHeight);
            ActiveScene.Entities.Remove(m);
            // Stored with the opposite sign of the slider, as the arch height is.
            var mesh = CurveHelper.ExternalArchDeformation(ActiveScene, m as Mesh, value, left ? CurveHelper.Foot.Left : CurveHelper.Foot.Right, -foot.ActualExternalArchHeight);
            // A slider value of 4 is stored as -4, and the next call passes -(-4) = 4, back in the
            // slider's sign, as the previous height.
            foot.ActualExternalArchHeight = -value;
            ReplaceWarpedBase(mesh);
        }

        /// <summary>Puts the changed base back first in the selected scene, as SetArchHeight does.</summary>
        private void ReplaceWarpedBase(Entity mesh)
        {
            // A null result adds nothing to the scene.
            if (mesh == null) return;
            mesh.ColorMethod = colorMethodType.byEntity;
            // The same translucent azure (alpha 220) as the positif.
            mesh.Color = Color.FromArgb(220, Color.Azure);
            mesh.EntityData = "warped-base";
            // Index 0 keeps the base first in the scene.
            ActiveScene.Entities.Insert(0, mesh);
            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        /// <summary>
        /// Each foot forwards to SmoothBase with its own scene.
        /// </summary>
        private void SmootLeft(bool contour) => SmoothBase(sceneLeft, contour);

        private void SmootRight(bool contour) => SmoothBase(sceneRight, contour);

        /// <summary>
        /// Smooths the foot's base through MeshLab: the whole surface, or only its border for the
        /// contour. The smoothed base takes the old one's place.
        /// </summary>
        private void SmoothBase(CustomModel scene, bool contour)
        {
            try
            {
                var m = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
                // A scene without a base is left as it is.
                if (m == null) return;
                // A temporary file named after the first 8 characters of a new Guid.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString().Substring(0, 8) + ".stl");
                // Only the base is selected while saving, so SaveSceneSelectedOnly writes just the
                // base; the scene's earlier selection is not restored afterwards.
                scene.Entities.ForEach(ro => ro.Selected = false);
                m.Selected = true;
                SaveSceneSelectedOnly(file, scene);
                m.Selected = false;
                string result = file;
                // The contour smoothing returns a path of its own, while the Laplacian smoothing
                // writes its result over the input file.
                if (contour) result = PositifHelper.SmoothBoundries(file);
                else MeshLabHelper.LaplacianSmoothing(file, file);
                // When no result file exists, the old base stays in place.
                if (!File.Exists(result)) return;
                var reader = new ReadSTL(result);
                reader.DoWork();
                if (reader.Entities.Length == 0) return;
                var mesh = reader.Entities[0];
                mesh.ColorMethod = colorMethodType.byEntity;
                // The new base keeps the colour of the one it replaces.
                mesh.Color = m.Color;
                mesh.EntityData = "warped-base";
                // The old base is swapped out only after the new one has been read, so a failed
                // step earlier leaves it in place.
                scene.Entities.Remove(m);
                scene.Entities.Insert(0, mesh);
                scene.Entities.Regen();
                scene.Invalidate();
                isDirty = true;
            }
            catch (Exception ex)
            {
                // Errors are reported, and the scene keeps what it had at the point of the error.
                UserMethods.ParseError(ex, "SmoothBase", true);
            }
        }

        private void wrapLeftForm()
        {
            // The left scene always goes with left = true and the right with false, whichever foot
            // starts the wrap.
            WrapForm(sceneLeft, true);
            if (wrapTwoFeet) WrapForm(sceneRight, false);
        }

        private void wrapRightForm()
        {
            WrapForm(sceneRight, false);
            if (wrapTwoFeet) WrapForm(sceneLeft, true);
        }

        /// <summary>Lays the foot's form ("base") under its scan; it becomes the foot's base to shape.</summary>
        private void WrapForm(CustomModel scene, bool left)
        {
            // The cast gives null for a non-mesh entity, so a missing or non-mesh scan or form
            // stops the wrap just as an absent one does.
            var foot = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan") as Mesh;
            var form = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "base") as Mesh;
            if (foot == null || form == null) return;
            ZoneHelper.SuperPositionTwoEntities(foot, form, scene, left);
            // Retagged as "warped-base" and moved to index 0, so the height corrections, the
            // torsion appliers and the smoothing now work on it.
            form.EntityData = "warped-base";
            scene.Entities.Remove(form);
            scene.Entities.Insert(0, form);
            scene.Entities.Regen();
            scene.Invalidate();
        }

        private void sldWidthFoot_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Without a selected foot scan the slider has no effect.
            if (SelectedFootScan == null) return;
            ucFootAndTemplateSize.FootWidthValue = sldWidthFoot.Value;
            // The size control's width-change handler is called directly once the new value is in
            // place.
            UcFootAndTemplateSize_FootWidthChanged(ucFootAndTemplateSize);
        }

        #endregion

        #region Pages of the correction menu

        /// <summary>Shows the natural forms to pick from; a click makes one the project's form.</summary>
        private void ShowForm()
        {
            grdFormSelection.Visibility = Visibility.Visible;
            // The gallery is built only once; later calls just show it again.
            if (spFormes.Children.Count > 0) return;
            foreach (var form in sc.GetForms())
            {
                // A form is shown active when its ID is the project's form ID.
                var fp = new ucFormPresenter(form.ID, "Form_Name") { Active = CurrentProject.Proj_FormID == form.ID };
                fp.Clicked += Form_Clicked;
                spFormes.Children.Add(fp);
            }
        }

        private void Form_Clicked(object sender)
        {
            // Only the clicked presenter stays active.
            foreach (var fp in spFormes.Children.OfType<ucFormPresenter>())
                fp.Active = fp == sender;
            CurrentProject.Proj_FormID = (sender as ucFormPresenter).ID;
            // The choice is saved at once.
            SaveProject(true, true);
        }

        private void ShowElementsPage(bool reload)
        {
            grdElements.Visibility = Visibility.Visible;
            // Without reload, an existing selector is kept as it is.
            if (!reload && grdElements.Children.Count > 0) return;
            grdElements.Children.Clear();
            var es = new ucTreeDElementSelector(this, "");
            es.AddPieceClicked += Es_AddPieceClicked;
            grdElements.Children.Add(es);
        }

        private void InitRecapPage()
        {
            CleanTorsionEntities();
            grdRecap.Visibility = Visibility.Visible;
            grdSendProject.Visibility = Visibility.Visible;
            RefreshProjectPrice();
        }

        private void LoadWorkshopProjectTemplates()
        {
            grdModels.Visibility = Visibility.Visible;
            // A new gallery is built on each call and replaces the previous child of brdModels.
            var templates = new InsoleTemplates(this);
            templates.ModelApplied += InsoleTemplates_ModelApplied;
            templates.ModelRemoved += InsoleTemplates_ModelRemoved;
            templates.OnReadyForImage += InsoleTemplates_OnReadyForImage;
            brdModels.Child = templates;
        }

        /// <summary>
        /// After confirmation, the model's scenes (Left_/Right_ + its image name + .eye) become the
        /// project's Left.eye and Right.eye, the server applies the model to the project, and the
        /// scenes and pieces are read again.
        /// </summary>
        private void InsoleTemplates_ModelApplied(object sender)
        {
            // Nothing happens unless the user answers Yes.
            if (PodosatDataProvider.GetCaptionByFamilyAndCode(PodosatControls.Tools.CurrentLanguage, "messages", "apply-model").TorravexMessageBox(PodosatControls.Tools.ProductName, true) != MessageBoxResult.Yes) return;
            try
            {
                var template = ((ModelPresenter)sender).CurrentTemplate;
                // The model's name is its image file name without extension: "Model1.jpg" leads to
                // Left_Model1.eye and Right_Model1.eye.
                string model = Path.GetFileNameWithoutExtension(template.ImagePath);
                Directory.CreateDirectory(projectPath);
                // The copies overwrite the project's existing scene files.
                File.Copy(Path.Combine(PodosatControls.Tools.WorkshopProjectTemplateRoot, "Left_" + model + ".eye"), Path.Combine(projectPath, "Left.eye"), true);
                File.Copy(Path.Combine(PodosatControls.Tools.WorkshopProjectTemplateRoot, "Right_" + model + ".eye"), Path.Combine(projectPath, "Right.eye"), true);
                WorkshopProject res = PodosatDataProvider.ApplyWorkshopTemplate(template.ID, CurrentProject.Proj_ID);
                // A null answer from the server keeps the current project.
                if (res != null) CurrentProject = res;
                // The model's scenes hold no feet (OnReadyForImage takes them out): the project's feet stay first.
                // The project's files are saved with them, so that it reopens with its feet.
                var feet = new[] { sceneLeft, sceneRight }.Select(scene => scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan").ToList()).ToList();
                // The feet were collected before the model files are opened and are put back at
                // index 0 after.
                sceneLeft.OpenFile(Path.Combine(projectPath, "Left.eye"));
                sceneRight.OpenFile(Path.Combine(projectPath, "Right.eye"));
                sceneLeft.Entities.InsertRange(0, feet[0]);
                sceneRight.Entities.InsertRange(0, feet[1]);
                // Saved without a new picture.
                SaveProjectToDisk(false);
                if (CurrentScan != null)
                {
                    // The corrections of both feet are cleared before LoadPieces reads the pieces
                    // again.
                    CurrentScan.LeftFoot.Corrections = CurrentScan.RightFoot.Corrections = null;
                    LoadPieces();
                }
                RefreshScene(sceneLeft, true);
                RefreshScene(sceneRight, true);
                // Brings the feet back and reads the gallery again.
                ModelValidated();
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "ApplyModel", false);
            }
        }

        private void InsoleTemplates_ModelRemoved(object sender)
        {
            // Nothing is deleted unless the user answers Yes.
            if (PodosatControls.Tools.DeleteItemMessage.TorravexMessageBox(PodosatControls.Tools.ProductName, true) != MessageBoxResult.Yes) return;
            PodosatDataProvider.DeleteWorkshopProjectTemplate(((ModelPresenter)sender).CurrentTemplate.ID);
            // The gallery is rebuilt without the deleted model.
            LoadWorkshopProjectTemplates();
        }

        /// <summary>Writes the new model's picture (the design without the feet) and its scenes without the feet scans, named after the picture.</summary>
        private void InsoleTemplates_OnReadyForImage(string imageName)
        {
            try
            {
                string root = PodosatControls.Tools.WorkshopProjectTemplateRoot, name = Path.GetFileNameWithoutExtension(imageName);
                Directory.CreateDirectory(root);
                // The picture is rendered without the feet into the project folder and then copied
                // into the model folder under the given image name.
                SaveProjectScreenShot(false);
                File.Copy(Path.Combine(projectPath, "ProjectImage.jpg"), Path.Combine(root, imageName), true);
                foreach (var scene in new[] { sceneLeft, sceneRight })
                {
                    // The scans are taken out only for the save and then put back at index 0.
                    var scans = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "FootScan").ToList();
                    scans.ForEach(ro => scene.Entities.Remove(ro));
                    // Left_/Right_ + name + ".eye" is the naming that InsoleTemplates_ModelApplied
                    // reads back.
                    scene.SaveFile(Path.Combine(root, (scene == sceneLeft ? "Left_" : "Right_") + name + ".eye"));
                    scene.Entities.InsertRange(0, scans);
                }
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "OnReadyForImage", false);
            }
        }

        /// <summary>Makes the scenes plain (no feet, traced mode or grids) before a template's picture is taken.</summary>
        public void PrepareForTemplate()
        {
            // Nothing stays selected in either scene for the picture.
            sceneLeft.Entities.ForEach(ro => ro.Selected = false);
            sceneRight.Entities.ForEach(ro => ro.Selected = false);
            btnFeetPrint1.On = false;
            // Each button is switched off before the method that reads it runs.
            ShowHideFeet();
            btnGrids1.On = false;
            ShowHideGrid();
            RefreshScene(sceneLeft, true);
            RefreshScene(sceneRight, true);
        }

        /// <summary>After a template is saved or given up: the feet come back and the gallery is read again.</summary>
        public void ModelValidated()
        {
            // The feet are switched back on before the gallery is rebuilt.
            btnFeetPrint1.On = true;
            ShowHideFeet();
            LoadWorkshopProjectTemplates();
        }

        #endregion

        #region Thermo pieces

        /// <summary>Shows the thermo models of the template; a click makes one the project's model.</summary>
        private void LoadThermoModels(string templateName)
        {
            // A new panel replaces the grid's content on each call.
            var panel = new WrapPanel();
            foreach (var model in sc.GetModelListForPositif3D(templateName))
            {
                // A model is shown selected when its ID is the project's model ID.
                var tt = new ThermoToggle(model) { Selected = CurrentProject.Proj_ModelID == model.Model_ID };
                tt.Clicked += ThermoModel_Clicked;
                panel.Children.Add(tt);
            }
            grdThermoModels.Children.Clear();
            grdThermoModels.Children.Add(panel);
        }

        private void ThermoModel_Clicked(object sender)
        {
            var tt = sender as ThermoToggle;
            // Every toggle in the clicked toggle's panel is walked, and only the clicked one stays
            // selected.
            foreach (ThermoToggle item in (tt.Parent as Panel).Children)
                item.Selected = item == tt;
            CurrentProject.Proj_ModelID = tt.CurrentModel.Model_ID;
            CurrentProject.Proj_ModelName = tt.CurrentModel.Model_Name;
            // The model's ID and name are saved before its pieces are listed.
            SaveProject(true, true);
            LoadThermoModel();
        }

        /// <summary>Lists the project's thermo pieces of each foot in their order.</summary>
        private void LoadThermoModel()
        {
            // Both lists are emptied and rebuilt from the project's pieces.
            spLeftPiecesThermo.Children.Clear();
            spRightPiecesThermo.Children.Clear();
            foreach (var piece in CurrentProject.WorkshopProject_ThermoPieces.OrderBy(ro => ro.Thpi_Order))
            {
                // The line gets a single thickness; a null thickness counts as 0.
                var line = new ucThermoPieceLine(piece, new List<decimal> { piece.Thpi_Thickness ?? 0 });
                (piece.Thpi_Foot == "left" ? spLeftPiecesThermo : spRightPiecesThermo).Children.Add(line);
                line.ShowOrder();
            }
            // The reset link shows only when the flag is true; null or false hide it.
            tbReinitThermoModel.Visibility = CurrentProject.Proj_ThermoModelModified == true ? Visibility.Visible : Visibility.Collapsed;
            brdThermoModel.Visibility = Visibility.Visible;
        }

        private WorkshopProject_ThermoPieces GetThermoPieceFromConfig(ThermoModelCompositionVM compo, string foot)
        {
            // Each piece gets a new Guid as its ID and the first 8 characters of another Guid as
            // its unique ID, an empty comment, and the composition's order, material, sizes and
            // thickness.
            return new WorkshopProject_ThermoPieces
            {
                Thpi_ID = Guid.NewGuid().ToString(),
                Thpi_UniqueID = Guid.NewGuid().ToString().Substring(0, 8),
                Thpi_ProjectID = CurrentProject.Proj_ID,
                Thpi_Foot = foot,
                Thpi_Order = compo.Order,
                Thpi_Comment = "",
                Thpi_ImagePath = compo.ImagePath,
                Thpi_PieceID = compo.PieceID,
                Thpi_PieceType = compo.PieceType,
                Thpi_PieceDisplay = compo.PieceDisplay,
                Thpi_MaterialCompatibilityID = compo.MaterialCompatibilityID,
                Thpi_MaterialRef = compo.MaterialRef,
                Thpi_MaterialName = compo.MaterialName,
                Thpi_MaterialLength = compo.MaterialLength,
                Thpi_MaterialWidth = compo.MaterialWidth,
                Thpi_Thickness = compo.Thickness,
                ThMp_CompositionID = compo.CompositionID
            };
        }

        /// <summary>Builds the insole views of the two feet with the project's pieces and cover.</summary>
        private void InitVisualisation()
        {
            // The folder is built only once: the system temp path, then "PrideVik" and the project
            // ID, with a trailing backslash.
            if (string.IsNullOrEmpty(tempFolder))
                tempFolder = Path.Combine(Path.GetTempPath(), "PrideVik", CurrentProject.Proj_ID) + "\\";
            // The two classic types get the milled view; every other type gets the generic view.
            if (CurrentInsoleType == InsoleType.ClassicMilled || CurrentInsoleType == InsoleType.ClassiquePrinted)
                GenerateInsoleViewForClassicMilled();
            else
                GenerateInsoleView();
        }

        /// <summary>Marks the hardness buttons that match the project's base hardness of each foot.</summary>
        private void UpdateButtonColors()
        {
            // The static Equals compares the button's Tag with the hardness, so a button without a
            // Tag is on when the hardness is null too.
            foreach (var b in ((Panel)brdLeftHardnessOptions.Child).Children.OfType<OnOffButton>())
                b.On = Equals(b.Tag, CurrentProject.Proj_LeftBaseHardness);
            foreach (var b in ((Panel)brdRightHardnessOptions.Child).Children.OfType<OnOffButton>())
                b.On = Equals(b.Tag, CurrentProject.Proj_RightBaseHardness);
        }

        private void nuShoeSize_ValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            // A cleared value or a missing project is ignored.
            if (nuShoeSize.Value == null || CurrentProject == null) return;
            // Convert.ToByte rounds a fractional size to the nearest whole number (to even on .5)
            // and throws for a value outside 0–255.
            CurrentProject.Proj_ShoeNumber = Convert.ToByte(nuShoeSize.Value);
            isDirty = true;
        }

        #endregion

        #region Scene mouse: measuring tools and torsion spheres

        /// <summary>The zone whose points the surface tool is placing, and the next point's index.</summary>
        private string surfaceGuid;
        private int surfacePointIndex;

        /// <summary>A measuring tool of the left bar (imgHeight, imgDistance, …) becomes the scene's tool.</summary>
        private void imgTool_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The tool is the sender's name without its three-letter prefix, in lower case:
            // "imgHeight" gives "height".
            SelectTool(((FrameworkElement)sender).Name.Substring(3).ToLower());
        }

        /// <summary>
        /// A press selects the scene's foot; on a torsion zone it selects the zone (ZoneClick), on
        /// a torsion sphere it starts moving the sphere.
        /// </summary>
        private void scene_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var scene = (CustomModel)sender;
            // The foot is selected before the button is checked, so any press, a right click
            // included, selects it.
            SelectedScene = scene.Tag.ToString();
            // Only a left press with no active action mode goes on to the entity tests.
            if (e.ChangedButton != MouseButton.Left || scene.ActionMode != actionType.None) return;
            var p = devDept.Graphics.RenderContextUtility.ConvertPoint(scene.GetMousePosition(e));
            int index = scene.GetEntityUnderMouseCursor(p);
            // A press on nothing, or on an untagged entity, only selects the foot.
            if (index < 0 || scene.Entities[index].EntityData == null) return;
            var ent = scene.Entities[index];
            if (ent.EntityData.ToString().StartsWith("t-zone-"))
                brdApplyTorsion.Visibility = TorsionHelper.ZoneClick(scene, ent) ? Visibility.Visible : Visibility.Collapsed;
            else if (ent.EntityData.ToString().StartsWith("t-sphere-"))
            {
                TorsionHelper.ActivateSphere(ent, scene);
                // The sphere is kept in activeEntity, and the pressed point projected onto the XY
                // plane is kept in moveFrom; scene_MouseMove moves the sphere from there.
                activeEntity = ent;
                scene.ScreenToPlane(p, xyzPlane, out moveFrom);
                scene.Invalidate();
            }
        }

        /// <summary>Moves the active torsion sphere with the mouse; with the height tool, shows the height under the cursor.</summary>
        private void scene_MouseMove(object sender, MouseEventArgs e)
        {
            var scene = (CustomModel)sender;
            var p = devDept.Graphics.RenderContextUtility.ConvertPoint(scene.GetMousePosition(e));
            // Every move is projected onto the XY plane, for both the drag and the height label.
            scene.ScreenToPlane(p, xyzPlane, out Point3D moveTo);
            if (activeEntity != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // The sphere moves by the difference since the last point, and moveFrom then takes
                // the new point: moving from (10, 5) to (12, 5) shifts it by (2, 0).
                TorsionHelper.MoveSphere(scene, activeEntity, Vector3D.Subtract(moveTo, moveFrom));
                moveFrom = moveTo;
                scene.Entities.Regen();
                scene.Invalidate();
            }
            else if (selectedTool == SelectedTool.MyHeight && scene.Entities.Count > 0)
            {
                // The old labels are hidden before the new one is shown, so only one height shows
                // at a time.
                heightHelper.HideLabels(scene);
                heightHelper.ShowLabel(scene, scene.Entities[0], moveTo);
            }
        }

        /// <summary>Ends a sphere's move, or places the selected tool's point (the surface tool until a right click).</summary>
        private void scene_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var scene = (CustomModel)sender;
            // Ending a drag wins: no tool point is placed on the same release.
            if (activeEntity != null)
            {
                TorsionHelper.InactivateSphere(activeEntity);
                activeEntity = null;
                scene.Invalidate();
                return;
            }
            switch (selectedTool)
            {
                // The distance, angle, height and label tools each place one set of points and
                // then go back to no tool.
                case SelectedTool.Distance: AddDistancePoints(e, scene); selectedTool = SelectedTool.None; break;
                case SelectedTool.Angle: AddAnglePoints(e, scene); selectedTool = SelectedTool.None; break;
                case SelectedTool.Height: AddHeightPoint(e, scene); selectedTool = SelectedTool.None; break;
                case SelectedTool.Label: AddLabelPoint(e, scene); selectedTool = SelectedTool.None; break;
                case SelectedTool.Surface:
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        // The first left click of a zone creates its 8-character ID.
                        if (string.IsNullOrEmpty(surfaceGuid)) surfaceGuid = Guid.NewGuid().ToString().Substring(0, 8);
                        scene.ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint(scene.GetMousePosition(e)), xyzPlane, out Point3D point);
                        // Each left click adds one point, and the index counts up from 0.
                        AddCustomShape(point, surfaceGuid, surfacePointIndex++);
                    }
                    else if (e.ChangedButton == MouseButton.Right)
                    {
                        selectedTool = SelectedTool.None;
                        // The zone's points are the entities whose tag ends with "-surface-point-"
                        // and the zone's ID.
                        var points = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString().EndsWith("-surface-point-" + surfaceGuid)).ToList();
                        // A surface needs at least three points; with fewer, the points are
                        // removed and no surface is made.
                        if (points.Count > 2)
                            AddZoneSurface(points.OrderBy(ro => int.Parse(ro.EntityData.ToString().Split('-')[0])).Select(ro => { ((Mesh)ro).GetArea(out Point3D centroid); return new CustomPoint3D(centroid.X, centroid.Y, 0); }).ToList(), surfaceGuid);
                        else
                            points.ForEach(ro => scene.Entities.Remove(ro));
                        scene.Invalidate();
                        // The ID and the index are reset, so the next zone starts fresh.
                        surfaceGuid = null;
                        surfacePointIndex = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the effect of a torsion applier to the selected foot's base, the base before it
        /// kept in the foot's undo list as the other corrections do.
        /// </summary>
        private void ucTorsionApplier_ApplyTorsion(object sender, double delta)
        {
            // Maps each of the nine applier controls to its effect code and TorsionHelper method;
            // a sender that is not one of them makes the lookup below throw KeyNotFoundException.
            var torsions = new Dictionary<object, Tuple<string, Action<Model, double>>>
            {
                { ucSupination, Tuple.Create<string, Action<Model, double>>("supination-effect", TorsionHelper.Supination) },
                { ucPronation, Tuple.Create<string, Action<Model, double>>("pronation-effect", TorsionHelper.Pronation) },
                { ucSupinatorFullLength, Tuple.Create<string, Action<Model, double>>("supination-full-effect", TorsionHelper.FullLengtSupinator) },
                { ucPronatorFullLength, Tuple.Create<string, Action<Model, double>>("pronation-full-effect", TorsionHelper.FullLengthPronator) },
                { ucSupinatorFrontal, Tuple.Create<string, Action<Model, double>>("supination-frontal-effect", TorsionHelper.SupinationFrontalEffect) },
                { ucPronatorFrontal, Tuple.Create<string, Action<Model, double>>("pronation-frontal-effect", TorsionHelper.PronationFrontalEffect) },
                { ucSupinatorBack, Tuple.Create<string, Action<Model, double>>("supination-back-effect", TorsionHelper.SupinationBackEffect) },
                { ucPronatorBack, Tuple.Create<string, Action<Model, double>>("pronation-back-effect", TorsionHelper.PronationBackEffect) },
                { ucHeelEffect, Tuple.Create<string, Action<Model, double>>("heel-effect", TorsionHelper.HeelEffect) },
            };
            var warpedBase = ActiveScene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "warped-base");
            // Without a base in the selected scene nothing is applied or traced.
            if (warpedBase == null) return;
            var torsion = torsions[sender];
            // The code is set before the trace and the trace runs before the effect, so the undo
            // list holds the base as it was, with the applier's current value as the previous
            // value.
            TorsionHelper.ActiveEffectCode = torsion.Item1;
            TraceWarpedBase(warpedBase, delta, ((ucTorsionApplier)sender).CurrentValue);
            torsion.Item2(ActiveScene, delta);
            // The torsion values are shown again after the effect.
            ShowTorsionValues();
            ActiveScene.Entities.Regen();
            ActiveScene.Invalidate();
        }

        #endregion

        #region Saving

        /// <summary>Saves both scenes in the project folder (Left.eye, Right.eye), with the project's picture when asked.</summary>
        private void SaveProjectToDisk(bool withScreenShot)
        {
            try
            {
                // The folder is created if it does not exist yet.
                Directory.CreateDirectory(projectPath);
                sceneLeft.SaveFile(Path.Combine(projectPath, "Left.eye"));
                sceneRight.SaveFile(Path.Combine(projectPath, "Right.eye"));
                // The picture keeps the feet.
                if (withScreenShot) SaveProjectScreenShot(true);
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SaveProjectToDisk", true);
            }
        }

        /// <summary>
        /// Writes ProjectImage.jpg in the project folder, the two feet side by side, which the
        /// report prints; without the feet scans when withFeet is false.
        /// </summary>
        private void SaveProjectScreenShot(bool withFeet)
        {
            try
            {
                var hidden = new List<Entity>();
                // Only scans that are visible now are hidden, so the restore at the end does not
                // show scans that were hidden before.
                if (!withFeet)
                    foreach (var scene in new[] { sceneLeft, sceneRight })
                        hidden.AddRange(scene.Entities.Where(ro => ro.Visible && ro.EntityData != null && ro.EntityData.ToString() == "FootScan"));
                hidden.ForEach(ro => ro.Visible = false);
                // Each render is at least 1 × 1 pixels, so a scene with no size yet still renders.
                using (var left = sceneLeft.RenderToBitmap(new System.Drawing.Size(Math.Max(1, (int)sceneLeft.ActualWidth), Math.Max(1, (int)sceneLeft.ActualHeight))))
                using (var right = sceneRight.RenderToBitmap(new System.Drawing.Size(Math.Max(1, (int)sceneRight.ActualWidth), Math.Max(1, (int)sceneRight.ActualHeight))))
                using (var image = new System.Drawing.Bitmap(left.Width + right.Width, Math.Max(left.Height, right.Height)))
                {
                    using (var g = System.Drawing.Graphics.FromImage(image))
                    {
                        // The white background fills the strip below the shorter render.
                        g.Clear(Color.White);
                        g.DrawImage(left, 0, 0);
                        g.DrawImage(right, left.Width, 0);
                    }
                    Directory.CreateDirectory(projectPath);
                    image.Save(Path.Combine(projectPath, "ProjectImage.jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                // The scans hidden for the picture are shown again.
                hidden.ForEach(ro => ro.Visible = true);
            }
            catch (Exception ex)
            {
                // Errors are reported with false as the last argument, as the other template steps
                // do.
                UserMethods.ParseError(ex, "SaveProjectScreenShot", false);
            }
        }

        #endregion
    }
}

/*
 * Places three marker spheres on a mesh, runs a wrapping step on a scene, and handles foot-scan
 * visibility and an object manipulator for the MainScene control. Methods share state only through
 * EntityData tags: "Bg" marks the foot scan, "Base" the base mesh, and "redpoint", "greenpoint"
 * and "bluepoint" the spheres that AddSphere creates. Wrap reads those tags back, hands the scan,
 * the base and the three sphere points to FootWrap.CreateFootWrap, then loads "smoothed.stl" and
 * shows it next to the scan. The show/hide toggle and the opacity slider drive each other, and
 * each handler applies to both Scene1 and Scene2.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PrideVik.LIB.Wrap;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for MainScene.xaml
    /// </summary>
    public partial class MainScene : UserControl
    {
        /// <summary>
        /// Samples two thin bands of vertices across the mesh, at 65% and 25% of its maximum Y. For
        /// example, with BoxMax.Y = 280, frontLimit is 280 / 4 * 2.6 = 182 and heelLimit is 70.
        /// Each band is the open interval (limit, limit + 1). Min and Max throw
        /// InvalidOperationException if a band holds no vertex, so the mesh must be dense enough
        /// along Y.
        /// </summary>
        private void AddSphere(Model scene, Entity entity, bool left)
        {
            var maxBox = entity.BoxMax;
            var minBox = entity.BoxMin;
            double frontLimit = (maxBox.Y / 4) * 2.6;
            double heelLimit = maxBox.Y /4 ;
            // left1 and right1 are the extreme X values in the front band; left5 and right5 are
            // the extreme X values in the heel band, and heelX is their midpoint.
            var left1 = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1).Min(ro => ro.X);
            var right1 = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1).Max(ro => ro.X);
            var f = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < heelLimit + 1);
            var right5 = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < heelLimit + 1).Max(ro => ro.X);
            var left5 = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < heelLimit + 1).Min(ro => ro.X);
            var heelX = (right5 + left5) / 2;
            // The flag only swaps sides. When left is true, red goes 20 units in from the band's
            // minimum X and green 20 units in from its maximum X; otherwise the two are reversed.
            if (left)
            {
                // The cast truncates toward zero. For example, left1 = -43.7 gives -23.7 and then
                // -23, so the marker X can differ from left1 + 20 by up to one unit.
                int firstOffsetX = (int)(left1 + 20);
                // Z comes from the nearest band vertex at or right of the marker X, lifted by 1 so
                // the sphere sits above the surface.
                var firstPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1 && ro.X >= firstOffsetX).OrderBy(ro => ro.X).First();
                var redSphere = Mesh.CreateSphere(2, 50, 50, Mesh.natureType.Plain);
                redSphere.Translate(firstOffsetX, frontLimit, firstPoint.Z + 1);
                redSphere.EntityData = "redpoint";
                scene.Entities.Add(redSphere, System.Drawing.Color.Red);

                int secondOffsetX = (int)(right1 - 20);
                var secondPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1 && ro.X >= secondOffsetX).OrderBy(ro => ro.X).FirstOrDefault();
                var greenSphere = Mesh.CreateSphere(2, 50, 50, Mesh.natureType.Plain);
                // Green is placed 10 units below the front band in Y, but its Z still comes from a
                // vertex inside the band, and it is lifted by 1 like red.
                greenSphere.Translate(secondOffsetX, frontLimit - 10, secondPoint.Z + 1);
                greenSphere.EntityData = "greenpoint";
                scene.Entities.Add(greenSphere, System.Drawing.Color.Green);
            }
            else
            {
                int firstOffsetX = (int)(right1 - 20);
                var firstPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1 && ro.X >= firstOffsetX).OrderBy(ro => ro.X).First();
                var redSphere = Mesh.CreateSphere(2, 50, 50, Mesh.natureType.Plain);
                redSphere.Translate(firstOffsetX, frontLimit, firstPoint.Z + 1);
                redSphere.EntityData = "redpoint";
                scene.Entities.Add(redSphere, System.Drawing.Color.Red);

                int secondOffsetX = (int)(left1 + 20);
                var secondPoint = entity.Vertices.Where(ro => ro.Y > frontLimit && ro.Y < frontLimit + 1 && ro.X >= secondOffsetX).OrderBy(ro => ro.X).FirstOrDefault();
                var greenSphere = Mesh.CreateSphere(2, 50, 50, Mesh.natureType.Plain);
                greenSphere.Translate(secondOffsetX, frontLimit - 10, secondPoint.Z + 1);
                greenSphere.EntityData = "greenpoint";
                scene.Entities.Add(greenSphere, System.Drawing.Color.Green);
            }

            // The heel sphere's Z is the nearest heel-band vertex at or right of heelX. Unlike red
            // and green, it gets no +1 lift.
            var toeThirdPoint = entity.Vertices.Where(ro => ro.Y > heelLimit && ro.Y < heelLimit + 1 && ro.X >= heelX).OrderBy(ro => ro.X).First();
            var heelSphere = Mesh.CreateSphere(2, 50, 50, Mesh.natureType.Plain);
            heelSphere.Translate(heelX, heelLimit, toeThirdPoint.Z);
            heelSphere.EntityData = "bluepoint";
            scene.Entities.Add(heelSphere, System.Drawing.Color.DodgerBlue);
            // Refreshes whichever of Scene1 or Scene2 is named active, not necessarily the scene
            // parameter.
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);
        }
        /// <summary>
        /// Shifts every vertex of the entity in Z, in place, so its lowest point lands 2 units
        /// below the foot scan vertex found inside the 1 x 1 cell at the entity's XY centre. For
        /// example, with baseMinZ = 5 and a scan vertex at Z = 12, the offset is -7, each vertex
        /// gains 5, and the minimum ends at 10. If no scan vertex falls in that cell, nothing
        /// moves.
        /// </summary>
        private void SetSpherePosition(Entity entity, Model scene)
        {
            var footScan = scene.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "Bg");
            var x = (entity.Vertices.Max(ro => ro.X) + entity.Vertices.Min(ro => ro.X)) / 2;
            var y = (entity.Vertices.Max(ro => ro.Y) + entity.Vertices.Min(ro => ro.Y)) / 2;
            var baseMinZ = entity.Vertices.Min(ro => ro.Z);
            var interseciton = footScan.Vertices.Where(ro => ro.X >= x && ro.X <= x + 1 && ro.Y >= y && ro.Y <= y + 1).FirstOrDefault();
            if (interseciton != null)
            {
                var Z = baseMinZ - interseciton.Z;
                foreach (var z in entity.Vertices)
                {
                    z.Z = z.Z - Z - 2;
                }
            }
        }
        private void btnCutBy_Click(object sender, RoutedEventArgs e)
        {
            // Works on whatever entity sits first in Scene1's collection.
            var entity = Scene1.Entities[0];
            CropFrontFootReshapeToMaxY(Scene1, entity, false);
        }

        private async void lblWrap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The wait indicator stays visible on success because Wrap hides it only at its very
            // end. It is restored here only when neither scene qualifies.
            rbiWait.Visibility = System.Windows.Visibility.Visible;
            lblWrap.Visibility = System.Windows.Visibility.Collapsed;
            // Wrap looks up five tagged entities (three spheres, "Bg" and "Base"), so a scene
            // needs at least five entities before it is wrapped. Each qualifying scene is wrapped
            // in turn, synchronously.
            if (Scene1.Entities.Count < 5 && Scene2.Entities.Count < 5)
            {
                rbiWait.Visibility = System.Windows.Visibility.Collapsed;
                lblWrap.Visibility = System.Windows.Visibility.Visible;
            }
            if (Scene1.Entities.Count >= 5)
            {
                Wrap(Scene1);
            }
            if (Scene2.Entities.Count >= 5)
            {
                Wrap(Scene2);
            }
            reorientScenes = false;
        }

        /// <summary>
        /// Each sphere point is the BoxMax of a radius-2 sphere, so it is the centre offset by +2
        /// on every axis. For example, a sphere at (10, 182, 30) yields (12, 184, 32). A missing
        /// tag yields null from FirstOrDefault before BoxMax is read.
        /// </summary>
        private void Wrap(Model model)
        {
            if (model.Entities.Count == 0)
                return;
            BtnWrap.Opacity = 0;
            Point3D p1 = new Point3D(0, 0, 0);
            Point3D p2 = new Point3D(0, 0, 0);
            Point3D p3 = new Point3D(0, 0, 0);
            Point3D[] points = { p1, p2, p3 };
            points[0] = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "redpoint").BoxMax;
            points[1] = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "greenpoint").BoxMax;
            points[2] = model.Entities.FirstOrDefault(ro => ro.EntityData != null && ro.EntityData.ToString() == "bluepoint").BoxMax;

            FootWrap footwrap = new FootWrap();
            // The scan and base references are taken before the scene is cleared, so they stay
            // usable for CreateFootWrap after removal.
            Mesh footScan = (Mesh)GetFootScan(model);
            Mesh bsMesh = (Mesh)GetBase(model);
            footScan.ColorMethod = colorMethodType.byEntity;
            footScan.Color = System.Drawing.Color.Green;
            bsMesh.ColorMethod = colorMethodType.byEntity;
            bsMesh.Color = System.Drawing.Color.Red;
            // Clearing drops the spheres and the base from the scene, so only the recoloured scan
            // and the loaded STL remain visible afterwards.
            model.Entities.Clear();
            model.Entities.Add(footScan);
            // The last argument is true only for the scene named "Scene1".
            footwrap.CreateFootWrap(footScan, bsMesh, points.ToList(), "", model.Name == "Scene1");
            // The relative path resolves against the process's current working directory.
            ReadSTL readSTL = new ReadSTL(@"smoothed.stl");
            readSTL.DoWork();
            var stlEntity = readSTL.Entities[0];
            stlEntity.ColorMethod = colorMethodType.byEntity;
            stlEntity.Color = System.Drawing.Color.Red;
            model.Entities.Add(stlEntity);
            model.SetView(viewType.Isometric);
            model.Invalidate();
            model.ZoomFit();
            BtnWrap.Opacity = 0;
            BtnWrap.IsEnabled = false;
            PanelShowHideFoot.Visibility = System.Windows.Visibility.Visible;
            PanelOpacityFoot.Visibility = System.Windows.Visibility.Visible;
            // Re-enables and fully shows every child of spItems once a wrap has finished.
            foreach (var item in spItems.Children)
            {
                var tool = (UIElement)item;
                tool.Opacity = 1;
                tool.IsEnabled = true;
            }
            rbiWait.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void rtbShowHideFoot_Click(object sender, RoutedEventArgs e)
        {
            ShowHideFoot(this.Scene1);
            ShowHideFoot(this.Scene2);
        }
        private void Scene_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single right-button click while in edge-selection mode opens the manipulator.
            // Any other mouse down hides it.
            if (ActiveScene.GetMouseClicks(e) == 1 && e.RightButton == MouseButtonState.Pressed && ActiveScene.ActionMode == actionType.EdgeSelection)
            {
                ShowObjectManipulator();
                return;
            }
            HideObjectManipulator();
        }
        /// <summary>
        /// Turns on shadows and edges and makes all nine translate, rotate and scale handles
        /// visible. It then recompiles the UI elements so the handle visibility takes effect.
        /// </summary>
        private void CreateObjectManipulator()
        {
            ActiveScene.Rendered.ShadowMode = shadowType.SimpleOnFloor;
            ActiveScene.Rendered.ShowEdges = true;
            ActiveScene.ObjectManipulator.StyleMode = devDept.Eyeshot.ObjectManipulator.styleType.Solid;
            ActiveScene.ObjectManipulator.ShowDraggedItemOnly = false;
            ActiveScene.ObjectManipulator.TranslateX.Visible = true;
            ActiveScene.ObjectManipulator.TranslateY.Visible = true;
            ActiveScene.ObjectManipulator.TranslateZ.Visible = true;
            ActiveScene.ObjectManipulator.RotateX.Visible = true;
            ActiveScene.ObjectManipulator.RotateY.Visible = true;
            ActiveScene.ObjectManipulator.RotateZ.Visible = true;
            ActiveScene.ObjectManipulator.ScaleX.Visible = true;
            ActiveScene.ObjectManipulator.ScaleY.Visible = true;
            ActiveScene.ObjectManipulator.ScaleZ.Visible = true;
            ActiveScene.CompileUserInterfaceElements();
            ActiveScene.ObjectManipulator.ShowOriginalWhileEditing = false;
            ActiveScene.Invalidate();
            ActiveScene.ObjectManipulator.Apply();
            ActiveScene.Entities.Regen();
        }

        /// <summary>
        /// Mirrors CreateObjectManipulator with edges off and every handle hidden.
        /// </summary>
        private void HideObjectManipulator()
        {
            ActiveScene.Rendered.ShadowMode = shadowType.SimpleOnFloor;
            ActiveScene.Rendered.ShowEdges = false;
            ActiveScene.ObjectManipulator.StyleMode = devDept.Eyeshot.ObjectManipulator.styleType.Solid;
            ActiveScene.ObjectManipulator.ShowDraggedItemOnly = false;
            ActiveScene.CompileUserInterfaceElements();
            ActiveScene.ObjectManipulator.TranslateX.Visible = false;
            ActiveScene.ObjectManipulator.TranslateY.Visible = false;
            ActiveScene.ObjectManipulator.TranslateZ.Visible = false;
            ActiveScene.ObjectManipulator.RotateX.Visible = false;
            ActiveScene.ObjectManipulator.RotateY.Visible = false;
            ActiveScene.ObjectManipulator.RotateZ.Visible = false;
            ActiveScene.ObjectManipulator.ScaleX.Visible = false;
            ActiveScene.ObjectManipulator.ScaleY.Visible = false;
            ActiveScene.ObjectManipulator.ScaleZ.Visible = false;
            ActiveScene.CompileUserInterfaceElements();
            ActiveScene.ObjectManipulator.ShowOriginalWhileEditing = false;
            ActiveScene.Invalidate();
            ActiveScene.ObjectManipulator.Apply();
            ActiveScene.Entities.Regen();
        }

        /// <summary>
        /// Acts as a toggle. If an edit is in progress it cancels it; otherwise it starts editing
        /// only when GetSelectedEntity reports a selection value of 1.
        /// </summary>
        private void ShowObjectManipulator()
        {
            CreateObjectManipulator();
            if (Editing)
            {
                ActiveScene.ObjectManipulator.Cancel();
                Editing = false;
            }
            else
            {
                int selection;
                var selectedEntity = GetSelectedEntity(out selection);
                if (selection == 1)
                {
                    Editing = true;
                    Transformation transformation = null;
                    var applyToPrincipalHalf = true;
                    Point3D pd = null;
                    // An entity carrying a Point3D in EntityData is manipulated from that point,
                    // with applyToPrincipalHalf false. Any other entity starts from the identity
                    // transformation with applyToPrincipalHalf true.
                    if (selectedEntity.EntityData is Point3D)
                    {
                        applyToPrincipalHalf = false;
                        pd = (Point3D)selectedEntity.EntityData;
                    }
                    if (pd != null)
                    {
                        transformation = new devDept.Geometry.Translation(pd.X, pd.Y, pd.Z);
                    }
                    else
                    {
                        transformation = new Identity();
                    }
                    ActiveScene.ObjectManipulator.Enable(transformation, applyToPrincipalHalf);
                }
            }
            ActiveScene.Invalidate();
        }

        /// <summary>
        /// Stores the detected points in the footPoints field and marks each one with a blue
        /// radius-2 sphere. These spheres are tagged "Sphere", so Wrap's lookup for red, green and
        /// blue tags does not find them.
        /// </summary>
        private void Set3Points(bool left)
        {
            Mesh footScan = (Mesh)GetFootScan(ActiveScene);
            footPoints = TriPointDetection.GetFootSpecificPoints(footScan, left);
            footPoints.ForEach((point) =>
            {
                var sphere = Mesh.CreateSphere(2, 25, 25, Mesh.natureType.Plain);
                sphere.Translate(point.X, point.Y, point.Z);
                sphere.EntityData = "Sphere";
                sphere.ColorMethod = colorMethodType.byEntity;
                sphere.Color = System.Drawing.Color.Blue;
                ActiveScene.Entities.Add(sphere);
            });
        }

        /// <summary>
        /// Returns null when no entity carries the tag, and the first match when several do.
        /// </summary>
        private Entity GetFootScan(Model model)
        {
            return model.Entities.FirstOrDefault(x => x.EntityData != null && x.EntityData.ToString() == "Bg");
        }
        private Entity GetBase(Model model)
        {
            return model.Entities.FirstOrDefault(x => x.EntityData != null && x.EntityData.ToString() == "Base");
        }

        private void rtbSliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FootOpacity(Scene1);
            FootOpacity(Scene2);
        }

        private void ShowHideFoot(Model scene)
        {
            if (GetFootScan(scene) == null)
                return;
            // A checked toggle means the scan is hidden.
            GetFootScan(scene).Visible = !rtbShowHideFoot.IsChecked.Value;
            // Setting the slider to 0 or 255 raises ValueChanged whenever the value actually
            // changes, which runs FootOpacity on both scenes. That keeps the slider and the toggle
            // consistent.
            rtbSliderOpacity.Value = rtbShowHideFoot.IsChecked.Value ? 0 : 255;
            scene.Invalidate();
        }
        /// <summary>
        /// Uses the slider value as the alpha channel. For example, 127.6 rounds to 128, and
        /// Color.FromArgb(128, color) keeps the existing RGB. A value of 0 hides the scan and
        /// checks the toggle instead of drawing it fully transparent.
        /// </summary>
        private void FootOpacity(Model scene)
        {
            if (GetFootScan(scene) == null)
                return;
            var opacity = Convert.ToInt32(rtbSliderOpacity.Value);
            if (opacity == 0)
            {
                GetFootScan(scene).Visible = false;
                rtbShowHideFoot.IsChecked = true;
            }
            else
            {
                GetFootScan(scene).Visible = true;
                var color = GetFootScan(scene).Color;
                GetFootScan(scene).Color = System.Drawing.Color.FromArgb(opacity, color);
                rtbShowHideFoot.IsChecked = false;
            }
            scene.Invalidate();
        }

        private void lblWrap_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the wait indicator and forces a redraw on button down, before the button-up
            // handler starts the wrap.
            rbiWait.Visibility = System.Windows.Visibility.Visible;
            this.InvalidateVisual();
        }
    }
}

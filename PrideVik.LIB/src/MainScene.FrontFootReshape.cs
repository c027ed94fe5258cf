/*
 * Reshapes the front of a foot mesh in the active one of two Eyeshot models and rebuilds it as an
 * extruded positive. The button handler first checks that the model holds a "redpoint" and a
 * "greenpoint" marker entity. It then runs a fixed chain: crop the first entity along a plane
 * through the markers and flatten its front, grow a tapered extension from the flattened edge,
 * extrude both meshes in Z, and write the model to a temporary STL. When that asynchronous write
 * finishes, the completion handler clears the model and reloads the file. If the smooth flag is
 * set, it first smooths the boundary and then runs the chain once more. lastPositivePath carries
 * the current file between these steps.
 */
using IxMilia.Stl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using PrideVik.LIB.Classes;
using Telerik.Windows;
using Telerik.Windows.Controls;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Geometry = devDept.Geometry;
using UserControl = System.Windows.Controls.UserControl;

namespace PrideVik.LIB
{
    public partial class MainScene : UserControl
    {
        /// <summary>
        /// Dims and disables every child of spItems, makes BtnWrap transparent without changing its
        /// enabled state, and fully restores BtnBases.
        /// </summary>
        private void ResetTopButtons()
        {
            foreach (var tbSub in spItems.Children)
            {
                (tbSub as UIElement).Opacity = 0.5;
                (tbSub as UIElement).IsEnabled = false;
            }
            BtnWrap.Opacity = 0;
            BtnBases.Opacity = 1;
            BtnBases.IsEnabled = true;
        }

        private void Lbl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked TextBlock's Tag string is passed unchanged to Read3DObjectForBg, and the
            // scan list is then hidden.
            Read3DObjectForBg((sender as System.Windows.Controls.TextBlock).Tag.ToString());
            svScans.Visibility = Visibility.Collapsed;
        }

        private void btnCloseSp_Click(object sender, RoutedEventArgs e)
        {
            btnCloseSp.Visibility = Visibility.Collapsed;
            svScans.Visibility = Visibility.Collapsed;
        }

        private void btnStartScan_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only shows the wait indicator; nothing else starts here.
            rbiWait.Visibility = Visibility.Visible;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var activeModel = ActiveScene.Name == "Scene1" ? Scene1 : Scene2;
            // Markers are found by the ToString of EntityData; without both of them
            // CropFrontFootReshapeToMaxY would read bounds from null entities.
            if (activeModel.Entities.Count > 0
                && activeModel.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "redpoint")
                && activeModel.Entities.Any(ro => ro.EntityData != null && ro.EntityData.ToString() == "greenpoint"))
            {
                double res = 0;
                // Scene1 is treated as the left foot, and Entities[0] of the chosen model is taken
                // as the foot mesh.
                if (ActiveScene.Name == "Scene1")
                { res = CropFrontFootReshapeToMaxY(Scene1, Scene1.Entities[0], true); }
                else
                { res = CropFrontFootReshapeToMaxY(Scene2, Scene2.Entities[0], false); }

                // The value returned by the crop sets how many extrusion rows RemeshFrontFoot
                // builds.
                var rf=RemeshFrontFoot(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, ActiveScene.Name == "Scene1" ? Scene1.Entities[0] : Scene2.Entities[0], res);

                // The cropped foot is extruded first and the new extension second; the save then
                // continues in Scene_WorkCompleted.
                CreatePositive(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, ActiveScene.Name == "Scene1" ? Scene1.Entities[0] : Scene2.Entities[0]);

                CreatePositive(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, rf);
                SaveAndReOpen(ActiveScene.Name == "Scene1" ? Scene1 : Scene2);
            }
        }

        /// <summary>
        /// Runs the same chain as Button_Click but without the marker check, so it needs both
        /// markers and the foot at Entities[0] in the active model.
        /// </summary>
        private void ContinueTransaction()
        {
            double res = 0;
            if (ActiveScene.Name == "Scene1")
            { res = CropFrontFootReshapeToMaxY(Scene1, Scene1.Entities[0], true); }
            else
            { res = CropFrontFootReshapeToMaxY(Scene2, Scene2.Entities[0], false); }

            var rf = RemeshFrontFoot(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, ActiveScene.Name == "Scene1" ? Scene1.Entities[0] : Scene2.Entities[0], res);

            CreatePositive(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, ActiveScene.Name == "Scene1" ? Scene1.Entities[0] : Scene2.Entities[0]);

            CreatePositive(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, rf);
            SaveAndReOpen(ActiveScene.Name == "Scene1" ? Scene1 : Scene2);
        }

        /// <summary>
        /// Cuts the foot with a vertical plane through both markers, then pulls the front vertices
        /// up into a flat edge at the new maximum Y. It returns a row count derived from the
        /// pre-cut length ahead of the red marker.
        /// </summary>
        private double CropFrontFootReshapeToMaxY(Model scene, Entity entity, bool left)
        {
            var zOne = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "redpoint").FirstOrDefault();
            var zTwo = scene.Entities.Where(ro => ro.EntityData != null && ro.EntityData.ToString() == "greenpoint").FirstOrDefault();


            // Captured before the cut, because the cut lowers the maximum Y.
            var initPointY = entity.Vertices.Max(ro => ro.Y);
            var mesh = entity as Mesh;

            // Two corners per marker at Z -50 and 50 give a vertical rectangle passing 1 unit
            // below each marker's top.
            var region = Region.CreatePolygon(new Geometry.Point3D[]{
                new Geometry.Point3D(zOne.BoxMin.X, zOne.BoxMax.Y-1, -50),
                new Geometry.Point3D(zOne.BoxMin.X, zOne.BoxMax.Y-1,50),
                new Geometry.Point3D(zTwo.BoxMin.X, zTwo.BoxMax.Y-1, 50),
                new Geometry.Point3D(zTwo.BoxMin.X, zTwo.BoxMax.Y-1, -50)
                });

            // The right foot lists the same corners in reverse order, which changes the
            // orientation of the polygon used for the cut.
            if (!left)
            {
                region = Region.CreatePolygon(new Geometry.Point3D[]{
                new Geometry.Point3D(zTwo.BoxMin.X, zTwo.BoxMax.Y-1, -50),
                new Geometry.Point3D(zTwo.BoxMin.X, zTwo.BoxMax.Y-1,50),
                new Geometry.Point3D(zOne.BoxMin.X, zOne.BoxMax.Y-1, 50),
                new Geometry.Point3D(zOne.BoxMin.X, zOne.BoxMax.Y-1, -50)
                });
            }

            // Only the region's Plane is used by CutBy; the region is removed from the scene
            // straight after.
            scene.Entities.Add(region);
            mesh.CutBy(region.Plane, true);
            scene.Entities.Remove(region);
            // Flattened vertices snap to this post-cut maximum.
            double maxY = entity.Vertices.Max(ro => ro.Y);

            // Only vertices more than 5 units below the green marker's bottom are excluded. The X
            // bounds come from the remaining vertices, padded by 0.2 on the low side and 0.1 on
            // the high side.
            var minY = zTwo.BoxMin.Y - 5;
            var pointV = mesh.Vertices.Where(ro => ro.Y > minY);
            var minX = pointV.Min(ro => ro.X) - 0.2;
            var maxX = pointV.Max(ro => ro.X) + 0.1;
            double refX = 0;
            if (left)
            {
                // Rows step down from maxY in 0.3 increments, and within each row X steps right in
                // 0.3 increments. Vertices at or above the row and at or left of the sweep
                // position are set to maxY. refX moves to the largest X lifted, so later steps
                // skip vertices left of it.
                for (double k = maxY; k > minY; k -= 0.3)
                {
                    for (double i = minX; i < maxX; i += 0.3)
                    {
                        // A refX of 0 is read as "no lower X bound yet".
                        var gv = mesh.Vertices.Where(ro => (refX!=0?ro.X >= refX:true) && ro.X <= i && ro.Y >= k).ToList();
                        if (gv.Count > 0)
                        {
                            refX = gv.Max(ro => ro.X);
                        }
                        foreach (var ro in gv)
                        {
                            ro.Y = maxY;
                        }
                    }
                }
            }
            else
            {

                // Mirror of the left sweep: X steps down from maxX, and refX tracks the smallest X
                // lifted, so later steps only take vertices strictly left of it.
                for (double k = maxY; k > minY; k -= 0.3)
                {
                    for (double i = maxX; i > minX; i -= 0.3)
                    {
                        var gv = mesh.Vertices.Where(ro => (refX!=0?ro.X < refX:true) && ro.X >= i && ro.Y >= k).ToList();
                        if (gv.Count > 0)
                        {
                            refX = gv.Min(ro => ro.X);
                        }

                        foreach (var ro in gv)
                        {
                            ro.Y = maxY;
                        }
                    }
                }
            }
            RefreshScene(scene, null);
            var oldIni = zOne.BoxMax.Y - 1;
            // Example: initPointY 120 and red marker top 65 give oldIni 64 and a resolution of
            // (120-64)/11 ≈ 5.09.
            double resolution = (initPointY - oldIni) / 11;
            return resolution;
        }

        /// <summary>
        /// Seeds a polyline from vertices within 0.1 of the top Y. Each pass extrudes it 10 units
        /// in +Y, reshapes the newly created edge, merges the strip into one mesh and uses that
        /// edge as the next polyline. With resolution 5.09 the loop runs six times (i = 0 to 5).
        /// </summary>
        private Entity RemeshFrontFoot(Model scene, Entity entity, double resolution)
        {
            var mesh = entity as Mesh;

            var maxY = entity.Vertices.Max(ro => ro.Y);
            var currentLine = new List<Geometry.Point3D>();
            // The polyline follows mesh vertex order.
            foreach (var vert in mesh.Vertices)
            {
                if (vert.Y > maxY - 0.1)
                {
                    currentLine.Add(vert);
                }
            }


            Mesh masterMesh = null;
            var coefY = 10;

            for (int i = 0; i < resolution; i++)
            {
                var newPoints = new List<Geometry.Point3D>();
                // Once a pass yields no new edge, the remaining passes do nothing.
                if (currentLine.Count == 0)
                {

                }
                else
                {
                    var linearP = new LinearPath(currentLine);
                    var exD = linearP.ExtrudeAsMesh(new Vector3D(0, coefY, 0), 0.1, Mesh.natureType.Natural) as Mesh;
                    if (i == 0)
                    {
                        var fr = exD.Vertices.First();
                        var la = exD.Vertices.Last();
                    }
                    else if (i == resolution - 1d)
                    {
                        var fr = exD.Vertices.First();
                        var la = exD.Vertices.Last();
                    }
                    foreach (var entBase in exD.Vertices)
                    {
                        // Vertices not found in the current line are treated as the new far edge
                        // of this strip.
                        if (!currentLine.Contains(entBase))
                        {
                            newPoints.Add(entBase);
                            // Bends the edge back by X²/900, for example 1 unit at X=30 and 4
                            // units at X=60.
                            entBase.Y -= Math.Pow(entBase.X, 2d) / 900d;
                            // The last pass is any i ≥ resolution-1; with resolution 5.09 that is
                            // i=5, whose edge is flattened to Z=0.
                            if (i < resolution - 1d)
                            {
                                // With resolution 5.09, the divisor is 1+3/40.9 ≈ 1.07 at i=0 and
                                // 1+3/0.9 ≈ 4.3 at i=4, so height collapses toward the tip.
                                entBase.Z /= (1 + Math.Abs(3d / ((i + 1) * coefY - resolution * coefY)));
                            }
                            else
                            {
                                entBase.Z = 0;
                            }
                            // Narrows each row slightly; at i=0 with resolution 5.09 the divisor
                            // is 1+3/75.99 ≈ 1.04.
                            entBase.X /= (1 + Math.Abs(3d / ((i - 2) * coefY - resolution * (coefY + 1))));
                        }
                    }

                    if (masterMesh == null)
                    {
                        masterMesh = exD;
                    }
                    else
                    {
                        masterMesh.MergeWith(exD, true, true);
                    }


                    // The next strip starts from the already bent and scaled points.
                    currentLine = newPoints;
                }
            }

            entity.ColorMethod = colorMethodType.byLayer;
            scene.Entities.Add(masterMesh, System.Drawing.Color.LightGray);
            // The original mesh is re-added only if it has left the scene, so it never appears
            // twice.
            if (!scene.Entities.Contains(mesh))
            {
                scene.Entities.Add(mesh,System.Drawing.Color.LightGray);
            }
            return masterMesh;
        }


        /// <summary>
        /// Extrudes the mesh 20 units in +Z and redraws; the entity must be a Mesh.
        /// </summary>
        private void CreatePositive(Model scene, Entity entity)
        {
            (entity as Mesh).ExtrudePlanar(0, 0, 20);



            RefreshScene(scene, null);
        }

        private void SaveAndReOpen(Model scene)
        {
            // The name uses the first four characters of a new GUID under rdvPath.
            lastPositivePath = rdvPath + "\\temp_" + Guid.NewGuid().ToString().Substring(0, 4) + ".stl";
            WriteSTL writeSTL = new WriteSTL(new WriteParams(scene, false), lastPositivePath, false);
            scene.StartWork(writeSTL);
            // The handler is attached after StartWork and removes itself on completion, so each
            // save triggers one reload.
            scene.WorkCompleted += Scene_WorkCompleted;
        }

        /// <summary>
        /// Unsubscribes before anything else, so the second save started by ContinueTransaction
        /// does not fire this call twice. Clearing removes every entity, markers included, before
        /// the file is reloaded. Because smooth is reset first, the second completion takes the
        /// plain reload branch.
        /// </summary>
        private void Scene_WorkCompleted(object sender, WorkCompletedEventArgs e)
        {
            (sender as Model).WorkCompleted -= Scene_WorkCompleted;
            (sender as Model).Entities.Clear();
            RefreshScene(sender as Model, null);
            if (smooth)
            {
                SmoothBoundry(sender as Model);
                smooth = false;
                Read3DObject(lastPositivePath);
                ContinueTransaction();
            }
            else
            {
                Read3DObject(lastPositivePath);
            }
            RefreshScene(sender as Model, null);
        }

        private void SmoothBoundry(Model model)
        {
            // Uses the GUID from its fifth character onward; the smoothed result becomes the new
            // lastPositivePath.
            string outputPath = System.IO.Path.GetDirectoryName(lastPositivePath) + "\\temp_" + Guid.NewGuid().ToString().Substring(4) + ".stl";
            MeshLabHelper.BoundrySmoothing(lastPositivePath, outputPath);
            lastPositivePath = outputPath;
        }

        /// <summary>
        /// Same row-growing scheme as RemeshFrontFoot with different constants: the foot is raised
        /// 20 in Z, the seed takes vertices within 2 of the top, steps are 12, the bend is X²/2000
        /// and the shrink factor is 2. Everything beyond 12 units below the new tip is clamped, and
        /// both meshes always go to Scene1.
        /// </summary>
        private void ConstructFrontFoot(Entity entity, double resolution)
        {
            var maxY = entity.Vertices.Max(ro => ro.Y);
            var mesh = entity as Mesh;
            mesh.Translate(0, 0, 20);
            var currentLine = new List<Geometry.Point3D>();
            foreach (var vert in mesh.Vertices)
            {
                if (vert.Y >= maxY - 2)
                {
                    currentLine.Add(vert);
                }
            }

            Mesh masterMesh = null;
            var coefY = 12;
            for (int i = 0; i < resolution; i++)
            {
                var newPoints = new List<Geometry.Point3D>();
                if (currentLine.Count == 0)
                {

                }
                else
                {
                    var linearP = new LinearPath(currentLine);
                    var exD = linearP.ExtrudeAsMesh(new Vector3D(0, coefY, 0), 0.1, Mesh.natureType.Natural) as Mesh;
                    foreach (var entBase in exD.Vertices)
                    {
                        if (!currentLine.Contains(entBase))
                        {
                            newPoints.Add(entBase);
                            entBase.Y -= Math.Pow(entBase.X, 2d) / 2000d;
                            if (i < resolution - 1d)
                            {
                                entBase.Z /= 1 + Math.Abs(2d / ((i + 1) * coefY - resolution * coefY));
                            }
                            else
                            {
                                entBase.Z = 0;
                            }
                            // Unlike RemeshFrontFoot, this divisor uses i+1; at i=0 with
                            // resolution 5 it is 1+2/53 ≈ 1.04.
                            entBase.X /= 1 + Math.Abs(2d / ((i + 1) * coefY - resolution * (coefY + 1)));
                        }
                    }

                    if (masterMesh == null)
                    {
                        masterMesh = exD;
                    }
                    else
                    {
                        masterMesh.MergeWith(exD, true, true);
                    }


                    currentLine = newPoints;
                }
            }
            var maxNew = masterMesh.Vertices.Max(ro => ro.Y);

            foreach (var vert in masterMesh.Vertices)
            {
                // Example: with a new top of 200, every vertex above 188 is set to 188, which
                // squares off the tip.
                if (vert.Y > maxNew - 12)
                {
                    vert.Y = maxNew - 12;
                }
            }

            Scene1.Entities.Add(masterMesh, System.Drawing.Color.LightGray);
            Scene1.Entities.Add(mesh, System.Drawing.Color.LightGray);


            Scene1.ZoomFit();
        }


        /// <summary>
        /// Drops the mesh so its lowest Z becomes 0, then cuts it with a rotated polygon placed at
        /// the lower Y of its leftmost and rightmost vertices above 62.5% of BoxMax.Y. It returns a
        /// step size: BoxMax.Y 240 gives pivotY 150 and a return value of 7.5.
        /// </summary>
        private double CutFrontFoot(Entity entity)
        {
            var boxMax = entity.BoxMax;
            var boxMin = entity.BoxMin;

            foreach (var vert in entity.Vertices)
            {
                // The expression reduces to subtracting boxMin.Z.
                vert.Z -= boxMax.Z - (boxMax.Z - boxMin.Z);
            }
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);

            Mesh mesh = entity as Mesh;



            var pivotY = (boxMax.Y / 4) * 2.5;
            var minYEnt = mesh.Vertices.Min(ro => ro.Y);
            var allVert = mesh.Vertices.ToList();
            var selected = mesh.Vertices.Where(ro => ro.Y >= pivotY).ToList();
            var minXValue = selected.Min(ro => ro.X);
            var first = selected.Where(ro => ro.X == minXValue).First();
            var tp1 = new Geometry.Point3D(minXValue + 20, boxMax.Y, 1);
            var maxXValue = selected.Max(ro => ro.X);
            var second = selected.Where(ro => ro.X == maxXValue).First();
            var tp2 = new Geometry.Point3D(maxXValue - 20, boxMax.Y, 1);
            // The lower of the two extreme vertices' Y sets the cut height.
            var choosedY = first.Y > second.Y ? second.Y : first.Y;
            var plane = new Geometry.Plane(new Vector3D(first.X, first.Y));
            var pr = Region.CreatePolygon(new Geometry.Point3D[]
            {
                new Geometry.Point3D(-500,choosedY,0),tp1,tp2,new Geometry.Point3D(500, choosedY, 0)
            });

            // 1.5708 rad is about 90°, turning the polygon about an axis parallel to X at choosedY
            // and Z=0.
            pr.Rotate(1.5708, new Geometry.Point3D(-100, choosedY, 0), new Geometry.Point3D(100, choosedY, 0));
            Scene1.Entities.Add(pr);
            mesh.CutBy(pr.Plane, true);
            Scene1.Entities.Remove(pr);
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);
            var srv = (boxMax.Y - pivotY) / 12;
            return srv;

        }


        /// <summary>
        /// Turns the mesh half a revolution about Y, drops its lowest Z to 0, and cuts with a plane
        /// tilted across X. The plane rises from Z 8 to 14 between X -100 and 100 for the left
        /// foot, and the reverse for the right.
        /// </summary>
        private void CutForPositive(Entity entity, bool left)
        {
            entity.Rotate(Math.PI, Vector3D.AxisY);
            Scene1.Invalidate();
            Scene1.Entities.Regen();

            var boxMax = entity.BoxMax;
            var boxMin = entity.BoxMin;

            foreach (var vert in entity.Vertices)
            {
                vert.Z -= boxMax.Z - (boxMax.Z - boxMin.Z);
            }

            Mesh mesh = entity as Mesh;



            var pr = new Geometry.Plane(new Vector3D(-100, 0, 0));
            var pr2 = Region.CreatePolygon(new Geometry.Point3D[]
            {
                new Geometry.Point3D(-100,0,left?8:14),new Geometry.Point3D(-100,100,left?8:14),new Geometry.Point3D(100,100,left?14:8),new Geometry.Point3D(100,0,left?14:8)
            });
            Scene1.Entities.Add(pr2);
            mesh.CutBy(pr2.Plane, true);
            Scene1.Entities.Remove(pr2);
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, null);

        }

    }
}

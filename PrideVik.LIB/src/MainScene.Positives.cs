/*
 * Reshapes a mesh entity shown in an Eyeshot scene by editing its vertices directly: it shifts the
 * mesh so its lowest Z is 0, cuts or flattens everything above a fixed fraction of its height,
 * lowers the top vertices along parabolic curves, and extrudes the result 30 units in Z. A further
 * variant turns the mesh's vertices into a point cloud and fills a rectangular grid of points
 * below the top edge. A demo method builds a coloured height-field surface. All methods share the
 * Scene1, Scene2 and ActiveScene fields of the partial class, and each stage ends with
 * RefreshScene so the vertex edits are regenerated and redrawn.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrideVik.LIB
{
    /// <summary>
    /// Interaction logic for MainScene.xaml
    /// </summary>
    public partial class MainScene : UserControl
    {
        private void CreatePositiveFromCurve(Entity entity, bool left)
        {
            #region First Test Curve (add a plane and do something)

            // Bounds are read once, before any vertex moves, so later steps compare against the
            // original box even after the mesh is cut and reshaped.
            Point3D entityMax = entity.BoxMax;
            Point3D entityMin = entity.BoxMin;
            #region Fix entity.Vertices for plane calculation and move it to right position
            foreach (var vertex in entity.Vertices)
                vertex.Z = vertex.Z - (entityMax.Z - (entityMax.Z - entityMin.Z)); // Move to 0 ;Z plane with Fixed size (entityMax.Z - entityMin.Z)
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);
            #endregion

            #region New Test
            // DEFINE GENERAL MODEL PROPERTIES

            Mesh mesh = entity as Mesh;

            // This is 65% of the top Y; with entityMax.Y = 200 it gives 130.
            double deviceY = (entityMax.Y / 4) * 2.6;

            var u = entity.Vertices.Min(ro => ro.Y);

            // Get total points
            var total_entity_Points = entity.Vertices.ToList();
            // These are the vertices at or above that height; if there are none, the Min on the
            // next line throws InvalidOperationException.
            var centrepoint = entity.Vertices.Where(ro => ro.Y >= deviceY).ToList();

            var d = centrepoint.Min(ro => ro.X);
            // Matching on exact X cannot miss, because d was taken from this same list.
            var point1 = centrepoint.First(ro => ro.X == d);
            // This is the top corner of the cutting polygon, 20 units in from the leftmost high
            // vertex; point21 mirrors it 20 units in from the rightmost.
            var point11 = new Point3D(d + 20, entityMax.Y, 1);
            var a = centrepoint.Max(ro => ro.X);
            var point2 = centrepoint.First(ro => ro.X == a);
            var point21 = new Point3D((a - 20), entityMax.Y, 1);

            // v is the lower Y of the two extreme high vertices, and the polygon's base edge sits
            // at that height.
            var v = point1.Y > point2.Y ? point2.Y : point1.Y;

            Plane plane_plate = new Plane(new Vector3D(point1.X, point1.Y, 0));

            // The four corners form a trapezoid whose base runs from X = -500 to 500 at height v
            // and whose top is the inset pair at entityMax.Y.
            Region curveLine = Region.CreatePolygon(new Point3D(-500, v, 0), point11, point21, new Point3D(500, v, 0));
            // 1.5708 radians is a quarter turn about a line parallel to X at height v, which
            // stands the region on that line so its plane cuts the mesh there.
            curveLine.Rotate(1.5708, new Point3D(-100, v, 0), new Point3D(100, v, 0));

            Scene1.Entities.Add(curveLine);

            // mesh and entity are the same object, so the cut changes the entity itself; the
            // region is added to the scene only while the cut runs.
            mesh.CutBy(curveLine.Plane, true);

            Scene1.Entities.Remove(curveLine);

            // h is the highest Y left after the cut, and it serves as the floor for all the
            // shaping below.
            var h = mesh.Vertices.Max(ro => ro.Y);

            // A 1.5-unit tolerance gathers the ragged vertices the cut leaves just under the new
            // top.
            var nearTopVertices = mesh.Vertices.Where(ro => ro.Y >= (h - 1.5)).ToList();

            var opn = mesh.Vertices.OrderByDescending(ro => ro.Y).ToList();
            point1.Y = entityMax.Y;
            // The near-top vertices are snapped to h first so df can collect them as one row
            // sorted by X; they are then raised to the original top.
            foreach (var vertex in nearTopVertices)
            {
                vertex.Y = h;
            }
            var df = nearTopVertices.Where(rt => rt.Y == h).OrderBy(ro => ro.X).ToList();

            foreach (var vertex in nearTopVertices)
            {
                vertex.Y = entityMax.Y;
            }
            var v13 = centrepoint.Max(ro => ro.X);
            var v31 = centrepoint.Min(ro => ro.X);
            // vc is the midpoint of the high vertices' X range; for X from -40 to 40 it is 0.
            var vc = (v13 + v31) / 2;
            var mutiple = 4;
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                if (left)
                {
                    #region Left
                    // Vertices at or above h are lowered by (X/4)^2 on the vc side and by
                    // ((X+30)/4)^2 below it, never dropping under h; for example, Y=200, X=20,
                    // h=150 gives 200-25=175, while X=60 gives 200-225 < h, so Y=150.
                    if (mesh.Vertices[i].Y >= h)
                    {
                        if (mesh.Vertices[i].X >= vc)
                        {
                            if ((mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2))) >= h) // top cut protection
                            {
                                mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2));
                            }
                            else
                            {
                                mesh.Vertices[i].Y = h;
                            }

                        }
                        else if (mesh.Vertices[i].X < vc)
                        {
                            if ((mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2))) >= h) // top cut protection
                            {
                                mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2));
                            }
                            else
                            {
                                mesh.Vertices[i].Y = h;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Right
                    // The same parabolic lowering and the same clamp at h are applied here as in
                    // the left branch.
                    if (mesh.Vertices[i].Y >= h)
                    {
                        if (mesh.Vertices[i].X >= vc)
                        {
                            if ((mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2))) >= h) // top cut protection
                            {
                                mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2));
                            }
                            else
                            {
                                mesh.Vertices[i].Y = h;
                            }

                        }
                        else if (mesh.Vertices[i].X < vc)
                        {
                            if ((mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2))) >= h) // top cut protection
                            {
                                mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2));
                            }
                            else
                            {
                                mesh.Vertices[i].Y = h;
                            }
                        }
                    }
                    #endregion
                }

            }
            #region ToBase
            foreach (var vertex in mesh.Vertices)
            {
                // A band of X from vc-12 to vc+15 (exclusive) is pushed back to the original top,
                // provided the vertices lie above h+1 and below entityMax.Y.
                if (vertex.Y > h + 1 && vertex.X > (vc - 12) && vertex.X < (vc + 15) && vertex.Y < entityMax.Y)
                {
                    vertex.Y = entityMax.Y;
                }
            }
            #endregion

            // Extrusion happens last, so it sweeps the finished profile 30 units along Z.
            mesh.ExtrudePlanar(0, 0, 30);

            #endregion
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);
            #endregion
        }
        private void CreatePositiveTestModifyExistingSurface(Entity entity)
        {

            #region Second Test Modify Existing Surface

            Point3D entityMax = entity.BoxMax;
            Point3D entityMin = entity.BoxMin;

            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);

            // DEFINE GENERAL MODEL PROPERTIES
            var mesh = entity as Mesh;

            // This variant flattens at 70% of the top Y instead of cutting with a plane; with
            // entityMax.Y = 200, the pivot line is 140.
            var velf = mesh.Vertices.Min(ro => ro.Y);
            var psuedoRes = mesh.GetArea(out var center);


            var totalPoints = mesh.Vertices.ToList();
            double pivotYLine = (entityMax.Y / 4) * 2.8;
            // The list is captured before any edits, so a and s at the end use the original X
            // values of the high vertices.
            var centrepoint = mesh.Vertices.Where(ro => ro.Y >= pivotYLine).ToList();

            var cordmaxY = entityMax.Y;
            var cordpivotY = pivotYLine;
            var cordmaxX = entityMax.X;
            var cordminX = entityMin.X;

            var minimumXFromPointsAboveLine = centrepoint.Min(ro => ro.X);

            var d = mesh.Vertices.Where(ro => ro.Y >= pivotYLine).First();

            // High vertices are first pulled down to the pivot line and given the Z of the first
            // high vertex d.
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                if (mesh.Vertices[i].Y >= pivotYLine)
                {
                    mesh.Vertices[i].Y = pivotYLine;
                    mesh.Vertices[i].Z = d.Z;
                }

            }
            // Every vertex the previous loop pulled to pivotYLine still passes the >= test, so
            // they all move to entityMax.Y with X and Z rounded by Convert.ToInt32, which rounds
            // halves to even.
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                if (mesh.Vertices[i].Y >= pivotYLine)
                {
                    mesh.Vertices[i] = new Point3D(Convert.ToInt32(mesh.Vertices[i].X), entityMax.Y, Convert.ToInt32(mesh.Vertices[i].Z));
                }
            }


            // The leftmost X below the pivot bounds the top; vertices at least 10 units above the
            // pivot are clamped so they never lie left of it.
            var rFindTheMostLeft = mesh.Vertices.Where(ro => ro.Y <= pivotYLine).Min(ro => ro.X);
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                if (mesh.Vertices[i].Y >= pivotYLine + 10 && mesh.Vertices[i].X < rFindTheMostLeft)
                {
                    mesh.Vertices[i] = new Point3D(rFindTheMostLeft, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                }
            }

            // Vertices sitting exactly on the original top Y are flattened onto Z = 0.
            foreach (var vertex in mesh.Vertices.Where(ro => ro.Y == entityMax.Y))
            {
                vertex.Z = 0;
            }

            #region Before
            var a = centrepoint.Max(ro => ro.X);
            var s = centrepoint.Min(ro => ro.X);
            var v = (a + s) / 2;
            var mutiple = 4;
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                if (mesh.Vertices[i].Y >= pivotYLine)
                {
                    if (mesh.Vertices[i].X >= v)
                    {
                        // The parabolic lowering matches the first method, but the floor is
                        // pivotYLine and the test is strict >, so a vertex landing exactly on the
                        // line is set to it.
                        if ((mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2))) > pivotYLine) // top cut protection
                        {
                            mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow(mesh.Vertices[i].X / mutiple, 2));
                        }
                        else
                        {
                            mesh.Vertices[i].Y = pivotYLine;
                        }

                    }
                    else if (mesh.Vertices[i].X < v)
                    {
                        if ((mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2))) > pivotYLine) // top cut protection
                        {
                            mesh.Vertices[i].Y = mesh.Vertices[i].Y - (Math.Pow((mesh.Vertices[i].X + 30) / mutiple, 2));
                        }
                        else
                        {
                            mesh.Vertices[i].Y = pivotYLine;
                        }
                    }
                }
            }
            #region ToBase
            foreach (var vertex in mesh.Vertices)
            {
                // The same X band around v as in the first method is raised back to the original
                // top Y.
                if (vertex.Y > pivotYLine && vertex.X > (v - 12) && vertex.X < (v + 15) && vertex.Y < entityMax.Y)
                {
                    vertex.Y = entityMax.Y;
                }
            }
            #endregion

            mesh.ExtrudePlanar(0, 0, 30);

            #endregion
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, entity);
            #endregion
        }

        private void CreatePositivePointCloud(Entity entity)
        {
            double pivotYLine = 0;
            // Rotating half a turn about Y flips X and Z, so the bounds read next are those of the
            // rotated entity.
            entity.Rotate(Math.PI, Vector3D.AxisY);
            Scene1.Invalidate();
            Scene1.Entities.Regen();
            Point3D entityMax = entity.BoxMax;
            Point3D entityMin = entity.BoxMin;
            #region Fix entity.Vertices for plane calculation and move it to right position
            foreach (var vertex in entity.Vertices)
                vertex.Z = vertex.Z - (entityMax.Z - (entityMax.Z - entityMin.Z)); // Move to 0 ;Z plane with Fixed size (entityMax.Z - entityMin.Z)
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, null);
            #endregion

            #region New data ready

            #region Old area engine
            Mesh mesh = entity as Mesh;
            Point3D center; // The result will be placed in center.
            // The area result and center are computed from the rotated mesh.
            var psuedoRes = mesh.GetArea(out center);
            #endregion

            #region INDEX
            List<Point3D> newEntityTestCut = mesh.Vertices.ToList();

            // With entityMax.Y = 200, the pivot is 140; only this row range is filled with points
            // below.
            pivotYLine = (entityMax.Y / 4) * 2.8; // NEW
            var centrepoint = mesh.Vertices.Where(ro => ro.Y >= pivotYLine).ToList();

            var cordmaxY = entityMax.Y;
            var cordpivotY = pivotYLine;
            var cordmaxX = entityMax.X;
            var cordminX = entityMin.X;

            var minimumXFromPointsAboveLine = centrepoint.Min(ro => ro.X);
            #endregion

            #region Filter points and fill the area below the top
            Predicate<Point3D> found = FindFrontFootVertices;
            // Every point with Y > 0 is removed, so only vertices at or below Y = 0 remain; if
            // none remain, Max on maxY throws.
            newEntityTestCut.RemoveAll(found);

            Scene1.Entities.Clear();
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, null);

            var maxY = newEntityTestCut.Max(ro => ro.Y);
            // The filter keeps every point because maxY is their maximum, so the edges are the
            // overall X extremes of what remains.
            var leftEdge = newEntityTestCut.Where(ro => ro.Y <= maxY).Min(ro => ro.X);
            var rightEdge = newEntityTestCut.Where(ro => ro.Y <= maxY).Max(ro => ro.X);

            // Rows run at each integer Y from the truncated pivot to below entityMax.Y, and
            // columns step by 1 from leftEdge at Z = 20; for a width of 35.5, i runs 0..35, giving
            // 36 points per row.
            for (int j = (int)pivotYLine; j < entityMax.Y; j++)
            {
                for (int i = 0; i < rightEdge - leftEdge; i++)
                {
                    newEntityTestCut.Add(new Point3D(i + leftEdge, j, 20));
                }
            }
            #endregion

            var cloud = new PointCloud(newEntityTestCut).ConvertToFastPointCloud();
            Scene1.Entities.Add(cloud);
            RefreshScene(ActiveScene.Name == "Scene1" ? Scene1 : Scene2, null);

            #endregion
        }

        /// <summary>
        /// Serves as the RemoveAll predicate above, marking points with positive Y.
        /// </summary>
        public bool FindFrontFootVertices(Point3D point = null)
        {
            return point.Y > 0;
        }



        private void RefreshScene(Model scene, Entity entity = null)
        {
            // Regen rebuilds the entities' graphics data after the vertex edits, then both
            // invalidations request a redraw.
            scene.Entities.Regen();
            scene.InvalidateVisual();
            scene.Invalidate();
        }
        private void AddSurface()
        {
            #region Points
            List<PointRGB> vertsPoints = new List<PointRGB>(2500) // Create PointRGB vertices
            {
            };

            Mesh mesh = new Mesh();
            mesh.NormalAveragingMode = Mesh.normalAveragingType.None;
            // The grid has 50 by 50 vertices with x and y from 0 to 9.8 in steps of 0.2, and z =
            // 4*sin(r)/r, where r is the distance from the origin.
            for (int columns = 0; columns < 50; columns++)
            {
                for (int rows = 0; rows < 50; rows++)
                {
                    double x = rows / 5.0, y = columns / 5.0, z = 0;
                    // At the origin r is 0, so z stays 0 there instead of dividing by zero.
                    if (Math.Sqrt(x * x + y * y) != 0)
                        z = (4 * Math.Sin(Math.Sqrt(x * x + y * y))) / Math.Sqrt(x * x + y * y);

                    // Red falls with y, green falls with x, and blue is -z*50; each value is
                    // clamped to 0..255 before the byte cast, so x=2 gives green 215, and positive
                    // z gives blue 0.
                    int yc = (int)(255 - y * 20), xc = (int)(255 - x * 20), zc = (int)(-z * 50);

                    Utility.LimitRange(0, ref yc, 255);
                    Utility.LimitRange(0, ref xc, 255);
                    Utility.LimitRange(0, ref zc, 255);
                    vertsPoints.Add(new PointRGB(x, y, z, (byte)yc, (byte)xc, (byte)zc));
                }
            }
            #endregion
            #region Coord
            List<SmoothTriangle> tris = new List<SmoothTriangle>(4802)
            {
            };
            for (int columns = 0; columns < 49; columns++)
            {
                for (int rows = 0; rows < 49; rows++)
                {
                    // Vertex (rows, columns) has index rows + columns*50, and each grid cell is
                    // split into two triangles, giving 49*49*2 = 4802, which matches the list
                    // capacity.
                    tris.Add(new SmoothTriangle(rows + columns * 50, rows + columns * 50 + 1,
                        rows + (columns + 1) * 50 + 1));
                    tris.Add(new SmoothTriangle(rows + columns * 50, rows + (columns + 1) * 50 + 1,
                        rows + (columns + 1) * 50));
                }
            }
            #endregion
            // Vertices and triangles are assigned before the mesh is added, so the scene
            // regenerates it with both in place.
            mesh.Vertices = vertsPoints.ToArray();
            mesh.Triangles = tris.ToArray();
            Scene1.Entities.Add(mesh);

            Scene1.ZoomFit();
            Scene1.Invalidate();
        }
    }
}

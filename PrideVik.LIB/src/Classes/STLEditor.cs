/*
 * Edits triangle meshes. CropStl and GeometricOperations rewrite the STL file at the stored path
 * using IxMilia.Stl and g3, while the static members work on an Eyeshot Model instead. An instance
 * keeps only a path and a label. The label names CropStl's output, <foot>.stl in the path's
 * directory, and GeometricOperations writes smoothed.stl in that same directory. CreatePositive
 * flips, rebases and extrudes the scene's first entity, and SavePositive exports the scene as STL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using g3;
using IxMilia.Stl;

namespace PrideVik.LIB.Classes
{
    public class STLEditor
    {
        private string stlPath;
        private String foot;

        public STLEditor(string _stlPath, string _foot)
        {
            stlPath = _stlPath;
            foot = _foot;
        }

        /// <summary>
        /// Drops triangles reaching above Z = -10, lowers remaining vertices above -12 to -12, and
        /// replaces &lt;foot&gt;.stl with the result. If the removal leaves no triangles, Min
        /// throws, and that failure, like every other one here, goes to ParseError.
        /// </summary>
        internal void CropStl()
        {
            try
            {
                System.Threading.Thread.Sleep(3000);
                using (FileStream fs = new FileStream(stlPath, FileMode.Open))
                {
                    StlFile stl = StlFile.Load(fs);
                    List<StlTriangle> tris = stl.Triangles.ToList();
                    stl.Triangles.Clear();
                    Predicate<StlTriangle> isAbove = FindTriangle;
                    tris.RemoveAll(isAbove);
                    float minY = tris.Min(ro => ro.Vertex1.Y);
                    float maxY = tris.Max(ro => ro.Vertex1.Y);
                    float minX = tris.Min(ro => ro.Vertex1.X);
                    float maxX = tris.Max(ro => ro.Vertex1.X);
                    float minZ = tris.Min(ro => ro.Vertex1.Z);
                    float maxZ = tris.Max(ro => ro.Vertex1.Z);
                    List<StlTriangle> toRemove = new List<StlTriangle>();
                    List<StlTriangle> toAdd = new List<StlTriangle>();

                    foreach (StlTriangle triangle in tris)
                    {
                        // Triangles with any vertex between -12 and -10 are replaced by the
                        // clamped copy built below.
                        if (((triangle.Vertex1.Z) > -12f) || ((triangle.Vertex2.Z) > -12f) || (triangle.Vertex3.Z > -12f))
                        {
                            toRemove.Add(triangle);
                            // Example: Z values -11, -13 and -10.5 become -12, -13 and -12, while
                            // X, Y and the original normal are kept unchanged.
                            StlVertex ve = new StlVertex()
                            {
                                X = triangle.Vertex1.X,
                                Y = triangle.Vertex1.Y,
                                Z = triangle.Vertex1.Z > -12f ? -12f : triangle.Vertex1.Z
                            };
                            StlVertex ve1 = new StlVertex()
                            {
                                X = triangle.Vertex2.X,
                                Y = triangle.Vertex2.Y,
                                Z = triangle.Vertex2.Z > -12f ? -12f : triangle.Vertex2.Z
                            };
                            StlVertex ve2 = new StlVertex()
                            {
                                X = triangle.Vertex3.X,
                                Y = triangle.Vertex3.Y,
                                Z = triangle.Vertex3.Z > -12f ? -12f : triangle.Vertex3.Z
                            };
                            StlTriangle modif = new StlTriangle(triangle.Normal, ve, ve1, ve2);
                            toAdd.Add(modif);
                        }
                    }
                    // Removal waits until after the loop because a List cannot change while
                    // foreach enumerates it.
                    foreach (var a in toRemove)
                    {
                        tris.Remove(a);
                    }
                    tris.AddRange(toAdd);
                    stl.Triangles.AddRange(tris);
                    // The temp file is written while the source stream is still open, and the old
                    // file is replaced only after both streams are closed.
                    using (FileStream file = new FileStream(Path.GetDirectoryName(stlPath) + "\\" + foot + "_Temp.stl", FileMode.Create))
                    {
                        stl.Save(file, false);
                    }
                }
                System.Threading.Thread.Sleep(2000);
                // The target name comes from the label, not from stlPath's own file name, so
                // stlPath itself is overwritten only when it is named <foot>.stl.
                File.Delete(Path.GetDirectoryName(stlPath) + "\\" + foot + ".stl");
                File.Copy(Path.GetDirectoryName(stlPath) + "\\" + foot + "_Temp.stl", Path.GetDirectoryName(stlPath) + "\\" + foot + ".stl");
                File.Delete(Path.GetDirectoryName(stlPath) + "\\" + foot + "_Temp.stl");
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "CropSTL", true);
            }
        }

        /// <summary>
        /// Nothing is caught here, so a file that yields no mesh fails at Meshes[0] and the
        /// exception reaches the caller.
        /// </summary>
        internal void GeometricOperations()
        {
            ReadOptions readOptions = new ReadOptions();
            WriteOptions writeOptions = new WriteOptions { bWriteBinary = true };
            DMesh3Builder meshBuilder = new DMesh3Builder();
            StandardMeshReader.ReadFile(stlPath, readOptions, meshBuilder);
            DMesh3 aCylinder = meshBuilder.Meshes[0];
            aCylinder = SmoothMesh(aCylinder);

            using (StandardMeshWriter writer = new StandardMeshWriter())
            {
                List<WriteMesh> writes = new List<WriteMesh>();
                // SmoothMesh alters and returns the same DMesh3 instance, so Meshes[0] holds the
                // collapsed mesh.
                WriteMesh point = new WriteMesh(meshBuilder.Meshes[0]);
                writes.Add(point);
                _ = writer.Write(Path.GetDirectoryName(stlPath) + "\\smoothed.stl", writes, writeOptions);

            }
        }

        private DMesh3 SmoothMesh(DMesh3 mesh)
        {
            List<Index4i> edges = mesh.Edges().ToList();
            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].d > 2000)
                {
                    edges[i].Set(edges[i].a, edges[i].b, edges[i].c, 20);
                }
            }
            // Needs at least 1001 edges, else the indexing throws. g3 keeps vertex a and removes
            // b, and the returned result is ignored.
            mesh.CollapseEdge(edges[1000].a, edges[1000].b, out DMesh3.EdgeCollapseInfo collapseInfo);

            return mesh;
        }

        /// <summary>
        /// True when any vertex is strictly above Z = -10. For example, Z values -15, -9.5 and -20
        /// give true, while -15, -10 and -20 give false.
        /// </summary>
        public static bool FindTriangle(StlTriangle triangle)
        {
            return (((triangle.Vertex1.Z) > -10f) || ((triangle.Vertex2.Z) > -10f) || (triangle.Vertex3.Z > -10f));
        }

        /// <summary>
        /// Only Scene.Entities[0] is used. If it is not a Mesh, the as cast gives null and
        /// ExtrudePlanar throws.
        /// </summary>
        public static void CreatePositive(Model Scene)
        {
            Entity entity = Scene.Entities[0];
            // A half turn about Y maps (x, y, z) to (-x, y, -z), and the regen below lets BoxMax
            // and BoxMin reflect the rotation.
            entity.Rotate(Math.PI, Vector3D.AxisY);

            Scene.Invalidate();
            Scene.Entities.Regen();

            var maxPoint = entity.BoxMax;
            var minPoint = entity.BoxMin;

            foreach (Point3D p in entity.Vertices)
            {
                // The offset reduces to minPoint.Z, so the lowest vertex lands at Z = 0. For
                // example, bounds of -40..5 become 0..45.
                p.Z -= maxPoint.Z - ((maxPoint.Z - minPoint.Z));
            }


            entity.RegenMode = regenType.CompileOnly;
            entity.Translate(20, -150, 0);

            Mesh mesh = entity as Mesh;
            mesh.ExtrudePlanar(0, 0, 30);
            entity.RegenMode = regenType.CompileOnly;
            entity.Regen(0);
            Scene.Entities.Regen();

            Scene.InvalidateVisual();

            Scene.Invalidate();
            Scene.ZoomFit();
        }

        /// <summary>
        /// Exceptions raised while setting the view or starting the write are swallowed, so the
        /// caller receives no sign of failure.
        /// </summary>
        internal static void SavePositive(Model scene, string stlPath)
        {
            try
            {
                scene.ZoomFit();
                scene.SetView(viewType.Top);
                devDept.Eyeshot.Translators.WriteParams writeParams = new devDept.Eyeshot.Translators.WriteParams(scene, false);

                devDept.Eyeshot.Translators.WriteSTL writeStl = new devDept.Eyeshot.Translators.WriteSTL(writeParams, stlPath, false);
                scene.StartWork(writeStl);
            }
            catch (Exception) { }
        }
    }
}

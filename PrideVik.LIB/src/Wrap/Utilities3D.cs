/*
 * Provides two mesh helpers. SmoothFile runs the external meshlabserver with a Laplacian filter
 * script to turn processed.stl into smoothed.stl, both in the assembly folder. BuildDMesh copies
 * an Eyeshot Mesh into a g3 DMesh3, can remesh it, and builds an AABB tree over the result for
 * spatial queries.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using g3;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace PrideVik.LIB.Wrap
{
    public class Utilities3D
    {
        /// <summary>
        /// Read once when the class is first used. It must end in a separator, because file names
        /// are appended to it directly.
        /// </summary>
        static string MeshLabRoot = PrideVik.LIB.Classes.Tools.MeshLabRoot;

        public static void SmoothFile(string path)
        {
            string cmd;

            string filter = MeshLabRoot + @"LaplacianFilter.mlx";

            // Both file names are fixed in the assembly folder. Each path is wrapped in quotes so
            // spaces survive argument parsing.
            cmd = @"-i """ + GetAssemblyLocation() + @"processed.stl"" -o """ + GetAssemblyLocation() + @"smoothed.stl"" -s """ + filter + @"""";
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = MeshLabRoot + "meshlabserver.exe";
            startInfo.Arguments = cmd;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();
            // Blocks until meshlabserver exits, so smoothed.stl is fully written before the method
            // returns.
            process.WaitForExit();
        }

        public static string GetAssemblyLocation()
        {
            var codeBase = Assembly.GetAssembly(typeof(Wrap.FootWrap)).Location;
            // The trailing backslash lets callers append file names directly.
            return Path.GetDirectoryName(codeBase) + @"\";
        }

        public static (DMesh3, DMeshAABBTree3) BuildDMesh(Mesh mesh, double remeshEdgeLength = 0d)
        {
            var stemp = new SimpleMesh();
            // Uses flat arrays with three entries per vertex or triangle. For example, vertex k =
            // 2 fills indices 6, 7 and 8.
            double[] verts = new double[mesh.Vertices.Length * 3];
            int[] tris = new int[mesh.Triangles.Length * 3];

            for (int k = 0; k < mesh.Vertices.Length; ++k)
            {
                var v = mesh.Vertices[k];
                verts[k * 3] = v.X;
                verts[k * 3 + 1] = v.Y;
                verts[k * 3 + 2] = v.Z;
            }

            for (int k = 0; k < mesh.Triangles.Length; k++)
            {
                var m = mesh.Triangles[k];
                tris[k * 3] = m.V1;
                tris[k * 3 + 1] = m.V2;
                tris[k * 3 + 2] = m.V3;
            }
            stemp.Vertices.Initialize(verts);
            stemp.Triangles.Initialize(tris);

            // apply remeshing if desired

            var mesh2 = new DMesh3(stemp);
            // An edge length of 0 skips remeshing. Otherwise three basic passes move edges toward
            // the target length while preventing normal flips.
            if (remeshEdgeLength != 0d)
            {
                var remeshOp = new Remesher(mesh2);
                remeshOp.PreventNormalFlips = true;
                remeshOp.SetTargetEdgeLength(remeshEdgeLength);
                for (int k = 0; k < 3; ++k)
                {
                    remeshOp.BasicRemeshPass();
                }
            }

            // build spatial data structure
            var data = new DMeshAABBTree3(mesh2);
            // Built after remeshing, so the tree indexes the final triangles of mesh2.
            data.Build(DMeshAABBTree3.BuildStrategy.TopDownMidpoint, DMeshAABBTree3.ClusterPolicy.Default);
            return (mesh2, data);
        }
    }
}

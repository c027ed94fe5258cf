// Stand-in for g3.StandardMeshReader: reads an STL (ASCII or binary) or OBJ file into a mesh of
// the builder. STL corners that stand at the same place are joined.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace g3
{
    public class StandardMeshReader
    {
        public static IOReadResult ReadFile(string path, ReadOptions options, DMesh3Builder builder)
        {
            if (!File.Exists(path)) return new IOReadResult(IOCode.FileAccessError, "file not found");
            string ext = Path.GetExtension(path).ToLowerInvariant();
            DMesh3 mesh = new DMesh3();
            // This stub reads only .obj and .stl, where geometry3Sharp also reads OFF, and from an
            // OBJ file it keeps only vertex positions and faces, dropping normals, texture
            // coordinates and groups.
            if (ext == ".obj") ReadObj(path, mesh);
            else if (ext == ".stl") ReadStl(File.ReadAllBytes(path), mesh);
            else return new IOReadResult(IOCode.UnknownFormatError, "format not supported");
            builder.Meshes.Add(mesh);
            return new IOReadResult(IOCode.Ok, "");
        }

        private static void ReadObj(string path, DMesh3 mesh)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string[] f = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                if (f[0] == "v") mesh.AppendVertex(new Vector3d(D(f[1]), D(f[2]), D(f[3])));
                else if (f[0] == "f")
                {
                    int[] idx = new int[f.Length - 1];
                    for (int i = 1; i < f.Length; i++)
                    {
                        int k = int.Parse(f[i].Split('/')[0], CultureInfo.InvariantCulture);
                        idx[i - 1] = k < 0 ? mesh.VertexCount + k : k - 1;
                    }
                    for (int i = 1; i < idx.Length - 1; i++) mesh.AppendTriangle(idx[0], idx[i], idx[i + 1]);
                }
            }
        }

        private static void ReadStl(byte[] data, DMesh3 mesh)
        {
            List<Vector3d> corners = new List<Vector3d>();
            if (data.Length >= 84 && 84L + 50L * BitConverter.ToInt32(data, 80) == data.Length)
            {
                int count = BitConverter.ToInt32(data, 80);
                for (int i = 0; i < count; i++)
                    for (int k = 0; k < 3; k++)
                    {
                        int o = 84 + i * 50 + 12 + k * 12;
                        corners.Add(new Vector3d(BitConverter.ToSingle(data, o), BitConverter.ToSingle(data, o + 4), BitConverter.ToSingle(data, o + 8)));
                    }
            }
            else
            {
                foreach (string raw in Encoding.ASCII.GetString(data).Split('\n'))
                {
                    string[] f = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length == 4 && f[0] == "vertex") corners.Add(new Vector3d(D(f[1]), D(f[2]), D(f[3])));
                }
            }
            Dictionary<(double, double, double), int> index = new Dictionary<(double, double, double), int>();
            int[] tri = new int[3];
            for (int i = 0; i + 2 < corners.Count; i += 3)
            {
                for (int k = 0; k < 3; k++)
                {
                    Vector3d c = corners[i + k];
                    if (!index.TryGetValue((c.x, c.y, c.z), out int v)) index[(c.x, c.y, c.z)] = v = mesh.AppendVertex(c);
                    tri[k] = v;
                }
                mesh.AppendTriangle(tri[0], tri[1], tri[2]);
            }
        }

        private static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    }
}

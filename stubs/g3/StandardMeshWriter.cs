// Stand-in for g3.StandardMeshWriter: writes meshes as one STL (binary or ASCII) or OBJ file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace g3
{
    public class StandardMeshWriter : IDisposable
    {
        /// <summary>
        /// Of the options this stub reads only bWriteBinary and writes only .obj and .stl, where
        /// geometry3Sharp's writer also writes OFF and adds normals or colours when the options
        /// ask.
        /// </summary>
        public IOWriteResult Write(string path, List<WriteMesh> meshes, WriteOptions options)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            List<Vector3d[]> tris = meshes.SelectMany(m => m.Mesh.Triangles().Select(t => new[] { m.Mesh.GetVertex(t.a), m.Mesh.GetVertex(t.b), m.Mesh.GetVertex(t.c) })).ToList();
            if (ext == ".obj")
            {
                StringBuilder v = new StringBuilder(), f = new StringBuilder();
                int offset = 1;
                foreach (WriteMesh m in meshes)
                {
                    foreach (Vector3d p in m.Mesh.Vertices()) v.AppendFormat(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", p.x, p.y, p.z);
                    foreach (Index3i t in m.Mesh.Triangles()) f.AppendFormat(CultureInfo.InvariantCulture, "f {0} {1} {2}\n", t.a + offset, t.b + offset, t.c + offset);
                    offset += m.Mesh.VertexCount;
                }
                File.WriteAllText(path, v.ToString() + f);
            }
            else if (ext != ".stl") return new IOWriteResult(IOCode.FormatNotSupportedError, "format not supported");
            else if (options.bWriteBinary)
            {
                using (BinaryWriter w = new BinaryWriter(File.Create(path)))
                {
                    w.Write(new byte[80]);
                    w.Write(tris.Count);
                    foreach (Vector3d[] t in tris)
                    {
                        Vector3d n = (t[1] - t[0]).Cross(t[2] - t[0]).Normalized;
                        w.Write((float)n.x); w.Write((float)n.y); w.Write((float)n.z);
                        foreach (Vector3d p in t) { w.Write((float)p.x); w.Write((float)p.y); w.Write((float)p.z); }
                        w.Write((ushort)0);
                    }
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder("solid mesh\n");
                foreach (Vector3d[] t in tris)
                {
                    Vector3d n = (t[1] - t[0]).Cross(t[2] - t[0]).Normalized;
                    sb.AppendFormat(CultureInfo.InvariantCulture, "facet normal {0} {1} {2}\nouter loop\n", n.x, n.y, n.z);
                    foreach (Vector3d p in t) sb.AppendFormat(CultureInfo.InvariantCulture, "vertex {0} {1} {2}\n", p.x, p.y, p.z);
                    sb.Append("endloop\nendfacet\n");
                }
                sb.Append("endsolid mesh\n");
                File.WriteAllText(path, sb.ToString());
            }
            return new IOWriteResult(IOCode.Ok, "");
        }

        public void Dispose() { }
    }
}

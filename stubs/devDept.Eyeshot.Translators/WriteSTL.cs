// Stand-in for devDept.Eyeshot.Translators.WriteSTL: writes the meshes as one STL file, binary
// unless ascii is asked.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class WriteSTL : MeshWriter
    {
        private readonly bool ascii;

        public WriteSTL(WriteParams writeParams, string fileName, bool ascii = false) : base(writeParams, fileName) { this.ascii = ascii; }

        public override void DoWork()
        {
            List<Point3D[]> tris = Triangles().ToList();
            if (ascii)
            {
                StringBuilder sb = new StringBuilder("solid model\n");
                foreach (Point3D[] t in tris)
                {
                    Vector3D n = Normal(t);
                    sb.AppendFormat(CultureInfo.InvariantCulture, "facet normal {0} {1} {2}\nouter loop\n", n.X, n.Y, n.Z);
                    foreach (Point3D p in t) sb.AppendFormat(CultureInfo.InvariantCulture, "vertex {0} {1} {2}\n", p.X, p.Y, p.Z);
                    sb.Append("endloop\nendfacet\n");
                }
                sb.Append("endsolid model\n");
                File.WriteAllText(FileName, sb.ToString());
                return;
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(FileName)))
            {
                w.Write(new byte[80]);
                w.Write(tris.Count);
                foreach (Point3D[] t in tris)
                {
                    Vector3D n = Normal(t);
                    w.Write((float)n.X); w.Write((float)n.Y); w.Write((float)n.Z);
                    foreach (Point3D p in t) { w.Write((float)p.X); w.Write((float)p.Y); w.Write((float)p.Z); }
                    w.Write((ushort)0);
                }
            }
        }

        private static Vector3D Normal(Point3D[] t)
        {
            Vector3D n = Vector3D.Cross(t[1] - t[0], t[2] - t[0]);
            n.Normalize();
            return n;
        }
    }
}

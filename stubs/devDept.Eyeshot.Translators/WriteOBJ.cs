// Stand-in for devDept.Eyeshot.Translators.WriteOBJ: writes the meshes as one OBJ file.
using System.Globalization;
using System.IO;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class WriteOBJ : MeshWriter
    {
        public WriteOBJ(WriteParams writeParams, string fileName) : base(writeParams, fileName) { }

        public override void DoWork()
        {
            StringBuilder v = new StringBuilder(), f = new StringBuilder();
            int n = 0;
            foreach (Point3D[] t in Triangles())
            {
                foreach (Point3D p in t) v.AppendFormat(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", p.X, p.Y, p.Z);
                f.AppendFormat(CultureInfo.InvariantCulture, "f {0} {1} {2}\n", n + 1, n + 2, n + 3);
                n += 3;
            }
            File.WriteAllText(FileName, v.ToString() + f);
        }
    }
}

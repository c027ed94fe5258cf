// Stand-in for devDept.Eyeshot.Translators.ReadSTL: reads an STL file (binary or ASCII) into one mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class ReadSTL : ReadFileAsync
    {
        public ReadSTL(string fileName) : base(fileName) { }

        public override void DoWork()
        {
            byte[] data = File.ReadAllBytes(FileName);
            List<Point3D> v = new List<Point3D>();
            List<IndexTriangle> t = new List<IndexTriangle>();
            if (IsBinary(data))
            {
                int count = BitConverter.ToInt32(data, 80);
                for (int i = 0; i < count; i++)
                {
                    int o = 84 + i * 50 + 12;
                    for (int k = 0; k < 3; k++)
                        v.Add(new Point3D(BitConverter.ToSingle(data, o + k * 12), BitConverter.ToSingle(data, o + k * 12 + 4), BitConverter.ToSingle(data, o + k * 12 + 8)));
                    t.Add(new IndexTriangle(3 * i, 3 * i + 1, 3 * i + 2));
                }
            }
            else
            {
                foreach (string raw in Encoding.ASCII.GetString(data).Split('\n'))
                {
                    string line = raw.Trim();
                    if (!line.StartsWith("vertex", StringComparison.OrdinalIgnoreCase)) continue;
                    string[] f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    v.Add(new Point3D(double.Parse(f[1], CultureInfo.InvariantCulture), double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture)));
                    if (v.Count % 3 == 0) t.Add(new IndexTriangle(v.Count - 3, v.Count - 2, v.Count - 1));
                }
            }
            Mesh mesh = new Mesh(v, t, Mesh.natureType.Plain);
            mesh.Weld();
            Entities = new Entity[] { mesh };
        }

        private static bool IsBinary(byte[] data)
        {
            if (data.Length < 84) return false;
            int count = BitConverter.ToInt32(data, 80);
            return 84L + 50L * count == data.Length;
        }
    }
}

// Stand-in for devDept.Eyeshot.Translators.ReadOBJ: reads the vertices and faces of an OBJ file
// into one mesh (polygons are fanned into triangles).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    public class ReadOBJ : ReadFileAsync
    {
        public ReadOBJ(string fileName) : base(fileName) { }
        /// <summary>
        /// loadMaterials is ignored here, so no material file is read, unlike Eyeshot's ReadOBJ,
        /// which loads the file's materials when asked.
        /// </summary>
        public ReadOBJ(string fileName, bool loadMaterials) : base(fileName) { }
        public ReadOBJ(string fileName, bool loadMaterials, Mesh.edgeStyleType edgeStyle) : base(fileName) { this.edgeStyle = edgeStyle; }

        private readonly Mesh.edgeStyleType edgeStyle = Mesh.edgeStyleType.Sharp;

        public override void DoWork()
        {
            List<Point3D> v = new List<Point3D>();
            List<IndexTriangle> t = new List<IndexTriangle>();
            foreach (string raw in File.ReadAllLines(FileName))
            {
                string[] f = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                if (f[0] == "v")
                    v.Add(new Point3D(double.Parse(f[1], CultureInfo.InvariantCulture), double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture)));
                else if (f[0] == "f")
                {
                    int[] idx = new int[f.Length - 1];
                    for (int i = 1; i < f.Length; i++)
                    {
                        int k = int.Parse(f[i].Split('/')[0], CultureInfo.InvariantCulture);
                        idx[i - 1] = k < 0 ? v.Count + k : k - 1;
                    }
                    for (int i = 1; i < idx.Length - 1; i++) t.Add(new IndexTriangle(idx[0], idx[i], idx[i + 1]));
                }
            }
            Entities = new Entity[] { new Mesh(v, t, Mesh.natureType.Plain) { EdgeStyle = edgeStyle } };
        }
    }
}

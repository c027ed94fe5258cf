// Stand-in for IxMilia.Stl.StlFile: an STL file's name and triangles; Load reads ASCII or binary
// STL, Save writes either.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace IxMilia.Stl
{
    /// <summary>
    /// Load copies the whole stream into memory and treats it as binary only when its length is
    /// exactly 84 bytes plus 50 for each triangle counted at byte 80 (two triangles give 84 + 100 =
    /// 184 bytes). Anything else is parsed as ASCII line by line, and a facet is kept only if it
    /// ends with exactly three vertex lines. Save writes either ASCII text or an 80-byte header,
    /// the count and 50-byte records.
    /// </summary>
    public class StlFile
    {
        public string SolidName { get; set; }
        public List<StlTriangle> Triangles { get; } = new List<StlTriangle>();

        public static StlFile Load(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] data = ms.ToArray();
            StlFile file = new StlFile();
            if (data.Length >= 84 && 84L + 50L * BitConverter.ToInt32(data, 80) == data.Length)
            {
                file.SolidName = Encoding.ASCII.GetString(data, 0, 80).TrimEnd('\0', ' ');
                int count = BitConverter.ToInt32(data, 80);
                for (int i = 0; i < count; i++)
                {
                    int o = 84 + i * 50;
                    float F(int k) => BitConverter.ToSingle(data, o + 4 * k);
                    file.Triangles.Add(new StlTriangle(new StlNormal(F(0), F(1), F(2)), new StlVertex(F(3), F(4), F(5)), new StlVertex(F(6), F(7), F(8)), new StlVertex(F(9), F(10), F(11))));
                }
                return file;
            }
            StlNormal normal = new StlNormal();
            List<StlVertex> corners = new List<StlVertex>();
            foreach (string raw in Encoding.ASCII.GetString(data).Split('\n'))
            {
                string[] f = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0) continue;
                float P(int k) => float.Parse(f[k], CultureInfo.InvariantCulture);
                switch (f[0].ToLowerInvariant())
                {
                    case "solid": file.SolidName = f.Length > 1 ? string.Join(" ", f, 1, f.Length - 1) : null; break;
                    case "facet": normal = new StlNormal(P(2), P(3), P(4)); corners.Clear(); break;
                    case "vertex": corners.Add(new StlVertex(P(1), P(2), P(3))); break;
                    case "endfacet":
                        if (corners.Count == 3) file.Triangles.Add(new StlTriangle(normal, corners[0], corners[1], corners[2]));
                        break;
                }
            }
            return file;
        }

        public void Save(Stream stream, bool asAscii = true)
        {
            if (asAscii)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("solid ").Append(SolidName).Append('\n');
                foreach (StlTriangle t in Triangles)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "facet normal {0:e} {1:e} {2:e}\n  outer loop\n", t.Normal.X, t.Normal.Y, t.Normal.Z);
                    foreach (StlVertex v in new[] { t.Vertex1, t.Vertex2, t.Vertex3 })
                        sb.AppendFormat(CultureInfo.InvariantCulture, "    vertex {0:e} {1:e} {2:e}\n", v.X, v.Y, v.Z);
                    sb.Append("  endloop\nendfacet\n");
                }
                sb.Append("endsolid ").Append(SolidName).Append('\n');
                byte[] text = Encoding.ASCII.GetBytes(sb.ToString());
                stream.Write(text, 0, text.Length);
                return;
            }
            BinaryWriter w = new BinaryWriter(stream);
            byte[] header = new byte[80];
            Encoding.ASCII.GetBytes(SolidName ?? "", 0, Math.Min(80, (SolidName ?? "").Length), header, 0);
            w.Write(header);
            w.Write(Triangles.Count);
            foreach (StlTriangle t in Triangles)
            {
                w.Write(t.Normal.X); w.Write(t.Normal.Y); w.Write(t.Normal.Z);
                foreach (StlVertex v in new[] { t.Vertex1, t.Vertex2, t.Vertex3 }) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); }
                w.Write((ushort)0);
            }
            w.Flush();
        }
    }
}

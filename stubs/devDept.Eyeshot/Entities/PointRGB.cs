// Stand-in for devDept.Eyeshot.Entities.PointRGB: a point with its own colour.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class PointRGB : Point3D
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public PointRGB(double x, double y, double z, byte r, byte g, byte b) : base(x, y, z) { R = r; G = g; B = b; }

        public PointRGB(double x, double y, double z, System.Drawing.Color color) : this(x, y, z, color.R, color.G, color.B) { }

        public override object Clone() => new PointRGB(X, Y, Z, R, G, B);
    }
}

// Stand-in for devDept.Eyeshot.Entities.LinearDim: a dimension of the distance between two points
// along its plane's X axis, with its text options. Nothing is drawn.
using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class LinearDim : Entity
    {
        public Plane Plane { get; }
        public double TextHeight { get; set; }
        public int Precision { get; set; } = 2;
        public string TextSuffix { get; set; } = "";
        public double TextGap { get; set; }
        public bool Billboard { get; set; }
        public Color TextColor { get; set; } = Color.Black;

        /// <summary>The dimension of the first and second points, its line passing through dimLinePosition.</summary>
        public LinearDim(Plane plane, Point3D first, Point3D second, Point3D dimLinePosition, double textHeight)
        {
            Plane = plane; TextHeight = textHeight;
            Vertices = new[] { (Point3D)first.Clone(), (Point3D)second.Clone(), (Point3D)dimLinePosition.Clone() };
        }

        /// <summary>The measured distance, along the plane's X axis.</summary>
        public double Value => Math.Abs(Vector3D.Dot(Vertices[1] - Vertices[0], Plane.AxisX));

        public string Text => Math.Round(Value, Precision) + TextSuffix;

        public override object Clone()
        {
            LinearDim d = new LinearDim(Plane, Vertices[0], Vertices[1], Vertices[2], TextHeight) { Precision = Precision, TextSuffix = TextSuffix, TextGap = TextGap, Billboard = Billboard, TextColor = TextColor };
            CopyTo(d);
            return d;
        }
    }
}

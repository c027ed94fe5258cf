// Stand-in for devDept.Eyeshot.Labels.Label: a text shown over the scene at a point.
using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    public class Label
    {
        public object LabelData { get; set; }
        public Point3D AnchorPoint { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Color FillColor { get; set; } = Color.Transparent;
        public bool Visible { get; set; } = true;
        public bool Selected { get; set; }

        public Label() { }
        public Label(Point3D anchorPoint, string text, Font font, Color color)
        {
            AnchorPoint = anchorPoint; Text = text; Font = font; Color = color;
        }
    }
}

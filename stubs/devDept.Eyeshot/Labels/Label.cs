// Stand-in for devDept.Eyeshot.Labels.Label: a text shown over the scene at a point.
using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    public class Label
    {
        public object LabelData { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        /// <summary>The text's colour, a WPF brush (the constructors take a System.Drawing colour).</summary>
        public System.Windows.Media.Brush Color { get; set; } = System.Windows.Media.Brushes.Black;
        public Color FillColor { get; set; } = System.Drawing.Color.Transparent;
        public bool Visible { get; set; } = true;
        public bool Selected { get; set; }

        public Label() { }
        public Label(Point3D anchorPoint, string text, Font font, Color color)
        {
            Text = text; Font = font;
            Color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }
    }
}

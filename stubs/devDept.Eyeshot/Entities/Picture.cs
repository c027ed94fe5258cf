// Stand-in for devDept.Eyeshot.Entities.Picture: an image laid on a plane, width by height.
using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    public class Picture : Entity
    {
        [NonSerialized] private Image image;
        public Image Image { get => image; set => image = value; }
        public bool Lighted { get; set; }
        public bool DrawEdge { get; set; } = true;
        public double Width { get; }
        public double Height { get; }
        public Plane Plane { get; }

        public Picture(Plane plane, double width, double height, Image image, bool lighted = true)
        {
            Plane = plane; Width = width; Height = height; Image = image; Lighted = lighted;
            Vertices = new[] { plane.PointAt(0, 0), plane.PointAt(width, 0), plane.PointAt(width, height), plane.PointAt(0, height) };
        }

        private Picture(Picture p) : this(p.Plane, p.Width, p.Height, p.Image, p.Lighted)
        {
            Vertices = Copy(p.Vertices);
        }

        public override object Clone()
        {
            Picture p = new Picture(this);
            CopyTo(p);
            return p;
        }
    }
}

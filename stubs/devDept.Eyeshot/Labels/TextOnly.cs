// Stand-in for devDept.Eyeshot.Labels.TextOnly: a label with no leader.
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    public class TextOnly : Label
    {
        public TextOnly(Point3D anchorPoint, string text, Font font, Color color) : base(anchorPoint, text, font, color) { }
    }
}

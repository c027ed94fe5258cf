// Stand-in for devDept.Eyeshot.Labels.LeaderAndText: a label drawn with a leader at an offset from its point.
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    public class LeaderAndText : Label
    {
        public Vector2D Offset { get; set; }

        public LeaderAndText(Point3D anchorPoint, string text, Font font, Color color, Vector2D offset) : base(anchorPoint, text, font, color)
        {
            Offset = offset;
        }
    }
}

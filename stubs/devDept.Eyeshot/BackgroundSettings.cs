// Stand-in for devDept.Eyeshot.BackgroundSettings: a viewport's background style and image.
using System.Drawing;

namespace devDept.Eyeshot
{
    public class BackgroundSettings
    {
        public backgroundStyleType StyleMode { get; set; } = backgroundStyleType.Solid;
        public Image Image { get; set; }
        public Color TopColor { get; set; } = Color.White;
    }
}

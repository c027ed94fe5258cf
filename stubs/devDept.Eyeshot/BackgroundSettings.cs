// Stand-in for devDept.Eyeshot.BackgroundSettings: a viewport's background style and image (a WPF
// element of the viewport, as the code casts it).
using System.Drawing;

namespace devDept.Eyeshot
{
    public class BackgroundSettings : System.Windows.UIElement
    {
        public backgroundStyleType StyleMode { get; set; } = backgroundStyleType.Solid;
        public System.Windows.Media.ImageSource Image { get; set; }
    }
}

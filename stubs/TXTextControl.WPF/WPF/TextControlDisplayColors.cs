// Stand-in for the display colours of TX Text Control's TXTextControl.WPF.TextControl.
using System.Windows.Media;

namespace TXTextControl.WPF
{
    public class TextControlDisplayColors
    {
        public Color DesktopColor { get; set; } = Colors.LightGray;
        public Color DarkShadowColor { get; set; } = Colors.Gray;
        public Color LightShadowColor { get; set; } = Colors.Silver;
    }
}

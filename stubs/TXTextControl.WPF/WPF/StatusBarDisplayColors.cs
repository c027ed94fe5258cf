// Stand-in for the display colours of TX Text Control's TXTextControl.WPF.StatusBar.
using System.Windows.Media;

namespace TXTextControl.WPF
{
    public class StatusBarDisplayColors
    {
        public Color BackColorBottom { get; set; }
        public Color BackColorMiddle { get; set; }
        public Color BackColorTop { get; set; }
        public Color FrameColor { get; set; }
        public Color SeparatorColorLight { get; set; }
        public Color SeparatorColorDark { get; set; }
        public Color ForeColor { get; set; }
    }
}

// Stand-in for the display colours of TX Text Control's TXTextControl.WPF.RulerBar.
using System.Windows.Media;

namespace TXTextControl.WPF
{
    public class RulerBarDisplayColors
    {
        public Color GradientBackColor { get; set; }
        public Color BackColor { get; set; }
    }
}

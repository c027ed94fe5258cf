// Stand-in for TX Text Control's TXTextControl.WPF.RulerBar: a plain strip (the stand-in editor has no ruler).
using System.Windows.Controls;

namespace TXTextControl.WPF
{
    public class RulerBar : Border
    {
        public RulerBarDisplayColors DisplayColors { get; } = new RulerBarDisplayColors();
    }
}

// Stand-in for TX Text Control's TXTextControl.WPF.StatusBar: a plain WPF status bar.
namespace TXTextControl.WPF
{
    public class StatusBar : System.Windows.Controls.Primitives.StatusBar
    {
        public StatusBarDisplayColors DisplayColors { get; } = new StatusBarDisplayColors();
    }
}

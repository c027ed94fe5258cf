/*
 * Nests empty internal classes so the full Telerik.Windows.Controls.PreviewTabChangedEventArgs
 * name exists here.
 */
namespace Telerik {
    internal class Windows {
        internal class Controls {
            internal class PreviewTabChangedEventArgs {
            }
        }
    }
}

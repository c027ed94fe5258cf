/*
 * Extends the WPF Image with two settable sources for inactive and active states.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace EvvaVel.Core
{
    public class CustomImage:Image
    {
        public ImageSource InactveSource { get; set; }
        public ImageSource ActiveSource { get; set; }
    }
}

// Stand-in for Telerik's ImageToolsSection: a titled group of tools of the image editor.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class ImageToolsSection : HeaderedItemsControl
    {
    }
}

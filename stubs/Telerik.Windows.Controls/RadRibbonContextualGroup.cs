// Stand-in for Telerik's RadRibbonContextualGroup: a titled group of a ribbon.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadRibbonContextualGroup : HeaderedContentControl
    {
    }
}

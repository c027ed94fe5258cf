// Stand-in for Telerik's RadRibbonView: a plain bar that holds its contextual groups.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadRibbonView : ItemsControl
    {
        public Collection<RadRibbonContextualGroup> ContextualGroups { get; } = new Collection<RadRibbonContextualGroup>();
    }
}

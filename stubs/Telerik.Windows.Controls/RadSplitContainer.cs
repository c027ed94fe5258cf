// Stand-in for Telerik's RadSplitContainer: pane groups and split containers side by side
// (Horizontal) or one above the other (Vertical), sharing the room evenly; no splitters.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadSplitContainer : ItemsControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(RadSplitContainer),
            new PropertyMetadata(Orientation.Horizontal, (d, e) => ((RadSplitContainer)d).ArrangeItems()));

        public RadSplitContainer()
        {
            ArrangeItems();
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private void ArrangeItems()
        {
            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(UniformGrid));
            grid.SetValue(Orientation == Orientation.Horizontal ? UniformGrid.RowsProperty : UniformGrid.ColumnsProperty, 1);
            ItemsPanel = new ItemsPanelTemplate(grid);
        }
    }
}

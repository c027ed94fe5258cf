// Stand-in for Telerik's RadPane: a pane of a RadDocking, with its header and content. A hidden
// pane is collapsed; closing, pinning and dragging are not rebuilt.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadPane : HeaderedContentControl
    {
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            "IsHidden", typeof(bool), typeof(RadPane),
            new PropertyMetadata(false, (d, e) => ((RadPane)d).Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible));

        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register(
            "CanUserClose", typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public bool CanUserClose
        {
            get { return (bool)GetValue(CanUserCloseProperty); }
            set { SetValue(CanUserCloseProperty, value); }
        }
    }
}

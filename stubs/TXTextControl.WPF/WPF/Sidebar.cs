// Stand-in for TX Text Control's TXTextControl.WPF.Sidebar: a panel beside the editor, shown or hidden.
using System.Windows;
using System.Windows.Controls;

namespace TXTextControl.WPF
{
    public class Sidebar : ContentControl
    {
        public static readonly DependencyProperty ContentLayoutProperty =
            DependencyProperty.Register("ContentLayout", typeof(SidebarContentLayout), typeof(Sidebar), new PropertyMetadata(SidebarContentLayout.Pinned));

        public bool IsShown
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}

// Stand-in for TX Text Control's sidebar layouts.
namespace TXTextControl.WPF
{
    public enum SidebarContentLayout
    {
        Pinned,
        Unpinned
    }
}

// Stand-in for TX Text Control's TXTextControl.WPF.TextContextMenuEventArgs: the menu about to open and where.
using System;
using System.Windows.Controls;

namespace TXTextControl.WPF
{
    public class TextContextMenuEventArgs : EventArgs
    {
        public TextContextMenuEventArgs(ContextMenu menu, TextContextMenuLocation location)
        {
            TextContextMenu = menu;
            ContextMenuLocation = location;
        }

        public ContextMenu TextContextMenu { get; private set; }
        public TextContextMenuLocation ContextMenuLocation { get; private set; }
    }
}

// Stand-in for TX Text Control's TXTextControl.WPF.ResourceProvider: names of the built-in items; it holds no icons.
using System.Windows.Media;

namespace TXTextControl.WPF
{
    public static class ResourceProvider
    {
        public enum FileMenuItem
        {
            TXITEM_New,
            TXITEM_Open,
            TXITEM_Save,
            TXITEM_SaveAs,
            TXITEM_Print,
            TXITEM_Print_Quick,
            TXITEM_GrantUserAccess,
            TXITEM_UserAdministration,
            TXITEM_Options,
            TXITEM_Close,
            TXITEM_About
        }

        public enum GeneralItem
        {
            TXITEM_Undo,
            TXITEM_Redo,
            TXITEM_FirstRecord,
            TXITEM_PreviousRecord,
            TXITEM_NextRecord,
            TXITEM_LastRecord
        }

        /// <summary>The item's small icon: none in the stand-in.</summary>
        public static ImageSource GetSmallIcon(string resourceID, float dpi)
        {
            return null;
        }

        /// <summary>The item's large icon: none in the stand-in.</summary>
        public static ImageSource GetLargeIcon(string resourceID, float dpi)
        {
            return null;
        }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace PodosatControls.Anael
{
    /// <summary>
    /// Posts messages to the running Anaël program (the teletransmission software), to its main window. The codes
    /// start at WM_USER (0x400) and mean something only to the two programs: the same codes as the card reader's
    /// notifier of the patient's file (NorbeTro.Zalmetix.ApplicationNotifier).
    /// </summary>
    public static class ApplicationNotifier
    {
        public enum WM : uint
        {
            /// <summary>Brings Anaël to the front on its teletransmission (ACTIVER_APP of the card reader's notifier).</summary>
            ACTIVATETELETRANSMISSION = 0x446
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool PostMessage(HandleRef hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Posts the message to the first process whose name holds "Anael": false where there is none, it has no main window or the post fails.</summary>
        public static bool Notifier(WM wm)
        {
            Process process = Process.GetProcesses().FirstOrDefault(p => p.ProcessName.IndexOf("Anael", StringComparison.OrdinalIgnoreCase) >= 0);
            if (process == null || process.MainWindowHandle == IntPtr.Zero) return false;
            try
            {
                return PostMessage(new HandleRef(process, process.MainWindowHandle), (uint)wm, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace SelsaTo.Core
{
    /// <summary>Calls of the Windows API.</summary>
    internal static class NativeMethods
    {
        internal static class PInvoke
        {
            /// <summary>
            /// SetLastError lets callers read a failure through Marshal.GetLastWin32Error. Both
            /// calls take and return 32-bit values.
            /// </summary>
            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }
    }
}

using System;
using System.Drawing;

namespace ElneNor.Helpers
{
    /// <summary>The screen as the Visio screen sizes its drawings for it.</summary>
    public static class ScreenHelper
    {
        /// <summary>The scaling of the screen: its DPI over 96 (1 at 100 %, 1.25 at 125 % …).</summary>
        public static double ScreenInfos()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX / 96.0;
            }
        }
    }
}

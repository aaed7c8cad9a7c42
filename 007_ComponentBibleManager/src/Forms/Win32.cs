/*
 * Declares user32 P/Invoke signatures and constants for reading the cursor's screen position and
 * for reading or changing a window's extended style, for example adding the layered and
 * transparent bits via GWL_EXSTYLE.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Component.BibleManager.Forms
{
    public static class Win32
    {
        public static int GWL_EXSTYLE = -20;
        public static int WS_EX_LAYERED = 0x0008_0000;
        public static int WS_EX_TRANSPARENT = 0x0000_0020;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int newVal);

        /// <summary>
        /// Two ints in declaration order, matching the native POINT that GetCursorPos fills.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace TorsaZo
{
    /// <summary>
    /// The user32 calls of the message box window.
    /// </summary>
    public static class SiCWin32Helper
    {
        public static class Types
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct RECT
            {
                public int left;
                public int top;
                public int right;
                public int bottom;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct POINT
            {
                public int x;
                public int y;
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        public static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out Types.RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool ClientToScreen(IntPtr hWnd, ref Types.POINT lpPoint);

        /// <summary>
        /// The window's client rectangle in screen coordinates.
        /// </summary>
        public static Types.RECT GetClientRectScreenCoords(IntPtr hwnd)
        {
            Types.RECT rc;
            GetClientRect(hwnd, out rc);
            var origin = new Types.POINT();
            ClientToScreen(hwnd, ref origin);
            rc.left += origin.x;
            rc.right += origin.x;
            rc.top += origin.y;
            rc.bottom += origin.y;
            return rc;
        }
    }
}

/*
 * Returns a window's bounds in device-independent units: Rect.Empty for null, the helper's
 * client-area rectangle in normal state, and screen bounds from the window in any other state.
 */
using System.Windows;

namespace FenraNo.CustomControls
{
    public static class SiCWindowExtensions
    {
        public static Rect GetBounds(this Window window)
        {
            if (window == null)
            {
                return Rect.Empty;
            }

            if (window.WindowState == WindowState.Normal)
            {
                return FenraNo.Helpers.SiCWin32Helper.GetClientRectScreenCoordsDeviceIndependent(window);
            }
            else
            {
                return FenraNo.Helpers.SiCWin32Helper.GetScreenBoundsFromWindowDeviceIndependent(window);
            }
        }
    }
}

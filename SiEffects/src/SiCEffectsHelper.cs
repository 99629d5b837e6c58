using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace SiEffects
{
    /// <summary>
    /// DPI factors (device pixels per device-independent pixel) of the system and of the screen that hosts a visual.
    /// </summary>
    public static class SiCEffectsHelper
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        private static Point? _systemDpiFactors;

        /// <summary>
        /// The system's DPI divided by 96, for X and Y.
        /// </summary>
        public static Point SystemDpiFactors
        {
            get
            {
                if (_systemDpiFactors == null)
                {
                    IntPtr hdc = GetDC(IntPtr.Zero);
                    try
                    {
                        _systemDpiFactors = new Point(GetDeviceCaps(hdc, LOGPIXELSX) / 96.0, GetDeviceCaps(hdc, LOGPIXELSY) / 96.0);
                    }
                    finally
                    {
                        ReleaseDC(IntPtr.Zero, hdc);
                    }
                }
                return _systemDpiFactors.Value;
            }
        }

        /// <summary>
        /// The DPI factors of the screen that shows <paramref name="visual"/>.
        /// </summary>
        public static Point CalculateHostScreenDpiFactors(Visual visual)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(visual);
            return new Point(dpi.DpiScaleX, dpi.DpiScaleY);
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FenraNo.Helpers;

namespace FenraNo
{
    /// <summary>
    /// Attached window settings and window helpers.
    /// </summary>
    public static class SiCWindowService
    {
        private static readonly Dictionary<Window, List<Window>> HiddenChildWindows = new Dictionary<Window, List<Window>>();

        /// <summary>
        /// Marks a window that keeps the application's screen lock (fade-out) from starting while it is set.
        /// </summary>
        public static readonly DependencyProperty SuppressesLockProperty =
            DependencyProperty.RegisterAttached("SuppressesLock", typeof(bool), typeof(SiCWindowService), new FrameworkPropertyMetadata(false));

        public static bool GetSuppressesLock(DependencyObject obj)
        {
            return (bool)obj.GetValue(SuppressesLockProperty);
        }

        public static void SetSuppressesLock(DependencyObject obj, bool value)
        {
            obj.SetValue(SuppressesLockProperty, value);
        }

        /// <summary>
        /// The area the window covers on the screen, in device independent units (its client area when maximized).
        /// </summary>
        public static Rect GetBounds(Window window)
        {
            if (window.WindowState == WindowState.Maximized)
                return SiCWin32Helper.GetClientRectScreenCoordsDeviceIndependent(window);
            return new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
        }

        /// <summary>
        /// Hides the other visible windows of the window's owner until UnhideAllChildWindows.
        /// </summary>
        public static void HideAllChildWindows(Window window)
        {
            if (window.Owner == null)
                return;
            var hidden = window.Owner.OwnedWindows.Cast<Window>().Where(w => w != window && w.IsVisible).ToList();
            foreach (var child in hidden)
                child.Hide();
            HiddenChildWindows[window] = hidden;
        }

        /// <summary>
        /// Shows the windows HideAllChildWindows hid again.
        /// </summary>
        public static void UnhideAllChildWindows(Window window)
        {
            List<Window> hidden;
            if (!HiddenChildWindows.TryGetValue(window, out hidden))
                return;
            HiddenChildWindows.Remove(window);
            foreach (var child in hidden)
                child.Show();
        }
    }
}

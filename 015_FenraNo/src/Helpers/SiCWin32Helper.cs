using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace FenraNo.Helpers
{
    /// <summary>
    /// Wrapper of the user32/kernel32 functions the controls need.
    /// </summary>
    public static class SiCWin32Helper
    {
        public enum WinVersion
        {
            Unknown,
            Win7,
            Win8,
            Win81,
            Win10
        }

        public delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        public static class Types
        {
            public enum HookType
            {
                WH_MOUSE = 7
            }

            public enum MouseEvents
            {
                WM_MOUSEMOVE = 0x0200,
                WM_LBUTTONDOWN = 0x0201,
                WM_LBUTTONUP = 0x0202,
                WM_RBUTTONUP = 0x0205
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct POINT
            {
                public int X;
                public int Y;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;

                public Rect ToSystemWindowsRect()
                {
                    return new Rect(Left, Top, Math.Max(0, Right - Left), Math.Max(0, Bottom - Top));
                }

                public static RECT FromSystemWindowsRect(Rect rect)
                {
                    return new RECT { Left = (int)rect.Left, Top = (int)rect.Top, Right = (int)rect.Right, Bottom = (int)rect.Bottom };
                }
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct MOUSEHOOKSTRUCT
            {
                public POINT pt;
                public IntPtr hwnd;
                public uint wHitTestCode;
                public IntPtr dwExtraInfo;
            }

            [StructLayout(LayoutKind.Sequential)]
            internal struct OSVERSIONINFOEX
            {
                public int dwOSVersionInfoSize;
                public int dwMajorVersion;
                public int dwMinorVersion;
                public int dwBuildNumber;
                public int dwPlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string szCSDVersion;
                public ushort wServicePackMajor;
                public ushort wServicePackMinor;
                public ushort wSuiteMask;
                public byte wProductType;
                public byte wReserved;
            }
        }

        private const uint GW_HWNDNEXT = 2;
        private const uint MOUSEEVENTF_LEFTDOWN = 0x0002, MOUSEEVENTF_LEFTUP = 0x0004, MOUSEEVENTF_RIGHTDOWN = 0x0008,
            MOUSEEVENTF_RIGHTUP = 0x0010, MOUSEEVENTF_MIDDLEDOWN = 0x0020, MOUSEEVENTF_MIDDLEUP = 0x0040;

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern bool RegisterTouchWindow(IntPtr hWnd, uint ulFlags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterTouchWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out Types.RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool ClientToScreen(IntPtr hWnd, ref Types.POINT lpPoint);

        [DllImport("user32.dll")]
        private static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, UIntPtr dwExtraInfo);

        [DllImport("ntdll.dll")]
        private static extern int RtlGetVersion(ref Types.OSVERSIONINFOEX versionInfo);

        /// <summary>
        /// The Windows version (read from the kernel, so it is right without a compatibility manifest too).
        /// </summary>
        public static WinVersion GetWinVersion()
        {
            var info = new Types.OSVERSIONINFOEX { dwOSVersionInfoSize = Marshal.SizeOf(typeof(Types.OSVERSIONINFOEX)) };
            if (RtlGetVersion(ref info) != 0)
                return WinVersion.Unknown;
            if (info.dwMajorVersion >= 10)
                return WinVersion.Win10;
            if (info.dwMajorVersion == 6)
            {
                switch (info.dwMinorVersion)
                {
                    case 1: return WinVersion.Win7;
                    case 2: return WinVersion.Win8;
                    case 3: return WinVersion.Win81;
                }
            }
            return WinVersion.Unknown;
        }

        /// <summary>
        /// The window receives WM_TOUCH messages.
        /// </summary>
        public static bool RegisterTouch(IntPtr hwnd)
        {
            return RegisterTouchWindow(hwnd, 0);
        }

        public static bool UnregisterTouch(IntPtr hwnd)
        {
            return UnregisterTouchWindow(hwnd);
        }

        /// <summary>
        /// The client area of the window in screen pixels.
        /// </summary>
        public static Rect GetClientRectScreenCoords(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            Types.RECT client;
            if (hwnd == IntPtr.Zero || !GetClientRect(hwnd, out client))
                return Rect.Empty;
            var topLeft = new Types.POINT();
            ClientToScreen(hwnd, ref topLeft);
            return new Rect(topLeft.X, topLeft.Y, client.Right - client.Left, client.Bottom - client.Top);
        }

        /// <summary>
        /// The client area of the window in screen coordinates, in device independent units.
        /// </summary>
        public static Rect GetClientRectScreenCoordsDeviceIndependent(Window window)
        {
            return ToDeviceIndependent(window, GetClientRectScreenCoords(window));
        }

        /// <summary>
        /// The bounds of the screen the window is on, in device independent units.
        /// </summary>
        public static Rect GetScreenBoundsFromWindowDeviceIndependent(Window window)
        {
            var bounds = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle).Bounds;
            return ToDeviceIndependent(window, new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height));
        }

        /// <summary>
        /// The windows in their z-order, topmost first.
        /// </summary>
        public static List<Window> SortWindowsTopToBottom(IEnumerable<Window> windows)
        {
            var byHandle = windows.ToDictionary(w => new WindowInteropHelper(w).Handle);
            var result = new List<Window>();
            for (IntPtr hwnd = GetTopWindow(IntPtr.Zero); hwnd != IntPtr.Zero; hwnd = GetWindow(hwnd, GW_HWNDNEXT))
            {
                Window window;
                if (byHandle.TryGetValue(hwnd, out window))
                    result.Add(window);
            }
            return result;
        }

        /// <summary>
        /// Clicks the mouse at its current position.
        /// </summary>
        public static void PerformMouseAction(MouseAction action)
        {
            switch (action)
            {
                case MouseAction.LeftDoubleClick:
                    PerformMouseAction(MouseAction.LeftClick);
                    PerformMouseAction(MouseAction.LeftClick);
                    break;
                case MouseAction.LeftClick:
                    mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, UIntPtr.Zero);
                    break;
                case MouseAction.RightClick:
                    mouse_event(MOUSEEVENTF_RIGHTDOWN | MOUSEEVENTF_RIGHTUP, 0, 0, 0, UIntPtr.Zero);
                    break;
                case MouseAction.MiddleClick:
                    mouse_event(MOUSEEVENTF_MIDDLEDOWN | MOUSEEVENTF_MIDDLEUP, 0, 0, 0, UIntPtr.Zero);
                    break;
            }
        }

        private static Rect ToDeviceIndependent(Window window, Rect rect)
        {
            var source = PresentationSource.FromVisual(window);
            if (source?.CompositionTarget == null || rect.IsEmpty)
                return rect;
            var transform = source.CompositionTarget.TransformFromDevice;
            return new Rect(transform.Transform(rect.TopLeft), transform.Transform(rect.BottomRight));
        }
    }
}

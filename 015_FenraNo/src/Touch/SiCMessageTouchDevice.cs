using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using FenraNo.Helpers;

namespace FenraNo.Touch
{
    /// <summary>
    /// WPF touch device fed by the WM_TOUCH messages of a window (one device per touch contact), for windows
    /// that take touch input as messages instead of through the WPF stylus stack.
    /// </summary>
    public class SiCMessageTouchDevice : TouchDevice
    {
        private const int TOUCHEVENTF_MOVE = 0x1, TOUCHEVENTF_DOWN = 0x2, TOUCHEVENTF_UP = 0x4;

        private static readonly Dictionary<int, SiCMessageTouchDevice> Devices = new Dictionary<int, SiCMessageTouchDevice>();

        private Point _screenPosition;
        private Point _downPosition;
        private bool _isTap;

        [StructLayout(LayoutKind.Sequential)]
        private struct TOUCHINPUT
        {
            public int x;
            public int y;
            public IntPtr hSource;
            public int dwID;
            public int dwFlags;
            public int dwMask;
            public int dwTime;
            public IntPtr dwExtraInfo;
            public int cxContact;
            public int cyContact;
        }

        [DllImport("user32.dll")]
        private static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [Out] TOUCHINPUT[] pInputs, int cbSize);

        [DllImport("user32.dll")]
        private static extern void CloseTouchInputHandle(IntPtr lParam);

        private SiCMessageTouchDevice(int id)
            : base(id)
        {
        }

        /// <summary>
        /// Lets the window of the visual send WM_TOUCH messages to the hook.
        /// </summary>
        public static void RegisterTouchVisual(Visual visual, HwndSourceHook hook)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            if (source == null)
                return;
            SiCWin32Helper.RegisterTouch(source.Handle);
            source.AddHook(hook);
        }

        public static void UnregisterTouchVisual(Visual visual, HwndSourceHook hook)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            if (source == null)
                return;
            source.RemoveHook(hook);
            SiCWin32Helper.UnregisterTouch(source.Handle);
        }

        /// <summary>
        /// Turns a WM_TOUCH message into touch down, move and up events on the visual; true when the
        /// message was handled (then the window does not promote it to mouse messages).
        /// </summary>
        public static bool HandleTouchRaw(IntPtr wParam, IntPtr lParam, Visual visual)
        {
            SiCMessageTouchDevice device;
            return HandleTouchRaw(wParam, lParam, visual, false, out device);
        }

        /// <param name="suppressMousePromotion">Report the message as handled even though the events were raised.</param>
        /// <param name="device">The device of the last contact in the message.</param>
        public static bool HandleTouchRaw(IntPtr wParam, IntPtr lParam, Visual visual, bool suppressMousePromotion, out SiCMessageTouchDevice device)
        {
            device = null;
            var source = PresentationSource.FromVisual(visual);
            int count = wParam.ToInt32() & 0xFFFF;
            var inputs = new TOUCHINPUT[count];
            if (source == null || count == 0 || !GetTouchInputInfo(lParam, count, inputs, Marshal.SizeOf(typeof(TOUCHINPUT))))
                return false;

            foreach (var input in inputs)
            {
                Devices.TryGetValue(input.dwID, out device);
                if (device == null && (input.dwFlags & TOUCHEVENTF_DOWN) == 0)
                    continue;
                if (device == null)
                {
                    device = new SiCMessageTouchDevice(input.dwID);
                    Devices[input.dwID] = device;
                }
                device._screenPosition = new Point(input.x / 100.0, input.y / 100.0);
                if ((input.dwFlags & TOUCHEVENTF_DOWN) != 0)
                {
                    device._downPosition = device._screenPosition;
                    device._isTap = true;
                    device.SetActiveSource(source);
                    device.Activate();
                    device.ReportDown();
                }
                else if ((input.dwFlags & TOUCHEVENTF_MOVE) != 0)
                {
                    Vector moved = device._screenPosition - device._downPosition;
                    if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
                        device._isTap = false;
                    device.ReportMove();
                }
                else if ((input.dwFlags & TOUCHEVENTF_UP) != 0)
                {
                    device.ReportUp();
                    device.Deactivate();
                    Devices.Remove(input.dwID);
                }
            }
            CloseTouchInputHandle(lParam);
            return suppressMousePromotion;
        }

        /// <summary>
        /// Whether the contact stayed where it came down (a tap, not a swipe).
        /// </summary>
        public bool IsCurrentTouchTap()
        {
            return _isTap;
        }

        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            Point position = _screenPosition;
            var visual = (relativeTo as Visual) ?? ActiveSource?.RootVisual;
            if (visual != null && PresentationSource.FromVisual(visual) != null)
                position = visual.PointFromScreen(_screenPosition);
            return new TouchPoint(this, position, new Rect(position, new Size(1, 1)), TouchAction.Move);
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return new TouchPointCollection();
        }
    }
}

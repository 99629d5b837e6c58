/*
 * Singleton that tracks whether the Windows touch keyboard is shown over the main window and how
 * tall it is, and opens or closes it as text boxes gain or lose focus. The private constructor
 * only wires anything up for the Fluent control style on Windows 10 with a main window present,
 * and Instance creates it lazily. A DispatcherTimer polls the input host every 50 ms through a COM
 * broker and writes IsTouchKeyboardVisible and TouchKeyboardHeight, which views can bind to. A
 * class-wide focus handler on TextBoxBase tracks one focused text box at a time and shows or hides
 * the keyboard. Timer ticks and focus events arrive on the dispatcher thread.
 */
using FenraNo.Diagnostics;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using FenraNo.Helpers;

namespace FenraNo.Manager
{
    public class SiCTouchKeyboardManager : DependencyObject
    {
        /// <summary>
        /// Window class name looked up with FindWindow when closing the keyboard.
        /// </summary>
        private const string TabTipWindowName = "IPTIP_Main_Window";

#pragma warning disable S1144 // Unused private types or members should be removed
        /// <summary>
        /// Set to true, so maximized windows with a border are handled, and the border height is
        /// subtracted from the keyboard height.
        /// </summary>
        private readonly bool SupportMaximizedWithBorderMode = true;
#pragma warning restore S1144 // Unused private types or members should be removed


        /// <summary>
        /// Poll period; each tick queries the input host through COM.
        /// </summary>
        private readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// Allowed difference between keyboard and client rectangle edges; it is also subtracted
        /// once from the reported height.
        /// </summary>
        private const double CoordsTolerance = 1;

        /// <summary>
        /// Created on the first StartPolling call and reused afterwards.
        /// </summary>
        private DispatcherTimer _pollingTimer = null;
        /// <summary>
        /// Only one text box is tracked, and its LostKeyboardFocus handler moves along with it.
        /// </summary>
        private TextBoxBase _focusedTextBox = null;

        /// <summary>
        /// COM input host broker, obtained once and kept for later polls.
        /// </summary>
        private IInputHostManagerBroker _hostManager = null;

        /// <summary>
        /// Static event raised from the instance with the manager as sender and null args.
        /// </summary>
        public static event EventHandler IsTouchKeyboardVisibleChanged;

        private void OnIsTouchKeyboardVisibleChanged()
        {
            IsTouchKeyboardVisibleChanged?.Invoke(this, null);
        }

        public static readonly DependencyProperty IsTouchKeyboardVisibleProperty =
        DependencyProperty.Register(nameof(IsTouchKeyboardVisible), typeof(bool), typeof(SiCTouchKeyboardManager),
        new FrameworkPropertyMetadata(false,
        new PropertyChangedCallback(IsTouchKeyboardVisiblePropertyChanged)));

        public bool IsTouchKeyboardVisible
        {
            get => (bool)GetValue(IsTouchKeyboardVisibleProperty);
            set => SetValue(IsTouchKeyboardVisibleProperty, value);
        }

        /// <summary>
        /// Runs on each actual change of IsTouchKeyboardVisible. The boxed bool is never null, so
        /// every change raises the event, while setting the same value again does not.
        /// </summary>
        private static void IsTouchKeyboardVisiblePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SiCTouchKeyboardManager mgr
                && e.NewValue != null)
            {
                mgr.OnIsTouchKeyboardVisibleChanged();
            }
        }

        /// <summary>
        /// Keyboard height in converted rectangle units, 0 until a visible keyboard is measured; it
        /// keeps its last value when the keyboard hides.
        /// </summary>
        public static readonly DependencyProperty TouchKeyboardHeightProperty =
        DependencyProperty.Register("TouchKeyboardHeight", typeof(double), typeof(SiCTouchKeyboardManager),
        new FrameworkPropertyMetadata(0.0));

        public double TouchKeyboardHeight
        {
            get => (double)GetValue(TouchKeyboardHeightProperty);
            set => SetValue(TouchKeyboardHeightProperty, value);
        }

        #region singleton

        private static SiCTouchKeyboardManager _instance;

        public static SiCTouchKeyboardManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    InitInstance();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Creating the instance runs the constructor's checks, so it needs the theme style set and
        /// the main window present; an earlier call leaves a singleton that never polls.
        /// </summary>
        public static void InitInstance()
        {
            if (_instance == null)
            {
                _instance = new SiCTouchKeyboardManager();
            }
        }

        #endregion



        /// <summary>
        /// Branches on IsKeyboardPresent. With no hardware keyboard, polling starts now and every
        /// TextBoxBase focus is watched. With a keyboard present, polling waits for the first touch
        /// on the main window and no focus handler is registered, so the keyboard is then only
        /// measured, not opened or closed here.
        /// </summary>
        private SiCTouchKeyboardManager()
        {
            // Do not listen to the keyboard if not in fluent mode
            if (SiCThemeSettings.CurrentControlStyle != EControlStyle.Fluent)
            {
                return;
            }

            // Do not listen to the keyboard if not on Win10
            if (SiCWin32Helper.GetWinVersion() != FenraNo.Helpers.SiCWin32Helper.WinVersion.Win10)
            {
                return;
            }

            if (Application.Current?.MainWindow != null)
            {
                if (!IsKeyboardPresent())
                {
                    StartPolling();

                    // Listen to all instances
                    EventManager.RegisterClassHandler(typeof(TextBoxBase), Keyboard.PreviewGotKeyboardFocusEvent,
                    new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus));
                }
                else
                {
                    // On touch enabled devices, we wait for the first touch input to actually
                    // poll for keyboard state changes
                    Application.Current.MainWindow.TouchDown += OnMainWindowTouchDown;
                }
            }
            else
            {
                SiCLogger.DevError("SiCTouchKeyboardManager not correctly initialized, MainWindow not present");
            }
        }

        /// <summary>
        /// Returns true is a keyboard is currently plugged, false otherwise
        /// </summary>
        /// <returns></returns>
        private bool IsKeyboardPresent()
        {
            // WMI query of keyboard devices; any device whose Name is not the empty string counts
            // as a plugged keyboard.
            using (ManagementObjectSearcher kbdSearcher = new ManagementObjectSearcher("Select Name from Win32_Keyboard"))
            using (ManagementObjectCollection kbds = kbdSearcher.Get())
            {
                foreach (ManagementBaseObject kbd in kbds)
                {
                    using (kbd)
                    {
                        if (!kbd.GetPropertyValue("Name").Equals(""))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Detaches itself after the first touch, so this path starts polling once.
        /// </summary>
        private void OnMainWindowTouchDown(object sender, TouchEventArgs e)
        {
            StartPolling();

            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.TouchDown -= OnMainWindowTouchDown;
            }
        }
        
        private void StartPolling()
        {
            // We cannot listen to touch keyboard state change events because they are not raised
            // by the Shell. Therefore we have to poll
            if (_pollingTimer?.IsEnabled ?? false)
            {
                return; // already polling
            }

            if (_pollingTimer == null)
            {
                _pollingTimer = new DispatcherTimer();
                _pollingTimer.Tick += (sender, args) =>
                                       {
                                           CheckTouchKeyboardStateWin10();
                                       };
            }

            _pollingTimer.Interval = PollInterval;
            _pollingTimer.Start();
        }

        /// <summary>
        /// Reports the keyboard as visible only when the main window is maximized, the input host
        /// says the keyboard is docked or floating, and its width and left edge match the client
        /// area within CoordsTolerance. For example, a client width of 1920 and a keyboard width of
        /// 1920.5 passes, while 1918 fails and visibility goes false.
        /// </summary>
        private void CheckTouchKeyboardStateWin10()
        {
            if (Application.Current?.MainWindow == null)
            {
                return;
            }

            Window window = Application.Current.MainWindow;

            bool isWindowMaximized = window.WindowState == WindowState.Maximized;
            bool hasWindowBorder = isWindowMaximized &&  window.WindowStyle != WindowStyle.None;

            // If the window is not maximized, no keyboard can be displayed
            // We also don't support MaximizedWithBorder, because the TabTip window
            // location is not correctly set in this case.
            if (!isWindowMaximized || (hasWindowBorder && !SupportMaximizedWithBorderMode))
            {
                IsTouchKeyboardVisible = false;
                return;
            }

            // Get TouchKeyboard location
            SiCWin32Helper.Types.RECT touchKeyboardRect;
            if (!IsTouchKeyboardOpened(out touchKeyboardRect))
            {
                IsTouchKeyboardVisible = false;
                return;
            }

            // Get Window client area
            Rect windowClientRect = SiCWin32Helper.GetClientRectScreenCoords(window);

            // Convert to System.Windows.Rect (from scaled desktop coords)
            Rect touchKeyboardSysRect = touchKeyboardRect.ToSystemWindowsRect();

            if (Math.Abs(windowClientRect.Width - touchKeyboardSysRect.Width) > CoordsTolerance
                || Math.Abs(windowClientRect.Left - touchKeyboardSysRect.Left) > CoordsTolerance)
            {
                IsTouchKeyboardVisible = false;
                return;
            }

            // For a bordered maximized window, the gap between the client bottom and the primary
            // screen height is taken off the keyboard height. For example, a screen of 1080, a
            // client bottom of 1072 and a keyboard of 300 give 300 - 8 - 1 = 291.
            double operatingSystemWindowBorder = 0;
            if (SupportMaximizedWithBorderMode && hasWindowBorder)
            {
                // Already computed screen scaling
                operatingSystemWindowBorder = SystemParameters.PrimaryScreenHeight - windowClientRect.Bottom;
            }

            TouchKeyboardHeight = touchKeyboardSysRect.Height - operatingSystemWindowBorder - CoordsTolerance;

            IsTouchKeyboardVisible = true;
        }

        /// <summary>
        /// Moves the LostKeyboardFocus subscription from the old text box to the new one, or drops
        /// it when null is passed.
        /// </summary>
        private void UpdateFocusedTextBox(TextBoxBase textBox)
        {
            if (_focusedTextBox != null)
            {
                _focusedTextBox.LostKeyboardFocus -= OnFocusedTextBoxLostKeyboardFocus;
            }

            _focusedTextBox = textBox;

            if (_focusedTextBox != null)
            {
                _focusedTextBox.LostKeyboardFocus += OnFocusedTextBoxLostKeyboardFocus;
            }
        }

        /// <summary>
        /// Reads the element that now has focus rather than the event target; the keyboard closes
        /// only when focus has left text boxes altogether.
        /// </summary>
        private void OnFocusedTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxBase textBox = Keyboard.FocusedElement as TextBoxBase;
            UpdateFocusedTextBox(textBox);

            // If other window than TextBox received the focus => Hide the keyboard
            // If another element in the same window received the focus => keep the keyboard open
            if (textBox == null)
            {
                HideTouchKeyboard();
            }
        }

        /// <summary>
        /// Registered as a class handler, so sender is the text box receiving focus.
        /// </summary>
        private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBoxBase textBox = sender as TextBoxBase;
            UpdateFocusedTextBox(textBox);

            // Always show the keyboard, even if it is already displayed
            // Otherwise we keep the caret under the keyboard when changing the field
            if (textBox != null)
            {
                ShowTouchKeyboard();
            }
        }

        /// <summary>
        /// On first use, gets the input host broker from a new shell broker and releases the shell
        /// broker right away. It then reads the keyboard rectangle and display mode; any mode other
        /// than docked or floating counts as closed.
        /// </summary>
        private bool IsTouchKeyboardOpened(out SiCWin32Helper.Types.RECT Rect)
        {
            DisplayMode mode;

            if (_hostManager == null)
            {
                IImmersiveShellBroker broker = (IImmersiveShellBroker)new ImmersiveShellBroker();
                _hostManager = broker.GetInputHostManagerBroker();
                Marshal.ReleaseComObject(broker);
            }

            _hostManager.GetIhmLocation(out Rect, out mode);
            return mode == DisplayMode.Docked || mode == DisplayMode.Floating;
        }

        /// <summary>
        /// Toggle is only called while the host reports the keyboard closed. If the COM class
        /// cannot be created, nothing happens.
        /// </summary>
        private void ShowTouchKeyboard()
        {
            SiCWin32Helper.Types.RECT rect;
            if (!IsTouchKeyboardOpened(out rect))
            {
                Type TIP_INVOCATION = Type.GetTypeFromCLSID(Guid.Parse("4ce576fa-83dc-4F88-951c-9d0782b4e376"));
                ITipInvocation TIP = null;
                try
                {
                    TIP = (ITipInvocation)Activator.CreateInstance(TIP_INVOCATION);
                }
                catch (COMException) { }

                if (TIP != null)
                {
                    IntPtr desktopWnd = SiCWin32Helper.GetDesktopWindow();
                    TIP?.Toggle(desktopWnd);
                }
            }
        }

        /// <summary>
        /// Sends the message only when the input host reports the keyboard open and a window with
        /// the TabTip class name is found.
        /// </summary>
        private void HideTouchKeyboard()
        {
            SiCWin32Helper.Types.RECT rect;
            if (IsTouchKeyboardOpened(out rect))
            {
                IntPtr wnd = SiCWin32Helper.FindWindow(TabTipWindowName, "");
                if (wnd != IntPtr.Zero)
                {
                    SiCWin32Helper.SendMessage(wnd, 0x0112, 0xF060, 0);
                }
            }
        }
    }
}

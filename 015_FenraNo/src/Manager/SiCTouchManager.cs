/*
 * Tracks whether a WPF application is being driven by touch or by mouse, and exposes the result as
 * dependency properties along with an attached DoubleTapCommand. InitInstance creates the single
 * instance, installs a Windows mouse hook on the calling thread and registers class handlers on
 * every Window for mouse move and preview touch down/up. On touch down the current cursor position
 * is saved and the cursor is moved to the touch point; after a button-up that the hook recognises,
 * the saved position is restored. Mouse moves compare the screen position with the last touch
 * position to decide whether input still counts as touch. The hook id, the stored cursor position
 * and the double-tap state are static and shared by all windows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using FenraNo.Helpers;
using FenraNo.Touch;

namespace FenraNo.Manager
{
	public class SiCTouchManager : DependencyObject
	{
		private static SiCTouchManager _instance;

		/// <summary>
		/// Index passed to GetSystemMetrics to ask for the maximum number of simultaneous touches
		/// the system supports.
		/// </summary>
		private const int SM_MAXIMUMTOUCHES = 95;

		/// <summary>
		/// Evaluated once, at type initialization; a nonzero result makes IsTouchInputActive start
		/// out true.
		/// </summary>
		private static readonly bool isTouchAttached = GetSystemMetrics(SM_MAXIMUMTOUCHES) > 0;

		[DllImport("user32.dll")]
		private static extern int GetSystemMetrics(int nIndex);

		#region Singleton

		public static SiCTouchManager Instance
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
		/// The null check makes repeated calls do nothing, so the hook and the class handlers are
		/// registered at most once.
		/// </summary>
		public static void InitInstance()
		{
			if (_instance == null)
			{
				_instance = new SiCTouchManager();

				// The hook is installed for the calling thread, so only that thread's mouse
				// messages reach HookCallback.
				DisableTouchToMouseConversion();

				// Instance is already assigned at this point, so reading it here does not re-enter
				// InitInstance; class handlers fire for every Window instance.
				EventManager.RegisterClassHandler(typeof(Window), UIElement.MouseMoveEvent, new MouseEventHandler(Instance.OnMouseMove));
				EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewTouchDownEvent, new RoutedEventHandler(Instance.OnPreviewTouchDown));
				EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewTouchUpEvent, new RoutedEventHandler(Instance.OnPreviewTouchUp));
			}
		}

		#endregion

		/// <summary>
		/// DoubleClickTime is in milliseconds, so dividing by 500 gives twice that span in seconds,
		/// e.g. 500 ms becomes 1.0 s allowed between taps.
		/// </summary>
		private static readonly double MAX_DOUBLE_TAP_TIMELIMIT = System.Windows.Forms.SystemInformation.DoubleClickTime / 500d;
		/// <summary>
		/// Doubled diagonal of the system double-click rectangle, e.g. a 4×4 size gives sqrt(32)·2
		/// ≈ 11.3.
		/// </summary>
		private static readonly double MAX_DOUBLE_TAP_DISTANCE = Math.Sqrt(
			Math.Pow(System.Windows.Forms.SystemInformation.DoubleClickSize.Width, 2) + Math.Pow(System.Windows.Forms.SystemInformation.DoubleClickSize.Height, 2)) * 2;
		/// <summary>
		/// Compared against a squared distance, so the mouse counts as resting on the last touch
		/// point within 10 units.
		/// </summary>
		private readonly double _tolerancePosSquared = 100;

		/// <summary>
		/// Screen position of the last touch from a SiCMessageTouchDevice; it is reset to (0,0)
		/// once mouse input is detected.
		/// </summary>
		private Point _lastTouchPosition;
		private Point _lastMousePosition;
		/// <summary>
		/// While true, between a touch down and a touch up, mouse moves do not re-evaluate the
		/// touch state.
		/// </summary>
		private bool _isCurrentlyTouching = false;

		private SiCTouchManager()
		{
		}

		/// <summary>
		/// Removes the mouse hook installed by InitInstance when the instance is finalized.
		/// </summary>
		~SiCTouchManager()
		{
			EnableTouchToMouseConversion();
		}

		/// <summary>
		/// The default value comes from isTouchAttached, so before any input the property reflects
		/// whether touch hardware exists.
		/// </summary>
		private static readonly DependencyPropertyKey IsTouchInputActivePropertyKey =
			DependencyProperty.RegisterReadOnly("IsTouchInputActive", typeof(bool), typeof(SiCTouchManager),
			new FrameworkPropertyMetadata(isTouchAttached));
		public static readonly DependencyProperty IsTouchInputActiveProperty = IsTouchInputActivePropertyKey.DependencyProperty;

		/// <summary>
		/// Gibt an, ob eine Interaktion zwischen Hardware der Benutzerschnittstelle wie
		/// Maus, Tastatur etc. besteht.
		/// </summary>
		public bool IsTouchInputActive
		{
			get { return (bool)GetValue(IsTouchInputActiveProperty); }
			private set { SetValue(IsTouchInputActivePropertyKey, value); }
		}

		public static readonly DependencyProperty IsDynamicTouchEnabledProperty =
			DependencyProperty.Register("IsDynamicTouchEnabled", typeof(bool), typeof(SiCTouchManager),
			new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Gibt an, ob der Touchmodus statisch eingestellt ist, oder sich ändern kann.
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Gibt an, ob sich der Touchmodus während der Laufzeit ändern kann.")]
		public bool IsDynamicTouchEnabled
		{
			get { return (bool)GetValue(IsDynamicTouchEnabledProperty); }
			set { SetValue(IsDynamicTouchEnabledProperty, value); }
		}

		/// <summary>
		/// Recomputed as IsDynamicTouchEnabled &amp;&amp; IsTouchInputActive on touch events and on
		/// qualifying mouse moves, not when IsDynamicTouchEnabled itself changes.
		/// </summary>
		private static readonly DependencyPropertyKey IsTouchOptimizationEnabledPropertyKey =
			DependencyProperty.RegisterReadOnly("IsTouchOptimizationEnabled", typeof(bool), typeof(SiCTouchManager),
			new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty IsTouchOptimizationEnabledProperty = IsTouchOptimizationEnabledPropertyKey.DependencyProperty;

		public bool IsTouchOptimizationEnabled
		{
			get { return (bool)GetValue(IsTouchOptimizationEnabledProperty); }
			private set { SetValue(IsTouchOptimizationEnabledPropertyKey, value); }
		}

		/// <summary>
		/// When set, the next mouse move adopts the mouse position as the last touch position and
		/// clears this flag.
		/// </summary>
		public static readonly DependencyProperty IsTouchPositionRefreshNeededProperty =
			DependencyProperty.Register("IsTouchPositionRefreshNeeded", typeof(bool), typeof(SiCTouchManager),
			new FrameworkPropertyMetadata(false));

		[Browsable(true), Category("Evvovik"), Description("Gibt an, ob die letzte Touchposition aktualisiert werden muss (zB. wegen eines OpenFileDialogs).")]
		public bool IsTouchPositionRefreshNeeded
		{
			get { return (bool)GetValue(IsTouchPositionRefreshNeededProperty); }
			set { SetValue(IsTouchPositionRefreshNeededProperty, value); }
		}

		#region "Double Tap"
		public static readonly DependencyProperty DoubleTapCommandProperty =
			DependencyProperty.RegisterAttached("DoubleTapCommand", typeof(ICommand), typeof(SiCTouchManager),
			new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDoubleTapCommandChanged)));

		[AttachedPropertyBrowsableForChildren]
		public static ICommand GetDoubleTapCommand(DependencyObject obj)
		{
			return (ICommand)obj.GetValue(DoubleTapCommandProperty);
		}

		public static void SetDoubleTapCommand(DependencyObject obj, ICommand value)
		{
			obj.SetValue(DoubleTapCommandProperty, value);
		}

		/// <summary>
		/// Subscribes only when the value goes from null to a command and unsubscribes only when it
		/// goes back to null, so swapping one command for another keeps a single TouchDown handler.
		/// </summary>
		private static void OnDoubleTapCommandChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UIElement element)
			{
				if (e.NewValue == null)
				{
					element.TouchDown -= OnElementTouchDown;
				}
				else if (e.OldValue == null)
				{
					element.TouchDown += OnElementTouchDown;
				}
			}
		}

		/// <summary>
		/// IsDoubleTap runs only when a command is attached, so taps on elements without a command
		/// do not disturb the shared double-tap state; the command is executed with a null
		/// parameter.
		/// </summary>
		private static void OnElementTouchDown(object sender, TouchEventArgs e)
		{
			if (sender is UIElement element)
			{
				ICommand command = GetDoubleTapCommand(element);

				if (command != null && IsDoubleTap(sender, e))
				{
					if (command.CanExecute(null))
					{
						command.Execute(null);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// StoreCursorPos keeps the first saved position until the hook restores it; the system
		/// cursor is then moved to the touch point in screen coordinates.
		/// </summary>
		private void OnPreviewTouchDown(object sender, RoutedEventArgs e)
		{
			if (e is TouchEventArgs te)
			{
				if (sender is Window window)
				{
					Point mousePos = Mouse.GetPosition(window);
					Point touchPoint = te.GetTouchPoint(window).Position;
					StoreCursorPos();
					Point newTouchPointInScreenCoordinates = window.PointToScreen(touchPoint);
					SiCWin32Helper.SetCursorPos((int)newTouchPointInScreenCoordinates.X, (int)newTouchPointInScreenCoordinates.Y);
				}
			}
			UpdateTouchInfos(sender, e, true);
		}

		// event also fires if mouse is touched or pressed
		private void OnPreviewTouchUp(object sender, RoutedEventArgs e)
		{
			UpdateTouchInfos(sender, e, false);
			// For half a second after the touch up, OnMouseMove does not re-evaluate the touch
			// state, so mouse moves in that window do not switch to mouse mode.
			_dateTimeWithDelay = DateTime.Now.AddSeconds(.5);
		}

		// event also fires if mouse is touched
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!(sender is Window))
			{
				return;
			}

			// get the last mouse position (is this the best our worst solution?)
			Window window = sender as Window;

			// PointToScreen needs the window to be connected to a presentation source, so moves
			// before that are ignored.
			if (PresentationSource.FromVisual(window) == null)
			{
				// leider wird OnMouseMove() bei jedem Programmstart 2 Mal aufgerufen, einmal vor WPF-Initalisierung und einmal
				// nachher. Damit unter SdtLog2 dieser Fehler nicht immer erscheint, wird OnMouseMove() zuerst abgebrochen.
				// Gut is das nich, zumindest solange das Touch-Event zuerst kommt...
				return;
			}

			_lastMousePosition = window.PointToScreen(e.GetPosition(window));

			// Any mouse move clears the flag that the hook sets after restoring the cursor.
			TouchUpCursorPositionResetFlag = false;
			if (IsTouchPositionRefreshNeeded)
			{
				_lastTouchPosition = _lastMousePosition;
				IsTouchPositionRefreshNeeded = false;
			}

			if (!_isCurrentlyTouching && _dateTimeWithDelay < DateTime.Now)
			{
				// check whether it's the same posiiton as we had before:
				// (we're comparing squared lengths to avoid the use of math)
				IsTouchInputActive = (_lastTouchPosition - _lastMousePosition).LengthSquared < _tolerancePosSquared;

				if (!IsTouchInputActive)
				{
					_lastTouchPosition = new Point(0, 0);
				}
				IsTouchOptimizationEnabled = IsDynamicTouchEnabled && IsTouchInputActive;
			}
		}

		private DateTime _dateTimeWithDelay;

		/// <summary>
		/// Only touches from a SiCMessageTouchDevice update the state; other devices and non-Window
		/// senders leave it unchanged.
		/// </summary>
		private void UpdateTouchInfos(object element, RoutedEventArgs e, bool isCurrentlyTouching)
		{
			if (!(element is Window))
			{
				return;
			}

			if (e is TouchEventArgs te)
			{
				if (te.Device is SiCMessageTouchDevice device)
				{
					// get the last touch position.
					Window window = element as Window;
					TouchPoint touchPoint = device.GetTouchPoint(window);
					_lastTouchPosition = window.PointToScreen(touchPoint.Position);

					// a touch was definitely used.
					IsTouchInputActive = true;
					IsTouchOptimizationEnabled = IsDynamicTouchEnabled && IsTouchInputActive;
					_isCurrentlyTouching = isCurrentlyTouching;
				}
			}
		}

		/// <summary>
		/// Shared by all elements: one stopwatch times the gap between any two calls to
		/// IsDoubleTap.
		/// </summary>
		private static readonly Stopwatch _doubleTapStopwatch = new Stopwatch();
		private static Point? _lastTapLocation = null;
		private static object _lastTouchSender = null;

		/// <summary>
		/// A tap on a new sender only records the sender and location; a tap on the same sender is
		/// a double tap when it comes within the time limit and lies within MAX_DOUBLE_TAP_DISTANCE
		/// of the previous one, and both lie in that element's coordinates. On success the sender
		/// and location are cleared, so a third tap starts over. The stopwatch restarts on every
		/// call, including calls for other senders.
		/// </summary>
		public static bool IsDoubleTap(object sender, TouchEventArgs e)
		{
			bool isDoubleTap = false;

			if (sender is IInputElement element)
			{
				Point thisTapLocation = e.GetTouchPoint(element).Position;

				if (_lastTouchSender == sender)
				{
					if (element != null)
					{
						bool isCloseLocation = false;
						if (_lastTapLocation != null)
						{
							isCloseLocation = GetDistanceBetweenPoints(thisTapLocation, _lastTapLocation.Value) < MAX_DOUBLE_TAP_DISTANCE;
						}

						_lastTapLocation = thisTapLocation;

						TimeSpan timeSinceLastTap = _doubleTapStopwatch.Elapsed;
						// The TimeSpan.Zero check excludes the very first call, before the
						// stopwatch has ever run.
						if (timeSinceLastTap != TimeSpan.Zero && timeSinceLastTap < TimeSpan.FromSeconds(MAX_DOUBLE_TAP_TIMELIMIT) && isCloseLocation)
						{
							_lastTapLocation = null;
							_lastTouchSender = null;
							isDoubleTap = true;
						}
					}
				}
				else
				{
					_lastTapLocation = thisTapLocation;
					_lastTouchSender = sender;
				}
				_doubleTapStopwatch.Restart();
			}

			return isDoubleTap;
		}

		private static double GetDistanceBetweenPoints(Point p, Point q)
		{
			double a = p.X - q.X;
			double b = p.Y - q.Y;
			return Math.Sqrt(a * a + b * b);
		}

		/// <summary>
		/// Set by the hook after it restores the cursor on a recognised button-up, and cleared by
		/// the next mouse move in any window.
		/// </summary>
		public static bool TouchUpCursorPositionResetFlag
		{
			get;
			private set;
		}

		/// <summary>
		/// Deaktiviert die Touch-Mausbewegung (Mausbewegung wird als Touch verglichen). 
		/// </summary>
		public static void DisableTouchToMouseConversion()
		{
			hookId = SetHook(hookCallback);
		}

		/// <summary>
		/// Throws Win32Exception, carrying the last Win32 error, when the hook cannot be installed;
		/// in that case isMouseToTouchEnabled stays true.
		/// </summary>
		private static IntPtr SetHook(SiCWin32Helper.LowLevelMouseProc proc)
		{ 
			IntPtr moduleHandle = SiCWin32Helper.GetModuleHandle(null);
			uint ThreadId = SiCWin32Helper.GetCurrentThreadId();

			IntPtr hookID = SiCWin32Helper.SetWindowsHookEx((int)SiCWin32Helper.Types.HookType.WH_MOUSE, proc, moduleHandle, ThreadId);

			if (hookID == IntPtr.Zero)
			{
				throw new Win32Exception();
			}

			isMouseToTouchEnabled = false;

			return hookID;
		}

		/// <summary>
		/// Saves the position only if none is stored yet; the hook clears isPointSet after it
		/// restores the cursor.
		/// </summary>
		public static void StoreCursorPos()
		{
			if (!isPointSet)
			{
				isPointSet = true;
				System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
				storedCursorPos = new Point(point.X, point.Y);
			}
		}

		/// <summary>
		/// Every message is passed on through CallNextHookEx. Only messages whose dwExtraInfo
		/// matches the masked value and has NO_PEN_FLAG set get special handling: button-down and
		/// move save the cursor, and button-up restores it.
		/// </summary>
		private static IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
		{
			IntPtr result = IntPtr.Zero;

			SiCWin32Helper.Types.MOUSEHOOKSTRUCT mouseHookStruct = (SiCWin32Helper.Types.MOUSEHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(SiCWin32Helper.Types.MOUSEHOOKSTRUCT));
			int extraInfo = (int)mouseHookStruct.dwExtraInfo.ToInt64();

			if ((extraInfo & 0xFFFFFF00L) == 0xFF515700L && (extraInfo & NO_PEN_FLAG) != 0)
			{
				if (wParam.ToInt64() == (int)SiCWin32Helper.Types.MouseEvents.WM_LBUTTONUP || wParam.ToInt64() == (int)SiCWin32Helper.Types.MouseEvents.WM_RBUTTONUP)
				{
					result = SiCWin32Helper.CallNextHookEx(hookId, nCode, wParam, lParam);
					if (Application.Current != null)
					{
						// The restore is queued at Background priority, so it runs after pending
						// input; without a current Application nothing is restored and isPointSet
						// stays set.
						Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
						{
							SiCWin32Helper.SetCursorPos((int)storedCursorPos.X, (int)storedCursorPos.Y);
							isPointSet = false;
							TouchUpCursorPositionResetFlag = true;
						}));
					}
				}
				else if (wParam.ToInt64() == (int)SiCWin32Helper.Types.MouseEvents.WM_MOUSEMOVE || wParam.ToInt64() == (int)SiCWin32Helper.Types.MouseEvents.WM_LBUTTONDOWN)
				{
					StoreCursorPos();
					result = SiCWin32Helper.CallNextHookEx(hookId, nCode, wParam, lParam);
				}
				else
				{
					result = SiCWin32Helper.CallNextHookEx(hookId, nCode, wParam, lParam);
				}
			}
			else
			{
				result = SiCWin32Helper.CallNextHookEx(hookId, nCode, wParam, lParam);
			}

			return result;
		}


		/// <summary>
		/// Aktiviert die Touch-Mauskonvertierung. 
		/// </summary>
		public static void EnableTouchToMouseConversion()
		{
			// Unhooks only once; setting the flag back to true lets a later
			// DisableTouchToMouseConversion hook again.
			if (isMouseToTouchEnabled)
			{
				// should not happen.
				return;
			}

			SiCWin32Helper.UnhookWindowsHookEx(hookId);

			isMouseToTouchEnabled = true;
		}

		#region private fields

		/// <summary>
		/// Held in a static field so the delegate passed to SetWindowsHookEx stays referenced while
		/// the hook is installed.
		/// </summary>
		private static readonly SiCWin32Helper.LowLevelMouseProc hookCallback = new SiCWin32Helper.LowLevelMouseProc(HookCallback);
		private static IntPtr hookId = IntPtr.Zero;
		private static bool isMouseToTouchEnabled = true;
		private static bool isPointSet = false;
		private static Point storedCursorPos = new Point();
		/// <summary>
		/// Passt die Pen-Enum
		/// </summary>
		private static readonly int NO_PEN_FLAG = 128;
		#endregion private fields
	}
}

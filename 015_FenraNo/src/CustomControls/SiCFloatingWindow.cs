/*
 * Turns a borderless, transparent WPF window with no taskbar entry into a floating window. It
 * stays on one screen, can be kept inside its owner window, and resizes through eight template
 * thumbs or to fit its content. It can also blur the floating windows that lie under it. Placement
 * requests come from the load, show, size, location, state and owner events and go through
 * EnsureCompletelyOnOneScreen and EnsureOverOwnerWindow, which both end in MoveWithinScreenRect
 * and the static Move/ResizeRectIntoValidBounds helpers. Content sizing is coalesced into one
 * queued UpdateSize at Background priority. Fading is shared across instances through a static
 * Dirty handler and a static capture flag, and blur sources are rebuilt for every loaded window
 * from one list of windows sorted top to bottom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using FenraNo.Helpers;
using FenraNo.Manager;
using SiEffects;
using SiEffects.Behavior;
using Screen = System.Windows.Forms.Screen;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Ein übergeordneter Fensterrahmen, dessen Inhalt und Titelleiste sich, je nach Aktualität des Fensters,
	/// transparent nach Außen verhalten kann.
	/// </summary>
	[TemplatePart(Name = PART_TransparentContent, Type = typeof(Grid))]
	[TemplatePart(Name = PART_BlurLayer, Type = typeof(SiCManagedEffectLayerPresenterCrystalBlurEffect))]
	[TemplatePart(Name = PART_Header, Type = typeof(FrameworkElement))]
	public class SiCFloatingWindow : SiCWindow
	{
		/// <summary>
		/// Win32 message numbers that WndProc reads to follow the system move/size loop and to
		/// rewrite the proposed window rectangle during a move.
		/// </summary>
		private const int WM_CAPTURECHANGED = 0x0215;
		private const int WM_ENTERSIZEMOVE = 0x0231;
		private const int WM_EXITSIZEMOVE = 0x0232;
		private const int WM_MOVING = 0x0216;

		private const string PART_Header = "PART_Header";

		private const string PART_TransparentContent = "PART_TransparentContent";

		private const string PART_BlurLayer = "PART_BlurLayer";

		/// <summary>
		/// Priority for both the queued UpdateSize and the queued UpdateMaxChildDesiredSize, so
		/// they run after the input and layout work already waiting on the dispatcher.
		/// </summary>
		private const DispatcherPriority _updateSizePriority =
			DispatcherPriority.Background;

		private Thumb _topLeftResizeThumb;
		private Thumb _topResizeThumb;
		private Thumb _topRightResizeThumb;
		private Thumb _leftResizeThumb;
		private Thumb _rightResizeThumb;
		private Thumb _bottomLeftResizeThumb;
		private Thumb _bottomResizeThumb;
		private Thumb _bottomRightResizeThumb;
		/// <summary>
		/// Set by a double-click on a resize thumb. The next DragDelta is swallowed and clears it,
		/// so the size set by ResizeToContent is not replaced at once by a drag step.
		/// </summary>
		private bool _isSizeReset;
		private bool _isHeaderHandlerRegistered;
		/// <summary>
		/// Blur setting saved while a drag move has blurring turned off. Null means nothing is
		/// saved, which stops DisableBlurring from overwriting a value already saved.
		/// </summary>
		private bool? _hasBlurredBackgroundCached;
		private FrameworkElement _headerElement;
		private IntPtr _handle;
		/// <summary>
		/// MinHeight from before the touch keyboard forced a smaller window. A value above zero is
		/// what IsSizeChangedForced reports.
		/// </summary>
		private double _savedMinHeight;
		/// <summary>
		/// Bounds from before the touch-keyboard move. Rect.Empty means there is nothing to
		/// restore.
		/// </summary>
		private Rect _savedBounds;
		private Grid _partTransparentContent;
		private SiCManagedEffectLayerPresenterCrystalBlurEffect _partBlurLayer;
		private System.Timers.Timer _fadedOutTimer;
		/// <summary>
		/// Shared by all instances and recomputed on each EndFadeOut, so it only reflects the last
		/// check across all floating windows.
		/// </summary>
		private static bool _isMouseCaptureWithinAnyFloatingWindow;
		/// <summary>
		/// Owner top-left at the last follow step. Owner_LocationChanged moves this window by the
		/// difference between this point and the new owner position.
		/// </summary>
		private Point _lastOwnerLocation;
		private ResizeMode _oldResizeMode;
		/// <summary>
		/// Lets only one UpdateMaxChildDesiredSize wait on the dispatcher at a time.
		/// </summary>
		private bool _isRefreshChildMaxDesiredSizeQueued;
		/// <summary>
		/// Mutes OnChildDesiredSizeChanged while this class measures the child itself, so its own
		/// Measure calls do not queue more work.
		/// </summary>
		private bool _ignoreChildDesiredSizeChanged;
		/// <summary>
		/// Desired size of the child when measured against the maximum window size. A change in
		/// this value is what triggers a new UpdateSize.
		/// </summary>
		protected Size _childDesiredMaxSize;
		/// <summary>
		/// True while an UpdateSize(true) is pending. It is cleared only by that queued call.
		/// </summary>
		protected bool _isUpdateSizeQueued;
		/// <summary>
		/// Set when code forced a width or height, so the next ResizeToContent is skipped once and
		/// the forced size is kept.
		/// </summary>
		protected bool _suspendAutoSizing;
		/// <summary>
		/// Size last written during the current thumb drag. It is null before the first DragDelta
		/// and after DragCompleted, so the first step of each drag is always applied.
		/// </summary>
		private double? _lastDragWidth;
		private double? _lastDragHeight;

		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(object), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// Read-only attached property, so child elements can read it through GetIsMoving. It is
		/// true from WM_ENTERSIZEMOVE until WM_EXITSIZEMOVE or a capture change, and each change
		/// calls the virtual OnIsMovingChanged.
		/// </summary>
		private static readonly DependencyPropertyKey _IsMovingPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("IsMoving", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false, OnIsMovingPropertyChanged));

		public static readonly DependencyProperty IsMovingProperty = _IsMovingPropertyKey.DependencyProperty;

		/// <summary>
		/// Inherits down the element tree, so content can react to whether the window lies fully
		/// inside its owner. It starts as true and is rewritten by UpdateIsOverOwnerWindow.
		/// </summary>
		private static readonly DependencyPropertyKey _IsOverOwnerWindowPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("IsOverOwnerWindow", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty IsOverOwnerWindowProperty =
			_IsOverOwnerWindowPropertyKey.DependencyProperty;

		public static readonly DependencyProperty CanBeMovedProperty =
			DependencyProperty.Register("CanBeMoved", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsAutoSizingProperty =
			DependencyProperty.Register("IsAutoSizing", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty CanBeMovedOutsideOwnerWindowProperty =
			DependencyProperty.Register("CanBeMovedOutsideOwnerWindow", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		/// <summary>
		/// A non-null FloatingSize fixes Width and Height in UpdateSize and takes precedence over
		/// IsAutoSizing. Any change queues an UpdateSize.
		/// </summary>
		public static readonly DependencyProperty FloatingSizeProperty =
			DependencyProperty.Register("FloatingSize", typeof(Size?), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(null, FloatingSizePropertyChanged));

		/// <summary>
		/// The default is read from the blur effect's enabled flag once, when the property is
		/// registered. The coerce callback keeps the effective value false whenever that flag is
		/// not true, whatever value was set.
		/// </summary>
		public static readonly DependencyProperty HasBlurredBackgroundProperty =
			DependencyProperty.Register("HasBlurredBackground", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(
					SiCManagedEffectLayerPresenterCrystalBlurEffect.IsCrystalBlurEffectEnabled == true, null,
					HasBlurredBackgroundCoerceValue));

		public static readonly DependencyProperty IsAutomaticOnScreenPlacementEnabledProperty =
			DependencyProperty.Register("IsAutomaticOnScreenPlacementEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsFadedOutProperty =
			DependencyProperty.Register("IsFadedOut", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsFadeOutEnabledProperty =
			DependencyProperty.Register("IsFadeOutEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Set on SiIObservableRegion elements. While it is true, a Dirty event on the element
		/// fades out every floating window that intersects the dirty rectangle.
		/// </summary>
		public static readonly DependencyProperty InfluencesVisibilityProperty =
			DependencyProperty.RegisterAttached("InfluencesVisibility", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false, InfluencesVisibilityPropertyChanged));

		/// <summary>
		/// Given in milliseconds. StartFadeOut copies it into the timer's Interval each time, while
		/// the timer built in the constructor starts with the value present at construction.
		/// </summary>
		public static readonly DependencyProperty FadedOutDurationProperty =
			DependencyProperty.Register("FadedOutDuration", typeof(double), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(250d));

		public static readonly DependencyProperty IsAutoHidingEnabledProperty =
			DependencyProperty.Register("IsAutoHidingEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsActivationLayerLockedProperty =
			DependencyProperty.Register("IsActivationLayerLocked", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsTopResizingEnabledProperty =
			DependencyProperty.Register("IsTopResizingEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsBottomResizingEnabledProperty =
			DependencyProperty.Register("IsBottomResizingEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsLeftResizingEnabledProperty =
			DependencyProperty.Register("IsLeftResizingEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsRightResizingEnabledProperty =
			DependencyProperty.Register("IsRightResizingEnabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));

		/// <summary>
		/// True from OnDragMoveBegin to OnDragMoveEnded. During that time no size updates are
		/// queued, and the screen check on a location change is skipped.
		/// </summary>
		private static readonly DependencyPropertyKey IsInDragMovePropertyKey =
			DependencyProperty.RegisterReadOnly("IsInDragMove", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsInDragMoveProperty = IsInDragMovePropertyKey.DependencyProperty;

		public static readonly DependencyProperty IsShadowDisabledProperty =
			DependencyProperty.Register("IsShadowDisabled", typeof(bool), typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Chooses how a rectangle is brought into a target area. Move keeps the size and shifts
		/// the rectangle; Resize keeps the position where it can and clips the edges that stick
		/// out.
		/// </summary>
		private enum SiEValidBoundsStrategy
		{
			Move,
			Resize
		}

		/// <summary>
		/// Get's/ Set's the Header Data
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Der Inhalt für Header des Fensters.")]
		public object Header
		{
			get { return (object) GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public event EventHandler SizeChangedForced;

		/// <summary>
		/// Raised with null event args each time the touch-keyboard handling lowers or restores
		/// MinHeight.
		/// </summary>
		private void OnSizeChangedForced()
		{
			SizeChangedForced?.Invoke(this, null);
		}

		/// <summary>
		/// The setter is private: the value changes only through the window-message handling in
		/// WndProc.
		/// </summary>
		public bool IsMoving
		{
			get { return GetIsMoving(this); }
			private set { SetIsMoving(this, value); }
		}

		[AttachedPropertyBrowsableForChildren]
		public static bool GetIsMoving(DependencyObject obj)
		{
			return (bool) obj.GetValue(IsMovingProperty);
		}

		private static void SetIsMoving(DependencyObject obj, bool value)
		{
			obj.SetValue(_IsMovingPropertyKey, value);
		}

		private static void OnIsMovingPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			SiCFloatingWindow target = d as SiCFloatingWindow;
			if (target != null)
			{
				target.OnIsMovingChanged();
			}
		}

		protected virtual void OnIsMovingChanged()
		{
		}

		public static bool GetIsOverOwnerWindow(DependencyObject obj)
		{
			return (bool) obj.GetValue(IsOverOwnerWindowProperty);
		}

		/// <summary>
		/// Protected so subclasses can set the flag themselves, for example from an override of
		/// UpdateIsOverOwnerWindow.
		/// </summary>
		protected static void SetIsOverOwnerWindow(DependencyObject obj, bool value)
		{
			obj.SetValue(_IsOverOwnerWindowPropertyKey, value);
		}
		
		/// <summary>
		/// Gibt zurück oder setzt, ob dieses Fenster verschoben werden kann.
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob dieses Fenster verschoben werden kann.")]
		public bool CanBeMoved
		{
			get { return (bool) GetValue(CanBeMovedProperty); }
			set { SetValue(CanBeMovedProperty, value); }
		}

		/// <summary>
		/// Gibt zurück oder setzt, ob dieses Fenster sich automatisch an den Content anpasst.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt zurück oder setzt, ob dieses Fenster sich automatisch an den Content anpasst.")]
		public bool IsAutoSizing
		{
			get { return (bool) GetValue(IsAutoSizingProperty); }
			set { SetValue(IsAutoSizingProperty, value); }
		}

		/// <summary>
		/// Gibt zurück oder setzt, ob dieses Fenster außerhalb des Hauptfensters verschoben werden darf.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Gibt zurück oder setzt, ob dieses Fenster außerhalb des Hauptfensters verschoben werden darf.")]
		public bool CanBeMovedOutsideOwnerWindow
		{
			get { return (bool) GetValue(CanBeMovedOutsideOwnerWindowProperty); }
			set { SetValue(CanBeMovedOutsideOwnerWindowProperty, value); }
		}

		public Rect Bounds => SiCWindowService.GetBounds(this);
		
		/// <summary>
		/// Gibt eine vorgegebene Größe für das Fenster an
		/// </summary>
		[Browsable(true), Category("Evvovik"), Description("Gibt eine vorgegebene Größe für das Fenster an")]
		public Size? FloatingSize
		{
			get { return (Size?) GetValue(FloatingSizeProperty); }
			set { SetValue(FloatingSizeProperty, value); }
		}

		private static void FloatingSizePropertyChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			SiCFloatingWindow target = sender as SiCFloatingWindow;
			if (target != null)
			{
				target.EnqueueLowPriorityUpdateSize();
			}
		}

		/// <summary>
		/// Bestimmt, ob das  Fenster seinen Hintergrund weichzeichnen soll oder nicht.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Bestimmt, ob das  Fenster seinen Hintergrund weichzeichnen soll oder nicht.")]
		public bool HasBlurredBackground
		{
			get { return (bool) GetValue(HasBlurredBackgroundProperty); }
			set { SetValue(HasBlurredBackgroundProperty, value); }
		}

		/// <summary>
		/// The result is true only when the base value is true and the effect flag equals true.
		/// Examples: base true with the flag false or null gives false; base false always gives
		/// false.
		/// </summary>
		private static object HasBlurredBackgroundCoerceValue(DependencyObject sender,
			object baseValue)
		{
			bool newHasBlurredBackground = true;
			if (baseValue != null)
			{
				newHasBlurredBackground = (bool) baseValue &&
				                          SiCManagedEffectLayerPresenterCrystalBlurEffect
					                          .IsCrystalBlurEffectEnabled == true;
			}

			return newHasBlurredBackground;
		}

		/// <summary>
		/// Gibt an, ob das Fenster bei Bewegungen/Größenänderungen selbst dafür sorgen soll, dass es vollständig
		/// auf dem Bildschirm ist oder nicht.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Gibt an, ob das Fenster bei Bewegungen/Größenänderungen selbst dafür sorgen soll, dass es vollständig auf dem Bildschirm ist oder nicht.")]
		public bool IsAutomaticOnScreenPlacementEnabled
		{
			get { return (bool) GetValue(IsAutomaticOnScreenPlacementEnabledProperty); }
			set { SetValue(IsAutomaticOnScreenPlacementEnabledProperty, value); }
		}

		/// <summary>
		/// Bestimmt, ob das Fenster nur als Rahmen angezeigt werden soll oder der komplette Inhalt gezeigt wird.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Bestimmt, ob das Fenster nur als Rahmen angezeigt werden soll oder der komplette Inhalt gezeigt wird.")]
		public bool IsFadedOut
		{
			get { return (bool) GetValue(IsFadedOutProperty); }
			set { SetValue(IsFadedOutProperty, value); }
		}

		/// <summary>
		/// Bestimmt, ob dieses Fenster bei Änderungen am Hintergrund (siehe Attached DP InfluencesVisibility) ausgeblendet werden soll oder nicht. 
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Bestimmt, ob dieses Fenster bei Änderungen am Hintergrund (siehe Attached DP InfluencesVisibility) ausgeblendet werden soll oder nicht. ")]
		public bool IsFadeOutEnabled
		{
			get { return (bool) GetValue(IsFadeOutEnabledProperty); }
			set { SetValue(IsFadeOutEnabledProperty, value); }
		}

		public static bool GetInfluencesVisibility(DependencyObject obj)
		{
			return (bool) obj.GetValue(InfluencesVisibilityProperty);
		}

		public static void SetInfluencesVisibility(DependencyObject obj, bool value)
		{
			obj.SetValue(InfluencesVisibilityProperty, value);
		}

		/// <summary>
		/// Only elements that are both SiIObservableRegion and FrameworkElement are hooked. The
		/// handlers are static, so the region holds no reference to any window. Unloaded is hooked
		/// too, so the subscription ends when the element leaves the tree. Unhooking here happens
		/// only on a change from true to false.
		/// </summary>
		private static void InfluencesVisibilityPropertyChanged(DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			SiIObservableRegion target = sender as SiIObservableRegion;
			bool newValue = (bool) args.NewValue;
			if (target != null && args.NewValue != null && sender is FrameworkElement)
			{
				if (newValue)
				{
					target.Dirty += OnElementInfluencingFloatingWindowVisibilityDirty;
					(sender as FrameworkElement).Unloaded +=
						OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
				}
				else
				{
					if ((bool) args.OldValue)
					{
						target.Dirty -= OnElementInfluencingFloatingWindowVisibilityDirty;
						(sender as FrameworkElement).Unloaded -=
							OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
					}
				}
			}
		}

		/// <summary>
		/// Dauer in ms, für die das Fenster ausgeblendet werden soll, wenn an einem sich Überschneidenden SiIObservableRegion das Dirty-Event
		/// ausgelöst wird. 
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Dauer in ms, für die das Fenster ausgeblendet werden soll, wenn an einem sich Überschneidenden SiIObservableRegion das Dirty-Event ausgelöst wird. ")]
		public double FadedOutDuration
		{
			get { return (double) GetValue(FadedOutDurationProperty); }
			set { SetValue(FadedOutDurationProperty, value); }
		}

		/// <summary>
		/// Gibt zurück oder setzt, ob für dieses Fenster das automatische Ausblenden aktiviert ist (z.B. wenn die Glasscheibe sichtbar wird).
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description(
			 "Gibt zurück oder setzt, ob für dieses Fenster das automatische Ausblenden aktiviert ist (z.B. wenn die Glasscheibe sichtbar wird).")]
		public bool IsAutoHidingEnabled
		{
			get { return (bool) GetValue(IsAutoHidingEnabledProperty); }
			set { SetValue(IsAutoHidingEnabledProperty, value); }
		}
		
		/// <summary>
		/// Gibt zurück, ob LockActivationLayer von SiCFloatingWindow aktiv ist
		/// &lt;True&gt; oder nicht &lt;False&gt;
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt zurück, ob LockActivationLayer von SiCFloatingWindow aktiv ist <True> oder nicht <False>")]
		public bool IsActivationLayerLocked
		{
			get { return (bool) GetValue(IsActivationLayerLockedProperty); }
			set { SetValue(IsActivationLayerLockedProperty, value); }
		}

		public bool IsMouseOverHeader => _headerElement != null && _headerElement.IsMouseOver;

		/// <summary>
		/// Gibt an, ob das Fenster am oberen Rand vergrößert/verkleinert werden darf.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt an, ob das Fenster am oberen Rand vergrößert/verkleinert werden darf.")]
		public bool IsTopResizingEnabled
		{
			get { return (bool) GetValue(IsTopResizingEnabledProperty); }
			set { SetValue(IsTopResizingEnabledProperty, value); }
		}

		/// <summary>
		/// Gibt an, ob das Fenster am unteren Rand vergrößert/verkleindert werden darf.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt an, ob das Fenster am unteren Rand vergrößert/verkleindert werden darf.")]
		public bool IsBottomResizingEnabled
		{
			get { return (bool) GetValue(IsBottomResizingEnabledProperty); }
			set { SetValue(IsBottomResizingEnabledProperty, value); }
		}

		/// <summary>
		/// Gibt an, ob das Fenster am linken Rand vergrößert/verkleinert werden darf.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt an, ob das Fenster am linken Rand vergrößert/verkleinert werden darf.")]
		public bool IsLeftResizingEnabled
		{
			get { return (bool) GetValue(IsLeftResizingEnabledProperty); }
			set { SetValue(IsLeftResizingEnabledProperty, value); }
		}

		/// <summary>
		/// Gibt an, ob das Fenster am rechten Rand vergrößert/verkleinert werden darf.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt an, ob das Fenster am rechten Rand vergrößert/verkleinert werden darf.")]
		public bool IsRightResizingEnabled
		{
			get { return (bool) GetValue(IsRightResizingEnabledProperty); }
			set { SetValue(IsRightResizingEnabledProperty, value); }
		}

		public bool IsInDragMove
		{
			get { return (bool) GetValue(IsInDragMoveProperty); }
			private set { SetValue(IsInDragMovePropertyKey, value); }
		}

		/// <summary>
		/// Gibt zurück oder setzt, ob dieses Fenster keine Shatten hat.
		/// </summary>
		[Browsable(true), Category("Evvovik"),
		 Description("Gibt zurück oder setzt, ob dieses Fenster keine Shatten hat.")]
		public bool IsShadowDisabled
		{
			get { return (bool) GetValue(IsShadowDisabledProperty); }
			set { SetValue(IsShadowDisabledProperty, value); }
		}

		/// <summary>
		/// Ratio between device pixels and WPF units for the host screen, used to scale screen
		/// rectangles. It is recomputed whenever the window may have moved to another screen.
		/// </summary>
		public Point DpiFactors { get; set; }
		/// <summary>
		/// True while the touch-keyboard handling holds a saved MinHeight.
		/// </summary>
		public bool IsSizeChangedForced => _savedMinHeight > 0.0d;
		
		/// <summary>
		/// Points the style key at this type so its own default template is used. It also overrides
		/// the Alt+F4 metadata: AllowClosingWithAltF4 defaults to false and ClosesMainWindowOnAltF4
		/// to true for this type.
		/// </summary>
		static SiCFloatingWindow()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(typeof(SiCFloatingWindow)));
			AllowClosingWithAltF4Property.OverrideMetadata(typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(false));
			ClosesMainWindowOnAltF4Property.OverrideMetadata(typeof(SiCFloatingWindow),
				new FrameworkPropertyMetadata(true));
		}

		/// <summary>
		/// Sets the window up so that the template draws everything: no system frame, transparent
		/// background, manual placement and no taskbar entry. The fade timer is created once here;
		/// its Elapsed handler is removed on unload and close and added again on load.
		/// </summary>
		public SiCFloatingWindow()
		{
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
			SizeChanged += OnSizeChanged;
			Activated += OnActivated;
			Closed += OnWindowClosed;

			_fadedOutTimer = new System.Timers.Timer(FadedOutDuration);
			_fadedOutTimer.Elapsed += OnFadedOutTimerElapsed;

			WindowStyle = WindowStyle.None;
			WindowState = WindowState.Normal;
			WindowStartupLocation = WindowStartupLocation.Manual;
			AllowsTransparency = true;
			Background = System.Windows.Media.Brushes.Transparent;
			ShowInTaskbar = false;
			ResizeMode = ResizeMode.CanResize;

			SnapsToDevicePixels = true;

			// DpiFactors must be set before any bounds or screen comparisons run, because all of
			// them divide by it.
			DpiFactors = SiCEffectsHelper.CalculateHostScreenDpiFactors(this);
		}

		/// <summary>
		/// Returns the header's screen rectangle in WPF units. The PointToScreen position is in
		/// device pixels and is divided by DpiFactors, while ActualWidth and ActualHeight are
		/// already in units. Returns Rect.Empty when there is no visible header.
		/// </summary>
		public Rect GetHeaderBounds()
		{
			Rect bounds = Rect.Empty;
			if (_headerElement != null && _headerElement.IsVisible)
			{
				Point position = _headerElement.PointToScreen(new Point(0, 0));
				bounds = new Rect(position.X / DpiFactors.X, position.Y / DpiFactors.Y, _headerElement.ActualWidth, _headerElement.ActualHeight);
			}

			return bounds;
		}

		/// <summary>
		/// Ends the subscription made in InfluencesVisibilityPropertyChanged once the element
		/// unloads, removing both the Unloaded and the Dirty handler.
		/// </summary>
		private static void OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility(object sender,
			RoutedEventArgs e)
		{
			if (sender is FrameworkElement && sender is SiIObservableRegion)
			{
				(sender as FrameworkElement).Unloaded -=
					OnUnLoadFrameworkElementInfluencingFloatingWindowVisibility;
				(sender as SiIObservableRegion).Dirty -= OnElementInfluencingFloatingWindowVisibilityDirty;
			}
		}

		/// <summary>
		/// e.Data is the dirty rectangle. Every application window whose bounds intersect it and
		/// that has blur and fade-out enabled starts or restarts its fade.
		/// </summary>
		private static void OnElementInfluencingFloatingWindowVisibilityDirty(object sender,
			SiCEventArgs<Rect> e)
		{
			if (Application.Current?.Windows != null)
			{
				List<SiCFloatingWindow> floatingWindows = FindFloatingWindowsIntersectingWithRect(e.Data,
					Application.Current.Windows.Cast<Window>());

				foreach (SiCFloatingWindow floatingWindow in floatingWindows)
				{
					if (floatingWindow.HasBlurredBackground && floatingWindow.IsFadeOutEnabled)
					{
						floatingWindow.StartFadeOut();
					}
				}
			}
		}

		/// <summary>
		/// Shifts rect without changing its size. A left overflow is handled before a right one, so
		/// a rect wider than validBounds ends aligned left; the top and bottom work the same way.
		/// Example: bounds 0..1000 and rect X=900 W=300 give X=700. An empty validBounds, as with
		/// no owner, leaves rect unchanged.
		/// </summary>
		protected static void MoveRectIntoValidBounds(ref Rect rect, Rect validBounds)
		{
			if (!validBounds.IsEmpty)
			{
				if (rect.Left < validBounds.Left)
				{
					rect.X = validBounds.Left;
				}
				else if (rect.Right > validBounds.Right)
				{
					rect.X = validBounds.Right - rect.Width;
				}

				if (rect.Top < validBounds.Top)
				{
					rect.Y = validBounds.Top;
				}
				else if (rect.Bottom > validBounds.Bottom)
				{
					rect.Y = validBounds.Bottom - rect.Height;
				}
			}
		}

		/// <summary>
		/// Clips each edge that sticks out of validBounds. A clip is skipped when the remaining
		/// width or height would be zero or less, so a rect lying fully outside keeps its size on
		/// that axis. Example: bounds 0..1000 and rect X=-100 W=400 become X=0 W=300.
		/// </summary>
		protected static void ResizeRectIntoValidBounds(ref Rect rect, Rect validBounds)
		{
			if (!validBounds.IsEmpty)
			{
				if (rect.Left < validBounds.Left)
				{
					double newWidth = rect.Right - validBounds.Left;
					if (newWidth > 0)
					{
						rect.X = validBounds.Left;
						rect.Width = newWidth;
					}
				}

				if (rect.Right > validBounds.Right)
				{
					double newWidth = validBounds.Right - rect.Left;
					if (newWidth > 0)
					{
						rect.Width = newWidth;
					}
				}

				if (rect.Top < validBounds.Top)
				{
					double newHeight = rect.Bottom - validBounds.Top;
					if (newHeight > 0)
					{
						rect.Y = validBounds.Top;
						rect.Height = newHeight;
					}
				}

				if (rect.Bottom > validBounds.Bottom)
				{
					double newHeight = validBounds.Bottom - rect.Top;
					if (newHeight > 0)
					{
						rect.Height = newHeight;
					}
				}
			}
		}

		/// <summary>
		/// Stops the timer and removes the handler, so no fade callback reaches a closed window.
		/// </summary>
		private void OnWindowClosed(object sender, EventArgs e)
		{
			_fadedOutTimer.Stop();
			_fadedOutTimer.Elapsed -= OnFadedOutTimerElapsed;
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is posted to the
		/// window's dispatcher before any dependency property is touched.
		/// </summary>
		private void OnFadedOutTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Dispatcher.BeginInvoke(new Action(EndFadeOut));
		}

		/// <summary>
		/// The timer keeps its default auto-reset, so ticks can arrive after the window has faded
		/// back in; the IsFadedOut check turns those ticks into no-ops. While any floating window
		/// has mouse capture within it, the fade is started again instead of ended.
		/// </summary>
		private void EndFadeOut()
		{
			if (IsFadedOut)
			{
				_isMouseCaptureWithinAnyFloatingWindow = false;
				if (Application.Current?.Windows != null)
				{
					foreach (Window window in Application.Current.Windows)
					{
						if (window is SiCFloatingWindow && window.IsMouseCaptureWithin)
						{
							_isMouseCaptureWithinAnyFloatingWindow = window.IsMouseCaptureWithin;
							break;
						}
					}
				}

				if (_isMouseCaptureWithinAnyFloatingWindow)
				{
					StartFadeOut();
				}
				else
				{
					SetCurrentValue(IsFadedOutProperty, false);
				}
			}
		}

		/// <summary>
		/// Stopping a running timer first makes the full FadedOutDuration count from this call, so
		/// repeated Dirty events extend the fade.
		/// </summary>
		private void StartFadeOut()
		{
			if (_fadedOutTimer.Enabled)
			{
				_fadedOutTimer.Stop();
			}

			_fadedOutTimer.Interval = FadedOutDuration;

			SetCurrentValue(IsFadedOutProperty, true);
			_fadedOutTimer.Start();
		}

		/// <summary>
		/// A faded window is activated when the pointer enters it, and OnActivated then refreshes
		/// the blur.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			
			if (IsFadedOut)
			{
				Activate();
			}
		}

		/// <inheritdoc />
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Key presses are raised again on the owner and the base handler is not called.
			// Without an owner, the event goes nowhere.
			if (Owner != null)
			{
				Owner.RaiseEvent(e);
			}
		}

		/// <inheritdoc />
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Key releases are forwarded the same way as key presses.
			if (Owner != null)
			{
				Owner.RaiseEvent(e);
			}
		}

		/// <summary>
		/// Runs on every load, which can happen again without the window closing. The handlers
		/// added here are removed in OnUnloaded.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			//this should be done, if the window is loaded but not shown
			EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);

			//this should be done, if the window is loaded, but the owner has changed his position while the window was not shown
			//if loaded again without closing it, the owner position does not change if shown the next time
			if (!CanBeMovedOutsideOwnerWindow)
			{
				EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
			}

			UpdateIsOverOwnerWindow();

			// Removing before adding keeps a single subscription when Loaded runs again after
			// Unloaded.
			_fadedOutTimer.Elapsed -= OnFadedOutTimerElapsed;
			_fadedOutTimer.Elapsed += OnFadedOutTimerElapsed;
			SiCTouchKeyboardManager.IsTouchKeyboardVisibleChanged += OnIsTouchKeyboardVisibleChanged; 


			// Clears the touch-keyboard restore state, so a forced size from an earlier showing is
			// not restored after a reload.
			_savedMinHeight = 0.0d;
			_savedBounds = Rect.Empty;

			//allows to suppress a fadeout during dragging a window...
			SetValue(SiCWindowService.SuppressesLockProperty, true);

			// Subscribes to owner moves and resizes for following and containment, and records the
			// start point for Owner_LocationChanged. It also copies the owner's command and input
			// bindings, so the owner's shortcuts resolve here as well.
			if (Owner != null)
			{
				Owner.LocationChanged += Owner_LocationChanged;
				Owner.SizeChanged += Owner_SizeChanged;
				_lastOwnerLocation = GetOwnerBounds().TopLeft;
				CommandBindings.AddRange(Owner.CommandBindings);
				InputBindings.AddRange(Owner.InputBindings);
			}

			// Only the first visual child is watched. Its visibility changes queue a size update
			// and a blur refresh.
			if (VisualChildrenCount > 0)
			{
				UIElement child = GetVisualChild(0) as UIElement;
				if (child != null)
				{
					child.IsVisibleChanged += OnChildIsVisibleChanged;
				}
			}

			// RegisterForHeaderEvents checks its own flag, so a header that is already hooked is
			// not subscribed twice.
			if (_headerElement != null)
			{
				RegisterForHeaderEvents();
			}

		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (Owner != null)
			{
				Owner.LocationChanged -= Owner_LocationChanged;
				Owner.SizeChanged -= Owner_SizeChanged;
			}

			_fadedOutTimer.Elapsed -= OnFadedOutTimerElapsed;
			SiCTouchKeyboardManager.IsTouchKeyboardVisibleChanged -= OnIsTouchKeyboardVisibleChanged;

			// The other windows refresh their blur first, and then this window's own blur sources
			// are emptied one by one.
			RefreshAllBackgroundBlurring();

			if (_partBlurLayer != null && _partBlurLayer.Sources != null)
			{
				while (_partBlurLayer.Sources.Count > 0)
				{
					_partBlurLayer.Sources.RemoveAt(0);
				}
			}

			if (VisualChildrenCount > 0)
			{
				UIElement child = GetVisualChild(0) as UIElement;
				if (child != null)
				{
					child.IsVisibleChanged -= OnChildIsVisibleChanged;
				}
			}

			if (_headerElement != null)
			{
				UnregisterFromHeaderEvents();
			}
		}

		/// <summary>
		/// A child that became visible may have a new size, so a size update is queued. The change
		/// in visibility also changes what lies under other windows, so blurring is refreshed for
		/// all of them.
		/// </summary>
		private void OnChildIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((sender as UIElement)?.IsVisible == true)
			{
				EnqueueLowPriorityUpdateSize();
			}

			if ((bool) e.NewValue)
			{
				RefreshAllBackgroundBlurring();
			}
		}

		/// <summary>
		/// An owner resize can leave this window outside the owner. When confinement is on the
		/// window is moved back, and IsOverOwnerWindow is updated in every case.
		/// </summary>
		private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (!CanBeMovedOutsideOwnerWindow)
			{
				EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
			}

			UpdateIsOverOwnerWindow();
		}

		/// <summary>
		/// With confinement on, the window follows the owner by the same offset. Example: the
		/// owner's top-left moves from (100,100) to (150,80), so Left grows by 50 and Top shrinks
		/// by 20. Without confinement the window stays where it is and only IsOverOwnerWindow is
		/// updated.
		/// </summary>
		private void Owner_LocationChanged(object sender, EventArgs e)
		{
			if (!CanBeMovedOutsideOwnerWindow)
			{
				Point ownerLocation = GetOwnerBounds().TopLeft;
				Vector deltaVector = ownerLocation - _lastOwnerLocation;
				if (deltaVector.LengthSquared > 0)
				{
					if (Math.Abs(deltaVector.X) > Double.Epsilon)
					{
						Left += deltaVector.X;
					}

					if (Math.Abs(deltaVector.Y) > Double.Epsilon)
					{
						Top += deltaVector.Y;
					}
				}

				_lastOwnerLocation = ownerLocation;
			}

			UpdateIsOverOwnerWindow();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			SiEValidBoundsStrategy strategy = SiEValidBoundsStrategy.Resize;
			// A previous size of (0,0) marks the first layout of a new window, so it is shifted
			// into place rather than clipped.
			if (e.PreviousSize.Equals(new Size(0, 0)))
			{
				//new window opened - set position
				strategy = SiEValidBoundsStrategy.Move;
			}

			if (!CanBeMovedOutsideOwnerWindow)
			{
				EnsureOverOwnerWindow(strategy);
			}


			// The screen check runs after the owner check, so it can shift the window again and
			// has the final say.
			EnsureCompletelyOnOneScreen(strategy);
			UpdateIsOverOwnerWindow();
		}

		/// <summary>
		/// DragMove runs the system move loop and returns once the button is released, so the check
		/// below usually ends the drag in the same handler call. A subclass can refuse the drag by
		/// returning false from OnDragMoveBegin.
		/// </summary>
		private void HeaderElement_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.LeftButton == MouseButtonState.Pressed) && CanBeMoved && OnDragMoveBegin())
			{
				if (WindowState == WindowState.Maximized)
				{
					WindowState = WindowState.Normal;
				}

				DragMove();
			}

			if (IsInDragMove && Mouse.LeftButton != MouseButtonState.Pressed)
			{
				OnDragMoveEnded();
			}
		}

		/// <summary>
		/// Activation can change the z-order, so the blur sources of all windows are rebuilt.
		/// </summary>
		private void OnActivated(object sender, EventArgs e)
		{
			if (HasBlurredBackground)
			{
				RefreshAllBackgroundBlurring();
			}
		}

		/// <summary>
		/// WM_ENTERSIZEMOVE and WM_EXITSIZEMOVE bracket a system move or size loop and drive
		/// IsMoving; a capture change while moving also ends it. For WM_MOVING, lParam points to
		/// the proposed RECT, and writing it back changes where the system places the window.
		/// Returning zero without setting handled keeps default processing.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_ENTERSIZEMOVE)
			{
				IsMoving = true;
			}
			else if (msg == WM_EXITSIZEMOVE)
			{
				// During a header drag, OnDragMoveEnded performs this screen check instead.
				if (!IsInDragMove)
				{
					EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);
				}

				IsMoving = false;
			}
			else if (IsMoving && msg == WM_CAPTURECHANGED)
			{
				IsMoving = false;
			}
			else if (msg == WM_MOVING)
			{
				if (!CanBeMoved || !CanBeMovedOutsideOwnerWindow)
				{
					SiCWin32Helper.Types.RECT positionRect = (SiCWin32Helper.Types.RECT) Marshal.PtrToStructure(lParam, typeof(SiCWin32Helper.Types.RECT));
					Rect newBounds = positionRect.ToSystemWindowsRect();

					// Replacing the proposal with the current bounds pins the window in place.
					// Otherwise the proposal is shifted into the owner: with an owner spanning
					// 0..800, a proposal at X=700 W=200 becomes X=600.
					if (!CanBeMoved)
					{
						//retain old bounds
						newBounds = Bounds;
					}
					else if (!CanBeMovedOutsideOwnerWindow)
					{
						//move new bounds inside owner window
						Rect ownerBounds = GetOwnerBounds();
						MoveRectIntoValidBounds(ref newBounds, ownerBounds);
					}

					positionRect = SiCWin32Helper.Types.RECT.FromSystemWindowsRect(newBounds);
					Marshal.StructureToPtr(positionRect, lParam, false);
				}
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Returns Rect.Empty without an owner. The rect helpers treat that as no constraint, and
		/// Contains with an empty rect is false, so IsOverOwnerWindow becomes false.
		/// </summary>
		private Rect GetOwnerBounds()
		{
			Rect bounds = Rect.Empty;
			Window ownerWindow = Owner;
			if (ownerWindow != null)
			{
				bounds = SiCWindowService.GetBounds(ownerWindow);
			}

			return bounds;
		}

		/// <summary>
		/// Does nothing until the window is loaded and shown, so its bounds are real. The
		/// IsOverOwnerWindow flag is always refreshed, but the window is only moved when
		/// IsAutomaticOnScreenPlacementEnabled is set.
		/// </summary>
		private void EnsureOverOwnerWindow(SiEValidBoundsStrategy strategy)
		{
			if (IsLoaded && IsShown)
			{
				UpdateIsOverOwnerWindow();
			
				if (IsAutomaticOnScreenPlacementEnabled)
				{
					if (!GetIsOverOwnerWindow(this))
					{
						MoveOverOwnerWindow(strategy);
					}
				}
			}
		}

		private void MoveOverOwnerWindow(SiEValidBoundsStrategy strategy)
		{
			Rect ownerBounds = GetOwnerBounds();
			MoveWithinScreenRect(ownerBounds, strategy);
		}


		/// <summary>
		/// Has the same preconditions as EnsureOverOwnerWindow. A window spanning two screens also
		/// counts as not on one screen, and is moved or clipped onto the screen chosen by
		/// GetBoundsOfClosestScreen.
		/// </summary>
		private void EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy strategy)
		{
			if (IsLoaded && IsShown && IsAutomaticOnScreenPlacementEnabled)
			{
				if (!IsCompletelyOnOneScreen(this))
				{
					MoveCompletelyOnOneScreen(strategy);
				}
			}
		}

		private void MoveCompletelyOnOneScreen(SiEValidBoundsStrategy strategy)
		{
			MoveWithinScreenRect(GetBoundsOfClosestScreen(), strategy);
		}

		/// <summary>
		/// Writes only the coordinates that changed by more than Epsilon. Any width or height
		/// change turns off SizeToContent, which would otherwise size the window back to its
		/// content, and sets _suspendAutoSizing so the next ResizeToContent skips once. DpiFactors
		/// is recomputed because the window may now be on another screen.
		/// </summary>
		private void MoveWithinScreenRect(Rect targetRect,
			SiEValidBoundsStrategy strategy = SiEValidBoundsStrategy.Move)
		{
			Rect oldBounds = Bounds;
			Rect newBounds = oldBounds;
			if (strategy == SiEValidBoundsStrategy.Move)
			{
				MoveRectIntoValidBounds(ref newBounds, targetRect);
			}
			else if (strategy == SiEValidBoundsStrategy.Resize)
			{
				ResizeRectIntoValidBounds(ref newBounds, targetRect);
			}

			if (Math.Abs(newBounds.Left - oldBounds.Left) > Double.Epsilon)
			{
				Left = newBounds.Left;
			}

			if (Math.Abs(newBounds.Top - oldBounds.Top) > Double.Epsilon)
			{
				Top = newBounds.Top;
			}

			if (Math.Abs(newBounds.Width - oldBounds.Width) > Double.Epsilon)
			{
				_suspendAutoSizing = true;
				SizeToContent = SizeToContent.Manual;
				Width = newBounds.Width;
			}

			if (Math.Abs(newBounds.Height - oldBounds.Height) > Double.Epsilon)
			{
				_suspendAutoSizing = true;
				SizeToContent = SizeToContent.Manual;
				Height = newBounds.Height;
			}

			DpiFactors = SiCEffectsHelper.CalculateHostScreenDpiFactors(this);
		}

		/// <summary>
		/// Windows Forms screen bounds are in device pixels and are divided by DpiFactors before
		/// being compared with Bounds in WPF units. For example, a 3840x2160 screen at factor 1.5
		/// becomes 2560x1440.
		/// </summary>
		private IEnumerable<Screen> FindIntersectingScreens(IEnumerable<Screen> screens)
		{
			List<Screen> foundScreens = new List<Screen>();
			foreach (Screen screen in screens)
			{
				Rect screenBounds = ConvertToRect(screen.Bounds);
				screenBounds.Scale(1 / DpiFactors.X, 1 / DpiFactors.Y);
				Rect windowBounds = Bounds;
				if (screenBounds.IntersectsWith(windowBounds))
				{
					foundScreens.Add(screen);
				}
			}

			return foundScreens;
		}

		/// <summary>
		/// The IsEmpty test is required because a non-overlapping intersection is Rect.Empty. Its
		/// size has negative-infinite sides, and their product is positive infinity, which would
		/// otherwise win. Returns null when no screen overlaps the window.
		/// </summary>
		private Screen FindScreenWithMaxIntersection(IEnumerable<Screen> screens)
		{
			Screen foundScreen = null;
			double maxIntersection = 0.0;
			foreach (Screen screen in screens)
			{
				Rect screenBounds = ConvertToRect(screen.Bounds);
				screenBounds.Scale(1 / DpiFactors.X, 1 / DpiFactors.Y);
				screenBounds.Intersect(Bounds);
				double intersection = screenBounds.Size.Width * screenBounds.Size.Height;
				if (!screenBounds.IsEmpty && intersection > maxIntersection)
				{
					maxIntersection = intersection;
					foundScreen = screen;
				}
			}

			return foundScreen;
		}

		/// <summary>
		/// Picks the screen whose center is nearest to the window center by straight-line distance.
		/// The strict comparison means the first screen in the sequence wins a tie.
		/// </summary>
		private Screen FindClosestScreen(IEnumerable<Screen> screens)
		{
			Screen foundScreen = null;
			double minDistance = double.MaxValue;
			Point windowCenter = GetCenter(Bounds);
			foreach (Screen screen in screens)
			{
				Rect screenBounds = ConvertToRect(screen.Bounds);
				screenBounds.Scale(1 / DpiFactors.X, 1 / DpiFactors.Y);
				Point screenCenter = GetCenter(screenBounds);
				Vector distance = windowCenter - screenCenter;
				double length = distance.Length;
				if (length < minDistance)
				{
					minDistance = length;
					foundScreen = screen;
				}
			}

			return foundScreen;
		}

		private static Point GetCenter(Rect rect)
		{
			return new Point(rect.Left + rect.Width / 2.0, rect.Top + rect.Height / 2.0);
		}

		/// <summary>
		/// Copies a Windows Forms rectangle into a WPF Rect without scaling; callers apply
		/// DpiFactors afterwards.
		/// </summary>
		private static Rect ConvertToRect(System.Drawing.Rectangle rectangle)
		{
			return new Rect(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// Runs again on each template application. Handlers on the previous thumb are removed
		/// before the field is replaced, so an old template's thumbs stop resizing the window. A
		/// missing part leaves the field null, and that edge has no thumb.
		/// </summary>
		private void GetResizeThumbAndRegisterEvents(string templatePart, ref Thumb resizeThumbField)
		{
			if (resizeThumbField != null)
			{
				resizeThumbField.DragDelta -= ResizeThumb_DragDelta;
				resizeThumbField.MouseDoubleClick -= ResizeThumb_MouseDoubleClick;
				resizeThumbField.DragCompleted -= ResizeThumb_DragCompleted;
			}

			resizeThumbField = GetTemplateChild(templatePart) as Thumb;
			if (resizeThumbField != null)
			{
				resizeThumbField.DragDelta += ResizeThumb_DragDelta;
				resizeThumbField.MouseDoubleClick += ResizeThumb_MouseDoubleClick;
				resizeThumbField.DragCompleted += ResizeThumb_DragCompleted;
			}
		}

		/// <summary>
		/// Turns one drag step of a thumb into new bounds. For the left and top thumbs the window
		/// grows opposite to the pointer movement and its left or top moves by the size change
		/// actually applied, so the opposite edge stays fixed. With NoResize or CanMinimize the
		/// drag is ignored.
		/// </summary>
		private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (_isSizeReset || ResizeMode == ResizeMode.NoResize || ResizeMode == ResizeMode.CanMinimize)
			{
				_isSizeReset = false;
			}
			else
			{
				// Manual sizing is required so the explicit Width and Height written below are not
				// replaced by the content size.
				SizeToContent = SizeToContent.Manual;
				Rect oldBounds = new Rect(Left, Top, ActualWidth, ActualHeight);

				double? deltaWidth = null;
				double? deltaHeight = null;

				bool topChanged = false;
				bool leftChanged = false;

				// Each thumb decides which axes change and which edge moves. For example, the
				// top-left thumb with a change of (-20,-10) gives deltaWidth 20 and deltaHeight
				// 10.
				if (sender == _topLeftResizeThumb)
				{
					deltaWidth = -e.HorizontalChange;
					deltaHeight = -e.VerticalChange;
					topChanged = true;
					leftChanged = true;
				}
				else if (sender == _topResizeThumb)
				{
					deltaHeight = -e.VerticalChange;
					topChanged = true;
				}
				else if (sender == _topRightResizeThumb)
				{
					deltaWidth = e.HorizontalChange;
					deltaHeight = -e.VerticalChange;
					topChanged = true;
				}
				else if (sender == _leftResizeThumb)
				{
					deltaWidth = -e.HorizontalChange;
					leftChanged = true;
				}
				else if (sender == _rightResizeThumb)
				{
					deltaWidth = e.HorizontalChange;
				}
				else if (sender == _bottomLeftResizeThumb)
				{
					deltaWidth = -e.HorizontalChange;
					deltaHeight = e.VerticalChange;
					leftChanged = true;
				}
				else if (sender == _bottomResizeThumb)
				{
					deltaHeight = e.VerticalChange;
				}
				else if (sender == _bottomRightResizeThumb)
				{
					deltaWidth = e.HorizontalChange;
					deltaHeight = e.VerticalChange;
				}

				if (deltaWidth != null)
				{
					if (leftChanged)
					{
						// Growing to the left stops completely once the new left edge, in device
						// pixels, would lie left of the current screen. Example: DpiFactors.X 1,
						// Left 100 and deltaWidth 150 give space -50, which is below a screen left
						// of 0, so deltaWidth becomes 0.
						_handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
						var screenFromHandle = Screen.FromHandle(_handle);
						if (screenFromHandle != null)
						{
							double? space = (Left * DpiFactors.X) - deltaWidth;
							double widthAdjust = screenFromHandle.Bounds.Left;
							if (space < widthAdjust)
							{
								deltaWidth = 0;
							}
						}
					}

					// Clamps the width to [MinWidth, MaxWidth]. Example: ActualWidth 300,
					// deltaWidth -250 and MinWidth 100 give deltaWidth -200 and a width of 100;
					// with a left thumb, X becomes Left + 200, so the right edge stays fixed.
					if (this.ActualWidth + deltaWidth < MinWidth)
					{
						deltaWidth = MinWidth - ActualWidth;
					}
					else if (this.ActualWidth + deltaWidth > MaxWidth)
					{
						deltaWidth = MaxWidth - ActualWidth;
					}

					double oldWidth = ActualWidth;
					oldBounds.Width = ActualWidth + deltaWidth.Value;
					double diffWidth = oldBounds.Width - oldWidth;
					if (leftChanged)
					{
						oldBounds.X = Left - diffWidth;
					}
				}

				if (deltaHeight != null)
				{
					// Growing upward stops at Top 0. Example: Top 30 and deltaHeight 50 give -20,
					// so deltaHeight becomes 30 and the new top is 0.
					if (topChanged)
					{
						var toBeCheckedSpace = Top - deltaHeight;
						double heightAdjust = 0;
						if (toBeCheckedSpace < heightAdjust)
						{
							deltaHeight = Top;
						}
					}

					if (this.ActualHeight + deltaHeight < MinHeight)
					{
						deltaHeight = MinHeight - ActualHeight;
					}
					else if (this.ActualHeight + deltaHeight > MaxHeight)
					{
						deltaHeight = MaxHeight - ActualHeight;
					}

					double oldHeight = ActualHeight;
					oldBounds.Height = ActualHeight + deltaHeight.Value;
					double diffHeight = oldBounds.Height - oldHeight;
					if (topChanged)
					{
						oldBounds.Y = Top - diffHeight;
					}
				}

				// Subclasses can adjust the proposed bounds here; the base returns them unchanged.
				Rect newBounds = OnUserResize(oldBounds);

				// Left and Width are written only when the width differs from the last value
				// written in this drag. So when a clamp keeps the width unchanged, the left edge
				// is not moved on its own; height and top work the same way.
				if (_lastDragWidth != newBounds.Width)
				{
					Left = newBounds.Left;
					Width = newBounds.Width;
					_lastDragWidth = newBounds.Width;
				}

				if (_lastDragHeight != newBounds.Height)
				{
					Top = newBounds.Top;
					Height = newBounds.Height;
					_lastDragHeight = newBounds.Height;
				}
			}
		}

		/// <summary>
		/// A double-click restores the content size unless resizing is off. Subclasses get
		/// OnUserSizeReset before the resize.
		/// </summary>
		private void ResizeThumb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (ResizeMode == ResizeMode.NoResize || ResizeMode == ResizeMode.CanMinimize)
			{
				return;
			}

			_isSizeReset = true;
			OnUserSizeReset();
			ResizeToContent();
		}

		private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			_lastDragWidth = null;
			_lastDragHeight = null;
		}

		/// <summary>
		/// Expects the windows sorted top to bottom, so only floating windows after this one, that
		/// is below it, are considered. If this window is not in the list, IndexOf gives -1 and the
		/// scan starts at 0. An overlap counts only if it exceeds 1 unit in both directions; no
		/// overlap gives an empty rect with negative-infinite sides, which fails the test.
		/// </summary>
		private List<SiCFloatingWindow> FindFloatingWindowsIntersectingWithThis(
			List<Window> windows)
		{
			List<SiCFloatingWindow> foundWindows = new List<SiCFloatingWindow>();
			for (int i = windows.IndexOf(this) + 1; i < windows.Count; i++)
			{
				if (windows[i] != null && windows[i] is SiCFloatingWindow && windows[i] != this)
				{
					Rect rect = Bounds;
					rect.Intersect(((SiCFloatingWindow) windows[i]).Bounds);
					if (rect.Height > 1 && rect.Width > 1)
					{
						foundWindows.Add(windows[i] as SiCFloatingWindow);
					}
				}
			}

			return foundWindows;
		}

		/// <summary>
		/// IntersectsWith also counts touching edges, unlike the 1-unit threshold in
		/// FindFloatingWindowsIntersectingWithThis.
		/// </summary>
		private static List<SiCFloatingWindow> FindFloatingWindowsIntersectingWithRect(
			Rect intersectingRect, IEnumerable<Window> windows)
		{
			List<SiCFloatingWindow> foundWindows = new List<SiCFloatingWindow>();
			foreach (Window window in windows)
			{
				if (window != null && window is SiCFloatingWindow &&
				    intersectingRect.IntersectsWith(((SiCFloatingWindow) window).Bounds))
				{
					foundWindows.Add(window as SiCFloatingWindow);
				}
			}

			return foundWindows;
		}

		/// <summary>
		/// Sorts all application windows top to bottom once and passes the same list to every
		/// loaded floating window with blur enabled, so each one blurs the floating windows lying
		/// under it.
		/// </summary>
		private static void RefreshAllBackgroundBlurring()
		{
			if (Application.Current?.Windows != null)
			{
				List<Window> windows = SiCWin32Helper.SortWindowsTopToBottom(
					Application.Current.Windows.Cast<Window>());
				for (int i = 0; i < windows.Count; i++)
				{
					SiCFloatingWindow floatingWindow = windows[i] as SiCFloatingWindow;
					if (floatingWindow != null && floatingWindow.HasBlurredBackground &&
					    floatingWindow.IsLoaded)
					{
						floatingWindow.RefreshBackgroundBlurring(windows);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the blur layer's sources in line with the windows below. The list is rebuilt when
		/// its first element or its count differs, created when it is null, and otherwise only a
		/// forced refresh is requested. Each source wraps the transparent content part of a lower
		/// window. With nothing below, the sources are emptied and a refresh is forced.
		/// </summary>
		private void RefreshBackgroundBlurring(List<Window> windows)
		{
			List<SiCFloatingWindow> intersectingWindows =
				FindFloatingWindowsIntersectingWithThis(windows);
			if (HasBlurredBackground && _partBlurLayer != null)
			{
				if (intersectingWindows.Count > 0)
				{
					if (_partBlurLayer.Sources != null)
					{
						if (_partBlurLayer.Sources.Count > 0)
						{
							if (_partBlurLayer.Sources[0].SourceFrameworkElement !=
							    intersectingWindows[0]._partTransparentContent ||
							    _partBlurLayer.Sources.Count != intersectingWindows.Count)
							{
								while (_partBlurLayer.Sources.Count > 0)
								{
									_partBlurLayer.Sources.RemoveAt(0);
								}

								foreach (SiCFloatingWindow intersectingWindow in intersectingWindows)
								{
									_partBlurLayer.Sources.Add(new SiCEffectSource(
										intersectingWindow._partTransparentContent));
								}
							}
							else
							{
								_partBlurLayer.SetCurrentValue(
									SiCEffectLayer.ForceRefreshProperty, true);
							}
						}
						else
						{
							foreach (SiCFloatingWindow intersectingWindow in intersectingWindows)
							{
								_partBlurLayer.Sources.Add(new SiCEffectSource(
									intersectingWindow._partTransparentContent));
							}
						}
					}
					else
					{
						ObservableCollection<SiCEffectSource> sources =
							new ObservableCollection<SiCEffectSource>();
						foreach (SiCFloatingWindow intersectingWindow in intersectingWindows)
						{
							sources.Add(new SiCEffectSource(intersectingWindow._partTransparentContent));
						}

						_partBlurLayer.SetCurrentValue(SiCEffectLayer.SourcesProperty, sources);
					}
				}
				else
				{
					if (_partBlurLayer.Sources != null)
					{
						while (_partBlurLayer.Sources.Count > 0)
						{
							_partBlurLayer.Sources.RemoveAt(0);
						}
					}

					_partBlurLayer.SetCurrentValue(SiCEffectLayer.ForceRefreshProperty, true);
				}
			}
		}

		/// <summary>
		/// The flag keeps MouseMove from being hooked twice when this runs more than once before an
		/// unregister.
		/// </summary>
		private void RegisterForHeaderEvents()
		{
			if (!_isHeaderHandlerRegistered && _headerElement != null)
			{
				_headerElement.MouseMove += HeaderElement_MouseMove;
				_isHeaderHandlerRegistered = true;
			}
		}

		private void UnregisterFromHeaderEvents()
		{
			if (_isHeaderHandlerRegistered && _headerElement != null)
			{
				_headerElement.MouseMove -= HeaderElement_MouseMove;
				_isHeaderHandlerRegistered = false;
			}
		}

		/// <summary>
		/// Only the first call stores the value, and only when blur is on. Blur is then turned off,
		/// and ResetBlurring later restores the stored value and clears the cache.
		/// </summary>
		private void DisableBlurring()
		{
			if (!_hasBlurredBackgroundCached.HasValue && HasBlurredBackground)
			{
				_hasBlurredBackgroundCached = HasBlurredBackground;

				SetCurrentValue(HasBlurredBackgroundProperty, false);
			}
		}

		private void ResetBlurring()
		{
			if (_hasBlurredBackgroundCached.HasValue)
			{
				SetCurrentValue(HasBlurredBackgroundProperty, _hasBlurredBackgroundCached.Value);
				_hasBlurredBackgroundCached = null;
			}
		}

		/// <summary>
		/// Maximized and minimized states are undone at once, so the window always returns to
		/// Normal. Confinement to the owner is applied again after the change.
		/// </summary>
		protected override void OnStateChanged(EventArgs e)
		{
			base.OnStateChanged(e);
			if (WindowState != WindowState.Normal)
			{
				WindowState = WindowState.Normal;
				if (!CanBeMovedOutsideOwnerWindow)
				{
					EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
				}
			}
		}

		/// <summary>
		/// A location change pulls the window back over the owner when confinement is on. It keeps
		/// the window on one screen unless a header drag is running, in which case OnDragMoveEnded
		/// checks at the end. It also rebuilds blur when enabled and updates IsOverOwnerWindow.
		/// </summary>
		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			if (!CanBeMovedOutsideOwnerWindow)
			{
				EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
			}

			if (!IsInDragMove)
			{
				EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);
			}

			if (HasBlurredBackground)
			{
				RefreshAllBackgroundBlurring();
			}

			UpdateIsOverOwnerWindow();
		}

		/// <summary>
		/// The thumbs, header, blur layer and transparent content are looked up by name; any
		/// missing part leaves its field null.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			GetResizeThumbAndRegisterEvents("PART_TopLeftResizeThumb", ref _topLeftResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_TopResizeThumb", ref _topResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_TopRightResizeThumb", ref _topRightResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_LeftResizeThumb", ref _leftResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_RightResizeThumb", ref _rightResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_BottomLeftResizeThumb", ref _bottomLeftResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_BottomResizeThumb", ref _bottomResizeThumb);
			GetResizeThumbAndRegisterEvents("PART_BottomRightResizeThumb", ref _bottomRightResizeThumb);

			_headerElement = GetTemplateChild(PART_Header) as FrameworkElement;
			_partBlurLayer = GetTemplateChild(PART_BlurLayer) as
				SiCManagedEffectLayerPresenterCrystalBlurEffect;
			_partTransparentContent = GetTemplateChild(PART_TransparentContent) as Grid;
		}

		/// <summary>
		/// Equal minimum and maximum on both axes means a fixed size, so resizing is switched off.
		/// Example: MinWidth=MaxWidth=400 and MinHeight=MaxHeight=300 give NoResize, while the
		/// default MaxWidth of Infinity keeps CanResize.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == MaxWidthProperty || e.Property == MinWidthProperty ||
			    e.Property == MinHeightProperty || e.Property == MaxHeightProperty)
			{
				if (Math.Abs(MaxWidth - MinWidth) < Double.Epsilon &&
				    Math.Abs(MaxHeight - MinHeight) < Double.Epsilon)
				{
					ResizeMode = ResizeMode.NoResize;
				}
				else
				{
					ResizeMode = ResizeMode.CanResize;
				}
			}
		}

		/// <summary>
		/// Placement is posted at ApplicationIdle so it runs after the show and its layout pass
		/// have been processed.
		/// </summary>
		protected override void OnIsShownChanged()
		{
			base.OnIsShownChanged();

			if (IsShown)
			{
				Dispatcher.BeginInvoke(
					new Action(() =>
					{
						if (!IsInDragMove)
						{
							EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);
						}

						if (!CanBeMovedOutsideOwnerWindow)
						{
							EnsureOverOwnerWindow(SiEValidBoundsStrategy.Move);
						}

						UpdateIsOverOwnerWindow();
					}), DispatcherPriority.ApplicationIdle);
			}
		}

		/// <summary>
		/// Returns true only if one single screen contains the whole window. A window spanning two
		/// screens, or lying partly off every screen, gives false.
		/// </summary>
		protected static bool IsCompletelyOnOneScreen(SiCFloatingWindow window)
		{
			Rect windowBounds = window.Bounds;
			foreach (Screen screen in Screen.AllScreens)
			{
				Rect screenBounds = ConvertToRect(screen.Bounds);

				if (window != null)
				{
					screenBounds.Scale(1 / window.DpiFactors.X, 1 / window.DpiFactors.Y);
				}

				if (screenBounds.Contains(windowBounds))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// With a single screen, that screen is used. Otherwise: no overlap picks the screen with
		/// the nearest center, one overlap picks that screen, and several pick the largest overlap
		/// area. The result is scaled into WPF units; if no screen is found it stays Rect.Empty,
		/// which makes the later move a no-op.
		/// </summary>
		protected Rect GetBoundsOfClosestScreen()
		{
			Rect bounds = Rect.Empty;
			Screen closestScreen;
			if (Screen.AllScreens.Length == 1)
			{
				closestScreen = Screen.AllScreens.First();
			}
			else
			{
				IEnumerable<Screen> intersectingScreens = FindIntersectingScreens(Screen.AllScreens);
				int count = intersectingScreens.Count();
				if (count == 0)
				{
					closestScreen = FindClosestScreen(Screen.AllScreens);
				}
				else if (count == 1)
				{
					closestScreen = intersectingScreens.First();
				}
				else
				{
					closestScreen = FindScreenWithMaxIntersection(intersectingScreens);
				}
			}

			if (closestScreen != null)
			{
				bounds = ConvertToRect(closestScreen.Bounds);
				bounds.Scale(1 / DpiFactors.X, 1 / DpiFactors.Y);
			}

			return bounds;
		}

		/// <summary>
		/// The base always returns true; overrides may return false to refuse the drag. Resizing is
		/// switched off for the whole drag, and the previous mode is kept for OnDragMoveEnded.
		/// </summary>
		protected virtual bool OnDragMoveBegin()
		{
			DisableBlurring();

			IsInDragMove = true;
			_oldResizeMode = ResizeMode;
			ResizeMode = ResizeMode.NoResize;

			return true;
		}

		/// <summary>
		/// Clears the drag flag and places the window fully on one screen. It then restores the
		/// saved resize mode and blur setting, rebuilds blur and recomputes DpiFactors for the
		/// screen the window ended on.
		/// </summary>
		protected virtual void OnDragMoveEnded()
		{
			IsInDragMove = false;
			EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Move);
			ResizeMode = _oldResizeMode;

			ResetBlurring();

			if (HasBlurredBackground)
			{
				RefreshAllBackgroundBlurring();
			}

			DpiFactors = SiCEffectsHelper.CalculateHostScreenDpiFactors(this);
		}

		protected virtual Rect OnUserResize(Rect newBounds)
		{
			return newBounds;
		}

		protected virtual void OnUserSizeReset()
		{
		}

		/// <summary>
		/// Compares the whole window with the owner bounds; with no owner the result is false.
		/// </summary>
		protected virtual void UpdateIsOverOwnerWindow()
		{
			Rect ownerBounds = GetOwnerBounds();

			SetIsOverOwnerWindow(this, ownerBounds.Contains(Bounds));
		}

		/// <summary>
		/// Measures the first visual child with the largest allowed size and clamps the result to
		/// [Min, Max]. Example: Min 200x100, Max 800x600 and a desired size of 1000x50 give
		/// 800x100. When _suspendAutoSizing is set, the call only clears it. This class's own
		/// measuring is hidden from OnChildDesiredSizeChanged.
		/// </summary>
		protected void ResizeToContent()
		{
			if (!_suspendAutoSizing)
			{
				if (IsVisible && VisualChildrenCount > 0)
				{
					UIElement child = GetVisualChild(0) as UIElement;
					if (child != null)
					{
						if (child.IsVisible)
						{
							_ignoreChildDesiredSizeChanged = true;

							// Math.Max keeps the measure constraint at no less than the minimum.
							// With the default MaxWidth of Infinity, the child is measured without
							// a width limit.
							child.Measure(new Size(Math.Max(MinWidth, MaxWidth),
								Math.Max(MinHeight, MaxHeight)));
							_childDesiredMaxSize = child.DesiredSize;
							Size size = new Size(
								Math.Max(MinWidth,
									Math.Min(MaxWidth, child.DesiredSize.Width)),
								Math.Max(MinHeight,
									Math.Min(MaxHeight, child.DesiredSize.Height)));

							SetCurrentValue(HeightProperty, size.Height);
							SetCurrentValue(WidthProperty, size.Width);

							EnsureCompletelyOnOneScreen(SiEValidBoundsStrategy.Resize);

							_ignoreChildDesiredSizeChanged = false;
						}
					}
				}
			}
			else
			{
				_suspendAutoSizing = false;
			}
		}

		/// <summary>
		/// Runs only with a DataContext and outside a header drag, and FloatingSize wins over auto
		/// sizing. The queued flag is cleared only when isAfterIdle is true, the case for the
		/// queued call, so a direct call does not unblock a pending one.
		/// </summary>
		protected virtual void UpdateSize(bool isAfterIdle)
		{
			if (DataContext != null)
			{
				if (!IsInDragMove)
				{
					if (FloatingSize.HasValue)
					{
						SizeToContent = SizeToContent.Manual;
						SetCurrentValue(HeightProperty, FloatingSize.Value.Height);
						SetCurrentValue(WidthProperty, FloatingSize.Value.Width);
					}
					else if (IsAutoSizing)
					{
						if (!_suspendAutoSizing)
						{
							SizeToContent = SizeToContent.WidthAndHeight;
						}

						ResizeToContent();
					}
				}
			}

			if (isAfterIdle)
			{
				_isUpdateSizeQueued = false;
			}
		}

		/// <summary>
		/// Coalesces requests: while one call is pending or a drag is running, further requests are
		/// dropped.
		/// </summary>
		protected void EnqueueLowPriorityUpdateSize()
		{
			if (!_isUpdateSizeQueued && !IsInDragMove)
			{
				Dispatcher.BeginInvoke(_updateSizePriority, new Action(() =>
				{
					UpdateSize(true);
				}));

				_isUpdateSizeQueued = true;
			}
		}

		/// <summary>
		/// Child size changes are batched into one UpdateMaxChildDesiredSize at Background
		/// priority. Changes caused by this class's own Measure calls are ignored.
		/// </summary>
		protected override void OnChildDesiredSizeChanged(UIElement child)
		{
			base.OnChildDesiredSizeChanged(child);
			if (!_ignoreChildDesiredSizeChanged && child.IsVisible &&
			    !_isRefreshChildMaxDesiredSizeQueued)
			{
				Dispatcher.BeginInvoke(_updateSizePriority,
					new Action(UpdateMaxChildDesiredSize));
				_isRefreshChildMaxDesiredSizeQueued = true;
			}
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			EnqueueLowPriorityUpdateSize();
		}

		/// <summary>
		/// Queues a size update only when the child's desired size at maximum constraints has
		/// changed, so window size changes that leave the content's needs unchanged queue nothing.
		/// The queued flag is always cleared at the end, so the next change can queue again.
		/// </summary>
		protected virtual void UpdateMaxChildDesiredSize()
		{
			if (VisualChildrenCount > 0 && DataContext != null)
			{
				UIElement child = GetVisualChild(0) as UIElement;
				if (child != null)
				{
					if (child.IsVisible)
					{
						_ignoreChildDesiredSizeChanged = true;

						child.Measure(new Size(Math.Max(MinWidth, MaxWidth),
							Math.Max(MinHeight, MaxHeight)));
						if (!_childDesiredMaxSize.Equals(child.DesiredSize))
						{
							_childDesiredMaxSize = child.DesiredSize;
							EnqueueLowPriorityUpdateSize();
						}

						_ignoreChildDesiredSizeChanged = false;
					}
				}
			}

			if (_isRefreshChildMaxDesiredSizeQueued)
			{
				_isRefreshChildMaxDesiredSizeQueued = false;
			}
		}

		/// <summary>
		/// When the touch keyboard appears, the usable area is the owner bounds minus the owner's
		/// bottom padding. A window that lies over the owner but reaches below that area has its
		/// bounds saved and is shifted up. If it still does not fit, MinHeight is dropped to 0 and
		/// the window is clipped. Example: area 0..500, window Top 100 Height 600 moves to Y=-100,
		/// then is clipped to Y=0 Height 500.
		/// </summary>
		protected virtual void OnIsTouchKeyboardVisibleChanged(object sender, EventArgs e)
		{
			SiCTouchKeyboardManager manager = sender as SiCTouchKeyboardManager;
			if (manager != null && Owner != null)
			{
				if (manager.IsTouchKeyboardVisible)
				{
					bool changeSize = false;
					Rect touchKeyboardBounds = new Rect(SiCWindowExtensions.GetBounds(Owner).X,
						SiCWindowExtensions.GetBounds(Owner).Y,
						SiCWindowExtensions.GetBounds(Owner).Width,
						SiCWindowExtensions.GetBounds(Owner).Height - Owner.Padding.Bottom);
					
					if (touchKeyboardBounds.Bottom < (Bounds.Bottom) &&
					    GetIsOverOwnerWindow(this))
					{
						changeSize = true;
					}

					if (changeSize)
					{
						_savedBounds = Bounds;
						MoveWithinScreenRect(touchKeyboardBounds,
							SiEValidBoundsStrategy.Move);

						if (!touchKeyboardBounds.Contains(Bounds))
						{
							if (MinHeight > 0)
							{
								_savedMinHeight = MinHeight;
								MinHeight = 0.0;
								OnSizeChangedForced();
							}

							MoveWithinScreenRect(touchKeyboardBounds,
								SiEValidBoundsStrategy.Resize);
						}
					}
				}
				else
				{
					// When the keyboard hides, MinHeight is restored before the saved size is
					// applied again.
					if (IsSizeChangedForced)
					{
						MinHeight = _savedMinHeight;
						_savedMinHeight = 0.0d;
						OnSizeChangedForced();
					}

					// The position returns by moving into the saved rect, and then Width and
					// Height are set directly from it.
					if (!_savedBounds.IsEmpty)
					{
						MoveWithinScreenRect(_savedBounds, SiEValidBoundsStrategy.Move);

						Width = _savedBounds.Width;
						Height = _savedBounds.Height;
						_savedBounds = Rect.Empty;
					}
				}
			}
		}
	}
}

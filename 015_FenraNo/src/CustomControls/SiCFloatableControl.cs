/*
 * Hosts header-and-content UI that can be torn off into a separate borderless SiCFloatingWindow by
 * dragging its template header part, and brought back when IsFloating turns false. A header drag
 * of at least MinDragDistance sets IsFloating. Its change handler then builds the window in Float,
 * binds the window's content and options to this control, and shows it in a deferred
 * Render-priority dispatch; Unfloat reverses this. While a window exists, its LocationChanged and
 * SizeChanged events write back into FloatingLocation, FloatingSize and FloatingSizeToContent, and
 * the ignore flags stop those write-backs from echoing when the properties push values into the
 * window. An instance that sits inside a SiCFloatingWindow marks itself IsWithinFloatingWindow,
 * cannot float, drags its host window instead and copies its min and max sizes onto it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SiEffects;
using SiEffects.Behavior;

namespace FenraNo.CustomControls
{
	/// <summary>
	/// Represents a control that can be floated by dragging its header. The floating window automatically adjusts to its own size when the content size Changes.
	/// </summary>
	[Obsolete("Please use SiCFloatingWindowProxy instead.", true)]
	[TemplatePart(Name = PART_Header, Type = typeof(FrameworkElement))]
	public class SiCFloatableControl : HeaderedContentControl
	{
		#region  Members

		/// <summary>
		/// Template part name looked up in OnApplyTemplate; the header element found there receives
		/// the press and move handlers that start a float.
		/// </summary>
		private const string PART_Header = "PART_Header";
		/// <summary>
		/// Distance, in this control's coordinates, that the pointer must travel on either axis
		/// while pressed on the header before the control floats.
		/// </summary>
		private const int MinDragDistance = 5;
		private UIElement _headerElement;
		/// <summary>
		/// Window created by Float and cleared by Unfloat; handlers check it for null because it
		/// only exists while floating.
		/// </summary>
		private SiCFloatingWindow _floatingWindow;
		/// <summary>
		/// Set by a left press on the header, and cleared on any preview mouse up over the control
		/// or once a float starts; the drag branches of HeaderElement_MouseMove only act while it
		/// is set.
		/// </summary>
		private bool _isPressed;
		/// <summary>
		/// Pointer position recorded by HeaderElement_MouseMove only when no drag branch applies,
		/// so the drag distance is measured from the last position seen before the press.
		/// </summary>
		private Point _lastPosition;
		/// <summary>
		/// Set when the window reports Closed, telling Unfloat not to call Close on a window that
		/// is already closing; Unfloat resets it.
		/// </summary>
		private bool _isWindowClosing;
		/// <summary>
		/// Guards FloatingWindow_LocationChanged while OnFloatingLocationChanged moves the window,
		/// so that move is not written back into FloatingLocation.
		/// </summary>
		private bool _ignoreLocationChanged;
		/// <summary>
		/// Guards FloatingWindow_SizeChanged while the Apply methods resize the window.
		/// </summary>
		private bool _ignoreFloatingSizeChanged;
		/// <summary>
		/// These two flags keep each handler set from being attached twice, since registration runs
		/// from Loaded, OnApplyTemplate and Float.
		/// </summary>
		private bool _isWindowsHandlerRegistered;
		private bool _isHeaderHandlerRegistered;

		#endregion

		#region  Dependency Properties

		public static readonly DependencyProperty CanFloatProperty = DependencyProperty.Register(
			"CanFloat", typeof(bool), typeof(SiCFloatableControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Read-only property: the public field is filled from its key in the static constructor,
		/// and only code holding the key can set the value.
		/// </summary>
		public static readonly DependencyProperty HasFloatingWindowProperty;
		private static readonly DependencyPropertyKey HasFloatingWindowPropertyKey = DependencyProperty.RegisterReadOnly(
			"HasFloatingWindow", typeof(bool), typeof(SiCFloatableControl), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsWithinFloatingWindowProperty;

		private static readonly DependencyPropertyKey IsWithinFloatingWindowPropertyKey =
			DependencyProperty.RegisterReadOnly(
				"IsWithinFloatingWindow", typeof(bool), typeof(SiCFloatableControl),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Only a change to false has an effect, closing the floating window.
		/// </summary>
		public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
			"IsOpen", typeof(bool), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(false, IsOpenPropertyChanged));
		
		/// <summary>
		/// Drives floating: its change callback calls OnIsFloatingChanged, which creates or removes
		/// the window.
		/// </summary>
		public static readonly DependencyProperty IsFloatingProperty = DependencyProperty.Register(
			"IsFloating", typeof(bool), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(false, IsFloatingPropertyChanged));

		/// <summary>
		/// Null means no stored position; Float then places the window under the pointer when a
		/// drag started it.
		/// </summary>
		public static readonly DependencyProperty FloatingLocationProperty = DependencyProperty.Register(
			"FloatingLocation", typeof(Nullable<Point>), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(null, OnFloatingLocationPropertyChanged));

		/// <summary>
		/// Null leaves the window size to the window itself or to SizeToContent.
		/// </summary>
		public static readonly DependencyProperty FloatingSizeProperty = DependencyProperty.Register(
			"FloatingSize", typeof(Nullable<Size>), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(null, OnFloatingSizePropertyChanged));

		/// <summary>
		/// Null is applied as SizeToContent.WidthAndHeight when the window is configured.
		/// </summary>
		public static readonly DependencyProperty FloatingSizeToContentProperty = DependencyProperty.Register(
			"FloatingSizeToContent", typeof(Nullable<SizeToContent>), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(null, OnFloatingSizeToContentPropertyChanged));

		/// <summary>
		/// Read by FloatingWindow_Closed, where a null or empty value lets a closed window clear
		/// IsFloating.
		/// </summary>
		public static readonly DependencyProperty PossibleDockAreasProperty = DependencyProperty.Register(
			"PossibleDockAreas", typeof(string), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(null));

		/// <summary>
		/// The default brush is looked up once, when the type is initialized, in the current
		/// application's resources; a missing key or a resource of another type leaves the default
		/// null.
		/// </summary>
		public static readonly DependencyProperty FloatingBubbleBackgroundProperty = DependencyProperty.Register(
			"FloatingBubbleBackground", typeof(SolidColorBrush), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(Application.Current.TryFindResource("IDSCB_B10") as SolidColorBrush));

		public static readonly DependencyProperty CanBeMovedWhenFloatingProperty = DependencyProperty.Register(
			"CanBeMovedWhenFloating", typeof(bool), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty CanBeMovedOutsideOwnerWindowWhenFloatingProperty =
			DependencyProperty.Register(
				"CanBeMovedOutsideOwnerWindowWhenFloating", typeof(bool), typeof(SiCFloatableControl),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty HasBlurredBackgroundProperty = DependencyProperty.Register(
			"HasBlurredBackground", typeof(bool), typeof(SiCFloatableControl),
			new FrameworkPropertyMetadata(true, null, HasBlurredBackgroundCoerceValue));

		public static readonly DependencyProperty IsAutoHidingEnabledWhenFloatingProperty =
			DependencyProperty.Register(
				"IsAutoHidingEnabledWhenFloating", typeof(bool), typeof(SiCFloatableControl),
				new FrameworkPropertyMetadata(false));

		#endregion

		#region  Properties

		/// <summary>
		/// The private setter means only Float and Unfloat replace the window.
		/// </summary>
		public SiCFloatingWindow FloatingWindow
		{
			get
			{
				return _floatingWindow;
			}
			private set
			{
				_floatingWindow = value;
			}
		}

		/// <summary>
		/// Resolved on each read through Window.GetWindow, so it follows the control to whatever
		/// window currently hosts it and is null while the control is in no window.
		/// </summary>
		public Window ParentWindow
		{
			get
			{
				return Window.GetWindow(this);
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Seltalin")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob dieses SiCFloatableControl als Fenster abgekoppelt werden kann.")]
		public bool CanFloat
		{
			get
			{
				return (bool)this.GetValue(CanFloatProperty);
			}
			set
			{
				this.SetValue(CanFloatProperty, value);
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Seltalin")]
		[System.ComponentModel.Description("Gibt zurück, ob der Inhalt dieses SiCFloatableControl momentan in einem abgekoppelten Fenster angezeigt wird.")]
		public bool HasFloatingWindow
		{
			get
			{
				return (bool)this.GetValue(HasFloatingWindowProperty);
			}
			private set
			{
				this.SetValue(HasFloatingWindowPropertyKey, value);
			}
		}

		public bool IsWithinFloatingWindow
		{
			get
			{
				return (bool)this.GetValue(IsWithinFloatingWindowProperty);
			}
			private set
			{
				this.SetValue(IsWithinFloatingWindowPropertyKey, value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob dieses Control aktuell geöffnet ist.")]
		public bool IsOpen
		{
			get
			{
				return (bool)this.GetValue(IsOpenProperty);
			}
			set
			{
				this.SetValue(IsOpenProperty, value);
			}
		}

		/// <summary>
		/// Reacts only to a change to false; closing the window then flows through
		/// FloatingWindow_Closed, which can clear IsFloating.
		/// </summary>
		private static void IsOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCFloatableControl senderObject = sender as SiCFloatableControl;
			if (senderObject != null)
			{
				if (args.NewValue is bool && !(bool)args.NewValue)
				{
					senderObject.CloseFloatingWindow();
				}
			}
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob dieses SiCFloatableControl momentan im Floating-Zustand ist, also ob es ein zugehöriges FloatingWindow gibt, das zur Zeit den Inhalt dieses Controls darstellt.")]
		public bool IsFloating
		{
			get
			{
				return (bool)this.GetValue(IsFloatingProperty);
			}
			set
			{
				this.SetValue(IsFloatingProperty, value);
			}
		}

		private static void IsFloatingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SiCFloatableControl senderObject = sender as SiCFloatableControl;
			if (senderObject != null)
			{
				senderObject.OnIsFloatingChanged();
			}
		}

		/// <summary>
		/// Ignored when floating is disabled or the control already sits inside a floating window.
		/// Float runs only for IsFloating true with no window yet; every other case goes to
		/// Unfloat, which returns at once when no window exists.
		/// </summary>
		protected virtual void OnIsFloatingChanged()
		{
			if (CanFloat && !IsWithinFloatingWindow)
			{
				if (IsFloating && !HasFloatingWindow)
				{
					Float();
				}
				else
				{
					Unfloat();
				}
			}
		}

		/// <summary>
		/// Gets or sets the location of the FloatingWindow when IsFloating is true.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die Position des FloatingWindow, wenn dieses Control im Floating-Zustand ist.")]
		public Nullable<Point> FloatingLocation
		{
			get
			{
				return (Nullable<Point>)this.GetValue(FloatingLocationProperty);
			}
			set
			{
				this.SetValue(FloatingLocationProperty, value);
			}
		}

		private static void OnFloatingLocationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SiCFloatableControl senderObject = d as SiCFloatableControl;
			if (senderObject != null)
			{
				senderObject.OnFloatingLocationChanged();
			}
		}

		/// <summary>
		/// Pushes a new stored position into an existing window; a null value leaves the window
		/// where it is.
		/// </summary>
		protected virtual void OnFloatingLocationChanged()
		{
			if (this.FloatingWindow != null)
			{
				if (this.FloatingLocation.HasValue)
				{
					// Setting Left and Top raises LocationChanged; the flag makes that handler
					// skip the write-back for these two assignments.
					_ignoreLocationChanged = true;
					this.FloatingWindow.Left = this.FloatingLocation.Value.X;
					this.FloatingWindow.Top = this.FloatingLocation.Value.Y;
					_ignoreLocationChanged = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the FloatingWindow when IsFloating is true.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt die Größe des FloatingWindow, wenn dieses Control im Floating-Zustand ist.")]
		public Nullable<Size> FloatingSize
		{
			get
			{
				return (Nullable<Size>)this.GetValue(FloatingSizeProperty);
			}
			set
			{
				this.SetValue(FloatingSizeProperty, value);
			}
		}

		private static void OnFloatingSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SiCFloatableControl senderObject = d as SiCFloatableControl;
			if (senderObject != null)
			{
				senderObject.OnFloatingSizePropertyChanged(e.OldValue as Nullable<Size>, e.NewValue as Nullable<Size>);
			}
		}

		/// <summary>
		/// Applies to the owned window only; ApplyFloatingSize does nothing while no window exists.
		/// </summary>
		protected virtual void OnFloatingSizePropertyChanged(Nullable<Size> oldValue, Nullable<Size> newValue)
		{
			if (!this.IsWithinFloatingWindow /* Cant apply because I'm the one that determines how large the FW is */)
			{
				this.ApplyFloatingSize();
			}
		}

		/// <summary>
		/// Gets or sets the size-to-content value of the FloatingWindow when IsFloating is true.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob und wie die Größe des FloatingWindow an den Inhalt angepasst werden soll, wenn dieses Control im Floating-Zustand ist.")]
		public Nullable<SizeToContent> FloatingSizeToContent
		{
			get
			{
				return (Nullable<SizeToContent>)this.GetValue(FloatingSizeToContentProperty);
			}
			set
			{
				this.SetValue(FloatingSizeToContentProperty, value);
			}
		}

		private static void OnFloatingSizeToContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SiCFloatableControl senderObject = d as SiCFloatableControl;
			if (senderObject != null)
			{
				senderObject.OnFloatingSizeToContentPropertyChanged(e.OldValue as Nullable<SizeToContent>, e.NewValue as Nullable<SizeToContent>);
			}
		}

		/// <summary>
		/// Same rule as for FloatingSize: applied to the owned window, and a null value becomes
		/// SizeToContent.WidthAndHeight.
		/// </summary>
		protected virtual void OnFloatingSizeToContentPropertyChanged(Nullable<SizeToContent> oldValue, Nullable<SizeToContent> newValue)
		{
			if (!this.IsWithinFloatingWindow /* Cant apply because I'm the one that determines how large the FW is */)
			{
				this.ApplyFloatingSizeToContent();
			}
		}

		public string PossibleDockAreas
		{
			get
			{
				return (string)this.GetValue(PossibleDockAreasProperty);
			}
			set
			{
				this.SetValue(PossibleDockAreasProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the bubble background property.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, mit dem festgelegt werden kann, wie der FloatingBubbleBackground gesetzt wird. Default ist IDSCB_B10.")]
		public SolidColorBrush FloatingBubbleBackground
		{
			get
			{
				return (SolidColorBrush)this.GetValue(FloatingBubbleBackgroundProperty);
			}
			set
			{
				this.SetValue(FloatingBubbleBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value whether the window can be moved when floating.
		/// This property is passed to the window when it is created.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob das Fenster bewegt werden kann, wenn es 'floating' ist.")]
		public bool CanBeMovedWhenFloating
		{
			get
			{
				return (bool)this.GetValue(CanBeMovedWhenFloatingProperty);
			}
			set
			{
				this.SetValue(CanBeMovedWhenFloatingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value whether the window can be moved outside the parent window.
		/// This property is passed to the window when it is created.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob das Fenster auch außerhalb des Hauptfensters bewegt werden kann, wenn es 'floating' ist.")]
		public bool CanBeMovedOutsideOwnerWindowWhenFloating
		{
			get
			{
				return (bool)this.GetValue(CanBeMovedOutsideOwnerWindowWhenFloatingProperty);
			}
			set
			{
				this.SetValue(CanBeMovedOutsideOwnerWindowWhenFloatingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value whether a crystal blur effect should be applied to the background of the floating window.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Bestimmt, ob in diesem Control der Hintergrund weichgezeichnet werden soll, oder ob der Hintergrund per Brush gezeichnet wird.")]
		public bool HasBlurredBackground
		{
			get
			{
				return (bool)this.GetValue(HasBlurredBackgroundProperty);
			}
			set
			{
				this.SetValue(HasBlurredBackgroundProperty, value);
			}
		}

		/// <summary>
		/// A null base value coerces to true; otherwise the result is true only when both the
		/// requested value and the global crystal blur switch are true. Example: a base of true
		/// with the switch off yields false, and that false is what the window binding receives.
		/// </summary>
		private static object HasBlurredBackgroundCoerceValue(DependencyObject sender, object baseValue)
		{
			bool ret = true;
			if (baseValue != null)
			{
				ret = ((bool)baseValue) && (SiCManagedEffectLayerPresenterCrystalBlurEffect.IsCrystalBlurEffectEnabled == true);
			}
			return ret;
		}

		/// <summary>
		/// Gets or sets a value whether the window has an auto hiding functionality when not in use.
		/// This property is passed to the window when it is created.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Evvovik")]
		[System.ComponentModel.Description("Gibt zurück oder setzt, ob für das FloatingWindow das automatische Ausblenden aktiviert ist.")]
		public bool IsAutoHidingEnabledWhenFloating
		{
			get
			{
				return (bool)this.GetValue(IsAutoHidingEnabledWhenFloatingProperty);
			}
			set
			{
				this.SetValue(IsAutoHidingEnabledWhenFloatingProperty, value);
			}
		}

		#endregion

		#region  Construction

		[Obsolete("Please use SiCFloatingWindowProxy instead.", true)]
		static SiCFloatableControl()
		{
			// Read-only properties expose their DependencyProperty through the key; assigning
			// these fields here makes the public fields usable by GetValue.
			HasFloatingWindowProperty = HasFloatingWindowPropertyKey.DependencyProperty;
			// Points the default style key at this type so the theme style that supplies
			// PART_Header is picked up.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(SiCFloatableControl), new FrameworkPropertyMetadata(typeof(SiCFloatableControl)));
			IsWithinFloatingWindowProperty = IsWithinFloatingWindowPropertyKey.DependencyProperty;
		}

		[Obsolete("Please use SiCFloatingWindowProxy instead.", true)]
		public SiCFloatableControl()
		{
			// Lets the tooltip show even when the control is disabled.
			ToolTipService.SetShowOnDisabled(this, true);
			// Handler registration is tied to load state so that unloading detaches from both the
			// header and the window.
			this.Loaded += OnLoaded;
			this.Unloaded += OnUnloaded;
		}

		/// <summary>
		/// Shared by the Loaded and Unloaded handlers so their register and unregister sequences do
		/// not interleave.
		/// </summary>
		private object _syncObject = new object();
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			lock (_syncObject)
			{
				// Each call does nothing when its target is missing or already registered; the
				// window call only acts if the control is reloaded while a window exists.
				this.RegisterForHeaderEvents();
				this.RegisterForWindowEvents();
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			lock (_syncObject)
			{
				// Closing first can, through FloatingWindow_Closed and IsFloating, run Unfloat
				// before the handlers are detached; the unregister calls after it then skip work
				// already done.
				this.CloseFloatingWindow();
				this.UnregisterFromHeaderEvents();
				this.UnregisterFromWindowEvents();
			}
		}

		#endregion

		#region  Event handling

		private void RegisterForHeaderEvents()
		{
			// Both conditions matter: the header exists only after OnApplyTemplate, and the flag
			// avoids duplicate subscriptions when Loaded fires again.
			if (!_isHeaderHandlerRegistered && _headerElement != null)
			{
				_headerElement.MouseLeftButtonDown += this.HeaderElement_MouseLeftButtonDown;
				_headerElement.MouseMove += this.HeaderElement_MouseMove;
				_isHeaderHandlerRegistered = true;
			}
		}

		private void UnregisterFromHeaderEvents()
		{
			if (_isHeaderHandlerRegistered && _headerElement != null)
			{
				_headerElement.MouseLeftButtonDown -= this.HeaderElement_MouseLeftButtonDown;
				_headerElement.MouseMove -= this.HeaderElement_MouseMove;
				_isHeaderHandlerRegistered = false;
			}
		}

		private void RegisterForWindowEvents()
		{
			if (!_isWindowsHandlerRegistered && FloatingWindow != null)
			{
				FloatingWindow.Closed += this.FloatingWindow_Closed;
				FloatingWindow.LocationChanged += this.FloatingWindow_LocationChanged;
				FloatingWindow.SizeChanged += this.FloatingWindow_SizeChanged;
				_isWindowsHandlerRegistered = true;
			}
		}

		private void UnregisterFromWindowEvents()
		{
			// Needs FloatingWindow still set, so Unfloat calls this before clearing the field.
			if (_isWindowsHandlerRegistered && FloatingWindow != null)
			{
				FloatingWindow.Closed -= this.FloatingWindow_Closed;
				FloatingWindow.LocationChanged -= this.FloatingWindow_LocationChanged;
				FloatingWindow.SizeChanged -= this.FloatingWindow_SizeChanged;
				_isWindowsHandlerRegistered = false;
			}
		}

		#endregion

		#region  Helper methods

		/// <summary>
		/// Builds and configures the window synchronously, then shows it in a Render-priority
		/// dispatcher callback. HasFloatingWindow becomes true only in that callback, which checks
		/// the window again because Unfloat or a close may run in between.
		/// </summary>
		private void Float()
		{
			FloatingWindow = new SiCFloatingWindow();
			FloatingWindow.SetValue(SiCWindowService.SuppressesLockProperty, true);

			// The one-way DataContext binding keeps the window's data in step with this control;
			// the content binding further down relies on it.
			var dataContextBinding = new System.Windows.Data.Binding("DataContext");
			dataContextBinding.Source = this;
			dataContextBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, FrameworkElement.DataContextProperty, dataContextBinding);

			FloatingWindow.ContextMenu = this.ContextMenu;
			// Owner is null when the control is in no window; command and input bindings are
			// copied only when a parent window exists, so its shortcuts keep working inside the
			// float.
			FloatingWindow.Owner = ParentWindow;
			if (this.ParentWindow != null)
			{
				FloatingWindow.CommandBindings.AddRange(ParentWindow.CommandBindings);
				FloatingWindow.InputBindings.AddRange(ParentWindow.InputBindings);
			}

			// Captured now because the press state decides both the initial placement and whether
			// DragMove starts after Show.
			bool isMouseDragging = Mouse.LeftButton == MouseButtonState.Pressed;


			// Places the window under the pointer only when no stored location exists. The pointer
			// in control coordinates is converted to screen pixels, divided by the system DPI
			// factors, and the local offset is subtracted. Example: local (20, 10), screen (420,
			// 310) and factors 1.25 give (336, 248), so Left 316 and Top 238 keep the grabbed
			// point under the pointer.
			if (!this.FloatingLocation.HasValue && isMouseDragging)
			{
				Point pos = Mouse.GetPosition(this);

				Point transformedMousePos = this.PointToScreen(pos);

				transformedMousePos.X =
					transformedMousePos.X / SiCEffectsHelper.SystemDpiFactors.X;
				transformedMousePos.Y =
					transformedMousePos.Y / SiCEffectsHelper.SystemDpiFactors.Y;

				FloatingWindow.Left = transformedMousePos.X - pos.X;
				FloatingWindow.Top = transformedMousePos.Y - pos.Y;
			}

			// One-way bindings forward the window options, so later changes on this control still
			// reach the open window.
			var floatBinding = new System.Windows.Data.Binding("CanBeMovedWhenFloating");
			floatBinding.Source = this;
			floatBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, SiCFloatingWindow.CanBeMovedProperty, floatBinding);
			var outSizeBinding = new System.Windows.Data.Binding("CanBeMovedOutsideOwnerWindowWhenFloating");
			outSizeBinding.Source = this;
			outSizeBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, SiCFloatingWindow.CanBeMovedOutsideOwnerWindowProperty,
															 outSizeBinding);

			var cBlurBinding = new System.Windows.Data.Binding("HasBlurredBackground");
			cBlurBinding.Source = this;
			cBlurBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, SiCFloatingWindow.HasBlurredBackgroundProperty,
															 cBlurBinding);

			var autoHideBinding = new System.Windows.Data.Binding("IsAutoHidingEnabledWhenFloating");
			autoHideBinding.Source = this;
			autoHideBinding.Mode = System.Windows.Data.BindingMode.OneWay;
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, SiCFloatingWindow.IsAutoHidingEnabledProperty,
															 autoHideBinding);

			// Hidden rather than Collapsed keeps this control's layout space reserved while its
			// content shows in the window.
			this.Visibility = Visibility.Hidden;

			// A binding with no path and no source resolves to the window's own DataContext, so
			// the window displays the DataContext object bound above.
			var contentBinding = new System.Windows.Data.Binding();
			System.Windows.Data.BindingOperations.SetBinding(FloatingWindow, SiCFloatingWindow.ContentProperty, contentBinding);

			// Borderless, transparent window, kept out of the taskbar and positioned manually so
			// the Left and Top set above or in the callback are kept.
			FloatingWindow.WindowState = WindowState.Normal;
			FloatingWindow.WindowStyle = WindowStyle.None;
			FloatingWindow.WindowStartupLocation = WindowStartupLocation.Manual;
			FloatingWindow.AllowsTransparency = true;
			FloatingWindow.Background = Brushes.Transparent;
			FloatingWindow.ShowInTaskbar = false;
			FloatingWindow.ResizeMode = ResizeMode.CanResize;
			FloatingWindow.SnapsToDevicePixels = true;

			// Attached before Show so the first location and size changes are reported back.
			this.RegisterForWindowEvents();
			this.Dispatcher.BeginInvoke(new Action(
				() =>
				{
					// The window may have been closed or cleared between scheduling and running
					// this callback.
					if (FloatingWindow != null && !FloatingWindow.HasBeenClosed)
					{
						if (this.FloatingLocation.HasValue)
						{
							FloatingWindow.Left = this.FloatingLocation.Value.X;
							FloatingWindow.Top = this.FloatingLocation.Value.Y;
						}
						// The explicit size is applied before SizeToContent; with no stored mode
						// the window sizes to its content in both directions.
						if (this.FloatingSize.HasValue)
						{
							FloatingWindow.Width = this.FloatingSize.Value.Width;
							FloatingWindow.Height = this.FloatingSize.Value.Height;
						}

						if (this.FloatingSizeToContent.HasValue)
							FloatingWindow.SizeToContent = this.FloatingSizeToContent.Value;
						else
							FloatingWindow.SizeToContent = SizeToContent.WidthAndHeight;

						HasFloatingWindow = true;
						FloatingWindow.Show();

						// Continues the header drag as a window drag, so the pointer that tore the
						// control off now moves the new window.
						if (isMouseDragging)
						{
							FloatingWindow.DragMove();
						}
					}
				}), System.Windows.Threading.DispatcherPriority.Render);
		}

		/// <summary>
		/// Reverses Float. Handlers are detached first so events raised by closing do not write
		/// back or re-enter; Close is skipped when FloatingWindow_Closed already reported the
		/// window closing, and that flag is reset here.
		/// </summary>
		private void Unfloat()
		{
			if (FloatingWindow == null)
			{
				return;
			}

			UnregisterFromWindowEvents();

			this.Visibility = Visibility.Visible;

			if (!this._isWindowClosing)
			{
				FloatingWindow.Close();
			}
			else
			{
				this._isWindowClosing = false;
			}

			FloatingWindow = null;
			HasFloatingWindow = false;

			// Returns keyboard focus to the control, now shown again in place.
			this.Focus();
		}

		/// <summary>
		/// Close the floating window if one exists.
		/// </summary>
		private void CloseFloatingWindow()
		{
			// Only closes; the rest of the teardown follows from the Closed handler through
			// IsFloating.
			if (FloatingWindow != null)
			{
				FloatingWindow.Close();
			}
		}

		/// <summary>
		/// Targets the host window when this control sits inside one, else the owned floating
		/// window; anything that is not a SiCFloatingWindow is left untouched. The size is applied
		/// only when width and height are both numbers; a NaN in either keeps the current size.
		/// </summary>
		private void ApplyFloatingSize()
		{
			Window appSource;
			if (this.IsWithinFloatingWindow)
			{
				appSource = ParentWindow;
			}
			else
			{
				appSource = this.FloatingWindow;
			}
			if (appSource != null && appSource is SiCFloatingWindow)
			{
				this._ignoreFloatingSizeChanged = true; // Disable handling the SizeChanged event temporary
				if (this.FloatingSize.HasValue)
				{
					if (!Double.IsNaN(this.FloatingSize.Value.Width))
					{
						if (!Double.IsNaN(this.FloatingSize.Value.Height))
						{
							appSource.Width = this.FloatingSize.Value.Width;
							appSource.Height = this.FloatingSize.Value.Height;
						}
					}
				}
				// Inside a host window this also refreshes its min and max limits.
				this.ApplyMinAndMaxSizes();
				this._ignoreFloatingSizeChanged = false;
			}
		}

		/// <summary>
		/// Same target choice as ApplyFloatingSize; a null FloatingSizeToContent is applied as
		/// WidthAndHeight.
		/// </summary>
		private void ApplyFloatingSizeToContent()
		{
			Window appSource;
			if (this.IsWithinFloatingWindow)
			{
				appSource = ParentWindow;
			}
			else
			{
				appSource = this.FloatingWindow;
			}
			if (appSource != null && appSource is SiCFloatingWindow)
			{
				this._ignoreFloatingSizeChanged = true; // Disable handling the SizeChanged event temporary
				if (this.FloatingSizeToContent.HasValue)
				{
					appSource.SizeToContent = this.FloatingSizeToContent.Value;

				}
				else
				{
					appSource.SizeToContent = SizeToContent.WidthAndHeight;
				}
				this._ignoreFloatingSizeChanged = false;
			}
		}

		private void ApplyMinAndMaxSizes()
		{
			// Because the SiC(FloatableControl dissappers from the visual tree when floating the clamping
			// of sizes cannot be performed with bindings. This is why this method is called from different
			// locations.
			if (this.IsWithinFloatingWindow)
			{
				var appSource = ParentWindow;
				if (appSource != null && appSource is SiCFloatingWindow)
				{
					// Copies this control's limits, including defaults such as an infinite
					// MaxWidth, onto the host window.
					appSource.MinWidth = this.MinWidth;
					appSource.MaxWidth = this.MaxWidth;
					appSource.MinHeight = this.MinHeight;
					appSource.MaxHeight = this.MaxHeight;
				}
			}
		}

		#endregion

		#region  Overrides

		/// <summary>
		/// A control created inside a floating window cannot float again; OnIsFloatingChanged then
		/// ignores IsFloating changes on it.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			if (ParentWindow is SiCFloatingWindow)
			{
				IsWithinFloatingWindow = true;
				CanFloat = false;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.UnregisterFromHeaderEvents();
			// Handlers move from the old header part to the new one; a template without
			// PART_Header leaves no header handlers attached.
			_headerElement = GetTemplateChild(PART_Header) as UIElement;
			this.RegisterForHeaderEvents();
			// Applies stored sizing once the template exists, which matters for the instance
			// hosted inside a floating window.
			this.ApplyFloatingSizeToContent();
			this.ApplyFloatingSize();
			this.ApplyMinAndMaxSizes();
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseUp(e);
			// Any button release over the control ends a pending header press, so a later move
			// cannot start a float from a stale press.
			this._isPressed = false;
		}

		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
			// Recomputed on every reparenting, because moving into or out of a floating window
			// changes which branches of the header and size logic apply.
			IsWithinFloatingWindow = ParentWindow is SiCFloatingWindow;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Only a hosted instance forwards its size limits; the owned window is not clamped by
			// them.
			if (!IsWithinFloatingWindow)
			{
				return;
			}

			// Let it update, if the Min and Max properties changes
			if (e.Property == FrameworkElement.MinWidthProperty
				|| e.Property == FrameworkElement.MaxWidthProperty
				|| e.Property == FrameworkElement.MinHeightProperty
				|| e.Property == FrameworkElement.MaxHeightProperty)
			{
				this.ApplyMinAndMaxSizes();
			}
		}

		#endregion

		#region  Handlers

		/// <summary>
		/// Three cases: a press on an unfloated header that has moved far enough starts a float; a
		/// press inside a floating window drags the host window; otherwise the position is only
		/// recorded.
		/// </summary>
		private void HeaderElement_MouseMove(object sender, MouseEventArgs e)
		{
			Point currentPos = e.GetPosition(this);

			// Test for the minimum drag distance
			if (!HasFloatingWindow && CanFloat && e.LeftButton == MouseButtonState.Pressed && _isPressed)
			{
				// Either axis reaching the threshold is enough. Example: last (100, 40) and
				// current (103, 46) give X 3 and Y 6, and 6 >= 5 sets IsFloating.
				if (Math.Abs(currentPos.X - _lastPosition.X) >= MinDragDistance ||
					Math.Abs(currentPos.Y - _lastPosition.Y) >= MinDragDistance)
				{
					// SetCurrentValue changes the value without replacing a binding or local value
					// on IsFloating.
					SetCurrentValue(IsFloatingProperty, true);
					_isPressed = false;
				}
			}
			else if (IsWithinFloatingWindow && ParentWindow != null && e.LeftButton == MouseButtonState.Pressed && _isPressed)
			{
				if (CanBeMovedWhenFloating)
				{
					// A maximized host is restored to Normal before the drag starts.
					if (ParentWindow.WindowState == WindowState.Maximized)
					{
						ParentWindow.WindowState = WindowState.Normal;
					}
					ParentWindow.DragMove();
				}
			}
			else
			{
				_lastPosition = currentPos;
			}
		}

		private void HeaderElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this._isPressed = true;
		}

		/// <summary>
		/// Writes the window position back into FloatingLocation, so a later Float opens at the
		/// last place; skipped while OnFloatingLocationChanged is moving the window itself.
		/// </summary>
		private void FloatingWindow_LocationChanged(object sender, EventArgs e)
		{
			if (FloatingWindow == null || _ignoreLocationChanged)
			{
				return;
			}
			var newLocation = new Point(FloatingWindow.Left, FloatingWindow.Top);
			SetCurrentValue(FloatingLocationProperty, newLocation);
		}

		private void FloatingWindow_SizeChanged(object sender, EventArgs e)
		{
			SiCFloatingWindow floatingWindow = FloatingWindow;
			if (floatingWindow == null || _ignoreFloatingSizeChanged)
			{
				return;
			}

			// The stored size comes from ActualWidth and ActualHeight, and only when Width and
			// Height are both set; the current SizeToContent mode is stored whenever the handler
			// runs past the guard.
			if (!Double.IsNaN(floatingWindow.Width) && !Double.IsNaN(floatingWindow.Height))
			{
				var newSize = new Size(floatingWindow.ActualWidth, floatingWindow.ActualHeight);
				SetCurrentValue(FloatingSizeProperty, newSize);
			}

			SetCurrentValue(FloatingSizeToContentProperty, floatingWindow.SizeToContent);
		}

		/// <summary>
		/// The flag tells Unfloat the window is already closing. Clearing IsFloating then routes to
		/// Unfloat through OnIsFloatingChanged when floating is allowed.
		/// </summary>
		private void FloatingWindow_Closed(object sender, EventArgs e)
		{
			this._isWindowClosing = true;

			if (string.IsNullOrEmpty(PossibleDockAreas)
				|| FloatingWindow != null)
			{
				SetCurrentValue(IsFloatingProperty, false);
			}
		}

		#endregion
	}
}

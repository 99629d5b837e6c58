/*
 * Keeps a collapsed placeholder in a layout that owns at most one SiCFloatingWindow at a time,
 * held in _currentWindow. Setting IsWindowOpen to true, or loading the element while it is already
 * true, creates the window. Limits and flags are copied at once, while location, size, header,
 * content and background are applied in a Render-priority dispatcher callback just before Show;
 * setting IsWindowOpen to false or unloading the element closes the window. While a window exists,
 * each property change callback pushes the new value to it. The window's LocationChanged,
 * SizeChanged and SizeChangedForced events write back into FloatingLocation, FloatingSize and
 * IsSizeChangedForced, and two ignore flags stop these writes from echoing back and forth.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Dieses UIElement ermöglicht das es die Darstellung eines SiCFloatingWindows in XAML
    /// </summary>
    public class SiCFloatingWindowProxy : FrameworkElement
    {
        #region FloatingSize
        /// <summary>
        /// Die Darzustellende Größe
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Die Groesse des Fensters.")]
        public Nullable<Size> FloatingSize
        {
            get { return (Nullable<Size>)GetValue(FloatingSizeProperty); }
            set { SetValue(FloatingSizeProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft für die Darzustellende Größe
        /// </summary>
        public static readonly DependencyProperty FloatingSizeProperty =
            DependencyProperty.Register("FloatingSize", typeof(Nullable<Size>), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FloatingSizePropertyChanged)));

        /// <summary>
        /// Wird aufgerufen wenn sich eine neue FloatingSize ergibt
        /// </summary>
        private static void FloatingSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            // A null FloatingSize is never passed on, so clearing the property leaves an open
            // window at its last size. Null only matters the next time OpenWindow runs, where it
            // means the window sizes itself to its content.
            if(proxy != null && args.NewValue != null)
            {
                Nullable<Size> newValue = (Nullable<Size>)args.NewValue;

                if(newValue.HasValue && proxy._currentWindow != null)
                {
                    // _ignoreSizeChanged is true only while these two writes run, so
                    // OnWindowSizeChanged skips any SizeChanged raised synchronously inside them.
                    // This callback also ends the round trip of a user resize: the handler stores
                    // RenderSize, for example 400 by 300, and this code writes the same 400 and
                    // 300 back, which changes nothing.
                    proxy._ignoreSizeChanged = true;
                    // SetCurrentValue, unlike a plain assignment, keeps any binding or style value
                    // on the window's Width and Height in place.
                    proxy._currentWindow.SetCurrentValue(WidthProperty, newValue.Value.Width);
                    proxy._currentWindow.SetCurrentValue(HeightProperty, newValue.Value.Height);
                    proxy._ignoreSizeChanged = false;
                }
            }
        }
        #endregion
        #region CanResize
        /// <summary>
        /// Flag ob das Fenster größe verändert werden kann
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob das Fenster vergrößerbar ist.")]
        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            // CanResize is read only in OpenWindow, to choose ResizeMode, and it has no change
            // callback. A change made while the window is open therefore takes effect only after
            // the window is closed and opened again.
            set { SetValue(CanResizeProperty, value); }
        }

        /// <summary>
        /// Abhängigkeitseigenschaft für die größenanpassung
        /// </summary>
        public static readonly DependencyProperty CanResizeProperty =
            DependencyProperty.Register("CanResize", typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(true));
        #endregion
        #region FloatingLocation
        /// <summary>
        /// Die Position des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Die Position des Fensters")]
        public Nullable<Point> FloatingLocation
        {
            get { return (Nullable<Point>)GetValue(FloatingLocationProperty); }
            set { SetValue(FloatingLocationProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft für den Standort des Fensters
        /// </summary>
        public static readonly DependencyProperty FloatingLocationProperty =
            DependencyProperty.Register("FloatingLocation", typeof(Nullable<Point>), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FloatingLocationPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen wenn sich eine neue FloatingLocation ergibt
        /// </summary>
        private static void FloatingLocationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                Nullable<Point> newValue = (Nullable<Point>)args.NewValue;

                // Left and Top are set one after the other, and each write can raise
                // LocationChanged. The flag stops OnWindowLocationChanged from storing a
                // half-moved point, such as the new X with the old Y, back into FloatingLocation
                // in the middle of the move.
                if(newValue.HasValue && proxy._currentWindow != null)
                {
                    proxy._ignoreLocationChanged = true;
                    proxy._currentWindow.Left = newValue.Value.X;
                    proxy._currentWindow.Top = newValue.Value.Y;
                    proxy._ignoreLocationChanged = false;
                }
            }
        }
        #endregion
        #region IsWindowOpen
        /// <summary>
        /// Flag ob das Fenster aktuell offen ist oder nicht
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob das zugehörige Fenster offen ist oder nicht")]
        public bool IsWindowOpen
        {
            get { return (bool)GetValue(IsWindowOpenProperty); }
            set { SetValue(IsWindowOpenProperty, value); }
        }

        /// <summary>
        /// Abhängigkeitseigenschaft des IsWindowOpen Flags
        /// </summary>
        public static readonly DependencyProperty IsWindowOpenProperty =
            DependencyProperty.Register("IsWindowOpen", typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsWindowOpenPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich der wert IsWindowOpen ändert
        /// </summary>
        private static void IsWindowOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            // The null checks on _currentWindow make a repeated open or close do nothing. When the
            // user or the owner closes the window, OnWindowClosed clears _currentWindow and sets
            // IsWindowOpen to false, so setting it to true again opens a new window.
            if(proxy != null && args.NewValue != null)
            {
                if((bool)args.NewValue)
                {
                    if(proxy._currentWindow == null)
                    {
                        // OpenWindow assigns _currentWindow synchronously, so from here on the
                        // null tests in every callback already see a window that is still waiting
                        // for its deferred Show.
                        proxy.OpenWindow();
                    }
                }
                else
                {
                    if(proxy._currentWindow != null)
                    {
                        proxy.CloseWindow();
                    }
                }
            }
        }
        #endregion
        #region Header
        /// <summary>
        /// Der Header des darzustellenden Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Der Header des darzustellenden Fensters")]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft des Headers
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(HeaderPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich die Prop. Header ändert
        /// </summary>
        private static void HeaderPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            // Both this test and the one below reject null, so setting Header to null leaves the
            // open window showing its previous header. A non-null value reaches the window at
            // once, even before the deferred part of OpenWindow runs, and that part then assigns
            // the same value again.
            if(proxy != null && args.NewValue != null)
            {
                object newValue = args.NewValue;

                if(proxy._currentWindow != null && newValue != null)
                {
                    proxy._currentWindow.Header = newValue;
                }
            }
        }
        #endregion
        #region Content
        /// <summary>
        /// Der Inhalt des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Der Inhalt des Fensters.")]
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft des Inhalts
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ContentPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich die Prop. Content ändert
        /// </summary>
        private static void ContentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            // Content follows the same rule as Header: null is never passed on, so the window
            // keeps its previous content until a non-null value arrives.
            if(proxy != null && args.NewValue != null)
            {
                object newValue = args.NewValue;

                if(proxy._currentWindow != null && newValue != null)
                {
                    proxy._currentWindow.Content = newValue;
                }
            }
        }
        #endregion
        #region Background
        /// <summary>
        /// Der Hintergrund des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Background für das Window")]
        public System.Windows.Media.Brush Background
        {
            get { return (System.Windows.Media.Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft für den Hinterggrund
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register(nameof(Background), typeof(System.Windows.Media.Brush), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(Brushes.Transparent, new PropertyChangedCallback(BackgroundPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich die Prop. Background ändert
        /// </summary>
        private static void BackgroundPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                // The as cast always yields a Brush here, because the property is registered with
                // that type. The null test means that clearing Background leaves the window's old
                // brush in place.
                System.Windows.Media.Brush newValue = args.NewValue as Brush;

                if(proxy._currentWindow != null && newValue != null)
                {
                    proxy._currentWindow.Background = newValue;
                }
            }
        }
        #endregion
        #region IsAutoHidingActive
        /// <summary>
        /// Der AutoHide Flag des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Ermöglicht das Automatische kollabieren des Floating Windows")]
        public bool IsAutoHidingActive
        {
            get { return (bool)GetValue(IsAutoHidingActiveProperty); }
            set { SetValue(IsAutoHidingActiveProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft des AutoHide Flags
        /// </summary>
        public static readonly DependencyProperty IsAutoHidingActiveProperty =
            DependencyProperty.Register(nameof(IsAutoHidingActive), typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsAutoHidingActivePropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich die Prop. IsAutoHidingActive ändert
        /// </summary>
        private static void IsAutoHidingActivePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                bool newValue = (bool)args.NewValue;

                // OpenWindow copies this flag into a new window, and this callback forwards any
                // later change while a window exists.
                if(proxy._currentWindow != null)
                {
                    proxy._currentWindow.IsAutoHidingEnabled = newValue;
                }
            }
        }
        #endregion
        #region IsShadowDisabled
        /// <summary>
        /// Der Shadow Flag des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob dieses Fenster keine Shatten hat.")]
        public bool IsShadowDisabled
        {
            get { return (bool)GetValue(IsShadowDisabledProperty); }
            set { SetValue(IsShadowDisabledProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft des Shadow Flags
        /// </summary>
        public static readonly DependencyProperty IsShadowDisabledProperty =
            DependencyProperty.Register(nameof(IsShadowDisabled), typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsShadowDisabledPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich der Wert von IsShadowDisabled ändert
        /// </summary>
        private static void IsShadowDisabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                bool newValue = (bool)args.NewValue;

                // As with IsAutoHidingActive, OpenWindow copies this flag, which defaults to
                // true, into a new window, and this callback forwards later changes.
                if(proxy._currentWindow != null)
                {
                    proxy._currentWindow.IsShadowDisabled = newValue;
                }
            }
        }
        #endregion
        #region IsAutoSizing
        /// <summary>
        /// Der AutoSize Flag des Fensters
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt zurück oder setzt, ob dieses Fenster sich automatisch an den Content anpasst.")]
        public bool IsAutoSizing
        {
            get { return (bool)GetValue(IsAutoSizingProperty); }
            set { SetValue(IsAutoSizingProperty, value); }
        }

        /// <summary>
        /// Die Abhängigkeitseigenschaft des AutoSize Flags
        /// </summary>
        public static readonly DependencyProperty IsAutoSizingProperty =
            DependencyProperty.Register("IsAutoSizing", typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(IsAutoSizingPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich der Wert von IsAutoSizing ändert
        /// </summary>
        private static void IsAutoSizingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                bool newValue = (bool)args.NewValue;

                // IsAutoSizing reaches the window in two ways: OpenWindow copies it once at
                // creation, and this callback forwards any later change.
                if(proxy._currentWindow != null)
                {
                    proxy._currentWindow.IsAutoSizing = newValue;
                }
            }
        }
        #endregion
        #region IsTopmost
        /// <summary>
        /// Flag ob das Fenster aktuell immer ganz oben angezeigt werden soll oder nicht
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob das zugehörige Fenster in der Z-Reihenfolge immer ganz oben angezeigt wird oder nicht")]
        public bool IsTopmost
        {
            get { return (bool)GetValue(IsTopmostProperty); }
            set { SetValue(IsTopmostProperty, value); }
        }

        /// <summary>
        /// Abhängigkeitseigenschaft des IsTopmost Flags
        /// </summary>
        public static readonly DependencyProperty IsTopmostProperty =
            DependencyProperty.Register("IsTopmost", typeof(bool), typeof(SiCFloatingWindowProxy),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsTopmostPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich der Wert von IsTopmost ändert
        /// </summary>
        private static void IsTopmostPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCFloatingWindowProxy proxy = sender as SiCFloatingWindowProxy;

            if(proxy != null && args.NewValue != null)
            {
                bool newValue = (bool)args.NewValue;

                // Topmost is also copied once in OpenWindow, so the window has the right value
                // both at creation and after any change.
                if(proxy._currentWindow != null)
                {
                    proxy._currentWindow.Topmost = newValue;
                }
            }
        }
        #endregion
        #region IsSizeChangedForced
        /// <summary>
        /// Flag ob die Größe des Fensters aktuell angepasst werden musste oder nicht
        /// </summary>
        [Browsable(true), Category("Evvovik"), Description("Gibt an, ob die Größe des zugehörigen Fensters aktuell angepasst werden musste oder nicht")]
        public bool IsSizeChangedForced
        {
            // Values flow only from the window to this property, through
            // OnWindowSizeChangedForced. Its change callback has an empty body, so writing the
            // property on the proxy never reaches the window.
            get { return (bool)GetValue(IsSizeChangedForcedProperty); }
            set { SetValue(IsSizeChangedForcedProperty, value); }
        }

        /// <summary>
        /// Abhängigkeitseigenschaft des IsSizeChangedForced Flags
        /// </summary>
        public static readonly DependencyProperty IsSizeChangedForcedProperty =
          DependencyProperty.Register("IsSizeChangedForced", typeof(bool), typeof(SiCFloatingWindowProxy),
          new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsSizeChangedForcedPropertyChanged)));

        /// <summary>
        /// Wird aufgerufen, wenn sich der Wert von IsSizeChangedForced geändert hat
        /// </summary>
        private static void IsSizeChangedForcedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }
        #endregion
        #region Member
        /// <summary>
        /// Das aktuelle Windows Object
        /// </summary>
        private SiCFloatingWindow _currentWindow;

        /// <summary>
        /// Flag ob während des OnLocationChanged Events das aktuelle Fenster einen neuen Standort
        /// bekommt oder nicht
        /// </summary>
        private bool _ignoreLocationChanged;

        /// <summary>
        /// Flag ob während des OnSizeChanged Events das aktuelle Fenster eine neue Größe
        /// bekommt oder nicht
        /// </summary>
        private bool _ignoreSizeChanged;

        /// <summary>
        /// Flag ob die aktuellen Events alle registiert sind
        /// </summary>
        private bool _isWindowEventRegistered;
        #endregion
        #region c'tor
        /// <summary>
        /// Erstellt eine neue Instanz der SiCFloatingWindowProxy Klasse
        /// </summary>
        public SiCFloatingWindowProxy()
            : base()
        {
            // Collapsed keeps the placeholder from taking any room in the layout that declares it.
            // Its Loaded and Unloaded events are still raised, and they drive opening and closing.
            this.SetCurrentValue(VisibilityProperty, Visibility.Collapsed);

            // Loaded covers the case where IsWindowOpen is already true when the element enters
            // the tree. Unloaded closes the window but leaves IsWindowOpen unchanged, so a later
            // reload opens the window again.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #endregion
        #region private
        /// <summary>
        /// Öffnet das aktuelle Fenster
        /// </summary>
        private void OpenWindow()
        {
            //Neues Fenster anlegen
            _currentWindow = new SiCFloatingWindow();

            //Das Fenster soll das Sperren unterdrücken
            _currentWindow.SetValue(SiCWindowService.SuppressesLockProperty, true);

            //den DataContext direkt in die Source beniden (OneWay)
            Binding binding = new Binding(nameof(DataContext));
            // The window is not part of this element's tree, so it inherits no DataContext. This
            // OneWay binding makes the window follow the proxy's DataContext, including later
            // changes, so elements placed in Header and Content see the same data as the
            // surrounding layout.
            binding.Source = this;
            binding.Mode = BindingMode.OneWay;
            BindingOperations.SetBinding(_currentWindow, DataContextProperty, binding);

            //Owner Window bestimmen
            Window owner = Window.GetWindow(this);

            //Owner des zu öffnenden Fensters setzen
            _currentWindow.Owner = owner;

            //Einige DependencyProperties synchronisieren
            _currentWindow.SetCurrentValue(MinWidthProperty, this.MinWidth);
            // The MinWidth, MinHeight, MaxWidth and MaxHeight set on the proxy become the window's
            // limits, and OnPropertyChanged keeps them in step afterwards. With the
            // FrameworkElement defaults of 0 and infinity, the window has no size limits.
            _currentWindow.SetCurrentValue(MinHeightProperty, this.MinHeight);

            _currentWindow.SetCurrentValue(MaxWidthProperty, this.MaxWidth);
            _currentWindow.SetCurrentValue(MaxHeightProperty, this.MaxHeight);

            _currentWindow.WindowState = WindowState.Normal;
            // AllowsTransparency can only be set before a window is first shown, and WPF requires
            // WindowStyle None alongside it. Both are therefore fixed here, well before the
            // deferred Show.
            _currentWindow.WindowStyle = WindowStyle.None;
            // Manual start-up placement lets the Left and Top taken from FloatingLocation apply as
            // given, instead of being overridden by an owner-centred or screen-centred position.
            _currentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            _currentWindow.AllowsTransparency = true;
            _currentWindow.HasBlurredBackground = false;
            _currentWindow.ShowInTaskbar = false;

            // Only CanResize is consulted here; later changes to it are not forwarded, as noted at
            // its property.
            _currentWindow.ResizeMode = CanResize ? ResizeMode.CanResize : ResizeMode.NoResize;
            _currentWindow.SnapsToDevicePixels = true;

            // Topmost, IsAutoSizing, IsAutoHidingActive and IsShadowDisabled are copied now; later
            // changes reach the window through their change callbacks.
            _currentWindow.Topmost = this.IsTopmost;
            _currentWindow.IsAutoHidingEnabled = this.IsAutoHidingActive;
            _currentWindow.IsShadowDisabled = this.IsShadowDisabled;

            _currentWindow.IsAutoSizing = IsAutoSizing;

            //Um sicherzustellen das sich alle GUI elemente richtig anlegen 
            //wird das Fenster erst mit Render-Priorität geöffnet
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // This runs at Render priority, after the work already queued ahead of it. By then
                // IsWindowOpen may have turned false, in which case CloseWindow has set
                // _currentWindow to null and this test skips everything. The field is read at run
                // time rather than captured, so the callback always acts on whichever window is
                // current.
                if(_currentWindow != null && !_currentWindow.HasBeenClosed)
                {
                    if(this.FloatingLocation != null)
                    {
                        //Position anlegen
                        _currentWindow.Left = FloatingLocation.Value.X;
                        _currentWindow.Top = FloatingLocation.Value.Y;
                    }

                    // A stored size such as 400 by 300 sets Width and Height directly. With none,
                    // SizeToContent.WidthAndHeight lets the window take the size of its content.
                    // The handlers are attached before Show, so any SizeChanged raised from then
                    // on stores the size the window reaches in FloatingSize.
                    if(this.FloatingSize != null)
                    {
                        //Größe anlegen
                        _currentWindow.Width = FloatingSize.Value.Width;
                        _currentWindow.Height = FloatingSize.Value.Height;
                    }
                    else
                    {
                        //Standard Size des Fensters setzen
                        _currentWindow.SizeToContent = SizeToContent.WidthAndHeight;
                    }


                    //Header anlegen
                    if(this.Header != null)
                    {
                        // Header, Content and Background are copied only when they are not null;
                        // otherwise the window keeps its own defaults. Any change made after this
                        // point arrives through the matching change callback.
                        _currentWindow.Header = this.Header;
                    }

                    //Inhalt anlegen
                    if(this.Content != null)
                    {
                        _currentWindow.Content = this.Content;
                    }

                    //Hintergrund anlegen
                    if(null != this.Background)
                    {
                        _currentWindow.Background = this.Background;
                    }


                    //Die Window Events registieren
                    RegisterWindowEvents();

                    //Fenster anzeigen
                    _currentWindow.Show();
                }
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Schließt das aktuelle Fenster
        /// </summary>
        private void CloseWindow()
        {
            // CloseWindow removes the handlers before calling Close, so the Closed event of this
            // deliberate close never reaches OnWindowClosed; the field is cleared here instead.
            // Both paths unregister before setting _currentWindow to null, so
            // _isWindowEventRegistered is always false when no window exists.
            if(_currentWindow != null)
            {
                //Event austragen
                UnregisterWindowEvents();

                // HasBeenClosed is checked so that Close is not called again on a window the user
                // or its owner has already closed.
                if(!_currentWindow.HasBeenClosed)
                {
                    //Fenster schließen
                    _currentWindow.Close();
                }

                _currentWindow = null;
            }
        }

        /// <summary>
        /// Registriert die Events des aktuellen Fensters
        /// </summary>
        private void RegisterWindowEvents()
        {
            // _isWindowEventRegistered ensures each handler is added at most once, however many
            // times this method is called for the same window. The flag is set before the handlers
            // are attached, and UnregisterWindowEvents is the only place that clears it.
            if(_currentWindow != null && !_isWindowEventRegistered)
            {
                _isWindowEventRegistered = true;

                _currentWindow.SizeChanged += OnWindowSizeChanged;
                _currentWindow.LocationChanged += OnWindowLocationChanged;
                _currentWindow.Closed += OnWindowClosed;
                // SizeChangedForced is raised by SiCFloatingWindow itself. Its handler copies the
                // window's IsSizeChangedForced flag onto the proxy.
                _currentWindow.SizeChangedForced += OnWindowSizeChangedForced;
            }
        }

        /// <summary>
        /// Trägt die registrierten Events des aktuellen Fensters aus
        /// </summary>
        private void UnregisterWindowEvents()
        {
            // This must run while _currentWindow still refers to the window the handlers were
            // attached to. Both callers clear the field only after calling it, so the removal
            // reaches the right instance.
            if(_currentWindow != null && _isWindowEventRegistered)
            {
                _isWindowEventRegistered = false;

                _currentWindow.SizeChanged -= OnWindowSizeChanged;
                _currentWindow.LocationChanged -= OnWindowLocationChanged;
                _currentWindow.Closed -= OnWindowClosed;
                _currentWindow.SizeChangedForced -= OnWindowSizeChangedForced;
            }
        }
        #endregion
        #region protected

        /// <summary>
        /// This runs for every dependency property change on the proxy. Only the four size limits
        /// are forwarded here, because the proxy's own properties have their own callbacks. The
        /// base call must stay, since FrameworkElement depends on it for its own property handling.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            //im falle einer änderung einer Abhängigkeitseigenschaft werden die Werte in endprodukt Fenster übertragen.
            if(_currentWindow != null)
            {
                if(e.Property == MinWidthProperty)
                {
                    // SetCurrentValue leaves any binding on the window's limit in place. For
                    // example, a proxy MinWidth of 200 becomes a window MinWidth of 200 straight
                    // away.
                    _currentWindow.SetCurrentValue(MinWidthProperty, MinWidth);
                }
                else if(e.Property == MinHeightProperty)
                {
                    _currentWindow.SetCurrentValue(MinHeightProperty, MinHeight);
                }
                else if(e.Property == MaxWidthProperty)
                {
                    _currentWindow.SetCurrentValue(MaxWidthProperty, MaxWidth);
                }
                else if(e.Property == MaxHeightProperty)
                {
                    _currentWindow.SetCurrentValue(MaxHeightProperty, MaxHeight);
                }
            }
        }
        #endregion
        #region event handling

        /// <summary>
        /// The window is closed whenever the element leaves the tree, but IsWindowOpen is left as
        /// it was, so OnLoaded reopens the window if the element returns.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            //Das Fenster wird geschlossen wenn die SiCFloatingWindowProxy Klasse entladen wird
            CloseWindow();
        }

        /// <summary>
        /// The null test keeps OnLoaded from creating a second window when
        /// IsWindowOpenPropertyChanged has already opened one.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            //Das Fenster wird geöffnet wenn die SiCFloatingWindowProxy geladen wird, aber 
            //nur wenn IsWindowOpen = true ist
            if(IsWindowOpen && _currentWindow == null)
            {
                OpenWindow();
            }
        }

        /// <summary>
        /// Wird aufgerufen wenn das Fenster seine Position ändert (Drag und Drop). Hier wird die Position in die 
        /// Abhängigkeitseigenschaft der SiCFloatingWindowProxy übertragen.
        /// </summary>
        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            //Standort des Fensters in FloatingLocation des aktuellen SiCFloatingWindowProxy speichern
            if(!_ignoreLocationChanged)
            {
                // This runs for user drags and for any move made outside
                // FloatingLocationPropertyChanged. The point is stored with SetCurrentValue, so a
                // binding on FloatingLocation survives and, if it is two-way, passes the point to
                // its source. The change callback then writes the same Left and Top back with the
                // ignore flag set. For example, a drag to 300, 80 stores (300, 80) and sets Left
                // 300 and Top 80 again, which changes nothing.
                Window window = sender as Window;
                if(window != null)
                {
                    this.SetCurrentValue(FloatingLocationProperty, new Point(window.Left, window.Top));
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn das Fenster seine Größe ändert (Drag und Drop). Hier wird die Größe in die 
        /// Abhängigkeitseigenschaft der SiCFloatingWindowProxy übertragen.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //ActualSize des Fensters im FloatingSize Flag des aktuelle SiCFloatingWindowProxy speichern
            if(!_ignoreSizeChanged)
            {
                Window window = sender as Window;
                if(window != null)
                {
                    // RenderSize is the size the window actually has after layout, not its Width
                    // and Height settings. A window sized to its content therefore stores its
                    // measured size, which later opens reuse as a fixed size.
                    this.SetCurrentValue(FloatingSizeProperty, window.RenderSize);
                }
            }
        }

        /// <summary>
        /// Wird ausgerufen, wenn dsa Fenster geschlossen wird. Hier werden die eingehängten EventHandler Entfernt.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            //Die Registierten Events des Fensters schließen
            UnregisterWindowEvents();

            //Das Fenster ist nun geschlossen
            _currentWindow = null;
            this.SetCurrentValue(IsWindowOpenProperty, false);
        }

        /// <summary>
        /// Wird vom SiCFloatingWindow aufgerufen, wenn die Größe des aktuellen Fenster angepasst wurde
        /// </summary>
        private void OnWindowSizeChangedForced(object sender, EventArgs e)
        {
            SiCFloatingWindow window = sender as SiCFloatingWindow;

            // The identity check ignores events from any window other than the current one, so a
            // window that has been replaced cannot overwrite the flag.
            if(_currentWindow != null && window != null && _currentWindow == window)
            {
                // The proxy mirrors the window's flag as it stands at the moment of each event.
                // Nothing here resets it, so it keeps the last reported value until the window
                // reports again.
                this.IsSizeChangedForced = window.IsSizeChangedForced;

            }
        }
        #endregion
    }
}

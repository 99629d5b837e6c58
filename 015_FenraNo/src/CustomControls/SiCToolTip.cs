/*
 * Extends the WPF tooltip with optional dimming of marked controls, a blurred-background link to
 * its window, and process-wide changes to tooltip timing. On opening, it collects controls under
 * the main window that are flagged through SiCToolTipService and whose screen bounds overlap it,
 * then fades or sets their opacity to each control's dim value. On closing, it restores the saved
 * local opacity for every flagged control and removes the fade storyboards. With
 * HasBlurredBackground set, it tags its placement window with a shared effect-source id and points
 * its own effect sources at that id. The static constructor and SetInitalDelay change tooltip
 * defaults for all framework elements.
 */
using FenraNo.Manager;
using SiEffects;
using SiEffects.Behavior;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Collections.Generic;

namespace FenraNo.CustomControls
{
    public class SiCToolTip : ToolTip
    {
        /// <summary>
        /// Static, so all instances share the last id resolved; each run of InitializeOwnerBlurID
        /// overwrites it before use.
        /// </summary>
        private static string BlurId;
        /// <summary>
        /// Fade storyboards begun in OnOpened; OnClosed removes them so that animated opacities
        /// fall back to their base value.
        /// </summary>
        private List<Storyboard> _currentStoryboards;
        /// <summary>
        /// Original local Opacity entries for elements dimmed without animation, as returned by
        /// ReadLocalValue: DependencyProperty.UnsetValue, a binding expression, or a plain value.
        /// OnClosed restores them and then empties the map.
        /// </summary>
        private Dictionary<FrameworkElement, object> _dimmedOpacities = new Dictionary<FrameworkElement, object>();
        private Window _ownerCache;

        public static readonly DependencyProperty HasBlurredBackgroundProperty = DependencyProperty.Register("HasBlurredBackground", typeof(bool), typeof(SiCToolTip), new FrameworkPropertyMetadata(false));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("HasBlurredBackground")]
        public bool HasBlurredBackground
        {
            get { return (bool)GetValue(HasBlurredBackgroundProperty); }
            set { SetValue(HasBlurredBackgroundProperty, value); }
        }



        public static readonly DependencyProperty InfoTypeProperty = DependencyProperty.Register("InfoType", typeof(SiEInfoType), typeof(SiCToolTip), new FrameworkPropertyMetadata(SiEInfoType.Info));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt an, um welche Art von Information es sich handelt. ")]
        public SiEInfoType InfoType
        {
            get { return (SiEInfoType)GetValue(InfoTypeProperty); }
            set { SetValue(InfoTypeProperty, value); }
        }

        /// <summary>
        /// Gibt für Content des Typs String an, wie der Text umgebrochen werden soll.
        /// </summary>
        public static readonly DependencyProperty ContentTextWrappingProperty = DependencyProperty.Register("ContentTextWrapping", typeof(TextWrapping), typeof(SiCToolTip), new FrameworkPropertyMetadata(TextWrapping.NoWrap));

        /// <summary>
        /// Gibt für Content des Typs String an, wie der Text umgebrochen werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt für Content des Typs String an, wie der Text umgebrochen werden soll.")]
        public TextWrapping ContentTextWrapping
        {
            get { return (TextWrapping)GetValue(ContentTextWrappingProperty); }
            set { SetValue(ContentTextWrappingProperty, value); }
        }

        /// <summary>
        /// Gibt für Content des Typs String an, wie der Text getrimmt.
        /// </summary>
        public static readonly DependencyProperty ContentTextTrimmingProperty = DependencyProperty.Register("ContentTextTrimming", typeof(TextTrimming), typeof(SiCToolTip), new FrameworkPropertyMetadata(TextTrimming.None));

        /// <summary>
        /// Gibt für Content des Typs String an, wie der Text getrimmt.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Contoso")]
        [System.ComponentModel.Description("Gibt für Content des Typs String an, wie der Text getrimmt.")]
        public TextTrimming ContentTextTrimming
        {
            get { return (TextTrimming)GetValue(ContentTextTrimmingProperty); }
            set { SetValue(ContentTextTrimmingProperty, value); }
        }

        public SiCToolTip()
        {
            _currentStoryboards = new List<Storyboard>();
        }

        static SiCToolTip()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCToolTip), new FrameworkPropertyMetadata(typeof(SiCToolTip)));
            // Raises the default show duration for every FrameworkElement to int.MaxValue
            // milliseconds, about 24.8 days, so unless a style or local value overrides it, a
            // tooltip stays open until it is closed by other means.
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(int.MaxValue));


            // Turns off the popup animation for tooltips across the application; skipped when no
            // Application object exists.
            if (Application.Current != null)
                Application.Current.Resources[SystemParameters.ToolTipPopupAnimationKey] = System.Windows.Controls.Primitives.PopupAnimation.None;
            SetMenuDropAlignment();
            // Applies the override again whenever any static SystemParameters property changes, so
            // a reload of system parameters does not bring back the right-aligned value.
            SystemParameters.StaticPropertyChanged += (o, e) => SetMenuDropAlignment();
        }




        /// <summary>
        /// Finds the window above PlacementTarget and links this tooltip's effect sources to an id
        /// stored on that window. The first tooltip to reach a window without an id creates a GUID
        /// string and stores it there; later tooltips on that window reuse it. Does nothing when
        /// HasBlurredBackground is false or no window is found.
        /// </summary>
        private void InitializeOwnerBlurID()
        {
            if (HasBlurredBackground)
            {
                _ownerCache = SiCVisualTreeTools.FindParent<Window>(this.PlacementTarget, false);

                if (_ownerCache != null)
                {
                    string id = _ownerCache.GetValue(SiCEffectLayerManager.EffectLayerSourceIDProperty) as string;
                    FrameworkElement owner = VisualTreeHelper.GetChild(_ownerCache, 0) as FrameworkElement;
                    if (owner != null)
                    {
                        owner.ClipToBounds = true;
                    }
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        BlurId = System.Guid.NewGuid().ToString();
                        _ownerCache.SetValue(SiCEffectLayerManager.EffectLayerSourceIDProperty, BlurId);
                    }
                    else
                    {
                        BlurId = id;
                    }

                    this.SetValue(SiCManagedEffectLayerPresenter.EffectSourcesProperty, BlurId);
                }
            }
        }

        /// <summary>
        /// Returns every flagged FrameworkElement under the main window regardless of position.
        /// OnClosed uses this wider set, so an element that was dimmed while overlapping is still
        /// restored if it no longer overlaps at close time.
        /// </summary>
        private List<FrameworkElement> GetDimControls()
        {
            List<FrameworkElement> result = new List<FrameworkElement>();

            var controls = SiCVisualTreeTools.GetChildrenRecursive(Application.Current?.MainWindow);
            if (controls != null)
            {
                foreach (var control in controls)
                {
                    if (control is FrameworkElement)
                    {
                        FrameworkElement element = control as FrameworkElement;

                        if ((bool)element.GetValue(SiCToolTipService.DimOnToolTipProperty))
                        {
                            result.Add(element);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Same walk as GetDimControls, narrowed to elements whose bounds overlap the tooltip. Only
        /// the top-left corner of each rectangle is moved to screen coordinates with PointToScreen;
        /// width and height stay in each element's own units. Returns an empty list when the
        /// tooltip has no rendered bounds yet.
        /// </summary>
        private List<FrameworkElement> GetValidDimControls()
        {
            List<FrameworkElement> result = new List<FrameworkElement>();

            var controls = SiCVisualTreeTools.GetChildrenRecursive(Application.Current?.MainWindow);
            if (controls != null)
            {
                Rect tooltipBounds = VisualTreeHelper.GetDescendantBounds(this);
                if (tooltipBounds != Rect.Empty)
                {
                    Point pointLocation = this.PointToScreen(new Point(tooltipBounds.X, tooltipBounds.Y));
                    tooltipBounds.X = pointLocation.X;
                    tooltipBounds.Y = pointLocation.Y;

                    foreach (var control in controls)
                    {
                        if (control is FrameworkElement)
                        {
                            FrameworkElement element = control as FrameworkElement;

                            if ((bool)element.GetValue(SiCToolTipService.DimOnToolTipProperty))
                            {
                                Rect controlBounds = VisualTreeHelper.GetDescendantBounds(element);
                                // Skips elements without content bounds or with an infinite or NaN
                                // origin, since such an origin has no screen position to compare.
                                if (controlBounds != Rect.Empty && !double.IsInfinity(controlBounds.X) && !double.IsNaN(controlBounds.X) && !double.IsInfinity(controlBounds.Y) && !double.IsNaN(controlBounds.Y))
                                {
                                    pointLocation = element.PointToScreen(new Point(controlBounds.X, controlBounds.Y));
                                    controlBounds.X = pointLocation.X;
                                    controlBounds.Y = pointLocation.Y;

                                    // Example: a tooltip at screen (100, 100) sized 150 by 40 and
                                    // a control at (200, 120) sized 80 by 30 share the strip from
                                    // x 200 to 250, so the control is dimmed.
                                    if (tooltipBounds.IntersectsWith(controlBounds))
                                    {
                                        result.Add(element);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// Resolves the blur id once the template exists; OnOpened resolves it again on every
        /// opening, since the placement target can differ between openings.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            InitializeOwnerBlurID();
        }

        /// <summary>
        /// This is a hack that is necessary due to a bug in WPF: https://connect.microsoft.com/VisualStudio/feedback/details/257503/popup-control-is-always-right-aligned-even-if-place-mouse-and-menudropalignment-is-false
        /// </summary>
        private static void SetMenuDropAlignment()
        {
            // Runs only when the system reports right-aligned drop menus; the private static field
            // is then set to false through reflection so that popups, tooltips included, align
            // left.
            if (SystemParameters.MenuDropAlignment)
            {
                var field = typeof(SystemParameters).GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                field.SetValue(null, false);
            }
        }

        /// <summary>
        /// Dims the overlapping flagged controls, then refreshes the blur id. Animated elements
        /// fade from their current opacity to DimOpacity over DimAnimationDuration milliseconds,
        /// slowing down during the last 20 percent of that time; for example, 1.0 to 0.4 over 300
        /// ms slows during the final 60 ms. Other elements get DimOpacity as a local value after
        /// their previous local entry is saved.
        /// </summary>
        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);

            var values = GetValidDimControls();
            _currentStoryboards.Clear();
            if (values != null)
            {
                foreach (var element in values)
                {
                    double dimOpacity = (double)element.GetValue(SiCToolTipService.DimOpacityProperty);
                    double animationDuration = (double)element.GetValue(SiCToolTipService.DimAnimationDurationProperty);

                    if ((bool)element.GetValue(SiCToolTipService.IsDimAnimatedProperty))
                    {
                        DoubleAnimation fadeAnimation = new DoubleAnimation();
                        fadeAnimation.From = element.Opacity;
                        fadeAnimation.To = dimOpacity;
                        fadeAnimation.DecelerationRatio = 0.2;
                        fadeAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(animationDuration));

                        Storyboard fadeStoryboard = new Storyboard();
                        fadeStoryboard.Children.Add(fadeAnimation);
                        Storyboard.SetTarget(fadeAnimation, element);
                        Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath(OpacityProperty));
                        // With the default fill behavior the animation holds its end value, and an
                        // active animation takes precedence over local values, so Opacity stays
                        // dimmed after the fade until OnClosed removes the storyboard.
                        fadeStoryboard.Begin();

                        _currentStoryboards.Add(fadeStoryboard);
                    }
                    else
                    {
                        // The original is saved only on the first dimming, so opening again before
                        // a close does not replace it with the already dimmed value.
                        if (!_dimmedOpacities.ContainsKey(element))
                            _dimmedOpacities[element] = element.ReadLocalValue(OpacityProperty);
                        element.Opacity = (double)element.GetValue(SiCToolTipService.DimOpacityProperty);
                    }
                }
            }

            // Runs after dimming, when PlacementTarget is set for this opening, so the window
            // lookup uses the current target.
            InitializeOwnerBlurID();
        }

        /// <summary>
        /// Restores saved local state for elements dimmed without animation. A missing local value
        /// clears Opacity so styles and triggers apply again, a saved binding expression is bound
        /// again from its parent binding, and anything else is set back as is. Animated elements
        /// are left to the storyboard removal below.
        /// </summary>
        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);

            var values = GetDimControls();
            if (values != null)
            {
                foreach (var element in values)
                {
                    //Wenn das Element einen Style mit Trigger für zum Beispiel die IsEnabled-Property hat, dann wird die Opacity kaputt gemacht, weil die Animation die Trigger auslöst. Beispielsweise wird die Opacity aus dem Style genommen, da ja constant (für IsEnabled = false / true kann die Opacity theortisch auch anders gesetzt werden - aber nicht im Control). Also wird die animierte Opacity nicht mehr korrekt zurückgenommen!
                    //Lösung: Wenn Animiert wird, dann wird die Opacity nicht gelocalValued zurück auf NaN gesetzt; das dann geschieht, wenn der Control-Style neu gerendert wird.
                    object original;
                    if (!(bool)element.GetValue(SiCToolTipService.IsDimAnimatedProperty) && _dimmedOpacities.TryGetValue(element, out original))
                    {
                        if (original == DependencyProperty.UnsetValue)
                            element.ClearValue(OpacityProperty);
                        else if (original is System.Windows.Data.BindingExpressionBase)
                            System.Windows.Data.BindingOperations.SetBinding(element, OpacityProperty, ((System.Windows.Data.BindingExpressionBase)original).ParentBindingBase);
                        else
                            element.SetValue(OpacityProperty, original);
                    }
                }
            }
            // Emptied after the restore loop so the next opening saves fresh originals.
            _dimmedOpacities.Clear();

            foreach (var storyboard in _currentStoryboards)
            {
                // Removing a storyboard drops the value its animation holds, so each animated
                // element returns to its base Opacity.
                storyboard.Remove();
            }
            _currentStoryboards.Clear();

            _ownerCache = null;
        }

        /// <summary>
        /// Closes the tooltip again in two cases: when it opens while SiCTouchManager reports touch
        /// optimization as enabled, and when Content changes to null or an empty string. Properties
        /// are matched by name.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == "IsOpen" && IsOpen == true)
            {
                if (SiCTouchManager.Instance.IsTouchOptimizationEnabled == true)
                {
                    IsOpen = false;
                }
            }
            else if (e.Property.Name == "Content")
            {
                if (Content == null || (Content is string && string.IsNullOrEmpty(Content as string)))
                {
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Changes the default initial delay, in milliseconds, for every FrameworkElement. WPF
        /// accepts one metadata override per property and type, so this can succeed only once per
        /// process, and it is not applied where a style sets the delay.
        /// </summary>
        public static void SetInitalDelay(int initialDelay)
        {
            //! Remark: This code assumes, that the Timing of Tooltips is not defined by Style.
            ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(initialDelay));
        }
    }
}

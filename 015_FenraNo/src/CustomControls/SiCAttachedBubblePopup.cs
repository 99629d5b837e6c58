/*
 * Turns this control into the content of a separately created popup that is pinned to a placement
 * target, and computes both the popup offsets and a ConnectorPoint where the bubble's arrow meets
 * its edge. The popup is created lazily the first time IsOpen becomes true: Init binds the popup's
 * placement properties to this control's own, detaches the control from its logical parent and
 * makes it the popup's child. Positioning runs in one of two modes. When
 * IsPositionControlledByCore is set, offsets come from ratios of the target size; otherwise
 * ConnectorDirection chooses Placement and ComputeConnectorPoint centres the bubble on the target.
 * Handlers on the target, the main window and the control itself rerun these calculations on
 * layout, size, visibility, location and activation changes. RegisterEvents and OnUnloaded add and
 * remove one shared set of these subscriptions.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// The control is both the owner of Popup and, after Init, its Child, so every property below
    /// is read while the control sits inside the popup's visual tree.
    /// </summary>
    public class SiCAttachedBubblePopup : Control
    {
        /// <summary>
        /// Each instance creates its own command objects, and routed commands match by reference,
        /// so the bindings made in RegisterEvents respond only to commands taken from this
        /// instance's ClosedCommand and OpenedCommand properties.
        /// </summary>
        private readonly RoutedUICommand _closedCommand = new RoutedUICommand("ClosedCommand", "ClosedCommand", typeof(SiCAttachedBubblePopup));
        private readonly RoutedUICommand _openedCommand = new RoutedUICommand("OpenedCommand", "OpenedCommand", typeof(SiCAttachedBubblePopup));

        /// <summary>
        /// IsOpen is the switch that creates the popup and shows or hides it; IsActive,
        /// placement-target changes and visibility handlers all drive it.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Öffnet und schließt das Popup")]
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(SiCAttachedBubblePopup),
            new FrameworkPropertyMetadata(false, OnIsOpenChanged));

        /// <summary>
        /// Does nothing while there is no main window, so neither Init nor the Popup sync runs in
        /// that case.
        /// </summary>
        private static void OnIsOpenChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup && Application.Current?.MainWindow != null)
            {
                if (bubblePopup.IsOpen)
                {
                    // A null Popup means Init has not run yet, so the first opening builds the
                    // popup and its bindings before anything else touches it.
                    if (bubblePopup.Popup == null)
                    {
                        bubblePopup.Init();
                    }

                    // Property callbacks fire only when the value actually changes, so each
                    // subscription made on a false-to-true change is paired with the removal on
                    // the following true-to-false change.
                    Application.Current.MainWindow.LocationChanged += bubblePopup.MainWindow_OnLocationChanged;
                    Application.Current.MainWindow.SizeChanged += bubblePopup.MainWindow_OnLocationChanged;
                }
                else if (bubblePopup.IsOpen == false)
                {
                    Application.Current.MainWindow.LocationChanged -= bubblePopup.MainWindow_OnLocationChanged;
                    Application.Current.MainWindow.SizeChanged -= bubblePopup.MainWindow_OnLocationChanged;
                }

                // Closing before the first opening leaves Popup null and skips this step. The
                // lambda reads IsOpen when it runs, not when it is queued, so a quick true/false
                // toggle ends with whatever value is current at Loaded priority.
                if (bubblePopup.Popup != null && bubblePopup.Popup.IsOpen != bubblePopup.IsOpen)
                {
                    // Deferring to Loaded priority lets pending layout finish, so the popup opens
                    // with the offsets computed in that pass.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bubblePopup.Popup.IsOpen = bubblePopup.IsOpen;
                    }), DispatcherPriority.Loaded);
                }
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Placement des Popups")]
        public PlacementMode Placement
        {
            get => (PlacementMode)GetValue(PlacementProperty);
            set => SetValue(PlacementProperty, value);
        }

        /// <summary>
        /// Default RelativePoint; OnConnectorDirectionChanged overwrites it, and Init binds it
        /// one-way to Popup.Placement.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(nameof(Placement), typeof(PlacementMode),
            typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(PlacementMode.RelativePoint));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("FrameworkElement, an welches das Popup angeheftet wird")]
        public FrameworkElement PlacementTarget
        {
            get => (FrameworkElement)GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }

        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register(nameof(PlacementTarget), typeof(FrameworkElement),
            typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(null, OnPlacementTargetChanged));

        /// <summary>
        /// Moves the target-side subscriptions from the old element to the new one. Init also
        /// reaches this callback when it copies Parent into PlacementTarget.
        /// </summary>
        private static void OnPlacementTargetChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup)
            {
                // The old target stops driving this bubble, and closing here means every switch of
                // target passes through a closed state.
                if (args.OldValue is FrameworkElement placementTargetOld)
                {
                    placementTargetOld.SizeChanged -= bubblePopup.PlacementTarget_OnSizeChanged;
                    placementTargetOld.LayoutUpdated -= bubblePopup.PlacementTarget_OnLayoutUpdated;
                    placementTargetOld.IsVisibleChanged -= bubblePopup.PlacementTarget_IsVisibleChanged;
                    bubblePopup.IsOpen = false;
                }

                // Reads the property rather than args.NewValue; both hold the new value here.
                // Setting the target to null therefore leaves the bubble closed.
                if (bubblePopup.PlacementTarget != null)
                {
                    bubblePopup.PlacementTarget.SizeChanged += bubblePopup.PlacementTarget_OnSizeChanged;
                    bubblePopup.PlacementTarget.LayoutUpdated += bubblePopup.PlacementTarget_OnLayoutUpdated;
                    bubblePopup.PlacementTarget.IsVisibleChanged += bubblePopup.PlacementTarget_IsVisibleChanged;
                    // The open state follows IsActive, so a bubble meant to be shown reappears at
                    // the new target, while an inactive one stays closed.
                    bubblePopup.IsOpen = bubblePopup.IsActive;
                }
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Horizontale Verschiebung")]
        public double HorizontalOffset
        {
            get => (double)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Bound to the popup in Init, but ComputeConnectorPoint and CalculateRelativePositions
        /// also write it, so a value set by a caller can be replaced on the next layout pass.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(nameof(HorizontalOffset), typeof(double), typeof(SiCAttachedBubblePopup),
            new FrameworkPropertyMetadata(0.0));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Vertikale Verschiebung")]
        public double VerticalOffset
        {
            get => (double)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// Bound to the popup in Init and, like HorizontalOffset, rewritten by the positioning
        /// methods.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(nameof(VerticalOffset), typeof(double), typeof(SiCAttachedBubblePopup),
            new FrameworkPropertyMetadata(0.0));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Richtung des Connectors der Bubble")]
        public SiEConnectorDirection ConnectorDirection
        {
            get => (SiEConnectorDirection)GetValue(ConnectorDirectionProperty);
            set => SetValue(ConnectorDirectionProperty, value);
        }

        public static readonly DependencyProperty ConnectorDirectionProperty = DependencyProperty.Register(
            nameof(ConnectorDirection), typeof(SiEConnectorDirection), typeof(SiCAttachedBubblePopup),
            new FrameworkPropertyMetadata(SiEConnectorDirection.Auto, OnConnectorDirectionChanged));

        /// <summary>
        /// Outside core mode the connector points back at the target, so the popup is placed on the
        /// opposite side: a Left connector gives Placement Right, an Up connector gives Placement
        /// Bottom. Core mode always uses RelativePoint and keeps Auto as it is.
        /// </summary>
        private static void OnConnectorDirectionChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup)
            {
                if (bubblePopup.IsPositionControlledByCore)
                {
                    bubblePopup.Placement = PlacementMode.RelativePoint;
                }
                else
                {
                    switch (bubblePopup.ConnectorDirection)
                    {
                        case SiEConnectorDirection.Left:
                        {
                            bubblePopup.Placement = PlacementMode.Right;
                            break;
                        }

                        case SiEConnectorDirection.Right:
                        {
                            bubblePopup.Placement = PlacementMode.Left;
                            break;
                        }

                        case SiEConnectorDirection.Up:
                        {
                            bubblePopup.Placement = PlacementMode.Bottom;
                            break;
                        }

                        case SiEConnectorDirection.Down:
                        {
                            bubblePopup.Placement = PlacementMode.Top;
                            break;
                        }

                        // Auto and any other value are replaced by Left. That assignment re-enters
                        // this callback, which maps Left to Right and computes the point, so the
                        // return here avoids computing it twice. Outside core mode Auto is
                        // therefore never kept.
                        default:
                            bubblePopup.ConnectorDirection = SiEConnectorDirection.Left;
                            return;
                    }
                }

                // Runs after Placement is set, so the connector and offsets match the new side.
                bubblePopup.ComputeConnectorPoint();
            }
        }

        /// <summary>
        /// Moves the connector along the bubble edge; ComputeConnectorPoint shifts the popup by the
        /// same amount the other way, so the arrow stays at the target centre while the bubble
        /// slides.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Verschieben des Connectors")]
        public double ConnectorOffset
        {
            get => (double)GetValue(ConnectorOffsetProperty);
            set => SetValue(ConnectorOffsetProperty, value);
        }

        public static readonly DependencyProperty ConnectorOffsetProperty = DependencyProperty.Register(
            nameof(ConnectorOffset), typeof(double), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(0.0, OnConnectorOffsetChanged));

        private static void OnConnectorOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup)
            {
                bubblePopup.ComputeConnectorPoint();
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Verschiebung des Popups zusätzlich zum ConnectorOffset")]
        public double PopupOffset
        {
            get => (double)GetValue(PopupOffsetProperty);
            set => SetValue(PopupOffsetProperty, value);
        }

        /// <summary>
        /// Unlike ConnectorOffset, this moves only the popup and not the connector within the
        /// bubble, so the arrow moves relative to the target by this amount.
        /// </summary>
        public static readonly DependencyProperty PopupOffsetProperty = DependencyProperty.Register(
            nameof(PopupOffset), typeof(double), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(0.0, OnPopupOffsetChanged));

        private static void OnPopupOffsetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup)
            {
                bubblePopup.ComputeConnectorPoint();
            }
        }

        /// <summary>
        /// Computed output only: the private setter means only ComputeConnectorPoint writes it, and
        /// it is given in the bubble's own coordinates.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Offset für die Bubble berechnet")]
        public Point ConnectorPoint
        {
            get => (Point)GetValue(ConnectorPointProperty);
            private set => SetValue(ConnectorPointProperty, value);
        }

        public static readonly DependencyProperty ConnectorPointProperty = DependencyProperty.Register(nameof(ConnectorPoint), typeof(Point),
            typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(new Point()));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Wird das Popup gerade angezeigt?")]
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(SiCAttachedBubblePopup),
            new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// IsActive holds the intended state and is copied into IsOpen. Handlers that close the
        /// popup temporarily change only IsOpen, so UpdatePopupVisibilty and
        /// PlacementTarget_IsVisibleChanged can consult IsActive later and reopen it.
        /// </summary>
        private static void OnIsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup && e.NewValue is bool)
            {
                bubblePopup.IsOpen = (bool)e.NewValue;
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Transparenz des Popups")]
        public bool AllowsTransparency
        {
            get => (bool)GetValue(AllowsTransparencyProperty);
            set => SetValue(AllowsTransparencyProperty, value);
        }

        /// <summary>
        /// Default true, bound one-way to Popup.AllowsTransparency in Init.
        /// </summary>
        public static readonly DependencyProperty AllowsTransparencyProperty = DependencyProperty.Register(
            nameof(AllowsTransparency), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(true));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Kindelement des Popups innerhalb der SiCBubble")]
        public UIElement Child
        {
            get => (UIElement)GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }

        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register(nameof(Child), typeof(UIElement), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Selects the ratio-based core mode in ComputeConnectorPoint and
        /// CalculateRelativePositions. It has no change callback, so switching modes takes effect
        /// only the next time one of those methods runs, for example on a layout update.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt ob die Position des FeatureHints vom Kern gesteuert wird")]
        public bool IsPositionControlledByCore
        {
            get => (bool)GetValue(IsPositionControlledByCoreProperty);
            set => SetValue(IsPositionControlledByCoreProperty, value);
        }

        public static readonly DependencyProperty IsPositionControlledByCoreProperty = DependencyProperty.Register(
            nameof(IsPositionControlledByCore), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Multiplied by the target width including its horizontal margins in
        /// CalculateRelativePositions; 0.5 puts the bubble at the horizontal middle of that span.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description(
            "Wenn der FeatureHint vom Kern angesteuert wird, dann wird die X-Position als ratio von der Breite des PlacementTargets geschickt "
        )]
        public double RelativeHorizontalOffset
        {
            get => (double)GetValue(RelativeHorizontalOffsetProperty);
            set => SetValue(RelativeHorizontalOffsetProperty, value);
        }

        public static readonly DependencyProperty RelativeHorizontalOffsetProperty = DependencyProperty.Register(
            nameof(RelativeHorizontalOffset), typeof(double), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(0.0, OnRelativeOffsetChanged));

        /// <summary>
        /// Multiplied by the target height including its vertical margins, then shifted up by the
        /// bubble height, so the value marks where the bubble's bottom edge lands.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Wenn der FeatureHint vom Kern angesteuert wird, dann wird die Y-Position als ratio von der Breite des PlacementTargets geschickt")]
        public double RelativeVerticalOffset
        {
            get => (double)GetValue(RelativeVerticalOffsetProperty);
            set => SetValue(RelativeVerticalOffsetProperty, value);
        }

        public static readonly DependencyProperty RelativeVerticalOffsetProperty = DependencyProperty.Register(
            nameof(RelativeVerticalOffset), typeof(double), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(0.0, OnRelativeOffsetChanged));

        /// <summary>
        /// Needs a target because both ratios scale its size. Positions are calculated first
        /// because that step can change ConnectorDirection, which in turn changes what
        /// ComputeConnectorPoint produces.
        /// </summary>
        private static void OnRelativeOffsetChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup && bubblePopup.PlacementTarget != null)
            {
                bubblePopup.CalculateRelativePositions();
                bubblePopup.ComputeConnectorPoint();
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Steuert ob das Popup ein FeatureHint mit einem Bild enthält")]
        public bool ContainsImage
        {
            get => (bool)GetValue(ContainsImageProperty);
            set => SetValue(ContainsImageProperty, value);
        }

        public static readonly DependencyProperty ContainsImageProperty = DependencyProperty.Register(
            nameof(ContainsImage), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(true));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Steuert ob der FeatureHint einen Pfeil hat.")]
        public bool HasArrow
        {
            get => (bool)GetValue(HasArrowProperty);
            set => SetValue(HasArrowProperty, value);
        }

        public static readonly DependencyProperty HasArrowProperty = DependencyProperty.Register(
            nameof(HasArrow), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Used only in core mode with a Left or Right connector: it changes the threshold for
        /// flipping the direction and adds an extra horizontal shift limited by the room left
        /// beside the bubble.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Wird mit den RelativeOffsets gerechnet.")]
        public double SecondaryOffset
        {
            get => (double)GetValue(SecondaryOffsetProperty);
            set => SetValue(SecondaryOffsetProperty, value);
        }

        public static readonly DependencyProperty SecondaryOffsetProperty = DependencyProperty.Register(
            nameof(SecondaryOffset), typeof(double), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(0.0, SecondaryOffsetPropertyChanged));

        /// <summary>
        /// The NewValue check always passes for a double. Only positions are recalculated here; the
        /// connector point follows on the next layout or direction change.
        /// </summary>
        private static void SecondaryOffsetPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup && args.NewValue != null)
            {
                bubblePopup.CalculateRelativePositions();
            }
        }

        /// <summary>
        /// Used only for Up and Down connectors outside core mode: Center centres the bubble on the
        /// target, while Left and Right use a fixed 50-unit inset for the arrow.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die HorizontalAlignment des Popups relativ zum PlacementTarget")]
        public HorizontalAlignment HorizontalAlignmentRelativeToPlacementTarget
        {
            get => (HorizontalAlignment)GetValue(HorizontalAlignmentRelativeToPlacementTargetProperty);
            set => SetValue(HorizontalAlignmentRelativeToPlacementTargetProperty, value);
        }

        public static readonly DependencyProperty HorizontalAlignmentRelativeToPlacementTargetProperty = DependencyProperty.Register(
            nameof(HorizontalAlignmentRelativeToPlacementTarget),
            typeof(HorizontalAlignment), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(HorizontalAlignment.Center, OnHorizontalAlignmentRelativeToPlacementTargetChanged));

        private static void OnHorizontalAlignmentRelativeToPlacementTargetChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCAttachedBubblePopup bubblePopup)
            {
                bubblePopup.ComputeConnectorPoint();
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ob nur des 'Primary und Secondary - Shape' des Pfeils, der in den Separator gezeichnet werden kann. Der Default ist false.")]
        public bool IsShowOnlyArrowBorder
        {
            get => (bool)GetValue(IsShowOnlyArrowBorderProperty);
            set => SetValue(IsShowOnlyArrowBorderProperty, value);
        }

        public static readonly DependencyProperty IsShowOnlyArrowBorderProperty = DependencyProperty.Register(
            nameof(IsShowOnlyArrowBorder), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(false));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt den Brush mit der Farbe für die Kante der Bubble Instanz zurück. ")]
        public Brush EdgeBrush
        {
            get => (Brush)GetValue(EdgeBrushProperty);
            set => SetValue(EdgeBrushProperty, value);
        }

        public static readonly DependencyProperty EdgeBrushProperty = DependencyProperty.Register(
            nameof(EdgeBrush), typeof(Brush), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(null));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Legt fest, dass das Popup sichtbar bleibt, wenn das Hauptfenster den Fokus verliert. ")]
        public bool StayVisible
        {
            get => (bool)GetValue(StayVisibleProperty);
            set => SetValue(StayVisibleProperty, value);
        }

        public static readonly DependencyProperty StayVisibleProperty = DependencyProperty.Register(
            nameof(StayVisible), typeof(bool), typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(false));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Setzt die präferierte Breite des Popups.")]
        public double PreferredWidth
        {
            get => (double)GetValue(PreferredWidthProperty);
            set => SetValue(PreferredWidthProperty, value);
        }

        public static readonly DependencyProperty PreferredWidthProperty = DependencyProperty.Register(
            nameof(PreferredWidth), typeof(double), typeof(SiCAttachedBubblePopup));

        /// <summary>
        /// Holds the Visibility that HidePopup replaced. Because HidePopup only acts when the value
        /// is Visible, this field only ever receives Visible.
        /// </summary>
        private Visibility _storedVisibility;

        /// <summary>
        /// Records that the current Hidden state came from HidePopup, so ReshowPopup never
        /// overrides a visibility that was set elsewhere.
        /// </summary>
        private bool _isHiddenByMainWindow;

        /// <summary>
        /// Kept so OnUnloaded can remove exactly the binding instance that RegisterEvents added.
        /// </summary>
        private CommandBinding _closedCommandBinding;

        private CommandBinding _openedCommandBinding;

        /// <summary>
        /// Guards RegisterEvents against double subscription when the template is applied again;
        /// OnUnloaded resets it.
        /// </summary>
        private bool _areEventsRegistered;

        /// <summary>
        /// Runs once per process. The alignment override is applied immediately and again after
        /// every SystemParameters change notification, and it affects every popup and menu in the
        /// application, not only this control.
        /// </summary>
        static SiCAttachedBubblePopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCAttachedBubblePopup), new FrameworkPropertyMetadata(typeof(SiCAttachedBubblePopup)));
            SetMenuDropAlignment();
            SystemParameters.StaticPropertyChanged += (o, e) => { SetMenuDropAlignment(); };
        }

        /// <summary>
        /// Anapssung, das das Popup auf der richtigen Seite eines Controls geöffnet wird.
        /// Siehe https://developercommunity.visualstudio.com/content/problem/840665/wpf-controlpopup-popup-is-misaligned-when-a-windo.html
        /// </summary>
        private static void SetMenuDropAlignment()
        {
            // When MenuDropAlignment is true, WPF mirrors popup placement relative to the target.
            // Overwriting the private cached field with false makes the Left, Right, Top and
            // Bottom placements chosen here land on the intended side. If the field cannot be
            // found, nothing changes.
            if (SystemParameters.MenuDropAlignment)
            {
                var field = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.Static | BindingFlags.NonPublic);
                field?.SetValue(null, false);
            }
        }

        /// <summary>
        /// Ermöglicht es die Bubble in der Hierarchie woanders aufzunehemen.
        /// </summary>
        private void RemoveFromParent()
        {
            // Parent is the logical parent. Only Panel, Decorator, ContentPresenter and
            // ContentControl parents are handled, and the last three are cleared only when this
            // control really is their content. Parents of any other type are left untouched.
            DependencyObject parent = Parent;
            switch (parent)
            {
                case Panel panel:
                    panel.Children.Remove(this);
                    break;

                case Decorator decorator:
                {
                    if (decorator.Child == this)
                    {
                        decorator.Child = null;
                    }
                    break;
                }

                case ContentPresenter contentPresenter:
                {
                    if (contentPresenter.Content == this)
                    {
                        contentPresenter.Content = null;
                    }
                    break;
                }

                case ContentControl contentControl:
                {
                    if (contentControl.Content == this)
                    {
                        contentControl.Content = null;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Initialvorgang für das Popup.
        /// </summary>
        private void Init()
        {
            // Called once, from OnIsOpenChanged. Each binding is one-way from this control to the
            // popup, so values written to the popup directly would be replaced by the next change
            // here.
            Popup = new SiCPopupNonTopmost();

            var bindingPlacementTarget = new Binding
            {
                Source = this, Path = new PropertyPath(nameof(PlacementTarget)), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(Popup, System.Windows.Controls.Primitives.Popup.PlacementTargetProperty, bindingPlacementTarget);

            var bindingHorizontalOffset = new Binding
            {
                Source = this, Path = new PropertyPath(nameof(HorizontalOffset)), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(Popup, System.Windows.Controls.Primitives.Popup.HorizontalOffsetProperty, bindingHorizontalOffset);

            var bindingVerticalOffset = new Binding
            {
                Source = this, Path = new PropertyPath(nameof(VerticalOffset)), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(Popup, System.Windows.Controls.Primitives.Popup.VerticalOffsetProperty, bindingVerticalOffset);

            var bindingPlacement = new Binding
            {
                Source = this, Path = new PropertyPath(nameof(Placement)), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(Popup, System.Windows.Controls.Primitives.Popup.PlacementProperty, bindingPlacement);

            var bindingAllowsTransparency = new Binding
            {
                Source = this, Path = new PropertyPath(nameof(AllowsTransparency)), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(Popup, System.Windows.Controls.Primitives.Popup.AllowsTransparencyProperty, bindingAllowsTransparency);

            //wenn man das Popup.Child direkt im Aufrufer befüllt
            if (PlacementTarget == null)
            {
                PlacementTarget = Parent as FrameworkElement;
            }

            // WPF allows an element only one logical parent, so the control is detached before it
            // becomes the popup's child.
            RemoveFromParent();
            Popup.Child = this;
        }

        /// <summary>
        /// Berechnen des Connector-Punkts und der Offsets der Bubble.
        /// </summary>
        public void ComputeConnectorPoint()
        {
            // In core mode the connector is measured from the far edge: y = ActualHeight -
            // adjustment - connectorSize. For example, height 120 with ConnectorOffset 0 gives
            // connectorSize 70; in a non-Fluent style with VerticalOffset + Margin.Top = -15 the
            // adjustment is 15, so y = 35, and Fluent adds 20 more, giving y = 15.
            if (IsPositionControlledByCore)
            {
                double connectorSize = CenterConnector();

                double addFluentPopupHeight = 0;
                if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                {
                    addFluentPopupHeight = 20;
                }

                // When the popup would start above the target's top margin, the overshoot is added
                // to the adjustment, which moves the connector by that amount.
                if (PlacementTarget != null && VerticalOffset + PlacementTarget.Margin.Top < 0)
                {
                    addFluentPopupHeight -= VerticalOffset + PlacementTarget.Margin.Top;
                }

                if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    var height = ActualHeight - addFluentPopupHeight;
                    var offset = -connectorSize + height;
                    ConnectorPoint = new Point(0, offset);
                }
                else
                {
                    var width = ActualWidth - addFluentPopupHeight;
                    var offset = -connectorSize + width;
                    ConnectorPoint = new Point(offset, 0);
                }
            }
            else if (PlacementTarget != null)
            {
                // Outside core mode the connector sits at ConnectorOffset + height/2. The popup
                // offset subtracts the same ConnectorOffset and centres the bubble on the target.
                // Example: target 40 high, bubble 100 high, ConnectorOffset 10 gives
                // VerticalOffset -10 + (40-100)/2 = -40 and connector y 60, so the arrow lands at
                // -40+60 = 20, the target centre.
                if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    var height = ActualHeight;
                    // Fluent positions the connector from the target height instead of the bubble
                    // height and moves the popup up by half the target height.
                    if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                    {
                        ConnectorPoint = new Point(0, ConnectorOffset + PlacementTarget.ActualHeight / 2);
                        VerticalOffset = PopupOffset - PlacementTarget.ActualHeight / 2;
                    }
                    else
                    {
                        ConnectorPoint = new Point(0, ConnectorOffset + height / 2);
                        VerticalOffset = -ConnectorOffset + PopupOffset + (PlacementTarget.ActualHeight - height) / 2;
                    }
                }
                else if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Down)
                {
                    var width = ActualWidth;
                    // A fixed 50-unit inset is used here. With width 200 and Left alignment,
                    // HorizontalOffset is -150 and the spike is at 150, so the arrow sits at the
                    // popup's unshifted left edge; with Right alignment, HorizontalOffset is 150
                    // and the spike is 50 from the bubble's left.
                    if (HorizontalAlignmentRelativeToPlacementTarget == HorizontalAlignment.Left || HorizontalAlignmentRelativeToPlacementTarget == HorizontalAlignment.Right)
                    {
                        var spikeXOffset = 0.0;
                        if (HorizontalAlignmentRelativeToPlacementTarget == HorizontalAlignment.Left)
                        {
                            HorizontalOffset = 50 - width;
                            spikeXOffset = width - 50;
                        }
                        else
                        {
                            HorizontalOffset = -50 + width;
                            spikeXOffset = 50;
                        }

                        ConnectorPoint = new Point(spikeXOffset, 0);
                    }
                    else
                    {
                        // Centre case, same pattern as the vertical one: target 80 wide, bubble
                        // 200 wide, ConnectorOffset 0 gives HorizontalOffset -60 and connector x
                        // 100, so the arrow sits at 40, the target centre.
                        ConnectorPoint = new Point(ConnectorOffset + width / 2, 0);
                        HorizontalOffset = -ConnectorOffset + PopupOffset + (PlacementTarget.ActualWidth - width) / 2;
                    }
                }
            }
        }

        /// <summary>
        /// Returns ConnectorOffset when it is nonzero; otherwise half the bubble size along the
        /// connector edge plus 10. For example, a 120-high bubble with a Left connector gives 70.
        /// </summary>
        private double CenterConnector()
        {
            var connectorSize = ConnectorOffset;
            if (connectorSize == 0)
            {
                if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    connectorSize = ActualHeight / 2 + 10;
                }
                else
                {
                    connectorSize = ActualWidth / 2 + 10;
                }
            }
            return connectorSize;
        }

        /// <summary>
        /// Reset der Popup Position, indem kurzzeitig die Offsets verändert werden.
        /// </summary>
        private void ResetPopupPosition()
        {
            // Invoke runs synchronously at Loaded priority. Raising and then lowering the offset
            // leaves its value unchanged but passes two changes through the binding, which makes
            // the popup reposition itself.
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                HorizontalOffset++;
                HorizontalOffset--;
            }, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Führt ein Schließen und anschließendes Öffnen aus, um die Bubble neu zu positionieren.
        /// </summary>
        public void ResetPopupVisibility()
        {
            if (Application.Current == null)
            {
                return;
            }

            // Queued on the control's dispatcher, so both assignments run together in one later
            // operation, each going through OnIsOpenChanged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IsOpen = false;
                IsOpen = true;
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Gibt die aktuelle Positon der Popup als Rectangle zurück.
        /// </summary>
        /// <returns>Rectangle</returns>
        public Rect GetPosition()
        {
            // Returns an empty rectangle unless the bubble is open and has a size. The location is
            // the screen position of the presentation source's root visual, converted from device
            // pixels to device-independent units, and the size is this control's own ActualWidth
            // and ActualHeight.
            var popupRect = new Rect(new Point(0, 0), new Size(0, 0));

            if (IsOpen && ActualHeight > 0 && ActualWidth > 0)
            {
                var presentationSource = PresentationSource.FromVisual(this);

                if (presentationSource != null)
                {
                    var position = presentationSource.RootVisual?.PointToScreen(new Point(0, 0));

                    if (position != null)
                    {
                        var location = presentationSource.CompositionTarget?.TransformFromDevice.Transform(position.Value);

                        if (location != null)
                        {
                            popupRect = new Rect(location.Value, new Size(ActualWidth, ActualHeight));
                        }
                    }
                }
            }

            return popupRect;
        }

        /// <summary>
        /// Überprüft ob 2 Popups ineinander liegen.
        /// </summary>
        /// <param name="otherPopup">other Popup</param>
        /// <returns>Liegen die Popups beide jeweils an den Seiten und es gibt keine Überschneidung, gibt false zurück</returns>
        public bool IntersectsWith(SiCAttachedBubblePopup otherPopup)
        {
            // An empty rectangle from either popup means the result is false, so closed or
            // unmeasured bubbles never count as overlapping.
            var overlap = false;
            var position = GetPosition();

            if (position.Width > 0 && position.Height > 0)
            {
                var otherPosition = otherPopup.GetPosition();

                if (otherPosition.Width > 0 && otherPosition.Height > 0)
                {
                    overlap = position.IntersectsWith(otherPosition);
                }
            }

            return overlap;
        }

        /// <summary>
        /// Regestriert alle Ereignisse.
        /// </summary>
        public void RegisterEvents()
        {
            // Called from OnApplyTemplate and OnReloaded. The main-window handlers are attached
            // only if a main window exists at this moment; otherwise they are not attached until
            // the next registration.
            if (_areEventsRegistered)
            {
                return;
            }

            _areEventsRegistered = true;
            Unloaded += OnUnloaded;

            LayoutUpdated += OnLayoutUpdated;

            // CanExecute is always true, so the commands are never disabled while these bindings
            // are present.
            _closedCommandBinding = new CommandBinding(ClosedCommand, OnClosed, (o, e) => e.CanExecute = true);
            _openedCommandBinding = new CommandBinding(OpenedCommand, OnOpened, (o, e) => e.CanExecute = true);
            CommandBindings.Add(_closedCommandBinding);
            CommandBindings.Add(_openedCommandBinding);

            SizeChanged += OnSizeChanged;

            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.Deactivated += MainWindow_OnDeactivated;
                Application.Current.MainWindow.Activated += MainWindow_OnActivated;
            }
        }

        /// <summary>
        /// Wird wenn das ControlTemplate aufgerufen wird.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Registration happens here rather than in the constructor, so handlers exist once a
            // template has been applied; the guard in RegisterEvents absorbs repeated template
            // applications.
            base.OnApplyTemplate();

            RegisterEvents();
        }

        /// <summary>
        /// Wird gerufen, wenn ein Layout-Update eintritt.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated is raised for any layout pass on the dispatcher, not only this
            // control's, so this pair of calls runs often. The connector is computed before the
            // relative positions are queued.
            ComputeConnectorPoint();

            ResetRelativePopupPosition();
        }

        /// <summary>
        /// Wird wenn die Bubble entladen wird.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">args</param>
        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            // Reverses RegisterEvents and arms a one-shot Loaded handler, so a control that is
            // unloaded and loaded again ends up with exactly one set of handlers. Popup-level
            // subscriptions made in OnIsOpenChanged and OnPlacementTargetChanged are not touched
            // here.
            Unloaded -= OnUnloaded;
            Loaded += OnReloaded;
            _areEventsRegistered = false;

            CommandBindings.Remove(_closedCommandBinding);
            CommandBindings.Remove(_openedCommandBinding);

            SizeChanged -= OnSizeChanged;

            LayoutUpdated -= OnLayoutUpdated;

            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.Deactivated -= MainWindow_OnDeactivated;
                Application.Current.MainWindow.Activated -= MainWindow_OnActivated;
            }
        }

        private void OnReloaded(object sender, RoutedEventArgs args)
        {
            // Removes itself first so it runs only once per unload.
            Loaded -= OnReloaded;
            RegisterEvents();
        }

        /// <summary>
        /// Null until Init runs; OnIsOpenChanged uses that null as its sign that the popup has not
        /// been built.
        /// </summary>
        public SiCPopupNonTopmost Popup { get; private set; }

        /// <summary>
        /// Wird gerufen, wenn das Popup geöffnet wird.
        /// </summary>
        public event EventHandler Opened;

        /// <summary>
        /// Recomputes before raising Opened so subscribers see the current ConnectorPoint; the
        /// routed sender and args are passed through unchanged.
        /// </summary>
        protected void OnOpened(object sender, ExecutedRoutedEventArgs e)
        {
            ComputeConnectorPoint();
            Opened?.Invoke(sender, e);
        }

        /// <summary>
        /// Berechnen der relativen Popup Position.
        /// </summary>
        private void CalculateRelativePositions()
        {
            if (PlacementTarget == null)
            {
                return;
            }

            // Adding the window position back to targetWindowPos gives the target's own screen X,
            // so the check compares the target's left edge with this bubble's left edge. If the
            // target starts further right, the bubble lies to its left and the connector must
            // point Right. Each flip negates HorizontalOffset, for example 12 becomes -12.
            if (IsPositionControlledByCore == false)
            {
                var targetScreenPos = PlacementTarget.PointToScreen(new Point(0, 0));
                var windowScreenPos = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                var dropDownScreenPos = PointToScreen(new Point(0, 0));
                var targetWindowPos = new Point(targetScreenPos.X - windowScreenPos.X, targetScreenPos.Y - windowScreenPos.Y);

                //  Corrections, if Popup-Placement isn't optimal
                if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    if (windowScreenPos.X + targetWindowPos.X > dropDownScreenPos.X)
                    {
                        if (ConnectorDirection == SiEConnectorDirection.Left)
                        {
                            // Changing ConnectorDirection fires OnConnectorDirectionChanged, which
                            // swaps Placement and recomputes the connector point before the offset
                            // is negated.
                            ConnectorDirection = SiEConnectorDirection.Right;
                            HorizontalOffset *= -1;
                        }
                    }
                    else if (ConnectorDirection == SiEConnectorDirection.Right)
                    {
                        ConnectorDirection = SiEConnectorDirection.Left;
                        HorizontalOffset *= -1;
                    }
                }
            }
            else
            {
                // Computed before the direction may flip below; within this branch both directions
                // use the height, so the value stays valid.
                var centerregulator = CenterConnector();

                //  Setting element X position
                var elementOffsetX = (PlacementTarget.ActualWidth + PlacementTarget.Margin.Left + PlacementTarget.Margin.Right) * RelativeHorizontalOffset
                                     - PlacementTarget.Margin.Left;
                //  Setting element Y position
                var elementOffsetY = (PlacementTarget.ActualHeight + PlacementTarget.Margin.Bottom + PlacementTarget.Margin.Top) * RelativeVerticalOffset -
                                     ActualHeight - PlacementTarget.Margin.Top;
                //  Moving element, if it would not fit the Window
                if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    // Room from the computed X to the target's right margin. With the example
                    // above, 400 + 10 - 200 = 210; a bubble 250 wide with SecondaryOffset 0 does
                    // not fit, so the connector becomes Right. Changing the direction triggers
                    // OnConnectorDirectionChanged, which in core mode keeps RelativePoint and
                    // recomputes the connector.
                    var remainingOffset = PlacementTarget.ActualWidth + PlacementTarget.Margin.Right - elementOffsetX;
                    ConnectorDirection = remainingOffset < ActualWidth - SecondaryOffset ? SiEConnectorDirection.Right : SiEConnectorDirection.Left;

                    if (SecondaryOffset != 0)
                    {
                        // Runs after the direction has been reassigned, so AddSecondaryOffset sees
                        // the new direction.
                        elementOffsetX += AddSecondaryOffset(elementOffsetX, remainingOffset);
                    }

                    // Shifts the bubble down by the connector size from CenterConnector, to match
                    // the far-edge connector point used in core mode.
                    elementOffsetY += centerregulator;
                }

                // Up and Down connectors in core mode skip the flip logic and take the ratio
                // offsets directly.
                HorizontalOffset = elementOffsetX;
                VerticalOffset = elementOffsetY;
            }
        }

        /// <summary>
        /// Hilfsfunktion, wobei der zusätzliche versetzten verrechnet wird.
        /// </summary>
        /// <param name="calculatedOffset">der von CalculateRelativePositions ausgerechnete Offset</param>
        /// <param name="remainingOffset">der horizontale verbliebende Offset innherhalb des Fensters</param>
        /// <returns>gibt den verbliebenden secondary Offset zurück</returns>
        private double AddSecondaryOffset(double calculatedOffset, double remainingOffset)
        {
            // Left adds the smaller of SecondaryOffset and the room left beside the bubble; with
            // room 400, width 250 and SecondaryOffset 100, 150 exceeds 100, so +100. Right
            // subtracts SecondaryOffset when room + SecondaryOffset < width, otherwise width -
            // room; with room 210, width 250 and SecondaryOffset 30, 240 < 250 gives -30, while
            // SecondaryOffset 60 gives -(250-210) = -40.
            var horizontalOffset = 0.0;
            if (ConnectorDirection == SiEConnectorDirection.Left)
            {
                horizontalOffset += remainingOffset - ActualWidth > SecondaryOffset ? SecondaryOffset : remainingOffset - ActualWidth;
            }
            else if (ConnectorDirection == SiEConnectorDirection.Right)
            {
                horizontalOffset -= remainingOffset + SecondaryOffset < ActualWidth ? SecondaryOffset : ActualWidth - remainingOffset;
            }

            return horizontalOffset;
        }

        /// <summary>
        /// Wird gerufen, wenn das Popup geschlossen wird.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Exposes the per-instance command objects that the bindings in RegisterEvents listen to.
        /// </summary>
        public RoutedUICommand ClosedCommand => _closedCommand;
        public RoutedUICommand OpenedCommand => _openedCommand;

        protected void OnClosed(object sender, ExecutedRoutedEventArgs e)
        {
            Closed?.Invoke(sender, e);
        }

        /// <summary>
        /// Berechnet die relative Position des Popups neu.
        /// </summary>
        private void ResetRelativePopupPosition()
        {
            // Skipped while the bubble is not visible, so hidden bubbles keep their last offsets
            // until they are shown again.
            if (Application.Current == null || Application.Current.Dispatcher == null || !IsVisible)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() => { CalculateRelativePositions(); }, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Aktualisiert die Sichtbarkeit der Popup.
        /// </summary>
        private void UpdatePopupVisibilty()
        {
            // A target that is invisible or has zero width or height closes the bubble but leaves
            // IsActive alone, so a later size change can reopen it. Automatic reopening happens
            // only outside core mode.
            if (PlacementTarget == null)
            {
                return;
            }

            if (PlacementTarget.IsVisible && PlacementTarget.ActualHeight > 0 && PlacementTarget.ActualWidth > 0)
            {
                if (IsActive && !IsOpen && IsPositionControlledByCore == false)
                {
                    IsOpen = true;
                }

                ComputeConnectorPoint();

                ResetPopupPosition();
            }
            else
            {
                IsOpen = false;
            }

            // IsOpen may have just been set in either branch above, so this reads the updated
            // value.
            if (IsOpen)
            {
                ResetRelativePopupPosition();
            }
        }

        /// <summary>
        /// Wird gerufen, wenn das Layout des PlacementTargets aktualisiert wird.
        /// </summary>
        private void PlacementTarget_OnLayoutUpdated(object sender, EventArgs e)
        {
            // Because LayoutUpdated fires for every layout pass, this nudge runs frequently and is
            // limited to visible bubbles.
            if (IsVisible)
            {
                ResetPopupPosition();
            }
        }

        /// <summary>
        /// Wird gerufen, wenn die Größe des PlacementTargets geändert wird.
        /// </summary>
        private void PlacementTarget_OnSizeChanged(object sender, EventArgs e)
        {
            // Size changes are where the target can collapse to zero or regain its size, which
            // decides whether the bubble is closed or reopened.
            UpdatePopupVisibilty();
        }

        /// <summary>
        /// Wird gerufen, wenn der Wert der Eigenschaft PlacementTarget.IsVisibleProperty geändert wird.
        /// </summary>
        public void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Inactive bubbles ignore the target's visibility. For active ones, becoming visible
            // queues a close-and-reopen, and becoming hidden closes the bubble while IsActive
            // stays true.
            if (IsActive)
            {
                if (e.NewValue is bool isVisible && isVisible)
                {
                    ResetPopupVisibility();
                }
                else
                {
                    IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Wird gerufen, wenn die Bubble ihre Größe ändert.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Recomputes only while visible. The Fluent style also needs the relative offsets and
            // a popup nudge, because there the connector depends on sizes that change here.
            if (IsVisible)
            {
                ComputeConnectorPoint();
                if (SiCThemeSettings.CurrentControlStyle == EControlStyle.Fluent)
                {
                    ResetRelativePopupPosition();
                    ResetPopupPosition();
                }
            }
        }

        /// <summary>
        /// Wird gerufen, wenn die Position des MainWindows verändert wird.
        /// </summary>
        private void MainWindow_OnLocationChanged(object sender, EventArgs e)
        {
            // Subscribed by OnIsOpenChanged to both the main window's LocationChanged and
            // SizeChanged events, so moving or resizing the window re-anchors an open bubble to
            // its target.
            if (IsVisible)
            {
                ResetRelativePopupPosition();
                ResetPopupPosition();
            }
        }

        /// <summary>
        /// Wird gerufen, wenn sich das Mainwindow deactevated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnDeactivated(object sender, EventArgs e)
        {
            // Hiding uses Visibility, not IsOpen, so the popup stays open and only its content
            // disappears while the main window is inactive.
            if (!StayVisible)
            {
                HidePopup();
            }
        }

        /// <summary>
        /// Wird gerufen, wenn sich das MainWindow activiert.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_OnActivated(object sender, EventArgs e)
        {
            // The restore is done only if HidePopup did the hiding, so activation never shows a
            // bubble that was hidden for another reason.
            if (!StayVisible)
            {
                ReshowPopup();
            }
        }

        /// <summary>
        /// Setzt die Sichtbarkeit des Popups auf Hidden und merkt sich die alte, sofern es aktuell sichtbar ist.
        /// </summary>
        private void HidePopup()
        {
            // Acts only on a Visible bubble, so a second deactivation without an activation in
            // between does not overwrite the stored value.
            if (Visibility == Visibility.Visible)
            {
                _storedVisibility = Visibility;
                _isHiddenByMainWindow = true;
                // SetCurrentValue changes the effective value without replacing a local value or
                // binding, so a binding on Visibility keeps working afterwards.
                SetCurrentValue(VisibilityProperty, Visibility.Hidden);
            }
        }

        /// <summary>
        /// Setzt die Visibility wieder, welche in HidePopup gesetzt wurde.
        /// </summary>
        private void ReshowPopup()
        {
            if (_isHiddenByMainWindow)
            {
                // The flag is cleared before restoring, so repeated activations restore only once.
                _isHiddenByMainWindow = false;
                SetCurrentValue(VisibilityProperty, _storedVisibility);
            }
        }
    }
}

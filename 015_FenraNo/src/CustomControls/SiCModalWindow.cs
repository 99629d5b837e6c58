using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Implements a dialog Window
    /// </summary>
    public class SiCModalWindow : SiCWindow
    {
        #region Property CloseWindow

        /// <summary>
        /// Holds the close window command.
        /// This is a static/shared object per type.
        /// </summary>
        public static RoutedCommand CloseWindow { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the unique id of the blur effect.
        /// </summary>
        private static string BlurId;

        /// <summary>
        /// Holds the lock dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLockLayerAllowedProperty =
            DependencyProperty.Register(
                "IsLockLayerAllowed",
                typeof(bool),
                typeof(SiCModalWindow),
                new FrameworkPropertyMetadata(true)
            );

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob der LockLayer erlaubt ist.
        /// Der Default ist true
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob der LockLayer erlaubt ist. Der Default ist true")]
        public bool IsLockLayerAllowed
        {
            get { return (bool)GetValue(IsLockLayerAllowedProperty); }
            set { SetValue(IsLockLayerAllowedProperty, value); }
        }

        /// <summary>
        /// Holds the HasCloseButton dependency property.
        /// </summary>
        public static readonly DependencyProperty HasCloseButtonProperty =
            DependencyProperty.Register("HasCloseButton",
                typeof(bool),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob in der Bubble der Close-Button angezeigt 
        /// werden soll.
        /// Der Default ist true
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob in der Bubble der Close-Button angezeigt werden soll. Der Default ist true")]
        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        /// <summary>
        /// Holds the HasHeader dependency property.
        /// </summary>
        public static readonly DependencyProperty HasHeaderProperty =
            DependencyProperty.Register("HasHeader",
                typeof(bool),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob das Fenster bzw. die Bubble  einen Header
        /// hat.
        /// Der Default ist true
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob das Fenster bzw. die Bubble einen Header hat. Der Default ist true")]
        public bool HasHeader
        {
            get { return (bool)GetValue(HasHeaderProperty); }
            set { SetValue(HasHeaderProperty, value); }
        }

        /// <summary>
        /// Holds the ShowOnlyContent dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOnlyContentProperty =
            DependencyProperty.Register("ShowOnlyContent",
                typeof(bool),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt zurück oder setzt einen Wert, der festlegt, ob die Bubble angezeigt werden soll.
        /// Der Default ist false
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der festlegt, ob die Bubble angezeigt werden soll. Der Default ist true")]
        public bool ShowOnlyContent
        {
            get { return (bool)GetValue(ShowOnlyContentProperty); }
            set { SetValue(ShowOnlyContentProperty, value); }
        }

        public bool IsAutoHidingEnabled { get; set; }

        /// <summary>
        /// Holds the DimOpacity dependency property.
        /// </summary>
        public static readonly DependencyProperty DimOpacityProperty =
            DependencyProperty.Register("DimOpacity",
                typeof(double),
                typeof(SiCModalWindow),
                new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Gibt zurück oder setzt die Opacity zum Dimmen Hintergrundes.
        /// Der Default ist 0
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die Opacity zum Dimmen Hintergrundes. Der Default ist 0")]
        public double DimOpacity
        {
            get { return (double)GetValue(DimOpacityProperty); }
            set { SetValue(DimOpacityProperty, value); }
        }

        /// <summary>
        /// Holds the ContentWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentWidthProperty =
               DependencyProperty.Register("ContentWidth",
                                       typeof(double),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt die Breite des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die Breite des Contents, der angezeigt werden soll.")]
        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        /// <summary>
        /// Holds the ContentHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentHeightProperty =
               DependencyProperty.Register("ContentHeight",
                                       typeof(double),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt die Höhe des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die Höhe des Contents, der angezeigt werden soll.")]
        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        /// <summary>
        /// Holds the ContentMinWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMinWidthProperty =
               DependencyProperty.Register("ContentMinWidth",
                                       typeof(double),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt die minimale Breite des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die minimale Breite des Contents, der angezeigt werden soll.")]
        public double ContentMinWidth
        {
            get { return (double)GetValue(ContentMinWidthProperty); }
            set { SetValue(ContentMinWidthProperty, value); }
        }

        /// <summary>
        /// Holds the ContentMinHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMinHeightProperty =
               DependencyProperty.Register("ContentMinHeight",
                                       typeof(double),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt die minimale Höhe des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die minimale Höhe des Contents, der angezeigt werden soll.")]
        public double ContentMinHeight
        {
            get { return (double)GetValue(ContentMinHeightProperty); }
            set { SetValue(ContentMinHeightProperty, value); }
        }

        /// <summary>
        /// Holds the ContentMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty =
               DependencyProperty.Register("ContentMargin",
                                       typeof(Thickness),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(new Thickness(10), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt die Margin des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt die Margin des Contents, der angezeigt werden soll.")]
        public Thickness ContentMargin
        {
            get { return (Thickness)GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        /// <summary>
        /// Holds the ContentPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentPaddingProperty =
               DependencyProperty.Register("ContentPadding",
                                       typeof(Thickness),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(new Thickness(20), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gibt zurück oder setzt das Padding des Contents, der angezeigt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt das Padding des Contents, der angezeigt werden soll.")]
        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        /// <summary>
        /// Holds the HeaderBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
               DependencyProperty.Register("HeaderBackground",
                                       typeof(Brush),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Gibt zurück oder setzt den Background des Headers.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt den Background des Headers.")]
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Holds the HeaderImage dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderImageProperty =
               DependencyProperty.Register("HeaderImage",
                                       typeof(ImageSource),
                                       typeof(SiCModalWindow));

        /// <summary>
        /// Gibt zurück oder setzt eine ImageSource, die im SiCHeader dargestellt werden soll.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Gibt zurück oder setzt eine ImageSource, die im SiCHeader dargestellt werden soll.")]
        public ImageSource HeaderImage
        {
            get { return (ImageSource)GetValue(HeaderImageProperty); }
            set { SetValue(HeaderImageProperty, value); }
        }


        /// <summary>
        /// Holds the StylePattern dependency property.
        /// </summary>
        public static readonly DependencyProperty StylePatternProperty =
               DependencyProperty.Register("StylePattern",
                                       typeof(SiEStylePatternModalWindow),
                                       typeof(SiCModalWindow),
                               new FrameworkPropertyMetadata(SiEStylePatternModalWindow.Default));

        /// <summary>
        /// Sets the visual Pattern for this SiCModalWindow.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Sets the visual Pattern for this SiCModalWindow.")]
        public SiEStylePatternModalWindow StylePattern
        {
            get { return (SiEStylePatternModalWindow)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        /// <summary>
        /// Holds the HorizontalWindowPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalWindowPositionProperty =
            DependencyProperty.Register("HorizontalWindowPosition",
                typeof(HorizontalAlignment),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(HorizontalAlignment.Center));

        /// <summary>
        /// Horizontale Position des Fensters auf dem Owner
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Horizontale Position des Fensters auf dem Owner")]
        public HorizontalAlignment HorizontalWindowPosition
        {
            get { return (HorizontalAlignment)GetValue(HorizontalWindowPositionProperty); }
            set { SetValue(HorizontalWindowPositionProperty, value); }
        }

        /// <summary>
        /// Holds the VerticalWindowPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalWindowPositionProperty =
            DependencyProperty.Register("VerticalWindowPosition",
                typeof(VerticalAlignment),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// Vertikale Position des Fensters auf dem Owner
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Vertikale Position des Fensters auf dem Owner")]
        public VerticalAlignment VerticalWindowPosition
        {
            get { return (VerticalAlignment)GetValue(VerticalWindowPositionProperty); }
            set { SetValue(VerticalWindowPositionProperty, value); }
        }

        /// <summary>
        /// Holds the ShowOwnerOverlay dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOwnerOverlayProperty =
            DependencyProperty.Register("ShowOwnerOverlay",
                typeof(bool),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Owner blurren und damit blockieren
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Owner blurren und damit blockieren")]
        public bool ShowOwnerOverlay
        {
            get { return (bool)GetValue(ShowOwnerOverlayProperty); }
            set { SetValue(ShowOwnerOverlayProperty, value); }
        }

        /// <summary>
        /// Holds the HasAdditionalInfo dependency property.
        /// </summary>
        public static readonly DependencyProperty HasAdditionalInfoProperty =
            DependencyProperty.Register("HasAdditionalInfo",
                typeof(bool),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Steuert ob das Fenster, Additional Infos hat.
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Steuert ob das Fenster, Additional Infos hat.")]
        public bool HasAdditionalInfo
        {
            get { return (bool)GetValue(HasAdditionalInfoProperty); }
            set { SetValue(HasAdditionalInfoProperty, value); }
        }

        /// <summary>
        /// Holds the AdditionalInfoGridVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty AdditionalInfoGridVisibilityProperty =
            DependencyProperty.Register("AdditionalInfoGridVisibility",
                typeof(Visibility),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Steuert die Sichtbarkeit der AdditionalInfo Grid
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Steuert die Sichtbarkeit der AdditionalInfo Grid")]
        public Visibility AdditionalInfoGridVisibility
        {
            get { return (Visibility)GetValue(AdditionalInfoGridVisibilityProperty); }
            set { SetValue(AdditionalInfoGridVisibilityProperty, value); }
        }

        /// <summary>
        /// Holds the AdditionalInformationList dependency property.
        /// </summary>
        public static readonly DependencyProperty AdditionalInformationListProperty =
            DependencyProperty.Register("AdditionalInformationList",
                typeof(List<string>),
                typeof(SiCModalWindow),
            new FrameworkPropertyMetadata(new List<string>()));

        /// <summary>
        /// Liste mit Extra Infos 
        /// </summary>
        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Evvovik"), System.ComponentModel.Description("Liste mit Extra Infos ")]
        public List<string> AdditionalInformationList
        {
            get { return (List<string>)GetValue(AdditionalInformationListProperty); }
            set { SetValue(AdditionalInformationListProperty, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="SiCModalWindow"/> class.
        /// </summary>
        static SiCModalWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCModalWindow),
                new FrameworkPropertyMetadata(typeof(SiCModalWindow)));

            SiCWindow.AllowClosingWithAltF4Property.OverrideMetadata(typeof(SiCModalWindow),
                new FrameworkPropertyMetadata(false));

            CloseWindow = new RoutedCommand("CloseWindow", typeof(SiCModalWindow));

            CommandManager.RegisterClassCommandBinding(
                typeof(SiCModalWindow),
                new CommandBinding(CloseWindow,
                                    new ExecutedRoutedEventHandler(OnCloseWindowCommand),
                                    new CanExecuteRoutedEventHandler(OnCanCloseWindowCommand)
                                  )
            );
        }

        private static void OnCloseWindowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var control = sender as SiCModalWindow;
            if (control != null)
                control.Close();
        }

        private static void OnCanCloseWindowCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var canExecute = false;
            var control = sender as SiCModalWindow;

            if (control != null)
            {
                canExecute = control.IsLoaded;
            }

            e.CanExecute = canExecute;
        }

        private void RefreshBounds()
        {
            Rect bounds = SiCWindowExtensions.GetBounds(this.Owner);
            Width = bounds.Width;
            Height = bounds.Height;
            Left = bounds.Left;
            Top = bounds.Top >= 0 ? bounds.Top : 0;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SiCModalWindow" /> class.
        /// </summary>
        public SiCModalWindow() : this(null) { }

        public SiCModalWindow(bool isSidePanelsHidden) : this(null, isSidePanelsHidden) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SiCModalWindow" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public SiCModalWindow(Window owner, bool isSidePanelsHidden = true)
        {
            this.SetCurrentValue(AdditionalInformationListProperty, new List<string>());

            if (isSidePanelsHidden)
            {
                this.IsVisibleChanged += (s, e) =>
                {
                    if (this.IsVisible) SiCWindowService.HideAllChildWindows(this);
                    else SiCWindowService.UnhideAllChildWindows(this);
                };
            }


            if (owner == null)
                owner = Application.Current?.MainWindow;

            if (owner != null)
            {
                this.SetValue(IsLockLayerAllowedProperty, false);

                this.SetValue(SiCWindowService.SuppressesLockProperty, true);

                string blurId = owner.GetValue(SiEffects.Behavior.SiCEffectLayerManager.EffectLayerSourceIDProperty) as string;

                if (string.IsNullOrWhiteSpace(blurId))
                {
                    BlurId = Guid.NewGuid().ToString();
                    owner.SetValue(SiEffects.Behavior.SiCEffectLayerManager.EffectLayerSourceIDProperty, BlurId);
                }
                else
                    BlurId = blurId;

                this.SetValue(SiEffects.Behavior.SiCManagedEffectLayerPresenter.EffectSourcesProperty, BlurId);

                FrameworkElement child = null;
                if (owner.Content != null)
                {
                    child = System.Windows.Media.VisualTreeHelper.GetChild(owner, 0) as FrameworkElement;
                }

                if (child != null)
                {
                    child.ClipToBounds = true;
                }

                this.Owner = owner;
                Owner.LocationChanged += Owner_LocationChanged;
                Owner.SizeChanged += Owner_SizeChanged;
                DependencyPropertyDescriptor.FromProperty(Window.WindowStyleProperty, typeof(Window)).AddValueChanged(Owner, Owner_WindowStyleChanged);

                Owner.SetValue(SiEffects.Behavior.SiCEffectLayerManager.EffectLayerSourceIDProperty, BlurId);

                this.WindowStyle = WindowStyle.None;
                this.AllowsTransparency = true;
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.ResizeMode = ResizeMode.NoResize;
                this.WindowState = WindowState.Normal;
                this.ShowInTaskbar = false;

                this.Unloaded += SiCModalWindow_Unloaded;

                RefreshBounds();

                return;
            }

            throw new ArgumentNullException("owner");
        }

        private void SiCModalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SetValue(SiCWindowService.SuppressesLockProperty, false);
            if (Owner != null)
            {
                Owner.LocationChanged -= Owner_LocationChanged;
                Owner.SizeChanged -= Owner_SizeChanged;
                DependencyPropertyDescriptor.FromProperty(Window.WindowStyleProperty, typeof(Window)).RemoveValueChanged(Owner, Owner_WindowStyleChanged);
            }
        }

        private void Owner_WindowStyleChanged(object sender, EventArgs args)
        {
            RefreshBounds();
        }

        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is SiCModalWindow modalwindow)
            {
                modalwindow.Close();

                if (modalwindow.Owner != null)
                    modalwindow.Owner.BringIntoView();
            }

            RefreshBounds();
        }


        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            RefreshBounds();
        }

        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo
{
    [TemplatePart(Name = "PART_ResizableContainer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_SplitterColumn", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_GridSplitter", Type = typeof(GridSplitter))]
    [TemplatePart(Name = "PART_Footer", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ContentPanel", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_ContentBubble", Type = typeof(ContentPresenter))]
    public class SiCResizeBubble : ContentControl
    {
        #region Private Member

        private Grid _resizableContainer;
        private GridLength _cachedColumnWidth;
        private ColumnDefinition _splitterColumn;
        private GridSplitter _gridSplitter;
        private Grid _footerContent;
        private StackPanel _panelContent;
        private ContentPresenter _InnerContent;
        private bool _splitterMoved;
        private bool _isRealSizeGuarded;
        private Size _initialDefaultSize;
        private int _initialResizableContainerMargin;
        private bool _isFirstStart = true;

        #endregion

        #region property

        public bool IsDragged { get; private set; }

        #endregion

        #region Members

        /// <summary>
        /// Gibt Opacity für BackgroundLayer zurück oder legt fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Opacity für BackgroundLayer.")]
        public double OpacityBackgroundLayer
        {
            get { return (double)GetValue(OpacityBackgroundLayerProperty); }
            set { SetValue(OpacityBackgroundLayerProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OpacityBackgroundLayer.        
        public static readonly DependencyProperty OpacityBackgroundLayerProperty = DependencyProperty.Register("OpacityBackgroundLayer", typeof(double), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(1.0)); 

        /// <summary>
        /// Gibt den Header der Bubble zurueck oder legt fest
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Gibt zurück oder setzt den Header der Bubble.")]
        public Object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble Header
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header",
            typeof(Object), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt den Footer der Bubble zurueck oder legt fest
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Gibt zurück oder setzt den Footer der Bubble.")]
        public Object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble Footer
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer",
            typeof(Object), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Gibt ein Image, dass rechts von der Bubble angezeigt wird
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Gibt zurück oder setzt ein Bild rechts von dem Bubble.")]
        public ImageSource RightImage
        {
            get { return (ImageSource)GetValue(RightImageProperty); }
            set { SetValue(RightImageProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble RightImage
        /// </summary>
        public static readonly DependencyProperty RightImageProperty = DependencyProperty.Register("RightImage",
            typeof(ImageSource), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(null));

        [Category("Appearance")]
        [Browsable(false)]
        [Description("Gibt die linke Bubble zurück")]
        public FrameworkElement BubbleRealSizeGrid
        {
            get { return (FrameworkElement)GetValue(BubbleRealSizeGridProperty); }
            set { SetValue(BubbleRealSizeGridProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble BubbleRealSizeGrid
        /// </summary>
        public static readonly DependencyProperty BubbleRealSizeGridProperty = DependencyProperty.Register("BubbleRealSizeGrid",
            typeof(FrameworkElement), typeof(SiCResizeBubble));

        /// <summary>
        /// Minimale Bubble Breite
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Minimale Bubble Breite")]
        public double MinBubbleWidth
        {
            get { return (double)GetValue(MinBubbleWidthProperty); }
            set { SetValue(MinBubbleWidthProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer MinBubbleWidth
        /// </summary>
        public static readonly DependencyProperty MinBubbleWidthProperty = DependencyProperty.Register("MinBubbleWidth",
            typeof(double), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(Double.Parse("350")));
        
        /// <summary>
        /// Visibility fuer den Bubble-Header 
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Visibility fuer den Bubble-Header")]
        public Visibility HeaderVisibility
        {
            get { return (Visibility) GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble HeaderVisibility
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility",
            typeof(Visibility), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Die Breite der Bubble beim Öffnen der Bubble
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die Breite der Bubble beim Öffnen.")]
        public double StartWidth
        {
            get { return (double)GetValue(StartWidthProperty); }
            set { SetValue(StartWidthProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble Startwidth
        /// </summary>
        public static readonly DependencyProperty StartWidthProperty = DependencyProperty.Register("StartWidth",
            typeof(double), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(Double.Parse("0")));

        /// <summary>
        /// Gibt an, wie die Bubble sich beim Vergroessern verhaelt
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Legt das Verhalten der Bubble bei Größenänderungen fest.")]
        public ResizeModes ResizeMode
        {
            get { return (ResizeModes)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble ResizeMode
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register("ResizeMode",
            typeof(ResizeModes), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(ResizeModes.FixedAspect));

        /// <summary>
        /// Die Breite des Inhalts beim Öffnen der ResizeBubble
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Die Breite des Inhalts beim Öffnen der ResizeBubble")]
        public double StartContentWidth
        {
            get { return (double)GetValue(StartContentWidthProperty); }
            set { SetValue(StartContentWidthProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer Bubble StartContentWidth
        /// </summary>
        public static readonly DependencyProperty StartContentWidthProperty = DependencyProperty.Register("StartContentWidth",
            typeof(double), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(Double.Parse("0")));

        /// <summary>
        /// Gibt an, ob die Bubble im Snapping Mode bis zum Anwendungsrand gezogen ist.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob die Bubble im Snapping Mode bis zum Anwendungsrand gezogen ist.")]
        public bool IsWidthMaxedOutOnSnappingMode
        {
            get { return (bool)GetValue(IsWidthMaxedOutOnSnappingModeProperty); }
            set { SetValue(IsWidthMaxedOutOnSnappingModeProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer IsWidthMaxedOutOnSnappingMode
        /// </summary>
        public static readonly DependencyProperty IsWidthMaxedOutOnSnappingModeProperty = DependencyProperty.Register("IsWidthMaxedOutOnSnappingMode",
            typeof(bool), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt an, dass der Footer sichtbar ist
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob ein Footer in der LiveView sichtbar ist.")]
        public bool IsFooterVisible
        {
            get { return (bool)GetValue(IsFooterVisibleProperty); }
            set { SetValue(IsFooterVisibleProperty, value); }
        }

        /// <summary>
        /// Dependency Property fuer IsFooterVisible
        /// </summary>
        public static readonly DependencyProperty IsFooterVisibleProperty = DependencyProperty.Register("IsFooterVisible",
            typeof(bool), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gibt das Verhältnis von Breite und Höhe des ResizableContainers an
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Verhältnis von Breite und Höhe des ResizableContainers")]
        public double ResizableContainerWidthHeightRatio
        {
            get { return (double)GetValue(ResizableContainerWidthHeightRatioProperty); }
            set { SetValue(ResizableContainerWidthHeightRatioProperty, value); }
        }

        /// <summary>
        /// Dependency Property für ResizableContainerWidthHeightRatio
        /// </summary>
        public static readonly DependencyProperty ResizableContainerWidthHeightRatioProperty = DependencyProperty.Register("ResizableContainerWidthHeightRatio",
            typeof(double), typeof(SiCResizeBubble), new FrameworkPropertyMetadata(0.75d, OnResizableContainerWidthHeightRatioPropertyChanged));


        #endregion

        #region ctor

        /// <summary>
        /// Default-Konstruktor
        /// </summary>
        public SiCResizeBubble()
        {
            Loaded += SiCResizeBubble_Loaded;
            Unloaded += SiCResizeBubble_Unloaded;
        }

        static SiCResizeBubble()
        {
            //These 2 lines make the magic of getting the control to work with a
            //style that is in another file. We also just override the DefaultStyleKey
            //from the base class, since we're trying to achieve a code reuse.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCResizeBubble),
                new FrameworkPropertyMetadata(typeof(SiCResizeBubble)));
        }

        #endregion

        #region Methods

        private static void OnResizableContainerWidthHeightRatioPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Den MaximumSplitterMoveWidth neu setzen
            SiCResizeBubble splitterBubble = sender as SiCResizeBubble;
            if (splitterBubble != null)
            {
                splitterBubble.InvalidateMaxWidth();
            }
        }

        /// <summary>
        /// Methode zur Größenberechnung und Einstellung 
        /// </summary>
        private void InvalidateMaxWidth()
        {
            if (ResizeMode == ResizeModes.NoResize)
            {
                if (_resizableContainer != null)
                {
                    _resizableContainer.Height = this.ActualHeight;
                    _resizableContainer.MaxWidth = this.ActualHeight * ResizableContainerWidthHeightRatio;
                    _resizableContainer.Width = this.ActualHeight * ResizableContainerWidthHeightRatio;
                }
            }

            if (ResizeMode == ResizeModes.FixedAspect)
            {
                // Left Bubble = _resizableContainer
                // Right Bubble = Content
                if (_resizableContainer != null && _panelContent != null)
                {
                    Size rightBubbleDesiredSize = _resizableContainer.DesiredSize;
                    double actualBubbleHeight = this.ActualHeight;
                    if (_isRealSizeGuarded && !IsDragged && _initialResizableContainerMargin != 0)
                    {
                        actualBubbleHeight = actualBubbleHeight - (2 * _initialResizableContainerMargin);
                    }

                    // Der oberste gleitkommawert vor der aktuellen Bubble Width
                    // -> Ergibt die minimale Bubble-Breite zum vernünftigen vergrößern
                    var minRatio = 0.0;
                    
                    // wenn der Content "Innen" (bzw. links) kleiner als das resizableContainer-Grid ist...
                    if (_panelContent.ActualHeight <= actualBubbleHeight)
                    {
                        _InnerContent.MaxHeight = Double.PositiveInfinity;
                        if (rightBubbleDesiredSize.Height != 0 && rightBubbleDesiredSize.Width >= MinBubbleWidth)
                        {
                            minRatio = actualBubbleHeight / rightBubbleDesiredSize.Height;
                        }

                        var newMaxWidth = rightBubbleDesiredSize.Width * minRatio;

                        var newMaxWidthToApply = EvaluateNewMaxWidth(newMaxWidth);

                        // Alte Breite vom Grid-Splitter mit der neuen vergleichen, wenn besser, dann neue kalkulierte Breite setzen
                        if (newMaxWidthToApply != _splitterColumn.MaxWidth && newMaxWidthToApply > 0)
                        {
                            _splitterColumn.MaxWidth = newMaxWidthToApply;
                        }
                    }
                    else // Wenn der Content "Innen" (bzw. links) grösser als das resizableContainer-Grid ist...
                    {
                        // Ratio für die automatische Vergrößerung des resizableContainer-Grids berechnen
                        if (actualBubbleHeight > 0)
                        {
                            minRatio = actualBubbleHeight / _panelContent.ActualHeight;
                            var newMaxWidth = rightBubbleDesiredSize.Width * minRatio;
                            
                            var newMaxWidthToApply = EvaluateNewMaxWidth(newMaxWidth);

                            
                            // Bubble vergrößern
                            if (newMaxWidthToApply >= MinBubbleWidth || minRatio >= 1)
                            {
                                // MinHeight des PART_ContentBubble wieder aufheben
                                _InnerContent.MaxHeight = Double.PositiveInfinity;

                                // Alte Breite vom Grid-Splitter mit der neuen vergleichen, wenn besser, dann neue kalkulierte Breite setzen
                                if (newMaxWidthToApply != _splitterColumn.MaxWidth)
                                {
                                    _splitterColumn.MaxWidth = newMaxWidthToApply;
                                }
                            }

                                // Bubble hineinmorphen bzw. skalieren komplett-Vollbild
                            else if (newMaxWidthToApply < MinBubbleWidth && minRatio < 1)
                            {
                                _splitterColumn.MaxWidth = MinBubbleWidth;

                                // wenn der PART_ContentPanel größer wird, als der PART_Footer, dann muss die PART_ContentBubble eine MaxHeight bekommen
                                _InnerContent.MaxHeight = (this.ActualHeight - _footerContent.ActualHeight) - 49;
                            }
                        }
                    }
                }
            }
            else if (ResizeMode == ResizeModes.Snapping)
            {
                if (_isFirstStart)
                {
                    _splitterColumn.Width = new GridLength(StartWidth);
                    _isFirstStart = false;
                }

                IsWidthMaxedOutOnSnappingMode = _panelContent?.ActualWidth >= (this.ActualWidth - 5);
            }
        }

        private double EvaluateNewMaxWidth(double width)
        {
            var newMaxWidthToApply = Math.Floor(width);

                            // If we are still guarding the initial default size, use that every time
                            if (_isRealSizeGuarded && !IsDragged && newMaxWidthToApply > _initialDefaultSize.Width)
                            {
                                newMaxWidthToApply = _initialDefaultSize.Width;
                            }

            return newMaxWidthToApply;
        }

        /// <summary>
        /// Setzt die Real-Size der Bubble (Breite).
        /// </summary>
        public void SetRealSize(Size currentSize, bool guardUntilDragged = false, int initialTopBottomMargin = 0)
        {
            if (_splitterColumn != null)
            {
                _splitterColumn.SetCurrentValue(ColumnDefinition.WidthProperty, new GridLength(currentSize.Width));
                if (guardUntilDragged)
                {
                    _isRealSizeGuarded = true;
                    _initialDefaultSize = currentSize;
                    _initialResizableContainerMargin = initialTopBottomMargin;
                }
            }
        }

        /// <summary>
        /// Daten aus dem Template holen / Eigenschaften können nun behandelt werden
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _resizableContainer = GetTemplateChild("PART_ResizableContainer") as Grid;
            if (_resizableContainer != null)
            {
                SetCurrentValue(BubbleRealSizeGridProperty, _resizableContainer);
            }

            _gridSplitter = GetTemplateChild("PART_GridSplitter") as GridSplitter;
            if (_gridSplitter != null)
            {
                _gridSplitter.DragDelta += _gridSplitter_DragDelta;
                _gridSplitter.PreviewMouseLeftButtonDown += _gridSplitter_PreviewMouseLeftButtonDown;
                _gridSplitter.PreviewMouseLeftButtonUp += _gridSplitter_PreviewMouseLeftButtonUp;
            }

            _splitterColumn= GetTemplateChild("PART_SplitterColumn") as ColumnDefinition;
            _footerContent = GetTemplateChild("PART_Footer") as Grid;
            _panelContent = GetTemplateChild("PART_ContentPanel") as StackPanel;
            _InnerContent = GetTemplateChild("PART_ContentBubble") as ContentPresenter;
        }

        private void _gridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            InvalidateMaxWidth();
            _splitterMoved = true;
            IsDragged = true;
        }

        private void _gridSplitter_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _splitterMoved = false;
        }

        private void _gridSplitter_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ResizeMode == ResizeModes.Snapping)
            {
                if (_splitterMoved == false)
                {
                    if (_splitterColumn.Width.Equals(new GridLength(StartWidth)))
                    {
                        if (!_cachedColumnWidth.IsAuto)
                        {
                            if (_cachedColumnWidth.Value >= StartContentWidth)
                            {
                                _splitterColumn.Width = _cachedColumnWidth;
                            }
                            else if (StartContentWidth != 0)
                            {
                                _splitterColumn.Width = new GridLength(StartContentWidth);
                            }
                            else
                            {
                                _splitterColumn.Width = new GridLength(250);
                            }
                        }
                        else
                        {
                            if (StartContentWidth != 0)
                            {
                                _splitterColumn.Width = new GridLength(StartContentWidth);
                            }
                            else
                            {
                                _splitterColumn.Width = new GridLength(250);
                            }
                        }
                    }
                    else if (!_splitterColumn.Width.Equals(new GridLength(StartWidth)))
                    {
                        _cachedColumnWidth = _splitterColumn.Width;
                        _splitterColumn.Width = new GridLength(StartWidth);
                    }
                }
            }

            if (_splitterMoved)
            {
                OnSizeChangedByUser();
            }

            _splitterMoved = false;
        }

        private void ResizeBubble_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_resizableContainer != null)
            {
                InvalidateMaxWidth();
            }
        }

        private void Footers_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ResizeMode == ResizeModes.NoResize)
            {
                IsFooterVisible = e.NewSize.Height > 1;
                return;
            }

            if ((e.NewSize.Height > e.PreviousSize.Height) && (_resizableContainer != null) && this.ActualHeight.Equals(_resizableContainer.DesiredSize.Height))
            {
                double heightDifference = e.NewSize.Height - e.PreviousSize.Height;

                Size desiredSize = _resizableContainer.DesiredSize;

                // Der oberste gleitkommawert vor der aktuellen Bubble Width
                // -> Ergibt die minimale Bubble-Breite zum vernünftigen vergrößern
                double ratio = 0;
                double afterHeightDifference = desiredSize.Height - heightDifference;
                if (afterHeightDifference > 0 && desiredSize.Width >= MinBubbleWidth)
                {
                    ratio = afterHeightDifference / this.ActualHeight;
                }

                double neueMax = Math.Floor(desiredSize.Width * ratio);
                
                // Alte Breite vom Grid-Splitter mit der neuen vergleichen, wenn besser, dann neue
                // kalkulierte Breite setzen
                if (neueMax != _splitterColumn.MaxWidth && neueMax > 0)
                {
                    _splitterColumn.MaxWidth = neueMax;
                }
            }
        }

        private void SiCResizeBubble_Loaded(object sender, RoutedEventArgs e)
        {
            SizeChanged += ResizeBubble_SizeChanged;

            if (_footerContent != null)
            {
                _footerContent.SizeChanged += Footers_SizeChanged;
            }

            // Tritt beim Laden des Fensters auch auf, wenn bereits gefüllt
            InvalidateMaxWidth();

            if (_panelContent != null)
            {
                _panelContent.SizeChanged += ResizeBubble_SizeChanged;
            }
        }
        
        private void SiCResizeBubble_Unloaded(object sender, RoutedEventArgs e)
        {
            SizeChanged -= ResizeBubble_SizeChanged;
            if (_footerContent != null)
            {
                _footerContent.SizeChanged -= Footers_SizeChanged;
            }
            if (_panelContent != null)
            {
                _panelContent.SizeChanged -= ResizeBubble_SizeChanged;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Ruft den EventHandler für das Ereignis SizeChangedByUser vom Typ EventHandler auf, sobald sich in dem Element
        /// die Größe geändert hat.
        /// </summary>
        public event EventHandler SizeChangedByUser;

        protected virtual void OnSizeChangedByUser()
        {
            EventHandler handler = SizeChangedByUser;
            handler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Enums

        /// <summary>
        /// Verhalten der Bubble bei Größenänderungen
        /// </summary>
        public enum ResizeModes
        {
            FixedAspect = 0,
            Snapping = 1,
            NoResize = 2
        }

        #endregion
    }
}

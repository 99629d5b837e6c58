/*
 * Draws a rectangle in a single colour whose opacity fades along a gradient line. The colour comes
 * from Fill when it is a SolidColorBrush. FadeStops supply only the alpha and offset of each stop,
 * and StartPoint and EndPoint set the direction. A change to Fill, either point or the stop
 * collection rebuilds a frozen LinearGradientBrush cached in _shapeGradient, which OnRender paints
 * over the arranged bounds. The shape follows the Changed event of the current mutable FadeStops
 * collection, subscribing when the collection is set and on Loaded and unsubscribing on Unloaded,
 * with one flag guarding against double subscription.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Eine Shape, die ein LinearGradientBrush verwendet, um ein Rechteck zu zeichnen. Der unterschied zur Rectangle Shape ist, daß die Shape automatisch 
    /// den Brush anpasst, wenn die Größe insgesamt sich verändert.
    /// </summary>
    [ContentProperty("FadeStops")]
    public class SiCFadedRectangleShape : Shape
    {
        /// <summary>
        /// The default (0,0) to (1,1) runs corner to corner in the brush's relative coordinates;
        /// AffectsRender re-renders, and the callback rebuilds the cached brush first.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(SiCFadedRectangleShape), new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(StartPointPropertyChanged)));

        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(SiCFadedRectangleShape), new FrameworkPropertyMetadata(new Point(1, 1), FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(EndPointPropertyChanged)));

        /// <summary>
        /// There is no AffectsRender here, so the callback invalidates the visual itself; the
        /// constructor replaces the null default with an empty collection.
        /// </summary>
        public static readonly DependencyProperty FadeStopsProperty =
            DependencyProperty.Register("FadeStops", typeof(GradientStopCollection), typeof(SiCFadedRectangleShape), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FadeStopsPropertyChanged)));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt den Startpunkt des Gradienten analog zu LinearGradientBrush an")]
        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        /// <summary>
        /// Rebuilds the cached brush so the next render uses the new start point.
        /// </summary>
        private static void StartPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SiCFadedRectangleShape)?.RefreshBackgroundLinearGradient();
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt den Endpunkt des Gradienten analog zu LinearGradientBrush an")]
        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }

        /// <summary>
        /// Rebuilds the cached brush so the next render uses the new end point.
        /// </summary>
        private static void EndPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SiCFadedRectangleShape)?.RefreshBackgroundLinearGradient();
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Eine GradienStopCollection, von denen allerdings nur die Opacity des Color-Wertes verwendet wird. ")]
        public GradientStopCollection FadeStops
        {
            get { return (GradientStopCollection) GetValue(FadeStopsProperty); }
            set { SetValue(FadeStopsProperty, value); }
        }

        private static void FadeStopsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCFadedRectangleShape shape)
            {
                // Unsubscribing first clears the shared flag; without it the flag would still be
                // set and the new collection would never be hooked.
                if (args.OldValue is GradientStopCollection oldCollection)
                    shape.UnRegisterFadedCollectionChanged(oldCollection);
                // The brush is rebuilt and the visual invalidated only when the new value is a
                // collection.
                if (args.NewValue is GradientStopCollection newCollection)
                {
                    shape.RegisterFadedCollectionChanged(newCollection);
                    shape.RefreshBackgroundLinearGradient();
                    shape.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Uses the last arranged size; before the first arrange pass _bounds is the default empty
        /// Rect at (0,0).
        /// </summary>
        protected override Geometry DefiningGeometry => new RectangleGeometry(_bounds);

        /// <summary>
        /// Holds null when Fill is not a SolidColorBrush or there are no stops, and OnRender then
        /// falls back to Fill.
        /// </summary>
        private LinearGradientBrush _shapeGradient;
        private Rect _bounds;

        public SiCFadedRectangleShape()
        {
            // Setting the property here runs FadeStopsPropertyChanged, so the empty collection is
            // subscribed at once.
            FadeStops = new GradientStopCollection();

            // Loaded and Unloaded pair the subscription with the visual tree lifetime so the
            // collection's event does not keep handlers attached while unloaded.
            Loaded += RegisterCollectionChangedEventOnLoaded;
            Unloaded += UnregisterCollectionChangedEventOnUnloaded;
        }

        private void RegisterCollectionChangedEventOnLoaded(object sender, RoutedEventArgs e)
        {
            RegisterFadedCollectionChanged(FadeStops);
        }

        private void UnregisterCollectionChangedEventOnUnloaded(object sender, RoutedEventArgs e)
        {
            UnRegisterFadedCollectionChanged(FadeStops);
        }

        /// <summary>
        /// A single flag covers whichever collection is currently subscribed, so at most one
        /// Changed handler is attached at a time.
        /// </summary>
        private bool _isCollectionChangedRegistered;

        private void RegisterFadedCollectionChanged(GradientStopCollection collection)
        {
            // A frozen collection cannot change, so it is not subscribed and the flag stays false.
            if (!_isCollectionChangedRegistered && !collection.IsFrozen)
            {
                collection.Changed += RefreshGradientOnFadeStopCollectionChanged;
                _isCollectionChangedRegistered = true;
            }
        }

        private void UnRegisterFadedCollectionChanged(GradientStopCollection collection)
        {
            if (_isCollectionChangedRegistered)
            {
                collection.Changed -= RefreshGradientOnFadeStopCollectionChanged;
                _isCollectionChangedRegistered = false;
            }
        }


        private void RefreshGradientOnFadeStopCollectionChanged(object sender, System.EventArgs e)
        {
            RefreshBackgroundLinearGradient();
            InvalidateVisual();
        }

        private void RefreshBackgroundLinearGradient()
        {
            // For a Fill of #3366CC and stops with alpha FF at 0 and 00 at 1, the brush runs from
            // opaque #FF3366CC to transparent #003366CC; the stops' own RGB is ignored.
            if (Fill is SolidColorBrush baseBrush && FadeStops.Count > 0)
            {
                _shapeGradient = new LinearGradientBrush
                {
                    StartPoint = StartPoint,
                    EndPoint = EndPoint
                };

                foreach (GradientStop stop in FadeStops)
                {
                    _shapeGradient.GradientStops.Add(new GradientStop(
                        Color.FromArgb(stop.Color.A, baseBrush.Color.R, baseBrush.Color.G, baseBrush.Color.B),
                        stop.Offset));
                }

                // Freezing makes the cached brush immutable once built.
                if (_shapeGradient.CanFreeze)
                    _shapeGradient.Freeze();
            }
            else
            {
                _shapeGradient = null;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The gradient path draws over _bounds, while the fallback sizes from ActualWidth and
            // ActualHeight; neither draws a pen, so Stroke is not rendered.
            if (_shapeGradient != null)
                drawingContext.DrawRectangle(_shapeGradient, null, _bounds);
            else
                drawingContext.DrawRectangle(Fill, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The shape asks for no space and takes whatever size the layout arranges.
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The arranged size is stored before the base call so DefiningGeometry and OnRender
            // use it.
            _bounds = new Rect(new Point(0,0), finalSize);
            return base.ArrangeOverride(finalSize);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Fill has no callback in this class, so it is caught here; Shape's Fill metadata
            // already triggers the re-render.
            if (e.Property == FillProperty)
                RefreshBackgroundLinearGradient();

            base.OnPropertyChanged(e);
        }
    }
}

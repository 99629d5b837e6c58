/*
 * Draws the region of its arranged rectangle that lies outside SelectedAreaGeometry, filling and
 * outlining it with Fill and Stroke, then draws a second outline in SecondaryStroke just inside
 * that region. ArrangeOverride builds two cut-out geometries from the selected area and the
 * arranged size, and OnRender draws them under a clip. Changing SelectedAreaGeometry invalidates
 * arrange so both are rebuilt. While the geometry is null nothing is drawn.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Zeichnet zwei Bereichseiten. Wird verwendet, um die Seiten für die einzelnen Tabs zu zeichnen.
    /// </summary>
    public class SiCGeometrySeparatorTabShape : Shape
    {
        /// <summary>
        /// The callback invalidates arrange as well as the visual, because the drawn geometries are
        /// only built in ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty SelectedAreaGeometryProperty =
            DependencyProperty.Register("SelectedAreaGeometry", typeof(Geometry), typeof(SiCGeometrySeparatorTabShape), new FrameworkPropertyMetadata(null, SelectedAreaGeometryPropertyChanged, SelectedAreaGeometryCoerceValue));

        public static readonly DependencyProperty SecondaryStrokeProperty =
            DependencyProperty.Register("SecondaryStroke", typeof(Brush), typeof(SiCGeometrySeparatorTabShape), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Geometrie, die die Flächen der Tabs enthält, die gezeichnet werden sollen. ")]
        public Geometry SelectedAreaGeometry
        {
            get { return (Geometry)GetValue(SelectedAreaGeometryProperty); }
            set { SetValue(SelectedAreaGeometryProperty, value); }
        }

        private static void SelectedAreaGeometryPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SiCGeometrySeparatorTabShape shape)
            {
                var geometry = (Geometry) args.NewValue;
                shape.InvalidateArrange();
                shape.InvalidateVisual();
            }
        }

        private static object SelectedAreaGeometryCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt den Brush zum Zeichnen der äußeren Umrandungslinie an.")]
        public Brush SecondaryStroke
        {
            get { return (Brush)GetValue(SecondaryStrokeProperty); }
            set { SetValue(SecondaryStrokeProperty, value); }
        }

        private Geometry _internalGeometry;
        private Geometry _internalWidenedGeometry;

        protected override Size MeasureOverride(Size constraint)
        {
            // The shape asks for no space and takes whatever size the layout arranges.
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (SelectedAreaGeometry != null)
            {
                // With a size of 100x30 and a thickness of 1, the rectangle becomes 102x32 at
                // (-1,-1), so its outer edge and stroke fall outside the visible area and are
                // clipped away in OnRender.
                Geometry rectangleGeometry = new RectangleGeometry(new Rect(0, 0, finalSize.Width + 2*StrokeThickness, finalSize.Height + 2 * StrokeThickness));
                //Das Rectangle um die StrokeThickness nach Links und oben verschieben
                rectangleGeometry.Transform = new TranslateTransform(-1*StrokeThickness, -1*StrokeThickness);
                // Exclude removes the selected area, leaving the surrounding region whose inner
                // border follows the tab outline.
                _internalGeometry = Geometry.Combine(rectangleGeometry, SelectedAreaGeometry, GeometryCombineMode.Exclude, null);

                //Verschiebung der Geometrie um Nachkommastellen, um tatsächlich eine Linie bei Pixel voller Breite zu erhalten.
                _internalGeometry.Transform = new TranslateTransform(Math.Round(_internalGeometry.Bounds.X) - _internalGeometry.Bounds.X, Math.Round(_internalGeometry.Bounds.Y) - _internalGeometry.Bounds.Y);

                // A pen twice the thickness widens the selected area by one thickness on every
                // side, so this region's border sits one stroke width further from the selected
                // area than _internalGeometry's.
                _internalWidenedGeometry = Geometry.Combine(rectangleGeometry, SelectedAreaGeometry.
                    GetWidenedPathGeometry(new Pen(Brushes.Transparent, StrokeThickness*2)), GeometryCombineMode.Exclude,
                    null);
   
                _internalWidenedGeometry.Transform = new TranslateTransform(
                    Math.Round(_internalWidenedGeometry.Bounds.X) - _internalWidenedGeometry.Bounds.X,
                    Math.Round(_internalWidenedGeometry.Bounds.Y) - _internalWidenedGeometry.Bounds.Y);
            }
            else
            {
                _internalGeometry = null;
                _internalWidenedGeometry = null;
            }
            return base.ArrangeOverride(finalSize);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_internalGeometry != null)
            {
                //Um zu verhindern, dass bei abgerundeten Ecken ein Rendering darüber hinausgeht
                drawingContext.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
                // For thickness 1 the offset is (0.5, -0.5), placing a one-pixel line on pixel
                // centres; for thickness 2 it is zero.
                drawingContext.PushTransform(new TranslateTransform(StrokeThickness % 2d / 2, StrokeThickness % 2d / -2));
                drawingContext.DrawGeometry(Fill, new Pen(Stroke, StrokeThickness), _internalGeometry);
                //Zeichnen der linken und rechten Seite mit einer Clip-Region am Mittelwert des Rechtecks entlang der SelectedAreaGeometry
                drawingContext.PushClip(_internalGeometry);
                // Under the clip only the part of the widened outline inside _internalGeometry
                // shows, giving a second line parallel to the first.
                drawingContext.DrawGeometry(null, new Pen(SecondaryStroke, StrokeThickness), _internalWidenedGeometry);
                // The three pops undo the inner clip, the transform and the outer clip in reverse
                // order of their pushes.
                drawingContext.Pop();
                drawingContext.Pop();
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Remains null until an arrange pass runs with a non-null SelectedAreaGeometry.
        /// </summary>
        protected override Geometry DefiningGeometry => _internalGeometry;
    }
}

/*
 * Draws an arrow-shaped button outline as a WPF Shape made of one closed PathGeometry, built from
 * arrow sizes, corner radii and flags stored in dependency properties. The outline is cached in
 * ShapeGeometry. Each shaping property's change clears that cache and invalidates measure, and the
 * next read of DefiningGeometry during layout rebuilds it through CreateGeometry. Margin is
 * coerced rather than stored: with Shrink on, the shape gets a negative left margin derived from
 * the arrow head size, and any Margin assigned from outside is replaced. A separate
 * thickness-indicator mode draws only a slanted band instead of the button body.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Summary description for ArrowShape.
    /// </summary>
    public class SiCArrowButtonShape : Shape
    {
        #region DependencyProperties.

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="ArrowThickness"/> property.
        /// </summary>
        public static readonly DependencyProperty ArrowThicknessProperty =
            DependencyProperty.Register("ArrowThickness", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)4, ArrowThicknessPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="ArrowWidth"/> property.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register("ArrowWidth", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)0, ArrowWidthPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="ArrowHeight"/> property.
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty =
            DependencyProperty.Register("ArrowHeight", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)0, ArrowHeightPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="ArrowHeadSizeRatio"/> property.
        /// </summary>
        public static readonly DependencyProperty ArrowHeadSizeRatioProperty =
            DependencyProperty.Register("ArrowHeadSizeRatio", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)1.0, ArrowHeadSizeRatioPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="StartCornerRadius"/> property.
        /// </summary>
        public static readonly DependencyProperty StartCornerRadiusProperty =
            DependencyProperty.Register("StartCornerRadius", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)0, StartCornerRadiusPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="EndCornerRadius"/> property.
        /// </summary>
        public static readonly DependencyProperty EndCornerRadiusProperty =
            DependencyProperty.Register("EndCornerRadius", typeof(double), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((double)0, EndCornerRadiusPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="HasStartArrow"/> property.
        /// </summary>
        public static readonly DependencyProperty HasStartArrowProperty =
            DependencyProperty.Register("HasStartArrow", typeof(bool), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((bool)false, HasStartArrowPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="HasEndArrow"/> property.
        /// </summary>
        public static readonly DependencyProperty HasEndArrowProperty =
           DependencyProperty.Register("HasEndArrow", typeof(bool), typeof(SiCArrowButtonShape),
                                       new FrameworkPropertyMetadata((bool)false, HasEndArrowPropertyChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="IsArrowThicknessIndicator"/> property.
        /// </summary>
        public static readonly DependencyProperty IsArrowThicknessIndicatorProperty =
           DependencyProperty.Register("IsArrowThicknessIndicator", typeof(bool), typeof(SiCArrowButtonShape),
                                       new FrameworkPropertyMetadata((bool)false, IsArrowThicknessIndicatorPropertyChanged));

        /// <summary>
        /// Shrink defaults to false. When true, MarginCoerceValue shifts the shape left and
        /// CreateGeometry lengthens or shortens the body by the arrow head width, so a change must
        /// rebuild the geometry and re-coerce the margin (see ShrinkChangedCallback).
        /// </summary>
        public static readonly DependencyProperty ShrinkProperty =
            DependencyProperty.Register("Shrink", typeof(bool), typeof(SiCArrowButtonShape), new FrameworkPropertyMetadata((bool)false, ShrinkChangedCallback));


        /// <summary>
        /// <see cref="DependencyProperty"/> for the <see cref="ShapeGeometry"/> property.
        /// </summary>
        public static readonly DependencyProperty ShapeGeometryProperty =
            DependencyProperty.Register("ShapeGeometry", typeof(Geometry), typeof(SiCArrowButtonShape),
                                        new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        #endregion
        #region Properties.

        /// <summary>
        /// Gets or sets the ArrowThickness property.
        /// </summary>
        [Browsable(false)]
        public double ArrowThickness
        {
            get { return (double)GetValue(ArrowThicknessProperty); }
            set { SetValue(ArrowThicknessProperty, value); }
        }

        /// <summary>
        /// Shared change pattern for the sizing properties: clear the cached geometry, request a
        /// new measure pass so DefiningGeometry rebuilds it, and re-run the Margin coercion because
        /// MarginCoerceValue reads ArrowThickness.
        /// </summary>
        private static void ArrowThicknessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                // Setting the cache to null is what makes DefiningGeometry call CreateGeometry
                // again; InvalidateMeasure alone would lay out the old outline.
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        /// <summary>
        /// Gets or sets the ArrowWidth property.
        /// </summary>
        [Browsable(false)]
        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        /// <summary>
        /// Same steps as ArrowThicknessPropertyChanged; ArrowWidth only affects the geometry, but
        /// the margin is re-coerced as well.
        /// </summary>
        private static void ArrowWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }


        /// <summary>
        /// Gets or sets the ArrowHeight property.
        /// </summary>
        [Browsable(false)]
        public double ArrowHeight
        {
            get { return (double)GetValue(ArrowHeightProperty); }
            set { SetValue(ArrowHeightProperty, value); }
        }

        /// <summary>
        /// ArrowHeight feeds both the head size in CreateGeometry and the left offset computed in
        /// MarginCoerceValue, so both are refreshed.
        /// </summary>
        private static void ArrowHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        /// <summary>
        /// Gets or sets the ArrowHeadSizeRatio property.
        /// </summary>
        [Browsable(false)]
        public double ArrowHeadSizeRatio
        {
            get { return (double)GetValue(ArrowHeadSizeRatioProperty); }
            set { SetValue(ArrowHeadSizeRatioProperty, value); }
        }

        /// <summary>
        /// ArrowHeadSizeRatio is not in the list checked by OnPropertyChanged, so this callback
        /// alone drops the cached geometry and re-coerces the margin when the ratio changes.
        /// </summary>
        private static void ArrowHeadSizeRatioPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        /// <summary>
        /// Gets or sets the StartCornerRadius property.
        /// </summary>
        [Browsable(false)]
        public double StartCornerRadius
        {
            get { return (double)GetValue(StartCornerRadiusProperty); }
            set { SetValue(StartCornerRadiusProperty, value); }
        }

        /// <summary>
        /// MarginCoerceValue does not read the corner radii, so unlike most callbacks this one does
        /// not re-coerce the margin.
        /// </summary>
        private static void StartCornerRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the EndCornerRadius property.
        /// </summary>
        [Browsable(false)]
        public double EndCornerRadius
        {
            get { return (double)GetValue(EndCornerRadiusProperty); }
            set { SetValue(EndCornerRadiusProperty, value); }
        }

        private static void EndCornerRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the HasStartArrow property.
        /// </summary>
        [Browsable(false)]
        public bool HasStartArrow
        {
            get { return (bool)GetValue(HasStartArrowProperty); }
            set { SetValue(HasStartArrowProperty, value); }
        }

        /// <summary>
        /// Toggling the start arrow switches the left edge between a plain or rounded side and an
        /// inward notch, and decides whether a Shrink margin applies.
        /// </summary>
        private static void HasStartArrowPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        /// <summary>
        /// Gets or sets the HasEndArrow property.
        /// </summary>
        [Browsable(false)]
        public bool HasEndArrow
        {
            get { return (bool)GetValue(HasEndArrowProperty); }
            set { SetValue(HasEndArrowProperty, value); }
        }

        private static void HasEndArrowPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        /// <summary>
        /// Gets or sets the IsArrowThicknessIndicator property.
        /// </summary>
        [Browsable(false)]
        public bool IsArrowThicknessIndicator
        {
            get { return (bool)GetValue(IsArrowThicknessIndicatorProperty); }
            set { SetValue(IsArrowThicknessIndicatorProperty, value); }
        }

        /// <summary>
        /// Switches CreateGeometry between the normal button outline and the thickness-indicator
        /// band, and decides whether an end-only arrow gets a Shrink margin.
        /// </summary>
        private static void IsArrowThicknessIndicatorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCArrowButtonShape shape = sender as SiCArrowButtonShape;

            if (shape != null && args.NewValue != null)
            {
                shape.ShapeGeometry = null;
                shape.InvalidateMeasure();
                shape.CoerceValue(Shape.MarginProperty);
            }
        }

        ///<summary>
        ///Coerce callback for <see cref="FrameworkElement.Margin"/> property.
        /// Returns a negative left margin for a shrunk arrow, otherwise a zero margin.
        /// </summary>
        private static Object MarginCoerceValue(DependencyObject d, object baseValue)
        {
            // Only a shrunk shape gets an offset; the left margin pulls the shape left by the head
            // half-width minus the thickness.
            if (d is SiCArrowButtonShape dd && dd.Shrink)
            {
                // Half the arrow height scaled by the head ratio; e.g. ArrowHeight 20, ratio 1 and
                // ArrowThickness 4 give wAdd 10 and a left margin of Math.Round(-(10 - 4)) = -6.
                double wAdd = (dd.ArrowHeight / 2) * dd.ArrowHeadSizeRatio;

                if (dd.HasStartArrow)
                    return new Thickness(Math.Round(-(wAdd - dd.ArrowThickness)), 0, 0, 0);
                // An end-only arrow gets the same offset only in thickness-indicator mode; a
                // shrunk end-only button is shortened inside CreateGeometry instead.
                if ((dd.HasEndArrow) && (dd.IsArrowThicknessIndicator))
                    return new Thickness(Math.Round(-(wAdd - dd.ArrowThickness)), 0, 0, 0);
            }

            // baseValue is never read, so any Margin set from outside is replaced either by zero
            // here or by the negative left offset above.
            return new Thickness(0);
        }

        /// <summary>
        /// Gets or sets the Shrink property.
        /// </summary>
        [Browsable(false)]
        public bool Shrink
        {
            get { return (bool)GetValue(ShrinkProperty); }
            set { SetValue(ShrinkProperty, value); }
        }

        /// <summary>
        /// This callback has no NewValue check but performs the same three steps, because Shrink
        /// affects both the body width and the margin.
        /// </summary>
        private static void ShrinkChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SiCArrowButtonShape aShap = d as SiCArrowButtonShape;

            if (null != aShap)
            {
                aShap.ShapeGeometry = null;
                aShap.InvalidateMeasure();
                aShap.CoerceValue(Shape.MarginProperty);
            }
        }
        /// <summary>
        /// Gets the ShapeGeometry property.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Enthaelt die ShapeGeometry des Arrows, die abhaengig von den Shape-Parametern berechnet wird.")]
        public Geometry ShapeGeometry
        {
            get { return (Geometry)GetValue(ShapeGeometryProperty); }
            // Only this class writes the cache; a null value marks it as stale.
            private set { SetValue(ShapeGeometryProperty, value); }
        }

        /// <summary>
        /// See <see cref="Shape.DefiningGeometry"/>.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            // Builds the outline lazily: the first read after an invalidation calls CreateGeometry
            // once, and later reads return the cached instance until a shaping property clears it.
            get
            {
                // If we don't have a shape that we
                // currently want to draw, then create it.

                if (ShapeGeometry == null)
                {
                    ShapeGeometry = CreateGeometry();
                }

                return ShapeGeometry;
            }
        }

        #endregion
        #region Construction.


        /// <summary>
        /// Static constructor.
        /// </summary>
        static SiCArrowButtonShape()
        {
            // Overrides the inherited Margin metadata for this type only, with a zero default and
            // MarginCoerceValue as coercion callback, so every effective Margin value passes
            // through that method.
            MarginProperty.OverrideMetadata(
                typeof(SiCArrowButtonShape),
                new FrameworkPropertyMetadata(
                    new Thickness(0),
                    null,
                    new CoerceValueCallback(MarginCoerceValue)));
        }

        #endregion
        #region PropertyChanged handling.

        /// <summary>
        /// Called if a DependencyProperty has been changed.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // If we have set certain properties then invalidate our cached Geometry.

            DependencyProperty dp = e.Property;

            // ArrowHeadSizeRatio, Shrink and ShapeGeometry are absent from this list. The first
            // two are handled by their own callbacks, and leaving ShapeGeometry out keeps the
            // cache assignment in DefiningGeometry from clearing the cache again.
            if ((dp == ArrowThicknessProperty) ||
                (dp == HasStartArrowProperty) ||
                (dp == IsArrowThicknessIndicatorProperty) ||
                (dp == HasEndArrowProperty) ||
                (dp == ArrowWidthProperty) ||
                (dp == ArrowHeightProperty) ||
                (dp == StartCornerRadiusProperty) ||
                (dp == EndCornerRadiusProperty))
                     
            {
                // The margin is coerced before the cache is cleared; the order does not matter
                // because MarginCoerceValue reads only property values, not the geometry.
                CoerceValue(Shape.MarginProperty);
                ShapeGeometry = null;
                InvalidateMeasure();
            }
        }

        #endregion
        #region Geometry overrides.

        /// <summary>
        /// Create the geometry representation of this object.
        /// </summary>
        /// <returns>Overrideable geometry creation.</returns>
        protected virtual Geometry CreateGeometry()
        {
            // An empty PathGeometry is returned when any of the three sizes is NaN, or in
            // thickness-indicator mode without an end arrow.
            var pg = new PathGeometry();

            // Summing the three values is a single NaN test: if any one is NaN, the sum is NaN.
            if (!double.IsNaN(ArrowHeight + ArrowThickness + ArrowWidth))
            {
                var pss = new Collection<PathSegment>();
                double sr = StartCornerRadius;
                double er = EndCornerRadius;
                // Each corner radius is capped at half the width so the start and end corners
                // cannot overlap; e.g. ArrowWidth 30 with StartCornerRadius 20 gives sr 15.
                if (sr > ArrowWidth / 2) sr = ArrowWidth / 2;
                if (er > ArrowWidth / 2) er = ArrowWidth / 2;
                // ah is the height left after subtracting the thickness, ahh is its middle, and aw
                // is the horizontal depth of an arrow head; ArrowHeight 24, ArrowThickness 4 and
                // ratio 1 give ah 20, ahh 10 and aw 10.
                double ah = ArrowHeight - ArrowThickness;
                double ahh = ah / 2;
                double aw = ahh * ArrowHeadSizeRatio;

                Point p0;

                // Indicator mode draws only when HasEndArrow is set. It produces a band slanted
                // like the lower half of an arrow head and 2 × ArrowThickness tall; with the
                // numbers above, its corners are (10,10), (0,20), (0,28) and (10,18).
                if (IsArrowThicknessIndicator)
                {
                    if (HasEndArrow)
                    {
                        p0 = new Point(aw, ahh);
                        pss.Add(new LineSegment(new Point(0, ah), true));
                        pss.Add(new LineSegment(new Point(0, ah + ArrowThickness * 2), true));
                        pss.Add(new LineSegment(new Point(aw, ahh + ArrowThickness * 2), true));
                        PathFigure pf = new PathFigure(p0, pss, true);
                        pg.Figures.Add(pf);
                    }
                }
                else
                {
                    // The outline starts on the top edge, sr to the right of the corner, and runs
                    // down the left side, along the bottom, up the right side and back along the
                    // top to p0.
                    if (sr > 0)
                    {
                        p0 = new Point(sr, 0);
                        if (HasStartArrow)
                        {
                            // With a start arrow, the corner curve bends inward to (sr, sr) so it
                            // meets the notch edge; without one, it rounds to (0, sr) on the left
                            // side.
                            pss.Add(new QuadraticBezierSegment(new Point(0, 0), new Point(sr, sr), true));
                        }
                        else
                        {
                            pss.Add(new QuadraticBezierSegment(new Point(0, 0), new Point(0, sr), true));
                        }
                    }
                    else
                    {
                        p0 = new Point(0, 0);
                    }

                    double aWidth = ArrowWidth;

                    // Shrink resizes the body only when exactly one arrow is present. With
                    // ArrowWidth 100 and aw 10, a start-only arrow gives aWidth 110 and an
                    // end-only arrow gives 89; both or neither leave it at 100.
                    if (Shrink)
                    {
                        if (HasStartArrow && !HasEndArrow)
                        {
                            aWidth = aWidth + aw;
                        }
                        else if (!HasStartArrow && HasEndArrow)
                        {
                            aWidth = aWidth - (aw + 1);
                        }
                    }

                    if (sr > 0)
                    {
                        if (HasStartArrow)
                        {
                            // The start arrow is a notch cut into the left side, with its rounded
                            // point at (aw, ahh). A cubic curve then rounds the bottom-left corner
                            // down to the base at ArrowHeight.
                            pss.Add(new LineSegment(new Point(aw - sr, ahh - sr), true));
                            pss.Add(new QuadraticBezierSegment(new Point(aw, ahh), new Point(aw - sr, ahh + sr), true));
                            pss.Add(new LineSegment(new Point(sr, ah - sr), true));
                            pss.Add(new BezierSegment(new Point(0, ah), new Point(0, ArrowHeight), new Point(sr, ArrowHeight), true));
                        }
                        else
                        {
                            pss.Add(new LineSegment(new Point(0, ArrowHeight - sr), true));
                            pss.Add(new QuadraticBezierSegment(new Point(0, ArrowHeight), new Point(sr, ArrowHeight), true));
                        }
                    }
                    else
                    {
                        if (HasStartArrow)
                        {
                            // Sharp notch: straight lines to the inner point (aw, ahh) and back
                            // out to (0, ah).
                            pss.Add(new LineSegment(new Point(aw, ahh), true));
                            pss.Add(new LineSegment(new Point(0, ah), true));
                        }

                        // When a start arrow precedes it, this last stretch from ah down to
                        // ArrowHeight is ArrowThickness long; without one, it is the whole left
                        // side.
                        pss.Add(new LineSegment(new Point(0, ArrowHeight), true));
                    }

                    // Right end with rounded corners: the segments run along the bottom to the
                    // right, then back along the top.
                    if (er > 0)
                    { // Spitze bzw. Pfeil wird gebildet.
                        if (HasEndArrow)
                        {
                            // An end arrow moves the right end 2 units further out before its
                            // segments are placed.
                            aWidth = aWidth + 2;
                        }
                            pss.Add(new LineSegment(new Point(aWidth - er, ArrowHeight), true));
                            if (HasEndArrow)
                            {
                                // The end arrow head points right, with its rounded tip around the
                                // control point (aWidth + aw, ahh), so the outline reaches beyond
                                // aWidth; e.g. aWidth 102 and aw 10 put that point at x 112.
                                pss.Add(new BezierSegment(new Point(aWidth, ArrowHeight), new Point(aWidth, ah), new Point(aWidth + er, ah - er), true));
                                pss.Add(new LineSegment(new Point(aWidth + aw - er, ahh + er), true));
                                pss.Add(new QuadraticBezierSegment(new Point(aWidth + aw, ahh), new Point(aWidth + aw - er, ahh - er), true));
                                pss.Add(new LineSegment(new Point(aWidth + er, er), true));
                                pss.Add(new QuadraticBezierSegment(new Point(aWidth, 0), new Point(aWidth - er, 0), true));
                            }
                            else
                            {
                                // Without an end arrow, the right side is a plain vertical edge
                                // with both corners rounded by er.
                                pss.Add(new QuadraticBezierSegment(new Point(aWidth, ArrowHeight), new Point(aWidth, ArrowHeight - er), true));
                                pss.Add(new LineSegment(new Point(aWidth, er), true));
                                pss.Add(new QuadraticBezierSegment(new Point(aWidth, 0), new Point(aWidth - er, 0), true));
                            }
                    }
                    else
                    {
                        // A square right end after a rounded start is drawn 2 units shorter when
                        // there are no arrows.
                        if (sr > 0 & !HasEndArrow && !HasStartArrow)
                        {
                            aWidth = aWidth - 2;
                        }

                        pss.Add(new LineSegment(new Point(aWidth, ArrowHeight), true));
                        if (HasEndArrow)
                        {
                            // Sharp end arrow: up from the bottom edge to ah, out to the tip
                            // (aWidth + aw, ahh), then back to the top edge at aWidth.
                            pss.Add(new LineSegment(new Point(aWidth, ah), true));
                            pss.Add(new LineSegment(new Point(aWidth + aw, ahh), true));
                        }
                        pss.Add(new LineSegment(new Point(aWidth, 0), true));
                    }

                    // The figure is closed, so the top edge back to p0 is drawn without a closing
                    // segment.
                    var pf = new PathFigure(p0, pss, true);
                    pg.Figures.Add(pf);
                }
            }
            return pg;
        }

        #endregion
    }
}

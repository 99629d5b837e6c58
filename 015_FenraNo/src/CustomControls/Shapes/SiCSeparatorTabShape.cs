/*
 * Draws a separator line with a rounded tab at a connector point, either as a plain stroked
 * outline or as a closed figure filled with a linear gradient or a radial glow. Orientation,
 * connector point and direction, tab size and fill strategy are dependency properties. Their
 * change callbacks and OnPropertyChanged re-run coerce callbacks that derive Fill, Margin,
 * StrokeThickness, MaxGlowRadius and ConnectorDirection from the current combination.
 * ArrangeOverride records the arranged size, and CreateGeometry reads it together with those
 * properties to lay out the path. IsConnectorPointValid follows ConnectorPoint and decides whether
 * a tab, a glow or any filled figure is produced.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Shape zum Drawen von Separator mit Tab
    /// </summary>
    public class SiCSeparatorTabShape : SiCShape, SiIConnectorTarget
    {
        /// <summary>
        /// Size passed to the last ArrangeOverride. CreateGeometry uses its width or height as the
        /// far end of the separator line, so the path follows the arranged size rather than
        /// ActualWidth or ActualHeight.
        /// </summary>
        private Size _currentArrangedSize;

        /// <summary>
        /// Decides whether the separator runs along x (Horizontal) or along y (Vertical). The tab
        /// code treats the other axis as the tab's depth. A change invalidates measure, arrange and
        /// render and re-coerces the values that are derived from orientation.
        /// </summary>
        public static readonly DependencyProperty CurrentOrientationProperty = DependencyProperty.Register(
            "CurrentOrientation", typeof(Orientation), typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                Orientation.Vertical,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                CurrentOrientationPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Ausrichtung des Separators. Default ist Vertical.")]
        public Orientation CurrentOrientation
        {
            get { return (Orientation)GetValue(CurrentOrientationProperty); }
            set { SetValue(CurrentOrientationProperty, value); }
        }

        /// <summary>
        /// Re-coerces in this order: ConnectorPoint, then ConnectorDirection, then glow radius,
        /// margin and brush. Running ConnectorDirection early lets a direction that does not fit
        /// the new orientation fall back to None before the later callbacks read it. Because
        /// coercion starts from the base value, a Left set on a horizontal separator reads as None
        /// but comes back as Left once the orientation becomes Vertical.
        /// </summary>
        private static void CurrentOrientationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(ConnectorPointProperty);
                c.CoerceValue(ConnectorDirectionProperty);
                c.CoerceValue(MaxGlowRadiusProperty);
                c.CoerceValue(MarginProperty);
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// Cannot be set from outside the class: ConnectorPointPropertyChanged sets it through
        /// SetCurrentValue, to true only when both coordinates of ConnectorPoint are numbers. It
        /// starts false because ConnectorPoint defaults to (NaN, NaN). While it is false,
        /// CreateGeometry draws no tab and builds no filled figure, and RadialGlow gets a
        /// transparent brush.
        /// </summary>
        public static readonly DependencyProperty IsConnectorPointValidProperty = DependencyProperty.Register("IsConnectorPointValid", typeof(bool),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Ausrichtung des Separators. Default ist Vertical.")]
        public bool IsConnectorPointValid
        {
            get { return ((bool)(GetValue(IsConnectorPointValidProperty))); }
            private set { SetValue(IsConnectorPointValidProperty, value); }
        }

        /// <summary>
        /// Extent of the tab along a horizontal separator, split in half around ConnectorPoint.X.
        /// On a vertical separator it is the tab's depth away from the line, and the Flat
        /// strategies also use it as the glow radius there.
        /// </summary>
        public static readonly DependencyProperty TabWidthProperty = DependencyProperty.Register("TabWidth", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                5.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                TabWidthPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Breite des Tabs, der in den Separator gezeichnet werden kann. Der Default ist 5 Pixel.")]
        public double TabWidth
        {
            get { return (double)GetValue(TabWidthProperty); }
            set { SetValue(TabWidthProperty, value); }
        }

        /// <summary>
        /// Tab size feeds the brush, the Flat glow radius and both margins, so each of them is
        /// re-coerced. Fill is coerced before MaxGlowRadius here, but when the radius actually
        /// changes its own callback re-coerces Margin and Fill again, so the brush ends up built
        /// from the new radius. CalcShapeMargins then republishes the companion margins, which use
        /// TabWidth for Left and Right.
        /// </summary>
        private static void TabWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(ConnectorPointProperty);
                c.CoerceValue(FillProperty);
                c.CoerceValue(MaxGlowRadiusProperty);
                c.CoerceValue(MarginProperty);

                c.CalcShapeMargins();
            }
        }

        /// <summary>
        /// Depth of the tab away from a horizontal separator, or its extent along a vertical one,
        /// where it is split in half around ConnectorPoint.Y. Unlike TabWidth, its metadata does
        /// not flag AffectsArrange.
        /// </summary>
        public static readonly DependencyProperty TabHeightProperty = DependencyProperty.Register("TabHeight", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                5.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                TabHeightPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Höhe des Tabs, der in den Separator gezeichnet werden kann. Der Default ist 5 Pixel.")]
        public double TabHeight
        {
            get { return (double)GetValue(TabHeightProperty); }
            set { SetValue(TabHeightProperty, value); }
        }

        /// <summary>
        /// Runs the same re-coercion chain as TabWidthPropertyChanged. CalcShapeMargins uses
        /// TabHeight for the Up and Down cases.
        /// </summary>
        private static void TabHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(ConnectorPointProperty);
                c.CoerceValue(FillProperty);
                c.CoerceValue(MaxGlowRadiusProperty);
                c.CoerceValue(MarginProperty);

                c.CalcShapeMargins();
            }
        }

        /// <summary>
        /// Read only by the FlatInvert branches of CreateGeometry. There the closing edge of the
        /// filled figure is placed this far beyond the tab's outer tip, so the fill covers the
        /// tab's side of the line. It is registered without layout or render flags and without a
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty FlatInvertOffsetProperty = DependencyProperty.Register("FlatInvertOffset", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                10.0)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Offset den die Fill-Flaeche ueber den Tab hinaus verlaengert wird.")]
        public double FlatInvertOffset
        {
            get { return (double)GetValue(FlatInvertOffsetProperty); }
            set { SetValue(FlatInvertOffsetProperty, value); }
        }

        /// <summary>
        /// Radius of the two quarter arcs at the tab's outer corners. It is also the distance by
        /// which the straight tab sides and the tip line stop short of each corner, so the arcs
        /// meet them exactly.
        /// </summary>
        public static readonly DependencyProperty TabCornerRadiusProperty = DependencyProperty.Register("TabCornerRadius", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                5.0)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Radius der aeusseren Tab-Kanten.")]
        public double TabCornerRadius
        {
            get { return (double)GetValue(TabCornerRadiusProperty); }
            set { SetValue(TabCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Written by CalcShapeMargins from the connector direction and the tab size; this class
        /// only writes it.
        /// </summary>
        public static readonly DependencyProperty FirstShapeMarginProperty = DependencyProperty.Register("FirstShapeMargin", typeof(Thickness),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0))
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Margin fuer das FirstShape-Objekt")]
        public Thickness FirstShapeMargin
        {
            get { return (Thickness)GetValue(FirstShapeMarginProperty); }
            set { SetValue(FirstShapeMarginProperty, value); }
        }

        /// <summary>
        /// Partner of FirstShapeMargin, also written by CalcShapeMargins. For each direction it
        /// differs from FirstShapeMargin by one unit on the tab-side edge.
        /// </summary>
        public static readonly DependencyProperty SecondShapeMarginProperty = DependencyProperty.Register("SecondShapeMargin", typeof(Thickness),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0))
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Margin fuer das SecondShape-Objekt")]
        public Thickness SecondShapeMargin
        {
            get { return (Thickness)GetValue(SecondShapeMarginProperty); }
            set { SetValue(SecondShapeMarginProperty, value); }
        }

        public static readonly DependencyProperty InvertFillProperty = DependencyProperty.Register("InvertFill", typeof(bool),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(false)
            );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Invertiert den Fuellbereich")]
        public bool InvertFill
        {
            get { return (bool)GetValue(InvertFillProperty); }
            set { SetValue(InvertFillProperty, value); }
        }

        /// <summary>
        /// Selects how the shape is painted. None gives an open stroked outline with a transparent
        /// fill. Flat and FlatInvert give a closed figure with a two-color linear gradient.
        /// RadialGlow gives a closed figure with a fade around the connector point. Any value other
        /// than None also forces StrokeThickness to 0 and replaces Margin.
        /// </summary>
        public static readonly DependencyProperty CurrentShapeFillStrategyProperty = DependencyProperty.Register("CurrentShapeFillStrategy", typeof(SiESeparatorFillStrategy),
                    typeof(SiCSeparatorTabShape),
                    new FrameworkPropertyMetadata(SiESeparatorFillStrategy.None,
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                        CurrentFillStrategyPropertyChanged
                    )
                );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Strategy mit der der Tab (Nubsi) gefüllt werden soll.")]
        public SiESeparatorFillStrategy CurrentShapeFillStrategy
        {
            get { return (SiESeparatorFillStrategy)GetValue(CurrentShapeFillStrategyProperty); }
            set { SetValue(CurrentShapeFillStrategyProperty, value); }
        }

        /// <summary>
        /// The fill strategy is an input to the coercion of stroke thickness, glow radius, margin
        /// and brush, so each is re-run against its base value. The base values themselves are not
        /// touched, so switching back to None restores the stroke thickness and margin that were
        /// set on the element.
        /// </summary>
        private static void CurrentFillStrategyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(StrokeThicknessProperty);
                c.CoerceValue(MaxGlowRadiusProperty);
                c.CoerceValue(MarginProperty);
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// Start color of the Flat gradient and centre color of the radial glow. The glow fades
        /// from this color to the same color with alpha 0.
        /// </summary>
        public static readonly DependencyProperty TabFillColorProperty = DependencyProperty.Register("TabFillColor", typeof(Color),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF),
                TabFillColorPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der die Farbe des Tabs festlegt. Default ist White.")]
        public Color TabFillColor
        {
            get { return (Color)GetValue(TabFillColorProperty); }
            set { SetValue(TabFillColorProperty, value); }
        }

        /// <summary>
        /// Shared by TabFillColor and SecondaryTabFillColor, so a change to either color rebuilds
        /// the brush.
        /// </summary>
        private static void TabFillColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// End color of the Flat and FlatInvert linear gradient; RadialGlow does not read it.
        /// </summary>
        public static readonly DependencyProperty SecondaryTabFillColorProperty = DependencyProperty.Register("SecondaryTabFillColor", typeof(Color),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF),
                TabFillColorPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Zweite Füllfarbe, falls die Füllung verlaufen soll")]
        public Color SecondaryTabFillColor
        {
            get { return (Color)GetValue(SecondaryTabFillColorProperty); }
            set { SetValue(SecondaryTabFillColorProperty, value); }
        }

        /// <summary>
        /// How far the fill band reaches away from the separator line, on the side opposite the
        /// tab. For Down and Right it also shifts the whole outline by this amount inside the
        /// element. For the Flat strategies the coerce callback replaces it with the tab depth.
        /// </summary>
        public static readonly DependencyProperty MaxGlowRadiusProperty = DependencyProperty.Register("MaxGlowRadius", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                80.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                MaxGlowRadiusPropertyChanged,
                MaxGlowRadiusCoerceValue)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der den maximalen Radius des Separator-Glows festlegt. Default ist 80.")]
        public double MaxGlowRadius
        {
            get { return (double)GetValue(MaxGlowRadiusProperty); }
            set { SetValue(MaxGlowRadiusProperty, value); }
        }

        /// <summary>
        /// Margin and brush both read the radius, so they are rebuilt whenever its effective value
        /// changes. That includes changes caused only by re-coercion from tab size or orientation.
        /// </summary>
        private static void MaxGlowRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(MarginProperty);
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// For Flat and FlatInvert the set value is replaced by the tab depth: TabHeight when
        /// horizontal, TabWidth when vertical. For example, a vertical Flat shape with TabWidth 12
        /// and MaxGlowRadius set to 80 reads 12, so a Right-facing outline shifts by 12 and the
        /// margin reserves 12. For None and RadialGlow the set value passes through.
        /// </summary>
        private static object MaxGlowRadiusCoerceValue(DependencyObject sender, object baseValue)
        {
            var value = (double)baseValue;

            var c = sender as SiCSeparatorTabShape;
            if (c != null)
            {
                if (c.CurrentShapeFillStrategy == SiESeparatorFillStrategy.Flat || c.CurrentShapeFillStrategy == SiESeparatorFillStrategy.FlatInvert)
                {
                    switch (c.CurrentOrientation)
                    {
                        case Orientation.Horizontal:
                            value = c.TabHeight;
                            break;

                        case Orientation.Vertical:
                            value = c.TabWidth;
                            break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Upper bound on the glow radius along the separator, used by FillCoerceValue. A value of
        /// 0 or less applies no bound beyond the 0.75 nearer-end rule.
        /// </summary>
        public static readonly DependencyProperty MaxGlowSpreadProperty = DependencyProperty.Register("MaxGlowSpread", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                MaxGlowSpreadPropertyChanged)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt einen Wert, der die maximale Ausdehnung des Separator-Glows festlegt. Default ist 0 (so breit wie der Separator).")]
        public double MaxGlowSpread
        {
            get { return (double)GetValue(MaxGlowSpreadProperty); }
            set { SetValue(MaxGlowSpreadProperty, value); }
        }

        /// <summary>
        /// Among the derived values, only the brush depends on the spread, so only Fill is
        /// re-coerced.
        /// </summary>
        private static void MaxGlowSpreadPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// Length used instead of ActualWidth when sizing a horizontal glow. The NaN default means
        /// ActualWidth is used.
        /// </summary>
        public static readonly DependencyProperty ClippingWidthProperty = DependencyProperty.Register("ClippingWidth", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                double.NaN,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                ClippingWidthPropertyChanged)
        );

        [Browsable(false)]
        public double ClippingWidth
        {
            get { return (double)GetValue(ClippingWidthProperty); }
            set { SetValue(ClippingWidthProperty, value); }
        }

        private static void ClippingWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// Length used instead of ActualHeight when sizing a vertical glow. The NaN default means
        /// ActualHeight is used.
        /// </summary>
        public static readonly DependencyProperty ClippingHeightProperty = DependencyProperty.Register("ClippingHeight", typeof(double),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                double.NaN,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                ClippingHeightPropertyChanged)
        );

        [Browsable(false)]
        public double ClippingHeight
        {
            get { return (double)GetValue(ClippingHeightProperty); }
            set { SetValue(ClippingHeightProperty, value); }
        }

        private static void ClippingHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(FillProperty);
            }
        }

        /// <summary>
        /// Attaches this type's coerce callbacks to the inherited Fill, Margin and StrokeThickness
        /// properties. The leading null fills the change-callback slot of the constructor, so only
        /// coercion is added and the effective values come from the callbacks below.
        /// </summary>
        static SiCSeparatorTabShape()
        {
            FillProperty.OverrideMetadata(typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(null, FillCoerceValue));
            MarginProperty.OverrideMetadata(typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(null, MarginCoerceValue));
            StrokeThicknessProperty.OverrideMetadata(typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(null, StrokeThicknessCoerceValue));
        }

        /// <summary>
        /// For each strategy it handles, it ignores the brush that was set and builds a new one on
        /// every run. None gives a transparent brush, Flat and FlatInvert a linear gradient, and
        /// RadialGlow a radial fade. Any other strategy value leaves the set brush in place.
        /// </summary>
        private static object FillCoerceValue(DependencyObject sender, object baseValue)
        {
            var value = baseValue as Brush;

            var c = sender as SiCSeparatorTabShape;
            if (c != null)
            {
                switch (c.CurrentShapeFillStrategy)
                {
                    // None draws an open outline, so a transparent fill leaves only the stroke
                    // visible.
                    case SiESeparatorFillStrategy.None:
                        {
                            value = new SolidColorBrush(Colors.Transparent);
                            break;
                        }

                    case SiESeparatorFillStrategy.Flat:
                    case SiESeparatorFillStrategy.FlatInvert:
                        {
                            // Uses two stops, TabFillColor at offset 0 and SecondaryTabFillColor
                            // at 1. With this constructor the gradient runs from the top-left to
                            // the bottom-right corner of the figure's bounds.
                            value = new LinearGradientBrush(new GradientStopCollection(2)
                            {
                                new GradientStop(c.TabFillColor, 0), new GradientStop(c.SecondaryTabFillColor, 1)
                            });
                            break;
                        }

                    case SiESeparatorFillStrategy.RadialGlow:
                        {
                            // A glow needs a real connector point; with NaN coordinates the brush
                            // becomes transparent instead.
                            if (c.IsConnectorPointValid)
                            {
                                // Centre of the glow in absolute element coordinates. Each branch
                                // below places it on the tab's outer tip.
                                var gradOrigin = new Point(0, 0);

                                switch (c.CurrentOrientation)
                                {
                                    case Orientation.Horizontal:
                                    {
                                        // Only Up and Down give a tab on a horizontal separator.
                                        // For Up the tip lies at the top edge, y = 0.
                                        if (c.ConnectorDirection == SiEConnectorDirection.Up)
                                        {
                                            gradOrigin = new Point(c.ConnectorPoint.X, 0);
                                        }
                                        else if (c.ConnectorDirection == SiEConnectorDirection.Down)
                                        {
                                            // For Down the outline is shifted by MaxGlowRadius, so
                                            // the tip sits at MaxGlowRadius + TabHeight. For
                                            // example, radius 80 and TabHeight 5 put the centre at
                                            // y = 85.
                                            gradOrigin = new Point(c.ConnectorPoint.X, c.MaxGlowRadius + c.TabHeight);
                                        }
                                        else
                                        {
                                            // Without an Up or Down direction there is no tab to
                                            // glow from. The break leaves the orientation switch
                                            // with a transparent brush.
                                            value = new SolidColorBrush(Colors.Transparent);
                                            break;
                                        }

                                        // The length of the separator comes from ClippingWidth
                                        // when it is set, otherwise from ActualWidth.
                                        var actualWidth = c.ClippingWidth;
                                        if (double.IsNaN(actualWidth))
                                            actualWidth = c.ActualWidth;

                                        double leftOfConnectorPoint, rightOfConnectorPoint;
                                        // Both radii start from the distance to the nearer end of
                                        // the separator, scaled by 0.75, so the glow fades before
                                        // it reaches that end. With width 200, X = 150 lies past
                                        // the middle and gives (200 - 150) * 0.75 = 37.5. X = 40
                                        // gives 40 * 0.75 = 30.
                                        if (c.ConnectorPoint.X > actualWidth/2)
                                        {
                                            leftOfConnectorPoint = (actualWidth - c.ConnectorPoint.X)*0.75;
                                            rightOfConnectorPoint = (actualWidth - c.ConnectorPoint.X)*0.75;
                                        }
                                        else
                                        {
                                            leftOfConnectorPoint = c.ConnectorPoint.X*0.75;
                                            rightOfConnectorPoint = c.ConnectorPoint.X*0.75;
                                        }

                                        // leftOfConnectorPoint becomes RadiusX, the extent along
                                        // the separator, and is capped by MaxGlowSpread when that
                                        // is positive. rightOfConnectorPoint becomes RadiusY, the
                                        // extent away from the line, and is capped at 0.75 *
                                        // MaxGlowRadius. For example, 37.5 with spread 0 and
                                        // radius 80 stays 37.5 on both axes, because 0.75 * 80 =
                                        // 60.
                                        if (c.MaxGlowSpread > 0)
                                            leftOfConnectorPoint = Math.Min(c.MaxGlowSpread, leftOfConnectorPoint);
                                        rightOfConnectorPoint = Math.Min(rightOfConnectorPoint, c.MaxGlowRadius*0.75);


                                        // Absolute mapping makes the centre and radii element
                                        // coordinates rather than fractions of the bounds. This
                                        // keeps the glow at the connector point whatever size the
                                        // filled figure has.
                                        var brush = new RadialGradientBrush
                                        {
                                            Center = gradOrigin,
                                            GradientOrigin = gradOrigin,
                                            RadiusX = leftOfConnectorPoint,
                                            RadiusY = rightOfConnectorPoint,
                                            MappingMode = BrushMappingMode.Absolute
                                        };

                                        // Color is a struct, so setting A on the local copy leaves
                                        // TabFillColor unchanged. The outer stop is the same color
                                        // fully transparent, and the glow fades to nothing at the
                                        // radius.
                                        var transparentColor = c.TabFillColor;
                                        transparentColor.A = 0;
                                        brush.GradientStops.Add(new GradientStop(c.TabFillColor, 0));
                                        brush.GradientStops.Add(new GradientStop(transparentColor, 1));
                                        value = brush;
                                        break;
                                    }

                                    case Orientation.Vertical:
                                    {
                                        // For Left the tab tip lies at x = 0. For Right the
                                        // outline is shifted by MaxGlowRadius, so the tip is at
                                        // MaxGlowRadius + TabWidth.
                                        if (c.ConnectorDirection == SiEConnectorDirection.Left)
                                        {
                                            gradOrigin = new Point(0, c.ConnectorPoint.Y);
                                        }
                                        else if (c.ConnectorDirection == SiEConnectorDirection.Right)
                                        {
                                            gradOrigin = new Point(c.MaxGlowRadius + c.TabWidth, c.ConnectorPoint.Y);
                                        }
                                        else
                                        {
                                            value = new SolidColorBrush(Colors.Transparent);
                                            break;
                                        }

                                        // The length of the separator comes from ClippingHeight
                                        // when it is set, otherwise from ActualHeight.
                                        var actualHeight = c.ClippingHeight;
                                        if (double.IsNaN(actualHeight))
                                            actualHeight = c.ActualHeight;

                                        double topOfConnectorPoint, bottomOfConnectorPoint;
                                        // Applies the same nearer-end rule along y. For example,
                                        // height 300 and Y = 100 give 100 * 0.75 = 75.
                                        if (c.ConnectorPoint.Y > actualHeight/2)
                                        {
                                            topOfConnectorPoint = (actualHeight - c.ConnectorPoint.Y)*0.75;
                                            bottomOfConnectorPoint = (actualHeight - c.ConnectorPoint.Y)*0.75;
                                        }
                                        else
                                        {
                                            topOfConnectorPoint = c.ConnectorPoint.Y*0.75;
                                            bottomOfConnectorPoint = c.ConnectorPoint.Y*0.75;
                                        }

                                        // Here the first value becomes RadiusX, which is now the
                                        // axis away from the line, so it takes the 0.75 *
                                        // MaxGlowRadius cap. The second value becomes RadiusY
                                        // along the separator and takes the MaxGlowSpread cap. The
                                        // caps are swapped compared with the horizontal case so
                                        // that each still applies to the same physical direction.
                                        topOfConnectorPoint = Math.Min(topOfConnectorPoint, c.MaxGlowRadius*0.75);
                                        if (c.MaxGlowSpread > 0)
                                            bottomOfConnectorPoint = Math.Min(c.MaxGlowSpread, bottomOfConnectorPoint);

                                        var brush = new RadialGradientBrush
                                        {
                                            Center = gradOrigin,
                                            GradientOrigin = gradOrigin,
                                            RadiusX = topOfConnectorPoint,
                                            RadiusY = bottomOfConnectorPoint,
                                            MappingMode = BrushMappingMode.Absolute
                                        };

                                        var transparentColor = c.TabFillColor;
                                        transparentColor.A = 0;
                                        brush.GradientStops.Add(new GradientStop(c.TabFillColor, 0));
                                        brush.GradientStops.Add(new GradientStop(transparentColor, 1));
                                        value = brush;
                                        break;
                                    }
                                }
                            }
                            else
                                value = new SolidColorBrush(Colors.Transparent);

                            break;
                        }
                }
            }

            return value;
        }
		
		/// <summary>
		/// For any fill strategy except None, replaces the set margin with negative values that let
		/// the element draw past its layout slot. The tab depth is used on one side and the glow
		/// radius on the other. For example, horizontal Up with TabHeight 5 and MaxGlowRadius 80
		/// gives top -5 and bottom -81. With None the set margin passes through unchanged.
		/// </summary>
		private static object MarginCoerceValue(DependencyObject sender, object baseValue)
        {
            var value = (Thickness)baseValue;

            var c = sender as SiCSeparatorTabShape;
            if (c != null)
            {
                if (c.CurrentShapeFillStrategy != SiESeparatorFillStrategy.None)
                {
                    switch (c.CurrentOrientation)
                    {
                        case Orientation.Horizontal:
                            // Only Up is tested here; Down and None both take the second layout,
                            // with top -MaxGlowRadius and bottom -TabHeight.
                            if (c.ConnectorDirection == SiEConnectorDirection.Up)
                            {
                                value = new Thickness
                                {
                                    Left = 0,
                                    Top = -c.TabHeight,
                                    Right = 0,
                                    Bottom = -c.MaxGlowRadius - 1
                                };
                            }
                            else
                            {
                                value = new Thickness
                                {
                                    Left = 0,
                                    Top = -c.MaxGlowRadius,
                                    Right = 0,
                                    Bottom = -c.TabHeight
                                };
                            }

                            break;

                        case Orientation.Vertical:
                            // Only Right is tested here; Left and None both take the second
                            // layout, with left -TabWidth and right -MaxGlowRadius - 1.
                            if (c.ConnectorDirection == SiEConnectorDirection.Right)
                            {
                                value = new Thickness
                                {
                                    Left = -c.MaxGlowRadius,
                                    Top = 0,
                                    Right = -c.TabWidth,
                                    Bottom = 0
                                };
                            }
                            else
                            {
                                value = new Thickness
                                {
                                    Left = -c.TabWidth,
                                    Top = 0,
                                    Right = -c.MaxGlowRadius - 1,
                                    Bottom = 0
                                };
                            }

                            break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Filled strategies draw no stroke, so any strategy other than None coerces the thickness
        /// to 0. The set value stays the base value and applies again once the strategy returns to
        /// None.
        /// </summary>
        private static object StrokeThicknessCoerceValue(DependencyObject sender, object baseValue)
        {
            double value = (double)baseValue;

            var c = sender as SiCSeparatorTabShape;
            if (c != null)
            {
                if (c.CurrentShapeFillStrategy != SiESeparatorFillStrategy.None)
                {
                    value = 0.0;
                }
            }

            return value;
        }

        /// <summary>
        /// Miter joins keep the tab's straight corners sharp, and hit testing is switched off. The
        /// arranged size starts as Size.Empty until the first ArrangeOverride replaces it.
        /// </summary>
        public SiCSeparatorTabShape()
        {
            StrokeLineJoin = PenLineJoin.Miter;
            SnapsToDevicePixels = true;
            IsHitTestVisible = false;
            _currentArrangedSize = Size.Empty;
        }

        /// <summary>
        /// Catches changes to properties that have no change callback in this class, including
        /// inherited ones such as Visibility and the actual size. It re-runs the coercions that
        /// read them, after the base handling has run first.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            DependencyProperty changedProperty = e.Property;

            if (changedProperty == ActualHeightProperty ||
                changedProperty == ActualWidthProperty)
            {
                // The coerce callback of ConnectorPoint returns the base value unchanged, so this
                // call re-evaluates the current point after a resize.
                this.CoerceValue(ConnectorPointProperty);
            }

            // With the Flat strategies the glow radius is the tab depth, so it must follow changes
            // in tab size.
            if (changedProperty == TabHeightProperty || changedProperty == TabWidthProperty)
            {
                if (CurrentShapeFillStrategy == SiESeparatorFillStrategy.Flat || CurrentShapeFillStrategy == SiESeparatorFillStrategy.FlatInvert)
                {
                    this.CoerceValue(MaxGlowRadiusProperty);
                }
            }
            // These properties are the inputs of FillCoerceValue: connector, orientation, glow
            // settings, clipping lengths, element size and color. Some are also re-coerced by
            // their own callbacks. Coercing again gives the same brush, because coercion always
            // starts from the base value.
            if (changedProperty == ConnectorPointProperty ||
                changedProperty == ConnectorDirectionProperty ||
                changedProperty == CurrentOrientationProperty ||
                changedProperty == VisibilityProperty ||
                changedProperty == MaxGlowRadiusProperty ||
                changedProperty == MaxGlowSpreadProperty ||
                changedProperty == ClippingHeightProperty ||
                changedProperty == ClippingWidthProperty ||
                changedProperty == ActualHeightProperty ||
                changedProperty == ActualWidthProperty ||
                changedProperty == TabFillColorProperty)

            {
                this.CoerceValue(FillProperty);
            }

            // The inputs of MarginCoerceValue that change here without their own re-coercion of
            // Margin.
            if (changedProperty == MaxGlowRadiusProperty ||
                changedProperty == CurrentOrientationProperty ||
                changedProperty == ConnectorDirectionProperty)
            {
                this.CoerceValue(MarginProperty);
            }
        }

        /// <summary>
        /// The size comes only from GetNaturalSize; the constraint passed in is not consulted.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return GetNaturalSize();
        }

        /// <summary>
        /// Records the final size before the base arrange runs. CreateGeometry lays the line out to
        /// this size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _currentArrangedSize = new Size(finalSize.Width, finalSize.Height);
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Builds at most one PathFigure. For None it is an open outline along the separator with a
        /// tab bump. For the other strategies it is produced only when the connector point is
        /// valid, and it is the same outline closed back along a second edge so it can be filled.
        /// The tab is line, quarter arc, line, quarter arc, line. When there is no tab the
        /// intermediate points collapse onto one spot and the figure degenerates to a straight
        /// line.
        /// </summary>
        protected override Geometry CreateGeometry()
        {
            var pathGeometry = new PathGeometry();
            var clippedArc = new System.Collections.ObjectModel.Collection<PathSegment>();

            // Half the stroke is added to the coordinates so that a stroke centred on the path
            // stays inside edge 0; a thickness of 2 puts the line at 1.
            var strokeThicknessHalf = GetStrokeThickness() / 2.0;
            var tabWidthHalf = TabWidth / 2.0;
            var tabHeightHalf = TabHeight / 2.0;


            // Start of the line along the separator. When the connector point lies before the
            // element's start, the line begins half a tab earlier so the tab stays joined to it.
            // For example, horizontal with X = -4 and TabWidth 10 gives an offset of -9.
            var offset = 0d;

            var elementWidth = _currentArrangedSize.Width;
            var elementHeight = _currentArrangedSize.Height;

            if (CurrentOrientation == Orientation.Horizontal && ConnectorPoint.X < 0)
            {
                offset = ConnectorPoint.X - tabWidthHalf;
            }
            else if (CurrentOrientation == Orientation.Vertical && ConnectorPoint.Y < 0)
            {
                offset = ConnectorPoint.Y - tabHeightHalf;
            }

            // None: an open outline that gets a tab only when the direction fits the orientation
            // and the connector point is valid.
            if (CurrentShapeFillStrategy == SiESeparatorFillStrategy.None)
            {
                // Vertical defaults: a straight line at x = half stroke, from offset down to the
                // arranged height, with the six tab points collapsed at y = 0.
                var startPoint = new Point(strokeThicknessHalf, offset);
                var lineSegmentLeft = new Point(strokeThicknessHalf, 0);
                var startLineTopLeft = new Point(strokeThicknessHalf, 0);
                var arcRadiusLeft = new Point(strokeThicknessHalf, 0);
                var startLineTopRight = new Point(strokeThicknessHalf, 0);
                var arcRadiusRight = new Point(strokeThicknessHalf, 0);
                var lineSegmentRight = new Point(strokeThicknessHalf, 0);
                var endPoint = new Point(strokeThicknessHalf, elementHeight);

                // Horizontal defaults: the same straight line at y = half stroke, from offset
                // across to the arranged width.
                if (CurrentOrientation == Orientation.Horizontal)
                {
                    startPoint = new Point(offset, strokeThicknessHalf);
                    lineSegmentLeft = new Point(0, strokeThicknessHalf);
                    startLineTopLeft = new Point(0, strokeThicknessHalf);
                    arcRadiusLeft = new Point(0, strokeThicknessHalf);
                    startLineTopRight = new Point(0, strokeThicknessHalf);
                    arcRadiusRight = new Point(0, strokeThicknessHalf);
                    lineSegmentRight = new Point(0, strokeThicknessHalf);
                    endPoint = new Point(elementWidth, strokeThicknessHalf);
                }

                if (CurrentOrientation == Orientation.Horizontal && (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Down))
                {
                    if (IsConnectorPointValid)
                    {
                        if (ConnectorDirection == SiEConnectorDirection.Up)
                        {
                            // Up: the line runs at y = TabHeight and the tab rises to half stroke.
                            // With X 50, TabWidth 20, TabHeight 8, corner radius 4 and stroke 2,
                            // the path goes from (offset, 8) to (40, 8), (40, 5), arc to (44, 1),
                            // (56, 1), arc to (60, 5), (60, 8), and ends at (width, 8).
                            startPoint = new Point(offset, TabHeight);
                            lineSegmentLeft = new Point(ConnectorPoint.X - tabWidthHalf, TabHeight);
                            startLineTopLeft = new Point(ConnectorPoint.X - tabWidthHalf, strokeThicknessHalf + TabCornerRadius);
                            arcRadiusLeft = new Point(ConnectorPoint.X - tabWidthHalf + TabCornerRadius, strokeThicknessHalf);
                            startLineTopRight = new Point(ConnectorPoint.X + tabWidthHalf - TabCornerRadius, strokeThicknessHalf);
                            arcRadiusRight = new Point(ConnectorPoint.X + tabWidthHalf, strokeThicknessHalf + TabCornerRadius);
                            lineSegmentRight = new Point(ConnectorPoint.X + tabWidthHalf, TabHeight);
                            endPoint = new Point(elementWidth, TabHeight);
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Down)
                        {
                            // Down keeps the default line at y = half stroke and moves only the
                            // tab points, which reach down to y = TabHeight.
                            lineSegmentLeft = new Point(ConnectorPoint.X - tabWidthHalf, strokeThicknessHalf);
                            startLineTopLeft = new Point(ConnectorPoint.X - tabWidthHalf, TabHeight - TabCornerRadius);
                            arcRadiusLeft = new Point(ConnectorPoint.X - tabWidthHalf + TabCornerRadius, TabHeight);
                            startLineTopRight = new Point(ConnectorPoint.X + tabWidthHalf - TabCornerRadius, TabHeight);
                            arcRadiusRight = new Point(ConnectorPoint.X + tabWidthHalf, TabHeight - TabCornerRadius);
                            lineSegmentRight = new Point(ConnectorPoint.X + tabWidthHalf, strokeThicknessHalf);
                        }
                    }
                }
                if (CurrentOrientation == Orientation.Vertical && (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right))
                {
                    if (IsConnectorPointValid)
                    {
                        if (ConnectorDirection == SiEConnectorDirection.Left)
                        {
                            // Left: the line sits at x = TabWidth and the tab reaches out to x =
                            // 0, centred on ConnectorPoint.Y with TabHeight as its extent along
                            // the line.
                            startPoint = new Point(TabWidth, offset);
                            lineSegmentLeft = new Point(TabWidth, ConnectorPoint.Y - tabHeightHalf);
                            startLineTopLeft = new Point(TabCornerRadius, ConnectorPoint.Y - tabHeightHalf);
                            arcRadiusLeft = new Point(0, ConnectorPoint.Y - tabHeightHalf + TabCornerRadius);
                            startLineTopRight = new Point(0, ConnectorPoint.Y + tabHeightHalf - TabCornerRadius);
                            arcRadiusRight = new Point(TabCornerRadius, ConnectorPoint.Y + tabHeightHalf);
                            lineSegmentRight = new Point(TabWidth, ConnectorPoint.Y + tabHeightHalf);
                            endPoint = new Point(TabWidth, elementHeight);
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Right)
                        {
                            // Right keeps the default line at x = half stroke; the tab reaches out
                            // to x = TabWidth.
                            lineSegmentLeft = new Point(strokeThicknessHalf, ConnectorPoint.Y - tabHeightHalf);
                            startLineTopLeft = new Point(TabWidth - TabCornerRadius, ConnectorPoint.Y - tabHeightHalf);
                            arcRadiusLeft = new Point(TabWidth, ConnectorPoint.Y - tabHeightHalf + TabCornerRadius);
                            startLineTopRight = new Point(TabWidth, ConnectorPoint.Y + tabHeightHalf - TabCornerRadius);
                            arcRadiusRight = new Point(TabWidth - TabCornerRadius, ConnectorPoint.Y + tabHeightHalf);
                            lineSegmentRight = new Point(strokeThicknessHalf, ConnectorPoint.Y + tabHeightHalf);
                        }
                    }
                }


                // Segments go in a fixed order: to the tab's first side, along that side, corner
                // arc, across the tip, second corner arc, back along the other side, then on to
                // the end of the line.
                clippedArc.Add(new LineSegment(lineSegmentLeft, true));
                clippedArc.Add(new LineSegment(startLineTopLeft, true));
                // Up and Right turn clockwise and Down and Left counterclockwise, following the
                // way the path bends around the tab. For any other direction no arcs are added and
                // only the straight segments remain.
                if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    var arcLeft = new ArcSegment(arcRadiusLeft, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Clockwise, true);
                    clippedArc.Add(arcLeft);
                }
                else if (ConnectorDirection == SiEConnectorDirection.Down || ConnectorDirection == SiEConnectorDirection.Left)
                {
                    var arcLeft = new ArcSegment(arcRadiusLeft, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Counterclockwise, true);
                    clippedArc.Add(arcLeft);
                }
                clippedArc.Add(new LineSegment(startLineTopRight, true));
                if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Right)
                {
                    var arcRight = new ArcSegment(arcRadiusRight, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Clockwise, true);
                    clippedArc.Add(arcRight);
                }
                else if (ConnectorDirection == SiEConnectorDirection.Down || ConnectorDirection == SiEConnectorDirection.Left)
                {
                    var arcRight = new ArcSegment(arcRadiusRight, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Counterclockwise, true);
                    clippedArc.Add(arcRight);
                }
                clippedArc.Add(new LineSegment(lineSegmentRight, true));
                clippedArc.Add(new LineSegment(endPoint, true));

                // isClosed is false, so for None the outline stays an open stroke and the
                // transparent brush has nothing to paint.
                var pathFigure = new PathFigure(startPoint, clippedArc, false);

                pathGeometry.Figures.Add(pathFigure);
            }
            else
            {
                // Filled strategies produce an empty geometry until ConnectorPoint has real
                // coordinates.
                if (IsConnectorPointValid)
                {
                    // The distance the outline is pushed inside the element, and the depth of the
                    // fill band. RadialGlow always uses MaxGlowRadius. Flat and FlatInvert use it
                    // only for Down and Right, where it has been coerced to the tab depth, and use
                    // 0 otherwise.
                    var currentRadius = 0d;
                    if (CurrentShapeFillStrategy == SiESeparatorFillStrategy.RadialGlow || ConnectorDirection == SiEConnectorDirection.Down || ConnectorDirection == SiEConnectorDirection.Right)
                        currentRadius = MaxGlowRadius;

                    // direction1 and direction2 are the two corners of the closing edge. After
                    // endPoint the path goes to direction2, then to direction1, and then closes
                    // back to startPoint.
                    Point startPoint, lineSegmentLeft, startLineTopLeft, arcRadiusLeft, startLineTopRight, arcRadiusRight, lineSegmentRight, endPoint,
                          direction1, direction2;
                    if (CurrentOrientation == Orientation.Horizontal)
                    {
                        // Up: the outline has the same shape as in the open case, with the line at
                        // y = TabHeight.
                        if (ConnectorDirection == SiEConnectorDirection.Up)
                        {
                            startPoint = new Point(offset, TabHeight);
                            lineSegmentLeft = new Point(ConnectorPoint.X - tabWidthHalf, TabHeight);
                            startLineTopLeft = new Point(ConnectorPoint.X - tabWidthHalf, TabCornerRadius + strokeThicknessHalf);
                            arcRadiusLeft = new Point(ConnectorPoint.X - tabWidthHalf + TabCornerRadius, strokeThicknessHalf);
                            startLineTopRight = new Point(ConnectorPoint.X + tabWidthHalf - TabCornerRadius, strokeThicknessHalf);
                            arcRadiusRight = new Point(ConnectorPoint.X + tabWidthHalf, TabCornerRadius + strokeThicknessHalf);
                            lineSegmentRight = new Point(ConnectorPoint.X + tabWidthHalf, TabHeight);
                            endPoint = new Point(elementWidth, TabHeight);
                            // Flat or RadialGlow put the closing edge below the line at TabHeight
                            // + currentRadius. For Flat Up, currentRadius is 0, so the edge lies
                            // on the line and only the tab is filled. For RadialGlow with radius
                            // 80, the band runs from y = TabHeight to TabHeight + 80.
                            if (CurrentShapeFillStrategy != SiESeparatorFillStrategy.FlatInvert)
                            {
                                direction1 = new Point(offset, TabHeight + currentRadius);
                                direction2 = new Point(elementWidth, TabHeight + currentRadius);
                            }
                            else
                            {
                                // FlatInvert puts the closing edge FlatInvertOffset beyond the tab
                                // tip, so the filled area is the band on the tab's side with the
                                // tab cut out. With TabHeight 5, half stroke 0 and offset 10, it
                                // fills y = -10 to y = 5 around the notch.
                                direction1 = new Point(offset, strokeThicknessHalf - FlatInvertOffset);
                                direction2 = new Point(elementWidth, strokeThicknessHalf - FlatInvertOffset);
                            }
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Down)
                        {
                            // Down: everything shifts by currentRadius, so the line sits at half
                            // stroke + currentRadius and the tab reaches TabHeight +
                            // currentRadius.
                            startPoint = new Point(offset, strokeThicknessHalf + currentRadius);
                            lineSegmentLeft = new Point(ConnectorPoint.X - tabWidthHalf, strokeThicknessHalf + currentRadius);
                            startLineTopLeft = new Point(ConnectorPoint.X - tabWidthHalf, TabHeight - TabCornerRadius + currentRadius);
                            arcRadiusLeft = new Point(ConnectorPoint.X - tabWidthHalf + TabCornerRadius, TabHeight + currentRadius);
                            startLineTopRight = new Point(ConnectorPoint.X + tabWidthHalf - TabCornerRadius, TabHeight + currentRadius);
                            arcRadiusRight = new Point(ConnectorPoint.X + tabWidthHalf, TabHeight - TabCornerRadius + currentRadius);
                            lineSegmentRight = new Point(ConnectorPoint.X + tabWidthHalf, strokeThicknessHalf + currentRadius);
                            endPoint = new Point(elementWidth, strokeThicknessHalf + currentRadius);
                            // Flat and RadialGlow close at y = TabHeight. For Flat, currentRadius
                            // equals TabHeight after coercion. With TabHeight 5 and half stroke 0,
                            // the line is at 5, the tab reaches 10 and the closing edge lies on
                            // the line, so only the tab is filled. With RadialGlow 80, the band
                            // spans y = 5 to 80.
                            if (CurrentShapeFillStrategy != SiESeparatorFillStrategy.FlatInvert)
                            {
                                direction1 = new Point(offset, TabHeight);
                                direction2 = new Point(elementWidth, TabHeight);
                            }
                            else
                            {
                                // FlatInvert closes FlatInvertOffset past the shifted tab tip, on
                                // the tab's side of the line.
                                direction1 = new Point(offset, strokeThicknessHalf + currentRadius + TabHeight + FlatInvertOffset);
                                direction2 = new Point(elementWidth, strokeThicknessHalf + currentRadius + TabHeight + FlatInvertOffset);
                            }
                        }
                        else
                        {
                            // No direction: a straight line at half stroke with the band reaching
                            // currentRadius toward negative y. For the Flat strategies that radius
                            // is 0 and the figure has no area.
                            startPoint = new Point(offset, strokeThicknessHalf);
                            lineSegmentLeft = new Point(0, strokeThicknessHalf);
                            startLineTopLeft = new Point(0, strokeThicknessHalf);
                            arcRadiusLeft = new Point(0, strokeThicknessHalf);
                            startLineTopRight = new Point(0, strokeThicknessHalf);
                            arcRadiusRight = new Point(0, strokeThicknessHalf);
                            lineSegmentRight = new Point(0, strokeThicknessHalf);
                            endPoint = new Point(elementWidth, strokeThicknessHalf);

                            direction1 = new Point(offset, strokeThicknessHalf - currentRadius);
                            direction2 = new Point(elementWidth, strokeThicknessHalf - currentRadius);
                        }
                    }
                    else
                    {
                        // Left: the line sits at x = TabWidth and the tab reaches out to x = 0.
                        // The plain closing edge lies currentRadius to the right of the line, and
                        // the inverted edge lies FlatInvertOffset left of the tip.
                        if (ConnectorDirection == SiEConnectorDirection.Left)
                        {
                            startPoint = new Point(TabWidth, offset);
                            lineSegmentLeft = new Point(TabWidth, ConnectorPoint.Y - tabHeightHalf);
                            startLineTopLeft = new Point(TabCornerRadius, ConnectorPoint.Y - tabHeightHalf);
                            arcRadiusLeft = new Point(0, ConnectorPoint.Y - tabHeightHalf + TabCornerRadius);
                            startLineTopRight = new Point(0, ConnectorPoint.Y + tabHeightHalf - TabCornerRadius);
                            arcRadiusRight = new Point(TabCornerRadius, ConnectorPoint.Y + tabHeightHalf);
                            lineSegmentRight = new Point(TabWidth, ConnectorPoint.Y + tabHeightHalf);
                            endPoint = new Point(TabWidth, elementHeight);

                            if (CurrentShapeFillStrategy != SiESeparatorFillStrategy.FlatInvert)
                            {
                                direction1 = new Point(TabWidth + currentRadius, offset);
                                direction2 = new Point(TabWidth + currentRadius, elementHeight);
                            }
                            else
                            {
                                direction1 = new Point(-FlatInvertOffset, offset);
                                direction2 = new Point(-FlatInvertOffset, elementHeight);
                            }
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Right)
                        {
                            // Right: the outline shifts by currentRadius. The plain closing edge
                            // lies at x = TabWidth, and the inverted edge lies FlatInvertOffset
                            // past the shifted tip.
                            startPoint = new Point(strokeThicknessHalf + currentRadius, offset);
                            lineSegmentLeft = new Point(strokeThicknessHalf + currentRadius, ConnectorPoint.Y - tabHeightHalf);
                            startLineTopLeft = new Point(TabWidth - TabCornerRadius + currentRadius, ConnectorPoint.Y - tabHeightHalf);
                            arcRadiusLeft = new Point(TabWidth + currentRadius, ConnectorPoint.Y - tabHeightHalf + TabCornerRadius);
                            startLineTopRight = new Point(TabWidth + currentRadius, ConnectorPoint.Y + tabHeightHalf - TabCornerRadius);
                            arcRadiusRight = new Point(TabWidth - TabCornerRadius + currentRadius, ConnectorPoint.Y + tabHeightHalf);
                            lineSegmentRight = new Point(strokeThicknessHalf + currentRadius, ConnectorPoint.Y + tabHeightHalf);
                            endPoint = new Point(strokeThicknessHalf + currentRadius, elementHeight);

                            if (CurrentShapeFillStrategy != SiESeparatorFillStrategy.FlatInvert)
                            {
                                direction1 = new Point(TabWidth, offset);
                                direction2 = new Point(TabWidth, elementHeight);
                            }
                            else
                            {
                                direction1 = new Point(strokeThicknessHalf + currentRadius + TabWidth + FlatInvertOffset, offset);
                                direction2 = new Point(strokeThicknessHalf + currentRadius + TabWidth + FlatInvertOffset, elementHeight);
                            }
                        }
                        else
                        {
                            // No direction on a vertical separator: a straight line at x = half
                            // stroke with the band reaching currentRadius toward negative x.
                            startPoint = new Point(strokeThicknessHalf, offset);
                            lineSegmentLeft = new Point(strokeThicknessHalf, 0);
                            startLineTopLeft = new Point(strokeThicknessHalf, 0);
                            arcRadiusLeft = new Point(strokeThicknessHalf, 0);
                            startLineTopRight = new Point(strokeThicknessHalf, 0);
                            arcRadiusRight = new Point(strokeThicknessHalf, 0);
                            lineSegmentRight = new Point(strokeThicknessHalf, 0);
                            endPoint = new Point(strokeThicknessHalf, elementHeight);

                            direction1 = new Point(strokeThicknessHalf - currentRadius, offset);
                            direction2 = new Point(strokeThicknessHalf - currentRadius, elementHeight);
                        }
                    }

                    // Uses the same segment and arc order as the open outline, so the tab shape is
                    // identical in both modes.
                    clippedArc.Add(new LineSegment(lineSegmentLeft, true));
                    clippedArc.Add(new LineSegment(startLineTopLeft, true));
                    if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Right)
                    {
                        var arcLeft = new ArcSegment(arcRadiusLeft, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Clockwise, true);
                        clippedArc.Add(arcLeft);
                    }
                    else if (ConnectorDirection == SiEConnectorDirection.Down || ConnectorDirection == SiEConnectorDirection.Left)
                    {
                        var arcLeft = new ArcSegment(arcRadiusLeft, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Counterclockwise, true);
                        clippedArc.Add(arcLeft);
                    }
                    clippedArc.Add(new LineSegment(startLineTopRight, true));
                    if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Right)
                    {
                        var arcRight = new ArcSegment(arcRadiusRight, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Clockwise, true);
                        clippedArc.Add(arcRight);
                    }
                    else if (ConnectorDirection == SiEConnectorDirection.Down || ConnectorDirection == SiEConnectorDirection.Left)
                    {
                        var arcRight = new ArcSegment(arcRadiusRight, new Size(TabCornerRadius, TabCornerRadius), 90, false, SweepDirection.Counterclockwise, true);
                        clippedArc.Add(arcRight);
                    }
                    clippedArc.Add(new LineSegment(lineSegmentRight, true));
                    clippedArc.Add(new LineSegment(endPoint, true));
                    // The two closing segments run back along the far edge. With isClosed true the
                    // figure returns to startPoint and can be filled.
                    clippedArc.Add(new LineSegment(direction2, true));
                    clippedArc.Add(new LineSegment(direction1, true));

                    var pathFigure = new PathFigure(startPoint, clippedArc, true);

                    pathGeometry.Figures.Add(pathFigure);
                }
            }

            return pathGeometry;
        }

        /// <summary>
        /// Centre of the tab in element coordinates. Only X is read for horizontal and only Y for
        /// vertical, but validity requires both to be numbers. The default (NaN, NaN) means no tab.
        /// </summary>
        public static readonly DependencyProperty ConnectorPointProperty = DependencyProperty.Register("ConnectorPoint", typeof(Point),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                new Point(double.NaN, double.NaN),
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                ConnectorPointPropertyChanged,
                ConnectorPointCoerceValue)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt den Offset des Connectors auf Basis der ConnectorDirection.")]
        public Point ConnectorPoint
        {
            get { return (Point)GetValue(ConnectorPointProperty); }
            set { SetValue(ConnectorPointProperty, value); }
        }

        /// <summary>
        /// Keeps IsConnectorPointValid in step with the point. SetCurrentValue changes the value
        /// without replacing a binding or style value. For example, (12, NaN) gives false.
        /// </summary>
        private static void ConnectorPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue is Point)
            {
                var value = (Point)args.NewValue;
                if (!Double.IsNaN(value.X) && !Double.IsNaN(value.Y))
                    c.SetCurrentValue(IsConnectorPointValidProperty, true);
                else
                    c.SetCurrentValue(IsConnectorPointValidProperty, false);
            }
        }

        /// <summary>
        /// Returns the value unchanged, so the CoerceValue calls on ConnectorPoint elsewhere
        /// re-evaluate the base value.
        /// </summary>
        private static object ConnectorPointCoerceValue(DependencyObject sender, object baseValue)
        {
            return baseValue;
        }


        /// <summary>
        /// The side the tab points to. The coerce callback keeps only directions that fit the
        /// current orientation.
        /// </summary>
        public static readonly DependencyProperty ConnectorDirectionProperty = DependencyProperty.Register("ConnectorDirection", typeof(SiEConnectorDirection),
            typeof(SiCSeparatorTabShape), new FrameworkPropertyMetadata(
                SiEConnectorDirection.None,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                ConnectorDirectionPropertyChanged,
                ConnectorDirectionCoerceValue)
        );

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt die Position eines Connectors (wie z.B. ein Nubsi).")]
        public SiEConnectorDirection ConnectorDirection
        {
            get { return (SiEConnectorDirection)GetValue(ConnectorDirectionProperty); }
            set { SetValue(ConnectorDirectionProperty, value); }
        }

        /// <summary>
        /// Runs with the coerced direction. Since CalcShapeMargins handles only Up, Down, Left and
        /// Right, a direction reduced to None leaves the companion margins as they were.
        /// </summary>
        private static void ConnectorDirectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var c = sender as SiCSeparatorTabShape;
            if (c != null && args.NewValue != null)
            {
                c.CoerceValue(ConnectorPointProperty);
                c.CalcShapeMargins();
            }
        }

        /// <summary>
        /// On a horizontal separator, Auto, Left and Right become None. On a vertical one, Auto, Up
        /// and Down become None. Other values pass through. The base value keeps what was set, so
        /// re-coercion after an orientation change can bring it back.
        /// </summary>
        private static object ConnectorDirectionCoerceValue(DependencyObject sender, object baseValue)
        {
            var value = baseValue;

            var c = sender as SiCSeparatorTabShape;
            if (c != null && baseValue != null)
            {
                var enumValue = (SiEConnectorDirection)baseValue;

                if (c.CurrentOrientation == Orientation.Horizontal)
                {
                    switch (enumValue)
                    {
                        case SiEConnectorDirection.Auto:
                        case SiEConnectorDirection.Left:
                        case SiEConnectorDirection.Right:
                            value = SiEConnectorDirection.None;
                            break;
                    }
                }
                else if (c.CurrentOrientation == Orientation.Vertical)
                {
                    switch (enumValue)
                    {
                        case SiEConnectorDirection.Auto:
                        case SiEConnectorDirection.Up:
                        case SiEConnectorDirection.Down:
                            value = SiEConnectorDirection.None;
                            break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Raised only through the protected helpers below; nothing in this class calls them.
        /// </summary>
        public event EventHandler Disconnected;

        public event EventHandler PositionChanged;

        /// <summary>
        /// Copies the delegate to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null to invoke.
        /// </summary>
        protected void RaisePositionChanged()
        {
            var handler = PositionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseDisconnected()
        {
            var handler = Disconnected;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets FirstShapeMargin and SecondShapeMargin to the tab depth on the tab's side, with
        /// half-unit differences between the two. For example, Down with TabHeight 5 gives first
        /// (0, 0, 0, -4.5) and second (0, 1, 0, -5.5). Any other direction leaves both unchanged.
        /// </summary>
        private void CalcShapeMargins()
        {
            if (ConnectorDirection == SiEConnectorDirection.Down)
            {
                FirstShapeMargin = new Thickness(0, 0, 0, -TabHeight + 0.5);
                SecondShapeMargin = new Thickness(0, 1, 0, -TabHeight - 0.5);
            }
            else if (ConnectorDirection == SiEConnectorDirection.Up)
            {
                FirstShapeMargin = new Thickness(0, -TabHeight - 0.5, 0, 0);
                SecondShapeMargin = new Thickness(0, -TabHeight + 0.5, 0, 0);
            }
            else if (ConnectorDirection == SiEConnectorDirection.Left)
            {
                // Left and Right use TabWidth instead. For example, Left with TabWidth 5 gives a
                // first left margin of -5.5 and a second of -4.5.
                FirstShapeMargin = new Thickness(-TabWidth - 0.5, 0, 0, 0);
                SecondShapeMargin = new Thickness(-TabWidth + 0.5, 0, 0, 0);
            }
            else if (ConnectorDirection == SiEConnectorDirection.Right)
            {
                FirstShapeMargin = new Thickness(0, 0, -TabWidth + 0.5, 0);
                SecondShapeMargin = new Thickness(1, 0, -TabWidth - 0.5, 0);
            }
        }
    }
}

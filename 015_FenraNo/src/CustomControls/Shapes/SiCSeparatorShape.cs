/*
 * Draws a straight separator as a WPF shape that can carry a triangular arrow at ConnectorPoint,
 * either as an open stroked outline or, under the Flat or RadialGlow fill strategy, as a closed
 * unstroked figure filled with a solid colour or a radial glow. All settings are dependency
 * properties. Their change callbacks and the OnPropertyChanged override call CoerceValue, and the
 * coercion callbacks derive Fill, Margin, StrokeThickness, MaxGlowRadius and ConnectorDirection
 * from orientation, connector, arrow size and strategy. The ConnectorPoint callback sets
 * IsConnectorPointValid, which gates the arrow and the filled figure. ArrangeOverride stores the
 * size that CreateGeometry uses as the line length.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FenraNo.CustomControls.Shapes
{
    /// <summary>
    /// Zeichnet Separator-Shapes.
    /// </summary>
    public class SiCSeparatorShape : SiCShape, SiIConnectorTarget
    {
        #region Fields

        /// <summary>
        /// Gibt die aktuell übergebene Size wieder.
        /// </summary>
        private Size _currentArrangedSize;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der SiCSeparatorShape-Klasse.
        /// </summary>
        public SiCSeparatorShape() : base()
        {
            // Miter joins keep the arrow's tip and base corners sharp instead of rounded or
            // bevelled.
            StrokeLineJoin = System.Windows.Media.PenLineJoin.Miter;
            // Snapping to device pixels places edges on whole pixels, so a line one pixel thick
            // does not blur across two.
            this.SnapsToDevicePixels = true;
            // The separator takes no mouse hits, so input reaches the elements beneath it, even
            // where negative margins enlarge the area it draws into.
            this.IsHitTestVisible = false;

            // Fields
            _currentArrangedSize = System.Windows.Size.Empty;
        }

        /// <summary>
        /// Instanziert einen neuen Standardkonstruktor für Evvovik-Custom-Controls.
        /// </summary>
        static SiCSeparatorShape()
        {
            // CurrentOrientation
            CurrentOrientationProperty = DependencyProperty.Register("CurrentOrientation",
                typeof(Orientation),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    Orientation.Vertical,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.CurrentOrientationPropertyChanged)));

            // IsConnectorPointValid
            IsConnectorPointValidProperty = DependencyProperty.Register("IsConnectorPointValid",
                typeof(bool),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender));

            // ArrowWidth
            ArrowWidthProperty = DependencyProperty.Register("ArrowWidth",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    5.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ArrowWidthPropertyChanged)));

            // ArrowHeight
            ArrowHeightProperty = DependencyProperty.Register("ArrowHeight",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    5.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ArrowHeightPropertyChanged)));

            // IsShowOnlyArrowBorder
            IsShowOnlyArrowBorderProperty = DependencyProperty.Register("IsShowOnlyArrowBorder",
                typeof(Boolean),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.IsShowOnlyArrowBorderPropertyChanged)));

            // CurrentArrowFillStrategy
            CurrentArrowFillStrategyProperty = DependencyProperty.Register("CurrentArrowFillStrategy",
                typeof(SiESeparatorFillStrategy),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    SiESeparatorFillStrategy.None,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.CurrentArrowFillStrategyPropertyChanged)));

            // ArrowFillColor
            ArrowFillColorProperty = DependencyProperty.Register("ArrowFillColor",
                typeof(Color),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    Color.FromArgb((byte)64, (byte)255, (byte)255, (byte)255),
                    new PropertyChangedCallback(SiCSeparatorShape.ArrowFillColorPropertyChanged)));

            // MaxGlowRadius
            MaxGlowRadiusProperty = DependencyProperty.Register("MaxGlowRadius",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    80.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.MaxGlowRadiusPropertyChanged),
                    new CoerceValueCallback(SiCSeparatorShape.MaxGlowRadiusCoerceValue)));

            // MaxGlowSpread
            MaxGlowSpreadProperty = DependencyProperty.Register("MaxGlowSpread",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.MaxGlowSpreadPropertyChanged)));

            // ClippingWidth
            ClippingWidthProperty = DependencyProperty.Register("ClippingWidth",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    Double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ClippingWidthPropertyChanged)));

            // ClippingHeight
            ClippingHeightProperty = DependencyProperty.Register("ClippingHeight",
                typeof(Double),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    Double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ClippingHeightPropertyChanged)));

            // ConnectorPoint
            ConnectorPointProperty = DependencyProperty.Register("ConnectorPoint",
                typeof(Point),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    new Point(Double.NaN, Double.NaN),
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ConnectorPointPropertyChanged),
                    new CoerceValueCallback(SiCSeparatorShape.ConnectorPointCoerceValue)));

            // ConnectorDirection
            ConnectorDirectionProperty = DependencyProperty.Register("ConnectorDirection",
                typeof(SiEConnectorDirection),
                typeof(SiCSeparatorShape), new FrameworkPropertyMetadata(
                    SiEConnectorDirection.None,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(SiCSeparatorShape.ConnectorDirectionPropertyChanged),
                    new CoerceValueCallback(SiCSeparatorShape.ConnectorDirectionCoerceValue)));

            // Fill
            Shape.FillProperty.OverrideMetadata(
                typeof(SiCSeparatorShape),
                new FrameworkPropertyMetadata(
                    null,
                    new CoerceValueCallback(SiCSeparatorShape.FillCoerceValue)));

            // Margin
            FrameworkElement.MarginProperty.OverrideMetadata(
                typeof(SiCSeparatorShape),
                new FrameworkPropertyMetadata(
                    null,
                    new CoerceValueCallback(SiCSeparatorShape.MarginCoerceValue)));

            // StrokeThickness
            Shape.StrokeThicknessProperty.OverrideMetadata(
                typeof(SiCSeparatorShape),
                new FrameworkPropertyMetadata(
                    null,
                    new CoerceValueCallback(SiCSeparatorShape.StrokeThicknessCoerceValue)));
        }
        #endregion

        #region CurrentOrientation

        /// <summary>
        /// Gibt den Identifikator der CurrentOrientation-Property wieder.
        /// </summary>
        public static readonly DependencyProperty CurrentOrientationProperty;

        /// <summary>
        /// Gibt die Ausrichtung des Separators zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Ausrichtung des Separators. " +
        "Default ist Vertical.")]
        public Orientation CurrentOrientation
        {
            // Defaults to Vertical. A change re-runs measure, arrange and render. Through the
            // callback below and OnPropertyChanged, it also re-coerces ConnectorDirection, Margin
            // and Fill, because each of them depends on the orientation.
            get { return (Orientation)GetValue(CurrentOrientationProperty); }
            // Setting Horizontal while ConnectorDirection is Left or Right keeps the stored
            // direction but coerces its effective value to None.
            set { SetValue(CurrentOrientationProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter CurrentOrientation aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void CurrentOrientationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The callback is static and shared by every instance, so the sender is cast back to
            // the separator before its derived values are touched.
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            // A boxed Orientation is never null, so in practice only the cast can make this test
            // fail.
            if (element != null && args.NewValue != null)
            {
                // ConnectorPoint and ConnectorDirection are coerced first. Margin and Fill,
                // coerced next, then read the direction already adjusted for the new orientation;
                // for example, Left on a now horizontal separator reads as None.
                element.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
                // Coercing the direction here turns a direction that does not fit the new
                // orientation into None before anything else reads it.
                element.CoerceValue(SiCSeparatorShape.ConnectorDirectionProperty);
                element.CoerceValue(SiCSeparatorShape.MarginProperty);
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }
        #endregion

        #region IsConnectorPointValid

        /// <summary>
        /// Gibt den Identifikator der IsConnectorPointValid-Property wieder.
        /// </summary>
        public static readonly DependencyProperty IsConnectorPointValidProperty;

        /// <summary>
        /// Gibt an, ob der ConnectorPoint gültig ist.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Ausrichtung des Separators. " +
        "Default ist Vertical.")]
        public Boolean IsConnectorPointValid
        {
            // Defaults to false. It is written only through SetCurrentValue in the ConnectorPoint
            // change callback, and true means both coordinates of ConnectorPoint are numbers.
            get { return (Boolean)GetValue(IsConnectorPointValidProperty); }
            // The private setter stops outside code from writing the flag directly; it can still
            // be read and bound.
            private set { SetValue(IsConnectorPointValidProperty, value); }
        }
        #endregion

        #region ArrowWidth

        /// <summary>
        /// Gibt den Identifikator der ArrowWidth-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty;

        /// <summary>
        /// Gibt die Breite des Pfeils zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Breite des Pfeils, der in den Separator gezeichnet werden kann. Der Default ist 5 Pixel.")]
        public Double ArrowWidth
        {
            // Defaults to 5. ArrowWidth is the arrow's extent along a horizontal line and its
            // depth out of a vertical one, so it feeds the fill, the margins and, under Flat, the
            // glow radius.
            get { return (Double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ArrowWidth aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ArrowWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            // Same guard as in the orientation callback: only a sender of another type fails it.
            if (element != null && args.NewValue != null)
            {
                // This re-coerces everything derived from the arrow size. Under Flat, a vertical
                // separator's glow radius equals ArrowWidth, and the margin and fill follow from
                // that radius.
                element.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
                element.CoerceValue(SiCSeparatorShape.FillProperty);
                // Fill is coerced before MaxGlowRadius here. A changed radius, however, re-coerces
                // Fill and Margin again through its own callback and OnPropertyChanged, so the
                // final fill uses the new radius.
                element.CoerceValue(SiCSeparatorShape.MaxGlowRadiusProperty);
                element.CoerceValue(SiCSeparatorShape.MarginProperty);
            }
        }
        #endregion

        #region ArrowHeight

        /// <summary>
        /// Gibt den Identifikator der ArrowHeight-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty;

        /// <summary>
        /// Gibt die Höhe des Pfeils zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Höhe des Pfeils, der in den Separator gezeichnet werden kann. Der Default ist 5 Pixel.")]
        public Double ArrowHeight
        {
            // Defaults to 5. ArrowHeight is the arrow's depth out of a horizontal line and its
            // extent along a vertical one.
            get { return (Double)GetValue(ArrowHeightProperty); }
            set { SetValue(ArrowHeightProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ArrowHeight aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ArrowHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Same set as for ArrowWidth. Under Flat on a horizontal separator the glow radius
                // becomes ArrowHeight, for example 8 when ArrowHeight is 8, and the margins grow
                // with it.
                element.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
                element.CoerceValue(SiCSeparatorShape.FillProperty);
                element.CoerceValue(SiCSeparatorShape.MaxGlowRadiusProperty);
                element.CoerceValue(SiCSeparatorShape.MarginProperty);
            }
        }
        #endregion

        #region IsShowOnlyArrowBorder

        /// <summary>
        /// Gibt den Identifikator der IsShowOnlyArrowBorder-Property wieder.
        /// </summary>
        public static readonly DependencyProperty IsShowOnlyArrowBorderProperty;

        /// <summary>
        /// Gibt an, ob nur der Rand des Pfeils gezeichnet wird.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt ob nur des 'Primary und Secondary - Shape' des Pfeils, der in den Separator gezeichnet werden kann. Der Default ist false.")]
        public Boolean IsShowOnlyArrowBorder
        {
            // Defaults to false. Only the None fill strategy reads it: the open outline then
            // starts and ends at the arrow's base corners, so the two arrow sides are drawn
            // without the rest of the line.
            get { return (Boolean)GetValue(IsShowOnlyArrowBorderProperty); }
            set { SetValue(IsShowOnlyArrowBorderProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter IsShowOnlyArrowBorder aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void IsShowOnlyArrowBorderPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Only ConnectorPoint is re-coerced here. The property is registered to affect
                // measure and render, which is how the outline reacts to the change.
                element.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
            }
        }
        #endregion

        #region CurrentArrowFillStrategy

        /// <summary>
        /// Gibt den Identifikator der CurrentArrowFillStrategy-Property wieder.
        /// </summary>
        public static readonly DependencyProperty CurrentArrowFillStrategyProperty;

        /// <summary>
        /// Gibt die Füllstrategie des Pfeils zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Strategy mit der der Pfeil (Nubsi) gefüllt werden soll.")]
        public SiESeparatorFillStrategy CurrentArrowFillStrategy
        {
            // Defaults to None. Switching between None and a fill moves CreateGeometry from an
            // open outline to a closed filled figure, and re-coerces stroke thickness, margin and
            // fill.
            get { return (SiESeparatorFillStrategy)GetValue(CurrentArrowFillStrategyProperty); }
            set { SetValue(CurrentArrowFillStrategyProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter CurrentArrowFillStrategy aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void CurrentArrowFillStrategyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Stroke thickness is coerced first. With any fill it is forced to 0; with None
                // the caller's thickness returns, because coercion starts again from the base
                // value.
                element.CoerceValue(Shape.StrokeThicknessProperty);
                // Margin switches between the caller's value under None and the negative margins
                // computed for a filled figure.
                element.CoerceValue(SiCSeparatorShape.MarginProperty);
                // Fill switches among transparent, the solid colour and the glow according to the
                // new strategy.
                element.CoerceValue(Shape.FillProperty);
            }
        }
        #endregion

        #region ArrowFillColor

        /// <summary>
        /// Gibt den Identifikator der ArrowFillColor-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ArrowFillColorProperty;

        /// <summary>
        /// Gibt die Füllfarbe des Pfeils zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der die Farbe des Pfeils festlegt. Default ist White.")]
        public Color ArrowFillColor
        {
            // Defaults to white at an alpha of 64 out of 255. It is the Flat fill colour and the
            // centre colour of the glow; its registration has no layout flags, so a change reaches
            // the drawing through the re-coerced Fill.
            get { return (Color)GetValue(ArrowFillColorProperty); }
            set { SetValue(ArrowFillColorProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ArrowFillColor aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ArrowFillColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // FillCoerceValue builds a new brush from the colour on each coercion rather than
                // altering the previous one.
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }
        #endregion

        #region MaxGlowRadius

        /// <summary>
        /// Gibt den Identifikator der MaxGlowRadius-Property wieder.
        /// </summary>
        public static readonly DependencyProperty MaxGlowRadiusProperty;

        /// <summary>
        /// Gibt den maximalen Radius des Glows zurück oder legt ihn fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der den maximalen Radius des Separator-Glows festlegt. Default ist 80.")]
        public Double MaxGlowRadius
        {
            // Defaults to 80 and is coerced: under Flat it is replaced by ArrowHeight or
            // ArrowWidth, otherwise the set value is kept. It sets the depth of the band beside
            // the line, the glow's cross radius and the margins.
            get { return (Double)GetValue(MaxGlowRadiusProperty); }
            set { SetValue(MaxGlowRadiusProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter MaxGlowRadius aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void MaxGlowRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Margin and Fill both read the radius, so they are recomputed after it changes;
                // for example, the centre of a Down glow moves with MaxGlowRadius + ArrowHeight.
                element.CoerceValue(SiCSeparatorShape.MarginProperty);
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }

        /// <summary>
        /// Wird bei geforcter MaxGlowRadius aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object MaxGlowRadiusCoerceValue(DependencyObject sender, object baseValue)
        {
            // baseValue is the value set on the property, boxed as Double according to its
            // registration.
            Double value = (Double)baseValue;
            SiCSeparatorShape _element = sender as SiCSeparatorShape;

            // Under Flat the band is exactly as deep as the arrow: a horizontal separator with
            // ArrowHeight 5 gets MaxGlowRadius 5 even when 80 was set. RadialGlow and None keep
            // the set value.
            if (_element != null && _element.CurrentArrowFillStrategy == SiESeparatorFillStrategy.Flat)
            {
                // Both members of Orientation are handled: the arrow's depth is ArrowHeight on a
                // horizontal line and ArrowWidth on a vertical one.
                switch (_element.CurrentOrientation)
                {
                    case Orientation.Horizontal:
                        value = _element.ArrowHeight;
                        break;
                    case Orientation.Vertical:
                        value = _element.ArrowWidth;
                        break;
                }
            }

            // Because coercion starts from the base value, coercing again after the strategy
            // leaves Flat restores the radius the caller set.
            return value;
        }
        #endregion

        #region MaxGlowSpread

        /// <summary>
        /// Gibt den Identifikator der MaxGlowSpread-Property wieder.
        /// </summary>
        public static readonly DependencyProperty MaxGlowSpreadProperty;

        /// <summary>
        /// Gibt die maximale Ausdehnung des Glows zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt einen Wert, der die maximale Ausdehnung des Separator-Glows festlegt. Default ist 0 (so breit wie der Separator).")]
        public Double MaxGlowSpread
        {
            // Defaults to 0. A value above 0 caps the glow radius along the line; 0 or less leaves
            // that radius limited only by the distance to the nearer end.
            get { return (Double)GetValue(MaxGlowSpreadProperty); }
            set { SetValue(MaxGlowSpreadProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter MaxGlowSpread aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void MaxGlowSpreadPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Only Fill reads the spread, so only Fill is re-coerced.
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }
        #endregion

        #region ClippingWidth

        /// <summary>
        /// Gibt den Identifikator der ClippingWidth-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ClippingWidthProperty;

        /// <summary>
        /// Gibt die für den Glow herangezogene Breite zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Double ClippingWidth
        {
            // Defaults to NaN, in which case the glow uses ActualWidth. A number replaces the
            // width used to measure the connector's distance to the far end of a horizontal line.
            get { return (Double)GetValue(ClippingWidthProperty); }
            set { SetValue(ClippingWidthProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ClippingWidth aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ClippingWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Only the glow reads the clipping size, so only Fill is re-coerced.
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }
        #endregion

        #region ClippingHeight

        /// <summary>
        /// Gibt den Identifikator der ClippingHeight-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ClippingHeightProperty;

        /// <summary>
        /// Gibt die für den Glow herangezogene Höhe zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Double ClippingHeight
        {
            // Defaults to NaN, in which case the glow uses ActualHeight. A number replaces the
            // height used for the same distance on a vertical line.
            get { return (Double)GetValue(ClippingHeightProperty); }
            set { SetValue(ClippingHeightProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ClippingHeight aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ClippingHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // As for ClippingWidth, only Fill depends on this value.
                element.CoerceValue(SiCSeparatorShape.FillProperty);
            }
        }
        #endregion

        #region Fill

        /// <summary>
        /// Wird bei geforcter Fill aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object FillCoerceValue(DependencyObject sender, object baseValue)
        {
            // The incoming brush is kept only when the sender is not a separator or the strategy
            // matches none of the three cases; each handled strategy builds a new brush.
            Brush _value = baseValue as Brush;
            SiCSeparatorShape _element = sender as SiCSeparatorShape;

            if (_element != null)
            {
                switch (_element.CurrentArrowFillStrategy)
                {
                    // None: the figure is an open outline drawn by the stroke, so the fill is
                    // transparent.
                    case SiESeparatorFillStrategy.None: _value = new SolidColorBrush(Colors.Transparent);
                        break;
                    // Flat: a solid brush of ArrowFillColor fills the closed figure from
                    // CreateGeometry, that is, the arrow plus a band as deep as the coerced
                    // MaxGlowRadius.
                    case SiESeparatorFillStrategy.Flat: _value = new SolidColorBrush(_element.ArrowFillColor);
                        break;
                    // RadialGlow: a gradient running from ArrowFillColor at the arrow tip to the
                    // same colour fully transparent at the radius. Without a valid ConnectorPoint
                    // there is no tip to centre on, so the fill stays transparent.
                    case SiESeparatorFillStrategy.RadialGlow:

                        if (_element.IsConnectorPointValid == true)
                        {
                            // The centre starts at the origin and is replaced in each direction
                            // branch that does not return early.
                            Point _cCenter = new Point(0, 0);
                            Double _radiusX;
                            Double _radiusY;
                            Color _transformedColor;

                            // Check for horizontal state:
                            if (_element.CurrentOrientation == Orientation.Horizontal)
                            {
                                // Up: the centre sits at the connector's X on the top edge, next
                                // to the arrow tip at halfThickness. Any direction other than Up
                                // or Down returns a transparent brush at once.
                                if (_element.ConnectorDirection == SiEConnectorDirection.Up)
                                {
                                    _cCenter = new Point(_element.ConnectorPoint.X, 0);
                                }
                                else if (_element.ConnectorDirection == SiEConnectorDirection.Down)
                                {
                                    // Down: the centre lies MaxGlowRadius + ArrowHeight below the
                                    // top. CreateGeometry puts the tip of a downward arrow there
                                    // when its clipping margin equals MaxGlowRadius, which it does
                                    // for RadialGlow.
                                    _cCenter = new Point(_element.ConnectorPoint.X, _element.MaxGlowRadius + _element.ArrowHeight);
                                }
                                else { return new SolidColorBrush(Colors.Transparent); }

                                Double _elementWidth = _element.ClippingWidth;

                                // A NaN ClippingWidth falls back to ActualWidth, which is 0 until
                                // the first layout pass.
                                if (Double.IsNaN(_elementWidth) == true) { _elementWidth = _element.ActualWidth; }

                                // The radius is 75 percent of the distance from the connector to
                                // the nearer end, so it stays short of that end. Width 200 and X
                                // 150 give (200 − 150) × 0.75 = 37.5; X 40 gives 40 × 0.75 = 30.
                                if (_element.ConnectorPoint.X > (_elementWidth / 2))
                                {
                                    _radiusX = (_elementWidth - _element.ConnectorPoint.X) * 0.75;
                                    _radiusY = (_elementWidth - _element.ConnectorPoint.X) * 0.75;
                                }
                                else
                                {
                                    _radiusX = (_element.ConnectorPoint.X) * 0.75;
                                    _radiusY = (_element.ConnectorPoint.X) * 0.75;
                                }

                                // A positive MaxGlowSpread caps the radius along the line, and the
                                // radius across the line never exceeds 75 percent of MaxGlowRadius
                                // (60 for the default 80). Width 200, X 150 and spread 20
                                // therefore give RadiusX 20 and RadiusY 37.5.
                                if (_element.MaxGlowSpread > 0) { _radiusX = Math.Min(_element.MaxGlowSpread, _radiusX); }
                                _radiusY = Math.Min(_radiusY, _element.MaxGlowRadius * 0.75);
                            }
                            else
                            {
                                // The vertical case mirrors the horizontal one. Left puts the
                                // centre on the left edge at the connector's Y, and Right puts it
                                // at MaxGlowRadius + ArrowWidth, the tip of a rightward arrow.
                                // Other directions return a transparent brush.
                                if (_element.ConnectorDirection == SiEConnectorDirection.Left)
                                {
                                    _cCenter = new Point(0, _element.ConnectorPoint.Y);
                                }
                                else if (_element.ConnectorDirection == SiEConnectorDirection.Right)
                                {
                                    _cCenter = new Point(_element.MaxGlowRadius + _element.ArrowWidth, _element.ConnectorPoint.Y);
                                }
                                else { return new SolidColorBrush(Colors.Transparent); }

                                Double _elementHeight = _element.ClippingHeight;

                                // A NaN ClippingHeight falls back to ActualHeight.
                                if (Double.IsNaN(_elementHeight) == true) { _elementHeight = _element.ActualHeight; }

                                // Same nearer-end rule along the height: height 100 and Y 30 give
                                // 30 × 0.75 = 22.5, and Y 80 gives (100 − 80) × 0.75 = 15.
                                if (_element.ConnectorPoint.Y > (_elementHeight / 2))
                                {
                                    _radiusX = (_elementHeight - _element.ConnectorPoint.Y) * 0.75;
                                    _radiusY = (_elementHeight - _element.ConnectorPoint.Y) * 0.75;
                                }
                                else
                                {
                                    _radiusX = (_element.ConnectorPoint.Y) * 0.75;
                                    _radiusY = (_element.ConnectorPoint.Y) * 0.75;
                                }

                                // Here RadiusX is the radius across the line, capped by
                                // MaxGlowRadius × 0.75, and MaxGlowSpread caps RadiusY along the
                                // line.
                                _radiusX = Math.Min(_radiusX, _element.MaxGlowRadius * 0.75);
                                if (_element.MaxGlowSpread > 0) { _radiusY = Math.Min(_element.MaxGlowSpread, _radiusY); }
                            }

                            // Absolute mapping places Center and the radii in the element's own
                            // coordinate space rather than as fractions of its bounds, so the
                            // values computed above apply directly. GradientOrigin equals Center,
                            // so the gradient has no offset focus.
                            RadialGradientBrush _rBrush = new RadialGradientBrush()
                            {
                                Center = _cCenter,
                                GradientOrigin = _cCenter,
                                RadiusX = _radiusX,
                                RadiusY = _radiusY,
                                MappingMode = BrushMappingMode.Absolute,
                            };

                            // Color is a struct, so the copy can take alpha 0 while ArrowFillColor
                            // keeps its own alpha.
                            _transformedColor = _element.ArrowFillColor;
                            _transformedColor.A = 0;

                            // Offset 0 at the centre carries the full colour and offset 1 at the
                            // radius carries the transparent copy, so the glow fades to nothing at
                            // its edge.
                            _rBrush.GradientStops.Add(new GradientStop(_element.ArrowFillColor, 0));
                            _rBrush.GradientStops.Add(new GradientStop(_transformedColor, 1));

                            _value = (_rBrush);
                        }
                        else { _value = new SolidColorBrush(Colors.Transparent); }
                        break;
                }
            }

            return _value;
        }
        #endregion

        #region Margin

        /// <summary>
        /// Wird bei geforcter Margin aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object MarginCoerceValue(DependencyObject sender, object baseValue)
        {
            // Under None the caller's margin is returned unchanged. With any fill the computed
            // value replaces it entirely, so a margin set by callers has no effect then.
            Thickness _value = (Thickness)baseValue;
            SiCSeparatorShape _element = sender as SiCSeparatorShape;

            if (_element != null)
            {
                // With a fill, negative margins enlarge the element's arranged area beyond its
                // slot. The tip side grows by the arrow depth and the other side by the glow
                // radius.
                if (_element.CurrentArrowFillStrategy != SiESeparatorFillStrategy.None)
                {
                    if (_element.CurrentOrientation == Orientation.Horizontal)
                    {
                        // Up: for Flat with ArrowHeight 5 (radius coerced to 5) this gives
                        // Thickness(0, −5, 0, −6), so the area grows 5 above and 6 below the slot.
                        if (_element.ConnectorDirection == SiEConnectorDirection.Up)
                        {
                            _value = new Thickness
                            {
                                Left = 0,
                                Top = -_element.ArrowHeight,
                                Right = 0,
                                Bottom = -_element.MaxGlowRadius - 1,
                            };
                        }
                        else
                        {
                            // Down, and any other direction including None, puts the glow side on
                            // top: ArrowHeight 5 with a RadialGlow radius of 80 gives Thickness(0,
                            // −80, 0, −5).
                            _value = new Thickness
                            {
                                Left = 0,
                                Top = -_element.MaxGlowRadius,
                                Right = 0,
                                Bottom = -_element.ArrowHeight,
                            };
                        }
                    }
                    else
                    {
                        // Right: the glow side is on the left, so ArrowWidth 5 and radius 80 give
                        // Thickness(−80, 0, −5, 0).
                        if (_element.ConnectorDirection == SiEConnectorDirection.Right)
                        {
                            _value = new Thickness
                            {
                                Left = -_element.MaxGlowRadius,
                                Top = 0,
                                Right = -_element.ArrowWidth,
                                Bottom = 0,
                            };
                        }
                        else
                        {
                            // Left, and any other direction, mirrors Up: the arrow depth goes on
                            // the left and the glow radius plus one on the right.
                            _value = new Thickness
                            {
                                Left = -_element.ArrowWidth,
                                Top = 0,
                                Right = -_element.MaxGlowRadius - 1,
                                Bottom = 0,
                            };
                        }
                    }
                }
            }

            return _value;
        }
        #endregion

        #region StrokeThickness

        /// <summary>
        /// Wird bei geforcter StrokeThickness aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object StrokeThicknessCoerceValue(DependencyObject sender, object baseValue)
        {
            Double _value = (Double)baseValue;
            SiCSeparatorShape _element = sender as SiCSeparatorShape;

            // With any fill strategy the figure is drawn by its fill alone, so the outline
            // thickness is forced to 0. Under None the caller's thickness applies.
            if (_element != null && _element.CurrentArrowFillStrategy != SiESeparatorFillStrategy.None)
            {
                _value = 0;
            }

            return _value;
        }
        #endregion

        #region ConnectorPoint

        /// <summary>
        /// Gibt den Identifikator der ConnectorPoint-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ConnectorPointProperty;

        /// <summary>
        /// Gibt den Offset des Connectors zurück oder legt ihn fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt den Offset des Connectors auf Basis der ConnectorDirection.")]
        public Point ConnectorPoint
        {
            // Defaults to (NaN, NaN), meaning no connector. Horizontal separators read X and
            // vertical ones read Y as the arrow's position along the line. A negative coordinate
            // extends the line backwards to reach the arrow.
            get { return (Point)GetValue(ConnectorPointProperty); }
            set { SetValue(ConnectorPointProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ConnectorPoint aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ConnectorPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            // NewValue arrives as object, so its type is checked before it is unboxed.
            if (element != null && args.NewValue is Point)
            {
                Point value = (Point)args.NewValue;

                // Validity needs both coordinates even though each orientation reads only one, so
                // (40, NaN) counts as invalid and shows no arrow.
                if (!Double.IsNaN(value.X) && !Double.IsNaN(value.Y))
                {
                    // SetCurrentValue changes the effective value without replacing a binding or
                    // other value source. The default point never raises this callback, so the
                    // flag keeps its own default of false until a point is set.
                    element.SetCurrentValue(SiCSeparatorShape.IsConnectorPointValidProperty, System.Convert.ToBoolean(true));
                }
                else { element.SetCurrentValue(SiCSeparatorShape.IsConnectorPointValidProperty, System.Convert.ToBoolean(false)); }
            }
        }

        /// <summary>
        /// Wird bei geforcter ConnectorPoint aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object ConnectorPointCoerceValue(DependencyObject sender, object baseValue)
        {
            // The requested point passes through as it is, NaN included; validity is judged only
            // in the change callback.
            return baseValue;
        }
        #endregion

        #region ConnectorDirection

        /// <summary>
        /// Gibt den Identifikator der ConnectorDirection-Property wieder.
        /// </summary>
        public static readonly DependencyProperty ConnectorDirectionProperty;

        /// <summary>
        /// Gibt die Richtung des Connectors zurück oder legt sie fest.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Gibt zurück oder setzt die Position eines Connectors (wie z.B. ein Nubsi).")]
        public SiEConnectorDirection ConnectorDirection
        {
            // Defaults to None and is coerced against the orientation. Horizontal separators
            // accept only Up and Down, vertical ones only Left and Right; anything else, Auto
            // included, becomes None.
            get { return (SiEConnectorDirection)GetValue(ConnectorDirectionProperty); }
            set { SetValue(ConnectorDirectionProperty, value); }
        }

        /// <summary>
        /// Wird bei geänderter ConnectorDirection aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="args">Übergabewerte-Collection.</param>
        private static void ConnectorDirectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiCSeparatorShape element = sender as SiCSeparatorShape;

            if (element != null && args.NewValue != null)
            {
                // Re-coerces the connector point after the direction changes; Fill and Margin
                // follow through OnPropertyChanged.
                element.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
            }
        }

        /// <summary>
        /// Wird bei geforcter ConnectorDirection aufgerufen.
        /// </summary>
        /// <param name="sender">Identifiziert das aufrufende Objekt.</param>
        /// <param name="baseValue">Der von WPF gewollte Wert für die Eigenschaft.</param>
        private static object ConnectorDirectionCoerceValue(DependencyObject sender, object baseValue)
        {
            object _value = baseValue;
            SiCSeparatorShape _element = sender as SiCSeparatorShape;

            // baseValue comes from the property system as a boxed enum, so it is unboxed directly.
            if (_element != null && baseValue != null)
            {
                SiEConnectorDirection connectorDirection = (SiEConnectorDirection)baseValue;

                // For example, Left or Auto on a horizontal separator becomes None, while Up and
                // Down stay.
                if (_element.CurrentOrientation == Orientation.Horizontal
                    && (connectorDirection == SiEConnectorDirection.Auto ||
                    connectorDirection == SiEConnectorDirection.Left ||
                    connectorDirection == SiEConnectorDirection.Right))
                {
                    _value = SiEConnectorDirection.None;
                }
                // The orientation is one value or the other, so at most one of the two tests
                // applies and the second never undoes the first.
                if (_element.CurrentOrientation == Orientation.Vertical
                    && (connectorDirection == SiEConnectorDirection.Auto ||
                    connectorDirection == SiEConnectorDirection.Down ||
                    connectorDirection == SiEConnectorDirection.Up))
                {
                    // Because coercion keeps the base value, a direction set while it did not fit
                    // comes back when the orientation changes again and the direction is
                    // re-coerced.
                    _value = SiEConnectorDirection.None;
                }
            }

            return _value;
        }
        #endregion

        #region Events

        /// <summary>
        /// Tritt auf, wenn sich die Verbindung geändert hat.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Tritt auf, wenn sich die Position der Verbindung geändert hat.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Löst das PositionChanged-Event aus.
        /// </summary>
        protected void RaisePositionChanged()
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null test and the call cannot cause a null reference.
            EventHandler handler = this.PositionChanged;

            // With no subscribers nothing is raised.
            if (handler != null)
            {
                // The event carries no data; receivers read any position from the sender.
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Löst das Disconnected-Event aus.
        /// </summary>
        protected void RaiseDisconnected()
        {
            // Same copy-then-test pattern as RaisePositionChanged.
            EventHandler handler = this.Disconnected;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Wird bei jeglichen Änderungen an Eigenschaften aufgerufen.
        /// </summary>
        /// <param name="e">Übergabewerte-Collection.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Base
            base.OnPropertyChanged(e);

            // Locals
            DependencyProperty current = e.Property;

            // base.OnPropertyChanged runs first, and it invokes the registered change callbacks.
            // IsConnectorPointValid is therefore already current when Fill is re-coerced below. A
            // change of actual size re-coerces ConnectorPoint.
            if (current == FrameworkElement.ActualHeightProperty || current == FrameworkElement.ActualWidthProperty)
            {
                this.CoerceValue(SiCSeparatorShape.ConnectorPointProperty);
            }

            // Mirrors the ArrowWidth and ArrowHeight callbacks for Flat, where MaxGlowRadius
            // tracks the arrow size.
            if (current == SiCSeparatorShape.ArrowHeightProperty || current == SiCSeparatorShape.ArrowWidthProperty)
            {
                if (this.CurrentArrowFillStrategy == SiESeparatorFillStrategy.Flat)
                {
                    this.CoerceValue(SiCSeparatorShape.MaxGlowRadiusProperty);
                }
            }

            // Together with the change callbacks, this list covers the values FillCoerceValue
            // reads. A moved connector, a new size, a new colour, a new clipping size or a new
            // glow limit therefore all rebuild the brush; Visibility is included as well.
            if (current == SiCSeparatorShape.ConnectorPointProperty || current == SiCSeparatorShape.ConnectorDirectionProperty ||
                current == SiCSeparatorShape.CurrentOrientationProperty || current == SiCSeparatorShape.VisibilityProperty ||
                current == SiCSeparatorShape.MaxGlowRadiusProperty || current == SiCSeparatorShape.MaxGlowSpreadProperty ||
                current == SiCSeparatorShape.ClippingHeightProperty || current == SiCSeparatorShape.ClippingWidthProperty ||
                current == FrameworkElement.ActualHeightProperty || current == FrameworkElement.ActualWidthProperty ||
                current == SiCSeparatorShape.ArrowFillColorProperty)
            {
                this.CoerceValue(Shape.FillProperty);
            }


            // Margin reads the radius, the orientation and the direction. Changes of arrow size
            // and strategy reach it through their own callbacks.
            if (current == SiCSeparatorShape.MaxGlowRadiusProperty || current == SiCSeparatorShape.CurrentOrientationProperty
                || current == SiCSeparatorShape.ConnectorDirectionProperty)
            {
                this.CoerceValue(SiCSeparatorShape.MarginProperty);
            }
        }

        /// <summary>
        /// Calculatet dich größe des gezeichneten Controls.
        /// </summary>
        /// <param name="finalSize">Übergebene zu setzende Größe.</param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Locals
            _currentArrangedSize = new Size(finalSize.Width, finalSize.Height);

            // finalSize is stored before the base arrange, so CreateGeometry uses the width and
            // height of the most recent arrange as the line length. Until the first arrange the
            // field holds Size.Empty.
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Calculatet dich Natürlich große mit der ein Control gerendert werden soll.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is not passed on, so the desired size does not depend on the space
            // offered.
            return GetNaturalSize();
        }

        /// <summary>
        /// Erzeugt die Separator-Geometrie.
        /// </summary>
        protected override Geometry CreateGeometry()
        {
            // Builds one figure from straight segments: an open polyline under None, or a closed
            // polygon for a filled strategy. When a fill is chosen without a valid connector, no
            // figure is built.
            PathGeometry _geometry = new PathGeometry();
            // The segments are collected first, because the PathFigure constructor takes them
            // together with the start point.
            Collection<PathSegment> _segments = new Collection<PathSegment>();

            Double thickness = GetStrokeThickness();
            // Half the stroke thickness offsets the line inward so the whole stroke stays inside
            // the element; a thickness of 1 puts the line at 0.5.
            Double halfThickness = thickness / 2;
            // Half of the arrow's extent along the line lies on each side of the connector
            // coordinate.
            Double halfArrowWidth = ArrowWidth / 2;
            Double halfArrowHeight = ArrowHeight / 2;
            // Start of the line along its axis; it stays 0 unless the connector lies before the
            // element's start.
            Double currentStartPoint = 0;
            // The length comes from the last arranged size, not from ActualWidth or ActualHeight.
            Double actualWidth = _currentArrangedSize.Width;
            Double actualHeight = _currentArrangedSize.Height;

            // Set point to move in negative direction when the conector point is lesser than zero.
            if (CurrentOrientation == Orientation.Horizontal)
            {
                // A negative connector coordinate lies before the element, so the line starts
                // there minus half the arrow: X −10 and ArrowWidth 5 give a start of −12.5. A NaN
                // coordinate compares false and keeps 0.
                if (ConnectorPoint.X < 0)
                {
                    currentStartPoint = ConnectorPoint.X - halfArrowWidth;
                }
            }
            if (CurrentOrientation == Orientation.Vertical)
            {
                // The vertical case uses Y and half the ArrowHeight the same way.
                if (ConnectorPoint.Y < 0)
                {
                    currentStartPoint = ConnectorPoint.Y - halfArrowHeight;
                }
            }

            // None: an open five-point polyline drawn by the shape's stroke. Without a valid
            // connector, all inner points fall on the line's start at 0, which gives a plain
            // straight line.
            if (CurrentArrowFillStrategy == SiESeparatorFillStrategy.None)
            {
                // The defaults describe a vertical line at x = halfThickness, from the start point
                // to the arranged height.
                Point _startPoint = new Point(halfThickness, currentStartPoint);
                Point _endPoint1 = new Point(halfThickness, 0);
                Point _endPoint2 = new Point(halfThickness, 0);
                Point _headPoint = new Point(halfThickness, 0);
                Point _endPoint3 = new Point(halfThickness, actualHeight);

                if (CurrentOrientation == Orientation.Horizontal)
                {
                    // Horizontal swaps the axes: the line runs at y = halfThickness from the start
                    // point to the arranged width.
                    _startPoint = new Point(currentStartPoint, halfThickness);
                    _endPoint1 = new Point(0, halfThickness);
                    _endPoint2 = new Point(0, halfThickness);
                    _headPoint = new Point(0, halfThickness);
                    _endPoint3 = new Point(actualWidth, halfThickness);
                }

                if (CurrentOrientation == Orientation.Horizontal)
                {
                    // After coercion a horizontal separator can only have Up, Down or None, so
                    // this test excludes None.
                    if (ConnectorDirection == SiEConnectorDirection.Up || ConnectorDirection == SiEConnectorDirection.Down)
                    {
                        if (IsConnectorPointValid == true)
                        {
                            if (ConnectorDirection == SiEConnectorDirection.Up)
                            {
                                // Up: the straight parts run at y = ArrowHeight and the tip rises
                                // to halfThickness. X 50, a 5 by 5 arrow and thickness 1 give base
                                // corners (47.5, 5) and (52.5, 5) and the tip (50, 0.5).
                                _endPoint1 = new Point(ConnectorPoint.X - halfArrowWidth, ArrowHeight);
                                // With IsShowOnlyArrowBorder the outline starts and ends at the
                                // base corners, so only the two arrow sides are drawn.
                                _startPoint = IsShowOnlyArrowBorder
                                    ? _endPoint1
                                    : new Point(currentStartPoint, ArrowHeight);
                                _endPoint2 = new Point(ConnectorPoint.X + halfArrowWidth, ArrowHeight);
                                _headPoint = new Point(ConnectorPoint.X, halfThickness);
                                _endPoint3 = IsShowOnlyArrowBorder
                                    ? _endPoint2
                                    : new Point(actualWidth, ArrowHeight);
                            }
                            else if (ConnectorDirection == SiEConnectorDirection.Down)
                            {
                                // Down: the line stays at y = halfThickness and the tip drops to
                                // ArrowHeight. The start and end keep their defaults unless only
                                // the arrow's border is shown.
                                _endPoint1 = new Point(ConnectorPoint.X - halfArrowWidth, halfThickness);
                                _endPoint2 = new Point(ConnectorPoint.X + halfArrowWidth, halfThickness);
                                _headPoint = new Point(ConnectorPoint.X, ArrowHeight);
                                if (IsShowOnlyArrowBorder)
                                {
                                    _startPoint = _endPoint1;
                                    _endPoint3 = _endPoint2;
                                }
                            }
                        }
                    }
                }

                if (CurrentOrientation == Orientation.Vertical)
                {
                    // The vertical case mirrors the horizontal one with Left and Right, the only
                    // directions coercion lets through here besides None.
                    if (ConnectorDirection == SiEConnectorDirection.Left || ConnectorDirection == SiEConnectorDirection.Right)
                    {
                        if (IsConnectorPointValid == true)
                        {
                            if (ConnectorDirection == SiEConnectorDirection.Left)
                            {
                                // Left: the line runs at x = ArrowWidth and the tip points to x 0
                                // at the connector's Y.
                                _endPoint1 = new Point(ArrowWidth, ConnectorPoint.Y - halfArrowHeight);
                                _startPoint = IsShowOnlyArrowBorder
                                    ? _endPoint1
                                    : new Point(ArrowWidth, currentStartPoint);
                                _endPoint2 = new Point(ArrowWidth, ConnectorPoint.Y + halfArrowHeight);
                                _headPoint = new Point(0, ConnectorPoint.Y);
                                _endPoint3 = IsShowOnlyArrowBorder
                                    ? _endPoint2
                                    : new Point(ArrowWidth, actualHeight);
                            }
                            else if (ConnectorDirection == SiEConnectorDirection.Right)
                            {
                                // Right: the line stays at x = halfThickness and the tip reaches x
                                // = ArrowWidth.
                                _endPoint1 = new Point(halfThickness, ConnectorPoint.Y - halfArrowHeight);
                                _endPoint2 = new Point(halfThickness, ConnectorPoint.Y + halfArrowHeight);
                                _headPoint = new Point(ArrowWidth, ConnectorPoint.Y);
                                if (IsShowOnlyArrowBorder)
                                {
                                    _startPoint = _endPoint1;
                                    _endPoint3 = _endPoint2;
                                }
                            }
                        }
                    }
                }

                // Going from the start to the first base corner, the tip, the second base corner
                // and the end traces the line through the arrow. With no arrow the first three
                // segments have zero length.
                _segments.Add(new LineSegment(_endPoint1, true));
                _segments.Add(new LineSegment(_headPoint, true));
                _segments.Add(new LineSegment(_endPoint2, true));
                _segments.Add(new LineSegment(_endPoint3, true));
                

                // false leaves the figure open, and the transparent fill from FillCoerceValue
                // leaves only the stroke visible.
                PathFigure figure = new PathFigure(_startPoint,
                    _segments, false);

                _geometry.Figures.Add(figure);
            }
            else
            {
                // A filled strategy needs a valid connector; without one no figure is added and
                // the returned geometry is empty.
                if (IsConnectorPointValid == true)
                {
                    Point startPoint, endPoint3, headPoint1st, endPoint1, endPoint2, headPoint2nd, startPoint2nd;
                    // clippingMargin is the depth of the band added beside the line.
                    Double clippingMargin = 0;

                    // With RadialGlow the band is always MaxGlowRadius deep. With Flat only Down
                    // and Right get a band, whose depth equals the coerced arrow depth, so Flat Up
                    // and Left fill just the arrow triangle.
                    if (CurrentArrowFillStrategy == SiESeparatorFillStrategy.RadialGlow ||
                        ConnectorDirection == SiEConnectorDirection.Down ||
                        ConnectorDirection == SiEConnectorDirection.Right)
                    {
                        clippingMargin = MaxGlowRadius;
                    }

                    // The seven points go along the arrow edge (start, base corner, tip, base
                    // corner, end) and then back along the far edge from its end to its start.
                    // Closing the figure joins that last point to the start.
                    if (CurrentOrientation == Orientation.Horizontal)
                    {
                        if (ConnectorDirection == SiEConnectorDirection.Up)
                        {
                            // Up: the arrow edge lies at y = ArrowHeight with the tip up at
                            // halfThickness, and the far edge lies at ArrowHeight +
                            // clippingMargin, which is 85 for ArrowHeight 5 and a RadialGlow
                            // radius of 80.
                            startPoint = new Point(currentStartPoint, ArrowHeight);
                            endPoint1 = new Point(ConnectorPoint.X - halfArrowWidth, ArrowHeight);
                            endPoint2 = new Point(ConnectorPoint.X + halfArrowWidth, ArrowHeight);
                            headPoint2nd = new Point(ConnectorPoint.X, halfThickness);
                            endPoint3 = new Point(actualWidth, ArrowHeight);
                            startPoint2nd = new Point(currentStartPoint, ArrowHeight + clippingMargin);
                            headPoint1st = new Point(actualWidth, ArrowHeight + clippingMargin);
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Down)
                        {
                            // Down: the band lies between y = ArrowHeight and halfThickness +
                            // clippingMargin, and the tip points down to ArrowHeight +
                            // clippingMargin, where FillCoerceValue centres the glow. With Flat,
                            // ArrowHeight 5 and thickness 1, the band runs from 5 to 5.5 and the
                            // tip sits at 10.
                            startPoint = new Point(currentStartPoint, halfThickness + clippingMargin);
                            endPoint1 = new Point(ConnectorPoint.X - halfArrowWidth, halfThickness + clippingMargin);
                            endPoint2 = new Point(ConnectorPoint.X + halfArrowWidth, halfThickness + clippingMargin);
                            headPoint2nd = new Point(ConnectorPoint.X, ArrowHeight + clippingMargin);
                            endPoint3 = new Point(actualWidth, halfThickness + clippingMargin);
                            startPoint2nd = new Point(currentStartPoint, ArrowHeight);
                            headPoint1st = new Point(actualWidth, ArrowHeight);
                        }
                        else
                        {
                            // With no direction the arrow edge is straight at halfThickness, and
                            // the band extends upward by clippingMargin into negative y.
                            startPoint = new Point(currentStartPoint, halfThickness);
                            endPoint1 = new Point(0, halfThickness);
                            headPoint2nd = new Point(0, halfThickness);
                            endPoint2 = new Point(0, halfThickness);
                            endPoint3 = new Point(actualWidth, halfThickness);
                            startPoint2nd = new Point(currentStartPoint, -clippingMargin + halfThickness);
                            headPoint1st = new Point(actualWidth, -clippingMargin + halfThickness);
                        }
                    }
                    else
                    {
                        if (ConnectorDirection == SiEConnectorDirection.Left)
                        {
                            // Left mirrors Up: the arrow edge lies at x = ArrowWidth with the tip
                            // at x 0, and the band reaches out to ArrowWidth + clippingMargin.
                            startPoint = new Point(ArrowWidth, currentStartPoint);
                            endPoint1 = new Point(ArrowWidth, ConnectorPoint.Y - halfArrowHeight);
                            endPoint2 = new Point(ArrowWidth, ConnectorPoint.Y + halfArrowHeight);
                            headPoint2nd = new Point(0, ConnectorPoint.Y);
                            endPoint3 = new Point(ArrowWidth, actualHeight);
                            startPoint2nd = new Point(ArrowWidth + clippingMargin, currentStartPoint);
                            headPoint1st = new Point(ArrowWidth + clippingMargin, actualHeight);
                        }
                        else if (ConnectorDirection == SiEConnectorDirection.Right)
                        {
                            // Right mirrors Down: the band lies between x = ArrowWidth and
                            // halfThickness + clippingMargin, with the tip at ArrowWidth +
                            // clippingMargin.
                            startPoint = new Point(halfThickness + clippingMargin, currentStartPoint);
                            endPoint1 = new Point(halfThickness + clippingMargin, ConnectorPoint.Y - halfArrowHeight);
                            endPoint2 = new Point(halfThickness + clippingMargin, ConnectorPoint.Y + halfArrowHeight);
                            headPoint2nd = new Point(ArrowWidth + clippingMargin, ConnectorPoint.Y);
                            endPoint3 = new Point(halfThickness + clippingMargin, actualHeight);
                            startPoint2nd = new Point(ArrowWidth, currentStartPoint);
                            headPoint1st = new Point(ArrowWidth, actualHeight);
                        }
                        else
                        {
                            // With no direction on a vertical separator, the band extends leftward
                            // by clippingMargin into negative x.
                            startPoint = new Point(halfThickness, currentStartPoint);
                            endPoint1 = new Point(halfThickness, 0);
                            headPoint2nd = new Point(halfThickness, 0);
                            endPoint2 = new Point(halfThickness, 0);
                            endPoint3 = new Point(halfThickness, actualHeight);
                            headPoint1st = new Point(-clippingMargin + halfThickness, actualHeight);
                            startPoint2nd = new Point(-clippingMargin + halfThickness, currentStartPoint);
                        }
                    }

                    // The segments run along the arrow edge first, then back along the far edge.
                    _segments.Add(new LineSegment(endPoint1, true));
                    _segments.Add(new LineSegment(headPoint2nd, true));
                    _segments.Add(new LineSegment(endPoint2, true));
                    _segments.Add(new LineSegment(endPoint3, true));
                    _segments.Add(new LineSegment(headPoint1st, true));
                    _segments.Add(new LineSegment(startPoint2nd, true));

                    // true closes the figure, so the Fill brush covers both the band and the
                    // arrow; with StrokeThickness coerced to 0, no outline is drawn.
                    PathFigure figure = new PathFigure(startPoint,
                        _segments, true);

                    _geometry.Figures.Add(figure);
                }
            }

            // The geometry is returned even when no figure was added, for example for a fill
            // strategy without a valid connector.
            return _geometry;
        }
        #endregion
    }
}

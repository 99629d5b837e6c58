/*
 * Draws a segment of a circle or ellipse: a pie slice, a ring sector or a full ring, described by
 * start angle, sweep, outer radius and ring width. Its layout properties reuse SiCArcPanel's
 * properties through AddOwner, and every change goes to SiCShape.OnGeomertyParameterChanged.
 * CreateGeometry takes the segment that SiCArcPanel.GetArcSegment returns for this element and
 * merges it with the own properties through SiCArcGeometry.CalcArcSegment. It publishes the result
 * as the read-only ActualArcSegment and builds the path around the centre of the render size.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenraNo.Arc
{
    /// <summary>
    /// Control, der ein Segment eines Kreises darstellen kann.
    /// </summary>
    public class SiCArc : SiCShape, FenraNo.Arc.SiIArc
    {
        #region Dependency properties

        /// <summary>
        /// AddOwner keeps one property identity shared with SiCArcPanel, while this class gets its
        /// own metadata and callback.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            SiCArcPanel.StartAngleProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(
                                                       new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        public static readonly DependencyProperty SweepAngleProperty =
            SiCArcPanel.SweepAngleProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(
                                                       new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        public static readonly DependencyProperty OutlineRadiusProperty =
            SiCArcPanel.OutlineRadiusProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(
                                                       new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        /// <summary>
        /// With the NaN default, outline minus ringWidth is NaN in CalcArcSegment, and Math.Max
        /// returns NaN for a NaN argument. So the inner radius handed on is NaN rather than 0.
        /// </summary>
        public static readonly DependencyProperty RingWidthProperty =
            SiCArcPanel.RingWidthProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(double.NaN,
                                                       new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        /// <summary>
        /// CalcArcSegment multiplies the sweep by this factor. Example: a sweep of 270 with a scale
        /// of 0.5 draws 135 degrees, so animating from 0 to 1 grows the arc.
        /// </summary>
        public static readonly DependencyProperty SweepScaleProperty =
            SiCArcPanel.SweepScaleProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(1.0,
                                                          new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        /// <summary>
        /// Selects in CalcArcSegment how the computed arc is placed within the span of the segment
        /// from the panel: at its start, at its end, centred, or stretched to fill it (the
        /// default).
        /// </summary>
        public static readonly DependencyProperty ArcAlignmentProperty =
            SiCArcPanel.ArcAlignmentProperty.AddOwner(typeof(SiCArc),
                                                    new FrameworkPropertyMetadata(HorizontalAlignment.Stretch,
                                                       new PropertyChangedCallback(
                                                        SiCShape.OnGeomertyParameterChanged)));

        /// <summary>
        /// The key is private, so only this class can write ActualArcSegment. Outside code gets the
        /// read-only property.
        /// </summary>
        private static readonly DependencyPropertyKey ActualArcSegmentPropertyKey =
            DependencyProperty.RegisterReadOnly("ActualArcSegment",
                    typeof(SiSArcSegment), typeof(SiCArc), new PropertyMetadata(SiSArcSegment.Empty));

        public static readonly DependencyProperty ActualArcSegmentProperty =
            ActualArcSegmentPropertyKey.DependencyProperty;
        #endregion

        #region public Properties

        /// <summary>
        /// Startwinkel des Segmentes. 0 Grad ist der Punkt im Osten und geht ms zum Süden durch.
        /// </summary>
        [Category("Layout"), Description("Definiert den Startwinkel des Segments."),
        TypeConverter(typeof(LengthConverter))]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Ausdehnung des Segmentwinkels
        /// </summary>
        [Category("Layout"), Description("Definiert den Winkel über über das Segment."),
        TypeConverter(typeof(LengthConverter))]
        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }

        /// <summary>
        /// Definiert den äußeren Radius des Kreissegmentes
        /// </summary>
        [Category("Layout"), Description("Definiert den äußeren Radius des Segments."),
        TypeConverter(typeof(LengthConverter))]
        public double OutlineRadius
        {
            get { return (double)GetValue(OutlineRadiusProperty); }
            set { SetValue(OutlineRadiusProperty, value); }
        }

        /// <summary>
        /// Definiert den inneren Radius des Kreissegmentes.
        /// Der innere Radius wird durch den äußeren Radius abzgl. der Breite des Ringes berechnet.
        /// </summary>
        [Category("Layout"), Description("Definiert die Breite des Segment-Rings."),
        TypeConverter(typeof(LengthConverter))]
        public double RingWidth
        {
            get { return (double)GetValue(RingWidthProperty); }
            set { SetValue(RingWidthProperty, value); }
        }

        /// <summary>
        /// Skallierung des Sektors. Dient vorrangig der Animation.
        /// </summary>
        [Category("Layout"), Description("Definiert die Scallierung der Winkel. Ist zur Animierung vorgesehen.")]
        public double SweepScale
        {
            get { return (double)GetValue(SweepScaleProperty); }
            set { SetValue(SweepScaleProperty, value); }
        }

        /// <summary>
        /// Alignment fuer den Startwinkel
        /// </summary>
        [Category("Layout"), Description("Definiert den Bezug des Startwinkels.")]
        public HorizontalAlignment ArcAlignment
        {
            get { return (HorizontalAlignment)GetValue(ArcAlignmentProperty); }
            set { SetValue(ArcAlignmentProperty, value); }
        }

        #endregion

        #region SiIArc

        /// <summary>
        /// Assigned only inside CreateGeometry, so it reflects the geometry that was last built.
        /// </summary>
        public SiSArcSegment ActualArcSegment
        {
            get { return (SiSArcSegment)GetValue(ActualArcSegmentPropertyKey.DependencyProperty); }
            private set { this.SetValue(ActualArcSegmentPropertyKey, value); }
        }

        /// <summary>
        /// True when OutlineRadius is NaN, because CalcArcSegment then takes the radius as half the
        /// smaller side of RenderSize. Example: 200 x 100 gives 50.
        /// </summary>
        public override bool IsSizeDepended
        {
            get { return double.IsNaN(OutlineRadius); }
        }

        /// <summary>
        /// Berechne <see cref="Geometry"/> des <see cref="Shape"/> mit den gesetzten Parametern.
        /// </summary>
        protected override Geometry CreateGeometry()
        {
            // Order matters. The panel's segment is the frame CalcArcSegment aligns this arc
            // within, and ActualArcSegment must be set before the geometry is returned so it
            // matches the drawn shape.
            SiSArcSegment segment = SiCArcPanel.GetArcSegment(this);

            segment = SiCArcGeometry.CalcArcSegment(segment, RenderSize, OutlineRadius, RingWidth, StartAngle, SweepAngle, SweepScale, ArcAlignment);

            ActualArcSegment = segment;

            Size renderSize = RenderSize;

            // The centre is half the render size; 200 x 100 gives (100, 50). Geometry.Empty
            // replaces the null that CreateSegmentGeometryInternal returns for an empty segment.
            return SiCArcGeometry.CreateSegmentGeometryInternal(new Point(renderSize.Width / 2.0, renderSize.Height / 2.0), segment) ?? Geometry.Empty;
        }

        /// <summary>
        /// Default Arc position
        /// </summary>
        public SiEArcPosition DefaultArcPosition
        {
            // This class always reports Center.
            get { return SiEArcPosition.Center; }
        }

        #endregion

        #region methods

        /// <summary>
        /// This is the raw product with no NaN fallback or 360 degree clamp, unlike CalcArcSegment.
        /// A sweep of 90 and a scale of 0.5 give 45, and a NaN sweep gives NaN.
        /// </summary>
        public double DesiredSweepAngle
        {
            get
            {
                return this.SweepAngle * this.SweepScale;
            }
        }

        /// <summary>
        /// Passes force: true to the base class's EnsureGeometry. ActualArcSegment is assigned only
        /// inside CreateGeometry.
        /// </summary>
        public void UpdateActualArcSegment()
        {
            EnsureGeometry(force: true);
        }

        #endregion
    }
}

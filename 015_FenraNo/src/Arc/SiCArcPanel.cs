/*
 * Lays out child elements along a circular arc and computes the arc segment the panel itself
 * occupies. Loading, resizing, child changes and most property changes all lead to
 * UpdateActualArcSegment. That method sums the children's desired sweep angles, unless SweepAngle
 * is set, passes the result and the radius settings to SiCArcGeometry.CalcArcSegment, and stores
 * the outcome in ActualArcSegment. ArrangeOverride then splits that segment's sweep among the
 * visible, non-ignored children in order, writes each slice into the child's attached ArcSegment
 * and arranges the child. The attached ArcSegment's change callback also calls
 * UpdateActualArcSegment, so a nested arc panel recomputes its own segment from the slice its
 * parent hands it.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.Arc
{
    public class SiCArcPanel : Panel, SiIArc
    {
        /// <summary>
        /// Angle where the arc begins. It is passed unchanged to CalcArcSegment, with NaN as the
        /// unset value.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
                    DependencyProperty.Register("StartAngle", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Per-segment angle. It is only stored here; its change callback triggers a recompute, but
        /// UpdateActualArcSegment does not read it.
        /// </summary>
        public static readonly DependencyProperty SegmentAngleProperty =
                    DependencyProperty.Register("SegmentAngle", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Explicit total sweep. When NaN, UpdateSweepAngle derives the sweep from the children,
        /// and failing that from the panel's attached ArcSegment. AffectsParentArrange makes an
        /// enclosing panel re-lay out its slices when this changes.
        /// </summary>
        public static readonly DependencyProperty SweepAngleProperty =
                    DependencyProperty.Register("SweepAngle", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN,
                        FrameworkPropertyMetadataOptions.AffectsParentArrange, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Scales both the panel's sweep, through CalcArcSegment, and each child's fixed sweep in
        /// ArrangeOverride.
        /// </summary>
        public static readonly DependencyProperty SweepScaleProperty =
                    DependencyProperty.Register("SweepScale", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(1.0, 
                        OnArcPropertyChanged,
                        new CoerceValueCallback(SweepScaleCoerceValue)));

        public static readonly DependencyProperty SweepDirectionProperty =
                    DependencyProperty.Register("SweepDirection", typeof(SweepDirection), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(SweepDirection.Clockwise, 
                        OnArcPropertyChanged));

        public static readonly DependencyProperty ArcAlignmentProperty =
                    DependencyProperty.Register("ArcAlignment", typeof(HorizontalAlignment), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(HorizontalAlignment.Stretch, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Outer radius of the ring, passed straight to CalcArcSegment. NaN is the unset value.
        /// </summary>
        public static readonly DependencyProperty OutlineRadiusProperty =
                    DependencyProperty.Register("OutlineRadius", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Ring width, passed straight to CalcArcSegment together with OutlineRadius. NaN is the
        /// unset value.
        /// </summary>
        public static readonly DependencyProperty RingWidthProperty =
                    DependencyProperty.Register("RingWidth", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Result of the last UpdateActualArcSegment. It is read-only, so only this class writes
        /// it, and AffectsArrange makes each changed value start a new arrange pass.
        /// </summary>
        private static readonly DependencyPropertyKey ActualArcSegmentPropertyKey =
                    DependencyProperty.RegisterReadOnly("ActualArcSegment", typeof(SiSArcSegment), 
                    typeof(SiCArcPanel), new FrameworkPropertyMetadata(SiSArcSegment.Empty,
                        FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ActualArcSegmentProperty = ActualArcSegmentPropertyKey.DependencyProperty;




        /// <summary>
        /// Per-child slice written by the parent's ArrangeOverride. Its change callback makes a
        /// child that is itself an SiIArc recompute its segment, which is how nested arcs follow
        /// their parent. The panel also reads its own value as the outer frame for CalcArcSegment.
        /// </summary>
        public static readonly DependencyProperty ArcSegmentProperty =
                    DependencyProperty.RegisterAttached("ArcSegment", typeof(SiSArcSegment), typeof(SiCArcPanel), 
                    new FrameworkPropertyMetadata(SiSArcSegment.Empty, OnArcPropertyChanged));

        /// <summary>
        /// Where a child is placed. Ignore excludes it from sweep sums and slices. Arc and Default
        /// centre it on the middle of its slice. Any other value, such as Center, leaves it over
        /// the full panel rect. A change here only re-arranges the parent; it does not recompute
        /// the sweep.
        /// </summary>
        public static readonly DependencyProperty ArcPositionProperty =
                    DependencyProperty.RegisterAttached("ArcPosition", typeof(SiEArcPosition), typeof(SiCArcPanel), 
                    new FrameworkPropertyMetadata(SiEArcPosition.Default,
                                                         FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Fallback used by GetArcPositionInternal when neither the attached value nor the child's
        /// own DefaultArcPosition picks a position.
        /// </summary>
        public static readonly DependencyProperty ChildrenDefaultArcPositionProperty =
                    DependencyProperty.Register("ChildrenDefaultArcPosition", typeof(SiEArcPosition),
                                                         typeof(SiCArcPanel), new FrameworkPropertyMetadata(SiEArcPosition.Default,
                                                         OnArcPropertyChanged));

        /// <summary>
        /// Sweep a child asks for. NaN means the child shares equally whatever the fixed-size
        /// children leave. A change recomputes the visual parent when that parent is an SiIArc.
        /// </summary>
        public static readonly DependencyProperty DesiredSweepAngleProperty =
                    DependencyProperty.RegisterAttached("DesiredSweepAngle", typeof(double), typeof(SiCArcPanel), 
                    new FrameworkPropertyMetadata(Double.NaN, new PropertyChangedCallback(DesiredSweepAnglePropertyChanged)));

        /// <summary>
        /// Replaces a child's NaN DesiredSweepAngle when the panel's sweep is summed. During
        /// arrange it is applied only while _sweepAuto is true.
        /// </summary>
        public static readonly DependencyProperty DefaultChildSweepAngleProperty =
                    DependencyProperty.Register("DefaultChildSweepAngle", typeof(double), 
                    typeof(SiCArcPanel),
                    new FrameworkPropertyMetadata(Double.NaN, 
                        OnArcPropertyChanged));

        /// <summary>
        /// Mirrors ActualArcSegment.SweepAngle as its own property; it reads 360 until the first
        /// update.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentSweepAnglePropertyKey =
                    DependencyProperty.RegisterReadOnly("CurrentSweepAngle", typeof(double), typeof(SiCArcPanel),
                    new PropertyMetadata(360.0));

        public static readonly DependencyProperty CurrentSweepAngleProperty = CurrentSweepAnglePropertyKey.DependencyProperty;

        /// <summary>
        /// True when no sweep could be taken from SweepAngle or from the children's sum. In that
        /// case CalcArcSegment receives NaN and ArrangeOverride applies DefaultChildSweepAngle to
        /// children. Only UpdateSweepAngle changes it.
        /// </summary>
        private bool _sweepAuto = true;

        public SiCArcPanel()
        {
            // UpdateActualArcSegment returns early until the panel is loaded, so every property
            // change made before loading takes effect here in one pass.
            Loaded += (sender, e) =>
                {
                    UpdateActualArcSegment();
                };
        }
        private static object BackgroundCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue == null)
                return System.Windows.Media.Brushes.Transparent;
            return baseValue;
        }
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert den Startwinkel des Arcs."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert den Winkel eines Segments."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double SegmentAngle
        {
            get { return (double)GetValue(SegmentAngleProperty); }
            set { SetValue(SegmentAngleProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert den Winkel über alle Segmente. Dieser hat vorrang zu SegmentAngle."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert die Scallierung der Winkel. Ist zur Animierung vorgesehen.")]
        public double SweepScale
        {
            get { return (double)GetValue(SweepScaleProperty); }
            set { SetValue(SweepScaleProperty, value); }

        }
        /// <summary>
        /// Coerces a value that SiCArcGeometry.IsNaN reports to 1.0 and negatives to 0.0. For
        /// example, -20 becomes 0.0, which collapses all fixed slices, while 0.5 passes through
        /// unchanged.
        /// </summary>
        private static object SweepScaleCoerceValue(DependencyObject d, object value)
        {
            double v = (double)value;
            if (SiCArcGeometry.IsNaN(v))
                return 1.0;
            if (v < 0)
                return 0.0;
            return value;
        }


        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert die Richtung des Bogens.")]
        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert den Bezug des Startwinkels.")]
        public HorizontalAlignment ArcAlignment
        {
            get { return (HorizontalAlignment)GetValue(ArcAlignmentProperty); }
            set { SetValue(ArcAlignmentProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert den äußeren Radius des Arcs."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double OutlineRadius
        {
            get { return (double)GetValue(OutlineRadiusProperty); }
            set { SetValue(OutlineRadiusProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Definiert die Breite des Arc-Rings."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double RingWidth
        {
            get { return (double)GetValue(RingWidthProperty); }
            set { SetValue(RingWidthProperty, value); }
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Gibt aktuelles Arc-Segment zurück.")]
        public SiSArcSegment ActualArcSegment
        {
            get { return (SiSArcSegment)GetValue(ActualArcSegmentPropertyKey.DependencyProperty); }
            private set { SetValue(ActualArcSegmentPropertyKey, value); }
        }
        [System.ComponentModel.Browsable(false), AttachedPropertyBrowsableForChildren, System.ComponentModel.DisplayName("ArcSegment")]
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Layoutinformationen bezogen auf den ArcPanel.")]
        public static SiSArcSegment GetArcSegment(UIElement control)
        {
            return (SiSArcSegment)control.GetValue(ArcSegmentProperty);
        }


        public static void SetArcSegment(UIElement control, SiSArcSegment segment)
        {
            control.SetValue(ArcSegmentProperty, segment);
        }

        [AttachedPropertyBrowsableForChildren, System.ComponentModel.DisplayName("ArcPosition")]
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Gibt an ob der Mittelpunkt des Children im Mittelpunkt oder auf dem Kreisbogen des Parent ist.")]
        public static SiEArcPosition GetArcPosition(DependencyObject obj)
        {
            return (SiEArcPosition)obj.GetValue(ArcPositionProperty);
        }

        public static void SetArcPosition(DependencyObject obj, SiEArcPosition value)
        {
            obj.SetValue(ArcPositionProperty, value);
        }

        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Die Standard-Positionierung der Kind-Elemente auf den Kreisbogen radial.")]
        public SiEArcPosition ChildrenDefaultArcPosition
        {
            get { return (SiEArcPosition)GetValue(ChildrenDefaultArcPositionProperty); }
            set { SetValue(ChildrenDefaultArcPositionProperty, value); }
        }

        [AttachedPropertyBrowsableForChildren, System.ComponentModel.DisplayName("DesiredSweepAngle")]
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Gibt den gewünschten Sweep-Winkel an."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public static double GetDesiredSweepAngle(DependencyObject obj)
        {
            return (double)obj.GetValue(DesiredSweepAngleProperty);
        }

        public static void SetDesiredSweepAngle(DependencyObject obj, double value)
        {
            obj.SetValue(DesiredSweepAngleProperty, value);
        }


        /// <summary>
        /// A child's new sweep request changes the parent's summed sweep and how the slices are
        /// split, so the parent is recomputed. Elements whose visual parent is not an SiIArc are
        /// left alone.
        /// </summary>
        private static void DesiredSweepAnglePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiIArc arc = VisualTreeHelper.GetParent(sender) as SiIArc;
            if (arc != null)
            {
                arc.UpdateActualArcSegment();
            }

        }
        
        [System.ComponentModel.Category("Layout"), System.ComponentModel.Description("Gibt den gewünschten Default-Sweep-Winkel an."), System.ComponentModel.TypeConverter(typeof(System.Windows.LengthConverter))]
        public double DefaultChildSweepAngle
        {
            get { return (double)GetValue(DefaultChildSweepAngleProperty); }
            set { SetValue(DefaultChildSweepAngleProperty, value); }
        }


        public double CurrentSweepAngle 
        {
            get { return (double)GetValue(CurrentSweepAnglePropertyKey.DependencyProperty); }
            private set { SetValue(CurrentSweepAnglePropertyKey, value); }
        }

        /// <summary>
        /// Shared change callback for the panel's own properties and the attached ArcSegment. A
        /// sender that is not an SiIArc, such as a plain element carrying ArcSegment, does nothing.
        /// </summary>
        private static void OnArcPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            SiIArc arc = sender as SiIArc;
            if (arc != null)
            {
                arc.UpdateActualArcSegment();
            }
        }

        /// <summary>
        /// CalcArcSegment takes RenderSize, so any resize has to recompute the segment.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateActualArcSegment();
        }
        /// <summary>
        /// Adding or removing a child changes the summed sweep and the number of slices.
        /// </summary>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded,
                                                DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            UpdateActualArcSegment();
        }

        /// <summary>
        /// Works in two passes. Example: actual start 0, sweep 180, scale 1, children asking 30,
        /// NaN and NaN. The first pass gives fixedSize 30 and two dynamic children, each getting
        /// (180-30)/2 = 75. The second pass yields slices 0–30, 30–105 and 105–180.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection uieCol = this.InternalChildren;
            // An empty panel claims no size and skips both loops.
            if (uieCol.Count == 0)
                return new Size(0, 0);
            SiSArcSegment actualArcSegment = this.ActualArcSegment;
            int dynamicSegments = 0;
            int count = uieCol.Count;
            double fixedSize = 0;

            // The first pass looks only at visible, non-Ignore children. Fixed requests are summed
            // and NaN requests are counted as dynamic.
            for (int i = 0; i < count; ++i)
            {
                UIElement uie = uieCol[i];
                if (uie != null && uie.Visibility != Visibility.Collapsed)
                {
                    if (SiCArcPanel.GetArcPositionInternal(this, uie) != SiEArcPosition.Ignore)
                    {
                        double childSweepAngle = GetDesiredSweepAngleInternal(uie, _sweepAuto);
                        if (!SiCArcGeometry.IsNaN(childSweepAngle))
                        {
                            fixedSize += childSweepAngle;
                        }
                        else
                        {
                            dynamicSegments++;
                        }
                    }
                }
            }

            // Only the fixed sweeps are scaled here. Dynamic slices take whatever the scaled fixed
            // slices leave of the actual sweep.
            double scale = this.SweepScale;
            fixedSize *= scale;

            double restSweepAngle = actualArcSegment.SweepAngle;
            // With no dynamic children the share stays 0 and is never used. If the fixed sweeps
            // exceed the total, the share turns negative: total 90, fixed 120 and one dynamic
            // child give -30.
            double dynamicSegmentAngle = dynamicSegments > 0 ? (restSweepAngle - fixedSize) / dynamicSegments : 0.0;

            // Slices are laid end to end from the panel's start angle. A negative,
            // counterclockwise sweep makes the positions decrease.
            double nextPosition = actualArcSegment.StartAngle;
            for (int i = 0; i < count; ++i)
            {
                UIElement uie = uieCol[i];
                if (uie != null)
                {
                    // seg is a struct copy of the panel's segment, so edits leave actualArcSegment
                    // intact and keep its radii for the child. Collapsed and ignored children are
                    // arranged with the whole panel segment and receive no attached ArcSegment.
                    SiSArcSegment seg = actualArcSegment;
                    if (uie.Visibility != Visibility.Collapsed)
                    {
                        if (SiCArcPanel.GetArcPositionInternal(this, uie) != SiEArcPosition.Ignore)
                        {
                            // NaN times the scale stays NaN, so a child with no request still
                            // falls through to the dynamic share.
                            double sweepAngle = GetDesiredSweepAngleInternal(uie, _sweepAuto) * scale;
                            if (SiCArcGeometry.IsNaN(sweepAngle))
                                sweepAngle = dynamicSegmentAngle;

                            seg.StartAngle = nextPosition;
                            seg.SweepAngle = sweepAngle;
                            nextPosition += sweepAngle;
                            // Writing the attached slice lets a nested arc panel recompute its own
                            // segment through OnArcPropertyChanged.
                            SetArcSegment(uie, seg);
                        }
                    }
                    ArrangChild(this, finalSize, uie, seg);
                }
            }
            return finalSize;
        }

        /// <summary>
        /// Resolves Default in three steps. First the attached value, then the child's own
        /// DefaultArcPosition if the child is an SiIArc (an SiCArcPanel answers Center), then the
        /// parent panel's ChildrenDefaultArcPosition. The result can still be Default, which
        /// ArrangChild treats like Arc.
        /// </summary>
        private static SiEArcPosition GetArcPositionInternal(FrameworkElement parent, UIElement uie)
        {
            SiEArcPosition ap = SiCArcPanel.GetArcPosition(uie);
            if (ap == SiEArcPosition.Default)
            {
                SiIArc arc = uie as SiIArc;
                if (arc != null)
                {
                    ap = arc.DefaultArcPosition;
                }
            }
            if (ap == SiEArcPosition.Default)
            {
                SiCArcPanel parentAP = parent as SiCArcPanel;
                if (parentAP != null)
                {
                    ap = parentAP.ChildrenDefaultArcPosition;
                }
            }
            return ap;
        }

        /// <summary>
        /// useDefault decides whether DefaultChildSweepAngle replaces a NaN request.
        /// UpdateSweepAngle always passes true; ArrangeOverride passes _sweepAuto.
        /// </summary>
        private double GetDesiredSweepAngleInternal(UIElement uie, bool useDefault)
        {
            double ret = GetDesiredSweepAngle(uie);
            if (useDefault && double.IsNaN(ret))
            {
                ret = DefaultChildSweepAngle;
            }
            return ret;
        }


        /// <summary>
        /// Arranges the child over the whole finalSize rect. For Arc and Default positions it
        /// shifts the rect's origin on each axis where the child is centre-aligned. That moves the
        /// centred child away from the panel centre by the slice's arc centre point.
        /// </summary>
        internal static void ArrangChild(FrameworkElement parent, Size finalSize, UIElement child, SiSArcSegment childSeg)
        {
            Rect arrangeRect = new Rect(finalSize);

            SiEArcPosition ap = SiCArcPanel.GetArcPositionInternal(parent, child);
            if (ap == SiEArcPosition.Arc || ap == SiEArcPosition.Default)
            {
                bool horiz = true;
                bool vert = true;
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null)
                {
                    // A child that is not a FrameworkElement keeps both flags true and is shifted
                    // on both axes.
                    horiz = fe.HorizontalAlignment == HorizontalAlignment.Center;
                    vert = fe.VerticalAlignment == VerticalAlignment.Center;
                }
                if (horiz || vert)
                {
                    // With origin (0,0), GetArcCenterPoint returns an offset from the arc's
                    // centre: midway between the inner and outer radius, at the slice's middle
                    // angle.
                    Point p = childSeg.GetArcCenterPoint(new Point());
                    if (horiz)
                        arrangeRect.X = p.X;
                    if (vert)
                        arrangeRect.Y = p.Y;
                }
            }
            child.Arrange(arrangeRect);
 	    }

        public bool IsSubElement(System.Windows.DependencyObject child)
        {
            return SiCVisualTreeTools.IsChildOf(this, child);
        }

        /// <summary>
        /// Position this panel asks for when nested in another arc panel without an explicit
        /// ArcPosition. Center makes ArrangChild give it the full rect unshifted.
        /// </summary>
        public SiEArcPosition DefaultArcPosition
        {
            get { return SiEArcPosition.Center; }
        }

        /// <summary>
        /// Single update path for every change callback. It recomputes ActualArcSegment from the
        /// sweep, the panel's own attached ArcSegment, its size and its radius settings, then
        /// schedules an arrange.
        /// </summary>
        public void UpdateActualArcSegment()
        {
            // Callbacks that arrive before loading are ignored; the Loaded handler does the first
            // update.
            if (!IsLoaded)
                return;
            double sweepAngle = UpdateSweepAngle();
            // While _sweepAuto is true, NaN is passed as the sweep, so CalcArcSegment decides it
            // from its other inputs.
            SiSArcSegment seg = SiCArcGeometry.CalcArcSegment(GetArcSegment(this),
                this.RenderSize,
                this.OutlineRadius,
                this.RingWidth,
                this.StartAngle,
                _sweepAuto ? double.NaN : sweepAngle,
                this.SweepScale,
                this.ArcAlignment);
            this.CurrentSweepAngle = seg.SweepAngle;
            this.ActualArcSegment = seg;
            // AffectsArrange on ActualArcSegment fires only when the value changes. This call
            // forces an arrange even when the segment is equal but the children's requests
            // changed.
            this.InvalidateArrange();
        }

        /// <summary>
        /// Returns the signed, clamped sweep the panel wants, or NaN when none can be found, and
        /// sets _sweepAuto as a side effect. Example: SweepAngle NaN and children asking 30 and 60
        /// give 90 with _sweepAuto false; with Counterclockwise the result is -90.
        /// </summary>
        private double UpdateSweepAngle()
        {
            double sweepAngle = this.SweepAngle;

            // An empty panel, or one whose children are all collapsed or ignored, sums to 0 rather
            // than NaN and so gets a zero sweep.
            if (Double.IsNaN(sweepAngle))
            {
                sweepAngle = 0;
                UIElementCollection uieCol = this.InternalChildren;
                for (int i = 0; i < uieCol.Count; ++i)
                {

                    UIElement uie = uieCol[i];
                    if (uie != null && uie.Visibility != Visibility.Collapsed
                        && SiCArcPanel.GetArcPositionInternal(this, uie) != SiEArcPosition.Ignore)
                    {
                        // A single NaN request with no DefaultChildSweepAngle makes the sum NaN,
                        // so the loop stops early.
                        sweepAngle += GetDesiredSweepAngleInternal(uie, true);
                        if (double.IsNaN(sweepAngle))
                            break;
                    }
                }
                // The assignment inside the condition records in _sweepAuto whether the sum
                // failed. Only in that case is the panel's own attached ArcSegment sweep used
                // instead.
                if (_sweepAuto = double.IsNaN(sweepAngle))
                    sweepAngle = GetArcSegment(this).SweepAngle;
            }
            // nan is taken after that fallback, so it is true only when even the attached segment
            // has no sweep. NaN and +infinity become a full 360 for clamping, but NaN is still
            // what gets returned.
            bool nan = Double.IsNaN(sweepAngle);
            if (nan || double.IsPositiveInfinity(sweepAngle))
            {
                sweepAngle = 360.0;
            }
            else if (double.IsNegativeInfinity(sweepAngle))
            {
                sweepAngle = -360.0;
            }
            else
            {
                // Only a finite sweep clears _sweepAuto; infinities keep whatever value it already
                // had.
                _sweepAuto = false;
            }

            // Finite values are limited to one full turn; 400 becomes 360 and -500 becomes -360.
            if (sweepAngle > 360.0)
            {
                sweepAngle = 360.0;
            }
            else if (sweepAngle < -360.0)
            {
                sweepAngle = -360.0;
            }

            // Direction is applied after clamping, so counterclockwise sweeps are negative and
            // ArrangeOverride lays the slices out backwards.
            if (this.SweepDirection == SweepDirection.Counterclockwise)
                sweepAngle = -sweepAngle;

            // Returning NaN tells the caller no sweep was found, even though sweepAngle was filled
            // with 360.
            return nan ? Double.NaN : sweepAngle;
        }
    }
}

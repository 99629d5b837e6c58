/*
 * Static geometry helpers for circular and elliptical segments described by SiSArcSegment.
 * CalcArcSegment combines element properties with a frame segment into the final segment, and
 * PrepareAngles normalises its angles. CreateSegmentGeometryInternal turns a segment into a
 * PathGeometry: ellipses for a full 360 degree sweep, otherwise one figure of inner arc, side
 * line, outer arc and closing line. Transform finds the rotation and the points at the middle of a
 * segment's sweep. TransformToChild re-expresses a geometry in a child element's coordinates.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Arc
{
    /// <summary>
    /// Bietet statische Methoden für die Arbeit mit Bögen und Kreissegmenten.
    /// </summary>
    public static class SiCArcGeometry
    {
        #region public

        /// <summary>
        /// Unlike CreateSegmentGeometryInternal, both public overloads normalise the angles before
        /// building.
        /// </summary>
        public static Geometry CreateSegmentGeometry(Point centerPoint, double startAngle, double sweepAngle, double inlineRadius, double outlineRadius)
        {
            SiSArcSegment seg = new SiSArcSegment(outlineRadius, inlineRadius, startAngle, sweepAngle);

            PrepareAngles(ref seg);

            return CreateSegmentGeometryInternal(centerPoint, seg);
        }

        public static Geometry CreateSegmentGeometry(Point centerPoint, SiSArcSegment segment)
        {
            PrepareAngles(ref segment);

            return CreateSegmentGeometryInternal(centerPoint, segment);
        }

        /// <summary>
        /// A NaN start becomes 0, and a NaN sweep becomes 360, a full ellipse. Sweeps beyond ±360
        /// are clamped: 400 becomes 360 and -500 becomes -360. Positive infinity also clamps to
        /// 360. An infinite start angle is not handled here.
        /// </summary>
        internal static void PrepareAngles(ref SiSArcSegment segment)
        {
            if (double.IsNaN(segment.StartAngle))
            {
                segment.StartAngle = 0.0;
            }

            double angle = segment.SweepAngle;
            if (double.IsNaN(angle))
            {
                //. SweepAngle NaN was set equal to 360 degree, to draw full ellipse.
                segment.SweepAngle = 360d;
            }
            else if (angle > 360.0)
            {
                segment.SweepAngle = 360.0;
            }
            else if (angle < -360.0)
            {
                segment.SweepAngle = -360.0;
            }
        }

        /// <summary>
        /// Returns null for an empty segment. When OutlineSize has a NaN or infinite side,
        /// InlineSize is drawn as the outer edge and no inner edge is used, which gives a solid
        /// shape. Radii are half the stored sizes.
        /// </summary>
        internal static Geometry CreateSegmentGeometryInternal(Point centerPoint, SiSArcSegment segment)
        {
            PathGeometry pathGeometry = null;

            if (!segment.IsEmpty)
            {
                var useOutline = IsUseable(segment.OutlineSize);
                var useInline = false;

                if (!useOutline)
                {
                    segment.OutlineSize = segment.InlineSize;
                    useOutline = true;
                }
                else
                {
                    useInline = IsUseable(segment.InlineSize);
                }

                if (useInline || useOutline)
                {
                    double inlineRadiusX = segment.InlineSize.Width / 2.0;
                    double inlineRadiusY = segment.InlineSize.Height / 2.0;
                    double outlineRadiusX = segment.OutlineSize.Width / 2.0;
                    double outlineRadiusY = segment.OutlineSize.Height / 2.0;

                    pathGeometry = new PathGeometry();
                    //. iris
                    if (System.Math.Abs(segment.SweepAngle) == 360.0)
                    {
                        // A full sweep is drawn as up to two ellipses. PathGeometry's default
                        // EvenOdd fill rule turns the inner ellipse into a hole, which gives a
                        // ring.
                        if (useOutline)
                        {
                            pathGeometry.AddGeometry(new EllipseGeometry(centerPoint, outlineRadiusX, outlineRadiusY));
                        }

                        if (useInline)
                        {
                            pathGeometry.AddGeometry(new EllipseGeometry(centerPoint, inlineRadiusX, inlineRadiusY));
                        }
                    }
                    else
                    {
                        if (!useOutline)
                        {
                            outlineRadiusX = inlineRadiusX;
                            outlineRadiusY = inlineRadiusY;
                            useOutline = useInline;

                            inlineRadiusX = 0.0;
                            inlineRadiusY = 0.0;
                            useInline = false;
                        }

                        // Two endpoints alone allow two arcs, so sweeps above 180 degrees must
                        // request the long one. For example, 270 sets it and 90 does not.
                        bool isLargeArc = System.Math.Abs(segment.SweepAngle) > 180.0;

                        // Points are first placed on a circle of radius X and rotated clockwise on
                        // screen. Their Y offset is then scaled by radiusY / radiusX to land on
                        // the ellipse. Example: centre (100, 50), outer radii 50 and 25, start 90.
                        // The point (150, 50) rotates to (100, 100), and scaling by 0.5 gives
                        // (100, 75), the bottom of the ellipse.
                        RotateTransform rotationStart = new RotateTransform(segment.StartAngle, centerPoint.X, centerPoint.Y);

                        Point inlineStart = rotationStart.Transform(new Point(centerPoint.X + inlineRadiusX, centerPoint.Y));
                        Point outlineStart = rotationStart.Transform(new Point(centerPoint.X + outlineRadiusX, centerPoint.Y));

                        // The end points are the start points rotated further by the sweep, so
                        // they lie at start + sweep.
                        RotateTransform rotationEnd = new RotateTransform(segment.SweepAngle, centerPoint.X, centerPoint.Y);

                        Point inlineEnd = rotationEnd.Transform(inlineStart);
                        Point outlineEnd = rotationEnd.Transform(outlineStart);

                        double scale = (inlineRadiusX != 0) ? inlineRadiusY / inlineRadiusX : 1.0;

                        inlineStart.Y = centerPoint.Y + (inlineStart.Y - centerPoint.Y) * scale;
                        inlineEnd.Y = centerPoint.Y + (inlineEnd.Y - centerPoint.Y) * scale;

                        scale = (outlineRadiusX != 0) ? outlineRadiusY / outlineRadiusX : 1.0;

                        outlineStart.Y = centerPoint.Y + (outlineStart.Y - centerPoint.Y) * scale;
                        outlineEnd.Y = centerPoint.Y + (outlineEnd.Y - centerPoint.Y) * scale;

                        // Without an inner edge, the figure starts at the centre, which makes a
                        // pie wedge.
                        if (!useInline)
                            inlineStart = centerPoint;

                        // The side lines are skipped only when the inner start coincides with the
                        // outer start and the outer arc has no length. In that case the figure
                        // starts directly at the outer end.
                        bool useLine = !(inlineStart == outlineStart) || !(outlineStart == outlineEnd);

                        PathFigure pathFigure = new PathFigure();

                        pathFigure.StartPoint = inlineStart;

                        // The inner arc runs forward in the sweep direction and the outer arc runs
                        // back in the opposite direction, so the outline is one continuous loop. A
                        // sweep of 90 gives a clockwise inner arc and a counterclockwise outer
                        // arc.
                        if (useInline)
                            pathFigure.Segments.Add(
                                new ArcSegment(
                                    inlineEnd,
                                    new Size(inlineRadiusX, inlineRadiusY),
                                    0.0,
                                    isLargeArc,
                                    (segment.SweepAngle > 0) ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                    true)
                                );

                        if (useLine)
                            pathFigure.Segments.Add(
                                new LineSegment(outlineEnd, true)
                                );
                        else
                            pathFigure.StartPoint = outlineEnd;

                        pathFigure.Segments.Add(
                            new ArcSegment(
                                    outlineStart,
                                    new Size(outlineRadiusX, outlineRadiusY),
                                    0.0,
                                    isLargeArc,
                                    (segment.SweepAngle < 0) ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                    true)
                            );

                        // The figure is not marked closed, so this final line back to the start
                        // closes the outline explicitly.
                        if (useLine)
                            pathFigure.Segments.Add(
                                new LineSegment(inlineStart, true)
                            );

                        pathGeometry.Figures.Add(pathFigure);
                    }
                }
            }

            return pathGeometry;
        }

        /// <summary>
        /// Infinity also counts as not usable here, unlike double.IsNaN.
        /// </summary>
        internal static bool IsNaN(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }

        /// <summary>
        /// Checks only NaN; infinite sides are not reported, unlike IsUseable.
        /// </summary>
        public static bool IsInvalid(Size size)
        {
            return double.IsNaN(size.Width) || double.IsNaN(size.Height);
        }

        internal static bool IsUseable(Size size)
        {
            return (!IsNaN(size.Width) && !IsNaN(size.Height));
        }

        private static bool IsPositive(double value)
        {
            return !double.IsNaN(value) && value > 0;
        }

        /// <summary>
        /// Transformiert die angegebene <see cref="Geometry"/> in das Koordinatensystem des Kindelements.
        /// </summary>
        public static Geometry TransformToChild(Geometry geo, UIElement parent, UIElement child)
        {
            // Null in gives null out. The clone is modifiable, so the caller's geometry, even if
            // frozen, is left untouched.
            if (geo == null)
                return null;

            geo = geo.CloneCurrentValue();

            Transform transformation = null;

            if (parent != null)
            {
                var parentVisual = VisualTreeHelper.GetParent(child);

                // If parent is null or the result is not a Transform, the clone is returned with
                // its transform unchanged.
                transformation = parent.TransformToVisual(child) as Transform;
            }

            if (transformation == null)
                return geo;

            // The geometry's existing transform is applied first, then the parent-to-child
            // mapping.
            geo.Transform = new MatrixTransform(geo.Transform.Value * transformation.Value);

            return geo;
        }

        /// <summary>
        /// arcSeg comes from the panel and serves as the frame. After PrepareAngles, the angles of
        /// hSegment define the span the new arc is aligned within, while arcSeg is merged with this
        /// element's own values.
        /// </summary>
        internal static SiSArcSegment CalcArcSegment(SiSArcSegment arcSeg, Size renderSize, double outlineRadius, double ringWidth, double startAngle, double sweepAngle, double scaleAngle, HorizontalAlignment alignment)
        {
            SiSArcSegment hSegment = arcSeg;

            var isEmpty = arcSeg.IsEmpty;

            var size = renderSize;

            double outline = outlineRadius;

            // Only NaN triggers the fallback to half the smaller render side; 200 x 100 gives 50.
            if (double.IsNaN(outline))
                outline = System.Math.Min(size.Width, size.Height) / 2;

            // The inner radius is clamped at 0, so a ring wider than the radius becomes a solid
            // slice. Example: an outer radius of 50 and a ring width of 10 give 40.
            double inline = System.Math.Max(outline - ringWidth, 0);

            // The sweep is the element's own sweep, or else the frame's sweep unless the frame is
            // empty, or else 360. It is multiplied by the scale, or 1 if the scale is NaN.
            // Example: a NaN sweep, an empty frame and a scale of 0.5 give 180.
            arcSeg.Merge(
                outline,
                inline,
                startAngle,
                GetDefinedValue(sweepAngle, isEmpty ? 360.0 : arcSeg.SweepAngle, 360.0) * GetDefinedValue(scaleAngle, 1.0, 1.0));
            if (SiCArcGeometry.IsNaN(startAngle))
            {
                arcSeg.StartAngle = 0.0;
            }

            SiCArcGeometry.PrepareAngles(ref arcSeg);

            SiCArcGeometry.PrepareAngles(ref hSegment);

            double sweep = hSegment.SweepAngle;

            // arcStart and arcEnd are the low and high angles of the frame in either direction,
            // and sweep becomes its size. Example: start 30 and sweep -60 give arcStart -30,
            // arcEnd 30 and sweep 60.
            double arcStart = sweep > 0 ? hSegment.StartAngle : hSegment.StartAngle + sweep;
            double arcEnd = sweep > 0 ? hSegment.StartAngle + sweep : hSegment.StartAngle;

            if (sweep < 0)
                sweep = -sweep;

            // In every case the element's own start angle acts as an offset added to the aligned
            // position. Center places the arc in the middle of the frame: a frame from 0 to 90
            // with a 30 degree arc starts at 30. Left starts the arc at arcStart; for a negative
            // sweep, the start is moved so the arc runs back to arcStart. Right makes the arc end
            // at arcEnd: with arcEnd 90 and a 30 degree arc, the start is 60.
            switch (alignment)
            {
                case HorizontalAlignment.Center:
                    arcSeg.StartAngle += arcStart + ((sweep - arcSeg.SweepAngle) / 2.0);
                    break;
                case HorizontalAlignment.Left:
                    arcSeg.StartAngle += (arcSeg.SweepAngle < 0) ? (arcStart - arcSeg.SweepAngle) : arcStart;
                    break;
                case HorizontalAlignment.Right:
                    arcSeg.StartAngle += (arcSeg.SweepAngle < 0) ? (arcEnd) : arcEnd - arcSeg.SweepAngle;
                    break;
                // Stretch leaves the arc unchanged when there is no frame. Otherwise the frame's
                // size replaces the arc's sweep, keeping its sign, and the start is anchored at
                // arcEnd for negative sweeps or arcStart for positive ones.
                case HorizontalAlignment.Stretch:
                    if (hSegment.IsEmpty)
                        break;

                    if (arcSeg.SweepAngle < 0)
                    {
                        arcSeg.SweepAngle = -sweep;
                        arcSeg.StartAngle += arcEnd;
                    }
                    else
                    {
                        arcSeg.SweepAngle = sweep;
                        arcSeg.StartAngle += arcStart;
                    }
                    break;
            }

            return arcSeg;
        }

        /// <summary>
        /// Returns the first of the three values that is not NaN, and the third value if all are
        /// NaN.
        /// </summary>
        private static double GetDefinedValue(double val1, double val2, double val3)
        {
            if (!double.IsNaN(val1)) return val1;
            if (!double.IsNaN(val2)) return val2;

            return val3;
        }

        /// <summary>
        /// Rotates around the origin rather than the centre, so the points are relative to the
        /// segment's centre. Example: start 0, sweep 90 and an outer radius of 50 give a rotation
        /// of 45 and an outer point of about (35.36, 35.36). An edge with unusable size counts as
        /// radius 0. An empty segment, or one with neither edge usable, yields the identity
        /// transform and points of (0, 0).
        /// </summary>
        internal static Transform Transform(SiSArcSegment segment, out Point pIn, out Point pOut)
        {
            if (!segment.IsEmpty)
            {
                bool useOut = SiCArcGeometry.IsUseable(segment.OutlineSize);
                bool useIn = SiCArcGeometry.IsUseable(segment.InlineSize);

                if (useIn || useOut)
                {
                    double inlineRadiusX = useIn ? segment.InlineSize.Width / 2.0 : 0;
                    double inlineRadiusY = useIn ? segment.InlineSize.Height / 2.0 : 0;

                    double outlineRadiusX = useOut ? segment.OutlineSize.Width / 2.0 : 0;
                    double outlineRadiusY = useOut ? segment.OutlineSize.Height / 2.0 : 0;

                    RotateTransform rotationStart = new RotateTransform(segment.StartAngle + (segment.SweepAngle / 2.0));

                    Point p2In = rotationStart.Transform(new Point(inlineRadiusX, 0));
                    Point p2Out = rotationStart.Transform(new Point(outlineRadiusX, 0));

                    p2In.Y = p2In.Y * ((inlineRadiusX != 0) ? inlineRadiusY / inlineRadiusX : 1.0);
                    p2Out.Y = p2Out.Y * ((outlineRadiusX != 0) ? outlineRadiusY / outlineRadiusX : 1.0);

                    pIn = p2In;
                    pOut = p2Out;

                    return rotationStart;
                }
            }

            pOut = default(Point);
            pIn = default(Point);
            return System.Windows.Media.Transform.Identity;
        }

        #endregion
    }
}

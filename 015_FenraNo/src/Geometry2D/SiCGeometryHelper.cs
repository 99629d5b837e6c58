namespace FenraNo.Geometry2D
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// End point and reversal of path figures.
    /// </summary>
    public static class SiCGeometryHelper
    {
        /// <summary>
        /// The point the figure ends at (its start point when it has no segments).
        /// </summary>
        public static Point GetEndPoint(PathFigure figure)
        {
            Point end = figure.StartPoint;
            foreach (var segment in figure.Segments)
                end = GetEndPoint(segment, end);
            return end;
        }

        /// <summary>
        /// A new figure that runs the same path backwards, from the end point to the start point.
        /// </summary>
        public static PathFigure InvertFigure(PathFigure figure)
        {
            var segments = new List<PathSegment>();
            Point start = figure.StartPoint;
            foreach (var segment in figure.Segments)
            {
                segments.Insert(0, InvertSegment(segment, start));
                start = GetEndPoint(segment, start);
            }
            return new PathFigure(start, segments, figure.IsClosed) { IsFilled = figure.IsFilled };
        }

        private static Point GetEndPoint(PathSegment segment, Point start)
        {
            if (segment is LineSegment line) return line.Point;
            if (segment is ArcSegment arc) return arc.Point;
            if (segment is BezierSegment bezier) return bezier.Point3;
            if (segment is QuadraticBezierSegment quadratic) return quadratic.Point2;
            var points = GetPolyPoints(segment);
            return points != null && points.Count > 0 ? points[points.Count - 1] : start;
        }

        private static PathSegment InvertSegment(PathSegment segment, Point start)
        {
            if (segment is LineSegment line)
                return new LineSegment(start, line.IsStroked) { IsSmoothJoin = line.IsSmoothJoin };
            if (segment is ArcSegment arc)
                return new ArcSegment(start, arc.Size, arc.RotationAngle, arc.IsLargeArc,
                    arc.SweepDirection == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, arc.IsStroked) { IsSmoothJoin = arc.IsSmoothJoin };
            if (segment is BezierSegment bezier)
                return new BezierSegment(bezier.Point2, bezier.Point1, start, bezier.IsStroked) { IsSmoothJoin = bezier.IsSmoothJoin };
            if (segment is QuadraticBezierSegment quadratic)
                return new QuadraticBezierSegment(quadratic.Point1, start, quadratic.IsStroked) { IsSmoothJoin = quadratic.IsSmoothJoin };

            // Poly segments: the whole point list, start point included, backwards.
            var points = new[] { start }.Concat(GetPolyPoints(segment) ?? new PointCollection()).Reverse().Skip(1).ToList();
            if (segment is PolyBezierSegment)
                return new PolyBezierSegment(points, segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin };
            if (segment is PolyQuadraticBezierSegment)
                return new PolyQuadraticBezierSegment(points, segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin };
            return new PolyLineSegment(points, segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin };
        }

        private static PointCollection GetPolyPoints(PathSegment segment)
        {
            if (segment is PolyLineSegment polyLine) return polyLine.Points;
            if (segment is PolyBezierSegment polyBezier) return polyBezier.Points;
            if (segment is PolyQuadraticBezierSegment polyQuadratic) return polyQuadratic.Points;
            return null;
        }
    }
}

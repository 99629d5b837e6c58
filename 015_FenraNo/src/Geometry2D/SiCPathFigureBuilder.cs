/*
 * Builds one WPF PathFigure by appending segments, figures or whole geometries onto a figure that
 * the builder creates or is handed. The Append overloads funnel downward. A Geometry becomes a
 * PathGeometry, and its figure collection is appended one figure at a time. Each figure appends
 * its segments, optionally after a connecting line from the current end point. SiCGeometryHelper
 * supplies end points and figure inversion, and SiCGeoMath supplies the distance used to decide
 * whether to reverse a figure. IsStroked and IgnoreClosedFlag are read during each figure append,
 * so set them before appending.
 */
namespace FenraNo.Geometry2D
{
    using System;

    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A helper class for building complex paths.
    /// </summary>
    public class SiCPathFigureBuilder
    {
        private PathFigure figure;
        public PathFigure Figure
        {
            get
            {
                return this.figure;
            }
        }

        /// <summary>
        /// Applies only to the connecting LineSegment that Append inserts between figures; appended
        /// segments keep their own stroke flag.
        /// </summary>
        public bool IsStroked
        {
            get
            {
                return this.isStroked;
            }
            set
            {
                this.isStroked = value;
            }
        }

        /// <summary>
        /// When false, appending a closed figure throws instead of merging it into the open target;
        /// the default is true.
        /// </summary>
        public bool IgnoreClosedFlag
        {
            get
            {
                return this.ignoreClosedFlag;
            }

            set
            {
                this.ignoreClosedFlag = value;
            }
        }

        private bool isStroked = true;
        private bool ignoreClosedFlag = true;

        /// <summary>
        /// Initializes a new instance of the PathFigureBuilder class.
        /// </summary>
        public SiCPathFigureBuilder()
        {
            this.figure = new PathFigure();
        }

        /// <summary>
        /// Initializes a new instance of the PathFigureBuilder class.
        /// </summary>
        public SiCPathFigureBuilder(bool isClosed)
        {
            this.figure = new PathFigure();
            this.figure.IsClosed = isClosed;
        }
        
        /// <summary>
        /// Initializes a new instance of the PathFigureBuilder class.
        /// </summary>
        public SiCPathFigureBuilder(Point startPoint, bool isClosed)
        {
            this.figure = new PathFigure();
            this.figure.StartPoint = startPoint;
            this.figure.IsClosed = isClosed;
        }
        
        /// <summary>
        /// Wraps the given figure directly, so later appends change the caller's instance; null
        /// falls back to a fresh empty figure.
        /// </summary>
        public SiCPathFigureBuilder(PathFigure targetFigure)
        {
            this.figure = targetFigure == null ? new PathFigure() : targetFigure;
        }
        #region Query and Set.
        public Point StartPoint
        {
            get
            {
                return this.figure.StartPoint;
            }

            set
            {
                this.figure.StartPoint = value;
            }
        }

        public Point GetEndPoint()
        {
            return SiCGeometryHelper.GetEndPoint(this.figure);
        }
        #endregion

        #region Append geometries.
        /// <summary>
        /// Appends one figure's segments, optionally reversing the figure first so that whichever
        /// end lies nearer the current end point becomes the join. Example: the current end is
        /// (0,0) and the figure runs from (10,0) to (1,0); the distances are 10 and 1, so the
        /// reversed figure is used and starts at (1,0).
        /// </summary>
        public void Append(PathFigure figure, bool connectWithNearestEndPoint, bool ignoreStartPoint, bool cloneSegments)
        {
            if (figure == null) { throw new ArgumentNullException("figure"); }
            
            var figureSegments = figure.Segments;
            var segmentCount = figureSegments.Count;
            if (figureSegments == null || figureSegments.Count == 0) { return; }

            if (!this.ignoreClosedFlag && figure.IsClosed) { throw new InvalidOperationException("Figure to add is Closed"); }

            var figureEndPoint = SiCGeometryHelper.GetEndPoint(figure);
            var figureStartPoint = figure.StartPoint;
            var targetEndPoint = SiCGeometryHelper.GetEndPoint(this.figure);
            
            // Check if we need to invert the geometries.
            if (connectWithNearestEndPoint && figureEndPoint != figureStartPoint)
            {
                // Reached only when the figure's two ends differ; reversal happens only on a
                // strict improvement, so equal distances keep the original direction.
                double normalDistance = SiCGeoMath.Distance(targetEndPoint, figureStartPoint);
                double invertedDistance = SiCGeoMath.Distance(targetEndPoint, figureEndPoint);
                if (invertedDistance < normalDistance)
                {
                    figure = SiCGeometryHelper.InvertFigure(figure);
                    var temp = figureStartPoint;
                    figureStartPoint = figureEndPoint;
                    figureEndPoint = temp;

                    figureSegments = figure.Segments;
                    cloneSegments = false; // If we invert the geometry then the cloning has already been done.
                }
            }
            
            // Add a line to connect both geometry parts. If the current geometry has no extreme points then no line will be appended.
            var targetSegments = this.figure.Segments;
            // With ignoreStartPoint true, the figure's start point is dropped and its first
            // segment continues from the current end. Otherwise a gap is bridged with a straight
            // line, and no line is added when the points already coincide.
            if (!ignoreStartPoint && targetEndPoint != figureStartPoint)
            {
                targetSegments.Add(new LineSegment(figureStartPoint, this.isStroked));
            }

            // Add the segments.
            for (var i = 0; i < segmentCount; i++)
            {
                var segment = figureSegments[i];
                // Frozen segments are copied with CloneCurrentValue even when cloneSegments is
                // false, so the target receives a modifiable copy; unfrozen segments are shared
                // unless cloning is requested.
                targetSegments.Add((cloneSegments || segment.IsFrozen) ? segment.CloneCurrentValue() : segment);
            }
        }

        /// <summary>
        /// Appends raw segments with no connecting line and no start point handling; the same
        /// clone-if-frozen rule applies.
        /// </summary>
        public void Append(IEnumerable<PathSegment> segments, bool cloneSegments)
        {
            if (segments == null) { throw new ArgumentNullException("segments"); }

            var targetSegments = this.figure.Segments;

            foreach (var segment in segments)
            {
                targetSegments.Add((cloneSegments || segment.IsFrozen) ? segment.CloneCurrentValue() : segment);
            }
        }

        public void Append(PathSegment segment, bool cloneSegment)
        {
            if (segment == null) { throw new ArgumentNullException("segment"); }
            this.figure.Segments.Add((cloneSegment || segment.IsFrozen) ? segment.CloneCurrentValue() : segment);
        }

        /// <summary>
        /// Figures are appended in order, so reversal and connecting lines are decided per figure
        /// against the end point left by the previous one.
        /// </summary>
        public void Append(PathFigureCollection figures, bool connectWithNearestEndPoint, bool ignoreStartPoint, bool cloneSegments)
        {
            if (figures == null) { throw new ArgumentNullException("figures"); }
            
            var figureCount = figures.Count;
            if (figureCount == 0) { return; }

            for (var i = 0; i < figureCount; i++)
            {
                Append(figures[i], connectWithNearestEndPoint, ignoreStartPoint, cloneSegments);
            }
        }

        /// <summary>
        /// A non-path geometry, or a PathGeometry with a non-identity transform, is converted by
        /// PathGeometry.CreateFromGeometry. That result is newly created, so its segments are taken
        /// without cloning. An untransformed PathGeometry has its segments cloned, so the target
        /// never shares segment objects with the source geometry.
        /// </summary>
        public void Append(Geometry geometry, bool connectWithNearestEndPoint, bool ignoreStartPoint)
        {
            if (geometry == null) { throw new ArgumentNullException("geometry"); }

            Transform gTransform = geometry.Transform;
            var geometryPath = geometry as PathGeometry;
            var cloneSegments = true;

            if (geometryPath == null || (gTransform != null && gTransform != Transform.Identity))
            {
                geometryPath = PathGeometry.CreateFromGeometry(geometry);
                cloneSegments = false;
            }

            Append(geometryPath.Figures, connectWithNearestEndPoint, ignoreStartPoint, cloneSegments);
        }
        #endregion

        /// <summary>
        /// Removes segments only; StartPoint and IsClosed keep their current values.
        /// </summary>
        public void Clear()
        {
            this.figure.Segments.Clear();
        }

        public override string ToString()
        {
            return this.figure.ToString();
        }
    }
}

/*
 * Holds one ring slice: outer and inner sizes, which store diameters, plus start and sweep angles
 * in degrees. Merge overwrites only the parts given as usable or non-NaN, keeping the rest. Equals
 * and GetHashCode cover all four fields. GetArcCenterPoint finds the point midway through the ring
 * at the slice's middle angle, which the arc panel uses to place children.
 */
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Arc
{
    public struct SiSArcSegment
    {
        private Size _outlineSize;
        private Size _inlineSize;
        private double _startAngle;
        private double _sweepAngle;
        /// <summary>
        /// Both sizes are Size.Empty and both angles NaN. Because this is a struct, every read of
        /// Empty returns a copy.
        /// </summary>
        private static SiSArcSegment s_empty = new SiSArcSegment(Size.Empty, Size.Empty, double.NaN, double.NaN);
        
        #region public properties

        public Size OutlineSize
        {
            get
            {
                return _outlineSize;
            }

            set
            {
                _outlineSize = value;
            }
        }

        public Size InlineSize
        {
            get
            {
                return _inlineSize;
            }

            set
            {
                _inlineSize = value;
            }
        }

        public double StartAngle
        {
            get
            {
                return _startAngle;
            }

            set
            {
                _startAngle = value;
            }
        }

        public double SweepAngle
        {
            get
            {
                return _sweepAngle;
            }

            set
            {
                _sweepAngle = value;
            }
        }
        #endregion

        #region Construct

        public SiSArcSegment(Size outlineSize, Size inlineSize, double startAngle, double sweepAngle)
        {
            _outlineSize = outlineSize;
            _inlineSize = inlineSize;
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
        }

        /// <summary>
        /// Radii are doubled to diameters: radii 100 and 60 give sizes 200x200 and 120x120. Radii
        /// must be non-negative, since Size rejects negative dimensions with an ArgumentException.
        /// </summary>
        public SiSArcSegment(double outlineRadius, double inlineRadius, double startAngle, double sweepAngle)
        {
            outlineRadius *= 2.0;
            inlineRadius *= 2.0;
            _outlineSize = new Size(outlineRadius, outlineRadius);
            _inlineSize = new Size(inlineRadius, inlineRadius);
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
        }
        #endregion

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so two Empty segments compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SiSArcSegment)
            {
                SiSArcSegment rhs = (SiSArcSegment)obj;

                if (!this._startAngle.Equals(rhs._startAngle))
                    return false;
                if (!this._sweepAngle.Equals(rhs._sweepAngle))
                    return false;
                if (this._inlineSize != rhs._inlineSize)
                    return false;
                if (this._outlineSize != rhs._outlineSize)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the four field hashes, so equal segments always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this._startAngle.GetHashCode() +
                _sweepAngle.GetHashCode() +
                _inlineSize.GetHashCode() +
                _outlineSize.GetHashCode();
        }

        public bool IsEmpty
        {
            // Both sizes must be empty; angles are not checked, so a segment with angles but no
            // sizes still counts as empty.
            get { return _inlineSize.IsEmpty && _outlineSize.IsEmpty; }
        }

        public bool IsUseable
        {
            get { return SiCArcGeometry.IsUseable(this._inlineSize) && SiCArcGeometry.IsUseable(this._outlineSize); }
        }

        /// <summary>
        /// Negative radii are clamped to 0 before doubling, so -5 gives a 0x0 size rather than an
        /// exception.
        /// </summary>
        internal void Merge(double outlineRadius, double inlineRadius, double startAngle, double sweepAngle)
        {
            outlineRadius = outlineRadius < 0 ? 0 : outlineRadius * 2;
            inlineRadius = inlineRadius < 0 ? 0 : inlineRadius * 2;
            Merge(new Size(outlineRadius, outlineRadius), new Size(inlineRadius, inlineRadius), startAngle, sweepAngle);
        }

        /// <summary>
        /// Sizes that SiCArcGeometry.IsUseable rejects and NaN angles leave the current field in
        /// place, so callers pass NaN to mean "keep".
        /// </summary>
        internal void Merge(Size outlineSize, Size inlineSize, double startAngle, double sweepAngle)
        {
            if (SiCArcGeometry.IsUseable(outlineSize))
                _outlineSize = outlineSize;
            if (SiCArcGeometry.IsUseable(inlineSize))
                _inlineSize = inlineSize;

            if (!double.IsNaN(startAngle))
                _startAngle = startAngle;
            if (!double.IsNaN(sweepAngle))
                _sweepAngle = sweepAngle;
        }

        public static SiSArcSegment Empty
        {
            get { return s_empty; }
        }

        /// <summary>
        /// Example: outline 200, inline 100, start 0, sweep 90. Both radii are rotated by 45
        /// degrees to about (70.7, 70.7) and (35.4, 35.4). Their midpoint (53.0, 53.0) lies 75 from
        /// the centre, and point is added as an offset.
        /// </summary>
        internal System.Windows.Point GetArcCenterPoint(System.Windows.Point point)
        {
            // Size.Empty has negative-infinite dimensions, so an empty size is treated as radius 0
            // to avoid infinite coordinates.
            System.Windows.Point io = _outlineSize.IsEmpty ? new Point() : new Point(_outlineSize.Width / 2.0, 0);
            System.Windows.Point ii = _inlineSize.IsEmpty ? new Point() : new Point(_inlineSize.Width / 2.0, 0);
            RotateTransform rt = new RotateTransform(_startAngle + _sweepAngle / 2.0);
            io = rt.Transform(io);
            ii = rt.Transform(ii);
            return new Point((io.X - ii.X) / 2.0 + ii.X + point.X, (io.Y - ii.Y) / 2.0 + ii.Y + point.Y);
        }
    }
}

/*
 * Lays out children in a centre region the size of the panel, with edge regions placed just
 * outside its bounds on each side, and slides content by a fraction of an edge's size to bring
 * that edge into view. MeasureOverride resolves each edge's size and stores it in private fields.
 * That size is either the explicit width or height, or the largest desired size of that edge's
 * children. ArrangeOverride reads those fields, so it relies on a measure pass having run first.
 * Both passes turn HorizontalShift and VerticalShift into offsets in the same way and pass them,
 * per child, to AlignmentCache. Its per-edge alignments decide which sides of that child's
 * rectangle follow the offset.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// The panel's desired size counts only the centre. Edge children add to the cross dimension
    /// only: height for Left and Right, width for Top and Bottom. They never add to the docking
    /// dimension, because edges are arranged at negative coordinates or beyond finalSize rather
    /// than inside it.
    /// </summary>
    public class SiCExtensionPanel : Panel
    {
        // Using a DependencyProperty as the backing store for DockArea.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DockAreaProperty =
            DependencyProperty.RegisterAttached(
                "DockArea",
                typeof(SiEDockArea),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    SiEDockArea.Center,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure)
                );

        /// <summary>
        /// Which region a child occupies; the default is Center. AffectsParentMeasure on this and
        /// the four alignment properties means that changing them on a child re-runs this panel's
        /// MeasureOverride.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        [DisplayName("DockArea")]
        public static SiEDockArea GetDockArea(DependencyObject obj)
        {
            return (SiEDockArea)obj.GetValue(DockAreaProperty);
        }
        public static void SetDockArea(DependencyObject obj, SiEDockArea value)
        {
            obj.SetValue(DockAreaProperty, value);
        }

        // Using a DependencyProperty as the backing store for LeftAlignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "LeftAlignment",
                typeof(SiEDockAlignment),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    SiEDockAlignment.Moveable,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure)
                );

        /// <summary>
        /// Decides whether a child's left side follows the horizontal offset while the layout is
        /// shifted; it is read through AlignmentCache.Left, and also by the Fixed special cases for
        /// Left and Right children in ArrangeOverride. The default Moveable makes the side follow
        /// every offset.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        [DisplayName("LeftAlignment")]
        public static SiEDockAlignment GetLeftAlignment(DependencyObject obj)
        {
            return (SiEDockAlignment)obj.GetValue(LeftAlignmentProperty);
        }
        public static void SetLeftAlignment(DependencyObject obj, SiEDockAlignment value)
        {
            obj.SetValue(LeftAlignmentProperty, value);
        }

        // Using a DependencyProperty as the backing store for RightAlignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RightAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "RightAlignment",
                typeof(SiEDockAlignment),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    SiEDockAlignment.Moveable,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure)
                );

        /// <summary>
        /// Counterpart of LeftAlignment for the child's right side; a Fixed value here also
        /// switches the Left and Right special cases in ArrangeOverride.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        [DisplayName("RightAlignment")]
        public static SiEDockAlignment GetRightAlignment(DependencyObject obj)
        {
            return (SiEDockAlignment)obj.GetValue(RightAlignmentProperty);
        }
        public static void SetRightAlignment(DependencyObject obj, SiEDockAlignment value)
        {
            obj.SetValue(RightAlignmentProperty, value);
        }

        // Using a DependencyProperty as the backing store for TopAlignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TopAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "TopAlignment",
                typeof(SiEDockAlignment),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    SiEDockAlignment.Moveable,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure)
                );

        /// <summary>
        /// Decides whether a child's top side follows the vertical offset, in the same way
        /// LeftAlignment does on the horizontal axis.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        [DisplayName("TopAlignment")]
        public static SiEDockAlignment GetTopAlignment(DependencyObject obj)
        {
            return (SiEDockAlignment)obj.GetValue(TopAlignmentProperty);
        }
        public static void SetTopAlignment(DependencyObject obj, SiEDockAlignment value)
        {
            obj.SetValue(TopAlignmentProperty, value);
        }

        // Using a DependencyProperty as the backing store for BottomAlignment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BottomAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "BottomAlignment",
                typeof(SiEDockAlignment),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    SiEDockAlignment.Moveable,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure)
                );

        /// <summary>
        /// Counterpart of TopAlignment for the child's bottom side; a Fixed value here also
        /// switches the Top and Bottom special cases in ArrangeOverride.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        [Category("Layout")]
        [DisplayName("BottomAlignment")]
        public static SiEDockAlignment GetBottomAlignment(DependencyObject obj)
        {
            return (SiEDockAlignment)obj.GetValue(BottomAlignmentProperty);
        }
        public static void SetBottomAlignment(DependencyObject obj, SiEDockAlignment value)
        {
            obj.SetValue(BottomAlignmentProperty, value);
        }

        // Using a DependencyProperty as the backing store for LeftWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftWidthProperty =
            DependencyProperty.Register(
                "LeftWidth",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure),
                IsWidthHeightValid);

        /// <summary>
        /// Width of the left edge region in device-independent units. NaN, the default, sizes it to
        /// the widest Left child. LengthConverter lets markup give it with a unit such as px, in,
        /// cm or pt, or as Auto for NaN.
        /// </summary>
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double LeftWidth
        {
            get { return (double)GetValue(LeftWidthProperty); }
            set { SetValue(LeftWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for RightWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RightWidthProperty =
            DependencyProperty.Register(
                "RightWidth",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure),
                IsWidthHeightValid);

        /// <summary>
        /// Width of the right edge region; NaN sizes it to the widest Right child.
        /// </summary>
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double RightWidth
        {
            get { return (double)GetValue(RightWidthProperty); }
            set { SetValue(RightWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for TopHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TopHeightProperty =
            DependencyProperty.Register(
                "TopHeight",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure),
                IsWidthHeightValid);

        /// <summary>
        /// Height of the top edge region; NaN sizes it to the tallest Top child.
        /// </summary>
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double TopHeight
        {
            get { return (double)GetValue(TopHeightProperty); }
            set { SetValue(TopHeightProperty, value); }
        }

        // Using a DependencyProperty as the backing store for BottomHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BottomHeightProperty =
            DependencyProperty.Register(
                "BottomHeight",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsMeasure),
                IsWidthHeightValid);

        /// <summary>
        /// Height of the bottom edge region; NaN sizes it to the tallest Bottom child.
        /// </summary>
        [Category("Layout")]
        [TypeConverter(typeof(LengthConverter))]
        public double BottomHeight
        {
            get { return (double)GetValue(BottomHeightProperty); }
            set { SetValue(BottomHeightProperty, value); }
        }

        /// <summary>
        /// Validation for the four edge sizes. It accepts NaN, meaning size to content, or any
        /// finite value from 0 upward. Negative values and both infinities fail, and negative
        /// infinity fails the &gt;= 0 test, so SetValue throws instead of storing them. Rejecting
        /// +infinity keeps MeasureOverride's internal use of +infinity as the unset marker
        /// unambiguous.
        /// </summary>
        private static bool IsWidthHeightValid(object value)
        {
            var width = (double)value;
            return double.IsNaN(width)
                || ((width >= 0.0) && !double.IsPositiveInfinity(width));
        }

        // Using a DependencyProperty as the backing store for HorizontalShift.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HorizontalShiftProperty =
            DependencyProperty.Register(
                "HorizontalShift",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    null,
                    HorizontalShiftCoerceValueCallback)
                );

        /// <summary>
        /// Fraction of an edge region the layout slides by. Positive values move content right by
        /// that fraction of the resolved left width, revealing the left region. Negative values
        /// move it left by that fraction of the right width. Example: left width 200 and shift 0.5
        /// give a 100 unit offset.
        /// </summary>
        [Category("Layout")]
        public double HorizontalShift
        {
            get { return (double)GetValue(HorizontalShiftProperty); }
            set { SetValue(HorizontalShiftProperty, value); }
        }

        /// <summary>
        /// Clamps to -1..1, so a value of 1 reveals the whole edge region and no more: -3 becomes
        /// -1.0 and 2 becomes 1.0. NaN passes through unchanged because both comparisons are false;
        /// the layout passes then compute a zero offset from it.
        /// </summary>
        private static object HorizontalShiftCoerceValueCallback(DependencyObject sender, object value)
        {
            var shift = (double)value;
            if (shift < -1)
                return -1.0;

            if (shift > 1)
                return 1.0;

            return value;
        }

        // Using a DependencyProperty as the backing store for VerticalShift.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty VerticalShiftProperty =
            DependencyProperty.Register(
                "VerticalShift",
                typeof(double),
                typeof(SiCExtensionPanel),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure,
                    null,
                    VerticalShiftCoerceValueCallback)
                );

        /// <summary>
        /// Vertical counterpart of HorizontalShift. Positive values use the top height and move
        /// content down; negative values use the bottom height and move content up.
        /// </summary>
        [Category("Layout")]
        public double VerticalShift
        {
            get { return (double)GetValue(VerticalShiftProperty); }
            set { SetValue(VerticalShiftProperty, value); }
        }

        /// <summary>
        /// Same clamp to -1..1 as the horizontal callback, with NaN again passing through.
        /// </summary>
        private static object VerticalShiftCoerceValueCallback(DependencyObject sender, object value)
        {
            var shift = (double)value;
            if (shift < -1)
                return -1.0;

            if (shift > 1)
                return 1.0;

            return value;
        }

        /// <summary>
        /// Edge sizes resolved by the last MeasureOverride: the explicit value when set, otherwise
        /// the largest desired size among that edge's children. They start at 0, so the first
        /// measure computes a zero offset whatever the shift properties hold. ArrangeOverride and
        /// the next measure both read them.
        /// </summary>
        private double _leftWidth;
        private double _rightWidth;
        private double _topHeight;
        private double _bottomHeight;

        /// <summary>
        /// Measures every child, returns the desired size of the centre and records the resolved
        /// edge sizes. The offsets here use the edge sizes from the previous pass, because the
        /// current sizes are only known after the loop.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size();

            var children = InternalChildren;
            int i = 0, count = children.Count;

            double left = 0.0, right = 0.0, top = 0.0, bottom = 0.0;

            // An unset edge size becomes +infinity, so that edge's children are measured
            // unconstrained in the docking direction and the loop's maximum replaces it
            // afterwards. The same applies to the three sizes below.
            double leftWidth = LeftWidth;
            if (double.IsNaN(leftWidth))
                leftWidth = double.PositiveInfinity;

            double rightWidth = RightWidth;
            if (double.IsNaN(rightWidth))
                rightWidth = double.PositiveInfinity;

            double topHeight = TopHeight;
            if (double.IsNaN(topHeight))
                topHeight = double.PositiveInfinity;

            double bottomHeight = BottomHeight;
            if (double.IsNaN(bottomHeight))
                bottomHeight = double.PositiveInfinity;

            // Converts the shift fraction to units. A positive shift scales the left width and a
            // negative one scales the right width, keeping its sign: right width 80 and shift
            // -0.25 give -20. Neither branch runs for 0 or NaN, which leaves the offset at 0.
            var horzShift = HorizontalShift;
            double horzShiftLength = 0.0;
            if (horzShift > 0.0)
                horzShiftLength = _leftWidth * horzShift;
            if (horzShift < 0.0)
                horzShiftLength = _rightWidth * horzShift;

            // The vertical offset uses the top height for positive shifts and the bottom height
            // for negative shifts.
            var vertShift = VerticalShift;
            double vertShiftLength = 0.0;
            if (vertShift > 0.0)
                vertShiftLength = _topHeight * vertShift;
            if (vertShift < 0.0)
                vertShiftLength = _bottomHeight * vertShift;

            for (; i < count; i++)
            {
                var element = children[i];
                // Null entries are skipped here and in ArrangeOverride alike.
                if (element == null)
                    continue;

                var childAvailableSize = availableSize;

                // The available size changes only when an offset is non-zero; otherwise no
                // alignment is read. CalcAvailableSize reduces the available size by the amount
                // that a side moving inward cuts off, so a Center child is measured to the
                // rectangle ArrangeOverride will give it.
                if (horzShiftLength != 0.0 || vertShiftLength != 0.0)
                {
                    var cache = new AlignmentCache(element);
                    childAvailableSize = cache.CalcAvailableSize(horzShiftLength, vertShiftLength, childAvailableSize);
                }

                switch (GetDockArea(element))
                {
                    // Center children set both dimensions of the panel's desired size.
                    case SiEDockArea.Center:
                        element.Measure(childAvailableSize);
                        size.Width = Math.Max(size.Width, element.DesiredSize.Width);
                        size.Height = Math.Max(size.Height, element.DesiredSize.Height);
                        break;

                    // Fill children are measured but never affect the desired size, because they
                    // are arranged over the centre plus all four edge regions.
                    case SiEDockArea.Fill:
                        element.Measure(childAvailableSize);
                        break;

                    // The width is the explicit left width, or infinity when unset; the widest
                    // child becomes the auto width. Only the child's height feeds the desired
                    // size.
                    case SiEDockArea.Left:
                        element.Measure(new Size(leftWidth, childAvailableSize.Height));
                        left = Math.Max(left, element.DesiredSize.Width);
                        size.Height = Math.Max(size.Height, element.DesiredSize.Height);
                        break;

                    // Same as Left, using the right width.
                    case SiEDockArea.Right:
                        element.Measure(new Size(rightWidth, childAvailableSize.Height));
                        right = Math.Max(right, element.DesiredSize.Width);
                        size.Height = Math.Max(size.Height, element.DesiredSize.Height);
                        break;

                    // Top children are constrained in height by the top height; their width feeds
                    // the desired size and their height feeds the auto top height.
                    case SiEDockArea.Top:
                        element.Measure(new Size(childAvailableSize.Width, topHeight));
                        size.Width = Math.Max(size.Width, element.DesiredSize.Width);
                        top = Math.Max(top, element.DesiredSize.Height);
                        break;

                    // Same as Top, using the bottom height.
                    case SiEDockArea.Bottom:
                        element.Measure(new Size(childAvailableSize.Width, bottomHeight));
                        size.Width = Math.Max(size.Width, element.DesiredSize.Width);
                        bottom = Math.Max(bottom, element.DesiredSize.Height);
                        break;

                    // A value outside the six known areas throws and aborts the measure pass.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // An edge with an unset size takes the largest desired size seen, and resolves to 0
            // when it has no children. Example: two Left children wanting 120 and 150 with
            // LeftWidth unset give 150.
            _leftWidth = double.IsPositiveInfinity(leftWidth) ? left : leftWidth;
            _rightWidth = double.IsPositiveInfinity(rightWidth) ? right : rightWidth;
            _topHeight = double.IsPositiveInfinity(topHeight) ? top : topHeight;
            _bottomHeight = double.IsPositiveInfinity(bottomHeight) ? bottom : bottomHeight;

            return size;
        }

        /// <summary>
        /// Places the centre at 0,0 with finalSize and puts each edge region just outside it. Left
        /// runs from minus the left width to 0, Right from finalSize.Width onward, and Top and
        /// Bottom likewise on the vertical axis. The offsets are recomputed from the fields that
        /// MeasureOverride just set. Each child's alignments then decide how it moves, and
        /// finalSize is returned unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var children = InternalChildren;
            int i = 0, count = children.Count;

            var horzShift = HorizontalShift;
            double horzShiftLength = 0.0;
            if (horzShift > 0.0)
                horzShiftLength = _leftWidth * horzShift;
            if (horzShift < 0.0)
                horzShiftLength = _rightWidth * horzShift;

            var vertShift = VerticalShift;
            double vertShiftLength = 0.0;
            if (vertShift > 0.0)
                vertShiftLength = _topHeight * vertShift;
            if (vertShift < 0.0)
                vertShiftLength = _bottomHeight * vertShift;

            for (; i < count; i++)
            {
                var element = children[i];
                if (element == null)
                    continue;

                // A fresh cache for each child, so each child's alignments are read at most once
                // in this pass.
                var cache = new AlignmentCache(element);

                Rect arrangeRect;
                switch (cache.Area)
                {
                    case SiEDockArea.Center:
                        // With no shift the centre fills finalSize directly. The test is on the
                        // shift fraction, not the offset, so a shift with a zero edge size still
                        // goes through CalcArrangeRect, which then returns the same rectangle.
                        if (horzShift == 0.0 && vertShift == 0.0)
                            element.Arrange(new Rect(finalSize));
                        else
                        {
                            arrangeRect = cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                                0, 0, finalSize.Width, finalSize.Height);

                            element.Arrange(arrangeRect);
                        }
                        break;

                    // Fill spans the centre and all four edge regions. Example: width 500, left
                    // 200 and right 80 give x from -200 to 580, a width of 780, before the offset
                    // is applied.
                    case SiEDockArea.Fill:
                        element.Arrange(cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                            -_leftWidth, -_topHeight, finalSize.Width + _rightWidth, finalSize.Height + _bottomHeight));
                        break;

                    // With Moveable sides and a 100 offset, a 200 wide left region at -200..0
                    // moves to -100..100 and is half revealed.
                    case SiEDockArea.Left:
                        arrangeRect = cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                            -_leftWidth, 0, 0, finalSize.Height);

                        var leftAlign = cache.Left;
                        // A Left child whose left side is Fixed replaces the horizontal part of
                        // the rectangle. If its right side is not Fixed, it fills only the
                        // revealed strip from 0: left width 200 and shift 0.5 give x 0, width 100,
                        // and a leftward or zero offset gives width 0. With both sides Fixed it
                        // stays in its unshifted place. Y and height still come from
                        // CalcArrangeRect.
                        if (leftAlign == SiEDockAlignment.Fixed)
                        {
                            if (cache.Right != SiEDockAlignment.Fixed)
                            {
                                arrangeRect.X = 0.0;
                                arrangeRect.Width = horzShiftLength > 0.0 ? horzShiftLength : 0.0;
                            }
                            else
                            {
                                arrangeRect.X = -_leftWidth;
                                arrangeRect.Width = _leftWidth;
                            }
                        }

                        element.Arrange(arrangeRect);
                        break;

                    // The right region starts at the panel's right edge: width 500 and right width
                    // 80 give 500..580 before the offset.
                    case SiEDockArea.Right:
                        arrangeRect = cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                            finalSize.Width, 0, finalSize.Width + _rightWidth, finalSize.Height);

                        var rightAlign = cache.Right;
                        // Mirror of the Left case. Width 500 and offset -20 give x 480, width 20,
                        // the revealed strip; a rightward offset gives width 0. With both sides
                        // Fixed the child stays at its unshifted place.
                        if (rightAlign == SiEDockAlignment.Fixed)
                        {
                            if (cache.Left != SiEDockAlignment.Fixed)
                            {
                                arrangeRect.X = finalSize.Width + horzShiftLength;
                                arrangeRect.Width = horzShiftLength < 0.0 ? -horzShiftLength : 0.0;
                            }
                            else
                            {
                                arrangeRect.X = finalSize.Width;
                                arrangeRect.Width = _rightWidth;
                            }
                        }

                        element.Arrange(arrangeRect);
                        break;

                    // The top region runs from minus the top height to 0. The Fixed handling below
                    // mirrors Left on the vertical axis, while X and width still come from
                    // CalcArrangeRect.
                    case SiEDockArea.Top:
                        arrangeRect = cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                            0, -_topHeight, finalSize.Width, 0);

                        var topAlign = cache.Top;
                        if (topAlign == SiEDockAlignment.Fixed)
                        {
                            if (cache.Bottom != SiEDockAlignment.Fixed)
                            {
                                arrangeRect.Y = 0.0;
                                arrangeRect.Height = vertShiftLength > 0.0 ? vertShiftLength : 0.0;
                            }
                            else
                            {
                                arrangeRect.Y = -_topHeight;
                                arrangeRect.Height = _topHeight;
                            }
                        }

                        element.Arrange(arrangeRect);
                        break;

                    // The bottom region starts at finalSize.Height. Its Fixed handling mirrors
                    // Right: height 300 and offset -40 give y 260, height 40.
                    case SiEDockArea.Bottom:
                        arrangeRect = cache.CalcArrangeRect(horzShiftLength, vertShiftLength,
                            0, finalSize.Height, finalSize.Width, finalSize.Height + _bottomHeight);

                        var bottomAlign = cache.Bottom;
                        if (bottomAlign == SiEDockAlignment.Fixed)
                        {
                            if (cache.Top != SiEDockAlignment.Fixed)
                            {
                                arrangeRect.Y = finalSize.Height + vertShiftLength;
                                arrangeRect.Height = vertShiftLength < 0.0 ? -vertShiftLength : 0.0;
                            }
                            else
                            {
                                arrangeRect.Y = finalSize.Height;
                                arrangeRect.Height = _bottomHeight;
                            }
                        }

                        element.Arrange(arrangeRect);
                        break;

                    // A value outside the six known areas throws and aborts the arrange pass.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Per-child snapshot of the dock area, with the four edge alignments read lazily. It is a
        /// mutable struct whose getters write the value they read back into it. Each instance is
        /// therefore held in a local variable, and each copy keeps its own cache.
        /// </summary>
        private struct AlignmentCache
        {
            private readonly UIElement _element;
            private readonly SiEDockArea _area;
            private SiEDockAlignment _left;
            private SiEDockAlignment _right;
            private SiEDockAlignment _top;
            private SiEDockAlignment _bottom;

            public AlignmentCache(UIElement element)
            {
                _element = element;
                _area = GetDockArea(element);
                // -1 marks an alignment as not yet read; the getters fetch the attached property
                // while the stored value is negative.
                _left = (SiEDockAlignment)(-1);
                _right = (SiEDockAlignment)(-1);
                _top = (SiEDockAlignment)(-1);
                _bottom = (SiEDockAlignment)(-1);
            }

            public SiEDockArea Area => _area;

            /// <summary>
            /// Reads LeftAlignment on first use and then reuses it. Right, Top and Bottom follow
            /// the same pattern with their own properties.
            /// </summary>
            public SiEDockAlignment Left
            {
                get
                {
                    if (_left < 0)
                        _left = GetLeftAlignment(_element);

                    return _left;
                }
            }

            public SiEDockAlignment Right
            {
                get
                {
                    if (_right < 0)
                        _right = GetRightAlignment(_element);

                    return _right;
                }
            }

            public SiEDockAlignment Top
            {
                get
                {
                    if (_top < 0)
                        _top = GetTopAlignment(_element);

                    return _top;
                }
            }

            public SiEDockAlignment Bottom
            {
                get
                {
                    if (_bottom < 0)
                        _bottom = GetBottomAlignment(_element);

                    return _bottom;
                }
            }

            /// <summary>
            /// Takes a region's edges as left, top, right and bottom coordinates and moves each
            /// edge that the child's alignment lets follow the offset. Moveable edges follow every
            /// offset. A MoveableOnBoundedExtension left or top edge follows only positive offsets,
            /// and a right or bottom edge only negative ones. Example: 0..500 with offset 100 gives
            /// 100..600 for two Moveable sides but 100..500 for two bounded ones.
            /// </summary>
            public Rect CalcArrangeRect(double xOffset, double yOffset,
                double left, double top, double right, double bottom)
            {
                // A zero offset skips the alignment reads entirely, so an out-of-range alignment
                // throws only while the layout is shifted.
                if (xOffset != 0.0)
                {
                    switch (Left)
                    {
                        case SiEDockAlignment.Moveable:
                            left += xOffset;
                            // goto case continues into the Fixed case, so the right side is
                            // handled whatever the left side did.
                            goto case SiEDockAlignment.Fixed;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            // A bounded left edge moves only while the left region is being
                            // revealed.
                            if (xOffset > 0.0)
                                left += xOffset;

                            goto case SiEDockAlignment.Fixed;

                        case SiEDockAlignment.Fixed:
                            switch (Right)
                            {
                                case SiEDockAlignment.Fixed:
                                    break;

                                case SiEDockAlignment.Moveable:
                                    right += xOffset;
                                    break;

                                case SiEDockAlignment.MoveableOnBoundedExtension:
                                    // A bounded right edge moves only while the right region is
                                    // being revealed, that is, for negative offsets.
                                    if (xOffset < 0.0)
                                        right += xOffset;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // The same rules apply on the vertical axis, with Top in the role of Left and
                // Bottom in the role of Right.
                if (yOffset != 0.0)
                {
                    switch (Top)
                    {
                        case SiEDockAlignment.Moveable:
                            top += yOffset;
                            goto case SiEDockAlignment.Fixed;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            if (yOffset > 0.0)
                                top += yOffset;

                            goto case SiEDockAlignment.Fixed;

                        case SiEDockAlignment.Fixed:
                            switch (Bottom)
                            {
                                case SiEDockAlignment.Fixed:
                                    break;

                                case SiEDockAlignment.Moveable:
                                    bottom += yOffset;
                                    break;

                                case SiEDockAlignment.MoveableOnBoundedExtension:
                                    if (yOffset < 0.0)
                                        bottom += yOffset;
                                    break;

                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Extents are clamped at 0, so if the edges cross, the rectangle collapses at the
                // left or top coordinate instead of getting a negative size, which Rect would
                // reject.
                return new Rect(left, top, Math.Max(right - left, 0.0), Math.Max(bottom - top, 0.0));
            }

            /// <summary>
            /// Applies the same edge rules to an available size. A left or top side that moves
            /// subtracts the offset, and a right or bottom side that moves adds it, so two Moveable
            /// sides cancel out. Example: width 500 with left Fixed, right Moveable and offset -20
            /// gives 480; left Moveable, right Fixed and offset 100 gives 400. Infinite sizes stay
            /// infinite.
            /// </summary>
            internal Size CalcAvailableSize(double xOffset, double yOffset, Size size)
            {
                if (xOffset != 0.0)
                {
                    var width = size.Width;

                    switch (Left)
                    {
                        case SiEDockAlignment.Moveable:
                            width -= xOffset;
                            break;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            if (xOffset > 0.0)
                                width -= xOffset;
                            break;

                        case SiEDockAlignment.Fixed:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    switch (Right)
                    {
                        case SiEDockAlignment.Moveable:
                            width += xOffset;
                            break;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            if (xOffset < 0.0)
                                width += xOffset;
                            break;

                        case SiEDockAlignment.Fixed:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Clamped at 0 so that a large offset cannot produce a negative Size, which
                    // would throw.
                    size.Width = width < 0.0 ? 0.0 : width;
                }

                // The vertical axis uses the same rules, with Top in the role of Left and Bottom
                // in the role of Right.
                if (yOffset != 0.0)
                {
                    var height = size.Height;

                    switch (Top)
                    {
                        case SiEDockAlignment.Moveable:
                            height -= yOffset;
                            break;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            if (yOffset > 0.0)
                                height -= yOffset;
                            break;

                        case SiEDockAlignment.Fixed:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    switch (Bottom)
                    {
                        case SiEDockAlignment.Moveable:
                            height += yOffset;
                            break;

                        case SiEDockAlignment.MoveableOnBoundedExtension:
                            if (yOffset < 0.0)
                                height += yOffset;
                            break;

                        case SiEDockAlignment.Fixed:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Clamped at 0 for the same reason as the width.
                    size.Height = height < 0.0 ? 0.0 : height;
                }

                return size;
            }
        }
    }
}

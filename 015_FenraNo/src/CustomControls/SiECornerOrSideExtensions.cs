/*
 * Geometry helpers for SiECornerOrSide, with cases for four sides and four corners of a rectangle.
 * Invert reflects through the center, FlipHorizontal and FlipVertical mirror across one axis, and
 * ToCorner narrows the value to a SiECorner. The flips and Invert return any value outside the
 * handled cases unchanged, while ToCorner throws for sides, so callers must check for a corner
 * before converting.
 */
using System;

namespace FenraNo.CustomControls
{
    public static class SiECornerOrSideExtensions
    {
        /// <summary>
        /// Sides go to the opposite side and corners to the diagonal corner, the same as
        /// FlipVertical followed by FlipHorizontal; for example, Top gives Bottom and TopRight
        /// gives BottomLeft.
        /// </summary>
        public static SiECornerOrSide Invert(this SiECornerOrSide originalValue)
        {
            switch (originalValue)
            {
                case SiECornerOrSide.Left:
                    return SiECornerOrSide.Right;

                case SiECornerOrSide.TopLeft:
                    return SiECornerOrSide.BottomRight;

                case SiECornerOrSide.Top:
                    return SiECornerOrSide.Bottom;

                case SiECornerOrSide.TopRight:
                    return SiECornerOrSide.BottomLeft;

                case SiECornerOrSide.Right:
                    return SiECornerOrSide.Left;

                case SiECornerOrSide.BottomRight:
                    return SiECornerOrSide.TopLeft;

                case SiECornerOrSide.Bottom:
                    return SiECornerOrSide.Top;

                case SiECornerOrSide.BottomLeft:
                    return SiECornerOrSide.TopRight;

                default:
                    return originalValue;
            }
        }

        /// <summary>
        /// Only the four corner values convert; Left, Top, Right, Bottom and any other value raise
        /// ArgumentOutOfRangeException. Converting a corner with SiECorner.ToCornerOrSide and then
        /// back returns the original corner.
        /// </summary>
        public static SiECorner ToCorner(this SiECornerOrSide originalValue)
        {
            switch (originalValue)
            {
                case SiECornerOrSide.TopLeft:
                    return SiECorner.TopLeft;

                case SiECornerOrSide.TopRight:
                    return SiECorner.TopRight;

                case SiECornerOrSide.BottomRight:
                    return SiECorner.BottomRight;

                case SiECornerOrSide.BottomLeft:
                    return SiECorner.BottomLeft;

                default:
                    throw new ArgumentOutOfRangeException(nameof(originalValue), "Input value does not indicate a corner");
            }
        }

        /// <summary>
        /// Mirrors left and right; Top and Bottom lie on the vertical axis and map to themselves.
        /// </summary>
        public static SiECornerOrSide FlipHorizontal(this SiECornerOrSide originalValue)
        {
            switch (originalValue)
            {
                case SiECornerOrSide.Left:
                    return SiECornerOrSide.Right;

                case SiECornerOrSide.TopLeft:
                    return SiECornerOrSide.TopRight;

                case SiECornerOrSide.Top:
                    return SiECornerOrSide.Top;

                case SiECornerOrSide.TopRight:
                    return SiECornerOrSide.TopLeft;

                case SiECornerOrSide.Right:
                    return SiECornerOrSide.Left;

                case SiECornerOrSide.BottomRight:
                    return SiECornerOrSide.BottomLeft;

                case SiECornerOrSide.Bottom:
                    return SiECornerOrSide.Bottom;

                case SiECornerOrSide.BottomLeft:
                    return SiECornerOrSide.BottomRight;

                default:
                    return originalValue;
            }
        }

        /// <summary>
        /// Mirrors top and bottom; Left and Right lie on the horizontal axis and map to themselves,
        /// while TopLeft becomes BottomLeft.
        /// </summary>
        public static SiECornerOrSide FlipVertical(this SiECornerOrSide originalValue)
        {
            switch (originalValue)
            {
                case SiECornerOrSide.Left:
                    return SiECornerOrSide.Left;

                case SiECornerOrSide.TopLeft:
                    return SiECornerOrSide.BottomLeft;

                case SiECornerOrSide.Top:
                    return SiECornerOrSide.Bottom;

                case SiECornerOrSide.TopRight:
                    return SiECornerOrSide.BottomRight;

                case SiECornerOrSide.Right:
                    return SiECornerOrSide.Right;

                case SiECornerOrSide.BottomRight:
                    return SiECornerOrSide.TopRight;

                case SiECornerOrSide.Bottom:
                    return SiECornerOrSide.Top;

                case SiECornerOrSide.BottomLeft:
                    return SiECornerOrSide.TopLeft;

                default:
                    return originalValue;
            }
        }
    }
}

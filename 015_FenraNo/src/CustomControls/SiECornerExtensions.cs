/*
 * Maps a SiECorner to its diagonal opposite, to its mirror across one axis, or to the matching
 * SiECornerOrSide value. Every mapping handles the four named corners; any other value falls
 * through to the default branch.
 */
namespace FenraNo.CustomControls
{
    public static class SiECornerExtensions
    {
        /// <summary>
        /// Swaps both the top/bottom and the left/right part, giving the same result as
        /// FlipVertical followed by FlipHorizontal; for example, BottomLeft becomes TopRight.
        /// </summary>
        public static SiECorner Invert(this SiECorner originalCorner)
        {
            switch (originalCorner)
            {
                case SiECorner.BottomLeft:
                    return SiECorner.TopRight;

                case SiECorner.BottomRight:
                    return SiECorner.TopLeft;

                case SiECorner.TopLeft:
                    return SiECorner.BottomRight;

                case SiECorner.TopRight:
                    return SiECorner.BottomLeft;

                default:
                    return originalCorner;
            }
        }

        /// <summary>
        /// Swaps top and bottom while keeping the left/right part, so TopLeft becomes BottomLeft.
        /// </summary>
        public static SiECorner FlipVertical(this SiECorner originalCorner)
        {
            switch (originalCorner)
            {
                case SiECorner.BottomLeft:
                    return SiECorner.TopLeft;

                case SiECorner.BottomRight:
                    return SiECorner.TopRight;

                case SiECorner.TopLeft:
                    return SiECorner.BottomLeft;

                case SiECorner.TopRight:
                    return SiECorner.BottomRight;

                default:
                    return originalCorner;
            }
        }

        /// <summary>
        /// Swaps left and right while keeping the top/bottom part, so TopRight becomes TopLeft.
        /// </summary>
        public static SiECorner FlipHorizontal(this SiECorner originalCorner)
        {
            switch (originalCorner)
            {
                case SiECorner.BottomLeft:
                    return SiECorner.BottomRight;

                case SiECorner.BottomRight:
                    return SiECorner.BottomLeft;

                case SiECorner.TopLeft:
                    return SiECorner.TopRight;

                case SiECorner.TopRight:
                    return SiECorner.TopLeft;

                default:
                    return originalCorner;
            }
        }

        /// <summary>
        /// Never throws: an unnamed value becomes BottomLeft, whereas SiECornerOrSide.ToCorner
        /// throws for values that are not corners.
        /// </summary>
        public static SiECornerOrSide ToCornerOrSide(this SiECorner originalCorner)
        {
            switch (originalCorner)
            {
                case SiECorner.BottomLeft:
                    return SiECornerOrSide.BottomLeft;

                case SiECorner.BottomRight:
                    return SiECornerOrSide.BottomRight;

                case SiECorner.TopLeft:
                    return SiECornerOrSide.TopLeft;

                case SiECorner.TopRight:
                    return SiECornerOrSide.TopRight;

                default:
                    return SiECornerOrSide.BottomLeft;
            }
        }
    }
}

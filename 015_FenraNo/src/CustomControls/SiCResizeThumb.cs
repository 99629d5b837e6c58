/*
 * Resizes a target element while this thumb is dragged. Each DragDelta turns the drag distance
 * into a new Height and/or Width on ElementToResize, picking the edges from Location. Corner
 * locations change both dimensions. Each change is clamped so the result does not drop below the
 * target's MinHeight or MinWidth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FenraNo.CustomControls
{
    public class SiCResizeThumb : Thumb
    {
        public SiCResizeThumb()
        {
            // Subscribed in the constructor, so every instance resizes from its first drag on.
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
        }


        #region Public properties
        public static readonly DependencyProperty ElementToResizeProperty =
        DependencyProperty.Register("ElementToResize", typeof(FrameworkElement),
            typeof(SiCResizeThumb), new FrameworkPropertyMetadata(default(FrameworkElement)));






        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("MyDescription")]
        public FrameworkElement ElementToResize
        {
            get
            {
                return (FrameworkElement)GetValue(ElementToResizeProperty);
            }
            set
            {
                SetValue(ElementToResizeProperty, value);
            }
        }
        /// <summary>
        /// Defaults to Bottom, so a thumb with no Location set changes only the height.
        /// </summary>
        public static readonly DependencyProperty LocationProperty =
           DependencyProperty.Register("Location", typeof(SiEResizeThumbLocation), typeof(SiCResizeThumb),
           new FrameworkPropertyMetadata(SiEResizeThumbLocation.Bottom));


        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Evvovik")]
        [System.ComponentModel.Description("Setzt oder gibt die Position dieses SiCResizeThumb zurück.")]
        public SiEResizeThumbLocation Location
        {
            get { return (SiEResizeThumbLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }
        #endregion Public properties

        #region Private methods
        /// <summary>
        /// Works from ActualHeight and ActualWidth on each call, not from a running total, so each
        /// delta is applied to the size as it is laid out now.
        /// </summary>
        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ElementToResize != null)
            {
                double dHorizDrag, dVertDrag;
                // The largest amount the size may shrink by. With the default MinHeight of 0, the
                // height can reach zero but not go below it.
                double heightLimit = ElementToResize.ActualHeight - ElementToResize.MinHeight;
                double widthLimit = ElementToResize.ActualWidth - ElementToResize.MinWidth;

                // For top thumbs a downward drag shrinks the element. Example: ActualHeight 100,
                // MinHeight 20, VerticalChange -10 (drag up) gives min(-10, 80) = -10, so Height
                // becomes 110.
                if (Location == SiEResizeThumbLocation.Top
                    || Location == SiEResizeThumbLocation.TopLeft
                    || Location == SiEResizeThumbLocation.TopRight)
                {
                    dVertDrag = Math.Min(e.VerticalChange, heightLimit);
                    ElementToResize.Height = ElementToResize.ActualHeight - dVertDrag;
                }
                if (Location == SiEResizeThumbLocation.Bottom
                    || Location == SiEResizeThumbLocation.BottomLeft
                    || Location == SiEResizeThumbLocation.BottomRight)
                {
                    // The sign is flipped, so a downward drag grows the element. Example:
                    // ActualHeight 100, MinHeight 20, VerticalChange 30 gives min(-30, 80) = -30
                    // and Height 130. A drag of -100 gives min(100, 80) = 80 and Height 20.
                    dVertDrag = Math.Min(-e.VerticalChange, heightLimit);
                    ElementToResize.Height = ElementToResize.ActualHeight - dVertDrag;
                }

                // The corner locations also appear in one of the vertical checks above, so one
                // event sets both Height and Width for them.
                if (Location == SiEResizeThumbLocation.Left
                    || Location == SiEResizeThumbLocation.TopLeft
                    || Location == SiEResizeThumbLocation.BottomLeft)
                {
                    dHorizDrag = Math.Min(e.HorizontalChange, widthLimit);
                    ElementToResize.Width = ElementToResize.ActualWidth - dHorizDrag;
                }
                if (Location == SiEResizeThumbLocation.Right
                    || Location == SiEResizeThumbLocation.TopRight
                    || Location == SiEResizeThumbLocation.BottomRight)
                {
                    dHorizDrag = Math.Min(-e.HorizontalChange, widthLimit);
                    ElementToResize.Width = ElementToResize.ActualWidth - dHorizDrag;
                }
            }
            // Marked handled even when no target is set, so the drag event does not travel further
            // either way.
            e.Handled = true;
        }


        #endregion
    }
}

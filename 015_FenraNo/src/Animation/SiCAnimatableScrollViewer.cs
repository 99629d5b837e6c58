/*
 * Adds animated scrolling to a ScrollViewer by routing a storyboard through two writable
 * dependency properties. ScrollToXPosition and ScrollToYPosition build a DoubleAnimation from the
 * viewer's real offset to the target and animate CurrentHorizontalOffset or CurrentVerticalOffset.
 * Each animated value fires that property's change callback, which calls ScrollToHorizontalOffset
 * or ScrollToVerticalOffset, so the viewer follows the animation frame by frame. Setting either
 * property directly jumps to that offset at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenraNo.Animation
{
    public class SiCAnimatableScrollViewer : ScrollViewer
    {
        /// <summary>
        /// The metadata gives no default, so the value starts at 0.0. Scrolling by the user does
        /// not write back here, so the value only reflects what was last set or animated, not the
        /// viewer's actual VerticalOffset.
        /// </summary>
        public static DependencyProperty CurrentVerticalOffsetProperty = DependencyProperty.Register("CurrentVerticalOffset", typeof(double), typeof(SiCAnimatableScrollViewer),
                   new PropertyMetadata(new PropertyChangedCallback(OnVerticalOffsetChanged)));

        /// <summary>
        /// Dependency property for CurrentHorizontalOffset
        /// </summary>
        public static DependencyProperty CurrentHorizontalOffsetProperty = DependencyProperty.Register("CurrentHorizontalOffset", typeof(double), typeof(SiCAnimatableScrollViewer),
                   new PropertyMetadata(new PropertyChangedCallback(OnHorizontalOffsetChanged)));

        /// <summary>
        /// Gibt bzw. setzt einen Y-Offset, in den sofort auomasrich gescrollt wird. 
        /// </summary>
        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt einen Y-Offset in den sofort automatisch gescrollt wird.")]
        public double CurrentVerticalOffset
        {
            get
            {
                return (double)GetValue(CurrentVerticalOffsetProperty);
            }
            set
            {
                SetValue(CurrentVerticalOffsetProperty, value);
            }
        }


        /// <summary>
        /// WPF raises this callback only when the value really changes, so assigning the same
        /// offset twice scrolls only once. The type check skips any object that is not this viewer.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scroller = d as SiCAnimatableScrollViewer;
            if (scroller != null)
                scroller.ScrollToVerticalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Gibt bzw. setzt einen X-Offset, in den sofort auomasrich gescrollt wird. 
        /// </summary>
        [Browsable(true), Category("Evvovik"),
     Description("Gibt zurück oder setzt einen X-Offset in den sofort automatisch gescrollt wird.")]
        public double CurrentHorizontalOffset
        {
            get
            {
                return (double)GetValue(CurrentHorizontalOffsetProperty);
            }
            set
            {
                SetValue(CurrentHorizontalOffsetProperty, value);
            }
        }


        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scroller = d as SiCAnimatableScrollViewer;
            if (scroller != null)
                scroller.ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// NaN targets are ignored. From reads the live HorizontalOffset rather than
        /// CurrentHorizontalOffset, because the two drift apart after manual scrolling. With the
        /// default duration of 100 ms and a DecelerationRatio of 0.2, the last 20 ms slow down.
        /// With the default HoldEnd fill, the storyboard keeps the property at positionX after it
        /// finishes.
        /// </summary>
        public void ScrollToXPosition(double positionX, int duration = 100)
        {
            if (!double.IsNaN(positionX))
            {
                DoubleAnimation da = new DoubleAnimation();
                da.From = this.HorizontalOffset;
                da.To = positionX;
                da.DecelerationRatio = .2;
                da.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(da);
                Storyboard.SetTarget(da, this);
                Storyboard.SetTargetProperty(da, new PropertyPath(SiCAnimatableScrollViewer.CurrentHorizontalOffsetProperty));
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Same as ScrollToXPosition, but it reads VerticalOffset and animates
        /// CurrentVerticalOffset.
        /// </summary>
        public void ScrollToYPosition(double positionY, int duration = 100)
        {
            if (!double.IsNaN(positionY))
            {
                DoubleAnimation da = new DoubleAnimation();
                da.From = this.VerticalOffset;
                da.To = positionY;
                da.DecelerationRatio = .2;
                da.Duration = new Duration(TimeSpan.FromMilliseconds(duration));
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(da);
                Storyboard.SetTarget(da, this);
                Storyboard.SetTargetProperty(da, new PropertyPath(SiCAnimatableScrollViewer.CurrentVerticalOffsetProperty));
                storyboard.Begin();
            }
        }
    }
}

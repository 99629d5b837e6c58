/*
 * Sets an attached boolean on the element to true when the mouse enters it or a touch goes down on
 * it, and back to false when the mouse leaves or the touch lifts. OnAttached hooks the four input
 * handlers and OnDetaching removes them. Every handler goes through one helper that writes the
 * flag on the event's sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FenraNo.Behaviors
{
    public class SiCTouchOrMouseOverDetectionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The default is false. The property is registered with this behavior as owner but its
        /// value lives on the element, so any DependencyObject can hold it.
        /// </summary>
        public static readonly DependencyProperty PeekMouseOverProperty =
            DependencyProperty.RegisterAttached("PeekMouseOver", typeof(bool), typeof(SiCTouchOrMouseOverDetectionBehavior),
                new FrameworkPropertyMetadata(false));

        public static bool GetPeekMouseOver(DependencyObject obj)
        {
            return (bool)obj.GetValue(PeekMouseOverProperty);
        }

        public static void SetPeekMouseOver(DependencyObject obj, bool value)
        {
            obj.SetValue(PeekMouseOverProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Mouse input uses enter and leave, while touch uses down and up. The flag reflects
            // whichever of these events was raised most recently.
            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            AssociatedObject.TouchUp += AssociatedObject_TouchUp;
            AssociatedObject.TouchDown += AssociatedObject_TouchDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            AssociatedObject.TouchUp -= AssociatedObject_TouchUp;
            AssociatedObject.TouchDown -= AssociatedObject_TouchDown;
        }

        /// <summary>
        /// Works on the sender rather than AssociatedObject. A sender that is not a
        /// FrameworkElement leaves the flag unchanged.
        /// </summary>
        private void SetPeekMouseOverHelper(object sender, bool value)
        {
            var e = sender as FrameworkElement;
            if (e == null)
                return;
            SetPeekMouseOver(e, value);
        }

        private void AssociatedObject_TouchDown(object sender, TouchEventArgs e)
        {
            SetPeekMouseOverHelper(sender, true);
        }

        private void AssociatedObject_TouchUp(object sender, TouchEventArgs e)
        {
            SetPeekMouseOverHelper(sender, false);
        }

        private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            SetPeekMouseOverHelper(sender, true);
        }

        /// <summary>
        /// Clears the flag only when IsMouseOver is already false. A leave raised while the element
        /// still reports the mouse over it keeps the flag set.
        /// </summary>
        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null && !element.IsMouseOver)
            {
                SetPeekMouseOverHelper(sender, false);
            }
        }
    }
}

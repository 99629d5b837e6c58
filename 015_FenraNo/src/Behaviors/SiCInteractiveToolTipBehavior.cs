using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;
using FenraNo.CustomControls;

namespace FenraNo.Behaviors
{
    /// <summary>
    /// Shows <see cref="Content"/> in a <see cref="SiCInteractiveToolTip"/> below the element while the mouse is over the element
    /// or over the tooltip itself, so the tooltip's links can be clicked.
    /// </summary>
    public class SiCInteractiveToolTipBehavior : Behavior<FrameworkElement>
    {
        private readonly Popup _popup = new Popup { Placement = PlacementMode.Bottom, StaysOpen = true, AllowsTransparency = true };
        private readonly DispatcherTimer _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };

        public SiCInteractiveToolTipBehavior()
        {
            _closeTimer.Tick += CloseTimer_Tick;
        }

        /// <summary>
        /// Content of the tooltip: text (with link markup), a SiCTextBlock or any element.
        /// </summary>
        public object Content { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            _popup.PlacementTarget = AssociatedObject;
            _popup.Child = new SiCInteractiveToolTip { Content = Content };
            AssociatedObject.MouseEnter += OnMouseEnter;
            AssociatedObject.MouseLeave += OnMouseLeave;
            _popup.Child.MouseEnter += OnMouseEnter;
            _popup.Child.MouseLeave += OnMouseLeave;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.MouseLeave -= OnMouseLeave;
            _popup.Child.MouseEnter -= OnMouseEnter;
            _popup.Child.MouseLeave -= OnMouseLeave;
            _closeTimer.Stop();
            _popup.IsOpen = false;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _closeTimer.Stop();
            _popup.IsOpen = Content != null;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _closeTimer.Start();
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            _closeTimer.Stop();
            if (!AssociatedObject.IsMouseOver && !_popup.Child.IsMouseOver)
            {
                _popup.IsOpen = false;
            }
        }
    }
}

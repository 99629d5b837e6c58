using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Hyperlink of this library: its foreground follows the normal, mouse-over and pressed colors, and it can carry a deep-link target.
    /// </summary>
    public class SiCHyperlink : Hyperlink
    {
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register("ForegroundColor", typeof(Brush), typeof(SiCHyperlink), new FrameworkPropertyMetadata(null, OnColorChanged));
        public static readonly DependencyProperty PressedForegroundColorProperty = DependencyProperty.Register("PressedForegroundColor", typeof(Brush), typeof(SiCHyperlink), new FrameworkPropertyMetadata(null, OnColorChanged));
        public static readonly DependencyProperty MouseOverForegroundColorProperty = DependencyProperty.Register("MouseOverForegroundColor", typeof(Brush), typeof(SiCHyperlink), new FrameworkPropertyMetadata(null, OnColorChanged));
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(SiCHyperlink), new FrameworkPropertyMetadata(null));

        private bool _isPressed;

        public SiCHyperlink()
        {
        }

        public SiCHyperlink(TextPointer start, TextPointer end) : base(start, end)
        {
        }

        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public Brush PressedForegroundColor
        {
            get { return (Brush)GetValue(PressedForegroundColorProperty); }
            set { SetValue(PressedForegroundColorProperty, value); }
        }

        public Brush MouseOverForegroundColor
        {
            get { return (Brush)GetValue(MouseOverForegroundColorProperty); }
            set { SetValue(MouseOverForegroundColorProperty, value); }
        }

        /// <summary>
        /// Background of the element that hosts the link (Fluent style).
        /// </summary>
        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Target of a deep link, given by the text's markup.
        /// </summary>
        public string Target { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateForeground();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isPressed = false;
            UpdateForeground();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _isPressed = true;
            UpdateForeground();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _isPressed = false;
            UpdateForeground();
            base.OnMouseLeftButtonUp(e);
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SiCHyperlink)d).UpdateForeground();
        }

        private void UpdateForeground()
        {
            Brush brush = _isPressed ? PressedForegroundColor : IsMouseOver ? MouseOverForegroundColor : null;
            brush = brush ?? ForegroundColor;
            if (brush != null)
            {
                SetCurrentValue(ForegroundProperty, brush);
            }
        }
    }
}

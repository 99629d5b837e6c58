/*
 * Keeps a read-only IsContentVisible flag that is true only when the control has content and that
 * content is either not a UIElement or a UIElement whose Visibility is Visible. OnContentChanged
 * moves an IsVisibleChanged subscription from the old content to the new content and then
 * recomputes the flag. The visibility handler runs the same CheckContentVisible step, so the flag
 * is refreshed both when content is swapped and when the current content's visibility changes.
 */
namespace FenraNo
{
    using System.Windows;
    using System.Windows.Controls;

    public class SiCContentControl : ContentControl
    {
        public static readonly DependencyProperty ContentVisibleProperty =
            DependencyProperty.Register("ContentVisible", typeof(bool), typeof(SiCContentControl), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ContentVisiblePropertyChanged)));

        public static readonly DependencyProperty IsContentVisibleProperty;
        /// <summary>
        /// The key stays private so only this class can write IsContentVisible; other code reads it
        /// through IsContentVisibleProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsContentVisiblePropertyKey;

        static SiCContentControl()
        {
            SiCContentControl.IsContentVisiblePropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "IsContentVisible",
                    typeof(bool),
                    typeof(SiCContentControl),
                    new PropertyMetadata(false));

            SiCContentControl.IsContentVisibleProperty = IsContentVisiblePropertyKey.DependencyProperty;

            // Makes WPF look up a default style keyed by this type instead of the one for
            // ContentControl.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCContentControl),
                new FrameworkPropertyMetadata(typeof(SiCContentControl)));
        }

        public bool ContentVisible
        {
            get { return (bool)GetValue(ContentVisibleProperty); }
            set { SetValue(ContentVisibleProperty, value); }
        }

        private static void ContentVisiblePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SiCContentControl))
            {
                return;
            }

            var value = (bool)args.NewValue;
        }

        public bool IsContentVisible
        {
            get { return (bool)GetValue(SiCContentControl.IsContentVisibleProperty); }
            private set { SetValue(SiCContentControl.IsContentVisiblePropertyKey, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Detaching from the old content first keeps a replaced element from still triggering
            // recalculation on this control.
            UIElement uie = oldContent as UIElement;
            if (uie != null)
            {
                uie.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(this.uie_IsVisibleChanged);
            }

            uie = newContent as UIElement;
            if (uie != null)
            {
                uie.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.uie_IsVisibleChanged);
            }

            CheckContentVisible();
        }

        private void uie_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.CheckContentVisible();
        }

        private void CheckContentVisible()
        {
            if (HasContent)
            {
                var content = this.Content as UIElement;
                // Content such as a plain string counts as visible, while a UIElement that is
                // Hidden or Collapsed gives false.
                this.IsContentVisible = content == null || content.Visibility == Visibility.Visible;
            }
            else
            {
                this.IsContentVisible = false;
            }
        }
    }
}

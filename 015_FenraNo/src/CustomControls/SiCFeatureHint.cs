using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// A feature hint: header, text, optional image and button, shown in a bubble popup next to the
    /// element it explains (opened and closed by SiCFeatureHintManager).
    /// </summary>
    public class SiCFeatureHint : Control
    {
        public enum SiEFeatureHintStylePattern
        {
            Default
        }

        /// <summary>
        /// Kind of the hint by its content; the kinds up to SmallTextOnly show text only.
        /// </summary>
        public enum SiEFeatureHintType
        {
            TextOnly,
            SmallTextOnly,
            Image,
            FullSizeGif
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageBrush), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(double.NaN));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(double.NaN));
        public static readonly DependencyProperty StylePatternProperty = DependencyProperty.Register("StylePattern", typeof(SiEFeatureHintStylePattern), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(SiEFeatureHintStylePattern.Default));
        public static readonly DependencyProperty FeatureHintButtonCommandProperty = DependencyProperty.Register("FeatureHintButtonCommand", typeof(ICommand), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty FeatureHintButtonTextProperty = DependencyProperty.Register("FeatureHintButtonText", typeof(string), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty HasButtonProperty = DependencyProperty.Register("HasButton", typeof(bool), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty HasFullSizeGifProperty = DependencyProperty.Register("HasFullSizeGif", typeof(bool), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsDecoupledProperty = DependencyProperty.Register("IsDecoupled", typeof(bool), typeof(SiCFeatureHint), new FrameworkPropertyMetadata(false));

        static SiCFeatureHint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFeatureHint), new FrameworkPropertyMetadata(typeof(SiCFeatureHint)));
        }

        public SiCFeatureHint()
        {
            Popup = new SiCAttachedBubblePopup { Child = this };
        }

        /// <summary>
        /// Raised when the hint was closed.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// The bubble showing the hint.
        /// </summary>
        public SiCAttachedBubblePopup Popup { get; private set; }

        public string ID { get; set; }

        /// <summary>
        /// Full size animation, image, header and text, or text alone.
        /// </summary>
        public SiEFeatureHintType Type
        {
            get
            {
                if (HasFullSizeGif)
                    return SiEFeatureHintType.FullSizeGif;
                if (Image != null)
                    return SiEFeatureHintType.Image;
                return string.IsNullOrEmpty(Header) ? SiEFeatureHintType.SmallTextOnly : SiEFeatureHintType.TextOnly;
            }
        }

        [Category("Evvovik")]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        [Category("Evvovik")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        [Category("Evvovik")]
        public ImageBrush Image
        {
            get { return (ImageBrush)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        [Category("Evvovik")]
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        [Category("Evvovik")]
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        [Category("Evvovik")]
        public SiEFeatureHintStylePattern StylePattern
        {
            get { return (SiEFeatureHintStylePattern)GetValue(StylePatternProperty); }
            set { SetValue(StylePatternProperty, value); }
        }

        [Category("Evvovik")]
        public ICommand FeatureHintButtonCommand
        {
            get { return (ICommand)GetValue(FeatureHintButtonCommandProperty); }
            set { SetValue(FeatureHintButtonCommandProperty, value); }
        }

        [Category("Evvovik")]
        public string FeatureHintButtonText
        {
            get { return (string)GetValue(FeatureHintButtonTextProperty); }
            set { SetValue(FeatureHintButtonTextProperty, value); }
        }

        [Category("Evvovik")]
        public bool HasButton
        {
            get { return (bool)GetValue(HasButtonProperty); }
            set { SetValue(HasButtonProperty, value); }
        }

        [Category("Evvovik")]
        public bool HasFullSizeGif
        {
            get { return (bool)GetValue(HasFullSizeGifProperty); }
            set { SetValue(HasFullSizeGifProperty, value); }
        }

        [Category("Evvovik")]
        public bool IsDecoupled
        {
            get { return (bool)GetValue(IsDecoupledProperty); }
            set { SetValue(IsDecoupledProperty, value); }
        }

        /// <summary>
        /// Closes the bubble and raises Close.
        /// </summary>
        public void CloseHint()
        {
            Popup.IsActive = false;
            Close?.Invoke(this, EventArgs.Empty);
        }
    }
}

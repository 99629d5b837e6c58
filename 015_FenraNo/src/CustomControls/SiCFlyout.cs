using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Content in a bubble whose pointer sits at one corner (placed by SiCFlyoutAdorner next to its element).
    /// </summary>
    public class SiCFlyout : ContentControl
    {
        public static readonly DependencyProperty IndicatingCornerProperty = DependencyProperty.Register("IndicatingCorner", typeof(SiECorner), typeof(SiCFlyout), new FrameworkPropertyMetadata(SiECorner.TopLeft));

        static SiCFlyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCFlyout), new FrameworkPropertyMetadata(typeof(SiCFlyout)));
        }

        /// <summary>
        /// Corner of the bubble that points at the element.
        /// </summary>
        [Category("Evvovik")]
        public SiECorner IndicatingCorner
        {
            get { return (SiECorner)GetValue(IndicatingCornerProperty); }
            set { SetValue(IndicatingCornerProperty, value); }
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Implements the basics of the SiCScrollViewer to have huge buttons
    /// inner background will be opaque and affected by alpha
    /// outer background is transparent and not affected by alpha
    /// </summary>
    /// <remarks>
    /// resize response of scroll viewer is delayed one measure/arrange pass
    /// (thus inner background is always done with the last measure and might be outdated)
    /// </remarks>
    public class SiCScrollViewerBaseHugeButtons : SiCScrollViewerBase
    {
        /// <summary>
        /// Implements the basics of the SiCScrollViewerHugeButtons to have huge buttons
        /// inner background will be opaque and affected by alpha
        /// outer background is transparent and not affected by alpha
        /// </summary>
        /// <remarks>
        /// resize response of scroll viewer is delayed one measure/arrange pass
        /// (thus inner background is always done with the last measure and might be outdated)
        /// </remarks>
        static SiCScrollViewerBaseHugeButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerBaseHugeButtons), new FrameworkPropertyMetadata(typeof(SiCScrollViewerBaseHugeButtons)));
            PaddingProperty.OverrideMetadata(typeof(SiCScrollViewerBaseHugeButtons), new FrameworkPropertyMetadata(new Thickness(0.0,1.0,0.0,-1.0)));
        }
    }
}

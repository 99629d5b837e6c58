using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Implements the basics of the SiCScrollViewer to have no buttons
    /// inner background will be opaque and affected by alpha
    /// outer background is transparent and not affected by alpha
    /// </summary>
    /// <remarks>
    /// resize response of scroll viewer is delayed one measure/arrange pass
    /// (thus inner background is always done with the last measure and might be outdated)
    /// </remarks>
    public class SiCScrollViewerBaseNoButtons : SiCScrollViewerBase
    {
        /// <summary>
        /// Implements the basics of the SiCScrollViewer to have no buttons
        /// inner background will be opaque and affected by alpha
        /// outer background is transparent and not affected by alpha
        /// </summary>
        /// <remarks>
        /// resize response of scroll viewer is delayed one measure/arrange pass
        /// (thus inner background is always done with the last measure and might be outdated)
        /// </remarks>
        static SiCScrollViewerBaseNoButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerBaseNoButtons), new FrameworkPropertyMetadata(typeof(SiCScrollViewerBaseNoButtons)));
        }
    }
}

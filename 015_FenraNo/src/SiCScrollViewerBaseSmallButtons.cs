using System;
using System.Windows;
using System.Windows.Controls;

namespace FenraNo
{
    /// <summary>
    /// Implements the basics of the SiCScrollViewer to have small buttons
    /// inner background will be opaque and affected by alpha
    /// outer background is transparent and not affected by alpha
    /// </summary>
    /// <remarks>
    /// resize response of scroll viewer is delayed one measure/arrange pass
    /// (thus inner background is always done with the last measure and might be outdated)
    /// </remarks>
    [TemplatePart(Name = "PART_ScrollContentPresenter", Type = typeof(ScrollContentPresenter))]
    public class SiCScrollViewerBaseSmallButtons : SiCScrollViewerBase
    {
        /// <summary>
        /// Implements the basics of the SiCScrollViewer to have small buttons
        /// inner background will be opaque and affected by alpha
        /// outer background is transparent and not affected by alpha
        /// </summary>
        /// <remarks>
        /// resize response of scroll viewer is delayed one measure/arrange pass
        /// (thus inner background is always done with the last measure and might be outdated)
        /// </remarks>
        static SiCScrollViewerBaseSmallButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCScrollViewerBaseSmallButtons), new FrameworkPropertyMetadata(typeof(SiCScrollViewerBaseSmallButtons)));
        }

        public Size GetContentRenderSize()
        {
            Size contentSize = Size.Empty;
            if (_currentScrollContentPresenter != null)
            {
                contentSize = _currentScrollContentPresenter.RenderSize;
            }
            return contentSize;
        }

        public Point TranslatePointToContent(Point point, UIElement sourceElement)
        {
            Point contentPoint = new Point(0, 0);
            if ((_currentScrollContentPresenter != null) && (sourceElement != null))
            {
                Point tmpPoint = sourceElement.TranslatePoint(point, this);
                contentPoint = TranslatePoint(tmpPoint, _currentScrollContentPresenter);
            }
            return contentPoint;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _currentScrollContentPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollContentPresenter;
        }

        public ScrollContentPresenter _currentScrollContentPresenter;
    }
}

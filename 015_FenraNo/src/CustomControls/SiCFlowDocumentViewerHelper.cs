/*
 * Turns a ScrollViewer that hosts a document viewer into a drag-to-pan and wheel-to-zoom surface.
 * Attach stores the viewer, the ScrollViewer and the inner element and hooks the mouse and scroll
 * events; Detach unhooks them and restores the element's cursor. A left-button press inside the
 * viewport starts a drag, which mouse moves turn into opposite scroll offsets until the button is
 * released. The wheel changes the viewer's zoom factor and records the point under the mouse; the
 * extent change that follows in ScrollChanged re-scrolls so that point stays put, or, lacking a
 * mouse point, keeps the viewport center recorded by UpdateMouseCoords.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    // This class allows for a FlowDocument to be scrolled by the ScrollViewer.
    internal class SiCFlowDocumentViewerHelper
    {
        /// <summary>
        /// Element coordinates of the point that sat at the viewport center, set by
        /// UpdateMouseCoords and kept across extent changes as the fallback anchor.
        /// </summary>
        private Point? _lastCenterPositionOnTarget;
        /// <summary>
        /// Element coordinates under the mouse when the wheel last zoomed; consumed by the next
        /// extent change.
        /// </summary>
        private Point? _lastMousePositionOnTarget;
        /// <summary>
        /// Pointer position in ScrollViewer coordinates during a drag; null when no drag is in
        /// progress.
        /// </summary>
        private Point? _lastDragPoint;
        private ScrollViewer _scrollViewer;
        private SiCFlowDocumentViewer _docViewer;
        private FrameworkElement _frameworkElement;
        private Cursor _documentDefaultCursor;

        public void Attach(SiCFlowDocumentViewer pViewer, ScrollViewer pControl, FrameworkElement pGrid)
        {
            _scrollViewer = pControl;
            _docViewer = pViewer;
            _frameworkElement = pGrid;

            // The element's own cursor is saved so Detach can restore it.
            _documentDefaultCursor = _frameworkElement.Cursor;
            _frameworkElement.Cursor = Cursors.Hand;

            _scrollViewer.ScrollChanged           += OnScrollViewerScrollChanged;
            _scrollViewer.MouseLeftButtonUp       += OnMouseLeftButtonUp;
            // Button-up is handled in both the preview and the bubbling phase; the handler gives
            // the same result when run twice, so the double subscription is harmless.
            _scrollViewer.PreviewMouseLeftButtonUp+= OnMouseLeftButtonUp;
            _scrollViewer.PreviewMouseWheel       += OnPreviewMouseWheel;
            _scrollViewer.PreviewMouseLeftButtonDown      += OnMouseLeftButtonDown;
            _scrollViewer.MouseMove                       += OnMouseMove;
        }

        /// <summary>
        /// Must follow Attach, since it unsubscribes from the stored ScrollViewer; afterwards every
        /// anchor is reset so a later Attach starts clean.
        /// </summary>
        public void Detach()
        {
            _scrollViewer.ScrollChanged            -= OnScrollViewerScrollChanged;
            _scrollViewer.MouseLeftButtonUp        -= OnMouseLeftButtonUp;
            _scrollViewer.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
            _scrollViewer.PreviewMouseWheel        -= OnPreviewMouseWheel;
            _scrollViewer.PreviewMouseLeftButtonDown       -= OnMouseLeftButtonDown;
            _scrollViewer.MouseMove                        -= OnMouseMove;

            _lastCenterPositionOnTarget = null;
            _lastMousePositionOnTarget = null;
            _lastDragPoint = null;
            _scrollViewer = null;
            _docViewer = null;

            if (_frameworkElement != null)
            {
                _frameworkElement.Cursor = _documentDefaultCursor;
            }
            _frameworkElement = null;
            _documentDefaultCursor = null;
        }

        /// <summary>
        /// Records which element point lies at the viewport center and requires Attach first.
        /// Example: an 800x600 viewport gives center (400,300), which is then translated into
        /// element coordinates.
        /// </summary>
        public void UpdateMouseCoords()
        {
            Point centerOfViewport = new Point(_scrollViewer.ViewportWidth / 2, _scrollViewer.ViewportHeight / 2);
            _lastCenterPositionOnTarget = _scrollViewer.TranslatePoint(centerOfViewport, _frameworkElement);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(_scrollViewer);

                double dX = posNow.X - _lastDragPoint.Value.X;
                double dY = posNow.Y - _lastDragPoint.Value.Y;

                // Storing the new point makes each move scroll by the increment since the previous
                // event, not since the drag began. Example: moving from (10,10) to (30,15) lowers
                // the offsets by 20 and 5.
                _lastDragPoint = posNow;

                // The doc scrolls in the opposite direction of the mouse.
                _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - dX);
                _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset - dY);
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point ptClient = e.GetPosition(_scrollViewer);

            // Points beyond the viewport width or height lie on the scroll bars, so presses there
            // do not start a drag.
            if (ptClient.X <= _scrollViewer.ViewportWidth &&
                ptClient.Y < _scrollViewer.ViewportHeight)  //make sure we still can use the scrollbar
            {
                _scrollViewer.Cursor = Cursors.SizeAll;
                _lastDragPoint = ptClient;
                // Capturing the mouse keeps move and button-up events arriving while the pointer
                // is outside the control.
                Mouse.Capture(_scrollViewer);
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Captured before the zoom changes, so ScrollChanged can keep this spot under the
            // pointer.
            _lastMousePositionOnTarget = Mouse.GetPosition(_frameworkElement);

            double zoomfactor = _docViewer.Zoomfactor;
            bool shouldZoom = false;

            bool zoomIn = e.Delta > 0;
            // Each notch multiplies or divides the zoom by 1.5, clamped to the viewer's limits.
            // Example: zoom 2 with a maximum of 2.5 gives 3, clamped to 2.5; at 2.5 the branch is
            // skipped and nothing changes.
            if (zoomIn && _docViewer.Zoomfactor < _docViewer.MaxZoomfactor)
            {
                zoomfactor = _docViewer.Zoomfactor * 1.5;
                shouldZoom = true;

                if (zoomfactor > _docViewer.MaxZoomfactor)
                {
                    zoomfactor = _docViewer.MaxZoomfactor;
                    if (_docViewer.Zoomfactor == zoomfactor)
                    {
                        shouldZoom = false;
                    }
                }
            }

            if (!zoomIn && _docViewer.Zoomfactor > _docViewer.MinZoomfactor)
            {
                zoomfactor = _docViewer.Zoomfactor / 1.5;
                shouldZoom = true;

                if (zoomfactor < _docViewer.MinZoomfactor)
                {
                    zoomfactor = _docViewer.MinZoomfactor;
                    if (_docViewer.Zoomfactor == zoomfactor)
                    {
                        shouldZoom = false;
                    }
                }
            }

            if (shouldZoom)
            {
                _docViewer.Zoomfactor = zoomfactor;
                // Asks WPF to re-query command CanExecute states, since their availability may
                // depend on the new zoom.
                CommandManager.InvalidateRequerySuggested();

                UpdateMouseCoords();
            }

            // The wheel is always marked handled, so it never scrolls the ScrollViewer, even at a
            // zoom limit.
            e.Handled = true;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _scrollViewer.Cursor = Cursors.Arrow;
            _scrollViewer.ReleaseMouseCapture();
            _lastDragPoint = null;
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only extent changes, such as those that follow a zoom, re-anchor the view; plain
            // scrolling passes through untouched.
            if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                Point? targetBefore = null;
                Point? targetNow = null;

                if (!_lastMousePositionOnTarget.HasValue)
                {
                    if (_lastCenterPositionOnTarget.HasValue)
                    {
                        var centerOfViewport = new Point(_scrollViewer.ViewportWidth / 2, _scrollViewer.ViewportHeight / 2);
                        Point centerOfTargetNow = _scrollViewer.TranslatePoint(centerOfViewport, _frameworkElement);

                        targetBefore = _lastCenterPositionOnTarget;
                        targetNow = centerOfTargetNow;
                    }
                }
                else
                {
                    targetBefore = _lastMousePositionOnTarget;
                    targetNow = Mouse.GetPosition(_frameworkElement);

                    // The mouse anchor is used once; later extent changes fall back to the center
                    // anchor.
                    _lastMousePositionOnTarget = null;
                }

                if (targetBefore.HasValue)
                {
                    double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                    double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                    // The ratio converts a shift in element coordinates into scroll-offset units.
                    // Example: an extent of 2000 over a width of 1000 gives 2, so an anchor that
                    // moved from x 200 to x 100 adds 200 to the horizontal offset.
                    double multiplicatorX = e.ExtentWidth / _frameworkElement.ActualWidth;
                    double multiplicatorY = e.ExtentHeight / _frameworkElement.ActualHeight;

                    double newOffsetX = _scrollViewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                    double newOffsetY = _scrollViewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                    // A zero-sized element makes the ratio undefined, as with 0/0, and then no
                    // scrolling is attempted.
                    if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                    {
                        return;
                    }

                    _scrollViewer.ScrollToHorizontalOffset(newOffsetX);
                    _scrollViewer.ScrollToVerticalOffset(newOffsetY);
                }
            }
        }
    }
}

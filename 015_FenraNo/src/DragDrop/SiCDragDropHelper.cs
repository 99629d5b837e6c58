using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FenraNo.DragDrop
{
    /// <summary>
    /// Drag and drop between elements of the application: a drag source (IsDragSource) is dragged with the
    /// left mouse button, its preview follows the mouse on its AdornerLayer, and the nearest element under the
    /// mouse that is of the source's DropTargetType and a SiIDragDropTarget accepting the data receives it.
    /// The dragged data is the DataContext of the source.
    /// </summary>
    public static class SiCDragDropHelper
    {
        private static UIElement _source;
        private static Point _startPoint;
        private static bool _isDragging;
        private static SiCDragDropAdornerBase _adorner;
        private static SiIDragDropTarget _target;

        public static event EventHandler<SiCDragDropEventArgs> ItemDragStart;

        public static event EventHandler<SiCDragDropEventArgs> ItemDragEnd;

        public static event EventHandler<SiCDragDropEventArgs> ItemDropped;

        #region Attached properties

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(SiCDragDropHelper), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty DropTargetTypeProperty =
            DependencyProperty.RegisterAttached("DropTargetType", typeof(Type), typeof(SiCDragDropHelper), new UIPropertyMetadata(typeof(SiIDragDropTarget)));

        public static readonly DependencyProperty AdornerLayerProperty =
            DependencyProperty.RegisterAttached("AdornerLayer", typeof(Canvas), typeof(SiCDragDropHelper), new UIPropertyMetadata(null));

        public static bool GetIsDragSource(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragSourceProperty, value);
        }

        public static Type GetDropTargetType(DependencyObject obj)
        {
            return (Type)obj.GetValue(DropTargetTypeProperty);
        }

        public static void SetDropTargetType(DependencyObject obj, Type value)
        {
            obj.SetValue(DropTargetTypeProperty, value);
        }

        public static Canvas GetAdornerLayer(DependencyObject obj)
        {
            return (Canvas)obj.GetValue(AdornerLayerProperty);
        }

        public static void SetAdornerLayer(DependencyObject obj, Canvas value)
        {
            obj.SetValue(AdornerLayerProperty, value);
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
                return;
            element.PreviewMouseLeftButtonDown -= Source_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= Source_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= Source_PreviewMouseLeftButtonUp;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Source_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += Source_PreviewMouseMove;
                element.PreviewMouseLeftButtonUp += Source_PreviewMouseLeftButtonUp;
            }
        }

        #endregion

        private static void Source_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _source = (UIElement)sender;
            _startPoint = e.GetPosition(_source);
        }

        private static void Source_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_source != sender || e.LeftButton != MouseButtonState.Pressed)
                return;
            if (!_isDragging)
            {
                Vector moved = e.GetPosition(_source) - _startPoint;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                StartDrag();
            }
            MoveAdorner(e);
            UpdateTarget(FindTarget(e));
            e.Handled = true;
        }

        private static void Source_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_source != sender)
                return;
            if (_isDragging)
            {
                var target = _target;
                var args = new SiCDragDropEventArgs(GetDragData(), _source, target);
                UpdateTarget(null);
                EndDrag();
                if (target != null)
                    ItemDropped?.Invoke(null, args);
                ItemDragEnd?.Invoke(null, args);
                e.Handled = true;
            }
            _source = null;
        }

        private static object GetDragData()
        {
            return (_source as FrameworkElement)?.DataContext;
        }

        private static void StartDrag()
        {
            _isDragging = true;
            _source.CaptureMouse();
            ItemDragStart?.Invoke(null, new SiCDragDropEventArgs(GetDragData(), _source, null));
            var layer = GetAdornerLayer(_source);
            if (layer != null)
            {
                _adorner = new SiCDefaultDragDropAdorner(_source, false);
                layer.Children.Add(_adorner);
            }
        }

        private static void EndDrag()
        {
            _isDragging = false;
            _source.ReleaseMouseCapture();
            Mouse.OverrideCursor = null;
            if (_adorner != null)
            {
                (_adorner.Parent as Canvas)?.Children.Remove(_adorner);
                _adorner = null;
            }
        }

        private static void MoveAdorner(MouseEventArgs e)
        {
            var layer = _adorner?.Parent as Canvas;
            if (layer == null)
                return;
            Point position = e.GetPosition(layer);
            Canvas.SetLeft(_adorner, position.X - _startPoint.X);
            Canvas.SetTop(_adorner, position.Y - _startPoint.Y);
        }

        /// <summary>
        /// The nearest element under the mouse that is of the drop target type of the source and a drop target.
        /// </summary>
        private static SiIDragDropTarget FindTarget(MouseEventArgs e)
        {
            var root = Window.GetWindow(_source) as Visual ?? PresentationSource.FromVisual(_source)?.RootVisual;
            var rootElement = root as UIElement;
            if (rootElement == null)
                return null;
            var hit = VisualTreeHelper.HitTest(root, e.GetPosition(rootElement))?.VisualHit;
            Type targetType = GetDropTargetType(_source) ?? typeof(SiIDragDropTarget);
            for (DependencyObject current = hit; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (targetType.IsInstanceOfType(current) && current is SiIDragDropTarget)
                    return (SiIDragDropTarget)current;
            }
            return null;
        }

        private static void UpdateTarget(SiIDragDropTarget target)
        {
            var data = GetDragData();
            if (target != null && !target.CanDrop(data))
                target = null;
            if (target != _target)
            {
                _target?.OnDragLeave();
                _target = target;
                _target?.OnDragEnter();
            }
            var proxy = _target as SiCDragDropProxyButton;
            if (!_isDragging)
                Mouse.OverrideCursor = null;
            else if (proxy != null)
                Mouse.OverrideCursor = proxy == _source ? proxy.GetDropSelfCursor() : proxy.GetDropAllowedCursor();
            else
                Mouse.OverrideCursor = _target == null ? Cursors.No : null;
        }
    }
}

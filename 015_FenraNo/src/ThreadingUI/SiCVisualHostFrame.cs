using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace FenraNo.ThreadingUI
{
    /// <summary>
    /// Shows the content of ContentTemplate, created and run on its own UI thread, so busy work on the main
    /// thread does not stop it (e.g. a wait animation). The content lives while the frame is loaded and visible.
    /// </summary>
    public class SiCVisualHostFrame : FrameworkElement
    {
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(SiCVisualHostFrame),
                new PropertyMetadata(null, (d, e) => { var frame = (SiCVisualHostFrame)d; if (frame.IsLoaded) frame.ReCreateContent(); }));

        private HostVisual _hostVisual;
        private Dispatcher _contentDispatcher;
        private Border _contentRoot;

        public SiCVisualHostFrame()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Template of the content; it is instantiated on the content thread.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        protected override int VisualChildrenCount { get { return _hostVisual != null ? 1 : 0; } }

        protected override Visual GetVisualChild(int index)
        {
            return _hostVisual;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.CurrentDispatcher.ShutdownStarted += OnShutdownStarted;
            IsVisibleChanged += OnIsVisibleChanged;
            if (IsVisible && _contentDispatcher == null)
                CreateContent();
        }

        protected virtual void OnShutdownStarted(object sender, EventArgs e)
        {
            DestroyContent();
        }

        protected virtual void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
                DestroyContent();
            else if (_contentDispatcher == null)
                CreateContent();
        }

        /// <summary>
        /// Ends the content thread and creates the content anew.
        /// </summary>
        protected void ReCreateContent()
        {
            DestroyContent();
            CreateContent();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var root = _contentRoot;
            _contentDispatcher?.BeginInvoke(new Action(() =>
            {
                root.Width = finalSize.Width;
                root.Height = finalSize.Height;
            }));
            return finalSize;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.CurrentDispatcher.ShutdownStarted -= OnShutdownStarted;
            IsVisibleChanged -= OnIsVisibleChanged;
            DestroyContent();
        }

        private void CreateContent()
        {
            var template = ContentTemplate;
            if (template == null)
                return;
            if (!template.IsSealed)
                template.Seal();
            var hostVisual = new HostVisual();
            var size = RenderSize;
            var started = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                _contentRoot = new Border { Width = size.Width, Height = size.Height, Child = template.LoadContent() as UIElement };
                new HostedSource(hostVisual).RootVisual = _contentRoot;
                _contentDispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            started.WaitOne();
            _hostVisual = hostVisual;
            AddVisualChild(hostVisual);
            InvalidateArrange();
        }

        private void DestroyContent()
        {
            if (_hostVisual != null)
            {
                RemoveVisualChild(_hostVisual);
                _hostVisual = null;
            }
            _contentDispatcher?.BeginInvokeShutdown(DispatcherPriority.Normal);
            _contentDispatcher = null;
            _contentRoot = null;
        }

        /// <summary>
        /// Presentation source of the content thread; it gives the content its layout and rendering.
        /// </summary>
        private class HostedSource : PresentationSource
        {
            private readonly VisualTarget _visualTarget;

            public HostedSource(HostVisual hostVisual)
            {
                _visualTarget = new VisualTarget(hostVisual);
            }

            public override Visual RootVisual
            {
                get { return _visualTarget.RootVisual; }
                set
                {
                    var oldRoot = _visualTarget.RootVisual;
                    _visualTarget.RootVisual = value;
                    RootChanged(oldRoot, value);
                    (value as UIElement)?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    (value as UIElement)?.Arrange(new Rect((value as UIElement).DesiredSize));
                }
            }

            public override bool IsDisposed { get { return false; } }

            protected override CompositionTarget GetCompositionTargetCore()
            {
                return _visualTarget;
            }
        }
    }
}

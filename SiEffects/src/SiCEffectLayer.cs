using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace SiEffects
{
    /// <summary>
    /// Draws the pictures of its <see cref="Sources"/> where they lie behind it, so an <see cref="UIElement.Effect"/> on the layer
    /// (e.g. a blur) shows what is behind a window or popup. Setting <see cref="ForceRefresh"/> to <c>true</c> redraws it once.
    /// </summary>
    public class SiCEffectLayer : FrameworkElement
    {
        public static readonly DependencyProperty SourcesProperty =
            DependencyProperty.Register("Sources", typeof(ObservableCollection<SiCEffectSource>), typeof(SiCEffectLayer),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSourcesChanged));

        public static readonly DependencyProperty ForceRefreshProperty =
            DependencyProperty.Register("ForceRefresh", typeof(bool), typeof(SiCEffectLayer), new FrameworkPropertyMetadata(false, OnForceRefreshChanged));

        public ObservableCollection<SiCEffectSource> Sources
        {
            get { return (ObservableCollection<SiCEffectSource>)GetValue(SourcesProperty); }
            set { SetValue(SourcesProperty, value); }
        }

        public bool ForceRefresh
        {
            get { return (bool)GetValue(ForceRefreshProperty); }
            set { SetValue(ForceRefreshProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (PresentationSource.FromVisual(this) == null)
            {
                return;
            }
            Point origin = PointToScreen(new Point());
            foreach (FrameworkElement source in GetSourceElements())
            {
                if (source != null && source.IsVisible && PresentationSource.FromVisual(source) != null)
                {
                    Vector offset = source.PointToScreen(new Point()) - origin;
                    Point dpi = SiCEffectsHelper.CalculateHostScreenDpiFactors(this);
                    Rect bounds = new Rect(offset.X / dpi.X, offset.Y / dpi.Y, source.ActualWidth, source.ActualHeight);
                    drawingContext.DrawRectangle(new VisualBrush(source), null, bounds);
                }
            }
        }

        /// <summary>
        /// The elements to draw; by default those of <see cref="Sources"/>.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<FrameworkElement> GetSourceElements()
        {
            if (Sources != null)
            {
                foreach (SiCEffectSource source in Sources)
                {
                    yield return source.SourceFrameworkElement;
                }
            }
        }

        private static void OnSourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SiCEffectLayer layer = (SiCEffectLayer)d;
            if (e.OldValue is INotifyCollectionChanged oldSources)
            {
                oldSources.CollectionChanged -= layer.Sources_CollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newSources)
            {
                newSources.CollectionChanged += layer.Sources_CollectionChanged;
            }
        }

        private void Sources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private static void OnForceRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                SiCEffectLayer layer = (SiCEffectLayer)d;
                layer.InvalidateVisual();
                layer.SetCurrentValue(ForceRefreshProperty, false);
            }
        }
    }
}

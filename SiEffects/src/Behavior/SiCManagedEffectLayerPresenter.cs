using System.Windows;

namespace SiEffects.Behavior
{
    /// <summary>
    /// Attached <c>EffectSources</c>: the ID (see <see cref="SiCEffectLayerManager"/>) of the source that the effect layers inside
    /// an element show. Inherited, so a window, popup or tooltip sets it once for the layer in its template.
    /// </summary>
    public static class SiCManagedEffectLayerPresenter
    {
        public static readonly DependencyProperty EffectSourcesProperty =
            DependencyProperty.RegisterAttached("EffectSources", typeof(string), typeof(SiCManagedEffectLayerPresenter),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        public static string GetEffectSources(DependencyObject d) => (string)d.GetValue(EffectSourcesProperty);

        public static void SetEffectSources(DependencyObject d, string value) => d.SetValue(EffectSourcesProperty, value);
    }
}

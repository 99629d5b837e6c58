using System;
using System.Collections.Generic;
using System.Windows;

namespace SiEffects.Behavior
{
    /// <summary>
    /// Registers elements as effect sources under an ID (attached <c>EffectLayerSourceID</c>), so effect layers elsewhere
    /// (e.g. in a popup or a modal window) can find what lies behind them.
    /// </summary>
    public static class SiCEffectLayerManager
    {
        private static readonly Dictionary<string, WeakReference<FrameworkElement>> _sources = new Dictionary<string, WeakReference<FrameworkElement>>();

        public static readonly DependencyProperty EffectLayerSourceIDProperty =
            DependencyProperty.RegisterAttached("EffectLayerSourceID", typeof(string), typeof(SiCEffectLayerManager),
                new PropertyMetadata(null, OnEffectLayerSourceIDChanged));

        public static string GetEffectLayerSourceID(DependencyObject d) => (string)d.GetValue(EffectLayerSourceIDProperty);

        public static void SetEffectLayerSourceID(DependencyObject d, string value) => d.SetValue(EffectLayerSourceIDProperty, value);

        /// <summary>
        /// The element registered under <paramref name="id"/>, or <c>null</c>.
        /// </summary>
        public static FrameworkElement GetSource(string id)
        {
            return id != null && _sources.TryGetValue(id, out WeakReference<FrameworkElement> reference) && reference.TryGetTarget(out FrameworkElement source)
                ? source
                : null;
        }

        private static void OnEffectLayerSourceIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is string oldId && GetSource(oldId) == d)
            {
                _sources.Remove(oldId);
            }
            if (e.NewValue is string newId && d is FrameworkElement element)
            {
                _sources[newId] = new WeakReference<FrameworkElement>(element);
            }
        }
    }
}

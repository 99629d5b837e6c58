/*
 * Provides two attached properties, CacheMode and CacheEnabled, that together decide whether an
 * element's own CacheMode is set, and pushes the enabled state down the visual tree. A change to
 * either property calls SetCache, which assigns or clears the element's CacheMode and then writes
 * CacheEnabled as a current value on its visual children. That write fires the same callback on
 * each child, so the walk continues recursively. The shared static UseDynamicCache switch makes
 * both callbacks do nothing when false.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenraNo.Behaviors
{
    public class SiCDynamicCache
    {
        /// <summary>
        /// Read only when a property changes; toggling it does not reapply or undo caching on
        /// elements already handled.
        /// </summary>
        private static bool _useDynamicCache = true;

        public static bool UseDynamicCache
        {
            get => _useDynamicCache;
            set => _useDynamicCache = value;
        }

        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.RegisterAttached(
            "CacheMode",
            typeof(System.Windows.Media.CacheMode),
            typeof(SiCDynamicCache),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(CacheModePropertyChanged))
        );

        public static CacheMode GetCacheMode(DependencyObject obj)
        {
            return (CacheMode)obj.GetValue(CacheModeProperty);
        }

        public static void SetCacheMode(DependencyObject obj, CacheMode value)
        {
            obj.SetValue(CacheModeProperty, value);
        }

        private static void CacheModePropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs args
        )
        {
            if (_useDynamicCache)
            {
                SetCache(sender, (CacheMode)args.OldValue, (CacheMode)args.NewValue, GetCacheEnabled(sender));
            }
        }

        public static readonly DependencyProperty CacheEnabledProperty = DependencyProperty.RegisterAttached(
            "CacheEnabled",
            typeof(bool),
            typeof(SiCDynamicCache),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(CacheEnabledPropertyChanged))
        );

        public static bool GetCacheEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(CacheEnabledProperty);
        }

        public static void SetCacheEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(CacheEnabledProperty, value);
        }

        private static void CacheEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (_useDynamicCache)
            {
                // Old and new mode are the same here, so SetCache only assigns the mode where the
                // element has none, or clears it where the element still holds this mode.
                CacheMode mode = GetCacheMode(sender);
                SetCache(sender, mode, mode, (bool)args.NewValue);
            }
        }

        // Apply the cache mode to the sender and propagate
        // CacheEnabled to its visual children.
        private static void SetCache(
            DependencyObject sender, System.Windows.Media.CacheMode oldMode, System.Windows.Media.CacheMode newMode, bool cacheOn
        )
        {
            UIElement uiSender = sender as UIElement;
            if (uiSender != null)
            {
                // Only relevant when a cache mode is involved
                if (newMode != null || oldMode != null)
                {
                    CacheMode m = uiSender.CacheMode;

                    if (cacheOn)
                    {
                        // Apply the new mode if no cache mode is set, or the
                        // current one is the old mode and the mode changed
                        if ((m == null) || ((m == oldMode) && (oldMode != newMode)))
                        {
                            uiSender.CacheMode = newMode;
                            // Example: a non-null mode with CacheEnabled turned on, on an element
                            // with no CacheMode, gives m == null, so the mode is assigned and
                            // cacheOn becomes false, switching the children off so they do not
                            // cache again inside a cached parent; a null new mode passes true down
                            // instead.
                            cacheOn = (newMode == null);
                        }
                    }
                    else
                    {
                        // Clear the cache mode if it is still the old mode
                        if (m == oldMode)
                        {
                            uiSender.CacheMode = null;
                        }
                    }
                }
            }

            // Recurse through children
            for (int i = VisualTreeHelper.GetChildrenCount(sender) - 1; i >= 0; --i)
            {
                // Writing the child's CacheEnabled fires its callback, which runs SetCache on that
                // child, so the walk goes deeper only where the value actually changes.
                DependencyObject child = VisualTreeHelper.GetChild(sender, i);
                if (child != null)
                {
                    // Stays false when cacheOn is true, so every child then receives true without
                    // the value-source check.
                    bool isCacheEnabled = false;

                    if (!cacheOn)
                    {
                        // When switching off, children already false need no write and no descent.
                        if (!(isCacheEnabled = GetCacheEnabled(child)))
                        {
                            // This reduces the time we spend recursing the tree
                            continue;
                        }
                    }

                    if (isCacheEnabled)
                    {
                        // Only overwrite CacheEnabled on the child if its value
                        // was set as a current value
                        if (!(DependencyPropertyHelper.GetValueSource(child, CacheEnabledProperty).IsCurrent))
                        {
                            // Values not written with SetCurrentValue, such as local values, are
                            // left alone, and that child's subtree is not visited.
                            continue;
                        }
                    }

                    // Update the cache
                    child.SetCurrentValue(CacheEnabledProperty, cacheOn);
                }
            }
        }
    }
}

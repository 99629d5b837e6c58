/*
 * Attached properties that show a flyout adorner next to a FrameworkElement. Changing ShowFlyout,
 * FlyoutContent, FlyoutAlignment, FlyoutAnchorAlignment or FlyoutDistanceMargin queues one update
 * per element on the application dispatcher at Loaded priority. When that update runs, it adds or
 * refreshes the element's SiCFlyoutAdorner in an adorner layer if ShowFlyout is true, and removes
 * it otherwise. Three static dictionaries keyed by element hold the queued flag, the adorner and
 * the layer; entries are dropped when the flyout is hidden or the element unloads, and Loaded
 * re-queues the update so a reloaded element shows its flyout again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using FenraNo.Adorners;

namespace FenraNo.CustomControls
{
    public static class SiCFlyoutAttachment
    {
        /// <summary>
        /// True while an update for the element is posted but has not yet run, so several property
        /// changes in a row cause only one update.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, bool> _flyoutUpdateQueued = new Dictionary<FrameworkElement, bool>();
        /// <summary>
        /// The adorner created for each element, reused by later updates instead of adding a second
        /// one.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, SiCFlyoutAdorner> _elementToAdornerMap = new Dictionary<FrameworkElement, SiCFlyoutAdorner>();
        /// <summary>
        /// The layer the adorner was added to, cached so later lookups and removal use the same
        /// layer.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, AdornerLayer> _elementToAdornerLayerMap = new Dictionary<FrameworkElement, AdornerLayer>();
        public static readonly DependencyProperty ShowFlyoutProperty = DependencyProperty.RegisterAttached("ShowFlyout", typeof(bool), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(false, FlyoutAttachmentPropertyChanged));
        public static readonly DependencyProperty FlyoutContentProperty = DependencyProperty.RegisterAttached("FlyoutContent", typeof(object), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(null, FlyoutAttachmentPropertyChanged));
        public static readonly DependencyProperty FlyoutAlignmentProperty = DependencyProperty.RegisterAttached("FlyoutAlignment", typeof(SiECorner), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(SiECorner.BottomLeft, FlyoutAttachmentPropertyChanged));
        public static readonly DependencyProperty FlyoutAnchorAlignmentProperty = DependencyProperty.RegisterAttached("FlyoutAnchorAlignment", typeof(SiECornerOrSide), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(SiECornerOrSide.Top, FlyoutAttachmentPropertyChanged));
        public static readonly DependencyProperty FlyoutDistanceMarginProperty = DependencyProperty.RegisterAttached("FlyoutDistanceMargin", typeof(Thickness), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(new Thickness(), FlyoutAttachmentPropertyChanged));
        /// <summary>
        /// PlacementTarget and FlyoutWidth have no change callback; new values reach the adorner
        /// only when another flyout property changes or the element loads with ShowFlyout set.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.RegisterAttached("PlacementTarget", typeof(object), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// NaN is the default width and is passed to the adorner as is.
        /// </summary>
        public static readonly DependencyProperty FlyoutWidthProperty = DependencyProperty.RegisterAttached("FlyoutWidth", typeof(double), typeof(SiCFlyoutAttachment), new FrameworkPropertyMetadata(double.NaN));

        #region Attached Properties

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetShowFlyout(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowFlyoutProperty);
        }

        public static void SetShowFlyout(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowFlyoutProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static object GetFlyoutContent(DependencyObject obj)
        {
            return obj.GetValue(FlyoutContentProperty);
        }

        public static void SetFlyoutContent(DependencyObject obj, object value)
        {
            obj.SetValue(FlyoutContentProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static SiECorner GetFlyoutAlignment(DependencyObject obj)
        {
            return (SiECorner)obj.GetValue(FlyoutAlignmentProperty);
        }

        public static void SetFlyoutAlignment(DependencyObject obj, SiECorner value)
        {
            obj.SetValue(FlyoutAlignmentProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static SiECornerOrSide GetFlyoutAnchorAlignment(DependencyObject obj)
        {
            return (SiECornerOrSide)obj.GetValue(FlyoutAnchorAlignmentProperty);
        }

        public static void SetFlyoutAnchorAlignment(DependencyObject obj, SiECornerOrSide value)
        {
            obj.SetValue(FlyoutAnchorAlignmentProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static Thickness GetFlyoutDistanceMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(FlyoutDistanceMarginProperty);
        }

        public static void SetFlyoutDistanceMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(FlyoutDistanceMarginProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static object GetPlacementTarget(DependencyObject obj)
        {
            return obj.GetValue(PlacementTargetProperty);
        }

        public static void SetPlacementTarget(DependencyObject obj, object value)
        {
            obj.SetValue(PlacementTargetProperty, value);
        }

        [AttachedPropertyBrowsableForChildren]
        public static double GetFlyoutWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(FlyoutWidthProperty);
        }

        public static void SetFlyoutWidth(DependencyObject obj, double value)
        {
            obj.SetValue(FlyoutWidthProperty, value);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Coalesces updates: the first call for an element posts the work and sets the flag, later
        /// calls before it runs only re-hook the events, and the posted work resets the flag. The
        /// work reads ShowFlyout when it runs, so the latest value wins.
        /// </summary>
        private static void UpdateFlyout(FrameworkElement element)
        {
            if (!_flyoutUpdateQueued.ContainsKey(element))
            {
                _flyoutUpdateQueued[element] = false;
            }

            if (!_flyoutUpdateQueued[element])
            {
                if (Application.Current != null)
                {
                    // Loaded priority lets layout and loading finish first, so the window and its
                    // adorner layer can be found.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        bool showFlyout = GetShowFlyout(element);

                        AdornerLayer adornerLayer = GetFirstAdornerLayer(element);
                        // Without a layer, for example before the element sits in a window,
                        // nothing is shown; the flag is still reset so a later change can queue
                        // again.
                        if (adornerLayer != null)
                        {
                            if (showFlyout)
                            {
                                AddAndUpdateAdorner(element, adornerLayer);
                            }
                            else if (_elementToAdornerMap.ContainsKey(element))
                            {
                                RemoveAdorner(element, adornerLayer);
                            }
                        }
                        _flyoutUpdateQueued[element] = false;
                    }));
                }
            }

            _flyoutUpdateQueued[element] = true;

            // Removing each handler before adding it keeps exactly one subscription, however often
            // updates run.
            element.Unloaded -= RemoveAdornedElementOnUnloaded;
            element.Unloaded += RemoveAdornedElementOnUnloaded;
            element.Loaded -= UpdateFlyoutOnLoaded;
            element.Loaded += UpdateFlyoutOnLoaded;
        }

        /// <summary>
        /// Prefers the cached layer. Otherwise it searches the element's window, skipping the first
        /// two visuals that FindChildren yields and taking the first one that has an adorner layer,
        /// with the element's own layer as fallback. Returns null when nothing is cached and the
        /// element has no window.
        /// </summary>
        private static AdornerLayer GetFirstAdornerLayer(FrameworkElement element)
        {
            AdornerLayer adornerLayer = _elementToAdornerLayerMap.ContainsKey(element) ? _elementToAdornerLayerMap[element] : null;
            if (adornerLayer == null)
            {
                var window = Window.GetWindow(element);
                if (window == null)
                {
                    return null;
                }
                adornerLayer = AdornerLayer.GetAdornerLayer(SiCVisualTreeTools.FindChildren<Visual>(window).Skip(2).FirstOrDefault(elem => AdornerLayer.GetAdornerLayer(elem) != null)) ?? AdornerLayer.GetAdornerLayer(element);
            }
            return adornerLayer;
        }

        private static void AddAndUpdateAdorner(FrameworkElement element, AdornerLayer adornerLayer)
        {
            SiCFlyoutAdorner adorner;
            // An adorner is created and added to the layer only once per element; every call then
            // copies all six attached values onto it.
            if (_elementToAdornerMap.ContainsKey(element) && _elementToAdornerMap[element] != null)
            {
                adorner = _elementToAdornerMap[element];
            }
            else
            {
                adorner = new SiCFlyoutAdorner(element);
                adornerLayer.Add(adorner);
                _elementToAdornerMap.Add(element, adorner);
            }

            adorner.Content = GetFlyoutContent(element);
            adorner.Alignment = GetFlyoutAlignment(element);
            adorner.AnchorPoint = GetFlyoutAnchorAlignment(element);
            adorner.DistanceFromTarget = GetFlyoutDistanceMargin(element);
            adorner.PlacementTarget = GetPlacementTarget(element);
            adorner.FlyoutWidth = GetFlyoutWidth(element);

            // Recorded after each add or refresh, so RemoveAdorner works on the same layer later.
            _elementToAdornerLayerMap[element] = adornerLayer;
        }

        private static void RemoveAdorner(FrameworkElement element, AdornerLayer adornerLayer)
        {
            if (adornerLayer != null)
            {
                // The adorner is removed only if this layer still lists it for the element, so a
                // layer that does not hold it is left alone.
                Adorner[] adorners = adornerLayer.GetAdorners(element);
                _elementToAdornerMap.TryGetValue(element, out var adorner);
                if (adorner != null && adorners != null && adorners.Contains(adorner))
                {
                    adornerLayer.Remove(adorner);
                }
            }
            // All three maps are cleared even when the layer is null, which also drops any
            // pending-update flag.
            _elementToAdornerMap.Remove(element);
            _elementToAdornerLayerMap.Remove(element);
            _flyoutUpdateQueued.Remove(element);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Only FrameworkElement targets are updated; on other objects the values are stored with
        /// no visible effect.
        /// </summary>
        private static void FlyoutAttachmentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                UpdateFlyout(element);
            }
        }

        /// <summary>
        /// Unloading removes the flyout and stops listening for Unloaded; the Loaded handler stays
        /// attached so the flyout can come back.
        /// </summary>
        private static void RemoveAdornedElementOnUnloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                AdornerLayer adornerLayer = GetFirstAdornerLayer(element);
                RemoveAdorner(element, adornerLayer);
                element.Unloaded -= RemoveAdornedElementOnUnloaded;
            }
        }

        /// <summary>
        /// A reloaded element re-queues an update only when ShowFlyout is true, and that update
        /// re-hooks Unloaded.
        /// </summary>
        private static void UpdateFlyoutOnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element && GetShowFlyout(element))
            {
                UpdateFlyout(element);
            }
        }

        #endregion
    }
}

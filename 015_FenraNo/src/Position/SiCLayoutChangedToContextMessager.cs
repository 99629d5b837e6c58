/*
 * Turns layout changes in a window into position updates for the context framework, at most one
 * queued update at a time. EnsureLayoutChanged finds the root visual of an element and attaches a
 * messager instance to that root through an attached property, only if none is attached yet.
 * Attaching the property subscribes the instance to the root's LayoutUpdated. Each burst of layout
 * passes then queues one call to SiCContextManager.Instance.UpdateContextPositions at Render
 * priority.
 */
using System;
using System.Windows;
using System.Windows.Media;

using FenraNo.ContextFx;


namespace FenraNo.Position
{
    internal class SiCLayoutChangedToContextMessager
    {
        /// <summary>
        /// True from the moment an update is queued until it has run. LayoutUpdated events that
        /// arrive in that window queue nothing, so many layout passes collapse into one manager
        /// call.
        /// </summary>
        private bool _waitOnUpdate;


        internal static readonly DependencyProperty LayoutChangedToContextMessagerProperty =
            DependencyProperty.RegisterAttached("LayoutChangedToContextMessager", typeof(SiCLayoutChangedToContextMessager), typeof(SiCLayoutChangedToContextMessager),
            new FrameworkPropertyMetadata(null, LayoutChangedToContextMessagerPropertyChanged));

        internal static SiCLayoutChangedToContextMessager GetLayoutChangedToContextMessager(Visual obj)
        {
            return (SiCLayoutChangedToContextMessager)obj.GetValue(LayoutChangedToContextMessagerProperty);
        }

        internal static void SetLayoutChangedToContextMessager(Visual obj, SiCLayoutChangedToContextMessager value)
        {
            obj.SetValue(LayoutChangedToContextMessagerProperty, value);
        }

        /// <summary>
        /// The handler of the old value is removed before the new one is added, so replacing or
        /// clearing the value never leaves a stale subscription. Senders that are not UIElements
        /// are ignored.
        /// </summary>
        private static void LayoutChangedToContextMessagerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                var oldMessager = args.OldValue as SiCLayoutChangedToContextMessager;
                if (oldMessager != null)
                    element.LayoutUpdated -= oldMessager.OnLayoutUpdated;
                var newMessager = args.NewValue as SiCLayoutChangedToContextMessager;
                if (newMessager != null)
                    element.LayoutUpdated += newMessager.OnLayoutUpdated;
            }
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (!_waitOnUpdate)
            {
                _waitOnUpdate = true;
                // Render priority runs the update in the dispatcher's render pass, after the
                // pending layout work.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateContextPositions), System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        private void UpdateContextPositions()
        {
            FenraNo.ContextFx.SiCContextManager.Instance.UpdateContextPositions();
            // The flag is reset only after the manager call, so the next LayoutUpdated can queue a
            // fresh update.
            _waitOnUpdate = false;
        }

        /// <summary>
        /// A null element, or one without a root visual, does nothing. Because an existing messager
        /// on the root is kept, repeated calls for elements of the same tree share one
        /// subscription.
        /// </summary>
        internal static void EnsureLayoutChanged(DependencyObject uie)
        {
            if (uie == null)
                return;

            Visual root = SiCVisualTreeTools.GetRootVisual(uie);

            if (root != null)
            {
                if (GetLayoutChangedToContextMessager(root) == null)
                    SetLayoutChangedToContextMessager(root, new SiCLayoutChangedToContextMessager());
            }
        }
    }
}

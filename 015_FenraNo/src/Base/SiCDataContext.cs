/*
 * Lets a FrameworkElement hand itself, as container, to a data context object that implements
 * SiIChildObjectInternal, and lets code walk up a chain of SiIChildObject parents. Setting the
 * attached NotifyToData property to true subscribes the element to its own DataContextChanged
 * event and claims the current data context. Each later context change releases the old object and
 * claims the new one, and setting the property back to false unsubscribes and releases the current
 * object. FindParent is separate from this and only follows Parent links.
 */
using System;
using System.Windows;

namespace FenraNo.Base
{
    public class SiCDataContext
    {
        public static readonly DependencyProperty NotifyToDataProperty =
            DependencyProperty.RegisterAttached("NotifyToData", typeof(bool), typeof(SiCDataContext),
                                                new FrameworkPropertyMetadata(SiCItemDependencyObject.FalseBox, NotifyToDataPropertyChanged));

        public static bool GetNotifyToData(FrameworkElement obj)
        {
            return (bool)obj.GetValue(NotifyToDataProperty);
        }

        public static void SetNotifyToData(FrameworkElement obj, bool value)
        {
            obj.SetValue(NotifyToDataProperty, value);
        }

        private static void NotifyToDataPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement fe = sender as FrameworkElement;
            bool newValue = (bool)args.NewValue;
            // Acts only on FrameworkElements and only on a real change, so the handler is never
            // added or removed twice for the same element.
            if ((fe != null) && (newValue != (bool)args.OldValue))
            {
                object dataContext = fe.DataContext;

                if (newValue)
                {
                    // The handler is attached before the current context is claimed, because
                    // DataContextChanged does not fire for a value that is already set.
                    fe.DataContextChanged += fe_DataContextChanged;
                    if (dataContext != null)
                    {
                        UpdateDataContext(fe, null, dataContext);
                    }
                }
                else
                {
                    fe.DataContextChanged -= fe_DataContextChanged;
                    if (dataContext != null)
                    {
                        // Turning the flag off gives up the container claim on the current
                        // context, as if the context had changed to null.
                        UpdateDataContext(fe, dataContext, null);
                    }
                }
            }
        }

        private static void UpdateDataContext(FrameworkElement fe, object oldValue, object newValue)
        {
            // Same reference, or both null, means nothing to release or claim.
            if (oldValue == newValue)
            {
                return;
            }

            {
                SiIChildObjectInternal child = oldValue as SiIChildObjectInternal;
                // Clears the container only if it still points at this element, so an object
                // claimed by another element keeps that claim.
                if ((child != null) && (child.ContainerInternal == fe))
                {
                    child.ContainerInternal = null;
                }
            }

            {
                SiIChildObjectInternal child = newValue as SiIChildObjectInternal;
                // Only an object with no container is claimed, so when two elements share one
                // context the first one keeps it.
                if ((child != null) && (child.ContainerInternal == null))
                {
                    child.ContainerInternal = fe;
                }
            }
        }


        private static void fe_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The sender is the element that subscribed in NotifyToDataPropertyChanged.
            UpdateDataContext(sender as FrameworkElement, e.OldValue, e.NewValue);
        }

        private static object GetParent(object child)
        {
            SiIChildObject childObj = child as SiIChildObject;
            if (childObj != null)
            {
                return childObj.Parent;
            }
            return null;
        }

        public static T FindParent<T>(object child, bool includeChild = false)
        {
            return (T)(FindParent(child, typeof(T), includeChild));
        }

        public static object FindParent(object child, Type type, bool includeChild = false)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // Unless includeChild is true, the search starts at the parent, so the child itself
            // can never be the result.
            if (!includeChild)
            {
                child = GetParent(child);
            }

            // The walk stops at the first object of the given type, or returns null when an object
            // is not a SiIChildObject or has no Parent.
            while ((child != null) && !type.IsInstanceOfType(child))
            {
                child = GetParent(child);
            }

            return child;
        }
    }
}

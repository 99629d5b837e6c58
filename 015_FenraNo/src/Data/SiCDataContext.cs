/*
 * Links data objects to the elements that show them and walks their parent chain. Setting the
 * attached NotifyToData to true on an element subscribes to its DataContextChanged and makes the
 * element the container of each SiIChildObjectInternal data context. Setting it to false
 * unsubscribes and releases the link. FindParent climbs SiIChildObject.Parent links to the first
 * ancestor of a given type.
 */
using System;
using System.Windows;
using FenraNo.Base;

namespace FenraNo.Data
{
    /// <summary>
    /// Represents an element that contains properties and binding that allows
    /// a data context to propagate between a tree of elements.
    /// </summary>
    public class SiCDataContext
    {
        public static readonly DependencyProperty NotifyToDataProperty =
            DependencyProperty.RegisterAttached(
            "NotifyToData",
            typeof(bool), 
            typeof(SiCDataContext),
            new FrameworkPropertyMetadata(
                SiCItemDependencyObject.FalseBox,
                NotifyToDataPropertyChanged));

        public static bool GetNotifyToData(FrameworkElement obj)
        {
            return (bool)obj.GetValue(NotifyToDataProperty);
        }

        public static void SetNotifyToData(FrameworkElement obj, bool value)
        {
            obj.SetValue(NotifyToDataProperty, value);
        }

        /// <summary>
        /// Acts only on FrameworkElements and only on a real change of the flag. The current
        /// DataContext is linked or unlinked at once, because no DataContextChanged event will
        /// report it.
        /// </summary>
        private static void NotifyToDataPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement fe = sender as FrameworkElement;
            bool f = (bool)args.NewValue;
            if (fe != null && f != (bool)args.OldValue)
            {
                object context = fe.DataContext;
                if (f)
                {
                    fe.DataContextChanged += new DependencyPropertyChangedEventHandler(fe_DataContextChanged);
                    if (context != null)
                    {
                        UpdateDataContext(fe, null, context);
                    }
                }
                else
                {
                    // Removing a newly created delegate works because delegates to the same static
                    // method compare equal.
                    fe.DataContextChanged -= new DependencyPropertyChangedEventHandler(fe_DataContextChanged);
                    if (context != null)
                    {
                        UpdateDataContext(fe, context, null);
                    }
                }
            }
        }

        private static void UpdateDataContext(FrameworkElement fe, object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            SiIChildObjectInternal oldCD = oldValue as SiIChildObjectInternal;
            // Clears the container only if this element holds it, so another element's link is
            // kept.
            if (oldCD != null && oldCD.ContainerInternal == fe)
            {
                oldCD.ContainerInternal = null;
            }

            SiIChildObjectInternal newCD = newValue as SiIChildObjectInternal;
            // The first element wins: a data object that already has a container is not moved to
            // this one.
            if (newCD != null && newCD.ContainerInternal == null)
            {
                newCD.ContainerInternal = fe;
            }
        }

        private static void fe_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDataContext(sender as FrameworkElement, e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Returns an element itself, a child object's Container when that is a DependencyObject,
        /// and null otherwise.
        /// </summary>
        public DependencyObject GetControlOf(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is UIElement || obj is UIElement3D)
            {
                return (DependencyObject)obj;
            }

            SiIChildObject childObject;
            if ((childObject = obj as SiIChildObject) != null)
            {
                return childObject.Container as DependencyObject;
            }

            return null;
        }

        public static T FindParent<T>(object child, bool includeChild = false)
        {
            return (T)FindParent(child, typeof(T), includeChild);
        }

        public static object FindParent(object child, Type type, bool includeChild = false)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }

            // By default the search starts at the parent; with includeChild set, the object itself
            // can match.
            if (!includeChild)
            {
                child = GetParent(child);
            }

            // The walk stops at the first object that is not an SiIChildObject or has a null
            // Parent. Example: for an item with parent A and grandparent B, searching for B's type
            // returns B; if no ancestor matches, the result is null.
            while (child != null)
            {
                if (type.IsInstanceOfType(child))
                {
                    return child;
                }

                child = GetParent(child);
            }

            return null;
        }

        private static object GetParent(object child)
        {
            SiIChildObject childObject = child as SiIChildObject;
            if (childObject != null)
            {
                return childObject.Parent;
            }

            return null;
        }
    }
}
